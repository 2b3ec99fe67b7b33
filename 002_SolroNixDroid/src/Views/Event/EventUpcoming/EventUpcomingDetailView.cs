/*
 * The value converter turns an EventLocation into a LatLng so that it can be bound to a map
 * marker. The detail fragment inflates its layout with bindings, starts its MapView, requests the
 * map asynchronously and calls the view model's Load. When the map is ready, its gestures are
 * turned off and a single marker is added and wrapped. Bindings then drive the marker title, the
 * action bar title and the marker position from the view model, and every position change
 * recentres the camera. The lifecycle overrides pass each event on to the MapView.
 */
using System;
using System.Globalization;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Support.V7.App;
using Android.Views;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using SolroNix.Core.ViewModels.Event;

namespace SolroNix.Droid.Views.Event.EventUpcoming
{
    public class EventLocationToLatLngValueConverter : MvxValueConverter<EventLocation, LatLng>
    {
        protected override LatLng Convert(EventLocation value, Type targetType, object parameter, CultureInfo culture)
        {
            // Lat becomes the latitude and Lng the longitude.
            return new LatLng(value.Lat, value.Lng);
        }
    }
    public class EventUpcomingDetailView : BaseFragment, IOnMapReadyCallback
    {
        private MapView _mapView;
        private EventUpcomingDetailViewModel _viewModel;
        private MarkerWrapper _marker;
        private MarkerOptions _option;

	    public EventUpcomingDetailViewModel ViewModel
	    {
		    get { return _viewModel ?? (_viewModel = base.ViewModel as EventUpcomingDetailViewModel); }
	    }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			var view = this.BindingInflate(Resource.Layout.view_event_upcoming_detail, null);

			_mapView = view.FindViewById<MapView>(Resource.Id.eventUpcomingDetailMap);
			_mapView.OnCreate(savedInstanceState);
			MapsInitializer.Initialize(Activity);
			_mapView.GetMapAsync(this);
			Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);

		    ViewModel.Load();

			return view;
		}

	    public void OnMapReady(GoogleMap googleMap)
        {
            // With zoom, rotate and scroll gestures off, the user cannot move the map away from
            // the marker.
            googleMap.UiSettings.ZoomGesturesEnabled = false;
            googleMap.UiSettings.RotateGesturesEnabled = false;
            googleMap.UiSettings.ScrollGesturesEnabled = false;

            _option = new MarkerOptions();
            // This fixed coordinate stays in use until the binding on EventLocation sets the
            // marker's position.
            _option.SetPosition(new LatLng(1.492659, 103.74135909999995));
            _option.SetTitle(ViewModel.Item.Title);
            var marker = googleMap.AddMarker(_option);
            _marker = new MarkerWrapper(marker);
            // Each position change moves the camera to the marker at zoom level 15.
            _marker.PositionChanged += delegate
            {
                googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(_marker.Position.Latitude, _marker.Position.Longitude), 15));
            };
            _marker.UpdatePosition();

            // The bindings are created here rather than in OnCreateView because the marker and its
            // options exist only once the map is ready.
            var bindingSet = this.CreateBindingSet<EventUpcomingDetailView, EventUpcomingDetailViewModel>();
            bindingSet.Bind(_option).For(v => v.Title).To(vm => vm.Item.Title);
            bindingSet.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Item.Title);
            bindingSet.Bind(_marker).For(x => x.Position).To(v => v.EventLocation).WithConversion(new EventLocationToLatLngValueConverter(), null);
            bindingSet.Apply();
        }

        public override void OnResume()
        {
            // A MapView has to receive its host's lifecycle calls; this and the next three
            // overrides pass them on.
            _mapView.OnResume();
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
        }

        public override void OnPause()
        {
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

        public override void OnDestroy()
        {
            _mapView.OnDestroy();
            base.OnDestroy();
            GC.Collect();
        }
    }
}
