/*
 * Reports whether the device is connected, on Wi-Fi or roaming. Every property read re-queries
 * Android's connectivity service, so the backing fields only hold the latest query's result.
 */
using SolroNix.Core.Services;

using Android.Net;
using Android.App;

namespace SolroNix.Droid
{
	public class NetworkService : INetworkService
	{
		private bool _isConnected;
		public bool IsConnected{
			get {
				QueryNetworkStatus ();
				return _isConnected;
			} 
		}

		private bool _isWifi;
		public bool IsWifi
		{
			get {
				QueryNetworkStatus ();
				return _isWifi;
			}
		}

		private bool _isRoaming;
		public bool IsRoaming
		{
			get {
				QueryNetworkStatus ();
				return _isRoaming;
			}
		}

		private void QueryNetworkStatus() {
			_isConnected = false;
			_isWifi = false;
			_isRoaming = false;

			var connManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
			NetworkInfo networkInfo = connManager.ActiveNetworkInfo;

			if (networkInfo != null && networkInfo.IsConnected) {
				_isConnected = true;

				if (networkInfo.IsRoaming) {
					_isRoaming = true;
					// A roaming connection returns before the Wi-Fi check, so IsWifi stays false
					// while roaming, even on Wi-Fi.
					return;
				}

				_isWifi = networkInfo.Type == ConnectivityType.Wifi;
			}
		}
	}
}
