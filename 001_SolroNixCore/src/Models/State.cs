namespace SolroNix.Core.Models
{
    /// <summary>
    /// A state; its cities refer to it by StateId.
    /// </summary>
    public class State : BaseModel
    {
    }
}
