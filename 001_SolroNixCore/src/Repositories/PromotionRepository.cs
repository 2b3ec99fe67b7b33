/*
 * Replaces the locally stored promotions with the list that the remote "Promotion" API returns for
 * the device's current local time.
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
	public class PromotionRepository : BaseRepository<Promotion>
	{

		public override async Task PullAsync ()
		{
			try
			{
				var azureService = Cirrious.CrossCore.Mvx.Resolve<IAzureService>();

				// No filtering happens on this side. The stored list is whatever the API returns
				// for the sent localDateTime, which is given in sortable "s" form without an
				// offset.
				IEnumerable<Promotion> itemList = await azureService.Client.InvokeApiAsync<IEnumerable<Promotion>>("Promotion", HttpMethod.Get, new Dictionary<string, string>() {{ "localDateTime", DateTime.UtcNow.ToLocalTime().ToString("s")}});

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
