/*
 * LinkerPreserve's static constructor always throws, with the full name of Akavache's SQLite blob
 * cache type as its message.
 */
using System;

namespace SolroNix.Core
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    public class PreserveAttribute : System.Attribute
    {
        public PreserveAttribute()
        {
        }
    }
}
