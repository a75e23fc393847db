/*
 * Drives the main trip screen: the user picks an origin and a destination, each through a pushed
 * address-search page, and route search then opens a map page with both. Construction fills both
 * locations with localized placeholder entries at 0,0 coordinates. It also starts loading coverage
 * zones and checking pending ratings, without awaiting either. A pending rating is shown as a
 * modal page; when a "Calificado" message arrives with true, the modal is closed and the check
 * runs again until no rating is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Input;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.Models;
using Plugin.Multilingual;
using Xamarin.Forms;

namespace BraleDex.ViewModel
{
    public class PrincipalViewModel: VellaroViewModelBase
    {
        public INavigation Navigation { get; set; }
        public bool UpdateUbicacion { get; set; }
        private bool isSelectedOrigen;
        private bool isSelectedDestino;
        private Ubicacion ubicacionOrigen;
        private Ubicacion ubicacionDestino;
        public ICommand SeleccionaOrigenCommand { get; set; }
        public ICommand SeleccionaDestinoCommand { get; set; }
        /// <summary>
        /// Setting null never stores null. The setter swaps in a placeholder whose Direccion is the
        /// localized "Origen" text and whose coordinates are 0,0, so bindings always have an object
        /// to read.
        /// </summary>
        public Ubicacion UbicacionOrigen
        {
            get => ubicacionOrigen;
            set
            {
                // The resource manager and culture are fetched on every set, so a language change
                // made between sets shows up in the next placeholder.
                var resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                var ci = CrossMultilingual.Current.CurrentCultureInfo;
                if (value == null)
                {
                    value = new Ubicacion
                    {
                        Direccion = resmgr.GetString("Origen", ci),
                        Latitud = 0d,
                        Longitud = 0d
                    };
                }
                ubicacionOrigen = value;
                RaisePropertyChanged("UbicacionOrigen");
            }
        }
        /// <summary>
        /// Same null-to-placeholder rule as UbicacionOrigen, using the localized "Destino" text.
        /// </summary>
        public Ubicacion UbicacionDestino
        {
            get => ubicacionDestino; 
            set
            {
                var resmgr = new ResourceManager("BraleDex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
                var ci = CrossMultilingual.Current.CurrentCultureInfo;
                if (value == null)
                {
                    value = new Ubicacion
                    {
                        Direccion = resmgr.GetString("Destino", ci),
                        Latitud = 0d,
                        Longitud = 0d
                    };
                }
                ubicacionDestino = value;
                RaisePropertyChanged("UbicacionDestino");
            }
        }
        public bool IsSelectedOrigen
        {
            get => isSelectedOrigen;
            set
            {
                isSelectedOrigen = value;
                RaisePropertyChanged("IsSelectedOrigen");
            }
        }
        public bool IsSelectedDestino
        {
            get => isSelectedDestino; 
            set
            {
                isSelectedDestino = value;
                RaisePropertyChanged("IsSelectedDestino");
            }
        }
        /// <summary>
        /// Set true while the address-search page is open and back to false after it reports a
        /// result; it raises no change notification.
        /// </summary>
        public bool BuscandoDireccion { get; set; }
        public List<ZonaCobertura> ZonasCobertura { get; set; }
        
        public PrincipalViewModel(INavigation navigation)
        {
            Navigation = navigation;
            UpdateUbicacion = true;
            BuscandoDireccion = false;
            SeleccionaOrigenCommand = new Command(async () => await SeleccionarOrigen());
            SeleccionaDestinoCommand = new Command(async () => await SeleccionarDestino());

            // Assigning null through the setters creates the localized placeholders instead of
            // leaving the fields empty.
            UbicacionOrigen = null;
            UbicacionDestino = null;

            // Both calls start without being awaited, so the constructor returns while they run;
            // any errors surface as alerts from within them.
            BuscarZonaCobertura();
            BuscarCalificacionesPendientes();
        }

        public async Task SeleccionarOrigen()
        {
            // Raises the origin change again before the flags change, so bound views refresh the
            // current origin before the search page opens.
            RaisePropertyChanged("UbicacionOrigen");
            // Exactly one of the two selection flags is true after this call; SeleccionarDestino
            // sets the opposite pair.
            IsSelectedOrigen = true;
            IsSelectedDestino = false;
            await BuscaDireccion(TipoUbicacion.Origen);
        }

        public async Task SeleccionarDestino()
        {
            RaisePropertyChanged("UbicacionDestino");
            IsSelectedOrigen = false;
            IsSelectedDestino = true;
            await BuscaDireccion(TipoUbicacion.Destino);
        }

        public async Task BuscarRutas()
        {
            // Passes whatever is stored, which is still the 0,0 placeholder for any location the
            // user never chose.
            var page = new Views.RutasMapaPage(UbicacionOrigen, ubicacionDestino);
            await Navigation.PushAsync(page);
        }

        private async Task BuscaDireccion(TipoUbicacion tipo)
        {
            var page = new Views.BusquedaDireccionPage();
            // Opens the search page only if no page of the same type is already on the navigation
            // or modal stack, so repeated taps do not stack duplicate search pages. A fresh page
            // instance is made on each call and used for this type check.
            if (!Navigation.NavigationStack.Any(x => x.GetType() == page.GetType()) && !Navigation.ModalStack.Any(x => x.GetType() == page.GetType()))
            {

                // The handler captures tipo, so the result goes to the location being chosen when
                // the page opened. A null page.Ubicacion becomes the placeholder through the
                // setter.
                page.RegistroCompletado += async (sender, e) =>
                {
                    if (tipo == TipoUbicacion.Origen)
                    {
                        UbicacionOrigen = page.Ubicacion;
                    }

                    if (tipo == TipoUbicacion.Destino)
                    {
                        UbicacionDestino = page.Ubicacion;
                    }

                    // Pops the search page after storing the location, returning to this screen.
                    await Navigation.PopAsync();
                    BuscandoDireccion = false;
                };
                BuscandoDireccion = true;
                await Navigation.PushAsync(page);
            }
        }

        public async Task BuscarZonaCobertura()
        {
            // The list is reset to empty before the guard, so a call skipped because IsLoading is
            // already true still leaves ZonasCobertura empty.
            ZonasCobertura = new List<ZonaCobertura>();
            if (!IsLoading)
            {
                IsLoading = true;

                var model = new ZonaCoberturaModel();
                var result = await model.GetListAsync();

                // Result handling runs on the UI thread because it shows alerts and updates bound
                // state. IsLoading is cleared there, after either branch.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (result.Error)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                    }
                    else
                    {
                        ZonasCobertura = result.Result;
                    }
                    IsLoading = false;
                });
            }
        }
        public async Task BuscarCalificacionesPendientes()
        {
            IsLoading = true;

            var model = new CalificacionModel();
            var result = await model.GetAsync();

            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "Ok");
            }
            else
            {
                // A null result means there is nothing to rate, and no page is shown.
                if (result.Result != null)
                {
                    var page = new Views.CalificacionPage(result.Result);
                    await Navigation.PushModalAsync(page);
                    // The subscription is removed on the first message whatever its value, so a
                    // false message ends listening and leaves the modal open.
                    MessagingCenter.Subscribe<CalificacionViewModel, bool>(this, "Calificado", (viewModel, b) =>
                    { 
                        MessagingCenter.Unsubscribe<CalificacionViewModel, bool>(this, "Calificado");
                        if (b)
                        {
                            // Not awaited: the modal starts closing and the next pending-rating
                            // check starts at once, repeating until the service returns null.
                            Navigation.PopModalAsync(true);  
                            BuscarCalificacionesPendientes();
                        }
                    });
                }
            }
            // Reached right after the modal is pushed, not after it closes, so the loading flag
            // does not cover the time the user spends rating.
            IsLoading = false;
        }
    }
}
