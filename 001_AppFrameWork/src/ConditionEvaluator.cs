using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// Evaluates an ESDF condition of the test database (ESDFCONDITION, SUBSTANTIALCONDITION)
    /// against the project's ESDF values. Each property of the condition names an ESDF element
    /// and the value, or the array of values, it must hold; all properties must hold, so the
    /// empty condition "{}" always holds. Values compare as text, ignoring case.
    /// </summary>
    public class ConditionEvaluator
    {
        private readonly Dictionary<ESDFElement, object> m_EsdfValues;

        public ConditionEvaluator(Dictionary<ESDFElement, object> esdfValues)
        {
            m_EsdfValues = esdfValues ?? new Dictionary<ESDFElement, object>();
        }

        public bool EvaluateCondition(JObject condition)
        {
            foreach (JProperty property in condition.Properties())
            {
                ESDFElement element;
                object value;
                // An element the enum does not know, or that the project has no value for, fails.
                if (!Enum.TryParse(property.Name, out element) || !m_EsdfValues.TryGetValue(element, out value) || value == null)
                    return false;
                IEnumerable<JToken> allowed = property.Value is JArray array ? array : new[] { property.Value };
                // A field the UI sends as a list (several choices) holds when any of its items does.
                IEnumerable<string> held = value is JArray list ? list.Select(x => x.ToString()) : new[] { value.ToString() };
                if (!allowed.Any(x => held.Any(h => string.Equals(x.ToString(), h, StringComparison.OrdinalIgnoreCase))))
                    return false;
            }
            return true;
        }
    }
}
