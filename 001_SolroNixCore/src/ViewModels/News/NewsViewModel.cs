/*
 * Fills a bindable news collection and handles the selection of a news item. Every load path
 * creates a new NewsRepository, awaits PullAsync to refresh it, then copies AllAsync results into
 * Items. Load and Reload show a loading dialog during the pull and replace Items with a new
 * collection. LoadItemsCommand instead clears and refills the existing collection without a
 * dialog. Selecting an item stores its Id as current before navigating to NewsDetailViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Repositories.News;
using SolroNix.Core.Services;


namespace SolroNix.Core.ViewModels.News
{
    public class NewsViewModel : BaseViewModel
    {
        private readonly IUserDialogs _userDialogService;
        private ObservableCollection<Models.News> _items = new ObservableCollection<Models.News>();
        public NewsViewModel()
        {
            Title = "News & Highlights";

            _userDialogService = Mvx.Resolve<IUserDialogs>();
        }

        public ObservableCollection<Models.News> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        private MvxCommand _loadItemsCommand;

        public MvxCommand LoadItemsCommand
        {
            get
            {
                // The command is created on first read and cached, so bindings get the same
                // instance every time.
                return _loadItemsCommand ??
                       (_loadItemsCommand = new MvxCommand(async () => { await ExecuteLoadItemsCommand(); }));
            }
        }
        private async Task ExecuteLoadItemsCommand()
        {
            try
            {

                if (IsBusy)
                {
                    return;
                }
                var NewsTask = new NewsRepository();
                await NewsTask.PullAsync();
                // Clearing in place keeps the same collection instance, so bound views get clear
                // and add notifications instead of a property change.
                Items.Clear();
                foreach (var item in await NewsTask.AllAsync())
                {
                    Items.Add(item);
                }
            }
            catch (Exception e)
            {
                AsyncErrorHandler.HandleException(e);
            }
        }
        public async Task Load()
        {
            try
            {
                // The loading indicator is hidden after the pull, or in the catch if PullAsync
                // throws.
                _userDialogService.ShowLoading("Loading...");
                var NewsTask = new NewsRepository();
                await NewsTask.PullAsync();
                _userDialogService.HideLoading();

                // Assigning through the setter raises PropertyChanged for the new, empty
                // collection. Each later Add then notifies through the collection itself.
                Items = new ObservableCollection<Models.News>();
                foreach (var item in await NewsTask.AllAsync())
                {
                    Items.Add(item);
                }

            }
            catch (Exception e)
            {
                _userDialogService.HideLoading();
                AsyncErrorHandler.HandleException(e);
                // The exception is rethrown after the dialog is hidden and the error is handled,
                // so an awaiting caller still sees the failure.
                throw;
            }
        }
        /// <summary>
        /// Runs the same sequence as Load: show the dialog, pull, hide the dialog, then rebuild
        /// Items with the same rethrow on error.
        /// </summary>
        public async Task Reload()
        {
            try
            {
                _userDialogService.ShowLoading("Loading...");
                var NewsTask = new NewsRepository();
                await NewsTask.PullAsync();
                _userDialogService.HideLoading();

                Items = new ObservableCollection<Models.News>();
                foreach (var item in await NewsTask.AllAsync())
                {
                    Items.Add(item);
                }

            }
            catch (Exception e)
            {
                _userDialogService.HideLoading();
                AsyncErrorHandler.HandleException(e);
                throw;
            }
        }
        private MvxCommand<Models.News> _loadSelectedItemCommand;
        public MvxCommand<Models.News> LoadSelectedItemCommand
        {
            get
            {
                return _loadSelectedItemCommand ??
                       (_loadSelectedItemCommand = new MvxCommand<Models.News>(async (Models.News model) => { await ExecuteLoadSelectedItemsCommand(model); }));
            }
        }
        private async Task ExecuteLoadSelectedItemsCommand(Models.News theItem)
        {

            try
            {
                var newsRepo = new NewsRepository();
                // The current item is set and awaited before navigation, so the repository holds
                // the selection when NewsDetailViewModel is shown. A null theItem throws here and
                // is caught below.
                await newsRepo.SetCurrentAsync(theItem.Id);

                ShowViewModel<NewsDetailViewModel>();
            }
            catch (Exception e)
            {
                // Every failure is logged through AsyncErrorHandler; the command that runs this
                // has no caller to take it.
                AsyncErrorHandler.HandleException(e);
            }
        }
    }
}
