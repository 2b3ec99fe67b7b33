namespace SolroNix.Core.Models
{
    /// <summary>
    /// A city of a state.
    /// </summary>
    public class City : BaseModel
    {
        public string StateId { get; set; }
    }
}
