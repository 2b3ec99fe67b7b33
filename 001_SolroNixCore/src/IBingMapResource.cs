/*
 * Holds a typed list of coordinate numbers, and lists of start and end path indices.
 */
using System.Collections.Generic;

namespace SolroNix.Core
{
	public class BingTransitCoordinate
	{
		public string type { get; set; }
		public List<double> coordinates { get; set; }
	}

	public class BingTransitIndice
	{
		public List<int> endPathIndices { get; set; }
		public List<int> startPathIndices { get; set; }
	}
}
