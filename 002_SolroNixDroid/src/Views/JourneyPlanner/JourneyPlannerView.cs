/*
 * Shows a map of the journey's origin and destination, plus the device's first location fix.
 * OnCreateView starts loading the map; once it is ready, OnMapReady registers for location changes
 * and resolves any chosen place ids to coordinates. It writes those coordinates back to the shared
 * ISearchInputService, draws one marker per known end and fits the camera around them. OnMapReady
 * and OnMyLocationChange share the marker fields. The remaining lifecycle overrides forward each
 * event to the MapView, which relies on receiving them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Locations;
using Android.Support.V4.Widget;
using Android.Content;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using SolroNix.Core.ViewModels.JourneyPlanner;
using SolroNix.Core.Services;
using SolroNix.Core;
using SolroNix.Core.Services.JourneryPlanner;

using ActionBar = Android.Support.V7.App.ActionBar;
using Android.Views.InputMethods;

namespace SolroNix.Droid.Views.JourneyPlanner
{
    public class JourneyPlannerView : BaseFragment, IOnMapReadyCallback, GoogleMap.IOnMyLocationChangeListener
    {
        private JourneyPlannerViewModel _viewModel;
        private MapView _mapView;
        private GoogleMap _map;
        private View _view;
        /// <summary>
        /// Kept so an existing marker can be removed before a new one is drawn; OnMyLocationChange
        /// may also set this field.
        /// </summary>
        private Marker _originMarker;
        private Marker _destinationMarker;

        public new JourneyPlannerViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = base.ViewModel as JourneyPlannerViewModel); }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((Android.Support.V7.App.AppCompatActivity)Activity).SupportActionBar.Title = "Journey Planner";

            base.OnCreateView(inflater, container, savedInstanceState);

            _view = this.BindingInflate(Resource.Layout.JourneyPlannerView, null);

            _mapView = _view.FindViewById<MapView>(Resource.Id.mapView);
            // The MapView must receive the saved state in OnCreate before it is used;
            // OnSaveInstanceState below fills the same bundle.
            _mapView.OnCreate(savedInstanceState); // create mapview
            // Initialising the maps library here lets BitmapDescriptorFactory build the marker
            // icons used later.
            MapsInitializer.Initialize(this.Activity);

            // Returns at once; OnMapReady runs later with the map, so _map stays null until then.
            _mapView.GetMapAsync(this);

            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);

            return _view;
        }

        /// <summary>
        /// Because this is async void, the try/catch is the only place its exceptions are seen, and
        /// each one is passed to AsyncErrorHandler.
        /// </summary>
        public async void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                _map = googleMap;

                // The listener is registered before the place lookups are awaited. A location fix
                // can therefore arrive mid-lookup and set _originMarker, which the origin branch
                // below then removes and replaces.
                _map.SetOnMyLocationChangeListener(this);
                _map.MyLocationEnabled = true;
                _map.UiSettings.ZoomControlsEnabled = true;

                var searchInputService = Mvx.Resolve<ISearchInputService>();

                // Checks the chosen places, so a place chosen with no coordinates yet still reaches
                // the place lookups below.
                if ((searchInputService.Destination != null) || (searchInputService.Origin != null))
                {
                    // Lookups run one after the other, origin first, each awaited before the next
                    // starts.
                    var _poiRepo = new POIRepository();

                    List<LatLng> points = new List<LatLng>();

                    if (searchInputService.Origin != null)
                    {
                        // Fetched details overwrite any OriginLocation already in the shared
                        // service. If the lookup returns null, a previously stored location is
                        // still used below.
                        if (!string.IsNullOrEmpty(searchInputService.Origin.PlaceId))
                        {
                            SolroNix.Core.GeoPlaceDetail detail = await _poiRepo.PlacesDetailCachedAsync(searchInputService.Origin.PlaceId);
                            if (detail != null)
                            {
                                var originLocation = new SolroNix.Core.ViewModels.Location();
                                originLocation.Lat = detail.result.geometry.location.lat;
                                originLocation.Lng = detail.result.geometry.location.lng;
                                searchInputService.OriginLocation = originLocation;
                            }
                        }

                        // Example: an origin with a place id whose details come back null, and no
                        // stored OriginLocation, gets no marker and adds nothing to points.
                        if (searchInputService.OriginLocation != null)
                        {
                            if (_originMarker != null)
                            {
                                // Removing the old marker first keeps a single origin marker when
                                // this runs again for the same fragment.
                                _originMarker.Remove();
                            }

                            var originPoint = new LatLng(searchInputService.OriginLocation.Lat, searchInputService.OriginLocation.Lng);

                            var markerOpt2 = new MarkerOptions();
                            markerOpt2.SetPosition(originPoint);
                            markerOpt2.SetTitle("Origin");
                            markerOpt2.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.OriginIcon));

                            _originMarker = _map.AddMarker(markerOpt2);

                            // points collects only the ends that got coordinates, so it holds
                            // zero, one or two entries.
                            points.Add(originPoint);
                        }
                    }

                    if (searchInputService.Destination != null)
                    {
                        if (!string.IsNullOrEmpty(searchInputService.Destination.PlaceId))
                        {
                            SolroNix.Core.GeoPlaceDetail detail = await _poiRepo.PlacesDetailCachedAsync(searchInputService.Destination.PlaceId);
                            if (detail != null)
                            {
                                var destinationLocation = new SolroNix.Core.ViewModels.Location();
                                destinationLocation.Lat = detail.result.geometry.location.lat;
                                destinationLocation.Lng = detail.result.geometry.location.lng;
                                searchInputService.DestinationLocation = destinationLocation;
                            }
                        }

                        // Mirrors the origin branch, using the destination fields and icon.
                        if (searchInputService.DestinationLocation != null)
                        {
                            if (_destinationMarker != null)
                            {
                                _destinationMarker.Remove();
                            }

                            var destinationPoint = new LatLng(searchInputService.DestinationLocation.Lat, searchInputService.DestinationLocation.Lng);
                            var markerOpt1 = new MarkerOptions();
                            markerOpt1.SetPosition(destinationPoint);
                            markerOpt1.SetTitle("Destination");
                            markerOpt1.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.DestIcon));

                            _destinationMarker = _map.AddMarker(markerOpt1);

                            points.Add(destinationPoint);
                        }
                    }

                    // With no points, the camera stays where it is. With one resolved end, the
                    // bounds hold that single point.
                    if (points.Count > 0)
                    {
                        LatLngBounds.Builder bc = new LatLngBounds.Builder();
                        foreach (var point in points)
                        {
                            bc.Include(point);
                        }

                        LatLngBounds bounds = bc.Build();
                        // 150 is the padding in pixels kept between the bounds and the map edges,
                        // so markers are not drawn at the border.
                        CameraUpdate update = CameraUpdateFactory.NewLatLngBounds(bounds, 150);
                        _map.AnimateCamera(update);
                    }
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }

        public void OnMyLocationChange(Android.Locations.Location location)
        {
            try
            {
                var searchInputService = Mvx.Resolve<ISearchInputService>();
                var myPoint = new LatLng(location.Latitude, location.Longitude);

                // Acts only while the shared service has no MyLocation. Once one is stored, later
                // fixes leave the map untouched.
                if (searchInputService.MyLocation == null)
                {
                    ViewModel.SetMyLocation(location.Latitude, location.Longitude);

                    var markerOpt2 = new MarkerOptions();
                    markerOpt2.SetPosition(myPoint);
                    markerOpt2.SetTitle("Origin");
                    markerOpt2.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.OriginIcon));

                    _originMarker = _map.AddMarker(markerOpt2);

                    // Zoom level 15 centres closely on the fix, and MoveCamera jumps there without
                    // animating.
                    _map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(myPoint, 15));
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }

        public override void OnPause()
        {
            // Forwards the pause to the MapView as it requires, then forces a full garbage
            // collection.
            _mapView.OnPause();
            base.OnPause();
            GC.Collect();
        }

        public override void OnResume()
        {
            _mapView.OnResume();
            base.OnResume();
            // The view model is reloaded on every resume, not only the first.
            ViewModel.LoadCommand.Execute();

            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);

            InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
            // Hides the soft keyboard for this view's window; this depends on _view having been
            // set in OnCreateView.
            imm.HideSoftInputFromWindow(_view.WindowToken, HideSoftInputFlags.None);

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
            // Lets the MapView store its own state in the bundle it later receives back in
            // OnCreate.
            _mapView.OnSaveInstanceState(outState);
            base.OnSaveInstanceState(outState);
        }

        public override void OnDestroy()
        {
            // The MapView is destroyed before the fragment so it can release its resources.
            _mapView.OnDestroy();
            base.OnDestroy();
            GC.Collect();
        }
    }
}
