using iHelper;

using System;

namespace AppFrameWork
{
    #region Command Processing
    /// <summary>
    /// Defining Set of Command, Get, Return, Exit and Search Help
    /// </summary>

    /// <summary>
    /// Defining Available Commands to Ping
    /// </summary>
    public enum AvailableCommandsToPing
    {
        // Defining & assigning String values for Commands
        [StringValue("Command")]
        COMMAND = 0x10000,

        /// <summary>
        /// Values start at 0x10000, in a range apart from the factory commands at 0x20000 and
        /// 0x40000.
        /// </summary>
        [StringValue("Description")]
        DESCRIPTION = 0x10001,

        [StringValue("Address")]
        ADDRESS = 0x10002,

        [StringValue("Verify")]
        VERIFY = 0x10003,

        [StringValue("Set")]
        SET = 0x10004,

        [StringValue("Set@ID")]
        SETID = 0x10005,

        [StringValue("Get")]
        GET = 0x10006,

        [StringValue("Get@ID")]
        GETID = 0x10007,

        [StringValue("Verb")]
        VERB = 0x10008,

        [StringValue("Noun")]
        NOUN = 0x10009,

        [StringValue("Parameter")]
        PARAMETER = 0x1000A,

        [StringValue("Interface")]
        INTERFACE = 0x1000B,

        /// <summary>
        /// The string value contains a space and is matched as written.
        /// </summary>
        [StringValue("Radix Value")]
        GETRADIXVALUE = 0x1000C,

        [StringValue("Return")]
        RETURN = 0x1000D,

        [StringValue("Exit")]
        EXIT = 0x1000E,
    }
    /// <summary>
    /// Differentiating the Type of Command defined in XML
    /// Example
    /// Set, Get, Return, Exit, etc., as above with string value
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// NONE is 0, the default for an unset command type.
        /// </summary>
        NONE,
        GET,
        SET,
        IDSET,
        IDGET,
        RETURN,
        EXIT,
        GROUP
        , Test_Run = 8
    }

    /// <summary>
    /// Differentiating the Type of Interface
    /// Example
    /// USB, RS232, Camera
    /// </summary>
    public enum InterfaceType
    {
        /// <summary>
        /// NONE is 0, so an unassigned interface reads as NONE.
        /// </summary>
        NONE,
        USB,
        RS232,
        DIRECT,
        CAMERA
    }

    /// <summary>
    /// This name is also used by System.ValueType; code that imports both namespaces must qualify
    /// it.
    /// </summary>
    public enum ValueType
    {
        NONE,
        PING_DECIMAL,
        PING_HEX,
        STRING,
        THERMAL_HEX,
        GPIB,
        THERMO_DECIMAL
    }

    /// <summary>
    /// NONE is 0, the default for an unset device.
    /// </summary>
    public enum DeviceType
    {
        NONE,
        Universal_Ping,
        Exerciser,
        DTA_Sim,
        TxCalib,
        Automation
    }

    #endregion
}
