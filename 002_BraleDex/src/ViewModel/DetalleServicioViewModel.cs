/*
 * Loads the transports of one corporate service into an observable collection for the view. The
 * constructor stores the service and starts Buscar unawaited, and BuscarCommand lets the view
 * rerun it. Buscar fetches by Servicio.Id and fills the collection on the main thread, or shows
 * the error description.
 */
using GalaSoft.MvvmLight.Command;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using BraleDex.Resources;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class DetalleServicioViewModel : VellaroViewModelBase
    {
        private ObservableCollection<TransporteServicio> _transportes;
        public ObservableCollection<TransporteServicio> Transportes
        {
            get => _transportes;
            set
            {
                _transportes = value;
                RaisePropertyChanged("Transportes");
            }
        }

        public ServicioCorporativo Servicio { get; set; }

        public DetalleServicioViewModel(ServicioCorporativo servicio)
        {
            Transportes = new ObservableCollection<TransporteServicio>();
            Servicio = servicio;
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;
            // A new collection on every search, filled by this search alone, so repeated searches
            // never append to stale results.
            var transportes = Transportes = new ObservableCollection<TransporteServicio>();

            ServicioCorporativoModel model = new ServicioCorporativoModel();

            // Servicio must be set, as its Id is read here; the constructor assigns it before the
            // first search.
            var result = await model.GetTransportesAsync(Servicio.Id);

            Device.BeginInvokeOnMainThread(async () => {
                if (result.Error)
                {
                    await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    foreach (var e in result.Result)
                    {
                        transportes.Add(e);
                    }
                }
                // Raised on success and on error alike, so the view refreshes after items were
                // added to an already-bound collection.
                RaisePropertyChanged("Transportes");
                RaisePropertyChanged("Servicio");
                IsLoading = false;
            });
        }

        public RelayCommand BuscarCommand
        {
            // Each read builds a new RelayCommand, whose action awaits the same Buscar that the
            // constructor starts.
            get
            {
                return new RelayCommand(async () => 
                {
                    await Buscar();
                });
            }
        }
    }
}
