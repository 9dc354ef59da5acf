/*
 * Runs the same capture as the first re-entry case but judges a different stretch of it: the
 * checks start at a power transfer phase tied to End_Power_Transfer and follow the renegotiation
 * after it. ExecuteTestcase starts the tester as a PTx clone on the 120 kHz coil, swaps to 114.2
 * kHz and back, waits and stores the capture in qIvalidationhelpers. ValidateTest passes the first
 * capture to ValidateSubTest, which chains phase lookups by index and adds one QITestResult per
 * check to the parent result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    /// <summary>
    /// Test Procedure actions are located here
    /// </summary>
    public class MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC2 : TCExecutionAbstract
    {
        #region Test Execution
        /// <summary>
        /// Does nothing; no setup runs before ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always lets validation proceed without checking the capture.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Stop_Service runs even for an unselected case, and only a selected case stores a
        /// capture. The returned flag is false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;

            // Opens the tester service for this test id; 223 is passed as given, and the same id
            // is later handed to Stop_Service.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected case adds nothing to qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Set test case variables
                CoilType iInitCoild = CoilType.WPT_CALIBRATION_FRAME_120KHZ;
                ObjComm.startTestCase_MPP((int)SecundaryDeviceType.PTX_Clone, iInitCoild, MPP_TestCase_Phase.Ping, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                // Switches away to the 114.2 kHz coil before the initial coil is reapplied; both
                // steps come before the wait, so the capture covers the traffic after each.
                ObjComm.Pol_UserInteractions(TestAction.ChangeCoil, CoilType.WPT_CALIBRATION_FRAME_114_2KHZ, true, true, false);

                //change the coil to be 120 khz 
                ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, iInitCoild, true, true);

                // Waits for traffic counted from ObjComm.iFWmsupdateCount; 10 and 180 are passed
                // as given.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores the snapshot together with the subtest kind and coil; only the first
                // entry of this list is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_Identification, iInitCoild));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;

        }

        /// <summary>
        /// Validates only the first capture, then passes the resulting TestResult back into
        /// UpdateTestResult; with no capture the whole case is inconclusive.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.");
            }

            return status;
        }


        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Nothing in this method changes this flag, so the method returns false on every path.
            bool testStatus = false;

            // An exception, for example First() on an empty phase, is logged below and stops the
            // remaining checks; results already added stay on testobj.
            try
            {
                //defining test assertions
                QITestResult testResult_PT_SEQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 128kHz power transfer phase", 1);
                QITestResult testResult_ID_MSG_XID_BIT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult testResult_XID_SELECTOR_RESTRICTED_BITS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector and restricted bits", 2);
                QITestResult testResult_GET_REQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GET request PTx XID and its response", 3);
                QITestResult testResult_PING_PHASE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering 128kHz ping phase", 4);
                QITestResult testResult_PING_PHASE_360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering 360kHz identification phase", 4);
                QITestResult testResult_MPP_FREQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP 512 cycle", 5);
                // checking 128 khz sequence 

                var qIPhase_128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);

                // Without that phase, only PT_SEQ is recorded, as inconclusive.
                if (qIPhase_128 != null)
                {
                    // negotiation phase 

                    var NegotiationPhase_128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_128.index);

                    if (NegotiationPhase_128 != null)
                    {

                        //checking id packet ext filed 
                        var iDMsgs = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase_128.qIMsgs, MsgType.ID_HDR);

                        if (iDMsgs != null)
                        {
                            // The helper sets the verdict on the assertion; the three -1 values
                            // and the 1 are passed as given.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(testResult_ID_MSG_XID_BIT, iDMsgs, -1, -1, -1, 1);
                        }
                        else
                        {
                            testResult_ID_MSG_XID_BIT.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                            testResult_ID_MSG_XID_BIT.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(testResult_ID_MSG_XID_BIT, true);

                        // checking XID request XID packet 
                        var XIDMsgs = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase_128.qIMsgs, MsgType.XID_Selector, MsgDecodedEnum.XIDHDR);

                        // When the XIDHDR packet exists, it is checked with 254 passed as given.
                        if (XIDMsgs != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(testResult_XID_SELECTOR_RESTRICTED_BITS,
                                                                                            XIDMsgs, 254);
                        else
                        {
                            testResult_XID_SELECTOR_RESTRICTED_BITS.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                            testResult_XID_SELECTOR_RESTRICTED_BITS.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                        }
                        testobj.AddTest(testResult_XID_SELECTOR_RESTRICTED_BITS, true);

                        // Identification phase 
                        var IdentificationPhase_128_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, NegotiationPhase_128.index);

                        if (IdentificationPhase_128_ID != null)
                        {
                            //powerline modulation GET request 
                            var powerlineModMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(IdentificationPhase_128_ID.qIMsgs, MsgType.PowerTxObject, MsgDecodedEnum.GET_0x000031);

                            if (powerlineModMsg != null)
                            {
                                var powerlineModMsgResp = ObjComm.obj_MPPhelper.GetQImessageResponse(IdentificationPhase_128_ID.qIMsgs, powerlineModMsg, MsgDecodedEnum.ACK);

                                // The reply must exist and be of type CS_XID; otherwise GET_REQ is
                                // inconclusive and the walk stops.
                                if (powerlineModMsgResp != null && powerlineModMsgResp.msgType == MsgType.CS_XID)
                                {
                                    testResult_GET_REQ.UpdateTestResult(TestResult.TC_pass);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_GET_REQ, powerlineModMsgResp,
                                                        String.Format("Tester sent {0} at {1}.", powerlineModMsgResp.msgType, StaticHelpers.FormatTime(powerlineModMsgResp.dStartTime, Units.MILLI)));

                                    testobj.AddTest(testResult_GET_REQ, true);

                                    // negotiation phase 128kHz
                                    var PTPhase_128_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, IdentificationPhase_128_ID.index);

                                    if (PTPhase_128_ID != null)
                                    {
                                        testResult_PING_PHASE.UpdateTestResult(TestResult.TC_pass);
                                        // The first message of that phase supplies the mapped
                                        // message and its millisecond timestamp.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_PING_PHASE, PTPhase_128_ID.qIMsgs.First(), "PTx entered 128kHz identification phase at " + StaticHelpers.FormatTime(PTPhase_128_ID.qIMsgs.First().dStartTime, Units.MILLI) + "."); ;
                                        testobj.AddTest(testResult_PING_PHASE, true);

                                        // Verifying MPP ACK FSK response 
                                        var MPPFSKAckMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(PTPhase_128_ID.qIMsgs, MsgType.MPP_ACK_FSK, 0);

                                        if (MPPFSKAckMsg != null)
                                        {
                                            if (MPPFSKAckMsg.msgType == MsgType.MPP_ACKFSK)
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_MPP_FREQ, MPPFSKAckMsg, "PTx sent MPP-ACK response at " + StaticHelpers.FormatTime(MPPFSKAckMsg.dStartTime, Units.MICRO) + ".");

                                                // Takes the first entry whose index exceeds this
                                                // phase's index, or null if none exists, so that the
                                                // helper can limit its search for the frequency
                                                // message.
                                                var nextQiphase_128 = QIPktData.QIPhaseControl.Find(x => x.index > PTPhase_128_ID.index);

                                                var FopMsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(MPPFSKAckMsg, QIPktData.FWassersionMsgs, PTPhase_128_ID.qIMsgs, nextQiphase_128);

                                                if (FopMsg != null)
                                                {
                                                    // Sets one verdict for both outcomes: a switching
                                                    // cycle of 0 passes and any other value fails. The
                                                    // mapping text on the next line is then chosen from
                                                    // the verdict just set.
                                                    testResult_MPP_FREQ.UpdateTestResult(FopMsg.F_switchingCycle == 0 ? TestResult.TC_pass : TestResult.TC_FAIL);

                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_MPP_FREQ, MPPFSKAckMsg,
                                                                    (testResult_MPP_FREQ.TestResult == TestResult.TC_pass ? "Measured one bit length in the MPP-ACK response is in 512 range." : "Measured one bit length in the MPP-ACK response is not in 512 range.") ?? "");
                                                }
                                                else
                                                {
                                                    testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                    testResult_MPP_FREQ.UpdateTestDesc("Frequency data packet was not found in 360kHz sequence. Verify setup and rerun.");
                                                }

                                                // Added once, after the pass, fail or
                                                // missing-frequency outcome.
                                                testobj.AddTest(testResult_MPP_FREQ, true);

                                            }
                                            else
                                            {
                                                testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                testResult_MPP_FREQ.UpdateTestDesc("MPP-ACK response was not found. Verify setup and rerun.");
                                                testobj.AddTest(testResult_MPP_FREQ, true);
                                            }
                                        }
                                        else
                                        {
                                            testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                            testResult_MPP_FREQ.UpdateTestDesc("MPP ACK FSK response was not found. Verify setup and rerun.");
                                            testobj.AddTest(testResult_MPP_FREQ, true);

                                        }

                                    }
                                    else
                                    {
                                        // Unlike the other missing-phase branches, this one
                                        // records a failure rather than an inconclusive result.
                                        testResult_PING_PHASE.UpdateTestResult(TestResult.TC_FAIL);
                                        testResult_PING_PHASE.UpdateTestDesc("PTx did not enter identification phase at 128kHz operating frequency. Verify setup and rerun.");
                                        testobj.AddTest(testResult_PING_PHASE, true);
                                    }

                                }
                                else
                                {
                                    testResult_GET_REQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                    testResult_GET_REQ.UpdateTestDesc("PTx did not send response for GET request. Verify setup and rerun.");
                                    testobj.AddTest(testResult_GET_REQ, true);
                                }
                            }
                            else
                            {
                                testResult_GET_REQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                testResult_GET_REQ.UpdateTestDesc("GET Request PTX XID packet was not found, verify setup and rerun");
                                testobj.AddTest(testResult_GET_REQ, true);
                            }

                        }
                        else
                        {
                            // Reached when no identification phase follows the negotiation.
                            testResult_GET_REQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                            testResult_GET_REQ.UpdateTestDesc("PTx failed to enter Negotiation Phase, verify setup and rerun");
                            testobj.AddTest(testResult_GET_REQ, true);
                        }

                    }
                    else
                    {
                        // No negotiation phase follows the power transfer phase, so only the ID
                        // assertion is added.
                        testResult_ID_MSG_XID_BIT.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                        testResult_ID_MSG_XID_BIT.UpdateTestDesc("Tester could not establish communication with PTx");
                        testobj.AddTest(testResult_ID_MSG_XID_BIT, true);

                    }
                }
                else
                {
                    testResult_PT_SEQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                    testResult_PT_SEQ.UpdateTestDesc("128kHz PT phase sequence was not found");
                    testobj.AddTest(testResult_PT_SEQ, true);

                }

            }



            catch (Exception ex)
            {
                // Logs the full exception with the test id; the results added before the throw
                // remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            // Always false; the verdict is carried by the assertions added to testobj.
            return testStatus;

        }

        #endregion
    }

}
