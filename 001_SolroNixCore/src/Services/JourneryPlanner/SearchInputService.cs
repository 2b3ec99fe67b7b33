/*
 * Holds journey-planner search input as plain settable properties with no logic: the chosen origin
 * and destination places and locations, a coordinate pair, the transit result and two flags.
 */
using SolroNix.Core.ViewModels.JourneyPlanner;
using SolroNix.Core.ViewModels;

namespace SolroNix.Core.Services.JourneryPlanner
{
	public class SearchInputService: ISearchInputService
	{
		public GeoPlaceResult Destination
		{
			get;
			set;
		}

		public GeoPlaceResult Origin
		{
			get;
			set;
		}

		public bool IsOrigin
		{
			get;
			set;
		}

		public double Lat
		{
			get;
			set;
		}

		public double Lng
		{
			get;
			set;
		}

		public BingTransit Result
		{
			get;
			set;
		}

		public bool IsClear
		{
			get;
			set;
		}

		public Location MyLocation
		{
			get;
			set;
		}

		public Location OriginLocation
		{
			get;
			set;
		}

		public Location DestinationLocation
		{
			get;
			set;
		}
	}
}
