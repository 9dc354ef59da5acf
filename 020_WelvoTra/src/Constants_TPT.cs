#region

using System.Collections.Generic;
using AppFrameWork;

#endregion

namespace WelvoTra
{
    /// <summary>
    ///     List of constants for TPT
    /// </summary>
    public class Constants_TPT
    {
        #region Public Constants

        public const string ErrDesc = "Verify the setup and rerun";
        /// <summary>
        /// The wake-up time must lie between 19 and 64 ms inclusive for the device to pass.
        /// </summary>
        public const int tWake_ms_Min = 19;
        public const int tWake_ms_Max = 64;

        /// <summary>
        /// The target sits inside the allowed range, at 40 ms, so it leaves margin at both limits.
        /// </summary>
        public const int tWake_ms_Target = 40;

        public const string bppTpt_OptPosition_0 =
            "Place PRx sample at Centre or Optimum coil position \nIf already placed click OK";

        /// <summary>
        /// Request codes run 0 through 7 with no gaps, so they can index a table of eight entries.
        /// </summary>
        public const int SRQ_EN = 0;
        public const int SRQ_GP = 1;
        public const int SRQ_RPR = 2;
        public const int SRQ_FSK = 3;
        public const int SRQ_RP = 4;
        public const int SRQ_REP = 5;
        public const int SRQ_RCS = 6;
        public const int SRQ_PCH = 7;

        // Error Packet Types
        public const int EPT_NUL = 0; // "UNKNOWN" ERRORS
        public const int EPT_CC = 1; // CLOSE COUPLING ERROR
        public const int EPT_IF = 2; // IN-BAND FOREIGN OBJECT
        public const int EPT_OT = 3; // OVER TEMPERATURE
        public const int EPT_OV = 4; // OVER VOLTAGE
        public const int EPT_OC = 5; // OVER CURRENT

        public const int EPT_BF = 6; // BRIDGE FAULT
        public const int EPT_NR = 8; // USER CODE STATUS REGISTER nREMOVEDPOWER SET
        public const int EPT_AN = 10; // ANOMALY ERROR
        public const int EPT_RST = 11; // RESTART ERROR
        public const int EPT_REP = 12; // RE-NEGOTIATION ERROR
        public const int EPT_NFC = 13; // NFC INTERRUPT RECEIVED
        public const int EPT_PTXNFC = 14; // PTX NFC MODE

        /// <summary>
        /// Selects which detection method is used, by Q-factor or by reported power loss.
        /// </summary>
        public const int FOD_QF = 0; // Q-factor
        public const int FOD_RF = 1; // Rx Feedback FOD power loss

        public const string TPTErrorStartMsgPRx = "TPT failed to log";
        public const string TPTErrorStartMsgPTx = "TPT failed to transmit";

        public const string TPTNegPhaseErrMsg = "PRx failed to enter negotiation phase, verify the setup and rerun";

        public const string TPTCfgPhaseErrMsg = "PRx failed to enter configuration phase, verify the setup and rerun";

        #endregion

        #region Public and private members & properties

        /// <summary>
        /// This list is static and mutable, so any change to it affects every test that reads it.
        /// </summary>
        public static List<MsgType> PTphasePkts = new List<MsgType>
        {
            MsgType.PF0_RXCONFIG
        };

        #endregion
    }
}
