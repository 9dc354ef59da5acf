/*
 * Runs a filtered SELECT over a test-case table and turns each result row into a QiTestCaseModel
 * by reflection. GetTestlist builds the SQL text with GenerateDBQuery, which passes each filter
 * value through EscapeSqlLiteral, then hands that text to the base class's GetCustomQuery and
 * gives the returned reader to MapResult. MapResult matches each public property of the model to
 * the column of the same name and converts the raw value according to the property's type. Values
 * containing '|' take a separate path that can split text into lists. The table name passed to the
 * constructor is kept here only for building the query text.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLiteORM.C3Models;

namespace SQLiteORM
{
    internal class QIDatabaseORM : BaseORM<QiTestCaseModel>
    {
        /// <summary>
        /// Placed as given into the FROM clause. It is set once by the constructor.
        /// </summary>
        private string m_tablename = "";

        public QIDatabaseORM(Database db, string tableName) : base(db, tableName)
        {
            m_tablename = tableName; 
        }

        /// <summary>
        /// MapResult reads every row into plain model objects before the using block disposes the
        /// reader, so the returned list does not depend on the reader afterwards.
        /// </summary>
        public List<QiTestCaseModel> GetTestlist(QiQueryObject testmodel)
        {
            using (var reader = GetCustomQuery(GenerateDBQuery(testmodel)))
            {
                List<QiTestCaseModel> filteredTestlist = MapResult(reader);
                return filteredTestlist;
            }
        }

        #region Private members

        /// <summary>
        /// Example: hardware type X, version 2 and profile P give SELECT * FROM T WHERE HW_TYPE =
        /// 'X' AND CTS_VERSION= '2' AND POWER_PROFILE LIKE '%P%'. The LIKE test matches P anywhere
        /// in the column text, so a stored value such as Q|P also matches. A null filter value
        /// comes back from EscapeSqlLiteral as null, which string.Format writes as empty text
        /// between the quotes.
        /// </summary>
        private string GenerateDBQuery(QiQueryObject qiQuery)
        {
            // Build the SQL query
            string query = "SELECT * FROM " + m_tablename +
              string.Format(" WHERE HW_TYPE = '{0}' AND CTS_VERSION= '{1}'", EscapeSqlLiteral(qiQuery.HardwareType), EscapeSqlLiteral(qiQuery.CTS_SpecificationVersion)) +
              string.Format(" AND POWER_PROFILE LIKE '%{0}%'", EscapeSqlLiteral(qiQuery.PowerProfile));
            return query;
        }

        /// <summary>
        /// Doubling each single quote keeps the value inside its quoted SQL literal; for example,
        /// it's becomes it''s. A non-string value is first turned into text with ToString.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            if (value == null)
                return null;
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Each row read yields exactly one model. A DBNull column leaves its property at the
        /// default value. Every public property needs a column of the same name, because the name
        /// indexer throws when no such column exists. Any conversion or parse failure throws out of
        /// the loop, and the whole read is lost.
        /// </summary>
        private List<QiTestCaseModel> MapResult(SqliteDataReader reader)
        {
            List<QiTestCaseModel> testList = new List<QiTestCaseModel>();

            // Get the properties of the QiTestCaseModel class using reflection
            var properties = typeof(QiTestCaseModel).GetProperties();

            while (reader.Read())
            {
                QiTestCaseModel testcase = new QiTestCaseModel();

                // Iterate over the properties of the QiTestCaseModel class
                foreach (var property in properties)
                {

                    // Retrieve the value from the SqliteDataReader using the property name
                    if (!Convert.IsDBNull(reader[property.Name]))
                    {
                        object value = reader[property.Name];
                        Type propertyType = property.PropertyType;


                        // A '|' anywhere in the text routes the value here, yet the split below is
                        // on ','; a row holding '|' whose property is neither a List nor a string is left unset.
                        if (value.ToString().Contains('|'))
                        {// Special case for a List<enums>                           
                            // Splits on ',' and trims each piece before Enum.Parse, so "A, B"
                            // becomes a list holding A then B. An unknown name makes Enum.Parse
                            // throw.
                            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) && propertyType.GenericTypeArguments[0].IsEnum)
                            {
                                Type enumType = propertyType.GenericTypeArguments[0];
                                string[] stringValues = value.ToString().Split(',');
                                IList convertedList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(enumType));
                                foreach(string stringVal in stringValues)
                                {
                                    convertedList.Add(Enum.Parse(enumType, stringVal.Trim()));
                                }
                              
                                property.SetValue(testcase, convertedList);
                            }// Special case for a List<int>
                            else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) && propertyType.GenericTypeArguments[0] == typeof(int))
                            {
                                string[] stringValues = value.ToString().Split(',');
                                // int.Parse accepts surrounding spaces by default, so this branch
                                // needs no Trim. A piece that is not a number throws
                                // FormatException.
                                List<int> convertedList = stringValues.Select(int.Parse).ToList();
                                property.SetValue(testcase, convertedList);
                         
                            }// Special case for a List<string>
                            else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) && propertyType.GenericTypeArguments[0] == typeof(string))
                            {  
                                List<string> convertedList = value .ToString().Split(',').Select(v => v.Trim()).ToList();                                                                                    
                                property.SetValue(testcase, convertedList);
                            }
                            else if (propertyType == typeof(string))
                            {
                                // The whole text, including every '|', is stored unchanged.
                                property.SetValue(testcase, Convert.ToString(value));
                            }
                        }
                        else
                        {
                            // Handle enum types
                            if (propertyType.IsEnum)
                            {
                                // Enum.Parse also accepts a numeric string, so an INTEGER column
                                // holding the underlying value converts as well as a stored name.
                                object enumValue = Enum.Parse(propertyType, value.ToString()); // Convert the string value to the corresponding enum value
                                property.SetValue(testcase, enumValue); // Set the property value to the enum value
                            }
                            // Handle primitive types and string
                            else if (propertyType == typeof(int) || propertyType == typeof(int?))
                            {
                                // SQLite integers come back as 64-bit values. Convert.ToInt32
                                // narrows them and throws OverflowException outside the int range.
                                property.SetValue(testcase, Convert.ToInt32(value));
                            }
                            else if (propertyType == typeof(double) || propertyType == typeof(double?))
                            {
                                property.SetValue(testcase, Convert.ToDouble(value));
                            }
                            else if (propertyType == typeof(decimal) || propertyType == typeof(decimal?))
                            {
                                property.SetValue(testcase, Convert.ToDecimal(value));
                            }
                            else if (propertyType == typeof(float) || propertyType == typeof(float?))
                            {
                                property.SetValue(testcase, Convert.ToSingle(value));
                            }
                            else if (propertyType == typeof(bool) || propertyType == typeof(bool?))
                            {
                                // Convert.ToBoolean maps a nonzero number to true and zero to
                                // false, and parses the texts True and False. Any other text
                                // throws.
                                property.SetValue(testcase, Convert.ToBoolean(value));
                            }
                            else if (propertyType == typeof(DateTime) || propertyType == typeof(DateTime?))
                            {
                                // Convert.ToDateTime parses stored text using the current
                                // culture's date formats.
                                property.SetValue(testcase, Convert.ToDateTime(value));
                            }
                            else if (propertyType == typeof(string))
                            {
                                property.SetValue(testcase, Convert.ToString(value));
                            }
                            // Handle nullable types
                            else if (Nullable.GetUnderlyingType(propertyType) != null)
                            {
                                // Only nullable types not caught by the checks above reach this
                                // branch. Nullable enums are parsed here. A nullable type outside
                                // the list below is left at its default.
                                Type underlyingType = Nullable.GetUnderlyingType(propertyType);

                                if (underlyingType.IsEnum)
                                {
                                    object enumValue = Enum.Parse(underlyingType, value.ToString()); // Convert the string value to the corresponding enum value
                                    property.SetValue(testcase, enumValue); // Set the property value to the enum value
                                }
                                else
                                {
                                    if (underlyingType == typeof(int))
                                        property.SetValue(testcase, Convert.ToInt32(value));
                                    else if (underlyingType == typeof(double))
                                        property.SetValue(testcase, Convert.ToDouble(value));
                                    else if (underlyingType == typeof(decimal))
                                        property.SetValue(testcase, Convert.ToDecimal(value));
                                    else if (underlyingType == typeof(float))
                                        property.SetValue(testcase, Convert.ToSingle(value));
                                    else if (underlyingType == typeof(bool))
                                        property.SetValue(testcase, Convert.ToBoolean(value));
                                    else if (underlyingType == typeof(DateTime))
                                        property.SetValue(testcase, Convert.ToDateTime(value));
                                }
                            }
                            else
                            {
                                // Default case, set the value as is
                                property.SetValue(testcase, value);
                            }
                        }                                           
                    }
                }

                testList.Add(testcase);
            }

            return testList;
        }

        #endregion
    }
}
