/*
 * Shows the stations of one route, lets the user mark a departure and an arrival station in the
 * list, opens a detail card with a map pin and photo for a single station, and finally opens the
 * schedules for the chosen pair. Selection lives only in each station's SeleccionadoInicio and
 * SeleccionadoFin flags inside the view model's Estaciones list. The detail button stores the
 * station's coordinates in _latitud and _longitud, which the map click and the address tap later
 * read to launch the external maps app. Until a card has been opened, those coordinates are the
 * decimal default of zero.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using BraleDex.ViewModel;
using BraleDex.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;
using System.Linq;
using BraleDex.Entities;
using BraleDex.Helpers;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstacionesPage : ContentPage
    {
        /// <summary>
        /// Supplies the station list whose flags are both the selection state and the source of the
        /// IDs passed on to HorariosPage.
        /// </summary>
        private EstacionesViewModel _vm;
        /// <summary>
        /// Coordinates of the station last opened in the detail card, kept as decimal and converted
        /// to double only for the map.
        /// </summary>
        private decimal _latitud;
        private decimal _longitud;

        public EstacionesPage(long idRuta)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            _vm = new EstacionesViewModel(idRuta);
            BindingContext = _vm;
            
            // Tapping the address label opens the same external maps query as a click on the map.
            TapGestureRecognizer tapGestureRecognizerDireccion = new TapGestureRecognizer(view => DireccionEstacionMapsTapped(view));
            EstacionDes.GestureRecognizers.Add(tapGestureRecognizerDireccion);

            // GradientButtonSec_OnClicked returns the map to this same position when the card is
            // closed.
            map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(19.4326018, -99.1353936), 12);
        }

        /// <summary>
        /// Tapping a selected station clears both of its flags. Otherwise the tapped station moves
        /// the start if it lies before the current start, or becomes the end. For example, with the
        /// start at Orden 3, tapping Orden 1 moves the start to 1, while tapping Orden 5 sets the
        /// end to 5 and drops any earlier end.
        /// </summary>
        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Estacion estacion)
            {
                var estacionInicio = _vm.Estaciones.FirstOrDefault(x => x.SeleccionadoInicio);
                var estacionFin = _vm.Estaciones.FirstOrDefault(x => x.SeleccionadoFin);

                if (estacion == estacionInicio || estacion == estacionFin)
                {
                    _vm.Estaciones.FirstOrDefault(x => x.Id == estacion.Id).SeleccionadoInicio = false;
                    _vm.Estaciones.FirstOrDefault(x => x.Id == estacion.Id).SeleccionadoFin    = false;
                }
                else if (estacionInicio != null)
                {
                    // When the start moves earlier, an existing end is kept, so the range still
                    // runs from start to end.
                    if (estacionInicio.Orden > estacion.Orden)
                    {
                        _vm.Estaciones.FirstOrDefault(x => x.Id == estacionInicio.Id).SeleccionadoInicio = false;
                        _vm.Estaciones.FirstOrDefault(x => x.Id == estacion.Id).SeleccionadoInicio = true;
                    }
                    else
                    {
                        // Clearing every end flag first keeps at most one arrival station.
                        _vm.Estaciones.ForEach(x => x.SeleccionadoFin = false);
                        _vm.Estaciones.FirstOrDefault(x => x.Id == estacion.Id).SeleccionadoFin = true;
                    }
                }
                else if (estacionFin != null)
                {
                    _vm.Estaciones.ForEach(x => x.SeleccionadoFin = false);
                    _vm.Estaciones.FirstOrDefault(x => x.Id == estacion.Id).SeleccionadoInicio = true;
                }
                else
                {
                    _vm.Estaciones.FirstOrDefault(x => x.Id == estacion.Id).SeleccionadoInicio = true;
                }
            }
        }

        private void GradientButton_OnClicked(object sender, EventArgs e)
        {
            if (sender is GradientButton button)
            {
                // The button's ClassId carries the station Id as text; long.Parse throws if it is
                // not a whole number.
                var id = button.ClassId;

                var estacion = _vm.Estaciones.FirstOrDefault(x => x.Id == long.Parse(id));

                EstacionNom.Text = estacion.Nombre;
                EstacionDes.Text = estacion.Direccion;
                _latitud         = estacion.Latitud;
                _longitud        = estacion.Longitud;
                foto.Source      = estacion.Foto;
                
                AddMarker(Convert.ToDouble(_latitud), Convert.ToDouble(_longitud), estacion.Direccion);

                // The list and the select button stay disabled while the card is shown, and
                // GradientButtonSec_OnClicked enables them again.
                LvEstaciones.IsEnabled  = false;
                BtnSeleccionar.IsEnabled       = false;
                CvEstacion.IsVisible    = true;
            }
        }

        private async void AddMarker(double latitud, double longitud, string direccion)
        {
            var icon = BitmapDescriptorFactory.FromView(new BindingPinView());

            // Waits one second before touching the pins. As an async void method it cannot be
            // awaited, so the caller returns right away.
            await Task.Delay(1000);

            map.Pins.Clear();
            map.IsIndoorEnabled = true;

            var pin = new Pin()
            {
                Type     = PinType.Place,
                Label    = string.IsNullOrEmpty(direccion) ? "-" : direccion,
                Position = new Position(latitud, longitud),
                IsDraggable = false
            };
            
            map.Pins.Add(pin);

            // The map is locked, so a tap on it counts as a map click rather than a pan or zoom.
            map.HasRotationEnabled = false;
            map.HasScrollEnabled = false;
            map.HasZoomEnabled = false;
            // Removing the handler before adding it keeps exactly one subscription, however many
            // cards are opened.
            map.MapClicked -= MapOnMapClicked;
            map.MapClicked += MapOnMapClicked;
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(latitud, longitud), Distance.FromMeters(70)), true);
        }
        
        private void MapOnMapClicked(object sender, MapClickedEventArgs e)
        {
            var uri = string.Empty;

            // The first action runs on iOS and the second on Android.
            Device.OnPlatform(() =>
                              {
                                  uri =
                                      "http://maps.apple.com/maps";
                              },
                              () =>
                              {
                                  uri =
                                      "http://maps.google.com/maps";
                              });

            // The query is latitude,longitude from the last station opened, with a decimal point
            // in any culture.
            Device.OpenUri(new Uri(FormattableString.Invariant($"{uri}?q={_latitud},{_longitud}")));
        }

        private void GradientButtonSec_OnClicked(object sender, EventArgs e)
        {
            CvEstacion.IsVisible = false;
            LvEstaciones.IsEnabled = true;
            BtnSeleccionar.IsEnabled = true;
            
            // Moves to the initial position without animation at a 70 m radius and leaves the last
            // pin in place.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(19.4326018, -99.1353936), Distance.FromMeters(70)), false);
        }

        private async void Seleccionar_OnClicked(object sender, EventArgs e)
        {
            // Messages come from the AppResources resources in the assembly that holds
            // TranslateExtension, in the culture chosen through the multilingual plugin.
            var resmgr = new ResourceManager("BraleDex.Resources.AppResources",
                                             typeof(TranslateExtension).GetTypeInfo().Assembly);
            var ci     = CrossMultilingual.Current.CurrentCultureInfo;

            // Both a departure and an arrival must be flagged; for each one that is missing, a
            // localized alert is shown and the method stops.
            if (_vm.Estaciones.All(x => !x.SeleccionadoInicio))
            {
                await Application.Current.MainPage.DisplayAlert("Error",
                                                                 resmgr.GetString("DebeSeleccionarEstacionSalida",
                                                                                  ci),
                                                                 "Ok");

                return;
            }

            if (_vm.Estaciones.All(x => !x.SeleccionadoFin))
            {
                await Application.Current.MainPage.DisplayAlert("Error",
                                                                 resmgr.GetString("DebeSeleccionarEstacionLlegada",
                                                                                  ci),
                                                                 "Ok");

                return;
            }

            // Opens the schedules modally with the route Id plus the start and end station Ids.
            Navigation.PushModalAsync(new HorariosPage(_vm.IdRuta, _vm.Estaciones.FirstOrDefault(x => x.SeleccionadoInicio).Id, _vm.Estaciones.FirstOrDefault(x => x.SeleccionadoFin).Id));
        }

        /// <summary>
        /// The tapped view is not used; only the stored coordinates decide the query.
        /// </summary>
        private async void DireccionEstacionMapsTapped(View view)
        {
            var uri = string.Empty;

            Device.OnPlatform(() =>
                              {
                                  uri =
                                      "http://maps.apple.com/maps";
                              },
                              () =>
                              {
                                  uri =
                                      "http://maps.google.com/maps";
                              });

            Device.OpenUri(new Uri(FormattableString.Invariant($"{uri}?q={_latitud},{_longitud}")));
        }
    }
}
