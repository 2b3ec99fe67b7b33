/*
 * Shows the feedback layout with MvvmCross binding, keeping the action bar title in step with the
 * view model's Title. Each resume runs the view model's LoadCommand so the screen refreshes on
 * return.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;

using SolroNix.Core;
using SolroNix.Core.ViewModels;
using SolroNix.Core.Models;
using Android.Support.V7.App;

namespace SolroNix.Droid.Views
{
    public class FeedbackView : BaseFragment
    {
		FeedbackViewModel _viewModel;
		public FeedbackViewModel ViewModel
		{
			get { return _viewModel ?? (_viewModel = base.ViewModel as FeedbackViewModel); }
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
			var view = this.BindingInflate(Resource.Layout.FeedbackView, null);

			var set = this.CreateBindingSet<FeedbackView, FeedbackViewModel>();
			set.Bind (((AppCompatActivity)this.Activity).SupportActionBar)
				.For (v => v.Title)
				.To (vm => vm.Title);
			set.Apply();

			return view;
		}

		public override void OnResume ()
		{
			// Unlike the other screens, resume does not call SetupActionBar, so the navigation
			// mode stays as it was.
			base.OnResume ();
			this.ViewModel.LoadCommand.Execute ();
		}
    }
}
