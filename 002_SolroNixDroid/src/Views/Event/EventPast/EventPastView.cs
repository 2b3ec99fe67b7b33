/*
 * Shows past events in a ListView backed by the private adapter below, which reads its rows from
 * the view model's Items collection. A load runs when the pager marks the page visible, or in
 * OnCreateView if the page was already visible before its view existed. LoadData shows a progress
 * dialog during the load, while ReloadData is used by swipe-to-refresh, whose own spinner shows
 * activity instead. After each load the adapter holds the view model's collection and is told to
 * redraw. Tapping a row passes that row's EventPast to the view model's LoadSelectedItemCommand.
 */
using System;
using System.Collections.ObjectModel;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Java.Lang;
using Koush;
using SolroNix.Core.ViewModels.EventPast;
using Acr.UserDialogs;
using String = System.String;

namespace SolroNix.Droid.Views.Event.EventPast
{
    using SolroNix.Core.Models;

    public class EventPastView : BaseFragment
    {
        private EventPastViewModel _viewModel;
        private ListView _listView;
        private EventPastViewAdapter _adapter;

        public EventPastView()
        {
          _viewModel = new EventPastViewModel(); 
        }

        public EventPastViewModel ViewModel
        {
            // Once _viewModel is set, that instance is returned; base.ViewModel is read only while
            // the field is null.
            get { return _viewModel ?? (_viewModel = base.ViewModel as EventPastViewModel); }
        }
  
      public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.view_event_past, container, false);

			var refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.eventPastRefresher);
			// ReloadData is async void and returns to this handler at its first await, so the
			// spinner is cleared without waiting for the new rows.
			refresher.Refresh += (sender, e) =>
			{
				ReloadData();
				refresher.Refreshing = false;
			};

			_listView = view.FindViewById<ListView>(Resource.Id.eventPastListview);
			_listView.ItemClick += (sender, e) =>
			{
			    var position = (int) e.Position;
				// Clicks on positions with no matching entry in Items are ignored instead of
				// indexing past the end.
				if (position < _adapter.Items.Count)
				{
				    var item = (EventPast) _adapter.Items[position];
					ViewModel.LoadSelectedItemCommand.Execute(item);
				}
			};
			_listView.SetDrawSelectorOnTop(true);
			// The click handler reads _adapter only when a row is tapped, so the adapter can be
			// created after the handler is attached.
			_adapter = new EventPastViewAdapter(view.Context);
			_listView.Adapter = _adapter;
			// The pager can mark this page visible before its view exists, when LoadData has no
			// adapter to fill; it loads now instead.
			if (UserVisibleHint)
				LoadData();
			return view;
		}

		/// <summary>
		/// Every switch to true starts a load, so each time the pager shows this page again its
		/// list is reloaded.
		/// </summary>
		public override bool UserVisibleHint
		{
			get
			{
				return base.UserVisibleHint;
			}
			set
			{
				base.UserVisibleHint = value;
				if (value)
				{
					LoadData();
				}
			}
		}

		public async void LoadData()
		{
			// The setter can run before OnCreateView has created the adapter; in that case
			// OnCreateView loads.
			if (_adapter == null)
				return;

		    IUserDialogs userDialogs = null;
			IProgressDialog progressDialog = null;

		    try
		    {
		        userDialogs = Mvx.Resolve<IUserDialogs>();
                progressDialog = userDialogs.Loading(null, null, null, true);
                await ViewModel.Load();
                // The adapter holds the view model's collection itself, and NotifyDataSetChanged
                // makes the ListView ask again for Count and for each row's view.
                _adapter.Items = ViewModel.Items;
                _adapter.NotifyDataSetChanged();
		    }
		    catch (Exception)
		    {
		        // Load has reported the error; the list keeps its rows.
		    }
		    finally
		    {
                // Disposing the dialog closes it even when loading throws.
                if (progressDialog != null)
                    progressDialog.Dispose();
		    }
		}

		/// <summary>
		/// Does the same work as LoadData but without a progress dialog.
		/// </summary>
		public async void ReloadData()
		{
			if (_adapter == null)
				return;

			try
			{
				await ViewModel.Load();
				_adapter.Items = ViewModel.Items;
				_adapter.NotifyDataSetChanged();
			}
			catch (Exception)
			{
				// Load has reported the error; the list keeps its rows.
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			// The action bar shows only the navigation drawer control on this page.
			Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);
      }

		/// <summary>
		/// A page whose view is gone is not shown; when the view comes back the pager marks the page
		/// visible again, and that loads it once.
		/// </summary>
		public override void OnDestroyView()
		{
			base.OnDestroyView();
			base.UserVisibleHint = false;
		}

		/// <summary>
		/// Items is null until the first load; Count then returns 0, so the ListView requests no
		/// rows.
		/// </summary>
		private class EventPastViewAdapter : BaseAdapter<EventPast>
		{
			private readonly Context _context;

			public ObservableCollection<EventPast> Items { get; set; }

			public EventPastViewAdapter(Context context)
			{
				_context = context;
			}

			public override long GetItemId(int position)
			{
				// A row's id is its item's hash code widened to long, so items with equal hash
				// codes share an id.
				return Items[position].GetHashCode();
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				// A recycled row carries its holder in Tag; a new row is inflated only when there
				// is no holder to reuse.
				EventPastViewHolder holder = null;
				if (convertView != null)
					holder = (EventPastViewHolder) convertView.Tag;
				if (holder == null)
				{
					holder = new EventPastViewHolder();
					var inflater = LayoutInflater.FromContext(_context);
					convertView = inflater.Inflate(Resource.Layout.list_event_past_layout, null);
					holder.ImageView = convertView.FindViewById<ImageView>(Resource.Id.list_event_past_image);
					holder.Title = convertView.FindViewById<TextView>(Resource.Id.list_event_past_title);
                    holder.EventDate = convertView.FindViewById<TextView>(Resource.Id.list_event_past_date);
					convertView.Tag = holder;
				}
				// A position beyond Items leaves the row's earlier contents in place.
				if (position < Items.Count)
				{
					var item = Items[position];
					holder.Title.Text = item.Title;
                    holder.EventDate.Text = (String)item.EventDate;

					// The image is fetched from ImageUrl into this row's ImageView.
					UrlImageViewHelper.SetUrlDrawable(holder.ImageView, item.ImageUrl);
				}
				return convertView;
			}

			public override int Count
			{
				get
				{
					if (Items != null)
						return Items.Count;
					return 0;
				}
			}

			public override EventPast this[int position]
			{
				get { return Items[position]; }
			}
		}

		/// <summary>
		/// Deriving from Java.Lang.Object lets the holder be stored in View.Tag, which accepts only
		/// Java objects.
		/// </summary>
		private class EventPastViewHolder : Java.Lang.Object
		{
		   public ImageView ImageView { get; set; }
		   public TextView Title { get; set; }
		   public TextView EventDate { get; set; }
		}
	}
}
