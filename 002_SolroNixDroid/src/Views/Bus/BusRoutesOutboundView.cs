/*
 * Shows a bound list that loads its items through the view model's LoadItemsCommand. Loading is
 * triggered two ways: a swipe-to-refresh gesture, and a delayed post made on every resume. The
 * Handler created in OnCreate carries that delayed post. OnCreate runs before OnResume, so the
 * handler exists by the time it is used.
 */
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using SolroNix.Core;
using SolroNix.Core.ViewModels.BusRoute;

namespace SolroNix.Droid.Views.Bus
{
    public class BusRoutesOutboundView : BaseFragment
    {
        public new BusRoutesOutboundViewModel ViewModel
        {
            // Casts the base view model on first use and caches the result. A null result is not
            // cached, so the cast is retried on the next read.
            get { return _viewModel ?? (_viewModel = base.ViewModel as BusRoutesOutboundViewModel); }
        }

        private BusRoutesOutboundViewModel _viewModel;
        private Handler _handler;

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // BindingInflate resolves the layout's bindings against this view's view model, unlike
            // a plain inflate.
            var view = this.BindingInflate(Resource.Layout.PushableListView, null);

            var refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            // Each pull runs the load command, then clears the refresh spinner right after the
            // command is executed.
            refresher.Refresh += async (param0, param1) =>
            {
                ViewModel.LoadItemsCommand.Execute();
                refresher.Refreshing = false;
            };

            var set = this.CreateBindingSet<BusRoutesOutboundView, BusRoutesOutboundViewModel>();
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }

        private void LoadItems()
        {
            ViewModel.LoadItemsCommand.Execute();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The handler is created on the UI thread here, so the posts it makes run back on that
            // thread.
            _handler = new Handler();
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);

            // Every resume schedules a reload 250 ms later, so returning to this screen fetches
            // the items again.
            _handler.PostDelayed(LoadItems, 250);
        }
    }
}
