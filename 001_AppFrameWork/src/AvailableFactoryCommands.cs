/*
 * Each member links a factory-mode command to a text key through its StringValue attribute, and
 * every member has one. Command parts, verbs, nouns, IDs and groups take codes from 0x20000
 * upward. Return, exit and the outcome entries such as ProcessOnFailure, NoPingDetected,
 * VerifyError, Verification and Check take codes from 0x40000 upward.
 */
using iHelper;

using System;

namespace AppFrameWork
{
    /// <summary>
    /// Fields the available Factory Commands
    /// </summary>
    public enum AvailableFactoryCommands
    {
        // Defining & assigning String values for Factory Commands

        [StringValue("Fac@Address")]
        ADDRESS = 0x20000,

        [StringValue("Fac@Command")]
        COMMAND = 0x20001,

        [StringValue("Fac@Verb")]
        VERB = 0x20002,

        [StringValue("Fac@Noun")]
        NOUN = 0x20003,

        [StringValue("Fac@Set@ID")]
        SETID = 0x20004,

        [StringValue("Fac@Get@ID")]
        GETID = 0x20005,

        [StringValue("Fac@Get@Command")]
        GETCOMMAND = 0x20006,

        [StringValue("Fac@Set@Command")]
        SETCOMMAND = 0x20007,

        [StringValue("Fac@Group")]
        GROUP = 0x20008,

        [StringValue("Fac@Get@Verb")]
        GET_VERB = 0x20009,

        /// <summary>
        /// The code jumps here from 0x20009 to 0x20010, which is sixteen higher than 0x20000, so
        /// 0x2000A to 0x2000F are unused. A new command placed between these two needs one of those
        /// free codes.
        /// </summary>
        [StringValue("Fac@Get@Noun")]
        GET_NOUN = 0x20010,

        [StringValue("Fac@Set@Verb")]
        SET_VERB = 0x20011,

        [StringValue("Fac@Set@Noun")]
        SET_NOUN = 0x20012,

        [StringValue("Fac@Set@Parameter")]
        SET_PARAMETER = 0x20013,

        [StringValue("Fac@Return")]
        RETURN = 0x40000,

        [StringValue("Fac@Exit")]
        EXIT = 0x40001,

        [StringValue("Fac@ProcessOnFailure")]
        PROCESSONFAILURE = 0x40002,

        [StringValue("Fac@NoPingDetected")]
        NOPINGDETECTED = 0x40003,

        [StringValue("Fac@VerifyError")]
        VERIFYERROR = 0x40004,

        [StringValue("Fac@Verification")]
        VERIFICATION = 0x40005,

        [StringValue("Fac@Check")]
        Check = 0x40006
    }
}
