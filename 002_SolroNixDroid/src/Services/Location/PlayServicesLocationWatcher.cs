/*
 * Adapts Android's location manager to the MvvmCross location-watcher interface. Start saves the
 * two callbacks and subscribes this object to GPS updates. Each fix becomes an MvxGeoLocation, is
 * stored as both current and last seen, and goes to the success callback. A disabled provider
 * reports ServiceUnavailable to the error callback. Stop unsubscribes only after a Start.
 */
namespace SolroNix.Droid.Services.Location
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.Locations;
    using Android.OS;

    using Cirrious.MvvmCross.Plugins.Location;

    /// <summary>
    /// The location watcher LocationService starts: hands each position fix of the device's
    /// location manager on as an MvxGeoLocation.
    /// </summary>
    public class PlayServicesLocationWatcher : Java.Lang.Object, IMvxLocationWatcher, ILocationListener
    {
        private LocationManager _locationManager;
        private Action<MvxGeoLocation> _success;
        private Action<MvxLocationError> _error;

        public bool Started { get; private set; }

        public MvxGeoLocation CurrentLocation { get; private set; }

        public MvxGeoLocation LastSeenLocation { get; private set; }

        public void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error)
        {
            _success = success;
            _error = error;
            _locationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            // The interval is cast to whole milliseconds, so 1.5 ms becomes 1. The threshold is in
            // metres, and only the GPS provider is asked, so network fixes never arrive.
            _locationManager.RequestLocationUpdates(LocationManager.GpsProvider, (long)options.TimeBetweenUpdates.TotalMilliseconds, options.MovementThresholdInM, this);
            Started = true;
        }

        public void Stop()
        {
            if (Started)
            {
                _locationManager.RemoveUpdates(this);
                Started = false;
            }
        }

        public void OnLocationChanged(Android.Locations.Location location)
        {
            // The timestamp is when this callback ran, not the fix's own time, and only latitude
            // and longitude are copied.
            var geoLocation = new MvxGeoLocation { Timestamp = DateTimeOffset.Now };
            geoLocation.Coordinates.Latitude = location.Latitude;
            geoLocation.Coordinates.Longitude = location.Longitude;
            CurrentLocation = LastSeenLocation = geoLocation;
            _success(geoLocation);
        }

        public void OnProviderDisabled(string provider)
        {
            _error(new MvxLocationError(MvxLocationErrorCode.ServiceUnavailable));
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }
    }
}
