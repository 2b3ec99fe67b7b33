/*
 * Shows a single news item. Running LoadItemsCommand fetches the current item from NewsRepository,
 * stores it in Item and copies its Title into the page title. The constructor loads nothing, so
 * the view must run the command before Item is filled.
 */
using System.Threading.Tasks;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Repositories.News;
using SolroNix.Core.Services;

namespace SolroNix.Core.ViewModels.News
{
    public class NewsDetailViewModel : BaseViewModel
    {
        private MvxCommand _loadItemsCommand;

        public NewsDetailViewModel()
        {
        }

        private Models.News _item;

        public Models.News Item
        {
            get { return _item; }
            set { _item = value; RaisePropertyChanged(() => Item); }
        }

        public MvxCommand LoadItemsCommand
        {
            get
            {
                // The command is built on first read and reused afterwards.
                return _loadItemsCommand ?? (_loadItemsCommand = new MvxCommand(async () =>
                {
                    await ExecuteLoadItemsCommand();
                }));
            }
        }

        private async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // The load runs only while IsBusy is false; this method reads the flag but never
                // sets it.
                if (!IsBusy)
                {
                    var dataRepository = new NewsRepository();
                    Models.News item = await dataRepository.GetCurrentAsync();

                    Item = item;
                    // Throws if the repository returned null; the catch reports it.
                    Title = Item.Title;
                }
            }
            catch (System.Exception exception)
            {
                AsyncErrorHandler.HandleException(exception);
            }
        }
    }
}
