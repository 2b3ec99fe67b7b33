namespace SolroNix.Core.Services
{
    using System;
    using System.Collections.Generic;
    using Xamarin;

    /// <summary>
    /// Crash and usage reporting, as AppInsights gives it.
    /// </summary>
    public interface IAppInsightsService
    {
        void Identify(string uid, string key, string value);
        void Identify(string uid, IDictionary<string, string> table);
        void Report(Exception exception, string key, string value, Insights.Severity warningLevel = Insights.Severity.Warning);
        void Report(Exception exception, System.Collections.IDictionary extraData, Insights.Severity warningLevel = Insights.Severity.Warning);
        void Report(Exception exception = null, Insights.Severity warningLevel = Insights.Severity.Warning);
        void Track(string trackIdentifier, IDictionary<string, string> table = null);
        ITrackHandle TrackTime(string identifier, IDictionary<string, string> table = null);
        string ApiKey { get; set; }
        bool DisableCollection { get; set; }
        Insights.CollectionTypes DisableCollectionTypes { get; set; }
        bool DisableDataTransmission { get; set; }
        bool DisableExceptionCatching { get; set; }
    }
}
