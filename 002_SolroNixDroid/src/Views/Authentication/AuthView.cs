/*
 * Shows the authentication screen as an MvvmCross fragment. It inflates the bound layout, renders
 * the legal text as styled HTML, and opens a web page when that text is tapped. It also binds the
 * action bar title to the view model. On each resume it runs the view model's load command and
 * hides the navigation drawer and home button.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Droid.Views;

using SolroNix.Core.ViewModels.Authentication;

namespace SolroNix.Droid.Views.Authentication
{
	public class AuthView : BaseFragment
	{
		/// <summary>
		/// Casts the base view model once and caches it; if that model is not an AuthViewModel the
		/// cast yields null, nothing is cached, and the next read casts again.
		/// </summary>
		public new AuthViewModel ViewModel { get { return _viewModel ?? (_viewModel = base.ViewModel as AuthViewModel); } }
		AuthViewModel _viewModel;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.authentication, null);

			var link = "By signing up, I agree to SolroNix's <font color='#2e5090'>Terms of Service</font> and <font color='#2e5090'>Privacy Policy</font>";

			var txtView =  view.FindViewById<TextView>(Resource.Id.legal);
			txtView.SetText(Html.FromHtml(link), TextView.BufferType.Spannable);

			// The handler is on the whole text view, so a tap anywhere on it opens the same page;
			// the two colored phrases are not separate links.
			txtView.Click += (sender, args) => {
				var browserIntent = new Intent(Intent.ActionView);
				browserIntent.SetData(Uri.Parse("http://www.transit-authority.example"));
				StartActivity(browserIntent);
			};

			var bindingSet = this.CreateBindingSet<AuthView, AuthViewModel>();
			bindingSet
				.Bind(((AppCompatActivity)Activity).SupportActionBar)
				.For(v => v.Title)
				.To(vm => vm.Title);

			bindingSet.Apply();

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			// Runs on every resume, so returning to this screen loads the view model again.
			ViewModel.LoadCommmand.Execute();
			Activity.SetupActionBar(ActionBarSetupOption.HideNavigationDrawerAndHome);
		}

		public override void OnPause()
		{
			base.OnPause();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
		}
	}
}
