/*
 * View model titled "Account" that exposes the AuthId kept in Settings.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using SolroNix.Core.Services;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.Core;
using Acr.UserDialogs;
using Microsoft.WindowsAzure.MobileServices;
using System.Net.Http;
using Xamarin;

namespace SolroNix.Core.ViewModels
{
	public class LoyaltyViewModel:BaseViewModel
	{
		public LoyaltyViewModel ()
		{
			Title = "Account";
		}

		public string AuthId {
			get {
				// Read from Settings on every access rather than copied, so it always reflects the
				// value currently stored there.
				return Settings.AuthId;
			}
		}

	}
}
