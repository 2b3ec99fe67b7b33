// Replacement for Akavache: BlobCache and its SQLite-backed LocalMachine cache of JSON objects
// with expiry, kept through sqlite-net in the app's personal folder.
namespace Akavache
{
    using System;
    using System.IO;
    using Akavache.Sqlite3;

    /// <summary>
    /// The cache of the app named ApplicationName. It is opened on first use, and opened afresh
    /// whenever the personal folder has changed since (a fresh app in the same process).
    /// </summary>
    public static class BlobCache
    {
        private static readonly object Gate = new object();
        private static SQLitePersistentBlobCache _localMachine;

        public static string ApplicationName { get; set; } = "Akavache";

        public static SQLitePersistentBlobCache LocalMachine
        {
            get
            {
                EnsureInitialized();
                return _localMachine;
            }
        }

        public static void EnsureInitialized()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), ApplicationName + "-blobs.db");
            lock (Gate)
            {
                if (_localMachine == null || _localMachine.DatabasePath != path)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    _localMachine = new SQLitePersistentBlobCache(path);
                }
            }
        }
    }
}

namespace Akavache.Sqlite3
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using SQLite;

    /// <summary>
    /// One cached object: its JSON, when it was stored and when it expires (ticks, UTC).
    /// </summary>
    public class CacheElement
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
        public long CreatedAt { get; set; }
        public long? Expiration { get; set; }
    }

    /// <summary>
    /// Key/value cache of JSON objects in one SQLite file.
    /// </summary>
    public class SQLitePersistentBlobCache
    {
        private readonly SQLiteConnection _connection;

        public SQLitePersistentBlobCache(string databasePath)
        {
            DatabasePath = databasePath;
            _connection = new SQLiteConnection(databasePath);
            _connection.CreateTable<CacheElement>();
        }

        public string DatabasePath { get; private set; }

        /// <summary>
        /// The stored object unless missing or expired; else fetches, stores and returns it.
        /// </summary>
        public IObservable<T> GetOrFetchObject<T>(string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.FromAsync(async () =>
            {
                var element = Read(key);
                if (element != null)
                {
                    return JsonConvert.DeserializeObject<T>(element.Value);
                }
                var value = await fetchFunc();
                Write(key, value, absoluteExpiration);
                return value;
            });
        }

        /// <summary>
        /// Gives the stored object first (if any), then, when nothing is stored or fetchPredicate
        /// says the stored one (by its creation time) is stale, the fetched one, which is stored.
        /// </summary>
        public IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.Create<T>(async observer =>
            {
                var element = Read(key);
                if (element != null)
                {
                    observer.OnNext(JsonConvert.DeserializeObject<T>(element.Value));
                }
                if (element == null || fetchPredicate == null || fetchPredicate(new DateTimeOffset(element.CreatedAt, TimeSpan.Zero)))
                {
                    var value = await fetchFunc();
                    Write(key, value, absoluteExpiration);
                    observer.OnNext(value);
                }
                observer.OnCompleted();
            });
        }

        public IObservable<Unit> InvalidateObject<T>(string key)
        {
            return Observable.Start(() =>
            {
                lock (_connection)
                {
                    _connection.Delete<CacheElement>(key);
                }
            });
        }

        private CacheElement Read(string key)
        {
            lock (_connection)
            {
                var element = _connection.Find<CacheElement>(key);
                if (element != null && element.Expiration.HasValue && element.Expiration.Value <= DateTime.UtcNow.Ticks)
                {
                    return null;
                }
                return element;
            }
        }

        private void Write<T>(string key, T value, DateTimeOffset? absoluteExpiration)
        {
            var element = new CacheElement
            {
                Key = key,
                Value = JsonConvert.SerializeObject(value),
                CreatedAt = DateTime.UtcNow.Ticks,
                Expiration = absoluteExpiration.HasValue ? absoluteExpiration.Value.UtcTicks : (long?)null
            };
            lock (_connection)
            {
                _connection.InsertOrReplace(element);
            }
        }
    }
}
