/*
 * Replaces the local NewsImage store with the list returned by the "NewsImage" API, which is
 * called with no query parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using SolroNix.Core.Models;
using SolroNix.Core.Services;

namespace SolroNix.Core.Repositories.News
{
	public class NewsImageRepository: BaseRepository<NewsImage>
    {
        public override async Task PullAsync()
        {
            try
            {
                var azure = Mvx.Resolve<IAzureService>();
                var images = await azure.Client.InvokeApiAsync<IEnumerable<NewsImage>>("NewsImage", System.Net.Http.HttpMethod.Get, new Dictionary<string, string>());

                // Clearing happens only after the download succeeds, so an exception from the
                // request keeps the existing images. Errors are passed to AsyncErrorHandler and
                // not rethrown.
                await DeleteAllAsync();
                await InsertAllAsync(images);
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }
	}
}
