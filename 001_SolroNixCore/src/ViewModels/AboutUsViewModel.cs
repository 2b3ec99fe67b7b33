/*
 * Groups three child view models for an about page and sets the page title. Each child is built
 * once in the constructor through MvvmCross IoC, so its own dependencies are injected.
 */
using Cirrious.CrossCore;

namespace SolroNix.Core.ViewModels
{
    public class AboutUsViewModel : BaseViewModel
    {
		public CorporateProfileViewModel CorporateProfileViewModel { get; private set; }
		public OurServicesViewModel OurServicesViewModel{ get; private set; }
		public VisionAndMissionViewModel VisionAndMissionViewModel { get; private set; }

		public AboutUsViewModel ()
		{
			CorporateProfileViewModel = Mvx.IocConstruct<CorporateProfileViewModel>();
			OurServicesViewModel = Mvx.IocConstruct<OurServicesViewModel>();
			VisionAndMissionViewModel = Mvx.IocConstruct<VisionAndMissionViewModel>();

			Title = "About Us";			
		}
    }
}
