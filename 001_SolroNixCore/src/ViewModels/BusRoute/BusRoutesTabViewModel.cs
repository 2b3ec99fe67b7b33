/*
 * View model whose only behaviour is to set its title to "Bus Services".
 */
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core.ViewModels.BusRoute
{
    public class BusRoutesTabViewModel : BaseViewModel
    {
        public BusRoutesTabViewModel()
        {
            Title = "Bus Services";
        }
    }
}
