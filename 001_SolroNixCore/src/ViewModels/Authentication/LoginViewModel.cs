/*
 * Drives an email-and-password login screen. Setting Password re-checks the Email format and
 * records the result in an observable Errors dictionary. LoginCommand runs the same check and then
 * posts both values to the "Account" API on the Azure client. A non-null Account is copied field
 * by field into Settings, and its registration flag then decides whether the journey planner or
 * the registration screen is shown. A null result is thrown as AccountNotExistException so that it
 * ends in the invalid-credentials alert, while any other failure goes to AsyncErrorHandler.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Microsoft.WindowsAzure.MobileServices;
using SolroNix.Core.Helpers;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using SolroNix.Core.ViewModels.JourneyPlanner;

namespace SolroNix.Core.ViewModels.Authentication
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IAzureService _azureService;

        public LoginViewModel(IAzureService azureService)
        {
            _azureService = azureService;
            Title = "Login with Email";
        }

        /// <summary>
        /// Keyed by property name. UpdateError adds and removes entries in place, so bound views
        /// see changes without Errors being reassigned, and any entry present blocks login.
        /// </summary>
        private ObservableDictionary<string, string> _errors =
            new ObservableDictionary<string, string>();

        public ObservableDictionary<string, string> Errors
        {
            get { return _errors; }
            set
            {
                _errors = value;
                RaisePropertyChanged(() => Errors);
            }
        }

        private string _password = "";
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
                // Each Password change triggers validation, but only Email is checked; the
                // password itself has no rule here, so an empty password passes.
                Validate();
            }
        }

        private void Validate()
        {
            var regEx = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            Match match = regEx.Match(Email);
            UpdateError(!match.Success, "Email", "Please enter a valid Email address");
        }

        private void UpdateError(bool isInError, string propertyName, string errorMessage)
        {
            // If we want to display an error message
            if (isInError)
            {
                // Add it to the dicionary. Because we are using a data store
                // as the source the current values are shown as they are typed
                // - no need to repeatedly assign the source.
                Errors[propertyName] = errorMessage;
            }
            else
            {
                // Remove an error for the current Property name if
                // it is in the dictionary
                if (Errors.ContainsKey(propertyName))
                {
                    Errors.Remove(propertyName);
                }
            }
        }

        private MvxCommand _loginCommand;
        public MvxCommand LoginCommand
        {
            get
            {
                // The command is created on first access and then reused, so bindings always
                // receive the same instance.
                return _loginCommand ??
                (_loginCommand = new MvxCommand(ExecuteLoginCommand));
            }
        }

        /// <summary>
        /// Because this is async void, the code that runs the command cannot await it or observe
        /// its exceptions, so the catch blocks below are where failures end.
        /// </summary>
        private async void ExecuteLoginCommand()
        {
            // Validation runs again here because the Password setter may never have fired, for
            // example when only the email field was typed into.
            Validate();

            // This counts every entry in Errors, not just Email, so an error stored under any key
            // also stops the login.
            if (Errors.Count > 0)
            {
                return;
            }

            var userDialogs = Mvx.Resolve<IUserDialogs>();
            try
            {
                // The using block disposes the loading indicator however the block exits, whether
                // after navigation or through an exception from the API call.
                using (userDialogs.Loading("Loging in...."))
                {
                    Account account =
                    await _azureService.Client
                                       .InvokeApiAsync<Dictionary<string, string>, Account>("Account",
                                                                new Dictionary<string, string>
                                                                        {
                                                                            { "username", Email },
                                                                            { "password", Password }
                                                                        },
                                                                HttpMethod.Post,
                                                                null
                                                               );

                    if (account == null)
                    {
                        // Turning a null result into this exception sends it to the first catch,
                        // which shows the credentials alert instead of passing it to the general
                        // handler.
                        throw new AccountNotExistException("No Account");
                    }

                    // All Settings are written before navigation, so they are already in place
                    // when the next view model is shown.
                    Settings.AuthId = account.Id;
                    Settings.AuthUsername = account.Email;
                    Settings.Name = account.Name;
                    // The birthday is stored as text such as "1990-04-07", or as an empty string
                    // when the account has none.
                    Settings.Birthday = account.Birthday.HasValue
                                        ? account.Birthday.Value.ToString("yyyy-MM-dd")
                                        : string.Empty;
                    Settings.Gender = account.GenderId;
                    Settings.Address1 = account.Address1;
                    Settings.Address2 = account.Address2;
                    Settings.Postcode = account.Postcode;
                    Settings.City = account.CityId;
                    Settings.State = account.StateId;
                    Settings.AuthToken = account.ProviderToken;
                    // The provider enum is stored as its integer value.
                    Settings.AuthProvider = (int) account.Provider;

                    if (account.IsRegistered)
                    {
                        ShowViewModel<JourneyPlannerViewModel>();
                    }
                    else
                    {
                        ShowViewModel<RegistrationViewModel>();
                    }
                }
            }
            catch (AccountNotExistException)
            {
                userDialogs.Alert("Invalid email or password");
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }
    }

    /// <summary>
    /// Signals that the Account API returned no account; it is thrown and caught only inside
    /// ExecuteLoginCommand.
    /// </summary>
    public class AccountNotExistException : Exception
    {
        public AccountNotExistException(string message)
            : base(message)
        {
        }
    }
}
