/*
 * Wraps an Azure Mobile Services client for the app's login and logout, and keeps the signed-in
 * user's id and token in shared preferences so a session survives restarts. Each read of Client
 * builds a new client and hands it an AuthHandler holding SaveUser. When an id is saved, that read
 * also restores the stored user onto the new client. Login signs in through the current top
 * activity and keeps the returned user, and Logout clears the client, the held user and the stored
 * values.
 */
namespace SolroNix.Droid.Services
{
    using System;
    using System.Threading.Tasks;

    using Microsoft.WindowsAzure.MobileServices;

    using Cirrious.CrossCore;

    using SolroNix.Core;
    using SolroNix.Core.Services;
    using System.Net.Http;

    public class AzureService : IAzureService
    {
        private static string ApplicationUri { get { return ServiceSettings.TransitUrl; } }

        private const string ApplicationAccessKey = "<application-access-key>";

        private MobileServiceUser _user;

        private MobileServiceClient _client;

        public MobileServiceClient Client
        {
            // Nothing is cached here: every read makes a new client and a new handler, and _client
            // only points at the latest one.
            get
            {
                var handler = new AuthHandler(SaveUser);
                _client = new MobileServiceClient(ApplicationUri, ApplicationAccessKey, handler);

                var prefs = Mvx.Resolve<ISharedPreferencesService>();

                // An empty stored id means no saved session, so the new client stays anonymous and
                // _user keeps whatever value it already had.
                if (!string.IsNullOrEmpty(prefs.AuthId))
                {
                    _user = new MobileServiceUser(prefs.AuthId);
                    User.MobileServiceAuthenticationToken = prefs.AuthToken;
                    _client.CurrentUser = User;
                }

                handler.Client = _client;

                return _client;
            }
        }

        /// <summary>
        /// Writes the held User's token and id into preferences under AuthToken and AuthId.
        /// </summary>
        private void SaveUser(MobileServiceUser user)
        {
            var prefs = Mvx.Resolve<ISharedPreferencesService>();
            prefs.AuthToken = User.MobileServiceAuthenticationToken;
            prefs.AuthId = User.UserId;
        }

        public MobileServiceUser User
        {
            get
            {
                return _user;
            }
        }

        public Task Login(string username, string password)
        {
            throw new NotSupportedException();
        }

        public async Task Login(MobileServiceAuthenticationProvider authenticationProvider) 
        {
            try
            {
                // A failed or cancelled sign-in is reported to the insights service and swallowed,
                // so the returned task completes without an exception and _user keeps its previous
                // value.
                _user = await Client.LoginAsync(Utility.GetActivityContext(), authenticationProvider);
            }
            catch (Exception e)
            {
                var insights = Mvx.Resolve<IAppInsightsService>();
                insights.Report(e);
            }
        }

        public void Logout()
        {
            // Uses the client made by the last read of Client, if Client was read.
            if (_client != null)
            {
                _client.Logout();
            }

            // The held user and the stored id and token go too, so no later read of Client or User
            // brings back the expired token.
            _user = null;
            var prefs = Mvx.Resolve<ISharedPreferencesService>();
            prefs.AuthId = string.Empty;
            prefs.AuthToken = string.Empty;
        }
    }
}
