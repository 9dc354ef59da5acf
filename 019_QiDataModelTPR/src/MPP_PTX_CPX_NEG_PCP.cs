/*
 * Holds two negotiation-phase test cases that share one flow. ExecuteTestcase starts the service,
 * configures an MPP session on a DoublePTx coil, restarts charging, waits and stores the capture;
 * ValidateTest then passes the first capture to ValidateSubTest, which writes subtest results into
 * the test case's result object. MPP_PTX_CPX_NEG_PCP checks an SRQ/pcp specific request in the
 * 360kHz negotiation phase against a value picked by the subtest ID, and then checks the PTx
 * answer to it. MPP_PTX_CPX_NEG_ILL_128kHz injects one of fourteen fixed byte sequences, chosen by
 * the subtest ID, and leaves validation to a separate helper class. A missing capture or phase is
 * reported as FAIL with a setup hint, and exceptions during validation are caught and logged.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
    {
        public class MPP_PTX_CPX_NEG_PCP : TCExecutionAbstract
        {
            /// <summary>
            /// No setup is done before execution, and PreValidationCheck below returns true in
            /// every case.
            /// </summary>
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
                // Start_Service and Stop_Service bracket the run whether or not the case is
                // selected; only a selected case configures the session and stores a capture.
                ObjComm.Start_Service(testCase.TestId, null, false,223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coiltype = CoilType.DoublePTx;

                    // This case passes the subtest ID to startTestCase_MPP and no illegal bytes.
                    // The same subtest ID picks the expected B0B1 value during validation, so both
                    // come from the same TestCaseEnum.
                    ObjComm.startTestCase_MPP(10, coiltype, MPP_TestCase_Phase.MPP_PCP_SPT_detected_WITHVALIDKTStrictpower, true, true,null,EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0);
                    ObjComm.Pol_UserInteractions(TestAction.StopCharging, CoilType.Single);
                    ObjComm.Pol_UserInteractions(TestAction.StartCharing, coiltype);
                    // Messages are collected only after charging is stopped on a Single coil,
                    // restarted on the DoublePTx coil and the wait returns.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_CPX_MISC_MPP_TEST_007, coiltype));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
                return status;
            }

            public override bool ValidateTest()
            {
                bool status = false;
                // Only the first capture is validated; with none, the whole case fails with a
                // setup hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
                }
                return status;
            }

            /// <summary>
            /// testobj1 is added only when the negotiation phase is missing, testobj2 is added
            /// whenever the phase is found, and testobj3 is added only when the B0B1 value matches.
            /// </summary>
            public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
            {
                bool status = false;
                try
                {
                    QITestResult testobj1 = new QITestResult($@"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx entering negotiation phase", 1);
                    QITestResult testobj2 = new QITestResult($@"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/pcp packet", 2);
                    QITestResult testobj3 = new QITestResult($@"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx response for SRQ/pcp packet", 3);

                    // The negotiation phase is searched from index 0, using _360KHz_MSG as the
                    // message-type argument; the failure text below names the 360kHz operating
                    // frequency.
                    QIPhaseControl neotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType._360KHz_MSG);
                    if (neotiationPhase != null)
                    {
                        int subTestID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                        // Example: subtest 0 expects 1, subtest 1 expects 0, and any other subtest
                        // ID expects -1.
                        int expectedStreminPower = getExpectedLowKStrictPower(subTestID);

                        // The request is located among negotiation messages by type
                        // Specific_Request and a SpecialRQ field equal to 0xF6.
                        QIMsg srqPCP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(neotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SpecialRQ, 0xF6, -1);
                        if (srqPCP != null)
                        {
                            var elmnt = srqPCP.iMsgElements.GetMsgElement(MsgDecodedEnum.B0B1);
                            if (elmnt != null)
                            {
                                // Example: subtest 1 expects 0, so a request carrying 1 fails
                                // testobj2, and the response check with testobj3 is skipped
                                // entirely.
                                if (elmnt.ParamValue == expectedStreminPower)
                                {
                                    testobj2.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, srqPCP, $@"SRQ/pcp packet with B1/b0 = {expectedStreminPower} was found in negotiation phase at {srqPCP.dStartTime.FormatTime(Units.MILLI)}.");
                                    testobj.AddTest(testobj2);

                                    // The answer is looked up only within the negotiation phase,
                                    // matched through the ID decoding of the request.
                                    var responsePacket = ObjComm.obj_MPPhelper.GetQImessageResponse(neotiationPhase.qIMsgs, srqPCP, MsgDecodedEnum.ID);
                                    if (responsePacket != null)
                                    {
                                        // ND or NAK counts as PASS. Any other answer type is a
                                        // Warning, and so is no answer at all, so this check never
                                        // records FAIL.
                                        if (responsePacket.msgType == MsgType.ND || responsePacket.msgType == MsgType.NAK)
                                        {
                                            testobj3.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            testobj3.UpdateTestResult(TestResult.Warning);
                                        }
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj3, responsePacket, $@"{responsePacket.msgType} Response message for SRQ/pcp was found at {responsePacket.dStartTime.FormatTime(Units.µS)}.");
                                    }
                                    else
                                    {
                                        testobj3.UpdateTestResult(TestResult.Warning);
                                        // With no response to point at, the mapping uses the
                                        // request packet itself.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj3, srqPCP, $@"Response message for SRQ/pcp was not found.");
                                    }
                                    testobj.AddTest(testobj3);
                                }
                                else
                                {
                                    testobj2.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, srqPCP, $@"SRQ/pcp packet with B1/b0 = {expectedStreminPower} was not found in negotiation phase at {srqPCP.dStartTime.FormatTime(Units.MILLI)}.");
                                    testobj.AddTest(testobj2);
                                }
                            }
                            else
                            {
                                // A request without a B0B1 element is reported with the same text
                                // as no request at all.
                                testobj2.UpdateTestResult(TestResult.FAIL);
                                testobj2.UpdateTestDesc($@"SRQ/pcp packet was not found. Verify setup and rerun.");
                                testobj.AddTest(testobj2);
                            }
                        }
                        else
                        {
                            testobj2.UpdateTestResult(TestResult.FAIL);
                            testobj2.UpdateTestDesc($"SRQ/pcp packet was not found. Verify setup and rerun.");
                            testobj.AddTest(testobj2);
                        }
                    }
                    else
                    {
                        testobj1.UpdateTestResult(TestResult.FAIL);
                        testobj1.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(testobj1);
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
                }
                return status;
            }

            /// <summary>
            /// Maps subtest 0 to 1 and subtest 1 to 0; every other ID leaves the initial -1.
            /// </summary>
            private int getExpectedLowKStrictPower(int subtest)
            {
                int value = -1;
                if (subtest == 0) value = 1;
                else if (subtest == 1) value = 0;
                return value;
            }
        }

        /// <summary>
        /// Sends one of fourteen fixed byte sequences, chosen by the subtest ID, through
        /// startTestCase_MPP, and hands validation to MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper.
        /// </summary>
        public class MPP_PTX_CPX_NEG_ILL_128kHz : TCExecutionAbstract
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
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coiltype = CoilType.DoublePTx;
                    // Subtest ID becomes a message type and then a byte list; an unrecognised ID
                    // gives Unknown and therefore [0xFF, 0xFF].
                    MsgType msgType = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    List<byte> ilegalbyte = IllegaByteList(msgType);
                    // Uses the same session phase setting as the PCP case, but passes the illegal
                    // bytes as the sixth argument and leaves the later arguments out.
                    ObjComm.startTestCase_MPP(11, coiltype, MPP_TestCase_Phase.MPP_PCP_SPT_detected_WITHVALIDKTStrictpower, true, true, ilegalbyte);
                    ObjComm.Pol_UserInteractions(TestAction.StopCharging, CoilType.Single);
                    ObjComm.Pol_UserInteractions(TestAction.StartCharing, coiltype);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_CPX_MISC_MPP_TEST_007, coiltype));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
                return status;
            }

            public override bool ValidateTest()
            {
                bool status = false;
                // Only the first capture is validated; with none, the whole case fails with a
                // setup hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
                }
                return status;
            }

            public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
            {
                bool status = false;
                try
                {
                    // The helper receives ObjComm, the capture, the test case and the result
                    // object, and its ValidateSubTest(false) does all of this case's phase and
                    // packet checks.
                    QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper helper
                        = new CommonTCHelperMethods.MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper
                    {
                        ObjComm = this.ObjComm,
                        QiPktData = QIPktData,
                        _testCase = this.testCase,
                        _testobj = testobj
                    };

                    helper.ValidateSubTest(false);
                    testobj = helper._testobj;
                }
                catch (Exception ex)
                {
                    // This log entry holds only the exception message and no test ID, unlike the
                    // other ValidateSubTest methods.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_PTX_CPX_NEG_ILL_128kHzValidateSubTest" + ex.Message);
                }

                return status;
            }

            /// <summary>
            /// Subtest IDs 0 to 13 each map to one message type, in the order listed; any other ID
            /// gives Unknown.
            /// </summary>
            private MsgType illegalPacketBasedOnEnum(int testCaseID)
            {
                switch (testCaseID)
                {
                    case 0: return MsgType.COMMON_IDENT;
                    case 1: return MsgType.COMMON_CONFIG;
                    case 2: return MsgType.EXT_ID;
                    case 3: return MsgType.AC_MEASUREMENT;
                    case 4: return MsgType.HOLD_OFF;
                    case 5: return MsgType.GP_1;
                    case 6: return MsgType.GP_2;
                    case 7: return MsgType.GP_3;
                    case 8: return MsgType.COMMON_PROP_61;
                    case 9: return MsgType.COMMON_PROP_71;
                    case 10: return MsgType.COMMON_PROP_7A;
                    case 11: return MsgType._128KPT_SEL;
                    case 12: return MsgType.Control_Error;
                    case 13: return MsgType._128KPT_SPECIFIC;
                    default: return MsgType.Unknown;
                }
            }

            /// <summary>
            /// Unlike the random payloads used elsewhere, every sequence here is fixed. Most types
            /// give two bytes; GP_1 gives 5, GP_2 gives 4, GP_3 gives 3, COMMON_PROP_61 gives 6,
            /// COMMON_PROP_71 gives 8, COMMON_PROP_7A gives 9, and _128KPT_SPECIFIC gives 6. For
            /// example, GP_3 yields [0x26, 0x10, 0xFF].
            /// </summary>
            private List<byte> IllegaByteList(MsgType illegalMsgType)
            {
                List<byte> illegalbyte = new List<byte>();
                if (illegalMsgType == MsgType.COMMON_IDENT)
                {
                    illegalbyte.Add(0x01);
                    illegalbyte.Add(0x09);
                }
                else if (illegalMsgType == MsgType.COMMON_CONFIG)
                {
                    illegalbyte.Add(0x05);
                    illegalbyte.Add(0x10);
                }
                else if (illegalMsgType == MsgType.EXT_ID)
                {
                    illegalbyte.Add(0x06);
                    illegalbyte.Add(0x10);

                }
                else if (illegalMsgType == MsgType.AC_MEASUREMENT)
                {
                    illegalbyte.Add(0x09);
                    illegalbyte.Add(0x10);
                }
                else if (illegalMsgType == MsgType.HOLD_OFF)
                {
                    illegalbyte.Add(0x15);
                    illegalbyte.Add(0xff);
                }
                else if (illegalMsgType == MsgType.GP_1)
                {
                    illegalbyte.Add(0x48);
                    illegalbyte.Add(0x08);
                    illegalbyte.Add(0x09);
                    illegalbyte.Add(0xff);
                    illegalbyte.Add(0xff);

                }
                else if (illegalMsgType == MsgType.GP_2)
                {
                    illegalbyte.Add(0x38);
                    illegalbyte.Add(0x01);
                    illegalbyte.Add(0x09);
                    illegalbyte.Add(0x04);
                }
                else if (illegalMsgType == MsgType.GP_3)
                {
                    illegalbyte.Add(0x26);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0xff);
                }
                else if (illegalMsgType == MsgType.COMMON_PROP_61)
                {
                    illegalbyte.Add(0x51);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                }
                else if (illegalMsgType == MsgType.COMMON_PROP_71)
                {
                    illegalbyte.Add(0x71);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                }
                else if (illegalMsgType == MsgType.COMMON_PROP_7A)
                {
                    illegalbyte.Add(0x81);
                    illegalbyte.Add(0xfe);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                }
                else if (illegalMsgType == MsgType._128KPT_SEL)
                {
                    illegalbyte.Add(0x19);
                    illegalbyte.Add(0x09);
                }
                else if (illegalMsgType == MsgType.Control_Error)
                {
                    illegalbyte.Add(0x03);
                    illegalbyte.Add(0x09);
                }
                else if (illegalMsgType == MsgType._128KPT_SPECIFIC)
                {
                    illegalbyte.Add(0x58);
                    illegalbyte.Add(0x20);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                    illegalbyte.Add(0x10);
                }
                else
                {
                    // Any type not listed above, including Unknown, yields the two bytes 0xFF
                    // 0xFF.
                    illegalbyte.Add(0xFF);
                    illegalbyte.Add(0xff);
                }
                return illegalbyte;
            }
        }
    }
}
