/*
 * Shows the corporate profile layout through MvvmCross binding inflation and binds the activity's
 * action bar title to the view model's Title, so the title changes whenever that property is
 * raised. On resume it sets the action bar to show the navigation drawer rather than an up arrow.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;

using SolroNix.Core;
using SolroNix.Core.ViewModels;
using SolroNix.Core.Models;

namespace SolroNix.Droid.Views
{
    public class CorporateProfileView : BaseFragment
    {
		CorporateProfileViewModel _viewModel;
		public CorporateProfileViewModel ViewModel
		{
			get { return _viewModel ?? (_viewModel = base.ViewModel as CorporateProfileViewModel); }
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
			// BindingInflate with a null root applies the layout's bindings to this fragment's
			// view model.
			var view = this.BindingInflate(Resource.Layout.CorporateProfileView, null);

			var set = this.CreateBindingSet<CorporateProfileView, CorporateProfileViewModel>();
			set.Bind (((AppCompatActivity)this.Activity).SupportActionBar)
				.For(v => v.Title)
				.To (vm => vm.Title);
			set.Apply();

			return view;
		}

		public override void OnResume ()
		{
			base.OnResume ();
			this.Activity.SetupActionBar (ActionBarSetupOption.ShowNavigationDrawerOnly);
		}
    }
}
