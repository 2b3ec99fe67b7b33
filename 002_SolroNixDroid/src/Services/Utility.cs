/*
 * Holds helpers for running code on the Android main thread and for finding the activity currently
 * on top.
 */
namespace SolroNix.Droid.Services
{
    using System;
    using System.Threading;

    using Android.App;
    using Android.Content;
    using Cirrious.CrossCore.Droid.Platform;
    using Cirrious.CrossCore;

    public static class Utility
    {
        public static void RequestMainThread(Action action)
        {
            // On the main context already, the action runs at once and its exceptions reach the
            // caller; otherwise it is posted, and MaskException swallows anything it throws.
            if (Application.SynchronizationContext == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                Application.SynchronizationContext.Post(_ => MaskException(action), null);
            }
        }

        public static void MaskException(Action action)
        {
            try
            {
                action();
            }
            catch
            {
            }
        }

        public static Context GetActivityContext()
        {
            return Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
        }
    }
}
