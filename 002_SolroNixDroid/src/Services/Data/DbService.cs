/*
 * Opens SQLite connections to one database file, SolroNix.db3 in the app's personal folder, and
 * creates the app's tables in it. The async connection wraps a single locked connection, shared by
 * every call made through it, that stores dates as ticks. The sync connection is a plain one that
 * its caller must close. CreateTables opens, uses and closes its own sync connection.
 */
namespace SolroNix.Droid.Services.Data
{
    using System;
    using System.IO;

    using Cirrious.CrossCore;

    using SQLite.Net;

    using SQLite.Net.Async;

    using SQLite.Net.Interop;
    using SQLite.Net.Platform.XamarinAndroid;

    using SolroNix.Core.Models;
    using SolroNix.Core.Services.Data;

    public class DbService : IDbService
    {
        public SQLiteAsyncConnection GetConnectionAsync()
        {
            // Get the folder to store the sqlite database.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // get the full path of the sqlite database.
            var path = Path.Combine(folder, "SolroNix.db3");

            var platform = new SQLitePlatformAndroid();
            var connectionString = new SQLiteConnectionString(path, storeDateTimeAsTicks: true);
            var connectionWithLock = new SQLiteConnectionWithLock(platform, connectionString);

            // The factory returns the same locked connection each time, so all work on this async
            // connection goes through one handle under its lock.
            var asyncConnection = new SQLiteAsyncConnection(() => connectionWithLock);

            return asyncConnection;
        }

        public SQLiteConnection GetConnection()
        {
            // Get the folder to store the sqlite database.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // get the full path of the sqlite database.
            var path = Path.Combine(folder, "SolroNix.db3");

            var platform = new SQLitePlatformAndroid();
            var connection = new SQLiteConnection(platform, path);

            return connection;
        }

        public void CreateTables()
        {
            var conn = GetConnection();

            // CreateTable only creates a table when it is missing, so running this on every launch
            // keeps the rows already stored.
            conn.CreateTable<State>();
            conn.CreateTable<City>();
            conn.CreateTable<News>();
            conn.CreateTable<Event>();
            conn.CreateTable<EventPast>();
            conn.CreateTable<BusOperator>();
            conn.CreateTable<BusStop>();
            conn.CreateTable<BusRoute>();
            conn.CreateTable<FeedbackType>();

            conn.Close();
        }
    }
}
