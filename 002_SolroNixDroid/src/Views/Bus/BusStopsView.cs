/*
 * Shows bus stops on a Google map inside an MvvmCross fragment: one marker per stop, road routes
 * between them and a camera fitted around them. OnCreateView requests the map. OnMapReady stores
 * it, shows a loading dialog and calls ViewModel.Load. OnRouteReady runs when a RouteReadyMessage
 * arrives, reads ViewModel.Items and uses the stored map. Stops go to the Google Directions
 * service in overlapping batches of up to eight through DrawRoutes, and decodePolyline turns each
 * returned step into coordinates drawn as a blue line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Graphics;
using SolroNix.Core.Models;
using SolroNix.Core.Models.Google;
using SolroNix.Core.Services;
using SolroNix.Core.ViewModels.BusRoute;
using Cirrious.MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;

namespace SolroNix.Droid.Views.Bus
{
    public class BusStopsView : BaseFragment, IOnMapReadyCallback
    {
        private BusStopsViewModel _viewModel;
        private MapView _mapView;
        private GoogleMap _map;
        private IUserDialogs _userDialog;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Kept in a field because the MvvmCross messenger drops a subscription once its token is
        /// no longer referenced.
        /// </summary>
        private MvxSubscriptionToken _readyResponseToken;

        public BusStopsView()
        {
            _messenger = Mvx.Resolve<IMvxMessenger>();
            _userDialog = Mvx.Resolve<IUserDialogs>();
            // OnRouteReady draws on _map, so it depends on the message arriving after OnMapReady
            // has stored the map.
            _readyResponseToken = _messenger.Subscribe<RouteReadyMessage>(OnRouteReady);
        }

        public new BusStopsViewModel ViewModel
        {
            // Casts the base ViewModel once and caches it; if the cast gives null, nothing is
            // cached and the cast is tried again on the next read.
            get { return _viewModel ?? (_viewModel = base.ViewModel as BusStopsViewModel); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.BusStopsView, null);

            // setup map
            _mapView = view.FindViewById<MapView>(Resource.Id.map);
            // A MapView must receive its host's lifecycle calls, starting with OnCreate here;
            // OnResume, OnPause, OnLowMemory and OnDestroy below forward the rest.
            _mapView.OnCreate(savedInstanceState);

            //required to display Google Map correctly
            MapsInitializer.Initialize(Activity);

            // The map is requested once per view, so OnMapReady loads and draws the stops once on
            // each new map.
            _mapView.GetMapAsync(this);

            var set = this.CreateBindingSet<BusStopsView, BusStopsViewModel>();
            // Binds the action bar title to the view model's Title, and the cast requires the host
            // activity to be an AppCompatActivity.
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }
        
        /// <summary>
        /// Adds a marker per stop, draws the route batch by batch, then fits the camera to every
        /// marker. Being async void, it cannot pass exceptions back to the messenger, so the try
        /// block sends them to AsyncErrorHandler.
        /// </summary>
        private async void OnRouteReady(RouteReadyMessage message)
        {
            // add markers
            LatLngBounds.Builder builder = new LatLngBounds.Builder();

            // Builder.Build throws when no point was included, so the camera step stays inside
            // this check; the loading dialog is hidden after it either way.
            if (ViewModel.Items.Count > 0)
            {
                try
                {
                    for (int i = 0; i < ViewModel.Items.Count; i++)
                    {
                        var busStop = ViewModel.Items[i];
                        LatLng loc = new LatLng(busStop.Latitude, busStop.Longitude);
                        // A stop titled Central with code 12 shows "Central - 12".
                        var markerTitle = $"{busStop.Title} - {busStop.Code}";

                        var options = new MarkerOptions();
                        options.SetPosition(loc);
                        options.SetTitle(markerTitle);
                        options.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.bus_marker));

                        _map.AddMarker(options);

                        // update boundaries for camera
                        builder.Include(loc);
                    }

                    // get route for every 8 markers because due to Google Maps limitations
                    int lastIndex = 0;
                    // Batches start at 0, 7, 14 and so on and take up to eight stops, so each
                    // batch starts on the stop the previous one ended on. With 20 stops the
                    // batches are 0–7, 7–14 and 14–19.
                    for (int startVal = 0; startVal < ViewModel.Items.Count; startVal += 7)
                    {
                        int next = 0;
                        List<LatLng> waypoints = new List<LatLng>();
                        for (int endVal = startVal; endVal < startVal + 8; endVal++)
                        {
                            if (endVal > ViewModel.Items.Count - 1)
                            {
                                break;
                            }
                            else
                            {
                                var item = ViewModel.Items[endVal];
                                waypoints.Add(new LatLng(item.Latitude, item.Longitude));
                                // Ends as the index of the last stop taken, which becomes
                                // lastIndex for the following batch.
                                next = endVal;
                            }
                        }

                        // A batch of one stop happens when the count is a multiple of 7 plus one.
                        // For example, 15 stops give a last batch holding only stop 14. The stop
                        // before it, if any, is then prepended so the request has two ends; a
                        // route of one stop draws no road.
                        if (waypoints.Count == 1 && startVal > 0)
                        {
                            var item = ViewModel.Items[ViewModel.Items.Count - 2];
                            waypoints.Insert(0, new LatLng(item.Latitude, item.Longitude));
                        }
                        else if (startVal > 7)
                        {
                            // From startVal 14 on, the stop at lastIndex, where the previous batch
                            // ended, is put first; for 20 stops the batch at 14 starts with stop
                            // 14 and then holds stops 14–19.
                            var item = ViewModel.Items[lastIndex];
                            waypoints.Insert(0, new LatLng(item.Latitude, item.Longitude));
                        }

                        if (waypoints.Count > 1)
                        {
                            // The first and last waypoints serve as origin and destination, and
                            // the whole list, ends included, is sent as waypoints too. Batches are
                            // awaited one after another. DrawRoutes catches its own errors, so a
                            // failed batch does not stop later ones.
                            await DrawRoutes(waypoints[0], waypoints[waypoints.Count - 1], waypoints);
                        }
                        lastIndex = next;
                    }
                }
                catch (Exception ex)
                {
                    AsyncErrorHandler.HandleException(ex);
                }

                LatLngBounds bounds = builder.Build();
                // The padding of 150 pixels keeps the outermost markers away from the map edge.
                var camera = CameraUpdateFactory.NewLatLngBounds(bounds, 150);
                _map.AnimateCamera(camera);
            }

            _userDialog.HideLoading();
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // Stored for OnRouteReady and DrawRoutes, which add markers and lines to it.
            this._map = googleMap;
            
            // Hidden in OnRouteReady, with or without stops.
            _userDialog.ShowLoading("Calculating route...");

            // load data
            ViewModel.Load();
        }

        public override void OnResume()
        {
            _mapView.OnResume();

            base.OnResume();

            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);

            GC.Collect();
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

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var itemID = item.ItemId;
            // Only the Up button runs a command, but true is returned for every item, so each
            // selection counts as handled here.
            if (itemID == Android.Resource.Id.Home)
            {
                ViewModel.NavigationUpCommand.Execute();
            }
            return true;
        }

        /// <summary>
        /// Requests a Directions route through the given points and adds one blue polyline for each
        /// step of every leg of every returned route. An empty response or a status containing
        /// ZERO_RESULT shows a "No result found" alert instead. Any exception, including HTTP and
        /// JSON failures, goes to AsyncErrorHandler.
        /// </summary>
        private async Task DrawRoutes(LatLng origin, LatLng destination, List<LatLng> waypoints)
        {
            try
            {
                var strWaypoints = new List<string>();

                foreach (LatLng waypoint in waypoints)
                {
                    // Invariant culture keeps a dot as the decimal separator, so a device locale
                    // that uses commas cannot break the latitude,longitude pairs.
                    strWaypoints.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1}", waypoint.Latitude, waypoint.Longitude));
                }

                // Pairs are joined with a bar, e.g. "1.5,2.5|3.5,4.5".
                var waypointsCombined = String.Join("|", strWaypoints.ToArray());

                var url =
                    string.Format(
                        CultureInfo.InvariantCulture,
                        SolroNix.Core.ServiceSettings.GoogleUrl + "/maps/api/directions/json?origin={0},{1}&destination={2},{3}&waypoints={4}&key=YOUR_GOOGLE_MAPS_API_KEY",
                        origin.Latitude, origin.Longitude, destination.Latitude, destination.Longitude, waypointsCombined);

                string response;
                using (HttpClient httpClient = new HttpClient())
                {
                    response = await httpClient.GetStringAsync(url);
                }

                if (string.IsNullOrEmpty(response))
                {
                    var config = Mvx.Resolve<IUserDialogs>();
                    config.Alert(new AlertConfig
                    {
                        Title = "No result found"
                    });
                }
                else
                {
                    var Direction = JsonConvert.DeserializeObject<GoogleDirection>(response);

                    if (Direction.status.Contains("ZERO_RESULT"))
                    {
                        var config = Mvx.Resolve<IUserDialogs>();
                        config.Alert(new AlertConfig
                        {
                            Title = "No result found"
                        });
                    }
                    else
                    {
                        foreach (Route route in Direction.routes)
                        {
                            System.Collections.Generic.List<Leg> legs = route.legs;

                            foreach (Leg leg in legs)
                            {
                                var steps = leg.steps;

                                foreach (Step step in steps)
                                {
                                    // fetch trails
                                    var trails = decodePolyline(step.polyline.points);
                                    var options = new PolylineOptions();

                                    foreach (LatLng trail in trails)
                                    {
                                        options.Add(trail);
                                    }

                                    options.InvokeColor((int)Color.Blue);
                                    _map.AddPolyline(options);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Each point is two values, latitude then longitude. Each value is a delta from the
        /// previous point, spread over successive characters as 5-bit chunks. The running totals
        /// are integers in units of 1e-5 degrees.
        /// </summary>
        private List<LatLng> decodePolyline(string encodedPath)
        {
            int len = encodedPath.Length;
            var path = new List<LatLng>();
            int index = 0;
            int lat = 0, lng = 0;

            // An empty string gives an empty list. A string that ends in the middle of a value
            // throws IndexOutOfRangeException when indexed past its end.
            while (index < len)
            {
                // Starting at 1 while subtracting 64 rather than 63 per character cancel out over
                // the sum, so result ends as the plain encoded value.
                int result = 1;
                int shift = 0;
                int b;
                do
                {
                    // A chunk of 0x1f or more after subtracting 64 means the character carried the
                    // 0x20 continuation bit, so another chunk follows.
                    b = encodedPath[index++] - 63 - 1;
                    result += b << shift;
                    shift += 5;
                } while (b >= 0x1f);

                // The lowest bit marks the sign: an odd result is turned negative by complement,
                // so a result of 3 adds ~1 = -2 and a result of 4 adds 2.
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

                // Scales the integer totals to degrees, e.g. a lat of 3850000 becomes 38.5.
                path.Add(new LatLng(lat * 1e-5, lng * 1e-5));
            }
            return path;
        }
    }
}
