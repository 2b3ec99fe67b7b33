/*
 * Displays the pages of BusServiceTabAdapter as swipeable tabs. OnCreateView inflates the shared
 * TabLayout and gives its ViewPager the adapter. It attaches a TabPageIndicator to the pager and
 * starts on the first tab. The adapter's pages are nested fragments run by this fragment's child
 * fragment manager.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

using Cirrious.MvvmCross.Binding.BindingContext;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

using SolroNix.Core;
using SolroNix.Core.ViewModels;
using SolroNix.Droid.Adapters;

namespace SolroNix.Droid.Views.Bus
{
    public class BusServiceView : BaseFragment
    {
        private ViewPager m_ViewPager;
        private TabPageIndicator m_PageIndicator;
        private FragmentPagerAdapter m_Adapter;

        public new BusServiceViewModel ViewModel
        {
            // Caches the cast view model after the first non-null result. A mismatched type
            // returns null each time.
            get { return _viewModel ?? (_viewModel = base.ViewModel as BusServiceViewModel); }
        }

        private BusServiceViewModel _viewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.TabLayout, null);

            m_ViewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            // Keeps up to 4 pages on each side of the visible one alive, so their fragments are
            // not torn down while swiping.
            m_ViewPager.OffscreenPageLimit = 4;//Magic number

            m_PageIndicator = view.FindViewById<TabPageIndicator>(Resource.Id.indicator);
            // The adapter is set on the pager before the indicator is linked, since the indicator
            // reads its tabs from the pager.
            m_Adapter = new BusServiceTabAdapter(ChildFragmentManager);
            m_ViewPager.Adapter = m_Adapter;

            m_PageIndicator.SetViewPager(m_ViewPager);
            m_PageIndicator.CurrentItem = 0;

            return view;
        }
    }
}
