// Stand-in for Google Play services maps (Android.Gms.Maps, .Model): map views whose maps record
// markers, lines and camera for the device's screen; and Android.Locations, whose location manager
// and "my location" maps get the device's "location LAT LNG" fixes.
namespace Android.Gms.Maps
{
    using System.Collections.Generic;
    using System.Linq;
    using Android.App;
    using Android.Content;
    using Android.Gms.Maps.Model;
    using Android.Locations;
    using Android.OS;
    using Android.Util;
    using Android.Views;
    using Android.Widget;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public static class MapsInitializer
    {
        /// <summary>
        /// Empty here; the library's Initialize prepares the maps API so that its factories can be
        /// used before a map is ready.
        /// </summary>
        public static void Initialize(Context context) { }
    }

    /// <summary>A map view; its map is made on first use.</summary>
    public class MapView : FrameLayout
    {
        private GoogleMap _map;
        public MapView(Context context) : base(context) { }
        public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public GoogleMap Map
        {
            get
            {
                if (_map == null)
                {
                    _map = new GoogleMap();
                    Device.Current.Maps.Add(_map);
                }

                return _map;
            }
        }

        internal GoogleMap MapOrNull => _map;
        public void GetMapAsync(IOnMapReadyCallback callback) => Device.Current.Loop.Post(() => callback.OnMapReady(Map), 0);
        public void OnCreate(Bundle savedInstanceState) { }
        public void OnResume() { }
        public void OnPause() { }
        public void OnLowMemory() { }
        public void OnSaveInstanceState(Bundle outState) { }
        public void OnDestroy() => Device.Current?.Maps.Remove(_map);
    }

    /// <summary>A map fragment showing a map view.</summary>
    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(Activity);
    }

    public class UiSettings : Java.Lang.Object
    {
        /// <summary>
        /// The my-location button and the zoom controls start off in this stub, while the library
        /// enables both by default.
        /// </summary>
        public bool MyLocationButtonEnabled { get; set; }
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool RotateGesturesEnabled { get; set; } = true;
        public bool ScrollGesturesEnabled { get; set; } = true;
    }

    /// <summary>A map: keeps its markers, lines and camera.</summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        private IOnMyLocationChangeListener _myLocationListener;
        internal GoogleMap() { }

        public interface IOnMyLocationChangeListener
        {
            void OnMyLocationChange(Location location);
        }

        public UiSettings UiSettings { get; } = new UiSettings();
        public bool MyLocationEnabled { get; set; }
        public CameraPosition CameraPosition { get; internal set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
        internal LatLngBounds CameraBounds { get; set; }
        internal List<Marker> Markers { get; } = new List<Marker>();
        internal List<Polyline> Polylines { get; } = new List<Polyline>();

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            Markers.Add(marker);
            return marker;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var line = new Polyline(this, options);
            Polylines.Add(line);
            return line;
        }

        public void MoveCamera(CameraUpdate update) => update.Apply(this);
        /// <summary>
        /// No animation runs here: the camera takes its new position at once, just as with
        /// MoveCamera.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => update.Apply(this);

        public void SetOnMyLocationChangeListener(IOnMyLocationChangeListener listener) => _myLocationListener = listener;

        internal void DeliverMyLocation(Location location)
        {
            if (MyLocationEnabled)
            {
                _myLocationListener?.OnMyLocationChange(location);
            }
        }

        internal string Describe(string indent)
        {
            var camera = CameraBounds != null
                ? "camera bounds " + CameraBounds.Southwest + " to " + CameraBounds.Northeast
                : "camera " + CameraPosition.Target + " zoom " + CameraPosition.Zoom.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var lines = Markers.Select(m => "marker " + m.Title + " at " + m.Position + (m.Icon != null ? " icon " + m.Icon : string.Empty))
                .Concat(Polylines.Select(p => "line " + p.Points.Count + " points " + new Android.Graphics.Color(p.Color)
                    + (p.Points.Count > 0 ? " from " + p.Points[0] + " to " + p.Points[p.Points.Count - 1] : string.Empty)));
            return camera + string.Concat(lines.Select(l => "\n" + indent + l));
        }
    }

    /// <summary>A camera move.</summary>
    public sealed class CameraUpdate : Java.Lang.Object
    {
        private readonly LatLng _target;
        private readonly float? _zoom;
        private readonly LatLngBounds _bounds;
        private readonly CameraPosition _position;

        internal CameraUpdate(LatLng target, float? zoom, LatLngBounds bounds, CameraPosition position)
        {
            _target = target;
            _zoom = zoom;
            _bounds = bounds;
            _position = position;
        }

        internal void Apply(GoogleMap map)
        {
            var old = map.CameraPosition;
            map.CameraBounds = _bounds;
            // A bounds update only centres the camera on the bounds and keeps the old zoom, where
            // the library picks the zoom that fits the bounds, with padding, into the view.
            map.CameraPosition = _position
                ?? new CameraPosition(_bounds?.Center ?? _target ?? old.Target, _zoom ?? old.Zoom, old.Tilt, old.Bearing);
        }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom, null, null);
        /// <summary>
        /// The padding is ignored here.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(null, null, bounds, null);
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(null, null, null, cameraPosition);
    }
}

