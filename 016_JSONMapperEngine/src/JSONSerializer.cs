/*
 * Converts objects to and from JSON text, and writes objects to disk in binary form. Writing JSON
 * uses Newtonsoft.Json first and falls back to DataContractJsonSerializer if that throws. Reading
 * JSON tries a strict Newtonsoft deserialization first. If that throws, it maps JSON keys onto
 * same-named instance fields one by one, recursing into nested objects and lists, so that good
 * fields still load when others fail. Errors are written to the host's debug logger and are not
 * rethrown, except where noted.
 */
using AppFrameWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;

namespace JSONMapperEngine
{
    /// <summary>
    /// This is a layer to handle JSON serialization.
    /// </summary>
    public static class JSONSerializer
    {
        #region Private
        
        /// <summary>
        /// Fallback writer for the public Serialize. It uses the object's runtime type for the data
        /// contract, and decodes the stream's bytes as UTF-8 to produce the string.
        /// </summary>
        private static string Serialize(object oObject)
        {
            string strSerialize = string.Empty;
            // The serializer is built from the runtime type, so the declared type of the caller's
            // variable has no effect on the output.
            DataContractJsonSerializer ser = new DataContractJsonSerializer(oObject.GetType());
            using (MemoryStream ms = new MemoryStream())
            {
                ser.WriteObject(ms, oObject);
                strSerialize = Encoding.UTF8.GetString(ms.ToArray());
            }
            return strSerialize;
        }

        /// <summary>
        /// Nothing is written when Filepath is null or empty. Errors are only logged; the data is
        /// written to a temporary file first, so a failure leaves the old file in place.
        /// </summary>
        public static void SerializeInBin(object oObject, string Filepath = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(Filepath))
                {
                    // For example, "state.bin" is first written as "state.bin.tmp".
                    // FileMode.Create overwrites any leftover temporary file from an earlier run.
                    string tempPath = Filepath + ".tmp";

                    IFormatter formatter = new BinaryFormatter();
                    using (Stream stream = new FileStream(tempPath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        formatter.Serialize(stream, oObject);
                        stream.Flush();
                    }

                    // File.Replace requires the destination to already exist, so a first write
                    // renames the temporary file with File.Move instead. Passing null as the
                    // backup name means no backup copy of the old file is kept.
                    if (File.Exists(Filepath))
                        File.Replace(tempPath, Filepath, null);
                    else
                        File.Move(tempPath, Filepath);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, (MethodBase.GetCurrentMethod()).Name, e);
            }
        }

