/*
 * The position of a geocoded address, plus its location_type string.
 */
namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class GeocodeGeometry
    {
        public string location_type { get; set; }
        public GeocodeLocation location { get; set; }
    }
}
