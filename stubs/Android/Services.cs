// Stand-ins for AndroidHUD (the busy overlay shows as progress on the device), Koush's
// UrlImageViewHelper (the image view keeps the address), the Gcm.Client push library (the device's
// "push" command hands messages to the registered service) and Azure's NotificationHub (its tags are
// shown on the device).
namespace AndroidHUD
{
    using System;
    using Android.App;
    using Android.Content;

    public enum MaskType
    {
        Black = 3,
    }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
        {
            Device.Current.ShowProgress(status);
        }

        public void Dismiss(Context context = null)
        {
            Device.Current.HideProgress();
        }
    }
}

namespace Koush
{
    using Android.Widget;

    public static class UrlImageViewHelper
    {
        public static void SetUrlDrawable(ImageView imageView, string url)
        {
            imageView.SetImageDrawable(null);
            imageView.Url = url;
        }
    }
}

namespace Gcm
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;

    public static class Constants
    {
        public const string PERMISSION_GCM_INTENTS = "com.google.android.c2dm.permission.SEND";
        public const string INTENT_FROM_GCM_MESSAGE = "com.google.android.c2dm.intent.RECEIVE";
        public const string INTENT_FROM_GCM_LIBRARY_RETRY = "com.google.android.gcm.intent.RETRY";
        public const string INTENT_FROM_GCM_REGISTRATION_CALLBACK = "com.google.android.c2dm.intent.REGISTRATION";
    }

    public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver
        where TService : GcmServiceBase
    {
    }

    /// <summary>The push service base: told of its registration and of each pushed message.</summary>
    public abstract class GcmServiceBase : Service
    {
        protected GcmServiceBase(params string[] senderIds)
        {
            SenderIds = senderIds;
        }

        internal string[] SenderIds { get; }
        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnError(Context context, string errorId);
        protected virtual bool OnRecoverableError(Context context, string errorId) => true;
        internal void Deliver(Context context, Intent intent) => OnMessage(context, intent);
        internal void Registered(Context context, string registrationId) => OnRegistered(context, registrationId);
    }

    /// <summary>Registers the app's push service with the device, which answers with a registration id
    /// on a worker thread (as the push service's callback would come).</summary>
    public static class GcmClient
    {
        public static void Register(Context context, params string[] senderIds)
        {
            var device = Device.Current;
            var type = device.AppAssembly?.GetTypes().FirstOrDefault(t => typeof(GcmServiceBase).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidOperationException("No GcmServiceBase in the app");
            var service = device.GcmService ?? (GcmServiceBase)Activator.CreateInstance(type);
            device.GcmService = service;
            device.GcmRegistrationId = "device-registration-" + string.Join("-", senderIds);
            Task.Run(() =>
            {
                try
                {
                    service.Registered(context, device.GcmRegistrationId);
                }
                catch (Exception e)
                {
                    device.ReportError(e);
                }
            });
        }
    }
}

namespace WindowsAzure.Messaging
{
    using Android.App;
    using Android.Content;

    public class Registration : Java.Lang.Object { }

    /// <summary>The notification hub: a registration's tags are shown on the device.</summary>
    public class NotificationHub : Java.Lang.Object
    {
        public NotificationHub(string notificationHubPath, string connectionString, Context context) { }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            Device.Current.HubTags = tags;
            return new Registration();
        }

        public void Unregister()
        {
            Device.Current.HubTags = null;
        }
    }
}
