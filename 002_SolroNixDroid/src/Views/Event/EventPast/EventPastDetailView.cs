/*
 * Shows details of a past event, binding the action bar title to the title of the view model's
 * current Item. Every time the fragment resumes it sets up-only navigation and runs the view
 * model's LoadCommand, so the data reloads whenever the user comes back to this screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V7.App;

using System.Reactive.Linq;
using System.Net.Http;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Droid.Platform;

using Acr.UserDialogs;

using SolroNix.Core;
using SolroNix.Core.ViewModels.Event;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using Cirrious.MvvmCross.Droid.Views;

namespace SolroNix.Droid.Views.Event.EventPast
{
    public class EventPastDetailView : BaseFragment
    {
		EventPastDetailViewModel _viewModel;
		public EventPastDetailViewModel ViewModel
		{
			get { return _viewModel ?? (_viewModel = base.ViewModel as EventPastDetailViewModel); }
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
			// The base call's returned view is discarded; only the binding-inflated layout is
			// shown.
			var view = this.BindingInflate (Resource.Layout.EventPastDetailView, null);

			var set = this.CreateBindingSet<EventPastDetailView, EventPastDetailViewModel> ();
			// The path goes through Item, so the title follows Item.Title when the view model
			// raises the change after loading.
			set.Bind (((AppCompatActivity)this.Activity).SupportActionBar)
				.For (v => v.Title)
				.To (vm => vm.Item.Title);
			set.Apply ();

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			this.Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
			this.ViewModel.LoadCommand.Execute();
		}
    }
}
