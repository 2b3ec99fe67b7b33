/*
 * A view model whose only state is the fixed title it sets when built.
 */
namespace SolroNix.Core.ViewModels
{
    public class OurServicesViewModel : BaseViewModel
    {
        public OurServicesViewModel()
        {
            Title = "About Us";
        }
    }
}
