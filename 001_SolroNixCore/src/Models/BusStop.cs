namespace SolroNix.Core.Models
{
    /// <summary>
    /// A stop of a bus route, in the route's DisplayOrder.
    /// </summary>
    public class BusStop : BaseModel
    {
        public string Code { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string BusRouteId { get; set; }
        public int DisplayOrder { get; set; }
    }
}
