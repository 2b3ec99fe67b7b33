/*
 * Backs the detail screen of an upcoming event. Load copies the event held by the in-memory
 * service into Item and builds its map location, and the link commands read Item, so Load must run
 * first. The commands open the event's web links in a browser, move to the ticket screen, or scan
 * a barcode and register it as a checkpoint. SelectedFormat writes into the shared default barcode
 * read configuration, so the choice applies to every later read that uses that default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.BarCodes;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.WebBrowser;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using SolroNix.Core.ViewModels.Event;
using Xamarin;
using Cirrious.MvvmCross.ViewModels;
using Acr.UserDialogs;
using SolroNix.Core.Services;
using Cirrious.CrossCore;
using System.Net.Http;
using System.Collections.Generic;

namespace SolroNix.Core.ViewModels.Event
{
    public class EventUpcomingDetailViewModel
        : BaseViewModel
    {
        private readonly IBarCodes _barcodeService;
        private readonly IMvxWebBrowserTask _webBrowserTask;
        private readonly IUserDialogs _userDialogService;
        private readonly IInMemoryService _inMemoryService;
        private EventDto _item;
        private EventLocation _eventLocation;
        private MvxCommand _navigateWebsiteUrlCommand;
        private MvxCommand _navigateFacebookCommand;
        private MvxCommand _navigateEventCommand;
        private MvxCommand _navigateTicketCommand;
        private string _selectedFormat;
        public EventUpcomingDetailViewModel(IMvxWebBrowserTask webBrowserTask, IBarCodes barcodeService, IUserDialogs userDialogService, IInMemoryService inMemoryService)
        {
            _webBrowserTask = webBrowserTask;
            _barcodeService = barcodeService;
            _userDialogService = userDialogService;
            _inMemoryService = inMemoryService;

            // The picker list is every BarCodeFormat name with "Any" at index 0. Setting
            // SelectedFormat here runs the full setter, because the field starts null and so
            // differs from "Any", and that clears the default read formats.
            var names = Enum.GetNames(typeof(BarCodeFormat)).ToList();
            names.Insert(0, "Any");
            this.Formats = names;
            this.SelectedFormat = "Any";
        }

        public EventDto Item
        {
            get { return _item; }
            set
            {
                _item = value;
                RaisePropertyChanged(() => Item);
            }
        }

        public EventLocation EventLocation
        {
            get { return _eventLocation; }
            set
            {
                _eventLocation = value;
                RaisePropertyChanged(() => EventLocation);
            }
        }

        public MvxCommand NavigateWebsiteUrlCommand
        {
            get { return _navigateWebsiteUrlCommand ?? (_navigateWebsiteUrlCommand = new MvxCommand(ExecuteNavigateWebsiteUrlCommand)); }
        }

        private void ExecuteNavigateWebsiteUrlCommand()
        {
            var uri = Item.WebsiteUrl.ToLower().Contains("http://") || Item.WebsiteUrl.ToLower().Contains("https://") ? Item.WebsiteUrl : "http://" + Item.WebsiteUrl;
            _webBrowserTask.ShowWebPage(uri);
        }

        public MvxCommand NavigateFacebookCommand
        {
            get { return _navigateFacebookCommand ?? (_navigateFacebookCommand = new MvxCommand(ExecuteNavigateFacebookCommand)); }
        }

        private void ExecuteNavigateFacebookCommand()
        {
            var uri = Item.FacebookUrl.ToLower().Contains("http://") || Item.FacebookUrl.ToLower().Contains("https://") ? Item.FacebookUrl : "http://" + Item.FacebookUrl;
            _webBrowserTask.ShowWebPage(uri);
        }

        public MvxCommand NavigatEventCommand
        {
            get { return _navigateEventCommand ?? (_navigateEventCommand = new MvxCommand(ExecuteNavigateEventCommand)); }
        }

        private void ExecuteNavigateEventCommand()
        {
            var uri = Item.RegistrationUrl.ToLower().Contains("http://") || Item.RegistrationUrl.ToLower().Contains("https://") ? Item.RegistrationUrl : "http://" + Item.RegistrationUrl;
            _webBrowserTask.ShowWebPage(uri);
        }

        public MvxCommand NavigateTicketCommand
        {
            get
            {
                return _navigateTicketCommand ?? (_navigateTicketCommand = new MvxCommand(ExecuteNavigateTicketCommand));
            }
        }

        private void ExecuteNavigateTicketCommand()
        {
            ShowViewModel<TicketViewModel>();
        }

        /// <summary>
        /// A new command is built on each read of this property. A failed read only shows an alert.
        /// A successful read shows the loading mask, then either hands a non-empty code to
        /// RegisterToCheckPoint, which hides the mask, or hides the mask here and shows an alert.
        /// </summary>
        public IMvxCommand ScanCheckPointCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    var result = await _barcodeService.Read();
                    if (result.Success)
                    {
                        _userDialogService.ShowLoading("Saving checkpoint...", MaskType.Clear);
                        if (!string.IsNullOrEmpty(result.Code))
                        {
                            string referenceCode = result.Code;
                            await RegisterToCheckPoint(referenceCode);
                        }
                        else
                        {
                            _userDialogService.HideLoading();
                            _userDialogService.Alert("Failed to get barcode");
                        }
                    }
                    else
                        _userDialogService.Alert("Failed to get barcode");
                });
            }
        }

        /// <summary>
        /// The in-memory service must already hold an event; if it holds null, reading the
        /// coordinates on the next line throws.
        /// </summary>
        public void Load()
        {
            Item = _inMemoryService.EventDto;
            EventLocation = new EventLocation(Item.LocationLatitude, Item.LocationLongitude);
        }

        public IList<string> Formats { get; private set; }

        public string SelectedFormat
        {
            get { return _selectedFormat; }
            set
            {
                if (_selectedFormat == value)
                {
                    return;
                }
                _selectedFormat = value;
                // The default list is cleared on every change of value, so it is empty for "Any"
                // and holds exactly one format otherwise.
                BarCodeReadConfiguration.Default.Formats.Clear();

                if (value != "Any")
                {
                    // Enum.Parse throws for any name that is not a BarCodeFormat member, so values
                    // should come from Formats.
                    var format = (BarCodeFormat)Enum.Parse(typeof(BarCodeFormat), value);
                    BarCodeReadConfiguration.Default.Formats.Add(format);
                }
                RaisePropertyChanged(() => this.SelectedFormat);
            }
        }

        /// <summary>
        /// Posts Settings.AuthUsername as userId and the scanned code as checkPointId to the
        /// "CheckPoint" API, which answers true or false. The mask opened by the scan command is
        /// hidden on every path before a success or failure toast.
        /// </summary>
        public async Task RegisterToCheckPoint(string referenceCode)
        {
            try
            {
                var azureSevice = Mvx.Resolve<IAzureService>();
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("userId", Settings.AuthUsername);
                parameters.Add("checkPointId", referenceCode);
                var isSaved = await azureSevice.Client.InvokeApiAsync<bool>("CheckPoint", HttpMethod.Post, parameters);
                _userDialogService.HideLoading();
                if(isSaved)
                    _userDialogService.Toast("CheckPoint Scan Success", 3, null, MaskType.Black);
                else
                    _userDialogService.Toast("CheckPoint Scan Failed", 3, null, MaskType.Black);
            }
            catch(Exception ex)
            {
                // Any exception, including one from resolving the service, ends as the same failed
                // toast and is not rethrown.
                _userDialogService.HideLoading();
                _userDialogService.Toast("CheckPoint Scan Failed", 3, null, MaskType.Black);
            }
        }
    }
}
