/*
 * Runs the log-in screen. The Facebook and Google commands sign in through the Azure service and
 * store the returned credentials in Settings. LoginAndGetUserInfo then fetches the account from
 * the "userInfo" API, overwrites those settings with the server's values, and opens either the
 * journey planner or registration depending on whether the account is registered. The other
 * commands only navigate to the login, sign-up or news view models, and LoadCommmand pulls state
 * and then city data.
 */
using System;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Microsoft.WindowsAzure.MobileServices;
using SolroNix.Core.Models;
using System.Net.Http;
using SolroNix.Core.Services;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using SolroNix.Core.Repositories;
using SolroNix.Core.ViewModels.News;
using SolroNix.Core.ViewModels.JourneyPlanner;

namespace SolroNix.Core.ViewModels.Authentication
{
    public class AuthViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the signed-in User after Login, and the Client whose CurrentUser is set before the
        /// user-info call.
        /// </summary>
        private readonly IAzureService _azureService;
        private readonly IAppInsightsService _appInsights;
        private MvxCommand _facebookLoginCommand;
        private MvxCommand _googleLoginCommand;
        private MvxCommand _dalrinorLoginCommand;
        private MvxCommand _dalrinorSignUpCommand;
        private MvxCommand _dalrinorHomeCommand;
        private MvxCommand _loadCommand;

        public AuthViewModel(IAzureService azureService, IAppInsightsService appInsights)
        {
            _azureService = azureService;
            _appInsights = appInsights;
            Title = "Log In or Sign Up";
        }

        public ICommand FacebookLoginCommand
        {
            get
            {
                // The ?? builds the command on first read and caches it in the field, so every
                // later read returns the same instance to bindings.
                return _facebookLoginCommand = _facebookLoginCommand ?? new MvxCommand(ExecuteFacebookLoginCommand);
            }
        }



        private async void ExecuteFacebookLoginCommand()
        {
            await _azureService.Login(MobileServiceAuthenticationProvider.Facebook);

            // If Login leaves User null, nothing is written to Settings and no navigation happens.
            if (_azureService.User != null)
            {
                // IsBusy covers only the settings writes and the user-info call, not the provider
                // sign-in awaited above.
                IsBusy = true;

                // These provider values are provisional. LoginAndGetUserInfo replaces AuthId,
                // AuthToken and AuthProvider with the account's values when the API returns a
                // user.
                Settings.AuthToken = _azureService.User.MobileServiceAuthenticationToken;
                Settings.AuthProvider = (int) AuthenticationProvider.Facebook;
                Settings.AuthId = _azureService.User.UserId;
                await LoginAndGetUserInfo(MobileServiceAuthenticationProvider.Facebook);
                IsBusy = false;
            }
        }

        public ICommand GoogleLoginCommand
        {
            get
            {
                // The async lambda adapts the Task-returning method to MvxCommand's Action; the
                // command does not await it.
                return _googleLoginCommand = _googleLoginCommand ?? new MvxCommand(async () => await ExecuteGoogleLoginCommand());
            }
        }



        private async Task ExecuteGoogleLoginCommand()
        {
            await _azureService.Login(MobileServiceAuthenticationProvider.Google);

            if (_azureService.User != null)
            {
                Settings.AuthToken = _azureService.User.MobileServiceAuthenticationToken;
                Settings.AuthProvider = (int) AuthenticationProvider.Google;
                Settings.AuthId = _azureService.User.UserId;
                await LoginAndGetUserInfo(MobileServiceAuthenticationProvider.Google);
            }
        }

        public ICommand DalrinorLoginCommand
        {
            get
            {
                return _dalrinorLoginCommand = _dalrinorLoginCommand ?? new MvxCommand(ExecuteDalrinorLoginCommand);
            }
        }

        private void ExecuteDalrinorLoginCommand()
        {
            ShowViewModel<LoginViewModel>();
        }

        public ICommand DalrinorSignUpCommand
        {
            get
            {
                return _dalrinorSignUpCommand = _dalrinorSignUpCommand ?? new MvxCommand(ExecuteDalrinorSignUpCommand);
            }
        }

        private void ExecuteDalrinorSignUpCommand()
        {
            ShowViewModel<SignUpViewModel>();
        }

        public ICommand DalrinorHomeCommand
        {
            get
            {
                return _dalrinorHomeCommand = _dalrinorHomeCommand ?? new MvxCommand(ExecuteDalrinorHomeCommand);
            }
        }

        private void ExecuteDalrinorHomeCommand()
        {
            ShowViewModel<NewsViewModel>();
        }

        /// <summary>
        /// Shared by both provider flows. Populates Settings from the server account and picks the
        /// next screen; a null account leaves Settings unchanged and stays on this screen.
        /// </summary>
        private async Task LoginAndGetUserInfo(MobileServiceAuthenticationProvider provider)
        {
            try
            {
                // The loading indicator lasts for the using block and is disposed before the catch
                // runs, so a failure never leaves it showing.
                using (Mvx.Resolve<IUserDialogs>().Loading(null, null, null, true))
                {
                    // Attaching the service's User to the client lets the following InvokeApiAsync
                    // call go out as that authenticated user.
                    _azureService.Client.CurrentUser = _azureService.User;

                    var user = await _azureService.Client.InvokeApiAsync<Account>("userInfo", HttpMethod.Get, null);

                    if (user != null)
                    {
                        Settings.AuthId = user.Id;
                        Settings.AuthToken = user.ProviderToken;
                        Settings.AuthProvider = (int) user.Provider;
                        Settings.AuthUsername = user.Email;

                        Settings.Name = user.Name;
                        // A birthday of 5 March 1990 is stored as "1990-03-05"; a missing birthday
                        // becomes an empty string.
                        Settings.Birthday = user.Birthday.HasValue ? user.Birthday.Value.ToString("yyyy-MM-dd") : string.Empty;
                        Settings.Gender = user.GenderId;
                        Settings.Address1 = user.Address1;
                        Settings.Address2 = user.Address2;
                        Settings.Postcode = user.Postcode;
                        Settings.City = user.CityId;
                        Settings.State = user.StateId;
                     
                        // Registered accounts go straight to the journey planner; others must
                        // finish registration first.
                        if (user.IsRegistered)
                        {
                            ShowViewModel<JourneyPlannerViewModel>();
                        }
                        else
                        {
                            ShowViewModel<RegistrationViewModel>();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from the API call or the settings writes are handed to AsyncErrorHandler
                // instead of propagating, so the command ends without navigating.
                AsyncErrorHandler.HandleException(exception);
            }
        }


        public MvxCommand LoadCommmand
        {
            get
            {
                return _loadCommand = _loadCommand ?? new MvxCommand(async () => await ExecuteLoadCommand());
            }
        }

        public async Task ExecuteLoadCommand()
        {
            var stateRepo = new StateRepository();
            // States are pulled and awaited before cities start. Each run creates new repository
            // instances.
            await stateRepo.PullAsync();

            var cityRepo = new CityRepository();
            await cityRepo.PullAsync();
        }

    }
}
