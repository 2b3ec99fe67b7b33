/*
 * Holds journey-planner search state: origin and destination places and locations, an IsOrigin
 * flag, a latitude and longitude pair, the user's own location, a clear flag, and a transit
 * result.
 */
namespace SolroNix.Core.Services.JourneryPlanner
{
    using SolroNix.Core.ViewModels;
    using SolroNix.Core.ViewModels.JourneyPlanner;

    public interface ISearchInputService
	{
        GeoPlaceResult Destination { get; set; }
        GeoPlaceResult Origin { get; set; }
        bool IsOrigin { get; set; }
        double Lat { get; set; }
        double Lng { get; set; }
        BingTransit Result { get; set; }
        bool IsClear { get; set; }
        Location MyLocation { get; set; }
        Location OriginLocation { get;set; }
        Location DestinationLocation{get;set;}
	}
}
