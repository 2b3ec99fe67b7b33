/*
 * The top level of a geocoding response: a status string and the list of results.
 */
using System;
using System.Collections.Generic;

namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class GeocodeRoot
    {
        public String status { get; set; }
        public List<GeocodeAddress> results { get; set; }
    }
}
