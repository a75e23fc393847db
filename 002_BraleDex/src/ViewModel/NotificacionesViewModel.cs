/*
 * Pages through the user's notifications ten at a time into a bindable list. Buscar fetches the
 * page in Pagina, appends it, and advances Pagina on success. Pagina 0 means start over, and
 * BuscarCommand resets to that state. IsLoading also acts as a guard, so only one fetch runs at a
 * time. A successful fetch also clears the app badge and the stored unread count.
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Plugin.Badge;
using System.Resources;
using BraleDex.Helpers;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class NotificacionesViewModel : VellaroViewModelBase
    {
        #region Properties
        private int _pagina;
        public int Pagina
        {
            get { return _pagina; }
            set
            {
                _pagina = value;
                RaisePropertyChanged(nameof(Pagina));
            }
        }

        private ObservableCollection<Notificaciones> _notificaciones;
        public ObservableCollection<Notificaciones> Notificaciones
        {
            get { return _notificaciones; }
            set
            {
                _notificaciones = value;
                RaisePropertyChanged(nameof(Notificaciones));
            }
        }

        /// <summary>
        /// Copied from each successful response; reset to 0 whenever the list restarts.
        /// </summary>
        public int TotalPages { get; set; }

        private bool _notificacion;
        /// <summary>
        /// Set true when a fetch returns an empty page and false after a page is handled.
        /// </summary>
        public bool Notificacion
        {
            get { return _notificacion; }
            set
            {
                _notificacion = value;
                RaisePropertyChanged(nameof(Notificacion));
            }
        }

        #endregion

        #region Constructor
        public NotificacionesViewModel()
        {
            Pagina = 0;
            TotalPages = 0;
            Notificaciones = new ObservableCollection<Notificaciones>();
        }
        #endregion

        #region Methods
        public async Task Buscar()
        {
            // Page 0 starts a fresh list; this reset happens even while a load is running, which
            // the instance check below relies on.
            if (Pagina == 0)
            {
                TotalPages = 0;
                Notificaciones = new ObservableCollection<Entities.Notificaciones>();
            }
            // A call made during a load is dropped.
            if (IsLoading)
            {
                return;
            }
            IsLoading = true;
            var model = new Models.NotificacionesModel();
            // Remembers which list instance this fetch belongs to.
            var lista = Notificaciones;

            // Requests page Pagina with a size of 10; for example, after two successful loads
            // Pagina is 2 and the third page is fetched.
            RootObject<List<Notificaciones>> result = await model.GetListAsync(Pagina, 10);
            // An error response, whose Result may be null, goes on to the alert below.
            if (!result.Error && result.Result.Count == 0)
            {
                // An empty page leaves Pagina unchanged, so the next call asks for the same page
                // again.
                Notificacion = true;
                IsLoading = false;
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A pull-to-refresh during this load replaced the list: this page is dropped and
                // the first page loads instead.
                if (lista != Notificaciones)
                {
                    IsLoading = false;
                    await Buscar();
                    return;
                }
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    CrossBadge.Current.ClearBadge();
                    Settings.Notificaciones = 0;
                    // Sends the message Notificaciones from the App instance to its subscribers
                    // after the badge and stored count are cleared.
                    Xamarin.Forms.MessagingCenter.Send((App)Application.Current, "Notificaciones");
                    foreach (var notificacion in result.Result)
                    {
                        Notificaciones.Add(notificacion);
                    }
                    TotalPages = result.TotalPages;
                    // Advances only on success, so after an error the next call retries the same
                    // page.
                    Pagina++;
                }
                Notificacion = false;
                IsLoading = false;
            });

        }
        #endregion

        #region Relay Commands

        public RelayCommand BuscarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Replaces the list before Buscar runs, so a load already in progress sees a
                    // different instance and restarts from page 0.
                    Notificaciones = new ObservableCollection<Notificaciones>();
                    Pagina = 0;
                    TotalPages = 0;
                    await Buscar();
                });
            }
        }

        #endregion
    }
}
