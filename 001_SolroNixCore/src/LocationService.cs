/*
 * Tracks the device location in the background and posts each fix to the remote Location API for
 * the stored user. Start hands OnLocation and OnError to the MvvmCross watcher, and the _started
 * flag makes repeated Start or Stop calls do nothing. Fixes that arrive while no username is
 * stored are dropped.
 */
using System;
using SolroNix.Core.ViewModels;
using Cirrious.MvvmCross.Plugins.Location;
using SolroNix.Core.Services;
using Cirrious.CrossCore;
using System.Net.Http;
using System.Collections.Generic;
using System.Globalization;

namespace SolroNix.Core
{
    public class LocationService : ILocationService
    {
        private readonly IMvxLocationWatcher _watcher;
        private readonly ISharedPreferencesService _settings;
        private readonly IAzureService _azureService;
        /// <summary>
        /// Guards against starting the watcher twice or stopping it when it is not running.
        /// </summary>
        private bool _started;

        public LocationService(IMvxLocationWatcher watcher, ISharedPreferencesService settings, IAzureService azureService)
        {
            _watcher = watcher;
            _settings = settings;
            _azureService = azureService;
        }

        public void Start()
        {
            if (!_started)
            {
                // Fine accuracy in background mode, with updates requested every ten minutes (a
                // TimeSpan of 0 h, 10 min, 0 s).
                var options = new MvxLocationOptions
                {
                    Accuracy = MvxLocationAccuracy.Fine,
                    TrackingMode = MvxLocationTrackingMode.Background,
                    TimeBetweenUpdates = new TimeSpan(0, 10, 0)
                };
                _watcher.Start(options, OnLocation, OnError);
                _started = true;
            }
        }

        #region ILocationService implementation

        public void Stop()
        {
            if (_started)
            {
                _watcher.Stop();
                _started = false;
            }
        }

        #endregion

        /// <summary>
        /// Declared async void because it is a watcher callback that nothing can await, so
        /// exceptions are caught here and passed to AsyncErrorHandler.
        /// </summary>
        private async void OnLocation(MvxGeoLocation location)
        {
            try
            {
                if (!string.IsNullOrEmpty(_settings.AuthUsername))
                {
                    var data = new Dictionary<string, string>();
                    data.Add("userId", _settings.AuthUsername);
                    // Invariant culture keeps a dot as the decimal separator, so 3.5 is never sent
                    // as 3,5.
                    data.Add("lat", location.Coordinates.Latitude.ToString(CultureInfo.InvariantCulture));
                    data.Add("lng", location.Coordinates.Longitude.ToString(CultureInfo.InvariantCulture));
                    await _azureService.Client.InvokeApiAsync<bool>("Location", HttpMethod.Post, data);
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }

        private void OnError(MvxLocationError error)
        {
            Mvx.Error("Seen location error {0}", error.Code);
        }
    }
}
