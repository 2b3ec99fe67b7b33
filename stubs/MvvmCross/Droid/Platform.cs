// Replacement for MvvmCross's Android setup (Cirrious.MvvmCross.Droid.Platform.MvxAndroidSetup and
// its once-per-process singleton), the Android view dispatcher and the current-top-activity service
// (Cirrious.CrossCore.Droid.Platform.IMvxAndroidCurrentTopActivity).
namespace Cirrious.CrossCore.Droid.Platform
{
    using Android.App;

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>
    /// The activity on top of the device's activity stack.
    /// </summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity
        {
            get { return Device.Current == null ? null : Device.Current.TopActivity; }
        }
    }
}

namespace Cirrious.MvvmCross.Droid.Platform
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using Android.App;
    using Android.Content;
    using Android.Views;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Core;
    using Cirrious.CrossCore.Droid.Platform;
    using Cirrious.CrossCore.IoC;
    using Cirrious.CrossCore.Platform;
    using Cirrious.MvvmCross.Binding;
    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.Plugins.WebBrowser;
    using Cirrious.MvvmCross.ViewModels;
    using Cirrious.MvvmCross.Views;

    /// <summary>
    /// Starts an app: its services, view assemblies, application, plugins and presenter.
    /// </summary>
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; private set; }

        public virtual void Initialize()
        {
            Mvx.RegisterSingleton<IMvxTrace>(CreateDebugTrace());
            InitializeFirstChance();
            var dispatcher = new MvxAndroidViewDispatcher();
            Mvx.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            Mvx.RegisterSingleton<IMvxViewsContainer>(new MvxAndroidViewsContainer());
            foreach (var assembly in AndroidViewAssemblies.Where(a => !LayoutInflater.ViewAssemblies.Contains(a)))
            {
                LayoutInflater.ViewAssemblies.Add(assembly);
            }
            var app = CreateApp();
            Mvx.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            MvxBindingEngine.LoadConverters(LayoutInflater.ViewAssemblies.Concat(new[] { app.GetType().Assembly }));
            LoadPlugins();
            InitializeLastChance();
            dispatcher.Presenter = CreateViewPresenter();
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(dispatcher.Presenter);
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializeLastChance()
        {
        }

        protected abstract IMvxApplication CreateApp();

        /// <summary>
        /// Returns null here, whereas MvvmCross's Android setup returns a debug trace that writes
        /// to the Android log.
        /// </summary>
        protected virtual IMvxTrace CreateDebugTrace()
        {
            return null;
        }

        /// <summary>
        /// The device's plugins: the web browser opens pages with an ActionView intent.
        /// </summary>
        protected virtual void LoadPlugins()
        {
            // Only the web browser task is registered; MvvmCross loads plugins through its plugin
            // manager from the app's bootstrap classes.
            Mvx.RegisterSingleton<IMvxWebBrowserTask>(new Cirrious.MvvmCross.Plugins.WebBrowser.Droid.MvxWebBrowserTask());
        }

        protected virtual IList<Assembly> AndroidViewAssemblies
        {
            get
            {
                return new List<Assembly> { typeof(View).Assembly, typeof(MvxAndroidSetup).Assembly, GetType().Assembly };
            }
        }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter();
        }
    }

    /// <summary>
    /// Runs the app's setup once per process start; a new application context (a fresh device)
    /// starts a fresh app with an empty container.
    /// </summary>
    public static class MvxAndroidSetupSingleton
    {
        private static Context _initializedFor;

        /// <summary>
        /// The whole setup runs synchronously on the calling thread here, whereas MvvmCross's
        /// splash-screen setup finishes initialization on a background thread.
        /// </summary>
        public static void EnsureInitialized(Assembly appAssembly)
        {
            var context = Application.Context;
            if (ReferenceEquals(_initializedFor, context))
            {
                return;
            }
            MvxSimpleIoCContainer.Initialize();
            var setupType = appAssembly.GetTypes().First(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract);
            var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType, context);
            setup.Initialize();
            _initializedFor = context;
        }
    }

    /// <summary>
    /// Presents requests and runs main-thread work on the one UI thread, masking and tracing
    /// failures.
    /// </summary>
    public class MvxAndroidViewDispatcher : IMvxViewDispatcher, IMvxMainThreadDispatcher
    {
        public IMvxAndroidViewPresenter Presenter { get; set; }

        public bool ShowViewModel(MvxViewModelRequest request)
        {
            return RequestMainThreadAction(() => Presenter.Show(request));
        }

        public bool RequestMainThreadAction(Action action)
        {
            var ui = Application.SynchronizationContext;
            if (ui == null || SynchronizationContext.Current == ui)
            {
                Masked(action);
            }
            else
            {
                ui.Post(_ => Masked(action), null);
            }
            return true;
        }

        private static void Masked(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Mvx.Error("Exception masked on the UI thread: {0}", e);
            }
        }
    }
}
