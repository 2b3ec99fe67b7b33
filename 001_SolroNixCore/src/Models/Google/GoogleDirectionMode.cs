/*
 * Lists the driving, walking and transit travel modes, numbered from 1.
 */
namespace SolroNix.Core.Models.Google
{
    public enum GoogleDirectionMode 
    {
        Driving = 1,
        Walking = 2,
        Transit = 3
    }
}
