using Microsoft.Data.Sqlite;
using System.Collections.Generic;
using System.Linq;

namespace SQLiteORM
{
    /// <summary>
    /// This is a Generic class specifically used to read from qi_compliance_drive.
    /// To initiate the object for this class
    /// typeparam is T.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class QiReadOperations<T> where T : new()
    {

        /// <summary>
        /// Path is placed after "Data Source=" when the connection string is built.
        /// </summary>
        protected string m_DatabaseLocation = "";
        protected string m_DBTestCaseTableName = "";
        /// <summary>
        /// To initiate the object for this class below to arguements are required
        /// 1. Database Path 
        /// 2. DB TableName
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="dbTableName"></param>
        public QiReadOperations(string dbPath, string dbTableName)
        {
            m_DatabaseLocation = dbPath;
            m_DBTestCaseTableName = dbTableName;
        }
        /// <summary>
        /// To read the data from DB and Query can be used to read filered values
        /// </summary>
        /// <param name="qiFilteredQuery"></param>
        /// <returns value="Test Case List"></returns>

        public Dictionary<int, T> GetDataFromDB(QiQueryObject qiFilteredQuery = null)
        {
            // Construct database path
            Database m_DB = new Database("Data Source="+m_DatabaseLocation);
            // Initialize the ORM instance
            var qiORMInstance = new QIDatabaseORM<T>(m_DB,m_DBTestCaseTableName);
            // Execute a custom query and retrieve values
            var testCaseList = qiORMInstance.GetTestlist(qiFilteredQuery);
            return testCaseList;
        }
    }

}
