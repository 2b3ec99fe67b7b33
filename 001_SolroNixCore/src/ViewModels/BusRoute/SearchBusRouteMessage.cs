namespace SolroNix.Core.ViewModels.BusRoute
{
    using Cirrious.MvvmCross.Plugins.Messenger;

    /// <summary>
    /// Published when a bus route search has finished and the operators list holds its result.
    /// </summary>
    public class SearchBusRouteMessage : MvxMessage
    {
        public SearchBusRouteMessage(object sender) : base(sender)
        {
        }
    }
}
