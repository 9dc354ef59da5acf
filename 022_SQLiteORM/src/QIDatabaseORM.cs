/*
 * Reads the rows of one table or view into a dictionary of objects keyed by their integer ID.
 * GetTestlist builds a SELECT from an optional filter object and runs it through the base reader.
 * Each row is then mapped by reflection, matching every public property to the column with the
 * same name. Values are converted according to the property type: enums by name, numbers and bools
 * through Convert, lists split on commas or bars, and other objects deserialized from JSON. The
 * reader is disposed after mapping, which also closes its connection.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Collections;
using JSONMapperEngine;
namespace SQLiteORM
{
    /// <summary>
    /// Generic class to perform inserts and retrieval of data from the database specified table name.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class QIDatabaseORM<T> : BaseORM<T> where T : new()
    {
        /// <summary>
        /// Holds the same constructor argument as the base tableName; only this copy is used when
        /// queries are built here.
        /// </summary>
        private string m_tablename = "";

        public QIDatabaseORM(Database db, string tableName) : base(db, tableName)
        {
            m_tablename = tableName;
        }

        /// <summary>
        /// A null filter selects every row. When two rows share an ID, the last one read is kept.
        /// Rows without a usable int ID are dropped.
        /// </summary>
        public Dictionary<int, T> GetTestlist(QiQueryObject testmodel = null)
        {

            // Generate SQL query based on testmodel
            using (var reader = GetCustomQuery(GenerateDBQuery(testmodel)))
            {
                // Mapping must finish inside the using block, because disposing the reader closes
                // the connection it reads from.
                var result = MapResult(reader);
                return result;
            }
        }


        /// <summary>
        /// Builds the SELECT by interpolating the table name and enum member names. Each filter
        /// that is set adds one condition, and the conditions are joined with AND. Example:
        /// HardwareType C3_TPR with CTS V_2_1 gives "SELECT * FROM t WHERE HW_TYPE = 'C3_TPR' AND
        /// CTS_VERSION = 'V_2_1'".
        /// </summary>
        private string GenerateDBQuery(QiQueryObject qiQuery = null)
        {
            var query = new StringBuilder($"SELECT * FROM {m_tablename}");

            if (qiQuery != null)
            {
                var conditions = new List<string>();

                if (qiQuery.HardwareType != HWType.NONE)
                {
                    var hwTypeCondition = "";
                    // MPP_TPT and C3_TPT each also match rows of the other type; every other type
                    // matches only itself.
                    switch(qiQuery.HardwareType)
                    {
                        case HWType.MPP_TPT:
                            hwTypeCondition = $"(HW_TYPE = '{qiQuery.HardwareType}' OR HW_TYPE = 'C3_TPT')";
                            break;
                        case HWType.C3_TPT:
                            hwTypeCondition = $"(HW_TYPE = '{qiQuery.HardwareType}' OR HW_TYPE = 'MPP_TPT')";
                            break;
                        default:
                            hwTypeCondition = $"HW_TYPE = '{qiQuery.HardwareType}'";
                            break;
                    }
                    conditions.Add(hwTypeCondition);
                }
                if (qiQuery.CTS_SpecificationVersion != CTS_Version.NONE)
                {
                    conditions.Add($"CTS_VERSION = '{qiQuery.CTS_SpecificationVersion}'");
                }
                if (qiQuery.PowerProfile != PowerProfile.NONE)
                {
                    // Matches the profile either as the whole value or as a piece joined to other
                    // parts. For EPP, this matches 'EPP', 'BPP_EPP', 'EPP_MPP' and 'BPP_EPP_MPP'.
                    // In LIKE, the _ character stands for any single character.
                    var powerProfileCondition = $"(POWER_PROFILE = '{qiQuery.PowerProfile}'" +
                        $" OR POWER_PROFILE LIKE '%_{qiQuery.PowerProfile}'" +
                        $" OR POWER_PROFILE LIKE '{qiQuery.PowerProfile}_%'" +
                        $" OR POWER_PROFILE LIKE '%_{qiQuery.PowerProfile}_%')";
                    conditions.Add(powerProfileCondition);
                }
                // Item1 switches this filter on, and the name of Item2 must equal APPMODE; rows
                // marked BOTH always pass. Only tables with an APPMODE column can take this
                // filter.
                if (qiQuery.IsPositionFilter.Item1)
                {
                    conditions.Add($"(APPMODE = '{qiQuery.IsPositionFilter.Item2}'" +
                        " OR APPMODE = 'BOTH')");
                }
                // If every field of the filter object is NONE or off, no WHERE clause is added and
                // every row is returned.
                if (conditions.Count > 0)
                {
                    query.Append(" WHERE " + string.Join(" AND ", conditions));
                }
            }
            return query.ToString();
        }
        /// <summary>
        /// This method will help to map queried values by user to Test case model
        /// which can be converted to Dictionary Type 
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private Dictionary<int, T> MapResult(SqliteDataReader reader)
        {

            // Keyed by ID; a later row with the same ID replaces the earlier one.
            var result = new Dictionary<int, T>();
            // Fetched once and reused for every row. Each public property needs a column with the
            // same name in the result, because reading a missing column fails.
            var properties = typeof(T).GetProperties();
            while (reader.Read())
            {
                var instance = new T();
                MappWithCollection(reader, properties, instance);
                // Get the ID property specifically
                var idProperty = typeof(T).GetProperty("ID");
                // For a type without an ID property, rows are still mapped but none are added, so
                // the result is empty.
                if (idProperty != null)
                {
                    var idValue = idProperty.GetValue(instance);
                    int id;

                    // Int IDs are used as they are, and string IDs are parsed. An ID of any other
                    // type drops the row.
                    if (idValue is int)
                    {
                        id = (int)idValue;
                        result[id] = instance; // Store the instance with the int ID
                    }
                    else if (idValue is string)
                    {
                        if (int.TryParse((string)idValue, out id))
                        {
                            result[id] = instance; // Store the instance with the converted int ID
                        }
                    }

                }
            }
            return result;
        }
        /// <summary>
        /// Fills the instance from the current row. NULL columns leave the property at its default.
        /// List values not written as JSON arrays are split; every other value is converted by
        /// property type through a fixed order of checks. Those checks end with JSON
        /// deserialization for text starting with { or [, and with a raw assignment otherwise.
        /// </summary>
        private static void MappWithCollection(SqliteDataReader reader, PropertyInfo[] properties, T instance)
        {


            // Map each column to the corresponding property of the T class
            foreach (var property in properties)
            {

                // A DBNull column is skipped, so the property keeps the value new T() gave it.
                if (!Convert.IsDBNull(reader[property.Name]))
                {
                    var dbValueobj = reader[property.Name];
                    var propertyType = property.PropertyType;
                    // List properties whose value is not a JSON array are split on commas or "|".
                    // Other list element types get nothing set.
                    if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) && !dbValueobj.ToString().StartsWith("["))
                    {
                        // Each piece of an enum list is trimmed and parsed by name, so "BPP,
                        // EPP|MPP" gives [BPP, EPP, MPP]. An unknown name throws.
                        if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) && propertyType.GenericTypeArguments[0].IsEnum)
                        {
                            var enumType = propertyType.GenericTypeArguments[0];
                            var parsedStrings = dbValueobj.ToString().Split(new[] { ',', '|' });
                            // The list is built through reflection because its element type is
                            // known only at run time.
                            var listInstance = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(enumType));
                            foreach (var str in parsedStrings)
                            {
                                listInstance.Add(Enum.Parse(enumType, str.Trim()));

                            }
                            property.SetValue(instance, listInstance);
                        }
                        else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) && propertyType.GenericTypeArguments[0] == typeof(int))
                        {
                            var parsedStrings = dbValueobj.ToString().Split(new[] { ',', '|' });
                            // These pieces are not trimmed, but int.Parse accepts spaces around a
                            // number. An empty piece, such as the middle one in "1,,2", throws.
                            var intList = parsedStrings.Select(int.Parse).ToList();
                            property.SetValue(instance, intList);
                        }
                        else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) && propertyType.GenericTypeArguments[0] == typeof(string))
                        {
                            // Pieces are trimmed here, so "a, b|c" becomes ["a", "b", "c"].
                            var parsedStrings = dbValueobj.ToString().Split(new[] { ',', '|' }).Select(v => v.Trim()).ToList();
                            property.SetValue(instance, parsedStrings);
                        }
                    }
                    else
                    {
                        // To read Enum Types
                        if (propertyType.IsEnum)
                        {
                            // Parses by member name. Numeric text such as "2" also parses, giving
                            // the member with that value.
                            var enumValue = Enum.Parse(propertyType, dbValueobj.ToString());
                            property.SetValue(instance, enumValue);
                        }
                        else if (propertyType == typeof(int) || propertyType == typeof(int?))
                        {
                            // SQLite integer columns arrive as long, so Convert narrows them to
                            // int; a value outside the int range throws.
                            property.SetValue(instance, Convert.ToInt32(dbValueobj));
                        }
                        else if (propertyType == typeof(double) || propertyType == typeof(double?))
                        {
                            property.SetValue(instance, Convert.ToDouble(dbValueobj));
                        }
                        else if (propertyType == typeof(decimal) || propertyType == typeof(decimal?))
                        {
                            property.SetValue(instance, Convert.ToDecimal(dbValueobj));
                        }
                        else if (propertyType == typeof(float) || propertyType == typeof(float?))
                        {
                            property.SetValue(instance, Convert.ToSingle(dbValueobj));
                        }
                        else if (propertyType == typeof(bool) || propertyType == typeof(bool?))
                        {
                            // A number converts to true when it is non-zero. Text must read "True"
                            // or "False".
                            property.SetValue(instance, Convert.ToBoolean(dbValueobj));
                        }
                        else if (propertyType == typeof(DateTime) || propertyType == typeof(DateTime?))
                        {
                            property.SetValue(instance, Convert.ToDateTime(dbValueobj));
                        }
                        else if (propertyType == typeof(string))
                        {
                            property.SetValue(instance, Convert.ToString(dbValueobj));
                        }
                        else if (Nullable.GetUnderlyingType(propertyType) != null)
                        {
                            Type nullableEnumType = Nullable.GetUnderlyingType(propertyType);
                            if (nullableEnumType.IsEnum)
                            {
                                var enumValue = Enum.Parse(nullableEnumType, dbValueobj.ToString());
                                property.SetValue(instance, enumValue);
                            }
                            else
                            {
                                // Handle nullable non-enum types
                                if (nullableEnumType == typeof(int))
                                    property.SetValue(instance, Convert.ToInt32(dbValueobj));
                                else if (nullableEnumType == typeof(double))
                                    property.SetValue(instance, Convert.ToDouble(dbValueobj));
                                else if (nullableEnumType == typeof(decimal))
                                    property.SetValue(instance, Convert.ToDecimal(dbValueobj));
                                else if (nullableEnumType == typeof(float))
                                    property.SetValue(instance, Convert.ToSingle(dbValueobj));
                                else if (nullableEnumType == typeof(bool))
                                    property.SetValue(instance, Convert.ToBoolean(dbValueobj));
                                else if (nullableEnumType == typeof(DateTime))
                                    property.SetValue(instance, Convert.ToDateTime(dbValueobj));
                            }
                        }
                        else if (dbValueobj.ToString().StartsWith("{") || dbValueobj.ToString().StartsWith("["))
                        {
                            // It's a JSON object or array
                            try
                            {
                                dynamic json = JSONSerializer.DeserializeUsingJSONConvert(dbValueobj.ToString(), propertyType);
                                property.SetValue(instance, json);
                            }
                            catch (Exception ex)
                            {
                                // Handle the exception appropriately if the JSON deserialization fails
                                Console.WriteLine($"Failed to deserialize {property.Name}: {ex.Message}");
                            }
                        }
                        else
                        {
                            // Any other type receives the raw column value, so that value must
                            // already be assignable to the property.
                            property.SetValue(instance, dbValueobj);
                        }
                    }
                }
            }
        }
    }
}
