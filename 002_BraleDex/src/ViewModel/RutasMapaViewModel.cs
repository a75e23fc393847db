/*
 * Shows the routes between an origin and a destination passed in at construction. It posts both
 * coordinate pairs to the route search and binds the returned route cards. An empty or missing
 * result shows a localized alert and pops this page off the navigation stack. Each card can open
 * its stations page by route id, and the reserve command only shows a localized message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BraleDex.Entities;
using BraleDex.Models;
using BraleDex.Views;
using Plugin.Multilingual;
using System.Resources;
using BraleDex.Resources;
using BraleDex.Helpers;
using System.Reflection;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class RutasMapaViewModel: VellaroViewModelBase
    {
        public INavigation Navigation { get; set; }
        public ICommand ReservarRutaCommand { get; set; }
        public ICommand VerEstacionesCommand { get; set; }
        private List<RutaCard> rutas;
        private Ubicacion ubicacionDestino;
        private Ubicacion ubicacionOrigen;

        public Ubicacion UbicacionOrigen
        {
            get => ubicacionOrigen;
            // Private setters: the pair is fixed by the constructor and afterwards only read by
            // BuscarRutas.
            private set
            {
                ubicacionOrigen = value;
                RaisePropertyChanged("UbicacionOrigen");
            }
        }
        public Ubicacion UbicacionDestino
        {
            get => ubicacionDestino;
            private set
            {
                ubicacionDestino = value;
                RaisePropertyChanged("UbicacionDestino");
            }
        }
        public List<RutaCard> Rutas
        {
            get => rutas; 
            set
            {
                rutas = value;
                RaisePropertyChanged("Rutas");
            }
        }

        public RutasMapaViewModel(INavigation navigation, Ubicacion origen, Ubicacion destino)
        {
            Navigation = navigation;
            ReservarRutaCommand = new Command(async () => await ReservarRuta());
            // The command takes the route id as a long parameter, which the binding must supply.
            VerEstacionesCommand = new Command<long>(async (long idRuta) => await VerEstaciones(idRuta));

            UbicacionOrigen = origen;
            UbicacionDestino = destino;
            // Not awaited; the constructor returns with Rutas empty while the search runs.
            BuscarRutas();
        }

        public async Task ReservarRuta()
        {
            var resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Todo", ci), resmgr.GetString("ReservarRuta", ci), "Ok");
        }

        public async Task VerEstaciones(long idRuta)
        {
            var page = new EstacionesPage(idRuta);
            await Navigation.PushAsync(page);
        }

        public async Task BuscarRutas()
        {
            IsLoading = true;
            // Replacing the list first clears the previous cards while a new search runs.
            Rutas = new List<RutaCard>();

            var model = new RutaBusquedaModel();
            // Only coordinates are sent and each Direccion is left out, so a 0,0 placeholder
            // location is posted like any other point.
            var ruta = new RutaCard
            {
                Origen = new RutaCardPunto { Latitud = UbicacionOrigen.Latitud, Longitud = ubicacionOrigen.Longitud },
                Destino = new RutaCardPunto { Latitud = UbicacionDestino.Latitud, Longitud = ubicacionDestino.Longitud }
            };
            var result = await model.PostAsync(ruta);

            // Handled on the UI thread, since it shows alerts, navigates and updates bound
            // properties.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
                }
                else
                {
                    if (result.Result == null || !result.Result.Any())
                    {
                        var resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                        var ci = CrossMultilingual.Current.CurrentCultureInfo;
                        await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("RutaSinResultados", ci), "Ok");
                        // Popping returns to the previous screen once the alert is dismissed.
                        await Navigation.PopAsync();
                    }

                    // This assignment also runs after the empty-result branch, so Rutas always
                    // takes the value the service returned.
                    Rutas = result.Result;
                }
                IsLoading = false;
            });
        }
    }
}
