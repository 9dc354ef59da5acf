using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// Walks a JObject tree and collects every non-object token (leaf value or JSON array)
    /// into a flat Dictionary&lt; ESDFElement, object &gt;.
    ///
    /// Resolution per node path:
    ///   1. PathToEnum gives us the ESDFElement member directly → O(1) dictionary lookup per leaf.
    ///
    /// Type conversion rules:
    ///   Integer tokens  → int   if it fits, otherwise long
    ///   Float           → decimal, or double if it cannot be parsed as decimal
    ///   True/False      → bool
    ///   String          → string
    ///   JSON array      → typed array (string[], bool[], int[], long[], decimal[]) or object[]
    ///   JSON object     → Dictionary&lt;string,object&gt; (only for object-valued leaf nodes)
    ///   Null / Undefined→ null
    /// </summary>
    public static class JsonFlattener
    {
        /// <summary>
        /// Flattens <paramref name="root"/> into a boxed-free dictionary.
        /// </summary>
        /// <param name="root">The fully parsed JObject.</param>
        /// <returns>
        ///   Dictionary keyed by ESDFElement.
        ///   Values are already typed: int, long, double, decimal, bool, string,
        ///   arrays, or Dictionary&lt;string,object&gt; (nested objects).
        /// </returns>
        public static Dictionary<ESDFElement, object> Flatten(JObject root)
        {
            var result = new Dictionary<ESDFElement, object>();
            FlattenInternal(root, string.Empty, result);
            return result;
        }

        // -----------------------------------------------------------------
        //  Recursive descent
        // -----------------------------------------------------------------

        private static void FlattenInternal(
            JToken token,
            string currentPath,
            Dictionary<ESDFElement, object> result)
        {
            switch (token)
            {
                // Only objects are descended into; arrays are treated as leaves and converted
                // whole.
                case JObject obj:
                    // Recurse into every child property, extending the path.
                    foreach (JProperty prop in obj.Properties())
                    {
                        // Top-level properties use the bare name; nested ones join with dots, e.g.
                        // "a.b.c".
                        string childPath = string.IsNullOrEmpty(currentPath)
                            ? prop.Name
                            : currentPath + "." + prop.Name;

                        FlattenInternal(prop.Value, childPath, result);
                    }
                    break;

                // Paths with no registered element are dropped, so unknown JSON fields never reach
                // the result.
                default:
                    // Reached a leaf (or array) – attempt to resolve the enum.
                    // Later occurrences of the same path overwrite earlier ones.
                    if (JsonFieldLookup.PathToEnum.TryGetValue(currentPath, out ESDFElement element))
                    {
                        // Values are stored as converted objects, so nulls from JSON appear as
                        // null entries under the key.
                        result[element] = ConvertJTokenToDynamic(token);
                    }
                    break;
            }
        }

        // -----------------------------------------------------------------
        //  Type coercion (avoids boxing overhead at call site)
        // -----------------------------------------------------------------

        /// <summary>
        /// Converts a leaf JToken to the narrowest correct CLR boxed type.
        /// For JSON arrays it recursively converts every element.
        /// </summary>
        internal static object ConvertJTokenToDynamic(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return null;

            switch (token.Type)
            {
                case JTokenType.Boolean:
                    return token.Value<bool>();

                case JTokenType.Integer:
                    // Keep int when the value fits; avoids downstream Convert.ToInt32 calls.
                    long longVal = token.Value<long>();
                    // Example: 3000000000 exceeds int.MaxValue and stays a long; 42 becomes an
                    // int.
                    return (longVal >= int.MinValue && longVal <= int.MaxValue)
                        ? (object)(int)longVal
                        : longVal;

                case JTokenType.Float:
                    // Decimal precision is preferred over double.
                    if (decimal.TryParse(token.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var decVal))
                        return decVal;
                    // Reached for values decimal cannot hold, such as exponents beyond its range.
                    return token.Value<double>();

                case JTokenType.String:
                    return token.Value<string>();

                case JTokenType.Date:
                    return token.Value<DateTime>();

                case JTokenType.Guid:
                    return token.Value<Guid>();

                case JTokenType.Uri:
                    return token.Value<Uri>();

                case JTokenType.TimeSpan:
                    return token.Value<TimeSpan>();

                case JTokenType.Bytes:
                    // Base64-encoded payloads.
                    return token.Value<byte[]>();

                // JSON array → convert each element recursively into a typed array.
                case JTokenType.Array:
                    var arr = (JArray)token;
                    // An empty array yields an empty object[] rather than a typed array.
                    if (!arr.Any()) return new object[0];

                    // Optimization: Check if all elements are of the same basic type
                    // to avoid recursive conversion overhead for simple arrays.
                    if (arr.All(x => x.Type == JTokenType.String))
                        return arr.Values<string>().ToArray();

                    // Mixed arrays fall through these checks in order, so the narrowest matching
                    // element type wins.
                    if (arr.All(x => x.Type == JTokenType.Boolean))
                        return arr.Values<bool>().ToArray();

                    // Every element must fit in int; one out-of-range value sends the whole array
                    // to long[].
                    if (arr.All(x => x.Type == JTokenType.Integer && x.Value<long>() >= int.MinValue && x.Value<long>() <= int.MaxValue))
                        return arr.Values<int>().ToArray();

                    if (arr.All(x => x.Type == JTokenType.Integer))
                        return arr.Values<long>().ToArray();

                    // Mixed integer and float arrays become decimal[] when every value fits, so
                    // integers are widened too.
                    if (arr.All(x => (x.Type == JTokenType.Float || x.Type == JTokenType.Integer)
                            && decimal.TryParse(x.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                        return arr.Select(x => decimal.Parse(x.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();

                    // Mixed types or complex objects: keep the recursive mapping.
                    return arr.Select(ConvertJTokenToDynamic).ToArray();

                // JSON object nested inside a leaf path (unusual) → plain dictionary.
                case JTokenType.Object:
                    // Nested objects here keep their own keys and are not mapped to elements.
                    return token.ToObject<Dictionary<string, object>>();

                // Fallback: return the raw underlying .NET value.
                default:
                    // Covers JValue kinds not listed above; other token kinds fall back to their
                    // JSON text.
                    try { return ((JValue)token).Value; }
                    catch { return token.ToString(); }
            }
        }
    }
}
