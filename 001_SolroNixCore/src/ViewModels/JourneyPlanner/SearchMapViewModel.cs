/*
 * Searches for places as the user types and hands the picked one to the journey planner. Setting
 * SearchTerm starts Refresh, which runs a geocode search and a places search in parallel and
 * merges both into Items. SelectedItemCommand stores the tapped result in the shared
 * ISearchInputService as origin or destination, as its IsOrigin flag says, and then shows
 * JourneyPlannerViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Services;
using SolroNix.Core.Services.JourneryPlanner;

namespace SolroNix.Core.ViewModels.JourneyPlanner
{
    public class SearchMapViewModel : BaseViewModel
    {
        private readonly ISearchInputService _searchInputService;
        private readonly IUserDialogs _userDialogs;
        private string _searchTerm;
        /// <summary>
        /// Refresh clears and refills this collection in place instead of replacing it.
        /// </summary>
        private ObservableCollection<GeoPlaceResult> _items = new ObservableCollection<GeoPlaceResult>();
        private MvxCommand<GeoPlaceResult> _selectedItemCommand;

        public SearchMapViewModel(ISearchInputService searchInputService, IUserDialogs userDialogs)
        {
            Title = "Search Location";

            _searchInputService = searchInputService;
            _userDialogs = userDialogs;
        }

        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                _searchTerm = value;
                RaisePropertyChanged(() => SearchTerm);
                // Every assignment, even of the same value, starts a Refresh that is not awaited.
                Refresh();
            }
        }

        public ObservableCollection<GeoPlaceResult> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        async void Refresh()
        {
            try
            {
                var term = SearchTerm;
                // The term needs at least four characters: "Lond" searches and "Lon" does nothing.
                // A null term throws here and goes to the catch.
                if (SearchTerm.Length > 3)
                {
                    // Each keystroke starts its own delayed search; one whose term has changed
                    // meanwhile stops, so only the last term's results fill Items.
                    await Task.Delay(3000);
                    if (term != SearchTerm) return;
                    POIRepository repository = new POIRepository();

                    var googleOSM = Task.Factory.StartNew(async () => await repository.GeocodeSearchCachedAsync(SearchTerm));

                    var foursFoursquareAndMapBox = Task.Factory
                        .StartNew(async () => await repository.PlacesSearchCachedAsync(SearchTerm));

                    List<Task> tasks = new List<Task>()
                    {
                        googleOSM,
                        foursFoursquareAndMapBox
                    };

                    // Each StartNew with an async lambda gives a task of a task, so WaitAll only
                    // waits for each lambda to reach its first await; the awaits on Result below
                    // wait for the searches themselves.
                    Task.WaitAll(tasks.ToArray());


                    Items.Clear();

                    // Geocode results go in first, so when a name clashes the geocode entry is the
                    // one kept.
                    List<GeoPlaceResult> fromGoogleOsm = await googleOSM.Result as List<GeoPlaceResult>;

                    foreach (var item in fromGoogleOsm)
                    {
                        // Names are compared lowercased, so "Central Station" and "central
                        // station" count once, even within one list, while GeoPlaceResult.Equals
                        // is case-sensitive.
                        if (!Items.Any(x => x.Name.ToLower() == item.Name.ToLower()))
                            Items.Add(item);
                    }

                    List<GeoPlaceResult> fromFoursquareMapbox = await foursFoursquareAndMapBox.Result as List<GeoPlaceResult>;

                    foreach (var item in fromFoursquareMapbox)
                    {
                        if (!Items.Any(x => x.Name.ToLower() == item.Name.ToLower()))
                            Items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported; Items stays for the next search.
                AsyncErrorHandler.HandleException(ex);
            }
        }

        public MvxCommand<GeoPlaceResult> SelectedItemCommand
        {
            get
            {
                // The command is built on first read, then reused.
                return _selectedItemCommand ?? (_selectedItemCommand = new MvxCommand<GeoPlaceResult>(ExecuteSelectedItemCommand));
            }
        }

        private void ExecuteSelectedItemCommand(GeoPlaceResult address)
        {
            // The address is always stored, but its location replaces the saved one only when both
            // coordinates are positive: lat 51.5 with lng -0.12 sets Origin and leaves
            // OriginLocation as it was.
            if (_searchInputService.IsOrigin)
            {
                _searchInputService.Origin = address;

                if (address.lat > 0 && address.lng > 0)
                {
                    _searchInputService.OriginLocation = new Location() { Lat = address.lat, Lng = address.lng };
                }
            }
            else
            {
                _searchInputService.Destination = address;

                if (address.lat > 0 && address.lng > 0)
                {
                    _searchInputService.DestinationLocation = new Location() { Lat = address.lat, Lng = address.lng };
                }
            }

            ShowViewModel<JourneyPlannerViewModel>();
        }
    }
}
