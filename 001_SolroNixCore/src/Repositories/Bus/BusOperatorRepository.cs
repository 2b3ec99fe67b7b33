/*
 * Refreshes the local store of bus operators from a remote API: PullAsync fetches the whole list
 * from the "BusOperator" endpoint with a GET and no parameters, then replaces every stored row
 * with the fetched items.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using Xamarin;

namespace SolroNix.Core.Repositories.Bus
{
    public class BusOperatorRepository : BaseRepository<BusOperator>
    {
        override public async Task PullAsync()
        {
            try
            {
                var azureService = Mvx.Resolve<IAzureService>();

                IDictionary<string, string> parameters = new Dictionary<string, string>();

                IEnumerable<BusOperator> result =
                    await azureService.Client.InvokeApiAsync<IEnumerable<BusOperator>>("BusOperator", HttpMethod.Get,
                        parameters);

                // Deleting only after the fetch has returned means a failed request leaves the
                // previous rows untouched.
                await DeleteAllAsync();
                await InsertAllAsync(result);
            }
            catch (Exception e)
            {
                // Failures are reported as warnings and not rethrown, so callers of PullAsync
                // don't receive the exception.
                var appInsightsService = Mvx.Resolve<IAppInsightsService>();
                appInsightsService.Report(e, Insights.Severity.Warning);
            }
        }
    }
}
