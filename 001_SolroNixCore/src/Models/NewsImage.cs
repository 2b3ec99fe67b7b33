namespace SolroNix.Core.Models
{
    /// <summary>
    /// An image of a news item.
    /// </summary>
    public class NewsImage : BaseModel
    {
    }
}
