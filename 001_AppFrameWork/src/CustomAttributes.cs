using CalibLibrary;
using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Attribute whose argument lists spec notes joined by '&amp;', parsed case-insensitively into
    /// ValmedexNumber values.
    /// </summary>
    public class VALMEDEX : Attribute
    {
        List<ValmedexNumber> applicableValmedex = new List<ValmedexNumber>();
        public VALMEDEX(string valmedexString)
        {
            try
            {
                applicableValmedex = new List<ValmedexNumber>();
                var lNotalchs = valmedexString.Split('&');
                foreach (var item in lNotalchs)
                {
                    ValmedexNumber valmedexNumber = ValmedexNumber.none;
                    // A part that does not parse is logged and skipped, so the list holds only the
                    // parts that parsed.
                    if (Enum.TryParse(item, true, out valmedexNumber))
                        applicableValmedex.Add(valmedexNumber);
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "VALMEDEX Ciritical Exception unexpected valmedex string " + valmedexString);
                }
            }
            catch (Exception ex)
            {
                // A null argument ends up here through Split and leaves the list empty.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("VALMEDEX Ciritical Exception {0}", ex));
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<ValmedexNumber> GetValmedexNumbers()
        {
            return applicableValmedex;
        }
    }
    class CustomAttributes
    {
    }

    /// <summary>
    /// Packet length in bytes of a message value, read back through GetMsgLengthfromEnum.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class MessageLength : Attribute
    {
        private double _msgLength = 0;

        public MessageLength(double dlength)
        {
            _msgLength = dlength;
        }
        public virtual double MsgLength
        {
            get { return _msgLength; }
        }
    }

    /// <summary>
    /// Short packet name (e.g. "GET/xid"), read back through GetPacketShortForm.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PacketShortForm : Attribute
    {
        private string _packetshortform = "";

        public PacketShortForm(string value)
        {
            _packetshortform = value;
        }
        public virtual string getpacketshortform
        {
            get { return _packetshortform; }
        }
    }

    /// <summary>
    /// Text value of a command enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class StringValue : Attribute
    {
        private string _value = "";

        public StringValue(string value)
        {
            _value = value;
        }
        public virtual string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Packet header byte of a message value, read back through GetPacketHeader.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class Header : Attribute
    {
        private int _header = 0;

        public Header(int value)
        {
            _header = value;
        }
        public virtual int PacketHeaderValue
        {
            get { return _header; }
        }
    }

    /// <summary>
    /// Spec notice number (e.g. "240703-1"), read back through GetValmedexNumberFromENUM.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ValmedexNoticeNumber : Attribute
    {
        private string _valmedexNumber = "";

        public ValmedexNoticeNumber(string value)
        {
            _valmedexNumber = value;
        }
        public virtual string getValmedexNumber
        {
            get { return _valmedexNumber; }
        }
    }

    /// <summary>
    /// Short name of a phase, read back through GetShortNameFromENUM.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class TestIDShortForm : Attribute
    {
        private string _testIdShortForm = "";

        public TestIDShortForm(string value)
        {
            _testIdShortForm = value;
        }
        public virtual string virtualTestIdShortForm
        {
            get { return _testIdShortForm; }
        }
    }

    /// <summary>
    /// Display colour (e.g. "#8dc63f"), read back through GetColorCodefromEnum.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ColorCode : Attribute
    {
        private string _colorCode = "";

        public ColorCode(string value)
        {
            _colorCode = value;
        }
        public virtual string getColorCode
        {
            get { return _colorCode; }
        }
    }

    /// <summary>
    /// Whether a test needs a scope, read back through GetScopeReqfromEnum.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ScopeRequirementAttribute : Attribute
    {
        public ScopeRequirementAttribute(bool value)
        {
            ScopeRequired = value;
        }
        public bool ScopeRequired { get; }
    }

    /// <summary>
    /// RP offset text, read back through GetRpOffsetFromEnum.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RPOffset : Attribute
    {
        public RPOffset(string value)
        {
            RPOffst = value;
        }
        public string RPOffst { get; }
    }

    /// <summary>
    /// Supported specification text, read back through GetSpecSupportedTest.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SpecSupportedTest : Attribute
    {
        public SpecSupportedTest(string value)
        {
            virtualSpecSupportedTest = value;
        }
        public string virtualSpecSupportedTest { get; }
    }

    /// <summary>
    /// Whether a test is position free, read back through GePositionFreeENUM.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PositionFree : Attribute
    {
        public PositionFree(bool value)
        {
            isPositionFree = value;
        }
        public bool isPositionFree { get; }
    }

    /// <summary>
    /// Tool tip text, read back through GetToolTipFromENUM.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class Tooltip : Attribute
    {
        public Tooltip(string value)
        {
            getToolTipDescription = value;
        }
        public string getToolTipDescription { get; }
    }

    /// <summary>
    /// MPP test group name, matched by GetEnumFromMPPTestGroupDescription.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class MPPTestGroup : Attribute
    {
        public MPPTestGroup(string value)
        {
            getMppTestGroup = value;
        }
        public string getMppTestGroup { get; }
    }

    /// <summary>
    /// Marks a value as not implemented, read back through GetIsImplementedfromEnum.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class IsNotImplemented : Attribute
    {
        public IsNotImplemented(bool value = true)
        {
            NotImplemented = value;
        }
        public bool NotImplemented { get; }
    }

    /// <summary>
    /// Test IDs per specification version, read back through GetTestIDfromSpecVersionfromEnum.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class TestIDfromSpecVersion : Attribute
    {
        public Dictionary<QIAppMode, TestChangeData> getTestIDforCertification { get; } = new Dictionary<QIAppMode, TestChangeData>();
    }
}
