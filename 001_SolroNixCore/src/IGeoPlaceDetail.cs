/*
 * Nests a place's location as result, then geometry, then location with lat and lng, alongside a
 * status string and the formatted address and name.
 */
namespace SolroNix.Core
{
	public class GeoPlaceDetail
	{
		public GeoPlaceDetailResult result { get; set; }
		public string status { get; set; }
	}

	public class GeoPlaceDetailResult
	{
		public string formatted_address { get; set; }
		public string name { get; set; }
		public GeoPlaceDetailGeometry geometry { get; set; }
	}

	public class GeoPlaceDetailGeometry
	{
		public GeoPlaceDetailGeometryLocation location { get; set; }
	}

	public class GeoPlaceDetailGeometryLocation
	{
		public double lat { get; set; }
		public double lng { get; set; }
	}
}
