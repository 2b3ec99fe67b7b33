namespace SolroNix.Core.Models
{
    /// <summary>
    /// A bus route row, inbound or outbound, with its operator.
    /// </summary>
    public class BusRoute : BaseModel
    {
        public string OperatorId { get; set; }
        public string OperatorName { get; set; }
        public bool IsInbound { get; set; }
    }
}
