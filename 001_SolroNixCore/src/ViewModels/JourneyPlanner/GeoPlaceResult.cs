/*
 * A place found by a search, with its name, address line, id and coordinates. Equality and hashing
 * look only at Name, so two results with the same name count as the same place whatever their
 * coordinates.
 */
namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class GeoPlaceResult
    {
        public string Name { get; set; }
        public string AddressLine { get; set; }
        public string PlaceId { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            GeoPlaceResult objAsPart = obj as GeoPlaceResult;
            if (objAsPart == null) return false;
            else return Equals(objAsPart);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
        public bool Equals(GeoPlaceResult placeToCompareTo)
        {
            // The match is case-sensitive, and it is false whenever the other Name is null or
            // empty, even when an object is compared with itself.
            if (placeToCompareTo == null || string.IsNullOrEmpty(placeToCompareTo.Name))
                return false;
            else
                return this.Name.Equals(placeToCompareTo.Name);
        }
    }
}
