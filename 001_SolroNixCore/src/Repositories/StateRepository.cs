/*
 * Refreshes the local State rows from the "State" API by deleting every stored row and then
 * inserting the downloaded ones.
 */
using System;
using System.Threading.Tasks;
using SolroNix.Core.Models;
using System.Collections.Generic;
using SolroNix.Core.Services;
using Cirrious.CrossCore;

namespace SolroNix.Core.Repositories
{
	public class StateRepository: BaseRepository<State>
	{
        public override async Task PullAsync()
        {
            try
            {
                var azure = Cirrious.CrossCore.Mvx.Resolve<IAzureService>();
                var states = (IEnumerable<State>)await azure.Client.InvokeApiAsync<IEnumerable<State>>("State", System.Net.Http.HttpMethod.Get, new Dictionary<string, string>() { });

                await DeleteAllAsync();
                await InsertAllAsync(states);
            }
            catch(Exception ex)
            {
                // Any failure from the request, the delete or the insert goes to AsyncErrorHandler
                // and is swallowed, so callers cannot tell that the pull failed.
                AsyncErrorHandler.HandleException(ex);
            }
		}
	}
}
