/*
 * Keeps a local table of bus stops in step with a remote API and answers route queries from it.
 * FindByBusRouteAsync reads local rows under the shared Mutex. PullAsync fetches the full stop
 * list from the API's "BusStop" endpoint and replaces every local row with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using SolroNix.Core.Models;
using SolroNix.Core.Services;

namespace SolroNix.Core.Repositories.Bus
{
    public class BusStopRepository : BaseRepository<BusStop>
    {
        public async Task<IEnumerable<BusStop>> FindByBusRouteAsync(string routeId)
        {
            try
            {
                // The lock is held until the awaited list is built, and is released when the using
                // block disposes it.
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The match on BusRouteId is exact, and a route with no stops yields an empty
                    // list.
                    return await Connection.Table<BusStop>().Where(x => x.BusRouteId == routeId).OrderBy(x => x.DisplayOrder).ToListAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // The error is reported first, and then the bare throw passes it to the caller
                // with its stack intact.
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public override async Task PullAsync()
        {
            try
            {
                try
                {
                    // The service is resolved from the container on every pull.
                    var azureService = Mvx.Resolve<IAzureService>();

                    // This is a GET with an empty parameter dictionary, so the whole list is
                    // fetched.
                    var busStops = await azureService.Client.InvokeApiAsync<IEnumerable<BusStop>>("BusStop", HttpMethod.Get, new Dictionary<string, string>());

                    // Unwrap makes the await also wait for the async insert; without it, only the
                    // start of the continuation would be awaited. Awaiting t first rethrows a failed
                    // delete, so nothing is inserted over the old rows.
                    await
                        DeleteAllAsync().ContinueWith(async t => { await t; await InsertAllAsync(busStops); })
                            .Unwrap();

                }
                catch (Exception ex)
                {
                    // A failure in resolving, fetching, deleting or inserting is logged as a
                    // warning and not rethrown, so PullAsync completes normally for its caller.
                    MvxTrace.Warning(ex.Message);
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }
    }
}
