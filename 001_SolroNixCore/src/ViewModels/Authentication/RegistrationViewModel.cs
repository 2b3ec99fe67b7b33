/*
 * Runs a registration form. Load fills the gender, state and city choices and restores earlier
 * answers from Settings. After that, each bound property change re-checks the whole form and keeps
 * one message per failing field in Errors. Gender choices are fixed in code, while states and
 * cities come from repositories whose results are waited on synchronously, and the city list
 * always follows the selected State. The complete command validates once more, posts the answers
 * to the Account API, and on success writes them back to Settings and moves to the journey
 * planner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Helpers;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using SolroNix.Core.Services;

namespace SolroNix.Core.ViewModels.Authentication
{
    /// <summary>
    /// Call Load before anything else. The State setter and PopulateCities read State.Id, and only
    /// Load picks the first State.
    /// </summary>
    public class RegistrationViewModel : BaseViewModel {
        private string _email = "";
        private string _name = "";
        private string _birthday = "";
        private Gender _gender;
        private string _address1 = "";
        private string _address2 = "";
        private string _postcode = "";
        private City _city;
        private State _state;
        /// <summary>
        /// Keys are field names such as "Email" or "City", and each value is the message shown. A
        /// key being present means that field currently fails validation.
        /// </summary>
        private ObservableDictionary<string,string> _errors = new ObservableDictionary<string, string>();
        private ObservableCollection<Gender> _genders = new ObservableCollection<Gender>();
        private ObservableCollection<State> _states = new ObservableCollection<State>();
        private ObservableCollection<City> _cities = new ObservableCollection<City>();

        private readonly IAzureService _azureService;
        private readonly IUserDialogs _dialogService;

        public RegistrationViewModel(IAzureService azureService, IUserDialogs dialogService)
        {
            _azureService = azureService;
            _dialogService = dialogService;

            Title          = "Fill up your details";
        }

        /// <summary>
        /// The order matters. States must be filled before States[0] is read, so at least one state
        /// must come back from the repository. Setting State through its property also loads that
        /// state's cities before InitForm looks for the saved city.
        /// </summary>
        public void Load()
        {
            InitGenders();
            InitStates();
            State = States[0];
            PopulateCities();
            InitForm();
        }
        private void InitForm()
        {
            // Restored into backing fields rather than through the setters, so no validation or
            // change notice runs for these values here.
            _email = Settings.AuthUsername ?? string.Empty;
            _name = Settings.Name ?? string.Empty;

            DateTime result;
            // A saved birthday is rewritten as yyyy-MM-dd. For example, a stored 3/7/1990 becomes
            // 1990-03-07 under a month-first culture. Anything unparsable, including a missing
            // setting, leaves the field empty. Either way the Birthday setter runs Validate.
            if (DateTime.TryParse(Settings.Birthday, out result))
            {
                Birthday = result.ToString("yyyy-MM-dd");
            }
            else
            {
                Birthday = "";
            }

            // An unknown or unset gender Id leaves the current choice as it was rather than
            // clearing it.
            if (Genders.Any(x => x.Id == Settings.Gender))
                _gender = Genders.FirstOrDefault(x => x.Id == Settings.Gender);
            _address1 = Settings.Address1 ?? string.Empty;
            _address2 = Settings.Address2 ?? string.Empty;
            _postcode = Settings.Postcode ?? string.Empty;
            // The backing field is set without Validate; PopulateCities then loads that state's
            // cities, so a saved city of any state is found in them.
            if (States.Any(x => x.Id == Settings.State))
                _state = States.FirstOrDefault(x => x.Id == Settings.State);

            PopulateCities();
            // If the saved city is not among the selected state's cities, _city stays as it was.
            if (Cities.Any(x => x.Id == Settings.City))
            {
                _city = Cities.FirstOrDefault(x => x.Id == Settings.City);
            }
            // The view is bound before Load runs, so it is told of the restored choices.
            RaisePropertyChanged(() => State);
            RaisePropertyChanged(() => City);
            
        }
        public ObservableDictionary<string, string> Errors
        {
            get { return _errors; }
            set 
            { 
                _errors = value;
                // Replacing the whole dictionary notifies the view, whereas UpdateError edits the
                // current dictionary in place.
                RaisePropertyChanged(()=>Errors);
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
                RaisePropertyChanged(()=>Birthday);
                Validate();
            }
        }
        public Gender Gender
        {
            get { return _gender; }
            set 
            {
                _gender = value; 
                RaisePropertyChanged(()=>Gender);
                Validate();
            }
        }

        
        public string Address1
        {
            get { return _address1; }
            set 
            { 
                _address1 = value;
                RaisePropertyChanged(()=>Address1);
                Validate();
            }
        }

        /// <summary>
        /// Address2 is optional: its setter does not call Validate, and Validate has no rule for
        /// it.
        /// </summary>
        public string Address2
        {
            get { return _address2; }
            set 
            { 
                _address2 = value;
                RaisePropertyChanged(()=>Address2);
            }
        }

        public string Postcode
        {
            get { return _postcode; }
            set 
            { 
                _postcode = value;
                RaisePropertyChanged(()=>Postcode);
                Validate();
            }
        }

        public City City
        {
            get { return _city; }
            set 
            {
                _city = value; 
                RaisePropertyChanged(()=>City);
                Validate();
            }   
        }
        
        public State State
        {
            get { return _state; }
            set 
            {
                // The steps run in order: store the state, validate, reload Cities for it, then
                // drop a City that belongs to another state. Clearing goes through the City
                // setter, so validation runs again. For example, switching from state A to state B
                // while a city of A is chosen leaves City null and sets Errors["City"] to "City is
                // required".
                _state = value;
                RaisePropertyChanged(()=>State);
                Validate();
                PopulateCities();
                if (City != null && City.StateId != State.Id) City = null;
            }
        }

        public ObservableCollection<Gender> Genders
        {
            get { return _genders; }
            set
            {
                _genders = value;
                RaisePropertyChanged(()=>Genders);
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
        /// Blocks until the cities of State are loaded, as InitStates does for the states, so
        /// InitForm finds a saved city in them and quick State changes fill Cities in order.
        /// </summary>
        public void PopulateCities()
        {
            var repo = new CityRepository();
            var cities = repo.FindByStateAsync(State.Id).Result;
            // Cities is cleared and refilled rather than replaced, so the collection instance the
            // view is bound to stays the same.
            Cities.Clear();
            foreach (var city in cities)
            {
                Cities.Add(city);
            }
        }

        private void InitGenders()
        {
            // These Ids are what InitForm matches against Settings.Gender, and what the complete
            // command sends as gender.
            Genders.Add(new Gender{Id = "dc0aad50-ceeb-4d48-860e-b109661520a1", Title = "Male"});
            Genders.Add(new Gender{Id = "8413b5d5-d1a1-49b0-87e2-2c198e0562ff", Title = "Female"});
           
        }

        private void InitStates()
        {
            
            var repo = new StateRepository();
            // Blocks until all states are loaded, because Load reads States[0] right after this.
            var states = repo.AllAsync().Result;
            foreach (var item in states)
            {
                // Only Id and Title are copied, into new State objects.
                States.Add(new State{Id = item.Id, Title = item.Title});
            }
            
        }

        private void Validate()
        {
            var emailPattern = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";
            var emailRegex = new Regex(emailPattern);
            var match = emailRegex.Match(Email);

            UpdateError(!match.Success, "Email", "Please enter a valid Email address");
            
            // The required check runs before the length check, and the length check only runs when
            // a name is present. For example, "" adds "Name is required". A 151-character name
            // first clears that key, then adds the length message. "Ann" clears the key and leaves
            // it clear.
            UpdateError(string.IsNullOrEmpty(Name), "Name", "Name is required");

            if (!string.IsNullOrEmpty(Name))
                UpdateError(Name.Length > 150, "Name", "Name must not exceed 150 characters");

            // This follows the same pattern as Name. For example, "abc" clears the required
            // message and then adds "Invalid date format".
            UpdateError(string.IsNullOrEmpty(Birthday), "Birthday", "Birthday is required");
            if (!string.IsNullOrEmpty(Birthday))
            {
                DateTime result;
                UpdateError(!DateTime.TryParse(Birthday, out result), "Birthday", "Invalid date format");    
            }

            UpdateError(Gender == null, "Gender", "Gender is required");

            UpdateError(City == null, "City", "City is required");
            UpdateError(State == null, "State", "State is required");
        }

        private void UpdateError(bool isInError, string propertyName, string errorMessage)
        {
            // A message is only written when its key is missing, so a field that is already
            // failing keeps the message it has.
            if (isInError)
            {
                if (!Errors.ContainsKey(propertyName))
                {
                    Errors[propertyName] = errorMessage;
                }
            }
            else
            {
                if (Errors.ContainsKey(propertyName))
                {
                    Errors.Remove(propertyName);
                }
            }
        }
        private MvxCommand _completeRegistrationCommand;
        public MvxCommand CompleteRegistrationCommand
        {
            // Created on first access and then reused, so the view always binds to the same
            // command instance.
            get { return _completeRegistrationCommand ?? (_completeRegistrationCommand = new MvxCommand(ExecuteCompleteRegistrationCommand)); }
        }

        /// <summary>
        /// Nothing awaits an async void method, so its failures must be handled here. The catch
        /// below passes any exception to AsyncErrorHandler.
        /// </summary>
        private async void ExecuteCompleteRegistrationCommand()
        {
            
            Validate();

            // Any error stops the submission without a dialog, leaving the reasons in Errors for
            // the view to show.
            if (Errors.Count > 0)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // The loading dialog is disposed when the using block ends, whether the call
                // returns or throws.
                using (_dialogService.Loading("Completing registration..."))
                {
                    // The dictionary is passed as the request parameters of a POST to the Account
                    // API. Gender, City and State go by Id, while id and provider come from the
                    // stored sign-in settings.
                    var account = await _azureService.Client
                        .InvokeApiAsync<Account>("Account", HttpMethod.Post, new Dictionary<string, string>
                            {
                                {"id",Settings.AuthId},
                                {"name",Name},
                                {"email",Email},
                                {"dob",Birthday},
                                {"gender",Gender.Id},
                                {"address1",Address1},
                                {"address2",Address2},
                                {"postcode",Postcode},
                                {"city",City.Id},
                                {"state",State.Id},
                                {"provider",Settings.AuthProvider.ToString()}
                            }
                        );
                    
                    // A null result is reported as a duplicate email.
                    if (account == null)
                    {
                        IsBusy = false;
                        _dialogService.Alert("Failed to sign up. Email Address already exist!");
                    }
                    else
                    {
                        //SUCCESS
                        Settings.AuthUsername = Email;
                        // Saving these values lets InitForm restore the same answers the next time
                        // the form loads.
                        Settings.Name = Name;
                        Settings.Birthday = Birthday;
                        Settings.Gender = Gender.Id;
                        Settings.Address1 = Address1;
                        Settings.Address2 = Address2;
                        Settings.Postcode = Postcode;
                        Settings.City = City.Id;
                        Settings.State = State.Id;

                        // Set again through the properties so the view is notified of the stored
                        // values. Because the Name setter also runs Validate, Errors reflects the
                        // saved form.
                        Name = Settings.Name;
                        Email = Settings.AuthUsername;

                        ShowViewModel<ViewModels.JourneyPlanner.JourneyPlannerViewModel>();
                        
                    }

                }
            }
            catch (Exception ex)
            {

                AsyncErrorHandler.HandleException(ex);
            }
            
            // Reached after success, after a reported sign-up failure, or after a caught
            // exception, so the busy flag is cleared in each of these cases. The early return on
            // validation errors happens before IsBusy is set.
            IsBusy = false;
        }
    }
}
