/*
 * Builds the pages of the Nearby and Routes bus tabs. Each call makes a new fragment and a new
 * view model from the container, and pairs them through the base adapter's Page.
 */
namespace SolroNix.Droid.Adapters
{
    using Android.Support.V4.App;

    using Cirrious.CrossCore;

    using SolroNix.Core.ViewModels;
    using SolroNix.Droid.Views.Bus;

    /// <summary>
    /// The bus service tabs: nearby services on a map and the route page.
    /// </summary>
    public class BusServiceTabAdapter : BaseTabAdapter
    {
        public BusServiceTabAdapter(FragmentManager fragmentManager)
            : base(fragmentManager, "Nearby", "Routes")
        {
        }

        public override Fragment GetItem(int position)
        {
            // Any position other than 0 falls through to the routes page.
            if (position == 0)
            {
                return Page(new BusServiceNearByView(), Mvx.IocConstruct<BusServiceNearByViewModel>());
            }

            return Page(new BusServiceRouteView(), Mvx.IocConstruct<BusServiceRouteViewModel>());
        }
    }
}
