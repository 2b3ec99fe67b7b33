/*
 * Generic async data access over one SQLite table per model type, with reads, inserts, updates,
 * deletes, counts and a single-row "current" flag. Each public method waits on the static
 * AsyncLock, runs one or two statements on the shared Connection inside it, reports any exception
 * to AsyncErrorHandler and rethrows it. The constructor resolves IDbService through Mvx once per
 * instance to obtain the connection. Subclasses supply only PullAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using SolroNix.Core.Helpers;
using SolroNix.Core.Models;
using SolroNix.Core.Services;
using SolroNix.Core.Services.Data;

namespace SolroNix.Core.Repositories
{
    /// <summary>
    /// The new() and BaseModel constraints let the SQLite table mapping create rows and let the
    /// queries below refer to Id and IsCurrent.
    /// </summary>
    public abstract class BaseRepository<T> : IDbRepository<T> where T : BaseModel, new()
    {
        protected BaseRepository()
        {
            // Resolution runs in the constructor, so a repository built before IDbService is
            // registered with Mvx fails at construction rather than at first query.
            var svc = Mvx.Resolve<IDbService>();
            Connection = svc.GetConnectionAsync();
        }

        public async Task<IEnumerable<T>> AllAsync()
        {
            try
            {
                // Awaiting the lock and disposing it through using releases it even when the query
                // throws, so a failed call does not block later ones.
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var result = await Connection.Table<T>().ToListAsync()
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported first, then the bare throw rethrows it with its stack
                // trace, so callers still see the failure.
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<T> GetAsync(string id)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // FirstOrDefaultAsync yields null when no row has this id, so callers must
                    // check the result before use.
                    var result = await Connection.Table<T>()
                        .Where(x => x.Id == id)
                        .FirstOrDefaultAsync()
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<int> InsertAllAsync(IEnumerable<T> entities)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The returned int comes from the connection's insert call and is passed
                    // through unchanged.
                    var result = await Connection.InsertAllAsync(entities)
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<int> InsertAsync(T entity)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var result = await Connection.InsertAsync(entity)
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<int> UpdateAllAsync(IEnumerable<T> entities)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var result = await Connection.UpdateAllAsync(entities)
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<int> UpdateAsync(T entity)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var result = await Connection.UpdateAsync(entity)
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<int> DeleteAllAsync()
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Removes every row of T's table; ClearAsync below runs the same delete but
                    // discards the count.
                    var result = await Connection.DeleteAllAsync<T>()
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<int> DeleteAsync(T entity)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var result = await Connection.DeleteAsync(entity)
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task ClearAsync()
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await Connection.DeleteAllAsync<T>()
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<int> CountAsync()
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var result = await Connection.Table<T>().CountAsync()
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task SetCurrentAsync(string id)
        {
            try
            {
                // The table name is taken from the model's type name, so these raw statements
                // assume the table is named exactly after T.
                var tableName = typeof (T).Name;

                var resetQuery = string.Format("update {0} set IsCurrent = 0",
                    tableName);
                var currentQuery = string.Format(
                    "update {0} set IsCurrent = 1 where Id == ?", tableName);

                // Both updates run inside one lock so no other call on this repository type can
                // run between the reset and the set; for example GetCurrentAsync cannot observe
                // the moment when no row is current.
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Clearing the flag on all rows first keeps at most one row current; if id
                    // matches no row, every row ends with IsCurrent = 0 and GetCurrentAsync
                    // returns null.
                    await Connection.ExecuteAsync(resetQuery)
                        .ConfigureAwait(false);
                    // The id is passed as a bound parameter for the single ? placeholder, not
                    // formatted into the SQL text.
                    await Connection.ExecuteAsync(currentQuery, id)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        public async Task<T> GetCurrentAsync()
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Returns the first flagged row, or null when none is flagged.
                    var result = await Connection.Table<T>()
                        .Where(x => x.IsCurrent)
                        .FirstOrDefaultAsync()
                        .ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Left to each subclass; the base class never calls it.
        /// </summary>
        public abstract Task PullAsync();
        protected readonly SQLite.Net.Async.SQLiteAsyncConnection Connection;

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so all instances of one
        /// BaseRepository&lt;T&gt; share this lock while repositories for different T use separate
        /// locks and can run at the same time.
        /// </summary>
        protected static readonly AsyncLock Mutex = new AsyncLock();
    }
}
