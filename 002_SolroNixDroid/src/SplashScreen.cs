/*
 * Shows the launcher splash screen while MvvmCross starts up, paints a screen-sized copy of the
 * splash image as the window background, and creates the database tables before the first view
 * model opens. NoHistory keeps the splash out of the back stack.
 */
namespace SolroNix.Droid
{
    using Android.App;
    using Android.Content.PM;
    using Android.Graphics.Drawables;
    using Android.OS;

    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.Droid.Views;

    using SolroNix.Core;
    using SolroNix.Core.ViewModels;
    using SolroNix.Droid.Helpers;
    using SolroNix.Core.Services.Data;

    [Activity(
        Label = "SolroNix"
        , Icon = "@drawable/ic_launcher"
        , MainLauncher = true
        , Theme = "@style/Theme.Splash"
        , NoHistory = true
        , ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen
        : MvxSplashScreenActivity
    {
        public SplashScreen()
            : base(Resource.Layout.SplashScreen)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var metrics = Resources.DisplayMetrics;
            // The screen's pixel sizes are asked for, so the bitmap is decoded near screen size
            // rather than at full resolution.
            var width = metrics.WidthPixels;
            var height = metrics.HeightPixels;
            using (var bitmap = BitmapHelper.DecodeSampledBitmapFromResource(Resources, Resource.Drawable.SplashScreen, width, height))
            {
                this.Window.SetBackgroundDrawable(new BitmapDrawable(bitmap));
            }
        }

        protected override void TriggerFirstNavigate()
        {
            var db = Mvx.Resolve<IDbService>();
            // The tables must exist before base.TriggerFirstNavigate opens the first view model,
            // so that view model already finds them; this runs on every launch.
            db.CreateTables();
            base.TriggerFirstNavigate();
        }
    }
}
