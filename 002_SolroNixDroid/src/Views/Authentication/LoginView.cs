/*
 * Inflates the log-in layout with bindings and binds the host's action bar title to the view
 * model's Title. Each resume requests the up-only action bar option.
 */
namespace SolroNix.Droid.Views.Authentication
{
    using Android.OS;
    using Android.Support.V7.App;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using SolroNix.Core.ViewModels.Authentication;

    /// <summary>
    /// Email log-in form; fields, errors and the log-in button are bound in the layout.
    /// </summary>
    public class LoginView : BaseFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.LoginView, null);

            var set = this.CreateBindingSet<LoginView, LoginViewModel>();
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The option is set on resume rather than at creation, so it is restored when this
            // screen comes back from the back stack after another screen changed it.
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
        }
    }
}
