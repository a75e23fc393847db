/*
 * Shows a map page for travel routes between an origin and a destination, backed by a
 * RutasMapaViewModel that receives the page's Navigation and both locations. The constructor binds
 * the view model and sets the starting camera and map style. When the carousel selects a route,
 * its stops are drawn as pins and its encoded path as a polyline, and the camera is fitted to the
 * stops. The reserve button reads the carousel's current position to choose the same route and
 * opens its schedules modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleDex.Entities;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RutasMapaPage : ContentPage
    {
        /// <summary>
        /// Hex color without an alpha part, so the polyline's opacity comes only from the
        /// MultiplyAlpha(0.4) call below.
        /// </summary>
        private readonly string _lineColor = "#fd3f6a";

        /// <summary>
        /// Starting camera target, used only for InitialCameraUpdate before any route is selected.
        /// </summary>
        double _defaultLatitud = 19.432601;
        double _defaultLongitud = -99.133342;
        double _minZoomLevel = 8;
        double _defaultZoomLevel = 12;

        BraleDex.ViewModel.RutasMapaViewModel _vm;

        /// <summary>
        /// Despite their names, north and south hold the largest and smallest stop longitude, and
        /// east and west the largest and smallest latitude.
        /// </summary>
        double north;
        double south;
        double west;
        double east;

        public RutasMapaPage(Ubicacion origen, Ubicacion destino)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            _vm = new ViewModel.RutasMapaViewModel(Navigation, origen, destino);
            _vm.PropertyChanged += _vm_PropertyChanged;
            // At zoom 12 the map opens on the default position until a route selection moves the
            // camera.
            map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(_defaultLatitud, _defaultLongitud), _defaultZoomLevel);
            map.UiSettings.ZoomControlsEnabled = false;
            // Set after the view model exists so that XAML bindings, including the carousel's
            // items, resolve against it.
            BindingContext = _vm;
            MapStyle();
        }

        void _vm_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Rutas")
            {
            }
        }

        private void MapStyle()
        {
            // Style rules: tint every feature with a hue, hide points of interest and transit,
            // reduce road saturation by 70, and simplify water while reducing its saturation by
            // 60.
            var json = @"[
                {
                    'featureType': 'all',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'hue': '#e7ecf0'
                        }
                    ]
                },
                {
                    'featureType': 'poi',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'visibility': 'off'
                        }
                    ]
                },
                {
                    'featureType': 'road',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'saturation': -70
                        }
                    ]
                },
                {
                    'featureType': 'transit',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'visibility': 'off'
                        }
                    ]
                },
                {
                    'featureType': 'water',
                    'elementType': 'all',
                    'stylers': [
                        {
                            'visibility': 'simplified'
                        },
                        {
                            'saturation': -60
                        }
                    ]
                }
            ]";
            map.MapStyle = Xamarin.Forms.GoogleMaps.MapStyle.FromJson(json);
        }

        /// <summary>
        /// Redraws the map for the route at the newly selected carousel index, then fits the camera
        /// around its stops.
        /// </summary>
        async void CarouselViewControl_PositionSelected(object sender, global::CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            // Cleared first so switching routes never leaves the previous route's pins or line
            // behind.
            map.Polylines.Clear();
            map.Pins.Clear();
            if (_vm.Rutas != null && _vm.Rutas.Any())
            {
                // Set before drawing and reset only after the camera move has been awaited.
                _vm.IsLoading = true;
                var ruta = _vm.Rutas[e.NewValue];
                // Every bound starts from the first stop so the min/max tests compare real values.
                // With no stops, all four stay 0 and the camera is fitted to the point (0,0).
                north = ruta.Paradas.FirstOrDefault()?.Longitud ?? 0;
                south = ruta.Paradas.FirstOrDefault()?.Longitud ?? 0;
                west = ruta.Paradas.FirstOrDefault()?.Latitud ?? 0;
                east = ruta.Paradas.FirstOrDefault()?.Latitud ?? 0;
                foreach (var parada in ruta.Paradas)
                {
                    Pin pin = new Pin()
                    {
                        Type = PinType.Place,
                        Label = parada.Nombre,
                        Address = parada.Direccion,
                        Position = new Position(parada.Latitud, parada.Longitud),
                        IsDraggable = false,
                        Icon = BitmapDescriptorFactory.FromView(new Common.BindingPinEstacionView(),null)
                    };
                    map.Pins.Add(pin);
                    if (parada.Longitud > north)
                    {
                        north = parada.Longitud;
                    }
                    if (parada.Longitud < south)
                    {
                        south = parada.Longitud;
                    }
                    if (parada.Latitud > east)
                    {
                        east = parada.Latitud;
                    }
                    if (parada.Latitud < west)
                    {
                        west = parada.Latitud;
                    }
                }
                // A route with a blank path still gets its pins and camera fit, just no line.
                if (!String.IsNullOrWhiteSpace(ruta.Path))
                {
                    // Helpers.GooglePoints.Decode turns the encoded path string into the
                    // coordinates the polyline follows.
                    IEnumerable<Coordinate> path = Helpers.GooglePoints.Decode(ruta.Path);
                    var polyline = new Xamarin.Forms.GoogleMaps.Polyline();
                    polyline.StrokeColor = Color.FromHex(_lineColor).MultiplyAlpha(0.4);
                    polyline.StrokeWidth = 6.0f;
                    polyline.IsClickable = false;
                    polyline.Tag = "POLYLINE";
                    foreach (var point in path)
                    {
                        polyline.Positions.Add(new Position(point.Latitude, point.Longitude));
                    }
                    map.Polylines.Add(polyline);
                }
                // The first Position is (smallest latitude, smallest longitude) and the second is
                // (largest latitude, largest longitude). For example, stops at (19.40, -99.20) and
                // (19.45, -99.10) give Bounds((19.40, -99.20), (19.45, -99.10)).
                var bounds = new Bounds(new Position(west, south), new Position(east, north));
                // The 50 is padding, keeping edge pins inside the visible area.
                await map.MoveCamera(CameraUpdateFactory.NewBounds(bounds, 50));
                _vm.IsLoading = false;
            }
        }

        private void ReservarRutaButton_OnClicked(object sender, EventArgs e)
        {
            // Carousel.Position indexes Rutas just as e.NewValue does in the selection handler, so
            // the route reserved is the one on screen.
            RutaCard ruta = _vm.Rutas[Carousel.Position];
            // The modal push is not awaited, so this handler returns before HorariosPage is shown.
            Navigation.PushModalAsync(new HorariosPage(ruta.IdRuta, ruta.Origen.IdRutaPunto, ruta.Destino.IdRutaPunto));
        }
    }
}
