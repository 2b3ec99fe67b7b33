namespace SolroNix.Core.Models
{
    /// <summary>
    /// A past event: the fields of Event, kept in its own table.
    /// </summary>
    public class EventPast : Event
    {
    }
}
