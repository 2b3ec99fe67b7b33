/*
 * Presents the pages of BusRoutesTabAdapter as tabs. OnCreateView inflates the shared TabLayout
 * and configures the ViewPager with child-fragment pages. It links a TabPageIndicator to the pager
 * and binds the support action bar's title to the view model's Title. OnResume restores the
 * drawer-only action bar each time the fragment comes back into view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ViewModels;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

using SolroNix.Core;
using SolroNix.Core.ViewModels.BusRoute;
using SolroNix.Droid.Adapters;

namespace SolroNix.Droid.Views.Bus
{
    public class BusRoutesTabView : BaseFragment
    {
        private ViewPager m_ViewPager;
        private TabPageIndicator m_PageIndicator;
        private FragmentPagerAdapter m_Adapter;
        
        public new BusRoutesTabViewModel ViewModel
        {
            // Lazy typed view model: the `as` cast runs until it gives a non-null value, which is
            // then kept for later reads.
            get { return _viewModel ?? (_viewModel = base.ViewModel as BusRoutesTabViewModel); }
        }

        private BusRoutesTabViewModel _viewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // No root is passed, so the inflated view is not attached here; the fragment manager
            // places the returned view in the container.
            var view = inflater.Inflate(Resource.Layout.TabLayout, null);

            m_ViewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            // Up to 4 neighbouring pages on each side stay alive, so tab fragments keep their
            // state while the user swipes between them.
            m_ViewPager.OffscreenPageLimit = 4;//Magic number

            m_PageIndicator = view.FindViewById<TabPageIndicator>(Resource.Id.indicator);
            m_Adapter = new BusRoutesTabAdapter(ChildFragmentManager);
            m_ViewPager.Adapter = m_Adapter;

            m_PageIndicator.SetViewPager(m_ViewPager);
            // Selects the first tab when the view is created, including when it is recreated after
            // coming back from another screen.
            m_PageIndicator.CurrentItem = 0;

            var set = this.CreateBindingSet<BusRoutesTabView, BusRoutesTabViewModel>();
            // Binding the title requires the host activity to be an AppCompatActivity; otherwise
            // this cast throws.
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
