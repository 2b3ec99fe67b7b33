/*
 * Groups an estimated total with a list of resources. A route leg repeats BingTransitPoint's
 * coordinates, times, distance and duration, and adds its ordered itinerary items.
 */
using System;
using System.Collections.Generic;

namespace SolroNix.Core
{
	public class BingTransitResourceSet
	{
		public int estimatedTotal { get; set; }
		public List<BingTransitResource> resources { get; set; }
	}



	public class BingTransitRouteLeg
	{
		public string type { get; set; }
		public BingTransitCoordinate actualEnd { get; set; }
		public BingTransitCoordinate actualStart { get; set; }
		public DateTime endTime { get; set; }
		public DateTime startTime { get; set; }
		public string travelDistance { get; set; }
		public string travelDuration { get; set; }
		public List<ItineraryItem> itineraryItems { get; set; }
	}
}
