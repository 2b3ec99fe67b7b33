namespace SolroNix.Core
{
    using System;

    /// <summary>
    /// Base addresses of the web services, each read from its environment variable on every use
    /// (SOLRONIX_TRANSIT_URL, SOLRONIX_GOOGLE_URL, SOLRONIX_BING_URL), else the address the app
    /// was built for.
    /// </summary>
    public static class ServiceSettings
    {
        /// <summary>
        /// The app's mobile service; ends with a slash.
        /// </summary>
        public static string TransitUrl
        {
            get { return Read("SOLRONIX_TRANSIT_URL", "https://transit-service.example").TrimEnd('/') + "/"; }
        }

        /// <summary>
        /// Google Maps web services; no slash at the end.
        /// </summary>
        public static string GoogleUrl
        {
            get { return Read("SOLRONIX_GOOGLE_URL", "https://maps.googleapis.com").TrimEnd('/'); }
        }

        /// <summary>
        /// Bing Maps REST services; no slash at the end.
        /// </summary>
        public static string BingUrl
        {
            get { return Read("SOLRONIX_BING_URL", "http://dev.virtualearth.net").TrimEnd('/'); }
        }

        private static string Read(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
