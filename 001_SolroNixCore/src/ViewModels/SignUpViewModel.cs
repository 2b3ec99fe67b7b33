namespace SolroNix.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using Acr.UserDialogs;
    using Cirrious.MvvmCross.ViewModels;
    using SolroNix.Core.Helpers;
    using SolroNix.Core.Models;
    using SolroNix.Core.Services;
    using SolroNix.Core.ViewModels.Authentication;

    /// <summary>
    /// Signs a rider up by email and password: creates the account on the service (with
    /// "email" and "password"), stores it in Settings and goes on to registration. The service
    /// answers null when the email is taken.
    /// </summary>
    public class SignUpViewModel : BaseViewModel
    {
        private readonly IAzureService _azureService;
        private readonly IUserDialogs _dialogService;
        private ObservableDictionary<string, string> _errors = new ObservableDictionary<string, string>();
        private string _password = "";
        private string _confirmPassword = "";
        private MvxCommand _signUpCommand;

        public SignUpViewModel(IAzureService azureService, IUserDialogs dialogService)
        {
            _azureService = azureService;
            _dialogService = dialogService;
            Title = "Sign Up";
        }

        public ObservableDictionary<string, string> Errors
        {
            get { return _errors; }
            set { _errors = value; RaisePropertyChanged(() => Errors); }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; RaisePropertyChanged(() => Password); }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
                Validate();
            }
        }

        public MvxCommand SignUpCommand
        {
            get { return _signUpCommand ?? (_signUpCommand = new MvxCommand(ExecuteSignUpCommand)); }
        }

        private void Validate()
        {
            var regEx = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            UpdateError(!regEx.Match(Email ?? string.Empty).Success, "Email", "Please enter a valid Email address");
            UpdateError(string.IsNullOrEmpty(Password), "Password", "Password is required");
            UpdateError(Password != ConfirmPassword, "ConfirmPassword", "Passwords do not match");
        }

        private void UpdateError(bool isInError, string propertyName, string errorMessage)
        {
            if (isInError)
            {
                Errors[propertyName] = errorMessage;
            }
            else if (Errors.ContainsKey(propertyName))
            {
                Errors.Remove(propertyName);
            }
        }

        private async void ExecuteSignUpCommand()
        {
            Validate();
            if (Errors.Count > 0)
            {
                return;
            }

            try
            {
                using (_dialogService.Loading("Signing up..."))
                {
                    var account = await _azureService.Client.InvokeApiAsync<Dictionary<string, string>, Account>("Account",
                        new Dictionary<string, string> { { "email", Email }, { "password", Password } }, HttpMethod.Post, null);

                    if (account == null)
                    {
                        _dialogService.Alert("Failed to sign up. Email Address already exist!");
                        return;
                    }

                    Settings.AuthId = account.Id;
                    Settings.AuthUsername = account.Email;
                    Settings.AuthToken = account.ProviderToken;
                    Settings.AuthProvider = (int)account.Provider;
                    Settings.Name = account.Name;

                    ShowViewModel<RegistrationViewModel>();
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }
    }
}
