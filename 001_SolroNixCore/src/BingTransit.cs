namespace SolroNix.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// The Bing Maps transit route answer; statusCode holds the status text.
    /// </summary>
    public class BingTransit
    {
        public string statusCode { get; set; }
        public List<BingTransitResourceSet> resourceSets { get; set; }
    }

    /// <summary>
    /// One route found: its path and its legs.
    /// </summary>
    public class BingTransitResource
    {
        public BingTransitRoutePath routePath { get; set; }
        public List<BingTransitRouteLeg> routeLegs { get; set; }
    }
}
