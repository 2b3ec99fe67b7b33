/*
 * Shows one bus stop on a map. The constructor gives BusStop fixed starting coordinates.
 * LoadCommand reads the repository's current stop and copies its code, title and coordinates into
 * that wrapper and into Title.
 */
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.Repositories.Bus;


// displays a single busStop on map
namespace SolroNix.Core.ViewModels.BusRoute
{
    public class BusStopMapViewModel : BaseViewModel
    {
        private BusStopWrapper _busStop;

        private MvxCommand _loadCommand;

        public BusStopMapViewModel()
        {
            BusStop = new BusStopWrapper();
            BusStop.Location = new Location() { Lat = 1.4626171, Lng = 103.7630886 };
        }


        public BusStopWrapper BusStop
        {
            get { return _busStop; }
            set { _busStop = value; RaisePropertyChanged(() => BusStop); }
        }


        public MvxCommand LoadCommand
        {
            get { return _loadCommand ?? (_loadCommand = new MvxCommand(ExecuteLoadCommand)); }
        }


        private void ExecuteLoadCommand()
        {


            // load the current bus stop
            BusStopRepository br = new BusStopRepository();
            var t = br.GetCurrentAsync();
            // Blocks the calling thread until the current stop has been read.
            t.Wait();

            Models.BusStop s = t.Result;
            // The existing wrapper is updated in place, so BusStop's own setter is not called
            // here.
            BusStop.Code = s.Code;
            BusStop.Address = s.Title;
            BusStop.Location = new Location() { Lat = s.Latitude, Lng = s.Longitude };

            this.Title = s.Title;

        }
    }
}
