/*
 * Holds a status with a list of predictions, plus offset-and-length and offset-and-value pairs.
 */
using System.Collections.Generic;

namespace SolroNix.Core
{
	public class GeoPlace
	{
		public string status { get; set; }
		public List<Prediction> predictions { get; set; }
	}

	public class MatchedSubstrings
	{
		public int length { get; set; }
		public int offset { get; set; }
	}

	public class Term
	{
		public int offset { get; set; }
		public string value { get; set; }
	}
}
