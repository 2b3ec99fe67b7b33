/*
 * One geocoding result: its formatted address, type tags, address parts and geometry, with names
 * kept in snake_case JSON spelling.
 */
using System;
using System.Collections.Generic;

namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class GeocodeAddress
    {
        public String formatted_address { get; set; }
        public String[] types { get; set; }
        public List<GeocodeAddressComponent> address_components { get; set; }
        public GeocodeGeometry geometry { get; set; }
    }
}
