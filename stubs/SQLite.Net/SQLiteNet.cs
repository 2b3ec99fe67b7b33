// Replacement for SQLite.Net (the PCL fork): connections, the async connection and the Android
// platform class, handing every call on to sqlite-net-pcl (namespace SQLite).
namespace SQLite.Net.Interop
{
    /// <summary>
    /// The native SQLite a connection runs on; sqlite-net-pcl brings its own, so it holds nothing.
    /// </summary>
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    using SQLite.Net.Interop;

    public class SQLitePlatformAndroid : ISQLitePlatform
    {
    }
}

namespace SQLite.Net
{
    using SQLite.Net.Interop;

    public class SQLiteConnectionString
    {
        public SQLiteConnectionString(string databasePath, bool storeDateTimeAsTicks)
        {
            DatabasePath = databasePath;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
        }

        public string DatabasePath { get; private set; }
        public bool StoreDateTimeAsTicks { get; private set; }
    }

    /// <summary>
    /// A sqlite-net connection: Table, CreateTable, Insert, Update, Delete, Execute and Close are
    /// sqlite-net's own.
    /// </summary>
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(ISQLitePlatform platform, string databasePath, bool storeDateTimeAsTicks = true)
            : base(databasePath, storeDateTimeAsTicks)
        {
        }
    }

    /// <summary>
    /// A connection whose users take its lock around each call.
    /// </summary>
    public class SQLiteConnectionWithLock : SQLiteConnection
    {
        public SQLiteConnectionWithLock(ISQLitePlatform platform, SQLiteConnectionString connectionString)
            : base(platform, connectionString.DatabasePath, connectionString.StoreDateTimeAsTicks)
        {
        }

        public object Lock { get; } = new object();
    }
}

namespace SQLite.Net.Async
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs each call on the thread pool under the connection's lock.
    /// </summary>
    public class SQLiteAsyncConnection
    {
        private readonly Func<SQLiteConnectionWithLock> _connectionFactory;

        public SQLiteAsyncConnection(Func<SQLiteConnectionWithLock> connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        internal Task<TResult> Run<TResult>(Func<SQLiteConnection, TResult> call)
        {
            return Task.Run(() =>
            {
                var connection = _connectionFactory();
                lock (connection.Lock)
                {
                    return call(connection);
                }
            });
        }

        public AsyncTableQuery<T> Table<T>() where T : new()
        {
            return new AsyncTableQuery<T>(this, c => c.Table<T>());
        }

        public Task<int> InsertAsync(object item)
        {
            return Run(c => c.Insert(item));
        }

        public Task<int> InsertAllAsync(IEnumerable items)
        {
            return Run(c => c.InsertAll(items));
        }

        public Task<int> UpdateAsync(object item)
        {
            return Run(c => c.Update(item));
        }

        public Task<int> UpdateAllAsync(IEnumerable items)
        {
            return Run(c => c.UpdateAll(items));
        }

        public Task<int> DeleteAsync(object item)
        {
            return Run(c => c.Delete(item));
        }

        public Task<int> DeleteAllAsync<T>()
        {
            return Run(c => c.DeleteAll<T>());
        }

        public Task<int> ExecuteAsync(string query, params object[] args)
        {
            return Run(c => c.Execute(query, args));
        }
    }

    /// <summary>
    /// A sqlite-net table query built up lazily and run on the async connection.
    /// </summary>
    public class AsyncTableQuery<T> where T : new()
    {
        private readonly SQLiteAsyncConnection _connection;
        private readonly Func<SQLiteConnection, SQLite.TableQuery<T>> _query;

        public AsyncTableQuery(SQLiteAsyncConnection connection, Func<SQLiteConnection, SQLite.TableQuery<T>> query)
        {
            _connection = connection;
            _query = query;
        }

        public AsyncTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new AsyncTableQuery<T>(_connection, c => _query(c).Where(predicate));
        }

        public AsyncTableQuery<T> OrderBy<TValue>(Expression<Func<T, TValue>> orderExpression)
        {
            return new AsyncTableQuery<T>(_connection, c => _query(c).OrderBy(orderExpression));
        }

        public Task<List<T>> ToListAsync()
        {
            return _connection.Run(c => _query(c).ToList());
        }

        public Task<T> FirstOrDefaultAsync()
        {
            return _connection.Run(c => _query(c).FirstOrDefault());
        }

        public Task<int> CountAsync()
        {
            return _connection.Run(c => _query(c).Count());
        }
    }
}
