/*
 * Receives GCM push registration and message intents and ties the device's registration to an
 * Azure notification hub. The broadcast receiver forwards the filtered intents to
 * SolroNixGcmService, which the base class sets up with the same sender ids. Initialize must run
 * before a registration completes, because OnRegistered and OnUnRegistered do nothing while the
 * static hub is null. Register then starts the GCM registration, and its result arrives in
 * OnRegistered.
 */
namespace SolroNix.Droid.Services
{
    using System;
    using System.Collections.Generic;

    using Android.App;
    using Android.Content;

    using Gcm;

    using SolroNix.Core.ViewModels;

    using WindowsAzure.Messaging;

    [BroadcastReceiver(Permission = Constants.PERMISSION_GCM_INTENTS)]
    [IntentFilter(new[] {Constants.INTENT_FROM_GCM_MESSAGE}, Categories = new[] {"@PACKAGE_NAME@"})]
    [IntentFilter(new[] {Constants.INTENT_FROM_GCM_LIBRARY_RETRY}, Categories = new[] {"@PACKAGE_NAME@"})]
    [IntentFilter(new[] {Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK}, Categories = new[] {"@PACKAGE_NAME@"})]
    public class SolroNixGcmBroadcastReceiver : GcmBroadcastReceiverBase<SolroNixGcmService>
    {
        // Public and static, and read by both Register and the service constructor, so both use
        // the same sender ids.
        public static string[] SENDER_IDS = {"<gcm-sender-id>"};
    }

    [Service] // Must use the service tag
    public class SolroNixGcmService : GcmServiceBase
    {
        private const string NotificationHubName = "SolroNixnotificationhub";

        private const string ListenConnectionString = "sb://SolroNixhub.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<listen-access-key>";

        /// <summary>
        /// Static, so one hub serves every service instance; only Initialize sets it.
        /// </summary>
        private static NotificationHub hub;

        public static void Initialize(Context context)
        {
            hub = new NotificationHub(NotificationHubName, ListenConnectionString, context);    
        }

        public static void Register(Context context)
        {
            GcmClient.Register(context, SolroNixGcmBroadcastReceiver.SENDER_IDS);
        }

        public SolroNixGcmService()
            : base(SolroNixGcmBroadcastReceiver.SENDER_IDS)
        {
        }

        protected override void OnRegistered(Context context, string registrationId)
        {
            // Tags the hub registration with the stored auth id and postcode, so a postcode of
            // 2000 gives the tag postcode:2000; if a setting is empty, its tag is just the prefix,
            // such as userid:.
            if (hub != null)
            {
                var tags = new List<string>();
                tags.Add("userid:" + BaseViewModel.Settings.AuthId);
                tags.Add("postcode:" + BaseViewModel.Settings.Postcode);

                hub.Register(registrationId, tags.ToArray());   
            }
        }

        protected override void OnUnRegistered(Context context, string registrationId)
        {
            if (hub != null)
            {
                hub.Unregister();
            }
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            Console.WriteLine("Received Notification");
            // Only writes each extra to the console as text; this method shows nothing to the
            // user.
            if (intent != null && intent.Extras != null)
            {
                intent.Extras.KeySet();
                foreach (string key in intent.Extras.KeySet())
                {
                    Console.WriteLine("Key: {0}, Value: {1}", key, intent.Extras.GetString(key));
                }
            }
        }

        protected override bool OnRecoverableError(Context context, string errorId)
        {
            return true;
        }

        protected override void OnError(Context context, string errorId)
        {
        }
    }

}
