/*
 * Shows a journey search result on an embedded Google map. The constructor subscribes to
 * SearchResultMessage, OnCreateView creates the MapView, and the view model is loaded only once
 * the map is ready. The message handler draws origin and destination markers and one polyline per
 * result item, cut from the route's coordinate line. It then fits the camera to both endpoints.
 * The fragment forwards its lifecycle calls to the MapView, which needs them to render and keep
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using SolroNix.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Plugins.Messenger;
using Android.Gms.Maps;
using Cirrious.CrossCore;
using Android.Locations;
using Android.Gms.Maps.Model;
using Android.Content;
using Android.Views.InputMethods;
using Android.Graphics;
using SolroNix.Core.Services.JourneryPlanner;
using SolroNix.Core.Models.Google;

namespace SolroNix.Droid.Views.JourneyPlanner
{
	public class SearchResultView : BaseFragment, IOnMapReadyCallback
	{
		public new SearchResultViewModel ViewModel { get { return _viewModel ?? (_viewModel = base.ViewModel as SearchResultViewModel); } }

		SearchResultViewModel _viewModel;

		private MapView _mapView;
		private GoogleMap _map;

		private readonly IMvxMessenger _messenger;
		/// <summary>
		/// The token is held in a field because MvvmCross messenger subscriptions are weak by
		/// default; without it the subscription could be collected.
		/// </summary>
		private MvxSubscriptionToken _readyResponseToken;

		private readonly ISearchInputService _iSearch;

		public SearchResultView ()
		{
			_messenger = Mvx.Resolve<IMvxMessenger>();

			_iSearch = Cirrious.CrossCore.Mvx.Resolve<ISearchInputService>();

			_readyResponseToken = _messenger.Subscribe<SearchResultMessage>(OnResultReady);
		}

		private async void OnResultReady(SearchResultMessage message)
		{
			// With no items nothing is drawn, not even the markers.
			if(ViewModel.Items.Count == 0){
				return;
			}

			LatLngBounds.Builder boundary = new LatLngBounds.Builder();

			LatLng origLatLng= new LatLng(ViewModel.OriginLat,ViewModel.OriginLng);	
			MarkerOptions origMarkerOptions = new MarkerOptions();
			origMarkerOptions.SetPosition(origLatLng );
			origMarkerOptions.SetTitle("Origin");
			origMarkerOptions.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.Icon));
			_map.AddMarker(origMarkerOptions);
			boundary.Include (origLatLng);

			LatLng destLatLng= new LatLng(ViewModel.DestinationLat,ViewModel.DestinationLng);	
			MarkerOptions destMarkerOptions = new MarkerOptions();
			destMarkerOptions.SetPosition(destLatLng);
			destMarkerOptions.SetTitle("Destination");
			destMarkerOptions.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.Icon2));
			_map.AddMarker(destMarkerOptions);
			boundary.Include (destLatLng);
			

			// Each early return below leaves the two markers on the map but skips the polylines
			// and the camera move.
			var search = _iSearch.Result;

			var resourceSet = search.resourceSets.FirstOrDefault();
			if (resourceSet == null) {
				return;
			}

			var resource = resourceSet.resources.FirstOrDefault();
			if (resource == null) {
				return;
			}

			var routePath = resource.routePath;
			if (routePath == null) {
				return;
			}

			var line = routePath.line;
			if (line == null) {
				return;
			}

			var poiRepository = new POIRepository();

			foreach (var item in ViewModel.Items) {
				var indice = item.details.FirstOrDefault ();
				// Items whose first detail lacks start or end indices are skipped. So are items
				// whose first end index lies past the last coordinate: with 10 coordinates, an end
				// index of 10 is skipped and 9 is kept.
				if (indice == null || 
					indice.startPathIndices == null || indice.startPathIndices.Count == 0 ||
					indice.endPathIndices == null || indice.endPathIndices.Count == 0 ||
					line.coordinates.Count <= indice.endPathIndices [0]) {
					continue;
				}

				Int32 startPathIndex = indice.startPathIndices.FirstOrDefault ();
				Int32 endPathIndex = indice.endPathIndices.FirstOrDefault ();

				// Only the icon type "walk" counts as walking and is drawn blue; every other type
				// is drawn gray as transit.
				var mode = (item.iconType == "walk") ? GoogleDirectionMode.Walking : GoogleDirectionMode.Transit;

				PolylineOptions rectOptions = new PolylineOptions();
				// Both indices are inclusive, so start 3 and end 5 adds coordinates 3, 4 and 5,
				// each read as latitude then longitude.
				for (int k = startPathIndex; k <= endPathIndex; k++) {			
					var coordinate = line.coordinates [k];
					var coordinateLatLng = new LatLng (coordinate [0], coordinate [1]);
					rectOptions.Add (coordinateLatLng);
				}
				if (mode == GoogleDirectionMode.Walking) {
					rectOptions.InvokeColor (Color.Blue.ToArgb ());
				} else {
					rectOptions.InvokeColor (Color.Gray.ToArgb ());
				}

				_map.AddPolyline (rectOptions);
			}

			// The bounds cover only the two endpoint markers, not the polyline points; 200 is the
			// padding in pixels around them.
			LatLngBounds bounds = boundary.Build ();
			CameraUpdate cu = CameraUpdateFactory.NewLatLngBounds(bounds, 200);
			_map.AnimateCamera(cu);
		}

		/// <summary>
		/// Decodes Google's encoded polyline format, where each point is a latitude and longitude
		/// delta stored as 5-bit chunks. A truncated string reads past its end and throws.
		/// </summary>
		public List<LatLng> decodePolyline(string encodedPath)
		{
			int len = encodedPath.Length;

			List<LatLng> path = new List<LatLng>();
			int index = 0;
			int lat = 0, lng = 0;
			while (index < len)
			{
				int result = 1;
				int shift = 0;
				int b;
				do
				{
					// Subtracting 64 and starting result at 1 lets the continuation bit cancel in
					// the addition. A lone '?' gives b = -1 and result 0, ending the loop with
					// delta 0.
					b = encodedPath[index++] - 63 - 1;
					result += b << shift;
					shift += 5;
				} while (b >= 0x1f);
				// The low bit carries the sign: odd results become the bitwise NOT of the halved
				// value, even results are simply halved.
				lat += (result & 1) != 0 ? ~(result >> 1) : (result >> 1);

				result = 1;
				shift = 0;
				do
				{
					b = encodedPath[index++] - 63 - 1;
					result += b << shift;
					shift += 5;
				} while (b >= 0x1f);
				lng += (result & 1) != 0 ? ~(result >> 1) : (result >> 1);

				// The accumulated integers are scaled by 1e-5, so 3850000 becomes 38.5 degrees.
				path.Add(new LatLng(lat * 1e-5, lng * 1e-5));
			}
			return path;
		}
			
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			HasOptionsMenu = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.search_result, null);

			// A view coming back from the back stack brings a new MapView; the old one is
			// destroyed first.
			if (_mapView != null) {
				_mapView.OnDestroy();
			}
			_mapView = view.FindViewById<MapView>(Resource.Id.mapview);
			_mapView.OnCreate(savedInstanceState);

			// Initializing here lets BitmapDescriptorFactory and CameraUpdateFactory be used by
			// the marker and camera code.
			MapsInitializer.Initialize(Activity);
			_mapView.GetMapAsync(this);

			((AppCompatActivity)Activity).SupportActionBar.Title = "Search Result";

			return view;
		}

		public void OnMapReady(GoogleMap googleMap)
		{
			// The result handler draws onto _map, so the view model is loaded only after this
			// assignment.
			_map = googleMap;

			ViewModel.Load();

			InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
			imm.HideSoftInputFromWindow(_mapView.WindowToken, 0);
		}

		public override void OnResume()
		{
			base.OnResume();
			_mapView.OnResume();
			Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
			GC.Collect();
		}

		public override void OnPause()
		{
			// MapView calls mirror the fragment's own: resumed after base, paused and destroyed
			// before it.
			_mapView.OnPause();
			base.OnPause();
			GC.Collect();
		}

		public override void OnLowMemory()
		{
			_mapView.OnLowMemory();
			base.OnLowMemory();
			GC.Collect();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// Map state goes into the same bundle that OnCreateView later passes to
			// _mapView.OnCreate.
			_mapView.OnSaveInstanceState(outState);
			base.OnSaveInstanceState(outState);
		}

		public override void OnDestroy()
		{
			_mapView.OnDestroy();
			base.OnDestroy();
			GC.Collect();
		}
	}
}
