using SolroNix.Core.Models;

namespace SolroNix.Core.Repositories.News
{
	/// <summary>
	/// Inherits all storage behaviour from BaseRepository with NewsImage.
	/// </summary>
	public class NewsImageRepository: BaseRepository<NewsImage>
    {
	}
}
