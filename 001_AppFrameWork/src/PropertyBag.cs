using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// One stored setting: its key, the type its value has, the default and the current value.
    /// </summary>
    public class Property
    {
        public PropertyItem Item;
        public Type ValueType;
        public object DefaultValue;
        public object Value;

        public Property(PropertyItem item, Type valueType, object defaultValue, object value)
        {
            Item = item;
            ValueType = valueType;
            DefaultValue = defaultValue;
            Value = value;
        }
    }

    /// <summary>
    /// The persisted settings store. The modules add every property with its default first, then
    /// _LoadProperyFile takes the saved values from PropertyBag.json in AppRoot, and
    /// SavePropertyFile writes the current values back.
    /// </summary>
    public class PropertyBag
    {
        private const string PropertyFileName = "PropertyBag.json";
        private readonly Dictionary<PropertyItem, Property> m_Properties = new Dictionary<PropertyItem, Property>();
        private readonly object m_lock = new object();

        public string AppRoot { get; }

        public PropertyBag(string appRoot)
        {
            AppRoot = appRoot;
        }

        private string PropertyFileLoc
        {
            get { return Path.Combine(AppRoot, PropertyFileName); }
        }

        /// <summary>
        /// Adds the property, or replaces the one already stored under the same key.
        /// </summary>
        public void AddProperty(Property property)
        {
            lock (m_lock)
            {
                m_Properties[property.Item] = property;
            }
        }

        /// <summary>
        /// Returns the current value, or null when the property was never added.
        /// </summary>
        public dynamic GetPropertyValue(PropertyItem item)
        {
            lock (m_lock)
            {
                Property property;
                return m_Properties.TryGetValue(item, out property) ? property.Value : null;
            }
        }

        /// <summary>
        /// Sets the current value; a property never added is added with the value's type.
        /// </summary>
        public void UpdateProperty(PropertyItem item, object value)
        {
            lock (m_lock)
            {
                Property property;
                if (m_Properties.TryGetValue(item, out property))
                    property.Value = value;
                else
                    m_Properties[item] = new Property(item, value?.GetType() ?? typeof(object), value, value);
            }
        }

        /// <summary>
        /// Returns the current value of the property named itemName as text, or "" when there is
        /// no such property or it holds null.
        /// </summary>
        public string GetValue(string itemName)
        {
            PropertyItem item;
            if (!Enum.TryParse(itemName, out item))
                return "";
            object value = GetPropertyValue(item);
            return value?.ToString() ?? "";
        }

        /// <summary>
        /// Writes every property's current value, keyed by name, to the property file.
        /// </summary>
        public bool SavePropertyFile()
        {
            try
            {
                lock (m_lock)
                {
                    var values = m_Properties.Values.ToDictionary(p => p.Item.ToString(), p => p.Value);
                    File.WriteAllText(PropertyFileLoc, JsonConvert.SerializeObject(values, Formatting.Indented));
                }
                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "PropertyBag: SavePropertyFile()->" + ex);
                return false;
            }
        }

        /// <summary>
        /// Takes the saved values of the properties already added, converted to each property's
        /// type. Saved entries for properties not added, and entries that do not convert, are
        /// skipped; a missing file leaves every value as it is.
        /// </summary>
        public bool _LoadProperyFile()
        {
            try
            {
                if (!File.Exists(PropertyFileLoc))
                    return false;
                var saved = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(PropertyFileLoc));
                lock (m_lock)
                {
                    foreach (var property in m_Properties.Values)
                    {
                        JToken token;
                        if (saved == null || !saved.TryGetValue(property.Item.ToString(), out token))
                            continue;
                        try
                        {
                            property.Value = token.Type == JTokenType.Null ? null : token.ToObject(property.ValueType);
                        }
                        catch (Exception ex)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "PropertyBag: _LoadProperyFile() " + property.Item + "->" + ex.Message);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "PropertyBag: _LoadProperyFile()->" + ex);
                return false;
            }
        }
    }
}
