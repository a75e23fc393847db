/*
 * Loads the list of corporate services into an observable collection at construction and again on
 * each BuscarCommand run. Every search swaps in a new empty collection and fills it on the UI
 * thread from the service result. It then raises the change so bindings pick up the final list; on
 * error it shows an alert and leaves the new collection empty.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Models;
using Plugin.Multilingual;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class ServiciosCorporativosViewModel : VellaroViewModelBase
    {
        private ObservableCollection<ServicioCorporativo> _servicios;
        public ObservableCollection<ServicioCorporativo> Servicios
        {
            get
            {
                return _servicios;
            }
            set
            {
                _servicios = value;
                RaisePropertyChanged("Servicios");
            }
        }

        public ServiciosCorporativosViewModel()
        {
            Servicios = new ObservableCollection<ServicioCorporativo>();
            // Started without being awaited; Buscar replaces this collection synchronously with
            // its own new one before its first await.
            Buscar();

        }


        public async Task Buscar()
        {
            IsLoading = true;
            // Each search fills its own list, so an earlier search still pending adds nothing to it.
            var servicios = Servicios = new ObservableCollection<ServicioCorporativo>();

            var model = new ServicioCorporativoModel();
            var result = await model.GetListAsync();

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    foreach (var s in result.Result)
                    {
                        servicios.Add(s);
                    }
                }
                // Raised in both branches, so an error still refreshes bindings to the empty
                // collection.
                RaisePropertyChanged("Servicios");
                IsLoading = false;
            });
        }

        /// <summary>
        /// A new command is created each time the property is read; running it awaits a fresh
        /// Buscar.
        /// </summary>
        public RelayCommand BuscarCommand
        {
            get => new RelayCommand(async () =>
            {
                await Buscar();
            });
        }
    }
}
