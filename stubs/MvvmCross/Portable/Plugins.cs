// Replacement for MvvmCross's portable plugins: Messenger (a real hub), Location and WebBrowser
// (their types; the platform registers the implementations), DownloadCache, File and Json (loaders).
namespace Cirrious.MvvmCross.Plugins.Messenger
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Cirrious.CrossCore;

    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    /// <summary>
    /// Only Weak is defined here. MvvmCross also has Strong.
    /// </summary>
    public enum MvxReference
    {
        Weak,
    }

    /// <summary>
    /// Disposing it ends the subscription.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;

        public MvxSubscriptionToken(Guid id, Action disposeMe)
        {
            Id = id;
            _disposeMe = disposeMe;
        }

        public Guid Id { get; private set; }

        public void Dispose()
        {
            _disposeMe();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Delivers a message to the subscribers of its type on the publishing thread (or the UI
    /// thread for SubscribeOnMainThread). Subscriptions hold their action until disposed.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Guid, KeyValuePair<Type, Action<MvxMessage>>> _subscriptions = new Dictionary<Guid, KeyValuePair<Type, Action<MvxMessage>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            // The reference and tag arguments are ignored, so the hub holds the action strongly
            // until the token is disposed. In MvvmCross, a weak subscription ends once its token
            // is garbage collected.
            return Add(typeof(TMessage), m => deliveryAction((TMessage)m));
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> actions;
            lock (_subscriptions)
            {
                actions = _subscriptions.Values.Where(s => s.Key == message.GetType()).Select(s => s.Value).ToList();
            }
            foreach (var action in actions)
            {
                action(message);
            }
        }

        private MvxSubscriptionToken Add(Type type, Action<MvxMessage> action)
        {
            var id = Guid.NewGuid();
            lock (_subscriptions)
            {
                _subscriptions[id] = new KeyValuePair<Type, Action<MvxMessage>>(type, action);
            }
            return new MvxSubscriptionToken(id, () => { lock (_subscriptions) _subscriptions.Remove(id); });
        }
    }

    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxMessenger>())
            {
                Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            }
        }
    }
}

namespace Cirrious.MvvmCross.Plugins.Location
{
    using System;

    /// <summary>
    /// Only Fine is defined here. MvvmCross also has Coarse.
    /// </summary>
    public enum MvxLocationAccuracy
    {
        Fine,
    }

    /// <summary>
    /// Only Background is defined here. MvvmCross also has Foreground.
    /// </summary>
    public enum MvxLocationTrackingMode
    {
        Background
    }

    public class MvxLocationOptions
    {
        public MvxLocationAccuracy Accuracy { get; set; }
        public MvxLocationTrackingMode TrackingMode { get; set; }
        public TimeSpan TimeBetweenUpdates { get; set; }
        public int MovementThresholdInM { get; set; }
    }

    public class MvxCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class MvxGeoLocation
    {
        public MvxGeoLocation()
        {
            Coordinates = new MvxCoordinates();
        }

        public MvxCoordinates Coordinates { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    /// <summary>
    /// Only ServiceUnavailable is defined here. MvvmCross has further codes, such as
    /// PermissionDenied and Timeout.
    /// </summary>
    public enum MvxLocationErrorCode
    {
        ServiceUnavailable,
    }

    public class MvxLocationError
    {
        public MvxLocationError(MvxLocationErrorCode code)
        {
            Code = code;
        }

        public MvxLocationErrorCode Code { get; private set; }
    }

    public interface IMvxLocationWatcher
    {
        void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error);
        void Stop();
        bool Started { get; }
        MvxGeoLocation CurrentLocation { get; }
        MvxGeoLocation LastSeenLocation { get; }
    }
}

namespace Cirrious.MvvmCross.Plugins.WebBrowser
{
    public interface IMvxWebBrowserTask
    {
        void ShowWebPage(string url);
    }

    /// <summary>
    /// The browser task is the platform's: the platform setup registers it.
    /// </summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
        }
    }
}

namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
    /// <summary>
    /// Nothing here resolves a download cache: loading registers nothing.
    /// </summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
        }
    }
}

namespace Cirrious.MvvmCross.Plugins.File
{
    /// <summary>
    /// Nothing here resolves a file store: loading registers nothing.
    /// </summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
        }
    }
}

namespace Cirrious.MvvmCross.Plugins.Json
{
    /// <summary>
    /// Nothing here resolves a JSON converter: loading registers nothing.
    /// </summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
        }
    }
}
