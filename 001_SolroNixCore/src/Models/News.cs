
/*
 * Plain news item holding display text and optional links, with NewsDate kept as preformatted text
 * rather than a date.
 */
namespace SolroNix.Core.Models
{
	public class News: BaseModel
	{
		public string NewsDate { get; set; }
		public string Description { get; set; }
		public string Location { get; set; }
		public string ImageUrl { get; set; }
		public string WebsiteUrl { get; set; }
		public string FacebookUrl { get; set; }
	}
}
