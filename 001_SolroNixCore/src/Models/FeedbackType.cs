namespace SolroNix.Core.Models
{
    /// <summary>
    /// A kind of feedback.
    /// </summary>
    public class FeedbackType : BaseModel
    {
    }
}
