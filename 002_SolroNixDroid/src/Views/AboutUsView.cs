/*
 * Builds a tabbed screen from the pages of AboutUsTabAdapter. OnCreateView inflates the shared
 * TabLayout and gives its ViewPager an adapter backed by child fragments. It then links a
 * TabPageIndicator to the pager and binds the action bar title to the view model's Title. OnResume
 * puts the action bar back into drawer-only mode each time the fragment returns to the foreground.
 */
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

namespace SolroNix.Droid.Views
{
    public class AboutUsView : BaseFragment
    {
        private ViewPager m_ViewPager;
        private TabPageIndicator m_PageIndicator;
        private FragmentPagerAdapter m_Adapter;

        public new AboutUsViewModel ViewModel
        {
            // Casts the base view model once and caches it. If the cast yields null, nothing is
            // cached and the cast runs again on the next read.
            get { return _viewModel ?? (_viewModel = base.ViewModel as AboutUsViewModel); }
        }

        private AboutUsViewModel _viewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.TabLayout, null);

            m_ViewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            // The pager keeps up to 4 pages on each side of the current one alive, so moving among
            // up to five tabs never destroys their fragments.
            m_ViewPager.OffscreenPageLimit = 4;//Magic number

            m_PageIndicator = view.FindViewById<TabPageIndicator>(Resource.Id.indicator);
            m_Adapter = new AboutUsTabAdapter(ChildFragmentManager);
            m_ViewPager.Adapter = m_Adapter;

            m_PageIndicator.SetViewPager(m_ViewPager);
            m_PageIndicator.CurrentItem = 0;

            var set = this.CreateBindingSet<AboutUsView, AboutUsViewModel>();
            // The cast throws if the hosting activity is not an AppCompatActivity.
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
