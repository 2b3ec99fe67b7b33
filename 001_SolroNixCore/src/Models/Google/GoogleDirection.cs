namespace SolroNix.Core.Models.Google
{
    using System.Collections.Generic;

    /// <summary>
    /// The Google directions answer: routes of legs of steps, each step with its encoded line.
    /// </summary>
    public class GoogleDirection
    {
        public string status { get; set; }
        public List<Route> routes { get; set; }
    }

    public class Route
    {
        public List<Leg> legs { get; set; }
    }

    public class Leg
    {
        public List<Step> steps { get; set; }
    }

    public class Step
    {
        public StepPolyline polyline { get; set; }
    }

    public class StepPolyline
    {
        public string points { get; set; }
    }
}
