/*
 * A latitude and longitude pair, set by the constructor and changeable afterwards.
 */
namespace SolroNix.Core.ViewModels.Event
{
    public class EventLocation
    {
        public EventLocation(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
    }
}
