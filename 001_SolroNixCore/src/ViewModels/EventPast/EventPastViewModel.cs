/*
 * Lists past events. Load pulls fresh data through a repository and refills Items. Choosing an
 * event marks it current in the repository before the detail view model is shown.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using SolroNix.Core.Services;
using SolroNix.Core.ViewModels.Event;
using Xamarin;
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core.ViewModels.EventPast
{
    public class EventPastViewModel
        : BaseViewModel
    {
        /// <summary>
        /// Used only to mark the selected event current; Load reads through its own new instance.
        /// </summary>
        private readonly EventPastRepository _repository;
        private ObservableCollection<SolroNix.Core.Models.EventPast> _items = new ObservableCollection<Models.EventPast>();
        private SolroNix.Core.Models.EventPast _selectedItem;
        private MvxCommand<SolroNix.Core.Models.EventPast> _loadSelectedItemCommand;

        public EventPastViewModel()
        {
            _repository = new EventPastRepository();
            this.Title = "Events";
        }

        public ObservableCollection<Models.EventPast> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public Models.EventPast SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        public MvxCommand<Models.EventPast> LoadSelectedItemCommand
        {
            get
            {
                return _loadSelectedItemCommand ?? (_loadSelectedItemCommand = new MvxCommand<Models.EventPast>(async(model) =>
                {
                    await ExecuteLoadSelectedItemsCommand(model);

                }));
            }
        }

        private async Task ExecuteLoadSelectedItemsCommand(Models.EventPast theEvent)
        {
            try
            {
                // The call is waited on before ShowViewModel, so navigation happens only after the
                // current event is set. Any exception goes to AsyncErrorHandler, and navigation is
                // skipped.
                var task = _repository.SetCurrentAsync(theEvent.Id);
                task.Wait();
                ShowViewModel<EventPastDetailViewModel>();
            }
            catch(Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }

        public async Task Load()
        {
            try
            {
                var repository = new EventPastRepository();
                await repository.PullAsync();
                // Items is replaced with an empty collection before the read, so bound views first
                // go empty and then receive each event as it is added.
                Items = new ObservableCollection<SolroNix.Core.Models.EventPast>();
                var result = await repository.AllAsync();
                foreach (var item in result)
                {
                    Items.Add(item);
                }
            }
            catch(Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                // After the error handler runs, the exception is rethrown so the caller of Load
                // also sees the failure.
                throw;
            }
        }
    }
}
