namespace SolroNix.Core.Repositories
{
    using Microsoft.WindowsAzure.MobileServices;

    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using SQLite.Net.Async;
    using System;

    using SolroNix.Core.Models;
    using SolroNix.Core.Services;

    using Cirrious.CrossCore;
    using System.Linq.Expressions;

    public class CityRepository : BaseRepository<City>
    {
        public CityRepository()
        {
        }

        /// <summary>
        /// Finds a list of cities in a state.
        /// </summary>
        /// <param name="stateId">The state ID.</param>
        /// <returns>List of cities in the state.</returns>
        public async Task<IEnumerable<City>> FindByStateAsync(string stateId)
        {
            // The result is copied out of the locked block so the lock is not held while the
            // method returns.
            List<City> cities;
            // The lock from Mutex is held only for the query and is released when the using block
            // disposes it.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only rows whose StateId exactly equals stateId are returned; an unmatched ID
                // yields an empty list.
                cities = await Connection.Table<City>().Where(x => x.StateId == stateId).ToListAsync().ConfigureAwait(false);
            }

            return cities;
        }

        /// <summary>
        /// Pulls all the cities from the cloud.
        /// </summary>
        public override async Task PullAsync()
        {
            try
            {
                var azureService = Mvx.Resolve<IAzureService>();
                // Sends a GET to the "City" custom API with no query parameters and deserializes
                // the reply as cities.
                var cities =
                    await
                    azureService.Client.InvokeApiAsync<IEnumerable<City>>(
                        "City", HttpMethod.Get, new Dictionary<string, string>());

                // Deleting before inserting replaces the local table; a failed download throws
                // before this line, so local rows are kept.
                await DeleteAllAsync();
                await InsertAllAsync(cities);
            }
            catch (Exception ex)
            {
                // Errors go to the handler and are not rethrown, so awaiting PullAsync completes
                // normally even on failure.
                AsyncErrorHandler.HandleException(ex);
            }
        }
    }
}
