/*
 * Forwards TPT tester commands through the Ethernet engine. Known payloads go out as raw bytes
 * through WriteReg, and other commands go out as a TesterCommand with its arguments through
 * SendCommand, which logs an error when the engine reports no acknowledgement. Each command method
 * passes its parameters, in order, to SendCommand and returns that result.
 */
using System.Collections.Generic;
using AppFrameWork;
using WelriNo;

namespace DorvoNor
{
    /// <summary>
    /// Commands common to the TPT testers, sent through the Ethernet link. Known payloads go out as
    /// they are (WriteReg); the other commands go out as named commands with their arguments.
    /// </summary>
    public class CommonApiTPT
    {
        /// <summary>
        /// Fetched from the static factory as each instance is built; it is protected, so
        /// subclasses send through the same engine.
        /// </summary>
        protected EthernetEngine m_EthernetEngine = EthernetEngine.GetEthernetEngine();

        public bool WriteReg(byte[] data, string apiName)
        {
            // Returns the engine's result unchanged and, unlike SendCommand, logs nothing on
            // failure.
            return m_EthernetEngine.WriteReg(data, apiName);
        }

        /// <summary>Sends a named command; true when the controller acknowledged it.</summary>
        public bool SendCommand(TesterCommand command, params object[] args)
        {
            bool status = m_EthernetEngine.SendCommand(command, args);
            // A false result is logged with the command's enum name and still returned, so callers
            // must check it themselves.
            if (!status)
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CommonApiTPT : " + command + " not acknowledged");
            return status;
        }

        public bool CoilFRAMConfiguration(bool isEnable)
        {
            return SendCommand(TesterCommand.CoilFRAMConfiguration, isEnable);
        }

        public bool Calibration_Assertions(bool isEnable)
        {
            return SendCommand(TesterCommand.Calibration_Assertions, isEnable);
        }

        public bool ResistiveLoadSwitching(bool isEnable)
        {
            return SendCommand(TesterCommand.ResistiveLoadSwitching, isEnable);
        }

        public bool FullLoadResistance(bool isEnable, int resistance = 0)
        {
            // resistance defaults to 0, and that 0 is sent when the argument is omitted.
            return SendCommand(TesterCommand.FullLoadResistance, isEnable, resistance);
        }

        public bool SetTester_CustomMode()
        {
            return SendCommand(TesterCommand.SetTester_CustomMode);
        }

        public bool SetTester_CTS_Mode()
        {
            return SendCommand(TesterCommand.SetTester_CTS_Mode);
        }

        public bool PTMCIndexConfiguration(List<uint> ptmcs)
        {
            // The list travels as one element of the argument array and is not spread into
            // separate values.
            return SendCommand(TesterCommand.PTMCIndexConfiguration, ptmcs);
        }

        public bool OptimunmCoilPosistion(bool isEnable, int position, int offset = 0)
        {
            return SendCommand(TesterCommand.OptimunmCoilPosistion, isEnable, position, offset);
        }

        public bool ClearPrevTestCase(bool clearTesterSetup = false, bool isFODTestcase = false)
        {
            return SendCommand(TesterCommand.ClearPrevTestCase, clearTesterSetup, isFODTestcase);
        }

        public bool RestrictPacketfromFlow(bool isEnable, MsgType msgType)
        {
            return SendCommand(TesterCommand.RestrictPacketfromFlow, isEnable, msgType);
        }

        public bool Set_FOD_STOP_AssertionMessage(bool isEnable)
        {
            return SendCommand(TesterCommand.Set_FOD_STOP_AssertionMessage, isEnable);
        }
    }
}
