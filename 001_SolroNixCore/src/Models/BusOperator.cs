namespace SolroNix.Core.Models
{
    /// <summary>
    /// A bus operator.
    /// </summary>
    public class BusOperator : BaseModel
    {
    }
}
