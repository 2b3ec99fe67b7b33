/*
 * Loads inbound bus routes into the bound Items collection and opens the stop list when a route is
 * picked. LoadItemsCommand pulls the route repository and lists every inbound route by title,
 * while Load first reads the current operator and keeps only that operator's inbound routes. Both
 * paths clear Items and then refill it from a sorted list. Selecting a route stores its Id as
 * current in BusRouteRepository, waits for that to finish, and then shows BusStopsViewModel. Both
 * commands are built on first access and cached, so the view always binds the same instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Repositories.Bus;
using SolroNix.Core.Models;
using SolroNix.Core.Services;

namespace SolroNix.Core.ViewModels.BusRoute
{
    public class BusRoutesInboundViewModel : BaseViewModel
    {
        private MvxCommand _loadItemsCommand;
        private MvxCommand<Models.BusRoute> _loadSelectedItemCommand;

        private ObservableCollection<Models.BusRoute> _items = new ObservableCollection<Models.BusRoute>();
        public BusRoutesInboundViewModel()
        {
            Title = "Bus Routes";
        }
        public ObservableCollection<Models.BusRoute> Items
        {
            get { return _items; }
            set { _items = value; RaisePropertyChanged(() => Items); }
        }

        public MvxCommand LoadItemsCommand
        {
            get { return _loadItemsCommand ?? (_loadItemsCommand = new MvxCommand(async () => await ExecuteLoadItemsCommand())); }
        }

        async Task ExecuteLoadItemsCommand()
        {
            // Returns at once while IsBusy is set, leaving Items unchanged.
            if (IsBusy) return;

            try
            {
                BusOperatorRepository ob = new BusOperatorRepository();

                // load the RouteRepo
                BusRouteRepository br = new BusRouteRepository();
                // The pull finishes before Items is cleared and read again.
                await br.PullAsync();

                Items.Clear();
                var busRoutes = await br.AllAsync();
                // ToList fixes the filtered, title-sorted result before Items is refilled.
                var SelectedBusRoutes = busRoutes.Where(x => x.IsInbound).OrderBy(x => x.Title).ToList();

                // add new items
                foreach (var item in SelectedBusRoutes)
                    Items.Add(item);
            }
            catch (Exception ex)
            {
                // Errors are passed to AsyncErrorHandler and swallowed, so Items may stay empty
                // after the Clear above.
                AsyncErrorHandler.HandleException(ex);
            }
        }

        public MvxCommand<Models.BusRoute> LoadSelectedItemCommand
        {
            get { return _loadSelectedItemCommand ?? (_loadSelectedItemCommand = new MvxCommand<Models.BusRoute>(ExecuteLoadSelectedItemsCommand)); }
        }

        private void ExecuteLoadSelectedItemsCommand(Models.BusRoute theItem)
        {
            // set current BusRoute
            BusRouteRepository br = new BusRouteRepository();
            var t = br.SetCurrentAsync(theItem.Id);
            // Wait blocks until the current route is stored, so it is set before navigation
            // happens.
            t.Wait();

            //navigate to bus stop list
            ShowViewModel<BusStopsViewModel>();
        }

        public async Task Load()
        {
            try
            {
                Items.Clear();

                BusOperatorRepository ob = new BusOperatorRepository();
                var busOperator = await ob.GetCurrentAsync();
                // With no current operator the method returns, and Items stays empty from the
                // Clear above.
                if (busOperator == null) return;

                // load the RouteRepo
                BusRouteRepository br = new BusRouteRepository();
                await br.PullAsync();

                //busRoute is matched with Operator.Id
                var busRoutes = await br.AllAsync();
                // A route is kept only when IsInbound is true and its OperatorId equals the
                // current operator's Id.
                var SelectedBusRoutes = busRoutes.Where(x => x.IsInbound && x.OperatorId == busOperator.Id).OrderBy(x => x.Title).ToList();

                // add new items
                foreach (var item in SelectedBusRoutes)
                    Items.Add(item);
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                // Unlike the command path, this rethrows, so a caller that awaits Load sees the
                // failure.
                throw;
            }
        }
    }
}
