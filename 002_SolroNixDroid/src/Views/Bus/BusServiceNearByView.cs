/*
 * Shows a Google map of the user's surroundings with the my-location layer and button turned on,
 * bound to BusServiceNearByViewModel. A MapView must get its host's lifecycle calls, so each
 * fragment override forwards its event to _mapView. Most of the overrides then force a garbage
 * collection.
 */
namespace SolroNix.Droid.Views.Bus
{
    using System;

    using Android.OS; 
    using Android.Views; 
    using Android.Gms.Maps;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;
    using Cirrious.MvvmCross.Droid;
    using Android.Gms.Maps.Model;

    using SolroNix.Core.ViewModels;

    public class BusServiceNearByView : BaseFragment
    {
        private BusServiceNearByViewModel _viewModel;
        private MapView _mapView;
        private GoogleMap _map;
        private double _currentLatitude;
        private double _currentLongitude;

        new public BusServiceNearByViewModel ViewModel
        {
            get
            {
                // Cast once and then cached; while the base view model is not a
                // BusServiceNearByViewModel the result stays null and the cast is tried again on
                // the next read.
                return _viewModel ?? (_viewModel = base.ViewModel as BusServiceNearByViewModel);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.BusServiceNearByView, null);

            _mapView = view.FindViewById<MapView>(Resource.Id.BusServiceNearByMap);
            // Passing the saved state lets the map restore what OnSaveInstanceState stored for it.
            _mapView.OnCreate(savedInstanceState);

            // Initialises the Maps classes before the map and its settings are used.
            MapsInitializer.Initialize(base.Activity);
            _map = _mapView.Map;
            _map.UiSettings.MyLocationButtonEnabled = true;
            _map.MyLocationEnabled = true;
            return view;
        }

        public override void OnPause()
        {
            _mapView.OnPause();
            base.OnPause();
            GC.Collect();
        }

        public override void OnResume()
        {
            _mapView.OnResume();
            base.OnResume();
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
            _mapView.OnSaveInstanceState(outState);
            base.OnSaveInstanceState(outState);
        } 

        public override void OnDestroy()
        {
            // _mapView is only set in OnCreateView, so these overrides expect the view to have
            // been created first.
            _mapView.OnDestroy();
            base.OnDestroy();
            GC.Collect();
        } 
    }
}
