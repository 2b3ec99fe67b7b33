/*
 * Looks up place suggestions, geocoded addresses, place details and routes from the Google Maps
 * web services and turns the JSON answers into app models. The three public lookups each wrap a
 * private fetcher in Akavache's LocalMachine blob cache under a prefixed key with a 24-hour
 * expiry. They evict the entry again when the fetcher found nothing, so only non-empty answers
 * stay cached. Directions are fetched on every call without caching. Every method reports an
 * exception through AsyncErrorHandler and then rethrows it, so callers still see the failure.
 */
using System;
using System.Collections.Generic;
using Akavache;
using Cirrious.CrossCore;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SolroNix.Core.Services;
using SolroNix.Core.ViewModels;
using SolroNix.Core.ViewModels.JourneyPlanner;
using System.Net.Http;
using SolroNix.Core.Models.Google;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SolroNix.Core
{
    /// <summary>
    /// Holds no fields; the only shared state is the LocalMachine cache, so two searches with the
    /// same text share one entry for up to a day.
    /// </summary>
    public class POIRepository
    {
        /// <summary>
        /// id is the raw search text, not a place id; it forms the key unescaped, and a null id
        /// gives the key "places_".
        /// </summary>
        public async Task<IList<GeoPlaceResult>> PlacesSearchCachedAsync(string id)
        {
            try
            {
                var key = "places_" + id;

                // GetOrFetchObject stores whatever the fetch returns for 24 hours from now; an
                // empty list, given when the service answered with a non-OK status, is dropped
                // again so the next search asks the service.
                var values = await BlobCache.LocalMachine.GetOrFetchObject<IList<GeoPlaceResult>>(key, async () =>
                {
                   return await this.PlacesSearchAsync(id);
                }, DateTime.Now.AddHours(24));
                if (values.Count == 0)
                    await BlobCache.LocalMachine.InvalidateObject<IList<GeoPlaceResult>>(key);

                return values;
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                // A bare throw rethrows the same exception with its stack after it has been
                // reported, so the caller's await still faults.
                throw;
            }
        }

        private async Task<IList<GeoPlaceResult>> PlacesSearchAsync(string searchTerm)
        {
            var list = new List<GeoPlaceResult>();

            try
            {
                // Null text becomes an empty input, and escaping turns "KL Sentral" into
                // "KL%20Sentral" so spaces or an ampersand in the text cannot split the query.
                var encodedSearchterm = Uri.EscapeDataString(searchTerm ?? string.Empty);
                // Suggestions are limited to establishments in country MY; the only placeholder
                // filled here is the input.
                var urlString = string.Format(ServiceSettings.GoogleUrl + "/maps/api/place/autocomplete/json?key=YOUR_GOOGLE_API_KEY&input={0}&types=establishment&components=country:MY", encodedSearchterm);
                // A new client is created and disposed on each call.
                using var http = new System.Net.Http.HttpClient();
                var response = await http.GetStringAsync(urlString);
                var json = response;
                if (!String.IsNullOrEmpty(json))
                {
                    var res = JsonConvert.DeserializeObject<GeoPlace>(json);

                    // Any status containing OK in any letter case counts as success; otherwise the
                    // list stays empty, and the cached caller then evicts it.
                    if (res.status.ToUpper().Contains("OK"))
                    {
                        foreach (var result in res.predictions)
                        {
                            // Each prediction becomes a result carrying only Name and PlaceId, and
                            // that place id is the value PlacesDetailCachedAsync sends as placeid.
                            GeoPlaceResult vm = new GeoPlaceResult();
                            vm.Name = result.description;
                            vm.PlaceId = result.place_id;
                            list.Add(vm);
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same cache pattern as the place search but under "geocode_" keys; these results already
        /// carry coordinates, so no detail lookup is needed for them.
        /// </summary>
        public async Task<IList<GeoPlaceResult>> GeocodeSearchCachedAsync(string id)
        {
            try
            {
                var key = "geocode_" + id;

                var values = await BlobCache.LocalMachine.GetOrFetchObject<IList<GeoPlaceResult>>(key, async () =>
                {
                   return await this.GeocodeSearchAsync(id);
                }, DateTime.Now.AddHours(24));
                // As with place searches, an empty list from a non-OK status is not kept.
                if (values.Count == 0)
                    await BlobCache.LocalMachine.InvalidateObject<IList<GeoPlaceResult>>(key);

                return values;
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        private async Task<List<GeoPlaceResult>> GeocodeSearchAsync(string searchTerm)
        {
            var list = new List<GeoPlaceResult>();

            try
            {
                // The address is put into the query as given, with results limited to country MY.
                var urlString = string.Format(ServiceSettings.GoogleUrl + "/maps/api/geocode/json?address={0}&components=country:MY", searchTerm);
                using var http = new System.Net.Http.HttpClient();
                var response = await http.GetStringAsync(urlString);
                var json = response;

                if (!String.IsNullOrEmpty(json))
                {
                    var res = JsonConvert.DeserializeObject<GeocodeRoot>(json);

                    if (res.status.ToUpper().Contains("OK"))
                    {
                        foreach (var result in res.results)
                        {
                            // A result with no address components is skipped; otherwise its first
                            // component's long name becomes Name and the full formatted address
                            // becomes AddressLine.
                            if (result.address_components.Count > 0)
                            {
                                var vm = new GeoPlaceResult();
                                vm.Name = result.address_components[0].long_name;
                                vm.AddressLine = result.formatted_address;
                                vm.lat = result.geometry.location.lat;
                                vm.lng = result.geometry.location.lng;
                                list.Add(vm);
                            }
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// id is a place id, kept under a "place_" key so detail entries stay apart from the
        /// "places_" search lists.
        /// </summary>
        public async Task<GeoPlaceDetail> PlacesDetailCachedAsync(string id)
        {
            try
            {
                var key = "place_" + id;

                // A null detail from PlacesDetailAsync (non-OK status or empty body) is dropped
                // from the cache again, so the next lookup asks the service.
                var values = await BlobCache.LocalMachine.GetOrFetchObject<GeoPlaceDetail>(key, async () =>
                {
                   return await this.PlacesDetailAsync(id);
                }, DateTime.Now.AddHours(24));
                if (values == null)
                    await BlobCache.LocalMachine.InvalidateObject<GeoPlaceDetail>(key);

                return values;
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        private async Task<GeoPlaceDetail> PlacesDetailAsync(string searchTerm)
        {
            try
            {
                var encodedSearchterm = Uri.EscapeDataString(searchTerm ?? string.Empty);
                // The escaped id is sent as the placeid parameter.
                var urlString = string.Format(ServiceSettings.GoogleUrl + "/maps/api/place/details/json?key=YOUR_GOOGLE_API_KEY&placeid={0}", encodedSearchterm);
                using var http = new System.Net.Http.HttpClient();
                var response = await http.GetStringAsync(urlString);
                var json = response;
                if (!String.IsNullOrEmpty(json))
                {
                    var res = JsonConvert.DeserializeObject<GeoPlaceDetail>(json);
                    // The whole deserialized answer is returned on success; any other status or an
                    // empty body falls through to null.
                    if (res.status.ToUpper().Contains("OK"))
                    {
                        return res;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Asks for a route between two coordinates on every call with no cache; origin and
        /// destination must be non-null because their Lat and Lng are read straight away.
        /// </summary>
        public async Task<GoogleDirection> GetDirection(Location origin, Location destination, GoogleDirectionMode mode)
        {
            try
            {
                var convertedOrigin = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", origin.Lat, origin.Lng);
                var convertedDestination = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", destination.Lat, destination.Lng);
                // Any mode other than Driving is sent as walking.
                var convertedMode = mode == GoogleDirectionMode.Driving ? "driving" : "walking";
                // Coordinates go through string.Format with the invariant culture, so 1.5 and 103.7
                // give "1.5,103.7" whatever the locale; the origin and destination are not escaped.
                var urlString = string.Format(ServiceSettings.GoogleUrl + "/maps/api/directions/json?origin={0}&destination={1}&mode={2}&key=YOUR_GOOGLE_API_KEY", convertedOrigin, convertedDestination , convertedMode);
                using var http = new System.Net.Http.HttpClient();
                var response = await http.GetStringAsync(urlString);
                var json = response;
                if (!String.IsNullOrEmpty(json))
                {
                    var res = JsonConvert.DeserializeObject<GoogleDirection>(json);
                    // A status without OK yields null rather than an exception, so callers have to
                    // check the result for null.
                    if (res.status.ToUpper().Contains("OK"))
                    {
                        return res;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }
    }
}
