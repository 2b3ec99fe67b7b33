/*
 * Shows one past event. The load command reads the current past event from the local repository
 * into Item. The website command opens that item's URL through the injected platform browser task.
 * Both commands are created on first access and then reused.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using Cirrious.MvvmCross.Plugins.WebBrowser;

namespace SolroNix.Core.ViewModels.Event
{
    public class EventPastDetailViewModel
        : BaseViewModel
    {
        readonly IMvxWebBrowserTask _webBrowserTask;
        public EventPastDetailViewModel(IMvxWebBrowserTask webBrowserTask)
        {
            _webBrowserTask = webBrowserTask;
        }

        Models.EventPast _item;
        public Models.EventPast Item
        {
            get { return _item; }
            set
            {
                _item = value;
                RaisePropertyChanged(() => Item);
            }
        }

        MvxCommand _navigateWebsiteUrlCommand;
        public MvxCommand NavigateWebsiteUrlCommand
        {
            get
            {
                return _navigateWebsiteUrlCommand ??
                       (_navigateWebsiteUrlCommand =
                           new MvxCommand(ExecuteNavigateWebsiteUrlCommand));
            }
        }

        void ExecuteNavigateWebsiteUrlCommand()
        {
            // Reads Item at call time, so it relies on a load or an assignment having set Item
            // first.
            _webBrowserTask.ShowWebPage(Item.WebsiteUrl);
        }

        MvxCommand _loadCommand;
        public MvxCommand LoadCommand
        {
            get
            {
                return _loadCommand ??
                       (_loadCommand = new MvxCommand(ExecuteLoadCommand));
            }
        }

        /// <summary>
        /// Because this is async void, the command cannot await it. Item is assigned, and its
        /// change notification raised, only when GetCurrentAsync completes.
        /// </summary>
        async void ExecuteLoadCommand()
        {
            var sqlite = new EventPastRepository();
            Item = await sqlite.GetCurrentAsync();
        }
    }
}
