using Microsoft.Data.Sqlite;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace SQLiteORM
{
    /// <summary>
    /// This base ORM class is used to establish the DB connection and allows the user to perform any operations specified in the code.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseORM<T> where T : new()
    {
        /// <summary>
        /// Table name is spliced straight into the SQL text of every query, so it must be a plain
        /// identifier known to the database.
        /// </summary>
        protected string tableName;
        protected Database database;
        public BaseORM(Database db, string tableName)
        {
            this.tableName = tableName;
            database = db;
        }
        /// <summary>
        ///  This method performs insert operation specified in the code
        /// </summary>
        /// <param name="entity"></param>
        public void Insert(T entity)
        {
            // Every public property becomes a column, so the entity type must have no property
            // without a matching column.
            var properties = typeof(T).GetProperties();
            var columnNames = new List<string>();
            var columnValues = new List<string>();
            var parameterValues = new List<object>();

            foreach (var property in properties)
            {
                columnNames.Add(property.Name);
                columnValues.Add($"@p{parameterValues.Count}");
                // Every value is sent as text; a null property is stored as an empty string rather
                // than NULL.
                parameterValues.Add(property.GetValue(entity)?.ToString() ?? "");
            }

            var columns = string.Join(", ", columnNames);
            var values = string.Join(", ", columnValues);

            // Parameter names follow property order, e.g. three properties give "@p0, @p1, @p2".
            var query = $"INSERT INTO {tableName} ({columns}) VALUES ({values})";
            ExecuteNonQuery(query, parameterValues);
        }
        /// <summary>
        /// This method returns all values present in the given table name
        /// </summary>
        /// <returns></returns>
        public SqliteDataReader GetAll()
        {
            // The returned reader keeps its connection open; the caller owns it and must dispose
            // it.
            var query = $"SELECT * FROM {tableName}";
            return ExecuteQuery(query);
        }
        /// <summary>
        /// This method fetches the values from the given table by means of a custom query
        /// </summary>
        /// <param name="_query"></param>
        /// <returns></returns>
        public SqliteDataReader GetCustomQuery(string _query)
        {
            // The query text is run as given with no parameters.
            var query = _query;
            return ExecuteQuery(query);
        }
        private void ExecuteNonQuery(string query, List<object> parameterValues)
        {
            // The connection is disposed when the statement finishes, so each insert opens its own
            // connection.
            using (var connection = database.GetConnection())
            {
                connection.Open();
                using (var command = new SqliteCommand(query, connection))
                {
                    for (int i = 0; i < parameterValues.Count; i++)
                    {
                        command.Parameters.AddWithValue($"@p{i}", parameterValues[i]);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        private SqliteDataReader ExecuteQuery(string query)
        {
            // On success neither connection nor command is disposed here, because the reader still
            // needs them after this returns; disposing the reader closes the connection.
            var connection = database.GetConnection();
            try
            {
                connection.Open();
                var command = new SqliteCommand(query, connection);
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }
    }
}
