/*
 * Shows the pages of AccountTabAdapter as swipeable tabs. OnCreateView inflates the shared
 * TabLayout, attaches the adapter to its ViewPager, and wires a TabPageIndicator to that pager so
 * tab headers and swipes stay in step. It also binds the support action bar's title to the view
 * model's Title. OnResume reapplies drawer-only action bar mode whenever the fragment is resumed.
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
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

using SolroNix.Core;
using SolroNix.Core.ViewModels;
using SolroNix.Droid.Adapters;


namespace SolroNix.Droid.Views
{
    public class AccountTabView : BaseFragment
    {
        private ViewPager m_ViewPager;
        private TabPageIndicator m_PageIndicator;
        private FragmentPagerAdapter m_Adapter;

        public new AccountTabViewModel ViewModel
        {
            // The view model is resolved lazily by an `as` cast and kept once it is non-null. A
            // wrong view model type makes this return null.
            get { return _viewModel ?? (_viewModel = base.ViewModel as AccountTabViewModel); }
        }

        private AccountTabViewModel _viewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflating with a null root means the view is not attached here; the fragment manager
            // adds the returned view to the container itself.
            var view = inflater.Inflate(Resource.Layout.TabLayout, null);

            m_ViewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            m_ViewPager.OffscreenPageLimit = 4;//Magic number

            m_PageIndicator = view.FindViewById<TabPageIndicator>(Resource.Id.indicator);
            // Tab pages are nested fragments owned by this fragment's child manager, so they
            // follow this fragment's lifecycle.
            m_Adapter = new AccountTabAdapter(ChildFragmentManager);
            m_ViewPager.Adapter = m_Adapter;

            // The pager already has its adapter here, because the indicator builds its tabs from
            // the pager's pages.
            m_PageIndicator.SetViewPager(m_ViewPager);
            m_PageIndicator.CurrentItem = 0;

            var set = this.CreateBindingSet<AccountTabView, AccountTabViewModel>();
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
