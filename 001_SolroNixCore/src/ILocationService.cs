/*
 * Contract for starting and stopping location tracking, with no arguments or results.
 */
namespace SolroNix.Core
{
    public interface ILocationService
    {
        void Start();
        void Stop();
    }
}
