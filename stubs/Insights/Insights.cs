// Stand-in for Xamarin Insights (Xamarin.Insights): every report goes to standard error.
namespace Xamarin
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public interface ITrackHandle : IDisposable
    {
    }

    public static class Insights
    {
        public enum Severity
        {
            Warning,
        }

        [Flags]
        public enum CollectionTypes
        {
        }

        /// <summary>
        /// These switches are only stored here and nothing reads them, so every call below prints
        /// whatever they are set to. In Insights they turn collection and sending off.
        /// </summary>
        public static bool DisableCollection { get; set; }
        public static CollectionTypes DisableCollectionTypes { get; set; }
        public static bool DisableDataTransmission { get; set; }
        public static bool DisableExceptionCatching { get; set; }

        /// <summary>
        /// The context is the platform's (an Android Context on the device).
        /// </summary>
        public static void Initialize(string apiKey, object context)
        {
            // The key and context are ignored here, unlike Insights, which uses them to connect to
            // its service.
            Write("initialized");
        }

        public static void Identify(string uid, string key, string value)
        {
            Write("identify " + uid + " " + key + "=" + value);
        }

        public static void Identify(string uid, IDictionary<string, string> table)
        {
            Write("identify " + uid + Join(table));
        }

        public static void Report(Exception exception, string key, string value, Severity warningLevel = Severity.Warning)
        {
            Write(warningLevel + " " + exception + " " + key + "=" + value);
        }

        public static void Report(Exception exception, IDictionary extraData, Severity warningLevel = Severity.Warning)
        {
            Write(warningLevel + " " + exception + (extraData == null ? "" : Join(extraData.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => "" + extraData[k]))));
        }

        public static void Report(Exception exception = null, Severity warningLevel = Severity.Warning)
        {
            Write(warningLevel + " " + exception);
        }

        public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
        {
            Write("track " + trackIdentifier + Join(table));
        }

        public static ITrackHandle TrackTime(string identifier, IDictionary<string, string> table = null)
        {
            return new TrackHandle(identifier, table ?? new Dictionary<string, string>());
        }

        private static string Join(IDictionary<string, string> table)
        {
            return table == null ? "" : string.Concat(table.Select(p => " " + p.Key + "=" + p.Value));
        }

        private static void Write(string text)
        {
            Console.Error.WriteLine("insights: " + text);
        }

        private class TrackHandle : ITrackHandle
        {
            private readonly string _identifier;
            private readonly Stopwatch _watch = new Stopwatch();

            public TrackHandle(string identifier, IDictionary<string, string> data)
            {
                _identifier = identifier;
                Data = data;
            }

            public IDictionary<string, string> Data { get; private set; }

            public void Stop()
            {
                _watch.Stop();
                Write("time " + _identifier + " " + _watch.ElapsedMilliseconds + "ms" + Join(Data));
            }

            public void Dispose()
            {
                if (_watch.IsRunning)
                {
                    Stop();
                }
            }
        }
    }
}
