/*
 * Keeps one bus route and one event for as long as this instance lives.
 */
namespace SolroNix.Core
{
	public class InMemoryService : IInMemoryService
	{

 		public SolroNix.Core.Models.BusRouteDto BusRouteDto
		{
			get;
			set;
		}

 		public EventDto EventDto
		{
			get;
			set;
		}

		public InMemoryService ()
		{
		}
	}
}
