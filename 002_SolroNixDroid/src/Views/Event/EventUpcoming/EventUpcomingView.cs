namespace SolroNix.Droid.Views.Event.EventUpcoming
{
    using Android.OS;
    using Android.Support.V4.Widget;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using SolroNix.Core.ViewModels.Event;

    /// <summary>
    /// Upcoming events tab: loads when its tab is shown, pull-to-refresh reloads, and a row opens
    /// the event through the layout's binding.
    /// </summary>
    public class EventUpcomingView : BaseFragment
    {
        private EventUpcomingViewModel _viewModel;

        public new EventUpcomingViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = base.ViewModel as EventUpcomingViewModel); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.view_event_upcoming, null);

            var refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.eventUpcomingRefresher);
            refresher.Refresh += (sender, e) =>
            {
                ViewModel.Reload();
                refresher.Refreshing = false;
            };

            return view;
        }

        /// <summary>
        /// The pager marks the tab visible before or after its view exists; either way the list
        /// loads once the view is there (see OnResume).
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
                if (value && View != null)
                {
                    ViewModel.Load();
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);
            if (UserVisibleHint)
            {
                ViewModel.Load();
            }
        }

        /// <summary>
        /// A tab whose view is gone is not shown; when the view comes back from the back stack the
        /// pager marks the tab visible again, and that loads it once.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            base.UserVisibleHint = false;
        }
    }
}
