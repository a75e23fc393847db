// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): a map view with no tiles.
// It keeps its pins, lines and polygons, and its camera: MoveCamera and MoveToRegion set
// CameraPosition and raise CameraIdled, as the real map does once the camera stops. Reverse
// geocoding asks Geocoder.AddressesForPosition, which the package's Android part sets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public sealed class Bounds
    {
        public Bounds(Position southWest, Position northEast)
        {
            SouthWest = southWest;
            NorthEast = northEast;
        }

        public Position SouthWest { get; }
        public Position NorthEast { get; }
        public Position Center => new Position((SouthWest.Latitude + NorthEast.Latitude) / 2, (SouthWest.Longitude + NorthEast.Longitude) / 2);
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }
        public double Zoom { get; }
    }

    /// <summary>
    /// A camera move: either a target and zoom, or bounds to fit.
    /// </summary>
    public sealed class CameraUpdate
    {
        internal CameraUpdate(Position position, double zoom, Bounds bounds)
        {
            Position = position;
            Zoom = zoom;
            Bounds = bounds;
        }

        public Position Position { get; }
        public double Zoom { get; }
        public Bounds Bounds { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewPositionZoom(Position position, double zoom) => new CameraUpdate(position, zoom, null);

        /// <summary>
        /// The padding is dropped in this stub, while the real package keeps that many pixels
        /// between the bounds and the view's edges; Resolve ignores the zoom of 0 here and works
        /// one out from the bounds.
        /// </summary>
        public static CameraUpdate NewBounds(Bounds bounds, int padding) => new CameraUpdate(bounds.Center, 0, bounds);
    }

    public enum AnimationStatus { Canceled, Finished }

    public enum PinType { Generic, Place, SavedPin }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(View view, string id)
        {
            View = view;
            Id = id;
        }

        public View View { get; }
        public string Id { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromView(View view, string id = null) => new BitmapDescriptor(view, id);
    }

    public sealed class MapStyle
    {
        MapStyle(string jsonStyle)
        {
            JsonStyle = jsonStyle;
        }

        public string JsonStyle { get; }

        public static MapStyle FromJson(string json) => new MapStyle(json);
    }

    public sealed class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public bool IsDraggable { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    public sealed class Polyline
    {
        public IList<Position> Positions { get; } = new List<Position>();
        public Color StrokeColor { get; set; } = Color.Blue;
        public float StrokeWidth { get; set; } = 1f;
        public bool IsClickable { get; set; }
        public object Tag { get; set; }
    }

    public sealed class Polygon
    {
        public IList<Position> Positions { get; } = new List<Position>();
        public IList<Position[]> Holes { get; } = new List<Position[]>();
        public Color StrokeColor { get; set; } = Color.Blue;
        public float StrokeWidth { get; set; } = 1f;
        public Color FillColor { get; set; } = Color.Blue;
        public object Tag { get; set; }
    }

    public sealed class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
        internal CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    public sealed class MapClickedEventArgs : EventArgs
    {
        internal MapClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    /// <summary>
    /// The platform's reverse geocoder. Xamarin.FormsGoogleMaps.Init points AddressesForPosition
    /// at its service; with none set there is no geocoding service and the lookup fails.
    /// </summary>
    public sealed class Geocoder
    {
        public static Func<Position, Task<IEnumerable<string>>> AddressesForPosition { get; set; }

        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position)
        {
            var lookup = AddressesForPosition;
            if (lookup == null) throw new InvalidOperationException("No geocoding service is available.");
            return lookup(position);
        }
    }

    public class Map : View
    {
        const double MaxZoom = 21;
        CameraUpdate _initialCameraUpdate;

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();
        public IList<Polygon> Polygons { get; } = new ObservableCollection<Polygon>();
        public UiSettings UiSettings { get; } = new UiSettings();
        public MapStyle MapStyle { get; set; }
        public bool IsIndoorEnabled { get; set; }
        public bool HasRotationEnabled { get; set; } = true;
        public bool HasScrollEnabled { get; set; } = true;
        public bool HasZoomEnabled { get; set; } = true;

        /// <summary>
        /// Where the camera is; null until a camera update has been given.
        /// </summary>
        public CameraPosition CameraPosition { get; private set; }

        public event EventHandler<CameraIdledEventArgs> CameraIdled;
        public event EventHandler<MapClickedEventArgs> MapClicked;

        /// <summary>
        /// The camera the map opens with.
        /// </summary>
        public CameraUpdate InitialCameraUpdate
        {
            get => _initialCameraUpdate;
            set
            {
                _initialCameraUpdate = value;
                CameraPosition = Resolve(value);
            }
        }

        /// <summary>
        /// CameraIdled fires synchronously inside this call, whereas the real map reports it later,
        /// once the platform camera has stopped moving.
        /// </summary>
        public Task<AnimationStatus> MoveCamera(CameraUpdate cameraUpdate)
        {
            SetCamera(Resolve(cameraUpdate));
            return Task.FromResult(AnimationStatus.Finished);
        }

        /// <summary>
        /// The animate argument is ignored, so the camera jumps at once even when it is true; the
        /// real map animates the move in that case.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate)
        {
            // The region's diameter in degrees of latitude (about 111,320 m each).
            SetCamera(new CameraPosition(mapSpan.Center, ZoomFor(2 * mapSpan.Radius.Meters / 111320)));
        }

        /// <summary>
        /// A tap on the map at the given point, as the platform reports it.
        /// </summary>
        public void SendMapClicked(Position point)
        {
            MapClicked?.Invoke(this, new MapClickedEventArgs(point));
        }

        void SetCamera(CameraPosition position)
        {
            CameraPosition = position;
            CameraIdled?.Invoke(this, new CameraIdledEventArgs(position));
        }

        static CameraPosition Resolve(CameraUpdate update)
        {
            if (update.Bounds == null) return new CameraPosition(update.Position, update.Zoom);
            var bounds = update.Bounds;
            // The larger of the latitude and longitude spans is fitted with no view size or
            // padding. For example, a span of 0.5 gives log2(360 / 0.5) = log2(720), about 9.5.
            // The real map picks the zoom from the view's size in pixels.
            var span = Math.Max(bounds.NorthEast.Latitude - bounds.SouthWest.Latitude, bounds.NorthEast.Longitude - bounds.SouthWest.Longitude);
            return new CameraPosition(bounds.Center, ZoomFor(span));
        }

        /// <summary>
        /// The zoom level at which the given span of degrees fills the view (zoom 0 shows 360).
        /// </summary>
        static double ZoomFor(double degrees) => Math.Max(0, Math.Min(MaxZoom, Math.Log(360 / degrees, 2)));
    }
}
