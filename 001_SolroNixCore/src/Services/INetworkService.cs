/*
 * Reports read-only connectivity flags for connected, Wi-Fi and roaming state.
 */
namespace SolroNix.Core.Services
{
	public interface INetworkService
	{
        bool IsConnected { get; }
        bool IsWifi { get; }
        bool IsRoaming { get; }
	}
}
