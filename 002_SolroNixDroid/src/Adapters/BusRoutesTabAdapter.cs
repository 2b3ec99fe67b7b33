namespace SolroNix.Droid.Adapters
{
    using Android.Support.V4.App;

    using Cirrious.CrossCore;

    using SolroNix.Core.ViewModels.BusRoute;
    using SolroNix.Droid.Views.Bus;

    /// <summary>
    /// The bus route tabs: inbound (which makes its own view model) and outbound.
    /// </summary>
    public class BusRoutesTabAdapter : BaseTabAdapter
    {
        public BusRoutesTabAdapter(FragmentManager fragmentManager)
            : base(fragmentManager, "Inbound", "Outbound")
        {
        }

        public override Fragment GetItem(int position)
        {
            if (position == 0)
            {
                return new BusRoutesInboundView();
            }

            return Page(new BusRoutesOutboundView(), Mvx.IocConstruct<BusRoutesOutboundViewModel>());
        }
    }
}
