namespace SolroNix.Core.Models
{
    /// <summary>
    /// A gender choice of the profile forms.
    /// </summary>
    public class Gender
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }
}
