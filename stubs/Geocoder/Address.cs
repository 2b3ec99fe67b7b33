// Stand-in for the MvxPlugins Geocoder plugin's Address, the one class the app names.
namespace MvxPlugins.Geocoder
{
    /// <summary>
    /// A place found by a geocoder: its name, address line and position.
    /// </summary>
    public class Address
    {
        public string Name { get; set; }
        public string AddressLine { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
