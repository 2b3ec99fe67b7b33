/*
 * Shows a pull-to-refresh list of bus routes, each row giving a route title and operator name.
 * OnCreateView wires the refresher and list, creates the adapter and starts a load, and a true
 * visibility hint starts another. Each load awaits the view model's Load, then gives its Items to
 * the adapter and notifies the list. Tapping a row passes that route to the view model's selection
 * command.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;

using System.Reactive.Linq;
using System.Net.Http;


using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Droid;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Acr.UserDialogs;

using SolroNix.Core;
using SolroNix.Core.ViewModels.BusRoute;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Cirrious.MvvmCross.Droid.Views;

namespace SolroNix.Droid.Views.Bus
{
    public class BusRoutesInboundView : BaseFragment
    {
		BusRoutesInboundViewModel _viewModel;
		public BusRoutesInboundViewModel ViewModel
		{
			// Because the constructor already assigns _viewModel, this getter returns that
			// instance rather than the one from base.ViewModel.
			get { return _viewModel ?? (_viewModel = base.ViewModel as BusRoutesInboundViewModel); }
		}

		ListView _listView;
		BusRoutesInboundViewAdapter _adapter;

        public BusRoutesInboundView()
        {
			_viewModel = new BusRoutesInboundViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			((AppCompatActivity)this.Activity).SupportActionBar.Title = "Bus Routes";
			var view = inflater.Inflate(Resource.Layout.BusRoutesInboundView, container, false);

			var refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
			// The swipe reloads without the loading dialog; ReloadData is async void, so
			// Refreshing is cleared when the load first yields, not when the data arrives.
			refresher.Refresh += (sender, e) => {
				ReloadData();
				refresher.Refreshing = false;
			};

			_listView = view.FindViewById<ListView>(Resource.Id.listView);
			_listView.ItemClick += (sender, e) => {
				var position = e.Position;
				if (position < _adapter.Items.Count) {
					var item = _adapter.Items[position];
					ViewModel.LoadSelectedItemCommand.Execute(item);
				}
			};
			_listView.SetDrawSelectorOnTop(true);

			_adapter = new BusRoutesInboundViewAdapter (view.Context);
			_listView.Adapter = _adapter;

			// The adapter must exist before this call, since LoadData does nothing while _adapter
			// is null.
			LoadData ();

            return view;
        }

		public override void OnResume()
		{
			base.OnResume();
			this.Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
		}

		public override bool UserVisibleHint
		{
			get
			{
				return base.UserVisibleHint;
			}
			set 
			{
				base.UserVisibleHint = value;
				// The visibility hint can change before OnCreateView runs; LoadData then returns
				// at once because no adapter exists yet.
				if (value)
				{
					LoadData ();
				}
			}
		}

		public async void LoadData()
		{
			if (_adapter != null) {
				var dialogs = Mvx.Resolve<IUserDialogs>();
				// The loading dialog is disposed when the using block ends, after the items are in
				// the adapter.
				using (var hud = dialogs.Loading()) {
					await _viewModel.Load ();
					_adapter.Items = _viewModel.Items;
					_adapter.NotifyDataSetChanged ();
				}
			}
		}

		public async void ReloadData()
		{
			if (_adapter != null) {
				await _viewModel.Load ();
				_adapter.Items = _viewModel.Items;
				_adapter.NotifyDataSetChanged ();
			}
		}

		private class BusRoutesInboundViewAdapter : BaseAdapter<BusRoute>
		{
			readonly Context _context;

			public ObservableCollection<BusRoute> Items { get; set; }

			public BusRoutesInboundViewAdapter(Context context)
			{
				_context = context;
			}

			public override long GetItemId (int position)
			{
				var item = this.Items [position];
				return item.GetHashCode(); 
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				BusRoutesViewHolder holder = null;

				if (convertView != null)
				{
					// A recycled row carries its holder in Tag, so its text views are reused
					// without another FindViewById.
					holder = (BusRoutesViewHolder) convertView.Tag;
				}

				if (holder == null)
				{
					holder = new BusRoutesViewHolder();
					var inflater = LayoutInflater.FromContext(_context);
					convertView = inflater.Inflate(Resource.Layout.BusRoutesInboundCell, null);

					//Bind it
					holder.Name    = convertView.FindViewById<TextView>(Resource.Id.name);
					holder.OperatorName = convertView.FindViewById<TextView>(Resource.Id.operatorName);
					convertView.Tag = holder;
				}

				// Rows past the end of Items are returned unfilled, keeping whatever text a
				// recycled view had.
				if (position < this.Items.Count)
				{
					var busRoute = this.Items[position];
					holder.Name.Text    = busRoute.Title;
					holder.OperatorName.Text = busRoute.OperatorName;
				}

				return convertView;
			}

			public override int Count
			{
				// Until the first load assigns Items, the list reports zero rows.
				get { return (this.Items != null) ? this.Items.Count : 0; }
			}

			public override BusRoute this[int position]
			{
				get { return this.Items[position]; }
			}
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag, which holds a Java
		/// object.
		/// </summary>
		private class BusRoutesViewHolder : Java.Lang.Object
		{
			public TextView Name { get; set; }
			public TextView OperatorName { get; set; }
		}
    }
}
