/*
 * Shows the location search screen through its layout bindings and sets a fixed action bar title.
 * On each resume it switches the action bar to show only up navigation.
 */
using System.Linq.Expressions;

using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

using SolroNix.Core.ViewModels.JourneyPlanner;
using ActionBar = Android.Support.V7.App.ActionBar;

namespace SolroNix.Droid.Views.JourneyPlanner
{
    public class SearchMapView : BaseFragment
    {
        private SearchMapViewModel _viewModel;

        public new SearchMapViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = base.ViewModel as SearchMapViewModel); }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Marks the fragment as contributing to the options menu, so the host activity calls
            // its menu callbacks.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.SearchMapView, null);

            ((AppCompatActivity)Activity).SupportActionBar.Title = "Search Location";

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Repeated on each resume so that returning here restores the up-only action bar after
            // another screen changed it.
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
        }
    }
}
