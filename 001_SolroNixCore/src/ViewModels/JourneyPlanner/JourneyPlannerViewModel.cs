/*
 * Plans a transit journey between two points the user picked, keeping origin, destination, current
 * position and the last route result in a shared search-input service that other screens also read
 * and write. Picker commands flag whether the origin or the destination is being chosen and open
 * the map search screen. The load command copies the picked names back into bindable properties.
 * The search command requests a transit route from a REST endpoint, stores the decoded result and
 * opens the results screen. A place-details lookup, cached for a day, turns a place id into an
 * Address.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using SolroNix.Core.Services.JourneryPlanner;
using System.Net.Http;
using Newtonsoft.Json;
using MvxPlugins.Geocoder;
using Acr.UserDialogs;
using System.Net;
using SolroNix.Core.Services;
using Akavache;
using System.Reactive.Linq;

namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class JourneyPlannerViewModel 
         : BaseViewModel
    {
        private readonly ISearchInputService _searchInputService;
        private readonly IUserDialogs _userDialog;
        private readonly ILocationService _locationService;

        /// <summary>
        /// All three services come from the container; the search-input service is the state shared
        /// with the map search and result screens.
        /// </summary>
        public JourneyPlannerViewModel(ISearchInputService searchInputService, IUserDialogs userDialog, ILocationService locationService)
            
        {
            Title = "Journey Planner" ;
            _searchInputService = searchInputService;
            _userDialog = userDialog;
            _locationService = locationService;
        }

        private MvxCommand _loadCommand;
        public MvxCommand LoadCommand
        {
            get
            {
                // Each command is built once, on first read, and the same instance is returned
                // after that.
                return _loadCommand ?? (_loadCommand = new MvxCommand(ExecuteLoadCommand));
            }
        }
        /// <summary>
        /// A null origin or destination leaves that name as it was, so an earlier value such as
        /// "Your Location" stays.
        /// </summary>
        private void ExecuteLoadCommand()
        {
            if (_searchInputService.Origin != null)
            {
                OriginName = _searchInputService.Origin.Name;
            }
            if (_searchInputService.Destination != null)
            {
                DestinationName = _searchInputService.Destination.Name;
            }
        }

        /// <summary>
        /// Network and parse exceptions are not caught here; they reach ExecuteSearchCommand, which
        /// shows the apology alert.
        /// </summary>
        private async Task Search(double olat, double olng, double dlat, double dlng)
        {
            using (var dialog = _userDialog.Loading("Searching ..."))
            {
                // The invariant culture keeps the decimal point fixed, so 51.5 and -0.12 become
                // "51.5,-0.12" even in comma-decimal locales.
                var oloc = string.Format(CultureInfo.InvariantCulture, "{0},{1}", olat, olng);
                var dloc = string.Format(CultureInfo.InvariantCulture, "{0},{1}", dlat, dlng);

                var date = DateTime.Now;
                // The departure time is the device's local clock, formatted as 24-hour time, for
                // example "14:05:09".
                var time = date.ToString("HH:mm:ss");

                // The placeholders are not in argument order: {0} is the origin, {1} the
                // destination, {2} the key and {3} the time.
                var url = ServiceSettings.BingUrl + "/REST/v1/Routes/transit?wp.0={0}&wp.1={1}&dateTime={3}&timeType=departure&routeAttributes=routePath&key={2}";
                url = string.Format(url, oloc, dloc, "YOUR_BING_MAPS_KEY", time);

                using var client = new HttpClient();
                var result = await client.GetStringAsync(url);

                // Each early return leaves the using block, which closes the loading dialog, and
                // skips the navigation below.
                if (string.IsNullOrEmpty(result))
                {
                    var attend = Mvx.Resolve<IUserDialogs>();
                    attend.Alert(new AlertConfig
                    {
                        Title = "No result found"
                    });

                    return;
                }

                var bingTransit = JsonConvert.DeserializeObject<BingTransit>(result);
                
                if (bingTransit.statusCode.Contains("ZERO_RESULT"))
                {
                    var attend2 = Mvx.Resolve<IUserDialogs>();
                    attend2.Alert(new AlertConfig
                    {
                        Title = "No result found"
                    });
                    return;
                }

                // The result is stored in the shared service so the results screen can read it
                // after the navigation below.
                _searchInputService.Result = bingTransit;
                _searchInputService.IsClear = true ;
            }

            // This runs outside the using block, so the loading dialog is already closed when the
            // results screen opens.
            ShowViewModel<SearchResultViewModel>();
        }

        /// <summary>
        /// MyLocation is always overwritten. The origin defaults to this position only when no
        /// origin location has been set, so a picked origin is kept.
        /// </summary>
        public void SetMyLocation(double lat, double lng){
            var myaddr = new Location();
            myaddr.Lat = lat;
            myaddr.Lng = lng;

            _searchInputService.MyLocation = myaddr ;

            if (_searchInputService.OriginLocation == null)
            {
                _searchInputService.OriginLocation = myaddr; 
                var origin = new GeoPlaceResult();
                origin.Name = "Your Location";
                _searchInputService.Origin = origin;
                OriginName = origin.Name;
            }

            // The location service starts on every call, including the call that sets the default
            // origin.
            _locationService.Start();    
         }

        string _originName;
        public string OriginName
        {
            get
            {
                return _originName;
            }
            set
            {
                _originName = value;
                RaisePropertyChanged(() => OriginName);
            }
        }

        string _destinationName;
        public string DestinationName
        {
            get
            {
                return _destinationName;
            }
            set
            {
                _destinationName = value;
                RaisePropertyChanged(() => DestinationName);
            }
        }

        MvxCommand _goSearchOriginCommand;

        public MvxCommand GoSearchOriginCommand
        {
            get
            {
                return _goSearchOriginCommand ?? (_goSearchOriginCommand = new MvxCommand(ExecuteGoSearchOriginCommand));
            }
        }
        /// <summary>
        /// The shared IsOrigin flag records which end of the journey the map search is picking for,
        /// and it is set before navigation.
        /// </summary>
        private void ExecuteGoSearchOriginCommand()
        {
            _searchInputService.IsOrigin = true;
            ShowViewModel<SearchMapViewModel>();    
        }

        MvxCommand _goSearchDestinationCommand;
        public MvxCommand GoSearchDestinationCommand
        {
            get
            {
                return _goSearchDestinationCommand ?? (_goSearchDestinationCommand = new MvxCommand(ExecuteGoSearchDestinationCommand));
            }
        }

        private void ExecuteGoSearchDestinationCommand()
        {
            _searchInputService.IsOrigin = false;
            ShowViewModel<SearchMapViewModel>();    
        }

        MvxCommand _searchCommand;

        public MvxCommand SearchCommand
        {
            get
            {
                return _searchCommand ??
                       (_searchCommand = new MvxCommand(async () => { await ExecuteSearchCommand(); }));
            }
        }

        private async Task ExecuteSearchCommand()
        {
            try
            {
                // If either end has no location, the command returns without any message or
                // request.
                if (_searchInputService.OriginLocation != null && _searchInputService.DestinationLocation != null)
                {
                    var oLat = _searchInputService.OriginLocation.Lat;
                    var oLng = _searchInputService.OriginLocation.Lng;
                    var dLat = _searchInputService.DestinationLocation.Lat;
                    var dLng = _searchInputService.DestinationLocation.Lng;
                    await Search(oLat, oLng, dLat, dLng);
                }
            }
            catch (Exception eq)
            {
                // The exception is passed to the shared handler before the user sees a single
                // generic alert.
                AsyncErrorHandler.HandleException(eq);

                _userDialog.Alert("Sorry no route found");
            }
        }

        private async Task<Address> GetCachedDetailsAsync(string id)
        {
            // Akavache returns the object cached under the place id. If it is missing or expired,
            // it calls GetDetailsAsync and stores the result with an absolute expiry 24 hours from
            // now.
            return await BlobCache.LocalMachine.GetOrFetchObject(id, async () => await GetDetailsAsync(id), DateTime.Now.AddHours(24));
        }

        private async Task<Address> GetDetailsAsync(string id)
        {
            // The id is HTML-encoded before it is put into the query string.
            var encode = WebUtility.HtmlEncode(id);
            var url = ServiceSettings.GoogleUrl + "/maps/api/place/details/json?key=YOUR_GOOGLE_PLACES_KEY&placeid={0}";
            url = string.Format(url, encode);

            using var client = new HttpClient();
            var result = await client.GetStringAsync(url);
            // Null is returned when the body is empty, when the status contains "ZERO_RESULT" or
            // when the result object is missing.
            if (!string.IsNullOrEmpty(result))
            {
                var details = JsonConvert.DeserializeObject<GeoPlaceDetail>(result);
                if (!details.status.Contains("ZERO_RESULT"))
                {
                    if(details.result != null){
                        // Only name, formatted address and coordinates are copied; any other
                        // detail fields are dropped.
                        var addr = new Address
                        {
                            Name = details.result.name,
                            AddressLine = details.result.formatted_address,
                            Latitude = details.result.geometry.location.lat,
                            Longitude = details.result.geometry.location.lng
                        };
                        return addr; 
                    }
                    
                }
            }
            return null;
        }
    }
}
