/*
 * Shows the services screen through layout bindings and binds the action bar title to the view
 * model's Title. On each resume it sets the action bar to show the navigation drawer only.
 */
using System.Linq.Expressions;

using Android.App;
using Android.OS;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

using SolroNix.Core.ViewModels;
using ActionBar = Android.Support.V7.App.ActionBar;

namespace SolroNix.Droid.Views
{
    public class OurServicesView : BaseFragment
    {
        private OurServicesViewModel _viewModel;

        public new OurServicesViewModel ViewModel
        {
            // Returns null without caching when the base view model is another type, so the cast
            // is retried on each access.
            get { return _viewModel ?? (_viewModel = base.ViewModel as OurServicesViewModel); }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.OurServicesView, null);

            var bindingSet = this.CreateBindingSet<OurServicesView, OurServicesViewModel>();
            // The cast requires the host activity to be an AppCompatActivity, and Apply must run
            // before the title binding takes effect.
            bindingSet.Bind<ActionBar>(((Android.Support.V7.App.AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            bindingSet.Apply(); return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);
        }
    }
}
