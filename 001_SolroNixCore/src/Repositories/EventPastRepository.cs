/*
 * Refreshes the local store of past events with those from the last two years, fetched from the
 * remote "Event" API.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using Cirrious.CrossCore;
using SQLite.Net.Async;
using SQLite.Net;
using Microsoft.WindowsAzure.MobileServices;
using System.Net.Http;

namespace SolroNix.Core.Repositories
{
	public class EventPastRepository : BaseRepository<EventPast>
	{

		public override async Task PullAsync ()
		{
			try
			{
				var azureService = Cirrious.CrossCore.Mvx.Resolve<IAzureService>();

				// The "s" format yields a sortable text timestamp with no offset, and the window
				// runs from two years ago up to now.
				string strStartDate = DateTime.Now.AddYears(-2).ToLocalTime().ToString("s");
				string strEndDate = DateTime.Now.ToLocalTime().ToString("s");

				IEnumerable<EventPast> itemList = await azureService.Client.InvokeApiAsync<IEnumerable<EventPast>>("Event", HttpMethod.Get, new Dictionary<string, string>() {{ "startDate", strStartDate }, { "endDate", strEndDate }});

				// The delete runs only after the fetch returns, so a failed request leaves the
				// earlier rows in place.
				await this.DeleteAllAsync();
				await this.InsertAllAsync(itemList);
			}
			catch (Exception e)
			{
				AsyncErrorHandler.HandleException(e);
			}
		}

	}
}
