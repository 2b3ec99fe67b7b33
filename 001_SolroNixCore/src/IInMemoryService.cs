/*
 * Exposes a settable bus-route DTO and event DTO held in memory.
 */
namespace SolroNix.Core
{
	public interface IInMemoryService
	{
		SolroNix.Core.Models.BusRouteDto BusRouteDto { get; set; }
		EventDto EventDto { get; set; }
	}
}
