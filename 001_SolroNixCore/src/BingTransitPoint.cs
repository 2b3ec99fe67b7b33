/*
 * Holds one route step's start and end coordinates, start and end times, and travel distance and
 * duration as strings.
 */
using System;

namespace SolroNix.Core
{
	public class BingTransitPoint
	{
		public string type { get; set; }
		public BingTransitCoordinate actualEnd { get; set; }
		public BingTransitCoordinate actualStart { get; set; }
		public DateTime endTime { get; set; }
		public DateTime startTime { get; set; }
		public string travelDistance { get; set; }
		public string travelDuration { get; set; }
	}
}
