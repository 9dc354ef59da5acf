/*
 * Declares a data contract for per-specification test data along with several attributes that
 * carry one fixed value each. TestChangeData's four-argument constructor fills its fields from
 * text, including the power profile, while its parameterless one resets them to empty values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Dynamic;
using System.IO.Ports;
using CalibLibrary;
using Microsoft.Win32;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Windows.Forms;

namespace AppFrameWork
{
    [DataContract]
    public class TestChangeData
    {
        [DataMember]
        public QIAppMode SelectedSpecVersion = QIAppMode.NONE;
        
        [DataMember]
        public string _testID = "";
        [DataMember]
        public string _ShortIDtoSave = "";
        [DataMember]
        public string _chapter = "";
        [DataMember]
        public SupportedPowerProfile SupppowerProfile = SupportedPowerProfile.NONE;

        /// <summary>
        /// When appendStringtoIDtosave is null or empty the test ID doubles as the saved short ID;
        /// for example ("T1", "", ...) stores "T1" in both fields.
        /// </summary>
        public TestChangeData(string testID, string appendStringtoIDtosave, string chapter,string SupportProfile)
        {
            _testID = testID;
            if (string.IsNullOrEmpty(appendStringtoIDtosave))
                _ShortIDtoSave = testID;
            else
                _ShortIDtoSave = appendStringtoIDtosave;
            _chapter = chapter;
            // A case-sensitive parse; text that names no SupportedPowerProfile member leaves the
            // field at the enum's zero value, and the returned result is ignored.
            Enum.TryParse(SupportProfile, out SupppowerProfile);
        }

        public TestChangeData()
        {
            SelectedSpecVersion = QIAppMode.NONE;
            _testID = "";
            _ShortIDtoSave = "";
            _chapter = "";
        }
    }

    /// <summary>
    /// Applying attribute on test method to ignore in itration
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class IgnoreUTFTMethod : Attribute
    {
        /// <summary>
        /// Carries no data; its mere presence on a method is the marker.
        /// </summary>
        public IgnoreUTFTMethod()
        {

        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class EPTCodeShortForm : Attribute
    {
        private string _eptshortform = "";

        public EPTCodeShortForm(string value)
        {
            _eptshortform = value;
        }
        public virtual string getEPT_shortform
        {
            get { return _eptshortform; }
        }
    }


    [AttributeUsage(AttributeTargets.All)]
    public class SpecVerValue : Attribute
    {
        private byte specVersionVal = 0;

        public SpecVerValue(byte dlength)
        {
            specVersionVal = dlength;
        }
        public virtual byte getSpecVerValue
        {
            get { return specVersionVal; }
        }
    }
    /// <summary>
    /// At most one per field; calling it with no paths gives an empty Paths list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class JsonPathAttribute : Attribute
    {
        public IReadOnlyList<string> Paths
        {
            get;
        }


        public JsonPathAttribute(params string[] paths)
        {
            Paths = paths;
        }
    }
}
