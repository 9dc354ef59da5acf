/*
 * Runs a charging session in which a chosen illegal packet is injected, then hands grading to a
 * shared helper. ExecuteTestcase maps the test case's sub-test ID to a message type, builds the
 * byte sequence for that type and passes it to startTestCase_MPP in IllegalPacket mode before
 * powering up and waiting for messages. ValidateTest passes the first captured helper to
 * ValidateSubTest. ValidateSubTest copies the connection, capture, test case and result object
 * into MPP_PTX_CPX_NEG_ILL_360kHz_MPP_Helper and lets it run the checks.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// The capture is stored in the inherited qIvalidationhelpers list, so validation depends on
    /// ExecuteTestcase having run first.
    /// </summary>
    public class MPP_PTX_CPX_NEG_ILL_360kHz : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            // Without selection no packet is built or injected and no helper is stored.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPR_Coil_Magnus;
                // Sub-test IDs 14 to 27 select an illegal type; for example, ID 21 selects
                // Configuration, whose byte list is its own type byte followed by five 0x10. Any
                // other ID yields InvalidMsg.
                MsgType illegalMsgType = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                List<byte> illegalByteSets = IllegaByteList(illegalMsgType);
                // Unlike the error-status cases, this call passes the built bytes together with
                // fixed trailing arguments 1, 0, false and true, and passes no sub-test ID.
                ObjComm.startTestCase_MPP((int)MppTestPhase.IllegalPacket, coilType, MPP_TestCase_Phase.DoCharging, true, true, illegalByteSets, 1, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.TurnOnPower);
                ObjComm.Pol_UserInteractions(TestAction.TurnOnRxrOrClearException, coilType);
                // Waits for CE-state messages only after power and receiver are on, so the capture
                // includes the injected packet's effect on the session.
                ObjComm.waitforvalidMsgs((int)QiPowerState.CE, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // A single helper under DefaultSubtest; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultSubtest, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // All checks for this case happen in the helper called from ValidateSubTest;
                // afterwards the aggregate result is written back.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                // The helper gets the same ObjComm, capture, test case and result object, so the
                // sub-results it adds land on the case's own result object.
                MPP_PTX_CPX_NEG_ILL_360kHz_MPP_Helper helperObj = new MPP_PTX_CPX_NEG_ILL_360kHz_MPP_Helper()
                {
                    ObjComm= ObjComm,
                    QiPktData= QIPktData,
                    _testCase= testCase,
                    _testobj= testobj
                };
                // Exceptions thrown by the helper are caught below and only logged.
                helperObj.ValidateSubTest(false);
                testobj = helperObj._testobj;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostics, (testCase.TestId + " --> ValidateSubtest()" + ex?.ToString()));
            }
            return status;
        }

        /// <summary>
        /// Maps each ID from 14 to 27 to exactly one message type, for example 24 to
        /// Signal_Strength and 27 to GetHostIdentification. Every other ID returns InvalidMsg.
        /// </summary>
        private MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            switch (testCaseID)
            {
                case 14:
                    {
                        return MsgType.Specific_Request;
                    }
                case 15:
                    {
                        return MsgType.Data_Stream_Response;
                    }
                case 16:
                    {
                        return MsgType.CSR;
                    }
                case 17:
                    {
                        return MsgType.Control_Error;
                    }
                case 18:
                    {
                        return MsgType.Wrong_EPT_EPTrst;
                    }
                case 19:
                    {
                        return MsgType.WrongEPT_EPTrstZeroReason;
                    }
                case 20:
                    {
                        return MsgType.Wrong_EPT_EPTpsWrongByte3BMaxP;
                    }
                case 21:
                    {
                        return MsgType.Configuration;
                    }
                case 22:
                    {
                        return MsgType.NAK;
                    }
                case 23:
                    {
                        return MsgType.Set_StatusRequest;
                    }
                case 24:
                    {
                        return MsgType.Signal_Strength;
                    }
                case 25:
                    {
                        return MsgType.Identification;
                    }
                case 26:
                    {
                        return MsgType.Proprietary;
                    }
                case 27:
                    {
                        return MsgType.GetHostIdentification;
                    }
                default:
                    return MsgType.InvalidMsg;
            }
        }

        /// <summary>
        /// Builds the raw bytes injected for the chosen type. Most branches begin with the type's
        /// enum value cast to byte, so their first byte follows the enum's numeric value. The three
        /// wrong-EPT types, Set_StatusRequest, Identification and GetHostIdentification start with
        /// a fixed byte instead. The remaining bytes are fixed per type; NAK, for example, gives
        /// its type byte followed by seven 0x10.
        /// </summary>
        private List<byte> IllegaByteList(MsgType illegalMsgType)
        {
            List<byte> _illegalByteList = new List<byte>();
            if (illegalMsgType == MsgType.Signal_Strength)
            {
                _illegalByteList.Add((byte)MsgType.Signal_Strength);
                _illegalByteList.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.Specific_Request)
            {
                _illegalByteList.Add((byte)MsgType.Specific_Request);
                _illegalByteList.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.Data_Stream_Response)
            {
                _illegalByteList.Add((byte)MsgType.Data_Stream_Response);
                _illegalByteList.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.CSR)
            {
                _illegalByteList.Add((byte)MsgType.CSR);
                _illegalByteList.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.Control_Error)
            {
                _illegalByteList.Add((byte)MsgType.Control_Error);
                _illegalByteList.Add((byte)0xFF);
            }
            else if (illegalMsgType == MsgType.Wrong_EPT_EPTrst)
            {
                _illegalByteList.Add((byte)0x48);
                _illegalByteList.Add((byte)0x08);
                _illegalByteList.Add((byte)0x09);
                _illegalByteList.Add((byte)0xFF);
                _illegalByteList.Add((byte)0xFF);
            }
            else if (illegalMsgType == MsgType.WrongEPT_EPTrstZeroReason)
            {
                _illegalByteList.Add((byte)0x38);
                _illegalByteList.Add((byte)0x01);
                _illegalByteList.Add((byte)0x09);
                _illegalByteList.Add((byte)0x04);
            }
            else if (illegalMsgType == MsgType.Wrong_EPT_EPTpsWrongByte3BMaxP)
            {
                _illegalByteList.Add((byte)0x26);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0xFF);
            }
            else if (illegalMsgType == MsgType.Configuration)
            {
                _illegalByteList.Add((byte)MsgType.Configuration);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.NAK)
            {
                _illegalByteList.Add((byte)MsgType.NAK);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.Set_StatusRequest)
            {
                _illegalByteList.Add((byte)0x81);
                _illegalByteList.Add((byte)0xFE);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.Identification)
            {
                _illegalByteList.Add((byte)0x19);
                _illegalByteList.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.Proprietary)
            {
                _illegalByteList.Add((byte)MsgType.Proprietary);
                _illegalByteList.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.GetHostIdentification)
            {
                _illegalByteList.Add((byte)0x58);
                _illegalByteList.Add((byte)0x20);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
                _illegalByteList.Add((byte)0x10);
            }
            else
            {
                // InvalidMsg and any type not listed above fall through to this two-byte sequence,
                // so an unrecognized sub-test ID still injects a packet rather than an empty list.
                _illegalByteList.Add((byte)0xFF);
                _illegalByteList.Add((byte)0xFF);
            }
            return _illegalByteList;
        }
    }
}
