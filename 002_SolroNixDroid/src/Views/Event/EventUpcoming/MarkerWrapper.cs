/*
 * Wraps a map marker so bindings can drive it. Position reads and writes the marker, and each
 * write, or a direct UpdatePosition call, raises PositionChanged.
 */
namespace SolroNix.Droid.Views.Event.EventUpcoming
{
    using System;

    using Android.Gms.Maps.Model;

    /// <summary>
    /// Makes a map marker's position bindable: setting Position moves the marker and raises
    /// PositionChanged.
    /// </summary>
    public class MarkerWrapper
    {
        private readonly Marker _marker;

        public MarkerWrapper(Marker marker)
        {
            _marker = marker;
        }

        public event EventHandler PositionChanged;

        public LatLng Position
        {
            get { return _marker.Position; }
            set
            {
                _marker.Position = value;
                UpdatePosition();
            }
        }

        public void UpdatePosition()
        {
            // The handler is copied first, so a subscriber removed on another thread cannot turn
            // it null between the check and the call.
            var handler = PositionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
