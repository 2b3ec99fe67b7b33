/*
 * The latitude and longitude of a geocoded address, in lowercase JSON spelling.
 */
namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class GeocodeLocation
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }
}