namespace Android.Gms.Maps.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Android.App;

    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Values are stored as given, where the library's LatLng clamps latitude to -90..90 and
        /// wraps longitude into -180..180.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => Latitude.ToString("F5", CultureInfo.InvariantCulture) + "," + Longitude.ToString("F5", CultureInfo.InvariantCulture);
    }

    public class LatLngBounds : Java.Lang.Object
    {
        /// <summary>
        /// No check here; the library throws IllegalArgumentException when the southwest latitude
        /// is above the northeast one.
        /// </summary>
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
        /// <summary>
        /// A plain average of the corners, where the library's centre also allows for bounds that
        /// cross the 180th meridian.
        /// </summary>
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

        /// <summary>Collects points; Build throws when none was included, as on Android.</summary>
        public sealed class Builder : Java.Lang.Object
        {
            private double _south = double.MaxValue, _west = double.MaxValue, _north = double.MinValue, _east = double.MinValue;
            private bool _any;

            public Builder Include(LatLng point)
            {
                _any = true;
                _south = Math.Min(_south, point.Latitude);
                _north = Math.Max(_north, point.Latitude);
                // Plain minimum and maximum here, where the library's builder picks the shorter
                // span of longitude across the 180th meridian.
                _west = Math.Min(_west, point.Longitude);
                _east = Math.Max(_east, point.Longitude);
                return this;
            }

            public LatLngBounds Build()
            {
                if (!_any)
                {
                    throw new Java.Lang.IllegalStateException("no included points");
                }

                return new LatLngBounds(new LatLng(_south, _west), new LatLng(_north, _east));
            }
        }
    }

    public class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// No checks here, where the library rejects a null target and a tilt outside 0 to 90.
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private LatLng _target = new LatLng(0, 0);
            private float _zoom, _tilt, _bearing;
            public Builder Target(LatLng location) { _target = location; return this; }
            public Builder Zoom(float zoom) { _zoom = zoom; return this; }
            public Builder Tilt(float tilt) { _tilt = tilt; return this; }
            public Builder Bearing(float bearing) { _bearing = bearing; return this; }
            public CameraPosition Build() => new CameraPosition(_target, _zoom, _tilt, _bearing);
        }
    }

    /// <summary>A marker icon, known by its drawable's name.</summary>
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        private readonly string _name;

        internal BitmapDescriptor(string name)
        {
            _name = name;
        }

        public override string ToString() => _name;
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(ResourceTable.Name("drawable", resourceId) ?? resourceId.ToString());
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions InvokeIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        private static int _count;
        private readonly Android.Gms.Maps.GoogleMap _map;

        internal Marker(Android.Gms.Maps.GoogleMap map, MarkerOptions options)
        {
            _map = map;
            Id = "m" + _count++;
            Position = options.Position;
            Title = options.Title;
            Icon = options.Icon;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        internal BitmapDescriptor Icon { get; }
        public void Remove() => _map.Markers.Remove(this);
    }

    public class PolylineOptions : Java.Lang.Object
    {
        public IList<LatLng> Points { get; } = new List<LatLng>();
        public int Color { get; private set; } = unchecked((int)0xFF000000);

        public PolylineOptions Add(params LatLng[] points)
        {
            foreach (var point in points)
            {
                Points.Add(point);
            }

            return this;
        }

        public PolylineOptions InvokeColor(int color) { Color = color; return this; }
    }

    public class Polyline : Java.Lang.Object
    {
        private readonly Android.Gms.Maps.GoogleMap _map;

        internal Polyline(Android.Gms.Maps.GoogleMap map, PolylineOptions options)
        {
            _map = map;
            Points = new List<LatLng>(options.Points);
            Color = options.Color;
        }

        public IList<LatLng> Points { get; set; }
        public int Color { get; set; }
    }
}

namespace Android.Locations
{
    using System.Collections.Generic;
    using System.Linq;
    using Android.OS;

    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
        public long Time { get; set; }
    }

    public enum Availability
    {
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>The device's location service: listeners get each "location" command's fix on the UI thread.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        private readonly List<ILocationListener> _listeners = new List<ILocationListener>();
        internal LocationManager() { }

        /// <summary>
        /// The provider, minTime and minDistance are ignored: every registered listener gets each
        /// delivered fix, where Android throttles updates by time and distance for the named
        /// provider.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (_listeners)
            {
                if (!_listeners.Contains(listener))
                {
                    _listeners.Add(listener);
                }
            }
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_listeners)
            {
                _listeners.Remove(listener);
            }
        }

        internal void Deliver(Location location)
        {
            List<ILocationListener> listeners;
            lock (_listeners)
            {
                listeners = _listeners.ToList();
            }

            listeners.ForEach(l => l.OnLocationChanged(location));
        }
    }
}
