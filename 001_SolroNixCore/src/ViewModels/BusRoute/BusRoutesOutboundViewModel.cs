/*
 * Loads bus routes through a local repository and shows only those not marked inbound, sorted by
 * operator name, in a bindable collection. Selecting a route stores its id as current in the
 * repository and then navigates to the stops view model. Both commands are created on first access
 * and then reused. Errors from either path go to AsyncErrorHandler and do not reach the view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories.Bus;
using SolroNix.Core.Services;

namespace SolroNix.Core.ViewModels.BusRoute
{
    public class BusRoutesOutboundViewModel
        : BaseViewModel
    {
        /// <summary>
        /// Starts empty so bindings have a list before any load. A load clears and refills this
        /// same instance instead of replacing it, so the Items setter's notification never fires
        /// during a load.
        /// </summary>
        ObservableCollection<Models.BusRoute> _items = new ObservableCollection<Models.BusRoute>();
        public BusRoutesOutboundViewModel()
        {
            Title = "Bus Services";
        }

        public ObservableCollection<SolroNix.Core.Models.BusRoute> Items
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

        MvxCommand _loadItemsCommand;
        public MvxCommand LoadItemsCommand
        {
            get
            {
                return _loadItemsCommand ??
                       (_loadItemsCommand = new MvxCommand(async () => { await ExecuteLoadItemsCommand(); }));
            }
        }

        async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // While IsBusy is set, a load returns at once and leaves the current items in
                // place.
                if (IsBusy)
                    return;

                var sqlite = new BusRouteRepository();
                // The pull is awaited before the list is cleared. If the pull throws, the catch
                // runs first and the old items stay shown.
                await sqlite.PullAsync();
                Items.Clear();
                var items = await sqlite.AllAsync();
                // Example: route A (inbound), route B (operator "Zed") and route C (operator
                // "Ace") are shown as C, then B.
                foreach (var i in items.Where(x => !x.IsInbound).OrderBy(x => x.OperatorName).ToList())
                {
                    Items.Add(i);
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }

        MvxCommand<Models.BusRoute> _loadSelectedItemCommand;
        public MvxCommand<Models.BusRoute> LoadSelectedItemCommand
        {
            get
            {
                return _loadSelectedItemCommand ??
                       (_loadSelectedItemCommand = new MvxCommand<Models.BusRoute>(async (model) => { await ExecuteLoadSelectedItemsCommand(model); }));
            }
        }

        async Task ExecuteLoadSelectedItemsCommand(Models.BusRoute theItem)
        {
            try
            {
                var sqlite = new BusRouteRepository();
                // The wait blocks until the id is stored, so navigation happens only after that. A
                // failed store, or a null item, skips navigation and goes to the handler.
                sqlite.SetCurrentAsync(theItem.Id).Wait();
                ShowViewModel<BusStopsViewModel>();
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }
    }

    /// <summary>
    /// A messenger message that carries nothing but its sender.
    /// </summary>
    public class RouteReadyMessage
        : MvxMessage
    {
        public RouteReadyMessage(object sender) : base(sender)
        {
        }
    }
}
