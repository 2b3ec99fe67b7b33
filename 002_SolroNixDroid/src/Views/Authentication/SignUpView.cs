/*
 * Shows the sign-up screen, keeps the action bar title in step with the view model's Title, and
 * lets the Go key on the confirm-password field start sign-up.
 */
using System.Linq.Expressions;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

using ActionBar = Android.Support.V7.App.ActionBar;
using SolroNix.Core.ViewModels;
using Android.Views.InputMethods;

namespace SolroNix.Droid.Views.Authentication
{
    public class SignUpView : BaseFragment, TextView.IOnEditorActionListener
    {
        private SignUpViewModel _viewModel;
        public new SignUpViewModel ViewModel
        {
            // The cast result is cached only when it succeeds. If the base view model is of
            // another type, this returns null and retries the cast on every access.
            get { return _viewModel ?? (_viewModel = base.ViewModel as SignUpViewModel); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.SignupView, null);

            var txtConfirmPassword = view.FindViewById<EditText>(Resource.Id.txtConfirmPassword);
            // Only the confirm-password field gets the listener, so Go on the earlier fields does
            // not trigger sign-up.
            txtConfirmPassword.SetOnEditorActionListener(this);

            var bindingSet = this.CreateBindingSet<SignUpView, SignUpViewModel>();
            // The cast means this fragment must be hosted by an AppCompatActivity; the binding
            // then pushes each Title change into the action bar.
            bindingSet.Bind<ActionBar>(((Android.Support.V7.App.AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            bindingSet.Apply();
            return view;
        }

        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            if (actionId == Android.Views.InputMethods.ImeAction.Go)
            {
                ViewModel.SignUpCommand.Execute();
            }
            // Returns true for every action, not only Go, so the field consumes all editor actions
            // itself.
            return true;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
        }
    }
}
