namespace SolroNix.Core.ViewModels
{
    /// <summary>
    /// Vision and mission page of About Us; it only sets the title.
    /// </summary>
    public class VisionAndMissionViewModel : BaseViewModel
    {
        public VisionAndMissionViewModel()
        {
            Title = "About Us";
        }
    }
}
