/*
 * Backs a searchable list of bus routes. Load fills Items with inbound routes only, and Reload
 * first drops a cached entry before loading. Each assignment to SearchTerm runs a filter over all
 * routes, matching stop titles, stop codes or route titles, and then announces the finished search
 * through the messenger. Selecting a route puts it into a shared in-memory service and then
 * navigates to the stops view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Akavache;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories.Bus;
using SolroNix.Core.Services;

namespace SolroNix.Core.ViewModels.BusRoute
{
    public class BusOperatorsViewModel : BaseViewModel
    {
        private readonly BusRouteRepository _repository;
        private readonly IMvxMessenger _messenger;
        private readonly IUserDialogs _userDialogs;
        private string _searchTerm;

        public BusOperatorsViewModel()
        {
            Title = "Bus Services";
            _repository = new BusRouteRepository();
            _messenger = Mvx.Resolve<IMvxMessenger>();
            _userDialogs = Mvx.Resolve<IUserDialogs>();
        }

        /// <summary>
        /// Load and Refresh clear and refill this same collection instead of assigning a new one,
        /// so bound views see collection-change events and not this setter's notification.
        /// </summary>
        private ObservableCollection<BusRouteDto> _items = new ObservableCollection<BusRouteDto>();
        public ObservableCollection<BusRouteDto> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public async Task Load()
        {
            IList<BusRouteDto> result = await _repository.GetAllAsync();
            Items.Clear();

            // For example, a route with OperatorDisplayOrder 1 comes before one with 2 whatever
            // their titles, and equal orders fall back to alphabetical title.
            var sortedList =
                result.Where(x => x.IsInbound)
                    .OrderBy(x => x.OperatorDisplayOrder)
                    .ThenBy(x => x.Title)
                    .ToList();

            foreach (var theItem in sortedList) Items.Add(theItem);
        }

        public async Task Reload()
        {
            var key = "busroutes";
            // Removes the locally cached route list stored under this key before loading again.
            Akavache.BlobCache.LocalMachine.InvalidateObject<IList<BusRouteDto>>(key);

            await Load();
        }

        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                _searchTerm = value;
                RaisePropertyChanged(() => SearchTerm);

                // Each change to the term starts a fresh filter without awaiting it, so several
                // searches can run at once; only the one for the current term fills Items.
                Refresh();
            }
        }

        private async void Refresh()
        {
            try
            {
                // A null term throws here, and the catch then reports it.
                string searchTerm = SearchTerm.ToLower();

                IList<BusRouteDto> result = await _repository.GetAllAsync();
                // A search whose term was changed meanwhile leaves Items to the newer search.
                if (searchTerm != SearchTerm.ToLower()) return;

                // A blank or whitespace-only term skips filtering, so the repository's full result
                // is shown in the order it was returned.
                if (searchTerm.Trim().Length > 0)
                {
                    // Matching is a case-insensitive substring test on the untrimmed term: "cen"
                    // matches a stop titled "Central", a stop code containing "cen", or such a
                    // route title. Matches are then ordered by operator name, then title.
                    result =
                        result.Where(
                            x =>
                                x.BusStops.Any(s => s.Title.ToLower().Contains(searchTerm))
                                || x.BusStops.Any(s => s.Code.ToLower().Contains(searchTerm))
                                || x.Title.ToLower().Contains(searchTerm))
                            .OrderBy(x => x.OperatorName)
                            .ThenBy(x => x.Title)
                            .ToList();
                }

                Items.Clear();
                var sortedList = result as List<BusRouteDto>;

                foreach (var theItem in sortedList) Items.Add(theItem);

                // Subscribers hear of the search only after Items has been refilled.
                _messenger.Publish(new SearchBusRouteMessage(this));
            }
            catch (Exception ex)
            {
                // Because the method is async void, exceptions can't reach the setter that started
                // it, so they are handed to the shared async error handler here.
                AsyncErrorHandler.HandleException(ex);
            }
        }

        private MvxCommand<BusRouteDto> _loadSelectedItemCommand;
        public MvxCommand<BusRouteDto> LoadSelectedItemCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                _loadSelectedItemCommand = _loadSelectedItemCommand ??
                                           new MvxCommand<BusRouteDto>(ExecuteLoadSelectedItemsCommand);
                return _loadSelectedItemCommand;
            }
        }

        private void ExecuteLoadSelectedItemsCommand(BusRouteDto theItem)
        {
            var inMemoryService = Mvx.Resolve<IInMemoryService>();
            // The chosen route is handed over through the shared service and not as a navigation
            // parameter, so it has to be set before ShowViewModel runs.
            inMemoryService.BusRouteDto = theItem;

            ShowViewModel<BusStopsViewModel>();
        }
    }
}
