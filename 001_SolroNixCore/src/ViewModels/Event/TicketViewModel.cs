/*
 * Loads the current upcoming event through EventUpcomingRepository and unpacks its Tickets string
 * into TicketWrapper rows bound to Items. Choosing a row opens TicketDetailViewModel with that
 * row's reference code. Load must be called for the list to fill, and each call clears and refills
 * the same collection.
 */
using Acr.UserDialogs;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories;
using SolroNix.Core.Services;

namespace SolroNix.Core.ViewModels.Event
{
    /// <summary>
    /// One display row: the ticket's reference code and its registration time already formatted as
    /// text, left null when the time could not be parsed.
    /// </summary>
    public class TicketWrapper
    {
        public string ReferenceCode { get; set; }
        public string RegistrationDateTime { get;  set; }
    }

    public class TicketViewModel : BaseViewModel
    {

        #region Fields

        private readonly EventUpcomingRepository _repository;
        private MvxCommand<TicketWrapper> _loadSelectedItemCommand;

        private ObservableCollection<TicketWrapper> _items = new ObservableCollection<TicketWrapper>();

        #endregion

        #region Constructor

        public TicketViewModel()
		{
            _repository = new EventUpcomingRepository();
		} 

		#endregion

		#region Properties
 
        public ObservableCollection<TicketWrapper> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }
        #endregion

        #region Function 
        /// <summary>
        /// async void, so exceptions here are not observed by any caller and are reported here; the
        /// loading dialog stays open until the fetch finishes.
        /// </summary>
        async public void Load()
        {
            var userDialogs = Mvx.Resolve<IUserDialogs>();
            try
            {
                // The loading dialog is closed when the using block ends, whether the fetch
                // succeeds or throws.
                using (userDialogs.Loading(null, null, null, true))
                {
                    var item = await _repository.GetCurrentAsync();
                    // With no current event, the existing rows and Title stay as they were.
                    if (item != null)
                    {
                        if (Items == null)
                        {
                            Items = new ObservableCollection<TicketWrapper>();
                        }
                        Items.Clear();

                        Title = item.Title;

                        // Tickets packs entries separated by '|', and each entry holds a reference
                        // code and a time separated by ';'. Empty pieces are dropped, so "A;;B"
                        // still yields the two parts A and B, while "A" or "A;B;C" fail the length
                        // check and are skipped.
                        var readTickets = item.Tickets.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var str in readTickets)
                        {
                            var ticket = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            if (ticket.Length == 2)
                            {
                                var wrapper = new TicketWrapper();
                                wrapper.ReferenceCode = ticket[0];

                                DateTime parsedDateTime;
                                // A time that fails to parse still adds the row, just with no
                                // registration text; in the output format, '/' becomes the current
                                // culture's date separator.
                                if (DateTime.TryParse( ticket[1], out parsedDateTime))
                                {
                                    wrapper.RegistrationDateTime = parsedDateTime.ToString("dd/MM/yyyy HH:mm");
                                }
                                Items.Add(wrapper);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        } 

        public MvxCommand<TicketWrapper> SelectItemCommand
        {
            // The command is created on first access and the same instance is returned afterwards.
            get { return _loadSelectedItemCommand ?? (_loadSelectedItemCommand = new MvxCommand<TicketWrapper>(ExecuteLoadSelectedItemsCommand)); }
        }

        private void ExecuteLoadSelectedItemsCommand(TicketWrapper ticket)
        {
            // The anonymous property name must match Init's referenceCode parameter for MvvmCross
            // to pass the value through.
            ShowViewModel<TicketDetailViewModel>(new { referenceCode = ticket.ReferenceCode });
        }

        #endregion

    }
}
