/*
 * Numbers the sign-in providers from 1 to 4, leaving 0 unassigned.
 */
namespace SolroNix.Core.Models
{
    public enum AuthenticationProvider 
    {
        Google = 1,
        Facebook = 2,
        Web = 3,
        Microsoft = 4
    }
}
