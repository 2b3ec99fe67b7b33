/*
 * Keeps upcoming events available in two ways. PullAsync replaces the repository's stored Event
 * rows with the server's answer. GetUpcomingEvents serves an EventDto list through an Akavache
 * cache under "events_upcoming", refetching from the same "Event" API once the cached copy is over
 * an hour old. ReloadUpcomingEvents clears that cache entry first, so the next read has to go to
 * GetFromWebService. Both requests ask for the span from now to two years ahead.
 */
using Acr.UserDialogs;
using Akavache;
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SolroNix.Core.Models;
using SolroNix.Core.Services;

namespace SolroNix.Core.Repositories
{
    public class EventUpcomingRepository : BaseRepository<Event>
    {
        public override async Task PullAsync()
        {
            try
            {
                var azure = Cirrious.CrossCore.Mvx.Resolve<IAzureService>();

                DateTime startDateTime = DateTime.Now;
                DateTime endDateTime = DateTime.Now;

                // The "s" format gives a sortable local timestamp with no offset, and the end is
                // the same moment moved two years forward.
                string startDate = startDateTime.ToLocalTime().ToString("s");
                string endDate = endDateTime.AddYears (2).ToLocalTime ().ToString ("s");


                var events = (IEnumerable<Event>)await azure.Client
                    .InvokeApiAsync<IEnumerable<Event>>("Event", System.Net.Http.HttpMethod.Get, new Dictionary<string, string>{
                        {"startDate",  startDate}, {"endDate", endDate }
                    });

                // The delete runs only after the request has returned, so a failed call leaves the
                // stored events untouched.
                await DeleteAllAsync();
                await InsertAllAsync(events);
            }
            catch(Exception ex)
            {
                // Failures are reported here and not rethrown, so awaiting PullAsync completes
                // normally even when nothing was refreshed.
                AsyncErrorHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Returning the list of upcmoing events after fetching online data
        /// </summary>
        /// <returns></returns>
        public async Task<List<EventDto>> ReloadUpcomingEvents()
        {
            var key = "events_upcoming";

            // With the entry gone, GetAndFetchLatest has no cached copy to return and calls the
            // web service.
            await BlobCache.LocalMachine.InvalidateObject<List<EventDto>>(key); // deletes cache
            List<EventDto> list = null;
            list = await GetUpcomingEvents();
            return list;
        }

        /// <summary>
        /// Getting list of upcmoing events online or from cache
        /// </summary>
        /// <returns></returns>
        public async Task<List<EventDto>> GetUpcomingEvents()
        {
            var key = "events_upcoming";

            return await BlobCache.LocalMachine.GetAndFetchLatest(key,
                GetFromWebService,
                offset => DateTimeOffset.Now.Subtract(offset) > new TimeSpan(1, 0, 0));
        }


        /// <summary>
        /// Fetching list of aevents from webservice
        /// </summary>
        /// <returns></returns>
        public async Task<List<EventDto>> GetFromWebService()
        {
            IAzureService azure = Cirrious.CrossCore.Mvx.Resolve<IAzureService>();

            DateTime startDateTime = DateTime.Now;
            DateTime endDateTime = DateTime.Now;

            string startDate = startDateTime.ToLocalTime().ToString("s");
            string endDate = endDateTime.AddYears(2).ToLocalTime().ToString("s");

            var list = await azure.Client.InvokeApiAsync<List<EventDto>>("Event", System.Net.Http.HttpMethod.Get, new Dictionary<string, string>{
                    {"startDate",  startDate}, {"endDate", endDate }
            });

            return list;
        }



    }
}
