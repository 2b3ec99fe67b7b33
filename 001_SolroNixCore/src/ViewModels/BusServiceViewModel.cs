/*
 * Builds a bus service screen from two child view models, both created through the MvvmCross IoC
 * container in the constructor so their dependencies get resolved. The two child classes declare
 * no members of their own.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core.ViewModels
{
    public class BusServiceRouteViewModel
        : BaseViewModel
    {

    }
    public class BusServiceNearByViewModel
        : BaseViewModel
    {

    }
    public class BusServiceViewModel
        : BaseViewModel
    {
        public BusServiceViewModel()
        {
            BusServiceNearByViewModel = Mvx.IocConstruct<BusServiceNearByViewModel>();
            BusServiceRouteViewModel = Mvx.IocConstruct<BusServiceRouteViewModel>();
        }

        public BusServiceNearByViewModel BusServiceNearByViewModel { get; private set; }

        public BusServiceRouteViewModel BusServiceRouteViewModel { get; private set; }
    }
}
