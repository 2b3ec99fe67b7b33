/*
 * Exposes the static Xamarin Insights client through an instance that implements
 * IAppInsightsService. The identify, report and track methods forward their arguments and discard
 * any exception the client throws, so a failed call gives the caller no sign. TrackTime forwards
 * without that guard. The Disable properties read and write the client's static settings, so every
 * instance in the process shares them.
 */
using System;
using System.Collections.Generic;
using Xamarin;

namespace SolroNix.Core.Services
{
	public class AppInsights : IAppInsightsService
	{
		public void Identify(string uid, string key, string value)
		{
			try
			{
				Insights.Identify(uid, key, value);
			}
			catch (Exception)
			{
			}
		}

		public void Identify(string uid, IDictionary<string, string> table)
		{
            try
            {
                Insights.Identify(uid, table);
            }
            catch (Exception)
            {
            }
		}

	    public void Report(Exception exception, string key, string value, Xamarin.Insights.Severity warningLevel = Xamarin.Insights.Severity.Warning)
		{
            try
            {
                Insights.Report(exception, key, value, warningLevel);
            }
            catch (Exception)
            {
            }
		}

	    public void Report(Exception exception, System.Collections.IDictionary extraData, Xamarin.Insights.Severity warningLevel = Xamarin.Insights.Severity.Warning)
		{
            try
            {
                Insights.Report(exception, extraData, warningLevel);
            }
            catch (Exception)
            {
            }
		}

        /// <summary>
        /// Both parameters are optional, so a call that passes only an exception, or nothing at
        /// all, binds to this overload. The other Report overloads need either a key and value or
        /// extraData. A null exception is passed to the client unchanged.
        /// </summary>
        public void Report(Exception exception = null, Xamarin.Insights.Severity warningLevel = Xamarin.Insights.Severity.Warning)
		{
            try
            {
                Insights.Report(exception, warningLevel);
            }
            catch (Exception)
            {
            }

		}

		public void Track(string trackIdentifier, IDictionary<string, string> table = null)
		{
            try
            {
                Insights.Track(trackIdentifier, table);
            }
            catch (Exception)
            {
            }
		}

	    public ITrackHandle TrackTime(string identifier, IDictionary<string, string> table = null)
	    {
            // There is no try/catch here, so an exception from the client propagates to the caller
            // instead of being discarded.
            return Insights.TrackTime(identifier, table);
	    }

        /// <summary>
        /// Stored only on this instance; no member of this class passes it to the client.
        /// </summary>
        public string ApiKey { get; set; }

        public bool DisableCollection
        {
            get
            {
                return Xamarin.Insights.DisableCollection;
            }
            set
            {
                Xamarin.Insights.DisableCollection = value;
            }
        }

        public Xamarin.Insights.CollectionTypes DisableCollectionTypes
        {
            get
            {
                return Xamarin.Insights.DisableCollectionTypes;
            }
            set
            {
                Xamarin.Insights.DisableCollectionTypes = value;
            }
        }

        public bool DisableDataTransmission
        {
            get
            {
                return Xamarin.Insights.DisableDataTransmission;
            }
            set
            {
                Xamarin.Insights.DisableDataTransmission = value;
            }
        }

        public bool DisableExceptionCatching
        {
            get
            {
                return Xamarin.Insights.DisableExceptionCatching;
            }
            set
            {
                Xamarin.Insights.DisableExceptionCatching = value;
            }
        }
	}
}
