/*
 * Backs an account-profile form: it fills gender, state and city choice lists, loads saved profile
 * values from Settings, checks them, and posts them to a remote Account API. The constructor
 * builds the genders and states, selects the first state so its cities load, then calls InitForm,
 * which Start calls again. InitForm writes backing fields directly, so it raises no change events
 * and runs no checks. Most field setters rerun Validate, which keeps Errors in step. The update
 * command sends only when Errors is empty, then copies the sent values back into Settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Acr.UserDialogs;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Helpers;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using SolroNix.Core.Services;
using SolroNix.Core.ViewModels.Authentication;

namespace SolroNix.Core.ViewModels
{
    public class AccountViewModel
        : BaseViewModel
    {
        private Gender _gender;
        private City _city;
        private State _state;

        private readonly IAzureService _azureService;
        private readonly IUserDialogs _dialogService;

        /// <summary>
        /// InitForm, called from the constructor, replaces these starting values, including the
        /// Birthday placeholder text.
        /// </summary>
        private string _name = Settings.Name ?? string.Empty;
        private string _birthday = Settings.Birthday ?? "Birthday";
        private string _address1 = Settings.Address1 ?? string.Empty;
        private string _address2 = Settings.Address2 ?? string.Empty;
        private string _postcode = Settings.Postcode ?? string.Empty;

        /// <summary>
        /// Maps a property name to one message; the update command proceeds only while this
        /// dictionary is empty.
        /// </summary>
        private ObservableDictionary<string, string> _errors = new ObservableDictionary<string, string>();

        private ObservableCollection<Gender> _genders = new ObservableCollection<Gender>();
        private ObservableCollection<State> _states = new ObservableCollection<State>();
        private ObservableCollection<City> _cities = new ObservableCollection<City>();

        public AccountViewModel(IAzureService azureService, IUserDialogs dialogService)
        {
            Title = "Account";

            InitGenders();
            InitStates();

            // Needs the repository to return at least one state. Going through the State setter
            // also runs Validate and PopulateCities, so cities are loaded once here and again on
            // the next line before InitForm.
            State = States[0];
            PopulateCities();
            _azureService = azureService;
            _dialogService = dialogService;
            InitForm();    
        }

        public override void Start()
        {
            base.Start();
            InitForm();
        }
        public void InitForm()
        {
            Email = Settings.AuthUsername ?? string.Empty;

            _name = Settings.Name ?? string.Empty;

            // Birthday is reformatted as day, short month name and year; for example, a saved
            // 1990-03-05 becomes "05 Mar 1990" in an English culture. A missing or unparsable
            // value becomes today's date, not the placeholder.
            DateTime result;
            if (DateTime.TryParse(Settings.Birthday, out result))
            {
                _birthday= result.ToString("dd MMM yyyy");
            }
            else
            {
                _birthday = DateTime.Now.ToString("dd MMM yyyy");
            }

            // If the saved id matches neither gender, _gender keeps the value it already had.
            if (Genders.Any(x => x.Id == Settings.Gender))
            {
                _gender = Genders.FirstOrDefault(x => x.Id == Settings.Gender);
            }
            _address1 = Settings.Address1 ?? string.Empty;
            _address2 = Settings.Address2 ?? string.Empty;
            _postcode = Settings.Postcode ?? string.Empty;

            // The saved state's cities are loaded first, so a saved city of any state is restored.
            _state = States.FirstOrDefault(x => x.Id == Settings.State) ?? _state;
            PopulateCities();
            // The city is restored only when it is among the cities just loaded; otherwise _city
            // keeps its earlier value.
            if (Cities.Any(x => x.Id == Settings.City))
            {
                _city = Cities.FirstOrDefault(x => x.Id == Settings.City);
                if (_city != null)
                {
                    if (States.Any(x => x.Id == _city.StateId))
                    {
                        _state = States.FirstOrDefault(x => x.Id == Settings.State);
                    }
                }
            }
        }

        public ObservableDictionary<string, string> Errors
        {
            get { return _errors; }
            set
            {
                _errors = value;
                RaisePropertyChanged(() => Errors);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
                Validate();                
            }
        }

        public string Birthday
        {
            get { return _birthday; }
            set
            {
                _birthday = value;
                RaisePropertyChanged(() => Birthday);
                Validate();
            }
        }

        public Gender Gender
        {
            get { return _gender; }
            set
            {
                _gender = value;
                RaisePropertyChanged(() => Gender);
                Validate();
            }
        }

        public string Address1
        {
            get { return _address1; }
            set
            {
                _address1 = value;
                RaisePropertyChanged(() => Address1);
                Validate();
            }
        }

        public string Address2
        {
            get { return _address2; }
            // Address2 is optional, so unlike the other field setters this one does not run
            // Validate.
            set
            {
                _address2 = value;
                RaisePropertyChanged(() => Address2);
            }
        }

        public string Postcode
        {
            get { return _postcode; }
            set
            {
                _postcode = value;
                RaisePropertyChanged(() => Postcode);
                Validate();
            }
        }

        public City City
        {
            get { return _city; }
            set
            {
                _city = value;
                RaisePropertyChanged(() => City);
                Validate();
            }
        }

        public State State
        {
            get { return _state; }
            set
            {
                // Validate runs before the cities are reloaded and the old city is cleared.
                // Clearing goes through the City setter, which validates again, so the City error
                // then reflects the cleared selection.
                _state = value;
                RaisePropertyChanged(() => State);
                Validate();
                // Cities is rebuilt after every state change, and a City of another state is
                // cleared.
                PopulateCities();
                if (City != null && City.StateId != State.Id) City = null;
            }
        }

        public ObservableCollection<Gender> Genders
        {
            get { return _genders; }
            set { _genders = value;
                RaisePropertyChanged(() => Genders);
            }
        }

        public ObservableCollection<State> States
        {
            get { return _states; }
            set
            {
                _states = value;
                RaisePropertyChanged(() => States);
            }
        }

        public ObservableCollection<City> Cities
        {
            get { return _cities; }
            set
            {
                _cities = value;
                RaisePropertyChanged(() => Cities);
            }
        }

        /// <summary>
        /// Blocks on the repository task through Result. It refills the same collection instance
        /// rather than replacing it, so bound views receive Clear and Add notifications. State must
        /// be set before this is called, because its Id is read.
        /// </summary>
        public void PopulateCities()
        {
            Cities.Clear();

            var repo = new CityRepository();
            var cities = repo.FindByStateAsync(State.Id).Result;

            foreach(var city in cities)
            {
                Cities.Add(city);
            }
        }

        private void InitGenders()
        {
            // Genders are fixed in code; these ids are what InitForm matches against the saved
            // gender and what the update sends.
            Genders.Add(new Gender() { Id= "dc0aad50-ceeb-4d48-860e-b109661520a1", Title = "Male" });
            Genders.Add(new Gender() { Id = "8413b5d5-d1a1-49b0-87e2-2c198e0562ff", Title = "Female" });
        }

        private void InitStates()
        {
            // Blocks on the repository call; each entry is copied into a new State that carries
            // only its Id and Title.
            var repo = new StateRepository();
            var states = repo.AllAsync().Result;

            foreach (var state in states)
            {
                States.Add(new State() { Id= state.Id, Title = state.Title });
            }
        }

        private void Validate()
        {
            const string pattern = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";

            var r = new Regex(pattern);
            var m = r.Match(Email);
            UpdateError(!m.Success, "Email", "Please enter a valid Email address");

            UpdateError(string.IsNullOrEmpty(Name), "Name", "Name is required");
            // The length check runs only for a non-empty name, so an empty name reports only the
            // required message.
            if(!string.IsNullOrEmpty(Name))
            {
                UpdateError(Name.Length > 150, "Name", "Name must not exceed 150 characters");
            }

            UpdateError(string.IsNullOrEmpty(Birthday), "Birthday", "Birthday is required");
            if (!string.IsNullOrEmpty(Birthday))
            {
                DateTime result;
                // Parses with the current culture, as InitForm does when it reads the saved value.
                UpdateError(!DateTime.TryParse(Birthday, out result), "Birthday", "Invalid date format");
            }

            UpdateError(Gender == null, "Gender", "Gender is required");
            UpdateError(City == null, "City", "City is required");
            UpdateError(State == null, "State", "State is required");
        }

        /// <summary>
        /// Adds a message only when the key is absent, so an existing message for that key is kept
        /// rather than replaced. A cleared error removes the key entirely.
        /// </summary>
        private void UpdateError(bool isInError, string propertyName, string errorMessage)
        {
            if (isInError)
            {
                if (!Errors.ContainsKey(propertyName))
                    Errors[propertyName] = errorMessage;
            }
            else
            {
                if (Errors.ContainsKey(propertyName))
                    Errors.Remove(propertyName);
            }
        }

        private MvxCommand _updateProfileCommandCommand;
        public MvxCommand UpdateProfileCommand
        {
            // Created on first read and then cached, so bindings always receive the same command
            // instance.
            get { return _updateProfileCommandCommand ?? (_updateProfileCommandCommand = new MvxCommand(ExecuteUpdateProfileCommand)); }
        }

        /// <summary>
        /// As async void, this cannot be awaited by the caller, so failures are caught here and
        /// passed to AsyncErrorHandler.
        /// </summary>
        private async void ExecuteUpdateProfileCommand()
        {
            Validate();

            // Any entry in Errors, including one for a field the user has not touched, stops the
            // send before the service is called.
            if (Errors.Count > 0)
                return;

            IsBusy = true;

            try
            {
                // Loading returns a disposable; the using block closes the loading indicator when
                // the call finishes or throws.
                using (_dialogService.Loading())
                {
                    // Posts every form field, plus the saved auth id and provider, as a string
                    // dictionary. Gender, City and State are sent by id; Validate has already
                    // confirmed they are not null.
                    var ret = await _azureService.Client
                        .InvokeApiAsync<Account>(
                            "Account", 
                            System.Net.Http.HttpMethod.Post, 
                            new Dictionary<string, string>()
                            {
                                {"id", Settings.AuthId },
                                {"name", Name},
                                {"email", Email},
                                {"dob", Birthday},
                                {"gender", Gender.Id},
                                {"address1", Address1},
                                {"address2", Address2},
                                {"postcode", Postcode},
                                {"city", City.Id},
                                {"state", State.Id},
                                {"provider", Settings.AuthProvider.ToString()},
                            });

                    // Local settings are written only when the call returns the stored account.
                    if(ret != null)
                    {
                        Settings.AuthUsername = Email;
                        Settings.Name = Name;
                        Settings.Birthday = Birthday;
                        Settings.Gender = Gender.Id;
                        Settings.Address1 = Address1;
                        Settings.Address2 = Address2;
                        Settings.Postcode = Postcode;
                        Settings.City = City.Id;
                        Settings.State = State.Id;
                    }
                }

                // The toast follows any call that did not throw, whether or not an account was
                // returned.
                _dialogService.Toast("Your profile have been updated", 3.0, null, MaskType.None);
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }

            // Reached after success and after a handled exception, so the busy flag is cleared
            // either way.
            IsBusy = false;
        }

        private MvxCommand _showAuthViewCommand;
        public ICommand ShowAuthViewCommand
        {
            get { return _showAuthViewCommand ?? (_showAuthViewCommand = new MvxCommand(ExecuteShowAuthViewCommand)); }
        }

        public void ExecuteShowAuthViewCommand()
        {
            // Navigates to AuthViewModel through MvvmCross, passing no parameters.
            ShowViewModel<AuthViewModel>();
        }
    }
}
