/*
 * Wraps a connection string and returns a new, unopened SQLite connection on each call; callers
 * open it and dispose of it themselves.
 */
using Microsoft.Data.Sqlite;
namespace SQLiteORM
{
    public class Database
    {
        private string _connectionString;
        public Database(string connectionString)
        {
            _connectionString = connectionString;
        }
        public SqliteConnection GetConnection()
        {
            return new SqliteConnection(_connectionString);
        }
    }
}
