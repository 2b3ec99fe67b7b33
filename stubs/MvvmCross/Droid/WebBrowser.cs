// Replacement for MvvmCross's Android web-browser plugin
// (Cirrious.MvvmCross.Plugins.WebBrowser.Droid.MvxWebBrowserTask).
namespace Cirrious.MvvmCross.Plugins.WebBrowser.Droid
{
    using Android.App;
    using Android.Content;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Droid.Platform;

    /// <summary>
    /// Opens a page with an ActionView intent from the top activity.
    /// </summary>
    public class MvxWebBrowserTask : IMvxWebBrowserTask
    {
        public void ShowWebPage(string url)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(url));
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (activity != null)
            {
                activity.StartActivity(intent);
            }
            else
            {
                Application.Context.StartActivity(intent);
            }
        }
    }
}
