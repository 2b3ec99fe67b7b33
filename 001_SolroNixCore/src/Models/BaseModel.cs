namespace SolroNix.Core.Models
{
    using SQLite;

    /// <summary>
    /// Base of the stored rows: a string Id as the table's primary key, a title and the "current"
    /// flag SetCurrentAsync sets.
    /// </summary>
    public class BaseModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Title { get; set; }
        public bool IsCurrent { get; set; }
    }
}
