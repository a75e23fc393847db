/*
 * Loads the user's trips and splits them into two bound collections: trips not yet finished go to
 * Viajes and finished ones to Finalizados. Buscar swaps in fresh empty collections, fetches
 * through ViajesModel, and fills them on the main thread. Views therefore first see empty lists
 * and then each item as it is added.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using BraleDex.Helpers;
using System.Resources;
using Plugin.Multilingual;
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace BraleDex.ViewModel
{
    public class ViajesViewModel : VellaroViewModelBase
    {

        private ObservableCollection<Viaje> _viajes;

        private ObservableCollection<Viaje> _finalizados;

        public ObservableCollection<Viaje> Viajes
        {
            get
            {
                return this._viajes;
            }
            set
            {
                this._viajes = value;
                RaisePropertyChanged("Viajes");
            }
        }

        public ObservableCollection<Viaje> Finalizados
        {
            get
            {
                return this._finalizados;
            }
            set
            {
                this._finalizados = value;
                RaisePropertyChanged("Finalizados");
            }
        }

        public ViajesViewModel()
        {
            this.Viajes = new ObservableCollection<Viaje>();
            this.Finalizados = new ObservableCollection<Viaje>();
            this.Buscar();
        }


        /// <summary>
        /// Earlier items are dropped when the collections are replaced, so repeated refreshes do
        /// not pile up duplicates.
        /// </summary>
        public async Task Buscar()
        {
            IsLoading = true;
            this.Viajes = new ObservableCollection<Viaje>();
            this.Finalizados = new ObservableCollection<Viaje>();
            ViajesModel model = new ViajesModel();
            var result = await model.GetListAsync();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    // Unfinished trips are listed earliest first, ordered by Fecha and then by
                    // Origen.Hora. For example, trips on the 3rd and the 5th appear as 3rd, then
                    // 5th.
                    foreach (Viaje viaje in result.Result.Where(x => x.Terminado == false).OrderBy(x => x.Fecha).ThenBy(x => x.Origen.Hora))
                    {
                        this.Viajes.Add(viaje);
                    }

                    // Finished trips use the reverse order, most recent first, so the same two
                    // dates appear as 5th, then 3rd.
                    foreach (Viaje viaje in result.Result.Where(x => x.Terminado).OrderByDescending(x => x.Fecha).ThenByDescending(x => x.Origen.Hora))
                    {
                        this.Finalizados.Add(viaje);
                    }
                }
                // Reached in both branches, so IsLoading is cleared whether the fetch succeeded or
                // not.
                RaisePropertyChanged("Viajes");
                RaisePropertyChanged("Finalizados");
                IsLoading = false;
            });
        }

        

        /// <summary>
        /// Each read builds a new command that starts Buscar without awaiting it.
        /// </summary>
        public RelayCommand BuscarCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    Buscar();
                });
            }
        }

    }
}
