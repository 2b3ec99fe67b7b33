/*
 * Shows the stops of the route held in IInMemoryService. Load copies that route into Item and
 * Title and refills Items with its BusStops. It then publishes a RouteReadyMessage through the
 * injected messenger so that subscribers can show the stops on a map. NavigationUpCommand opens
 * BusOperatorsViewModel.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Models;
using SolroNix.Core.Repositories.Bus;
using Cirrious.CrossCore;
using SolroNix.Core.Services;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace SolroNix.Core.ViewModels.BusRoute
{
    public class BusStopsViewModel : BaseViewModel
    {
        private Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger _messenger;
        public BusStopsViewModel(Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        private BusRouteDto _item;

        private MvxCommand _navigationUpCommand;

        private ObservableCollection<BusStop> _items = new ObservableCollection<BusStop>();

        public BusRouteDto Item
        {
            get { return _item; }
            set { _item = value; RaisePropertyChanged(() => Item); }
        }

        public ObservableCollection<BusStop> Items
        {
            get { return _items; }
            set { _items = value; RaisePropertyChanged(() => Items); }
        }

        /// <summary>
        /// Callers cannot await this async void method. Any exception, such as a missing route
        /// making item.Title throw, is caught below and sent to AsyncErrorHandler.
        /// </summary>
        public async void Load()
        {
            try
            {
                var inMemory = Mvx.Resolve<IInMemoryService>();

                // load the item from memory
                var item = inMemory.BusRouteDto;

                // set the bound items
                Item = item;
                Title = item.Title;

                // update the stops
                Items.Clear();
                // Stops are added in their order in BusStops.
                foreach (var busStop in item.BusStops)
                {
                    Items.Add(busStop);
                }

                //display the stops on the map
                _messenger.Publish<RouteReadyMessage>(new RouteReadyMessage(this));
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }

        public MvxCommand NavigationUpCommand
        {
            get { return _navigationUpCommand ?? (_navigationUpCommand = new MvxCommand(ExecuteNavigationUpCommand)); }
        }

        private void ExecuteNavigationUpCommand()
        {
            //When the user touches the back button, navigate back to the root of the navigation stack:
            ShowViewModel<BusOperatorsViewModel>();
        }

    }
}
