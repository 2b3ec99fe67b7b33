/*
 * Boots the Android app under MvvmCross. The constructor prepares Azure Mobile Services, Insights
 * and the Akavache cache. The overridden setup steps register the platform services, load the
 * plugins, add extra view assemblies and install the navigation presenter. MvvmCross calls
 * InitializeFirstChance before InitializeLastChance, so the services registered in the first can
 * be resolved by the time the plugins load.
 */
namespace SolroNix.Droid
{
    using System.Collections.Generic;

    using Android.Content;

    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Platform;
    using Cirrious.MvvmCross.Droid.Platform;
    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.ViewModels;
    using Cirrious.MvvmCross.Plugins.DownloadCache;
    using Cirrious.MvvmCross.Plugins.File;
    using Cirrious.MvvmCross.Plugins.Json;

    using Microsoft.WindowsAzure.MobileServices;

    using SolroNix.Core.Services;
    using SolroNix.Core.Services.Data;
    using SolroNix.Core;
    using SolroNix.Droid.Services.Data;
    using SolroNix.Droid.Services;
    using SolroNix.Droid.Services.Location;
    using SolroNix.Droid.Helpers.NavigationPresenter;
    using Xamarin;

    public class Setup : MvxAndroidSetup
    {
        private const string InsightsApiKey = "<insights-api-key>";

        public Setup(Context applicationContext)
            : base(applicationContext)
        {
            CurrentPlatform.Init();
            Insights.Initialize(InsightsApiKey, applicationContext);
            // The application name is set before EnsureInitialized so the cache already has it
            // when it starts.
            Akavache.BlobCache.ApplicationName = "SolroNix";
            Akavache.BlobCache.EnsureInitialized();
        }

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            // Each service is built here once and shared; AzureService and
            // SharedPreferencesService only resolve other services when their members run, so the
            // order of these registrations does not matter to them.
            Mvx.RegisterSingleton<IAzureService>(new AzureService());
            Mvx.RegisterSingleton<IDbService>(new DbService());
            Mvx.RegisterSingleton<ISharedPreferencesService>(new SharedPreferencesService());
            Mvx.RegisterSingleton<INetworkService>(new NetworkService());
            Mvx.RegisterSingleton<Cirrious.MvvmCross.Plugins.Location.IMvxLocationWatcher>(new PlayServicesLocationWatcher());
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override IMvxTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

        /// <summary>
        /// Adds the support-library and Maps assemblies so MvvmCross can find DrawerLayout,
        /// SwipeRefreshLayout, SupportMapFragment, Toolbar and the other types in them when layouts
        /// name those views.
        /// </summary>
        protected override IList<System.Reflection.Assembly> AndroidViewAssemblies
        {
            get
            {
                var list = base.AndroidViewAssemblies;
                list.Add(typeof(Android.Support.V4.Widget.DrawerLayout).Assembly);
                list.Add(typeof(Android.Support.V4.Widget.SwipeRefreshLayout).Assembly);
                list.Add(typeof(Android.Gms.Maps.SupportMapFragment).Assembly);
                list.Add(typeof(Android.Support.V7.Widget.Toolbar).Assembly);
                return list;
            }
        }

        protected override void InitializeLastChance()
        {
            Cirrious.MvvmCross.Plugins.DownloadCache.PluginLoader.Instance.EnsureLoaded();
            Cirrious.MvvmCross.Plugins.File.PluginLoader.Instance.EnsureLoaded();
            Cirrious.MvvmCross.Plugins.Json.PluginLoader.Instance.EnsureLoaded();
            Cirrious.MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
            Cirrious.MvvmCross.Plugins.WebBrowser.PluginLoader.Instance.EnsureLoaded();
            Acr.MvvmCross.Plugins.UserDialogs.PluginLoader.Instance.EnsureLoaded();
            Acr.MvvmCross.Plugins.BarCodes.PluginLoader.Instance.EnsureLoaded();
            // Registered after the plugins and before base.InitializeLastChance;
            // AzureService.Login only resolves this service when a sign-in fails.
            Mvx.RegisterSingleton<IAppInsightsService>(new AppInsights());
            base.InitializeLastChance();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new NavigationPresenter();
            // The same presenter is both registered and returned to MvvmCross, so any code that
            // resolves INavigationPresenter drives the presenter MvvmCross uses.
            Mvx.RegisterSingleton<INavigationPresenter>(presenter);
            return presenter;
        }
    }
}
