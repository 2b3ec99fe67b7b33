/*
 * Inflates the account layout with bindings and ties the host activity's action bar title to the
 * view model's Title. On every resume the action bar is set back to drawer mode, because other
 * screens switch it to other options.
 */
namespace SolroNix.Droid.Views
{
    using Android.OS;
    using Android.Support.V7.App;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using SolroNix.Core.ViewModels;

    /// <summary>
    /// The account tab's profile page; fields, errors and buttons are bound in the layout.
    /// </summary>
    public class AccountView : BaseFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.AccountView, null);

            var set = this.CreateBindingSet<AccountView, AccountViewModel>();
            // The host must be an AppCompatActivity, or this cast throws.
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
