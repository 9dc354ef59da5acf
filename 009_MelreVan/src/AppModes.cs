using System.ComponentModel;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace MelreVan
{
    /// <summary>
    /// specifies the urlMode of the App, which decides the command to be executed
    /// </summary>
    public enum UrlAppMode
    {
        /// <summary>
        /// the app mode where we can execute custom command
        /// </summary>
        App = 0,
        /// <summary>
        /// connection setup app mode
        /// </summary>
        ConnectionSetup = 1,
        /// <summary>
        /// test configuration app mode
        /// </summary>
        TestConfiguration = 2,
        /// <summary>
        /// report generation app mode
        /// </summary>
        ReportsGeneration = 3,
        /// <summary>
        /// Custom Api configuration mode for C3 TPR
        /// </summary>
        CustomAPIConfiguration_C3TPR = 4,
        /// <summary>
        /// results app mode
        /// </summary>
        Results = 5,
        /// <summary>
        /// plot
        /// </summary>
        Plot = 6,
        /// <summary>
        /// Has no summary of its own. The explicit value 7 sets it apart from the C3 TPR
        /// configuration mode at 4, and follows Plot at 6.
        /// </summary>
        CustomAPIConfiguration_MPPTPR = 7
    }

    /// <summary>
    /// The Description text is the display name for each licence kind. The numbers are fixed
    /// explicitly, so reordering members keeps stored or transmitted values intact.
    /// </summary>
    public enum LicenseType
    {
        [Description("Demo")]
        DEMO = 0,
        [Description("Evaluation")]
        EVAL = 1,
        [Description("Permanent")]
        PERM = 2,
        [Description("Expired")]
        EXPIRED = 3,
        [Description("Developer Demo")]
        DEMO_DEVELOPER = 4,
        [Description("Developer Permanent")]
        PERM_DEVELOPER = 5,
        [Description("Unlicensed")]
        UNLICENSED = 6,
    }
    /// <summary>
    /// Only the first member has an explicit value. The rest count up from it, so inserting or
    /// reordering members changes the numbers of every later phase.
    /// </summary>
    public enum PhaseType
    {
        IDandConfigurationPhase = 0,
        PowerTransferPhase,
        Runtimemessage,
        Negotiotion,
        Calibration
    }

   
    public enum MeasurementChannels
    {
        [Description("Coil Voltage")]
        Coil_Voltage = 0,
        [Description("Coil Current")]
        Coil_Current = 1,
        [Description("Rectified Voltage")]
        Rectified_Voltage_UP = 2,
        [Description("Rectified Current")]
        Rectified_Current_UP = 3,
        /// <summary>
        /// The numbering jumps from 3 to 11 here. Values in between map to no channel, so a raw
        /// number cannot be treated as a dense index.
        /// </summary>
        [Description("Ambient Temperature")]
        Temperature_Channel1 = 11,
        [Description("Coil Temperature")]
        Temperature_Channel2 = 12,
        /// <summary>
        /// Not a real channel, so it has no Description.
        /// </summary>
        NONE = 20
    }

    /// <summary>
    /// Neither member has an explicit value, so CONNECTED is 0, which is also the default of an
    /// unset field.
    /// </summary>
    public enum EthernetConnectionState { CONNECTED, DISCONNECTED }
    
    /// <summary>
    /// There is no member with value 0, so a default-initialised field holds a value outside both
    /// named kinds.
    /// </summary>
    public enum ValidatorCoilType { MPP_TPR1 = 1,  Unknown=2}
    public enum HostState
    {
        READY = 0,
        BUSY = 1,
        ERROR = 2,
    }
    public enum EloadMode
    {
        CC_Mode = 0,
        CR_Mode = 1,
        CP_Mode = 2,
        CV_Mode = 3,
        Disable = 4,
        Others = 5,
    }

}
