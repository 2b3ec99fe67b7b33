/*
 * Shows the bus route list. It inflates the bound layout and binds the action bar title to the
 * view model's Title. On each resume it restores the drawer-style action bar and asks the view
 * model to load, so returning to this screen fetches the list again.
 */
namespace SolroNix.Droid.Views.Bus
{
    using Android.OS;
    using Android.Support.V7.App;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using SolroNix.Core.ViewModels.BusRoute;

    /// <summary>
    /// Bus routes with a search box; the routes load on every resume and a row opens the route's
    /// stops through the layout's binding.
    /// </summary>
    public class BusOperatorsView : BaseFragment
    {
        private BusOperatorsViewModel _viewModel;

        public new BusOperatorsViewModel ViewModel
        {
            // The framework's view model is cast once and cached. If it is not a
            // BusOperatorsViewModel, the null result is not stored, and the cast is tried again on
            // the next read.
            get { return _viewModel ?? (_viewModel = base.ViewModel as BusOperatorsViewModel); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.BusOperatorsView, null);

            var set = this.CreateBindingSet<BusOperatorsView, BusOperatorsViewModel>();
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);
            ViewModel.Load();
        }
    }
}
