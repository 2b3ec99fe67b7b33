/*
 * Base for the app's view models, adding bindable title, busy, user name and email properties.
 * Each property raises PropertyChanged on every assignment, and the user fields are filled from
 * stored preferences at construction.
 */
using Cirrious.MvvmCross.ViewModels;
using Microsoft.WindowsAzure.MobileServices;
using SolroNix.Core.Services;
using System;
using System.Net.Http;

namespace SolroNix.Core.ViewModels
{
	public class BaseViewModel: MvxViewModel
	{
		string _title;
		public string Title
		{
			get { return _title; }
			set { _title = value; RaisePropertyChanged(() => Title); }
		}

		bool _isBusy;
		public bool IsBusy
		{
			get { return _isBusy; }
			set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
		}

		/// <summary>
		/// The service is resolved again on every read, and a failure to resolve it is caught and
		/// gives null.
		/// </summary>
		public static ISharedPreferencesService Settings
		{
			get
			{
				try
				{
					var settings = Cirrious.CrossCore.Mvx.Resolve<ISharedPreferencesService>();
					return settings;
				}
				catch (Exception)
				{
				}
				return null;
			}
		}

		string _username;
		public string Username
		{
			get{ return _username; }
			set 
			{
				_username = value; 
				RaisePropertyChanged(() => Username);
			}
		}

		string _email;
		public string Email
		{
			get{ return _email; }
			set 
			{
				_email = value; 
				RaisePropertyChanged(() => Email);
			}
		}


		public BaseViewModel ()
		{
			// This runs before any derived constructor body, so subclasses already see these
			// values filled in.
			Username = Settings.Name;
			Email = Settings.AuthUsername;
		}
	}
}
