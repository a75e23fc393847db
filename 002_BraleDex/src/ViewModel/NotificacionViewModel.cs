/*
 * Loads a single notification by id into a bindable property for a detail screen. The constructor
 * starts the fetch without awaiting it. The result is applied on the UI thread, replacing the
 * placeholder object on success or showing an alert on error.
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class NotificacionViewModel : VellaroViewModelBase
    {
        #region Properties
        private Notificacion _notificacion;
        public Notificacion Notificacion
        {
            get { return _notificacion; }
            set
            {
                _notificacion = value;
                RaisePropertyChanged(nameof(Notificacion));
            }
        }
        #endregion

        long IdNotificacion;
        #region Constructor
        public NotificacionViewModel(long idNotificacion)
        {
            // Placeholder so bindings have an object before the server answers.
            Notificacion = new Notificacion();
            Buscar(idNotificacion);
        }
        #endregion

        #region Methods
        public async Task Buscar(long idNotificacion)
        {
            IsLoading = true;
            var model = new NotificacionesModel();
            RootObject<Notificacion> result = await model.GetAsync(idNotificacion);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    // Assigning through the property raises the change notice that refreshes the
                    // bound view.
                    Notificacion = result.Result;
                }
                IsLoading = false;
            });

        }
        #endregion
    }
}