        /// <summary>
        /// Counterpart of the private Serialize, using a DataContractJsonSerializer built for
        /// oType. It returns null whenever the text cannot be read, and logs the exception.
        /// </summary>
        private static object Deserialize(Type oType, string strRecieve)
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(oType);
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] data = Encoding.UTF8.GetBytes(strRecieve);
                    ms.Write(data, 0, data.Length);
                    // The write left the stream positioned at its end, so the position is rewound.
                    // Without this, ReadObject would see no data.
                    ms.Position = 0;
                    object output = serializer.ReadObject(ms);
                    return output;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} {1}", (MethodBase.GetCurrentMethod()).Name, e));
            }
            return null;
        }

        #endregion

        #region Public

        /// <summary>
        /// Serialize
        /// </summary>
        /// <param name="type"></param>
        /// <param name="ObjToSer"></param>
        /// <returns></returns>
        public static string Serialize(Type type, object ObjToSer)
        {
            // MB-47604 - In order to have a better control
            // We will use the Newotsoft.Json
            try
            {
                // Newtonsoft serializes the runtime type of ObjToSer. The type argument is only
                // used in the log message below.
                return JsonConvert.SerializeObject(ObjToSer);
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} - Exception during Newtonsoft.Json serialization for type {1}", MethodBase.GetCurrentMethod(), type));
                // Exceptions thrown by the DataContract fallback are not caught here and reach the
                // caller.
                return JSONSerializer.Serialize(ObjToSer);
            }

        }

        /// <summary>
        /// Function to Serialize JSON in to Object for given Type (MB-47604)
        /// </summary>
        /// <param name="strReceive">string JSON to deserialize</param>
        /// <param name="ofType">[in] Actual Type to be used to serialize</param>
        /// <returns>Converted Type Object. Return type Object with default values on exceptions</returns>
        public static dynamic DeserializeUsingJSONConvert(string strReceive, Type ofType)
        {
            object extractedData = null;

            try
            {
                // Stage one is a strict Newtonsoft read into ofType. It reports failure only when
                // that call throws.
                bool success = DeserializeJsonData(strReceive, ofType, out extractedData);

                // Stage two is field-by-field mapping. It can return a partly filled object in
                // which the fields that failed keep their default values.
                if (!success)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Deserialization failed. Attempt to map the param values.");
                    // Mapping
                    extractedData = MapPossibleFieldsToInstance(strReceive, ofType);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e));
                return Activator.CreateInstance(ofType);
            }

            // This covers a successful parse that produced null, for example the JSON text "null".
            // It also covers mapping for a type that is neither a class nor a List<>. In both
            // cases the caller receives a default-constructed instance instead of null.
            if (extractedData == null)
            {
                return Activator.CreateInstance(ofType);
            }

            // When the result is already exactly ofType and does not implement IConvertible, as
            // with ordinary classes and lists, ChangeType returns the same object.
            return Convert.ChangeType(extractedData, ofType);
        }

        /// <summary>
        /// Deserilize the JSON data via Newtonsoft.Json
        /// </summary>
        /// <param name="strReceive"></param>
        /// <param name="ofType"></param>
        /// <param name="extractedData"></param>
        /// <returns></returns>
        private static bool DeserializeJsonData(string strReceive, Type ofType, out object extractedData)
        {
            // A null result still counts as success. Only an exception sets this flag to false.
            bool success = true;

            try
            {
                extractedData = JsonConvert.DeserializeObject(strReceive, ofType);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e));
                extractedData = null;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Map possible fields to the instance.
        /// </summary>
        /// <param name="strReceive"></param>
        /// <param name="ofType"></param>
        /// <returns></returns>
        private static object MapPossibleFieldsToInstance(string strReceive, Type ofType)
        {
            // Check if the type is a generic list.
            if (ofType.IsGenericType && ofType.GetGenericTypeDefinition() == typeof(List<>))
            {
                // List<T> is checked before the IsClass branch because a list is also a class and
                // needs per-item mapping instead of field mapping.
                Type itemType = ofType.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(ofType);

                try
                {
                    // Each array element is read as a dictionary. Nested objects arrive as
                    // JObject, nested arrays as JArray, and JSON integers as long, which MapFields
                    // then converts.
                    var genericList = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(strReceive);

                    // If any element fails, the catch below still returns the list. Items mapped
                    // before the failing element remain in it, and later ones are dropped.
                    foreach (var jsonData in genericList)
                    {
                        var item = Activator.CreateInstance(itemType);
                        MapFields(jsonData, item);
                        list.Add(item);
                    }

                }
                catch (Exception e)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e));
                }

                return list;
            }
            else if (ofType.IsClass)
            {
                // Attempt to create an instance of the type and populate it with possible fields.
                object instance = Activator.CreateInstance(ofType);

                try
                {
                    // Top-level keys are matched against the instance's fields. Keys with no
                    // matching field are ignored.
                    var jsonData = JsonConvert.DeserializeObject<Dictionary<string, object>>(strReceive);
                    MapFields(jsonData, instance);
                }
                catch (Exception e)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e));
                }

                // The instance is returned even if parsing threw, so the caller may get an object
                // with only default field values.
                return instance;
            }

            // Value types such as int or structs reach this point. The caller turns null into
            // Activator.CreateInstance(ofType).
            return null;
        }
        /// <summary>
        /// Helper method to check if a type is considered "simple."
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static bool IsSimpleType(Type type)
        {
            // Nullable types are simple when their underlying type is. For example, int? unwraps
            // to int, which is primitive, so it counts as simple. DateTime? is also simple, while
            // TimeSpan is not in this list.
            return type.IsPrimitive ||
                   type == typeof(string) ||
                   type == typeof(DateTime) ||
                   type == typeof(decimal) ||
                   type == typeof(Guid) ||
                   type.IsEnum ||
                   (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) && IsSimpleType(type.GetGenericArguments()[0]));
        }
        /// <summary>
        /// Helper method to convert a simple value, including enums, Guid and nullable types.
        /// </summary>
        private static object ConvertSimpleValue(object value, Type targetType)
        {
            // The Nullable wrapper is removed first, so for example "7" into an int? field is
            // converted as an int.
            Type underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;
            // A null value stays null, which a nullable target accepts as-is.
            if (value == null)
                return null;
            if (underlying.IsEnum)
                return ConvertEnumValue(underlying, value);
            // JSON has no Guid type, so a Guid arrives as a string and is parsed from its text
            // form.
            if (underlying == typeof(Guid))
                return value is Guid ? value : Guid.Parse(value.ToString());
            // Convert.ChangeType without a culture argument uses the current culture. It narrows
            // or parses values, for example long 5 to int 5, double 2.5 to decimal 2.5, or "true"
            // to bool.
            return Convert.ChangeType(value, underlying);
        }
        /// <summary>
        /// Helper method to map fields of an object to values in a JSON object.
        /// </summary>
        /// <param name="jsonData"></param>
        /// <param name="instance"></param>
        private static void MapFields(Dictionary<string, object> jsonData, object instance)
        {
            // GetFields with these flags does not return private fields declared in base classes,
            // so such fields are never filled. Keys are matched by exact, case-sensitive field
            // name.
            try
            {
                // Get all public and private fields of the instance
                var fields = instance.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance); ;

                // Match JSON keys with field names
                foreach (var field in fields)
                {
                    // Fields with no matching key keep their current value. Keys with no matching
                    // field are ignored.
                    if (jsonData.ContainsKey(field.Name))
                    {
                        try
                        {
                            var value = jsonData[field.Name];

                            // Handle type-specific conversions
                            if (field.FieldType.IsEnum)
                            {
                                // JSON integers arrive as long and enum names as strings.
                                // ConvertEnumValue handles both.
                                value = ConvertEnumValue(field.FieldType, value);
                            }
                            else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                            {
                                // Handle lists dynamically
                                Type itemType = field.FieldType.GetGenericArguments()[0];
                                // A new list always replaces the field's existing list. If the
                                // JSON value is not an array, the field ends up as an empty list.
                                var list = Activator.CreateInstance(field.FieldType) as IList;

                                if (value is JArray jsonArray)
                                {
                                    foreach (var jsonItem in jsonArray)
                                    {
                                        // Handle simple types directly
                                        if (IsSimpleType(itemType))
                                        {
                                            // ToObject<object>() yields the raw primitive, and
                                            // ConvertSimpleValue narrows it. For example, long 5 becomes
                                            // int 5 for a List<int>.
                                            object itemInstance = ConvertSimpleValue(jsonItem.ToObject<object>(), itemType);
                                            list.Add(itemInstance);
                                        }
                                        else
                                        {
                                            // Handle complex objects
                                            object itemInstance = Activator.CreateInstance(itemType);

                                            // Object elements are mapped recursively. Any other
                                            // element is still converted to a dictionary, and an
                                            // element that cannot be converted throws. That
                                            // exception is caught per field, so the whole field
                                            // keeps its previous value.
                                            if (jsonItem is JObject jsonObj)
                                            {
                                                MapFields(jsonObj.ToObject<Dictionary<string, object>>(), itemInstance);
                                            }
                                            else
                                            {
                                                var dictItem = jsonItem.ToObject<Dictionary<string, object>>();
                                                MapFields(dictItem, itemInstance);
                                            }

                                            list.Add(itemInstance);
                                        }
                                    }
                                }

                                value = list;
                            }
                            else if (field.FieldType.IsArray && value is JArray arrayItems)
                            {
                                // Newtonsoft converts the whole array to the field's element type
                                // in one call. An array field whose value is not a JSON array
                                // falls through to the nested-object branch below.
                                value = arrayItems.ToObject(field.FieldType);
                            }
                            else if (field.FieldType.IsClass && field.FieldType != typeof(string))
                            {
                                // Handle nested objects
                                object nestedInstance = Activator.CreateInstance(field.FieldType);

                                // A nested JSON object becomes a fresh instance of the field type,
                                // filled by recursion. Any existing nested object in the field is
                                // replaced, not merged.
                                if (value is JObject jsonObj)
                                {
                                    MapFields(jsonObj.ToObject<Dictionary<string, object>>(), nestedInstance);
                                    value = nestedInstance;
                                }
                                else if (value is Dictionary<string, object> dictValue)
                                {

                                    MapFields(dictValue, nestedInstance);
                                    value = nestedInstance;
                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Expected a JSON object for field '" + field.Name + "', but got: " + (value?.GetType().Name ?? "null"));
                                    // This covers a JSON null or a scalar given for an object
                                    // field. The field keeps its current value instead of being
                                    // set to null.
                                    continue;
                                }


                            }
                            else if (value is IConvertible)
                            {
                                // Strings, long, double, bool and DateTime from the parser are
                                // IConvertible. For example, a Guid string into a Guid field is
                                // parsed here, and 3 into a double field becomes 3.0.
                                value = ConvertSimpleValue(value, field.FieldType);
                            }
                            else
                            {
                                if (field != null)
                                {
                                    // A null value for a non-object field, or a JArray for a
                                    // scalar field, ends up here. The field is left untouched.
                                    string actualTypeName = value != null ? value.GetType().Name : "null";
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, $"Cannot convert value '{value ?? "null"}' of type '{actualTypeName}' to type '{field.FieldType.Name}' for field '{field.Name}'.");
                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Field is null, unable to log conversion attempt.");
                                }
                                continue;
                            }

                            // Reached only when a converted value is ready. Every branch that
                            // cannot produce a value skips this line with continue.
                            field.SetValue(instance, value);
                        }
                        catch (Exception ex)
                        {
                            // Each field is handled in its own try block, so one bad field is
                            // logged and the remaining fields are still mapped.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, $"Error mapping field '{field.Name}': {ex}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A null dictionary, for example from the JSON text "null", throws at ContainsKey
                // and ends here, leaving the instance unmapped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e));
            }
        }
        /// <summary>
        /// Helper function to convert the enum value.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static object ConvertEnumValue(Type enumType, object value)
        {
            // The name is matched ignoring case, so "red" matches a member named Red. Enum.Parse
            // also accepts numeric strings such as "2".
            if (value is string)
            {
                return Enum.Parse(enumType, value.ToString(), ignoreCase: true);
            }
            else if (value is int || value is long || value is byte)
            {
                // ToObject does not require a defined member. For example, long 9 becomes an enum
                // value 9 even if no member has that value.
                return Enum.ToObject(enumType, value);
            }
            else
            {
                // Values such as double or bool are not converted. Null is returned in their
                // place, and the caller handles that null.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, $"Unsupported value type '{value.GetType()}' for enum conversion.");
            }

            return null;
        }

        #endregion
    }
}
