/*
 * View model for the about-us screen; it only sets its title.
 */
using Cirrious.MvvmCross.ViewModels;

namespace SolroNix.Core.ViewModels
{
    public class CorporateProfileViewModel
        : BaseViewModel
    {
        public CorporateProfileViewModel()
        {
            Title = "About Us";
        }
    }
}
