/*
 * A path wraps a single line, whose coordinates are a list of number arrays.
 */
using System.Collections.Generic;

namespace SolroNix.Core
{
	public class BingTransitRoutePath
	{
		public BingTransitRoutePathLine line { get; set; }
	}

	public class BingTransitRoutePathLine
	{
		public string type { get; set; }
		public List<double[]> coordinates { get; set; }
	}
}
