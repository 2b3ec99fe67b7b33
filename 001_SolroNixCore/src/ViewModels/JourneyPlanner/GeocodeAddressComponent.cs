/*
 * One address part, in long and short form, with its type tags.
 */
using System;

namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class GeocodeAddressComponent
    {
        public String long_name { get; set; }
        public String short_name { get; set; }
        public String[] types { get; set; }
    }
}
