// Replacement for MvvmCross's views container (Cirrious.MvvmCross.Views.IMvxViewsContainer), its
// Android views (Cirrious.MvvmCross.Droid.Views:
// IMvxAndroidViewPresenter, MvxAndroidViewPresenter, MvxActivity, MvxSplashScreenActivity, and an
// AppCompat activity base), its Fragging activity and fragment (Cirrious.MvvmCross.Droid.Fragging).
namespace Cirrious.MvvmCross.Views
{
    using System;

    /// <summary>
    /// Which view shows a view model; the Android setup registers it.
    /// </summary>
    public interface IMvxViewsContainer
    {
        Type GetViewType(Type viewModelType);
    }
}

namespace Cirrious.MvvmCross.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Droid.Platform;
    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;
    using Cirrious.MvvmCross.Droid.Platform;
    using Cirrious.MvvmCross.ViewModels;
    using Cirrious.MvvmCross.Views;

    public interface IMvxAndroidViewPresenter
    {
        void Show(MvxViewModelRequest request);
    }

    /// <summary>
    /// Shows a request by starting its view's activity; the request rides in the Intent as an id.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        public const string RequestExtra = "MvxLaunchData";

        /// <summary>
        /// Requests live only in this in-process dictionary, keyed by a fresh Guid string;
        /// MvvmCross instead serializes the request itself into the MvxLaunchData extra, so it
        /// outlives the process.
        /// </summary>
        private static readonly Dictionary<string, MvxViewModelRequest> Requests = new Dictionary<string, MvxViewModelRequest>();

        protected Activity Activity
        {
            get { return Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity; }
        }

        public virtual void Show(MvxViewModelRequest request)
        {
            Show(CreateIntentFor(request));
        }

        protected virtual void Show(Intent intent)
        {
            if (Activity != null)
            {
                Activity.StartActivity(intent);
            }
            else
            {
                // With no top activity this stub starts the intent from the application context,
                // whereas MvvmCross's presenter logs a warning and starts nothing.
                Application.Context.StartActivity(intent);
            }
        }

        public virtual Intent CreateIntentFor(MvxViewModelRequest request)
        {
            var intent = new Intent(Application.Context, Mvx.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType));
            var id = Guid.NewGuid().ToString();
            lock (Requests)
            {
                Requests[id] = request;
            }
            intent.PutExtra(RequestExtra, id);
            return intent;
        }

        /// <summary>
        /// The view model the presenter put in the Intent, else one built for the view's name.
        /// </summary>
        public static IMvxViewModel LoadViewModel(Activity activity)
        {
            MvxViewModelRequest request = null;
            var id = activity.Intent == null ? null : activity.Intent.GetStringExtra(RequestExtra);
            if (id != null)
            {
                lock (Requests)
                {
                    if (Requests.TryGetValue(id, out request))
                    {
                        Requests.Remove(id);
                    }
                }
            }
            if (request == null)
            {
                var name = activity.GetType().Name + "Model";
                IMvxApplication app;
                var type = Mvx.TryResolve(out app) ? app.GetType().Assembly.GetTypes().FirstOrDefault(t => t.Name == name) : null;
                request = type == null ? null : new MvxViewModelRequest(type);
            }
            return request == null ? null : MvxViewModelLoader.LoadViewModel(request);
        }
    }

    /// <summary>
    /// Finds views by name: FooViewModel's view is the type named FooView in the view assemblies.
    /// </summary>
    public class MvxAndroidViewsContainer : IMvxViewsContainer
    {
        public Type GetViewType(Type viewModelType)
        {
            var name = viewModelType.Name.Substring(0, viewModelType.Name.Length - "Model".Length);
            var type = LayoutInflater.ViewAssemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && !t.IsAbstract);
            if (type == null)
            {
                throw new InvalidOperationException("No view named " + name + " for " + viewModelType.FullName);
            }
            return type;
        }
    }

    /// <summary>
    /// An activity with a view model; SetContentView(layout) inflates with bindings.
    /// </summary>
    public class MvxActivity : Activity, IMvxBindingContextOwner
    {
        public MvxActivity()
        {
            BindingContext = new MvxBindingContext();
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return MvxAndroidBindingContextHelpers.BindingInflate(this, resourceId, viewGroup);
        }

        public override void SetContentView(int layoutResID)
        {
            SetContentView(BindingInflate(layoutResID, null));
        }

        protected override void OnCreate(Bundle bundle)
        {
            ViewModel = ViewModel ?? MvxAndroidViewPresenter.LoadViewModel(this);
            base.OnCreate(bundle);
        }

        protected override void OnDestroy()
        {
            BindingContext.ClearAllBindings();
            base.OnDestroy();
        }
    }

    /// <summary>
    /// The launcher: shows its layout, runs the app's Setup once per process, then starts the app.
    /// </summary>
    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureInitialized(GetType().Assembly);
            base.OnCreate(bundle);
            SetContentView(_resourceId);
            // After OnCreate has finished, as when setup ends on its own thread.
            var ui = Application.SynchronizationContext;
            if (ui != null)
            {
                ui.Post(_ => TriggerFirstNavigate(), null);
            }
            else
            {
                TriggerFirstNavigate();
            }
        }

        protected virtual void TriggerFirstNavigate()
        {
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }

    /// <summary>
    /// An AppCompat activity (toolbar as action bar, support fragments) with a view model.
    /// </summary>
    public class MvxActionBarActivity : Android.Support.V7.App.AppCompatActivity, IMvxBindingContextOwner
    {
        public MvxActionBarActivity()
        {
            BindingContext = new MvxBindingContext();
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return MvxAndroidBindingContextHelpers.BindingInflate(this, resourceId, viewGroup);
        }

        /// <summary>
        /// An instance method here, so MvxActivity has none; in MvvmCross, CreateBindingSet is an
        /// extension method available on every IMvxBindingContextOwner.
        /// </summary>
        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>() where TTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TTarget, TSource>((TTarget)(object)this);
        }

        public override void SetContentView(int layoutResID)
        {
            SetContentView(BindingInflate(layoutResID, null));
        }

        protected override void OnCreate(Bundle bundle)
        {
            ViewModel = ViewModel ?? MvxAndroidViewPresenter.LoadViewModel(this);
            base.OnCreate(bundle);
        }

        protected override void OnDestroy()
        {
            BindingContext.ClearAllBindings();
            base.OnDestroy();
        }
    }
}

namespace Cirrious.MvvmCross.Droid.Fragging.Fragments
{
    using Android.Views;
    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;
    using Cirrious.MvvmCross.ViewModels;

    /// <summary>
    /// A support fragment with a view model; its view's bindings end with the view.
    /// </summary>
    public class MvxFragment : Android.Support.V4.App.Fragment, IMvxBindingContextOwner
    {
        public MvxFragment()
        {
            BindingContext = new MvxBindingContext();
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return MvxAndroidBindingContextHelpers.BindingInflate(this, resourceId, viewGroup);
        }

        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>() where TTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TTarget, TSource>((TTarget)(object)this);
        }

        public override void OnDestroyView()
        {
            BindingContext.ClearAllBindings();
            base.OnDestroyView();
        }
    }
}
