using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AppFrameWork
{
    /// <summary>
    /// O(1) runtime lookup tables built once from the JsonPathAttribute annotations
    /// on ESDFElement.  Add a new JSON path by adding an attribute to the enum entry –
    /// no changes to this file or the parser are needed.
    /// </summary>
    public static class JsonFieldLookup
    {
        /// <summary>JSON property path → ESDFElement, case-insensitive.</summary>
        public static readonly IReadOnlyDictionary<string, ESDFElement> PathToEnum;

        /// <summary>ESDFElement → ordered array of JSON paths (for fallback traversal).</summary>
        public static readonly IReadOnlyDictionary<ESDFElement, string[]> EnumToPaths;

        static JsonFieldLookup()
        {
            // Paths compare case-insensitively, so "Name" and "name" resolve to the same element.
            var pathToEnum = new Dictionary<string, ESDFElement>(StringComparer.OrdinalIgnoreCase);
            var enumToPaths = new Dictionary<ESDFElement, string[]>();

            // Enum members without a JsonPathAttribute are skipped and never appear in either
            // table.
            foreach (var field in typeof(ESDFElement).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var element = (ESDFElement)field.GetValue(null);
                var attr    = field.GetCustomAttribute<JsonPathAttribute>();
                if (attr == null) continue;

                // Copied to an array so the stored path order matches the attribute's declared
                // order.
                enumToPaths[element] = attr.Paths.ToArray();
                foreach (var path in attr.Paths)
                    pathToEnum[path] = element;
            }

            PathToEnum = pathToEnum;
            EnumToPaths = enumToPaths;
        }
    }
}
