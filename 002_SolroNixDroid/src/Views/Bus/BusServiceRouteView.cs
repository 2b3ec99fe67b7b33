/*
 * Fragment for the bus route screen that adds only a typed, cached view model on top of
 * BaseFragment.
 */
namespace SolroNix.Droid.Views.Bus
{
    using Android.OS;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;

    using SolroNix.Core.ViewModels;

    public class BusServiceRouteView : BaseFragment
    {
        private BusServiceRouteViewModel _viewModel;

        new public BusServiceRouteViewModel ViewModel
        {
            get
            {
                // Cached after the first successful cast.
                return _viewModel ?? (_viewModel = base.ViewModel as BusServiceRouteViewModel);
            }
        }
    }
}
