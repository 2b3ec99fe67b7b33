/*
 * Generic asynchronous store contract keyed by string id. Writes return an int, SetCurrentAsync
 * and GetCurrentAsync track one current entity by id, and PullAsync has no result.
 */
using Akavache;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SolroNix.Core.Services.Data
{
	public interface IDbRepository<T>
	{
		Task<IEnumerable<T>> AllAsync();
		Task<T> GetAsync(string id);
		Task<int> InsertAllAsync(IEnumerable<T> entities);
		Task<int> InsertAsync(T entity);
		Task<int> UpdateAllAsync(IEnumerable<T> entities);
		Task<int> UpdateAsync(T entity);
		Task<int> DeleteAsync(T entity);
		Task<int> CountAsync();
		Task SetCurrentAsync(string id);
		Task<T> GetCurrentAsync();
        Task PullAsync();
    }
}
