/*
 * Describes one bus route: its identifiers, title, operator name and display order, direction, a
 * map link and its list of stops.
 */
using System.Collections.Generic;

namespace SolroNix.Core.Models
{
	public class BusRouteDto
	{
        public string Id { get; set; }
        public string OperatorId { get; set; }
        public string Title { get; set; }
        public string OperatorName { get; set; }
		public bool IsInbound { get; set; } //isInbound or isOutbound
        public string ExternalSaveMapUrl { get; set; }
        public List<BusStop> BusStops { get; set; }
        public int OperatorDisplayOrder { get; set; }
		public BusRouteDto ()
		{
		}
	}
}
