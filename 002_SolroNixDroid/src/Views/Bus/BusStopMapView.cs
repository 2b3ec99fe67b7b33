/*
 * Shows one bus stop on a Google map hosted in a MapView. OnCreateView runs the view model's
 * LoadCommand and then reads BusStop to place a titled marker. It animates the camera onto that
 * marker and binds the action bar title to the stop's Code. MapView needs its host's lifecycle
 * events, so OnResume, OnPause, OnLowMemory and OnDestroy each forward to it. Each of those
 * overrides then forces a garbage collection.
 */
using System;

using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Plugins.Location;
using Java.Lang;
using SolroNix.Core;
using SolroNix.Core.ViewModels.BusRoute;

namespace SolroNix.Droid.Views.Bus
{
    public class BusStopMapView : BaseFragment
    {
        public new BusStopMapViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = base.ViewModel as BusStopMapViewModel); }
        }

        private BusStopMapViewModel _viewModel;
        private MapView _mapView;
        private Marker _busStop;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.BusStopMap, null);

            // BusStop is read right after this call, so it must be set by the time the command
            // returns; a null BusStop or Location throws below.
            ViewModel.LoadCommand.Execute();

            _mapView = view.FindViewById<MapView>(Resource.Id.busstopMapView);
            // Passes the saved state to the map so it can restore itself; this must happen before
            // the map is used.
            _mapView.OnCreate(savedInstanceState);
            // Initialising the maps library lets CameraUpdateFactory be used in the calls that
            // follow.
            MapsInitializer.Initialize(Activity);

            var busStopOptions = new MarkerOptions();
            busStopOptions.SetPosition(new LatLng(ViewModel.BusStop.Location.Lat, ViewModel.BusStop.Location.Lng));
            busStopOptions.SetTitle(ViewModel.BusStop.Address);
            _busStop = _mapView.Map.AddMarker(busStopOptions);

            // Starts a zoom-13 move to the marker; the next AnimateCamera call begins straight
            // after it, aiming at the same point.
            _mapView.Map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng (_busStop.Position.Latitude, _busStop.Position.Longitude), 13));

            // The final camera centres on the marker at zoom 17, faces east (bearing 90) and tilts
            // 40 degrees.
            var position = new CameraPosition.Builder()
                  .Target(new LatLng (_busStop.Position.Latitude, _busStop.Position.Longitude))
                  .Zoom(17)                   // Sets the zoom
                  .Bearing(90)                // Sets the orientation of the camera to east
                  .Tilt(40)                   // Sets the tilt of the camera to 40 degrees
                  .Build();

            _mapView.Map.AnimateCamera(CameraUpdateFactory.NewCameraPosition(position));

            var set = this.CreateBindingSet<BusStopMapView, BusStopMapViewModel>();
            // The title follows the stop's Code rather than a Title property on the view model.
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.BusStop.Code);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            // The map is resumed before the base class. This fragment also switches the action bar
            // to up-navigation mode instead of the drawer.
            _mapView.OnResume();
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
            // Forces a full garbage collection on each resume, as OnPause, OnLowMemory and
            // OnDestroy also do.
            System.GC.Collect();
        }

        public override void OnPause()
        {
            _mapView.OnPause();
            base.OnPause();
            System.GC.Collect();
        }

        public override void OnLowMemory()
        {
            _mapView.OnLowMemory();
            base.OnLowMemory();
            System.GC.Collect();
        }

        public override void OnDestroy()
        {
            _mapView.OnDestroy();
            base.OnDestroy();
            System.GC.Collect();
        }
    }
}
