using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using Acr.UserDialogs;
using SQLite.Net.Async;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Akavache;
using System.Reactive;
using Cirrious.CrossCore.Platform;



namespace SolroNix.Core.Repositories.Bus
{
	public class BusRouteRepository: BaseRepository<BusRoute>
	{
	
		public override async Task PullAsync()
		{
			try
			{
				var azureService = Mvx.Resolve<IAzureService>();

				// The fetch finishes before any row is deleted, so a failed request leaves the
				// existing route table untouched.
				var items = await azureService.Client.InvokeApiAsync<IEnumerable<BusRoute>>("BusRoute", HttpMethod.Get,
								new Dictionary<string, string>());

				// If inserting fails after this delete, the table stays empty; every failure here
				// is only logged as a warning.
				await DeleteAllAsync();
				await InsertAllAsync(items);
			}
			catch (Exception ex)
			{
				MvxTrace.Warning(ex.Message);
			}
		}

	


		/* mixin usage */
		public async Task<IList<BusRouteDto>> GetAllAsync()
		{
			var ret = new List<BusRouteDto>();
			try
			{
				
				var key = "busroutes";
				var blobCache = BlobCache.LocalMachine;

				// Awaiting the observable yields its last value, so a cached copy older than two
				// hours is refetched and the fresh list returned; when the fetch fails, the cached
				// copy is.
				var items = await blobCache.GetAndFetchLatest<IList<BusRouteDto>>(key, GetRemoteAsync,
																					offset => DateTimeOffset.Now - offset > new TimeSpan(2, 0, 0))
														.Catch(Observable.Empty<IList<BusRouteDto>>());

				ret = items as List<BusRouteDto>;

			}
			catch (Exception e)
			{
				// On failure the caller still gets the empty list.
				AsyncErrorHandler.HandleException(e);
			}

			return ret;
		}

		public async Task<IList<BusRouteDto>> GetRemoteAsync()
		{

			var ret = new List<BusRouteDto>();
			try
			{

				var azureService = Cirrious.CrossCore.Mvx.Resolve<IAzureService>();

				var items = await azureService.Client.InvokeApiAsync<IList<BusRouteDto>>("BusRoute", HttpMethod.Get,
								new Dictionary<string, string>());

				ret = items as List<BusRouteDto>;
			}
			catch (Exception e)
			{
				// Rethrown, so a failed request is not cached over the routes.
				AsyncErrorHandler.HandleException(e);
				throw;
			}

			return ret;
		}

    }
}
