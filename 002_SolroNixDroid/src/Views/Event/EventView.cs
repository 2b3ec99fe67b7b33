namespace SolroNix.Droid.Views.Event
{
    using Android.OS;
    using Android.Support.V4.View;
    using Android.Support.V7.App;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;

    using DK.Ostebaronen.Droid.ViewPagerIndicator;

    using SolroNix.Core.ViewModels.Event;
    using SolroNix.Droid.Adapters;

    /// <summary>
    /// Tabbed events screen: upcoming and past lists, bound to the events view model's two
    /// children.
    /// </summary>
    public class EventView : BaseFragment
    {
        private EventViewModel _viewModel;

        public new EventViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = base.ViewModel as EventViewModel); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.TabLayout, null);

            var viewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            // Nested pages go through ChildFragmentManager; the indicator takes its tabs from the
            // adapter, so it is attached last.
            viewPager.Adapter = new EventTabAdapter(ChildFragmentManager, ViewModel);
            view.FindViewById<TabPageIndicator>(Resource.Id.indicator).SetViewPager(viewPager);

            var set = this.CreateBindingSet<EventView, EventViewModel>();
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);
        }
    }
}
