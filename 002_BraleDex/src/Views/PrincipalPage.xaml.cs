/*
 * Drives the main map screen, where the user picks an origin and a destination by panning a Google
 * map, checks each pick against coverage zones, and starts a route search. When the camera stops,
 * Map_CameraIdled reverse-geocodes the centre into an Ubicacion and stores it on the view model.
 * Changes to those locations flow back through _vm_PropertyChanged, which redraws the zone overlay
 * and recentres the camera. AreaOrigen and OverlayPolygon keep a single polygon on the map whose
 * holes are the zones of one type, and FindPoint with the ray-cast helpers tests points against
 * those holes. The view model's UpdateUbicacion flag keeps the two handlers from feeding each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using BraleDex.Entities;
using BraleDex.Helpers;
using BraleDex.ViewModel;
using BraleDex.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace BraleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipalPage : ContentPage
    {
        /// <summary>
        /// Hex colours for the origin and destination zone overlays; OverlayPolygon uses each for
        /// the stroke and, at a tenth of its alpha, for the fill.
        /// </summary>
        private readonly string _origenColor = "#DC0083";
        private readonly string _destinoColor = "#000276";
        private readonly double _defaultZoomLevel = 12;
        /// <summary>
        /// Lowest zoom Map_CameraIdled allows; a camera that stops further out is moved back in to
        /// this level at the same target.
        /// </summary>
        private readonly double _minZoomLevel = 8;
        private readonly double _defaultLatitud = 19.432601;
        private readonly double _defaultLongitud = -99.133342;

        /// <summary>
        /// Recreated by every Initialize call, so after OpenViajes the page binds to a fresh view
        /// model.
        /// </summary>
        private PrincipalViewModel _vm;

        public PrincipalPage()
        {
            InitializeComponent();
            Initialize();

            // A NuevoViaje message from AsientosViewModel resets this page and opens the trips
            // page through OpenViajes.
            MessagingCenter.Subscribe<AsientosViewModel>(this, "NuevoViaje", (model) =>
            {
                OpenViajes();
            });
        }

        private void Initialize()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            _vm = new PrincipalViewModel(Navigation);
            _vm.PropertyChanged += _vm_PropertyChanged;

            BindingContext = _vm;

            map.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(_defaultLatitud, _defaultLongitud), _defaultZoomLevel);
            map.UiSettings.ZoomControlsEnabled = false;

            // OpenViajes runs this again after a booking; the handler stays attached once.
            map.CameraIdled -= Map_CameraIdled;
            map.CameraIdled += Map_CameraIdled;

            // The out-of-zone label starts hidden; ValidarUbicacion shows it once a checked point
            // falls outside every zone hole.
            LabelZona.IsVisible = false;

            MapStyle();
        }

        private async void Map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            // Detached for the whole run, so CameraIdled events raised by the MoveCamera below or
            // during the geocoding await do not re-enter this handler; it is attached again at the
            // end.
            map.CameraIdled -= Map_CameraIdled;
            // Keep the zoom at no less than _minZoomLevel.
            if (map.CameraPosition.Zoom < _minZoomLevel)
            {
                await map.MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position(map.CameraPosition.Target.Latitude, map.CameraPosition.Target.Longitude), _minZoomLevel));
            }

            // The camera centre becomes a location only while the user is choosing an origin or
            // destination.
            if (_vm.IsSelectedDestino || _vm.IsSelectedOrigen)
            {
                // Localized strings come from the AppResources resource set in the assembly of
                // TranslateExtension, in the culture the multilingual plugin reports.
                var assembly = typeof(TranslateExtension).GetTypeInfo().Assembly;
                ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", assembly);
                System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

                // With this flag false, _vm_PropertyChanged ignores the assignments below, so
                // storing the picked location does not recentre the camera or redraw the overlay;
                // it is set back to true afterwards.
                _vm.UpdateUbicacion = false;

                double latitud = e.Position.Target.Latitude;
                double longitud = e.Position.Target.Longitude;

                string direccion = string.Empty;

                try
                {
                    Geocoder geoCoder = new Geocoder();
                    var address = await geoCoder.GetAddressesForPositionAsync(new Position(latitud, longitud));
                    // The first address returned becomes the label; a null result gives an empty
                    // string.
                    direccion = address != null ? address.FirstOrDefault() : string.Empty;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(resmgr.GetString("NoSeEncontroLaUbicacion", ci) + " " + ex.Message);
                    // If reverse geocoding throws, the coordinates themselves, joined by a comma,
                    // become the address text.
                    direccion = $"{latitud},{longitud}";
                }

                Ubicacion ubicacion = new Ubicacion
                {
                    Latitud = latitud,
                    Longitud = longitud,
                    Direccion = direccion
                };

                // If both selection flags are set, the same Ubicacion instance is stored as origin
                // and as destination.
                if (_vm.IsSelectedDestino)
                {
                    _vm.UbicacionDestino = ubicacion;
                }

                if (_vm.IsSelectedOrigen)
                {
                    _vm.UbicacionOrigen = ubicacion;
                }

                // Checked against whichever zone polygon was drawn last, since only one is on the
                // map at a time.
                ValidarUbicacion(ubicacion.Latitud, ubicacion.Longitud);

                _vm.UpdateUbicacion = true;
            }

            map.CameraIdled += Map_CameraIdled;
        }

        private async void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to origin or destination changes made while UpdateUbicacion is true,
            // which excludes those made by Map_CameraIdled.
            if (_vm.UpdateUbicacion && (e.PropertyName == nameof(_vm.UbicacionOrigen) || e.PropertyName == nameof(_vm.UbicacionDestino)))
            {
                // Fallback camera target, used when the new location is missing or has latitude 0.
                Position position = new Position(19.3906797, -99.2840405);
                double zoomLevel = 16;

                var defaultPosition = new Position(19.3906797, -99.2840405);

                bool ubicacionValida = true;

                if (e.PropertyName == nameof(_vm.UbicacionOrigen))
                {
                    // A null location, or one with latitude exactly 0, counts as unset; the camera
                    // then goes to the fallback and the selection flag is cleared.
                    ubicacionValida = _vm.UbicacionOrigen != null && _vm.UbicacionOrigen.Latitud != 0;

                    position = ubicacionValida ? new Position(_vm.UbicacionOrigen.Latitud, _vm.UbicacionOrigen.Longitud) : defaultPosition;
                    // The overlay is redrawn with this type's zones before the point is tested, so
                    // ValidarUbicacion checks it against the matching zones.
                    AreaOrigen(TipoUbicacion.Origen);

                    if (!ubicacionValida)
                    {
                        _vm.IsSelectedOrigen = false;
                    }
                }

                if (e.PropertyName == nameof(_vm.UbicacionDestino))
                {
                    ubicacionValida = _vm.UbicacionDestino != null && _vm.UbicacionDestino.Latitud != 0;

                    position = ubicacionValida ? new Position(_vm.UbicacionDestino.Latitud, _vm.UbicacionDestino.Longitud) : defaultPosition;
                    AreaOrigen(TipoUbicacion.Destino);

                    if (!ubicacionValida)
                    {
                        _vm.IsSelectedDestino = false;
                    }
                }

                // The label is re-evaluated only for a real location; for an unset one it keeps
                // its current state.
                if (ubicacionValida)
                {
                    ValidarUbicacion(position.Latitude, position.Longitude);
                }

                await map.MoveCamera(CameraUpdateFactory.NewPositionZoom(position, zoomLevel));
            }
        }

        private void MapStyle()
        {
            // The style tints all features with one hue, hides points of interest and transit, and
            // lowers the saturation of roads and water.
            String styleJson = @"[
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

            map.MapStyle = Xamarin.Forms.GoogleMaps.MapStyle.FromJson(styleJson);
        }

        private void AreaOrigen(TipoUbicacion tipo)
        {
            // Each entry is one coordinate ring of the zone, converted to map positions, and
            // becomes a hole in the overlay.
            List<Position[]> origenes = new List<Position[]>();

            if (tipo == TipoUbicacion.Origen)
            {
                // Only the first zone flagged as origin is used; with none, the list stays empty
                // and the overlay is drawn with no holes.
                var origenesZonas = _vm.ZonasCobertura.FirstOrDefault(x => x.Origen);

                if (origenesZonas != null)
                {
                    var origen = origenesZonas.Coordinates;

                    foreach (var item in origen)
                    {
                        var hole = item.Select(x => new Position(x.Latitude, x.Longitude)).ToArray();

                        origenes.Add(hole);
                    }
                }

                OverlayPolygon(_origenColor, origenes);
            }

            if (tipo == TipoUbicacion.Destino)
            {
                // Mirrors the origin branch with the first zone flagged Destino; the list keeps
                // its name but holds destination rings here.
                var destinoZonas = _vm.ZonasCobertura.FirstOrDefault(x => x.Destino);

                if (destinoZonas != null)
                {
                    var destino = destinoZonas.Coordinates;

                    foreach (var item in destino)
                    {
                        var hole = item.Select(x => new Position(x.Latitude, x.Longitude)).ToArray();

                        origenes.Add(hole);
                    }
                }

                OverlayPolygon(_destinoColor, origenes);
            }
        }

        private void OverlayPolygon(string color, List<Position[]> holes)
        {
            // Clearing first keeps a single polygon on the map, which FindPoint relies on by
            // reading index 0.
            map.Polygons.Clear();

            Polygon polygon = new Polygon();

            // The outer ring is a fixed four-corner area and the zone rings are holes in it, so
            // the tinted fill covers the surroundings and leaves the zones themselves clear.
            polygon.Positions.Add(new Position(35.966226, -123.9654727));
            polygon.Positions.Add(new Position(31.761704, -73.3543557));
            polygon.Positions.Add(new Position(10.909916, -75.0309457));
            polygon.Positions.Add(new Position(7.926881, -118.2077577));

            polygon.StrokeColor = Color.FromHex(color);
            polygon.StrokeWidth = 1;

            polygon.FillColor = Color.FromHex(color).MultiplyAlpha(0.1);

            polygon.Tag = "POLYGON";

            foreach (var hole in holes)
            {
                polygon.Holes.Add(hole);
            }

            map.Polygons.Add(polygon);
        }

        private void ValidarUbicacion(double latitude, double longitude)
        {
            if (FindPoint(latitude, longitude))
            {
                LabelZona.IsVisible = false;
            }
            else
            {
                LabelZona.IsVisible = true;
            }
        }

        /// <summary>
        /// Find a point in a list of vertices (Polygon)
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        public bool FindPoint(double latitude, double longitude)
        {
            // With no overlay drawn, any point is accepted.
            if (map.Polygons == null || map.Polygons.Count() == 0)
                return true;

            var toGet = map.Polygons[0];

            // The point passes if it lies inside any hole of the first polygon; a polygon with no
            // holes rejects every point.
            foreach (var singleMember in toGet.Holes.ToList())
            {
                // The ray-cast helpers treat latitude as Y and longitude as X.
                var vertex = singleMember.Select(x => new Ubicacion { Latitud = x.Latitude, Longitud = x.Longitude }).ToList();
                var point = new Ubicacion { Latitud = latitude, Longitud = longitude };

                if (IsPointInPolygon(point, vertex))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Whether or not a point lies inside a polygon built of vertices
        /// </summary>
        /// <remarks>
        /// Based on the ray cast algorithm
        /// https://en.wikipedia.org/wiki/Point_in_polygon
        /// </remarks>
        private bool IsPointInPolygon(Ubicacion tap, List<Ubicacion> vertices)
        {
            int crossings = 0;

            // Edges join consecutive vertices only, so a list of n vertices gives n-1 edges; with
            // fewer than two vertices no edge is tested and the result is false.
            for (int i = 0; i < vertices.Count() - 1; i++)
            {
                if (RayCastIntersect(tap, vertices[i], vertices[i + 1]))
                {
                    crossings++;
                }
            }

            // odd number of crossings?
            return (crossings % 2 == 1);
        }

        /// <summary>
        /// Casts a ray on both axis
        /// </summary>
        /// <remarks>
        /// Checks for edges to see if its an intesecting line.
        /// https://en.wikipedia.org/wiki/Point_in_polygon
        /// </remarks>
        private bool RayCastIntersect(Ubicacion tap, Ubicacion vertA, Ubicacion vertB)
        {
            double aY = vertA.Latitud;
            double bY = vertB.Latitud;
            double aX = vertA.Longitud;
            double bX = vertB.Longitud;
            double pY = tap.Latitud;
            double pX = tap.Longitud;

            // The comparisons are strict, so an edge whose endpoint sits exactly on the point's
            // latitude or longitude is not skipped here.
            if ((aY > pY && bY > pY) ||
                (aY < pY && bY < pY) ||
                (aX < pX && bX < pX))
            {
                return false; // a and b can't both be above or below pt.y, and a or
                              // b must be east of pt.x
            }

            // An edge with equal longitudes has no slope: it is crossed when it lies east of the point.
            if (aX == bX)
                return aX > pX;

            // Example: A at latitude 0, longitude 0 and B at latitude 2, longitude 2, with the
            // point at latitude 1, longitude 0, give m = 1, bee = 0 and x = 1, which is east of 0,
            // so the edge counts as crossed.
            double m = (aY - bY) / (aX - bX); // Rise over run
            double bee = (-aX) * m + aY; // y = mx + b
            double x = (pY - bee) / m; // algebra is neat!

            // The ray runs east, so only an intersection at a greater longitude than the point
            // counts.
            return x > pX;
        }

        public async void OpenViajes()
        {
            // Every modal page is popped before the navigation stack is reset to its root.
            await PopToRootModalAsync();
            await Navigation.PopToRootAsync();

            // Rebuilds the view model, bindings, starting camera, handler and label state so the
            // map starts fresh for the next trip.
            Initialize();

            // Notifies "Home" subscribers before the trips page is pushed modally.
            MessagingCenter.Send(this, "Home");

            await Navigation.PushModalAsync(new ViajesPage());
        }

        private async Task PopToRootModalAsync()
        {
            // Pops one page at a time and awaits each pop, so every loop check sees the updated
            // stack.
            while (Navigation.ModalStack.Any())
            {
                await Navigation.PopModalAsync();
            }
        }

        private async void BuscarButton_OnClicked(object sender, EventArgs e)
        {
            // Same localized resource lookup as in Map_CameraIdled.
            var assembly = typeof(TranslateExtension).GetTypeInfo().Assembly;
            ResourceManager resmgr = new ResourceManager("BraleDex.Resources.AppResources", assembly);
            System.Globalization.CultureInfo ci = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;

            // Latitude 0 marks a location that has not been chosen yet.
            if (_vm.UbicacionOrigen.Latitud == 0)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("UbicacionOrigenNoSeleccionada", ci), resmgr.GetString("Ok", ci));
                return;
            }

            if (_vm.UbicacionDestino.Latitud == 0)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("UbicacionDestinoNoSeleccionada", ci), resmgr.GetString("Ok", ci));
                return;
            }

            // Each point must fall inside a hole of its own type's polygon, drawn just before its
            // test, before a route search is allowed.
            AreaOrigen(TipoUbicacion.Origen);
            if (!FindPoint(_vm.UbicacionOrigen.Latitud, _vm.UbicacionOrigen.Longitud) || _vm.UbicacionOrigen.Latitud == 0)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("UbicacionOrigenNoSeEncuentraDentroDeLaZona", ci), resmgr.GetString("Ok", ci));
                return;
            }

            AreaOrigen(TipoUbicacion.Destino);
            if (!FindPoint(_vm.UbicacionDestino.Latitud, _vm.UbicacionDestino.Longitud) || _vm.UbicacionDestino.Latitud == 0)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("UbicacionDestinoNoSeEncuentraDentroDeLaZona", ci), resmgr.GetString("Ok", ci));
                return;
            }

            // Reached only when both points are set and inside their zones; the map is left
            // showing the destination overlay.
            _vm.BuscarRutas();
        }
    }
}
