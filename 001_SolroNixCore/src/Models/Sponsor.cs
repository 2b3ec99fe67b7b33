namespace SolroNix.Core.Models
{
    /// <summary>
    /// A sponsor.
    /// </summary>
    public class Sponsor : BaseModel
    {
    }
}
