/*
 * Declares the version, hardware and power-profile enums, which serve as filter values and are
 * parsed from column text. Also declares a test-case model whose read-only properties each return
 * a private field that is initialized to a default.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SQLiteORM
{
    /// <summary>
    /// Member names are matched as text against CTS_VERSION columns and written into queries. NONE,
    /// the last member, means no version filter.
    /// </summary>
    public enum CTS_Version : ushort
    {
        V_1_2_4 = 0,
        V_1_3_3,
        Quavilor_PPDE,
        Quavilor_PPDE_2_0,
        V_2_0_1,
        V_2_1,
        V_2_2_1,
        MPP_V2_0_1,
        MPP,
        MPP_V2_1,
        MPP_V2_2_1,
        V_2_0_0,
        V_2_3_1,
        MPP_V2_3_1,
        NONE
    }
    /// <summary>
    /// Only C3_TPR is given an explicit value. NONE sits in the middle at 4, so C3 and MPP follow
    /// as 5 and 6.
    /// </summary>
    public enum HWType : byte
    {
        C3_TPR = 0,
        C3_TPT,
        MPP_TPR,
        MPP_TPT,
        NONE,
        C3,
        MPP
    }
    /// <summary>
    /// MCPE is pinned to 7, so no member has the value 6, and MPP15 through NONE run from 8 to 12.
    /// </summary>
    public enum PowerProfile : ushort
    {
        BPP = 0,
        EPP5,
        EPP,
        MPP,
        APP,
        MCPM,
        MCPE = 7,
        MPP15,
        MPP25,
        APP15,
        APP25,
        NONE
    }
    public class USBPDTestCaseModel
    {
        
        public string BRIVATRATestID
        {
            get
            {
                return _brivatraTestID;
            }
        }
        public string TestCaseName
        {
            get
            {
                return _testCaseName;
            }
        }
        public string TestCaseDescription
        {
            get
            {
                return _testDescription;
            }
        }
        public HWType HardwareType
        {
            get
            {
                return _hWType;
            }
        }
        public CTS_Version CTS_SpecificationVersion
        {
            get
            {
                return _version;
            }
        }
        public PowerProfile PowerProfile
        {
            get
            {
                return _powerProfile;
            }
        }
        public string Position { 
            get
            {
                return _position;
            }
        }
        public string TestID { 
            get
            {
                return _testID;
            }
        }
        public string TestSaveName {
            get
            {
                return _testSaveName;
            }
        }
        public string SubTestID {
            get
            {
                return _subtestID;
            }
        }
        public bool IsSSCheckEnabled { 
            get { 
                return _ssCheckEnabled;
            }
        }
        public bool IsBetaTestCase { 
            get
            {
                return _betaTestCase;
            }
        }
        /// <summary>
        /// Returns the same list instance on every call, so changes a caller makes through it stay
        /// in the model.
        /// </summary>
        public List<byte> DMAChannelsRequired { 
            get {
                return _dmaChannels;
            }
        }
        public string TestGroup { 
            get 
            {
                return _testGroupName;
            }
        }
        public int NoPingTestStopTimeout
        {
            get
            {
                return _noPingTeststoptimeOut;
            }
        }
        private string _brivatraTestID = "";
        private string _testCaseName = "";
        private string _testDescription = "";
        private HWType _hWType = HWType.NONE;
        /// <summary>
        /// The defaults differ: the version starts at V_2_1 and the profile at BPP, while the
        /// hardware type starts at NONE.
        /// </summary>
        private CTS_Version _version = CTS_Version.V_2_1;
        private PowerProfile _powerProfile = PowerProfile.BPP;
        private string _coilType = "";
        private string _position = "";
        private string _testID="";
        private string _testSaveName = "";
        private string _subtestID = "";
        private bool _ssCheckEnabled = false;
        private bool _betaTestCase = false;
        private List<byte> _dmaChannels = new List<byte>();
        private string _testGroupName = "";
        private int _noPingTeststoptimeOut = 0;
        private string _rFOPosition = "";
        private string _fODPosition = "";


    }
}
