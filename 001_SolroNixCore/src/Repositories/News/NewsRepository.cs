/*
 * Replaces this repository's stored news with a fresh copy fetched from the remote "News" API.
 * PullAsync resolves the Azure service, calls the API with GET and a "now" query value, then
 * deletes every stored item and inserts the fetched list. Errors while deleting or inserting are
 * only logged as warnings. Errors while fetching go to AsyncErrorHandler and are rethrown.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Microsoft.WindowsAzure.MobileServices;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using System;


namespace SolroNix.Core.Repositories.News
{
    public class NewsRepository : BaseRepository<Models.News>
    {

        public async override Task PullAsync()
        {
            try
            {
                var service = Mvx.Resolve<IAzureService>();
                // The "now" parameter is today's local date, written in the sortable "u" pattern.
                var list = await service.Client.InvokeApiAsync<IEnumerable<Models.News>>("News",
                    HttpMethod.Get, new Dictionary<string, string>() { { "now", DateTime.Today.ToLocalTime().ToString("u") } });


                try
                {

                    // The delete runs before the insert. If the insert throws, the store is left
                    // empty, and the failure is only traced.
                    var n = await DeleteAllAsync();
                    var insert = await InsertAllAsync(list);
                }
                catch (Exception ex)
                {
                    MvxTrace.Warning(ex.Message);
                }

            }
            catch (Exception e)
            {
                AsyncErrorHandler.HandleException(e);
                throw;
            }
        }

    }
}
