/*
 * Wraps an Azure Mobile Services client and its current user, with login either by username and
 * password or by external provider, plus logout.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Threading.Tasks;
using SolroNix.Core.Services;
using SolroNix.Core.ViewModels;

namespace SolroNix.Core.Services
{
    public interface IAzureService
    {
        MobileServiceUser User { get;  }
        MobileServiceClient Client { get; }
        Task Login(string username, string password);
        Task Login(MobileServiceAuthenticationProvider authenticationProvider);
        void Logout();

    }
}
