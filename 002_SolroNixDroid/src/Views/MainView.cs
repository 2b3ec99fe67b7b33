namespace SolroNix.Droid.Views
{
    using Android.App;
    using Android.OS;
    using Android.Support.V4.Widget;
    using Android.Views;
    using Android.Widget;

    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;
    using Cirrious.MvvmCross.Droid.Views;

    using SolroNix.Core.ViewModels;
    using SolroNix.Droid.Helpers.NavigationPresenter;
    using SolroNix.Droid.Services;

    using Toolbar = Android.Support.V7.Widget.Toolbar;

    /// <summary>
    /// The main activity: a toolbar as action bar, a drawer with the menu and the account header,
    /// and the content frame the fragments are shown in.
    /// </summary>
    [Activity(Label = "SolroNix")]
    public class MainView : MvxActionBarActivity
    {
        private DrawerLayout _drawerLayout;
        private View _drawer;
        private ActionBarSetupOption _actionBarOption;

        public new MainViewModel ViewModel
        {
            get { return (MainViewModel)base.ViewModel; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var view = this.BindingInflate(Resource.Layout.MainView, null);
            SetContentView(view);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));

            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            _drawer = FindViewById(Resource.Id.left_drawer);
            // The bindings run the commands; the drawer only has to close after a tap.
            FindViewById<ListView>(Resource.Id.drawer_list).ItemClick += (sender, e) => _drawerLayout.CloseDrawers();
            FindViewById(Resource.Id.accountHeader).Click += (sender, e) => _drawerLayout.CloseDrawers();

            var set = this.CreateBindingSet<MainView, MainViewModel>();
            set.Bind(SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);

            // Fragments shown from here on go into this activity's content frame.
            Mvx.Resolve<INavigationPresenter>().MainView = this;

            SolroNixGcmService.Initialize(this);
            SolroNixGcmService.Register(this);

            ViewModel.LoadCommand.Execute();
        }

        /// <summary>
        /// The drawer is reachable only with ShowNavigationDrawerOnly; the home button is hidden
        /// with HideNavigationDrawerAndHome.
        /// </summary>
        public void SetupActionBar(ActionBarSetupOption option)
        {
            _actionBarOption = option;
            SupportActionBar.SetDisplayHomeAsUpEnabled(option != ActionBarSetupOption.HideNavigationDrawerAndHome);
            _drawerLayout.SetDrawerLockMode(option == ActionBarSetupOption.ShowNavigationDrawerOnly ? DrawerLayout.LockModeUnlocked : DrawerLayout.LockModeLockedClosed);
        }

        /// <summary>
        /// Home opens the drawer on drawer screens; otherwise it goes on to the fragments, where
        /// BaseFragment pops the back stack.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home && _actionBarOption == ActionBarSetupOption.ShowNavigationDrawerOnly)
            {
                _drawerLayout.OpenDrawer(_drawer);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            if (_drawerLayout.IsDrawerOpen(_drawer))
            {
                _drawerLayout.CloseDrawers();
            }
            else if (SupportFragmentManager.BackStackEntryCount > 1)
            {
                SupportFragmentManager.PopBackStack();
            }
            else
            {
                // The first screen is not popped to an empty frame: back leaves the app.
                Finish();
            }
        }
    }
}
