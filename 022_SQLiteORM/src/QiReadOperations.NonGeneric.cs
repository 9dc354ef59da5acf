/*
 * Gives callers a single entry point for filtered test-case reads. It holds a database path and a
 * table name, and on each request opens a new Database from a "Data Source=" connection string and
 * queries it through QIDatabaseORM.
 */
using Microsoft.Data.Sqlite;
using System.Collections.Generic;
using SQLiteORM.C3Models;

namespace SQLiteORM
{
    public class QiReadOperations
    {
        protected string m_DatabaseLocation = "";
        protected string m_DBTestCaseTableName = "";
        public QiReadOperations(string dbPath, string dbTableName)
        {
            m_DatabaseLocation = dbPath;
            m_DBTestCaseTableName = dbTableName;
        }

        public List<QiTestCaseModel> GetFilteredTestCasesList(QiQueryObject qiFilteredQuery)
        {
            // A new Database is built on every call, so no connection state carries over between
            // calls.
            Database db = new Database("Data Source=" + m_DatabaseLocation);
            QIDatabaseORM qIDatabaseORM = new QIDatabaseORM(db, m_DBTestCaseTableName);
            List<QiTestCaseModel> filteredTestlist= qIDatabaseORM.GetTestlist(qiFilteredQuery);
            return filteredTestlist;
        }
    }
}
