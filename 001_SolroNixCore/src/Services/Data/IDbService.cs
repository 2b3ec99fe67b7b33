/*
 * Supplies synchronous and asynchronous SQLite.Net connections and a table-creation step.
 */
using SQLite.Net;
using SQLite.Net.Async;

namespace SolroNix.Core.Services.Data
{
    public interface IDbService
    {
        SQLiteAsyncConnection GetConnectionAsync();
        SQLiteConnection GetConnection();
        void CreateTables();
    }
}
