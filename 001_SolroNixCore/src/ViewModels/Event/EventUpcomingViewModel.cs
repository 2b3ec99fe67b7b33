/*
 * Lists upcoming events and opens the detail screen for a chosen one. Load and Reload each fetch
 * events through EventUpcomingRepository, await PullAsync, and then rebuild Items from scratch;
 * only Load shows a loading indicator while it works. Picking an event stores its DTO in the
 * shared IInMemoryService and marks that event current in the repository before
 * EventUpcomingDetailViewModel is shown.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using SolroNix.Core.Services;

namespace SolroNix.Core.ViewModels.Event
{
    public class EventUpcomingViewModel : BaseViewModel
    {
        private readonly EventUpcomingRepository _repository;
        private readonly IUserDialogs _userDialogs;

        public EventUpcomingViewModel(IUserDialogs userDialogs)
        {
            _repository = new EventUpcomingRepository();
            _userDialogs = userDialogs;
            Title = "Events";
        }

        private ObservableCollection<EventDto> _items = new ObservableCollection<EventDto>();
        public ObservableCollection<EventDto> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        Models.Event _selectedItem;

        /// <summary>
        /// This property is typed as Models.Event, while Items holds EventDto; nothing in this
        /// class sets it from the list.
        /// </summary>
        public Models.Event SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        private MvxCommand<EventDto> _loadSelectedItemCommand;
        public MvxCommand<EventDto> LoadSelectedItemCommand
        {
            get
            {
                return _loadSelectedItemCommand ??
                (_loadSelectedItemCommand = new MvxCommand<EventDto>(ExecuteLoadSelectedItemsCommand));
            }
        }

        void ExecuteLoadSelectedItemsCommand(EventDto theEvent)
        {
            var inMemoryService = Mvx.Resolve<IInMemoryService>();
            inMemoryService.EventDto = theEvent;   
            // TicketViewModel reads the current row of the Event table.
            _repository.SetCurrentAsync(theEvent.Id).Wait();
            ShowViewModel<EventUpcomingDetailViewModel>();
        }

        public async Task Load()
        {
            try
            {
                // If the fetch throws, the catch hides the loading indicator.
                _userDialogs.ShowLoading("Loading...");
                // The event list is read before PullAsync is awaited, and Items is filled only
                // after both calls have finished.
                var items = await _repository.GetUpcomingEvents();
                await _repository.PullAsync();
                _userDialogs.HideLoading();
                // A fresh collection replaces the old one and raises the Items change, then each
                // event is added to it, so old rows are never mixed with new ones.
                Items = new ObservableCollection<EventDto>();

                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (System.Exception ex)
            {
                _userDialogs.HideLoading();
                AsyncErrorHandler.HandleException(ex);
                // The exception is rethrown after handling, so callers that await Load also see
                // the failure.
                throw;
            }
        }

        /// <summary>
        /// Performs the same refresh as Load, but calls ReloadUpcomingEvents and shows no loading
        /// indicator.
        /// </summary>
        public async Task Reload()
        {
            try
            {
                var items = await _repository.ReloadUpcomingEvents();
                await _repository.PullAsync();

                Items = new ObservableCollection<EventDto>();

                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (System.Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                // The exception is rethrown for the same reason as in Load, so an awaiting caller
                // learns that the reload failed.
                throw;
            }
        }
    }
}
