namespace SolroNix.Droid.Adapters
{
    using Android.Support.V4.App;

    using Cirrious.CrossCore;

    using SolroNix.Core.ViewModels;
    using SolroNix.Droid.Views;

    /// <summary>
    /// The About Us tabs: corporate profile, services, vision and mission.
    /// </summary>
    public class AboutUsTabAdapter : BaseTabAdapter
    {
        public AboutUsTabAdapter(FragmentManager fragmentManager)
            : base(fragmentManager, "Corporate Profile", "Our Services", "Vision & Mission")
        {
        }

        public override Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0:
                    return Page(new CorporateProfileView(), Mvx.IocConstruct<CorporateProfileViewModel>());
                case 1:
                    return Page(new OurServicesView(), Mvx.IocConstruct<OurServicesViewModel>());
                default:
                    return Page(new VisionAndMissionView(), Mvx.IocConstruct<VisionAndMissionViewModel>());
            }
        }
    }
}
