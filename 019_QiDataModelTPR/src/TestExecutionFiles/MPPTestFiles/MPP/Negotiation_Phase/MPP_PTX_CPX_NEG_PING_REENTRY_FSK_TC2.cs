/*
 * Checks that, after a calibration power transfer, the PTx pings and identifies, enters
 * negotiation, answers a GET XID with a data packet, and then re-enters a 128kHz ping phase where
 * an MPP-ACK sent by FSK is graded. ExecuteTestcase captures one message log after the coil swap,
 * and ValidateTest passes it to ValidateSubTest. Each phase lookup passes the previous phase's
 * index as its anchor: calibration power transfer, then ping, then negotiation, then the second
 * ping. The FSK bit length is judged from a firmware assertion, taking the first phase whose index
 * is past the re-entry ping. Results are added only as far as this chain succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing; this case has no pre-execution work.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so pre-validation never stops this case.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;

            // Paired with Stop_Service, which runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is passed to the start call, the PlaceCoil action and the
                // helper.
                var testCoil = CoilType.UNCALI;

                ObjComm.startTestCase_MPP(6, testCoil, MPP_TestCase_Phase.Negoriation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.CALIBRATION, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, testCoil, true);

                // Waits on the incoming messages, starting from the current iFWmsupdateCount and
                // an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPPTest1, testCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool retvalue = false;

            // An empty list, for example from an unselected case, yields NOT_RUN with the capture
            // description.
            if (qIvalidationhelpers.Count > 0)
            {
                // Child results are added first, and then the object's own TestResult is applied
                // back through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.");
            }
            return retvalue;
        }

        /// <summary>
        /// Builds seven child results and adds those the lookups reach; resultTest1 is added only
        /// when the calibration phase is missing, and resultTest6 is never added here. Exceptions
        /// are logged, and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retvalue = false;
            try
            {
                QITestResult resultTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 128kHz power transfer phase", 1);
                QITestResult resultTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                QITestResult resultTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector and restricted bits", 2);
                QITestResult resultTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GET request PTx XID and its response", 3);
                QITestResult resultTest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering 128kHz ping phase", 4);
                QITestResult resultTest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering 360kHz identification phase", 4);
                QITestResult resultTest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP 512 cycle", 5);
                
                // Passes 0, 0 and the end power transfer type; the phase found anchors the ping
                // phase search.
                QIPhaseControl phase_CALIBRATION = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.qIEndPowerTransfer_03);
                if (phase_CALIBRATION != null)
                {
                    // The ID and XID packets are both read from this ping phase, and its index
                    // anchors the negotiation search.
                    QIPhaseControl qIPhase_SelectXID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, phase_CALIBRATION.index);
                    if (qIPhase_SelectXID != null)
                    {
                        QIMsg result_IDmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_SelectXID.qIMsgs, MsgType.qIIdentificationPacket_0600, MsgDecodedEnum.qIIdentificationPacket);
                        if (result_IDmsg != null)
                        {
                            // The fixed arguments are handed to Verify_MPP_IdentificationPacket as
                            // the values it checks the ID packet against, and the verifier writes
                            // the outcome into resultTest2.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(resultTest2, result_IDmsg, 2, 0x0, -1, 1);
                        }
                        else
                        {
                            resultTest2.UpdateTestResult(TestResult.NOT_RUN);
                            resultTest2.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(resultTest2);
                        // The XID check runs even if the ID packet was missing; the two checks do
                        // not depend on each other.
                        QIMsg result_XIDmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_SelectXID.qIMsgs, MsgType.qIExtendedIdentificationPacket_0FF6, MsgDecodedEnum.qIExtendedIdentificationPacket);
                        if (result_XIDmsg != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(resultTest3, result_XIDmsg, 0xfe, 0);
                        else
                        {
                            resultTest3.UpdateTestResult(TestResult.NOT_RUN);
                            resultTest3.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                        }
                        testobj.AddTest(resultTest3);

                        //=========================================GET XID==============================================================

                        //Adding Test Case:4 
                        QIPhaseControl qIPhase_GET_XID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_SelectXID.index);
                        // Searches for the negotiation phase with the ping phase's index as the
                        // anchor.
                        if (qIPhase_GET_XID != null)
                        {
                            QIMsg qIMsg_GETXIDMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_GET_XID.qIMsgs, MsgType.qIConfiguration_FF23, MsgDecodedEnum.qIConfiguration);
                            if (qIMsg_GETXIDMsg != null)
                            {
                                QIMsg qIMsg_Response_GETXID = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_GET_XID.qIMsgs, qIMsg_GETXIDMsg, MsgDecodedEnum.qIResponseCode);
                                // PASS needs a response whose type is data packet FF30; a missing
                                // response and a wrong type both fall to the NOT_RUN branch with
                                // the no-response description.
                                if (qIMsg_Response_GETXID != null && qIMsg_Response_GETXID.msgType == MsgType.qIDataPacket_FF30)
                                {
                                    resultTest4.UpdateTestResult(TestResult.PASS);
                                    // The mapped text records the response type and its formatted
                                    // start time.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultTest4, qIMsg_Response_GETXID, "Tester sent " + qIMsg_Response_GETXID.msgType + " at " + StaticHelpers.FormatTime(qIMsg_Response_GETXID.dStartTime) + ".");
                                    testobj.AddTest(resultTest4);
                                    //====================================================================================

                                    //==================================STARTS AT 128 kHz=========================================
                                    QIPhaseControl qIPhase_098_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, qIPhase_GET_XID.index);
                                    // A ping phase found from the negotiation index is the
                                    // re-entry; finding it alone is a PASS, and missing it is a
                                    // FAIL rather than NOT_RUN.
                                    if (qIPhase_098_ID != null)
                                    {
                                        resultTest5.UpdateTestResult(TestResult.PASS);
                                        // The first message of the re-entry phase supplies the
                                        // mapped entry time, so an empty phase throws here and is
                                        // caught below.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultTest5, qIPhase_098_ID.qIMsgs.First(), "PTx entered 128kHz identification phase at " + StaticHelpers.FormatTime(qIPhase_098_ID.qIMsgs.First().dStartTime) + ".");
                                        testobj.AddTest(resultTest5);

                                        // Takes the response to modulation control 51; only type
                                        // FODFSK AB10 is accepted as the MPP-ACK.
                                        QIMsg qIMsg_MPPFSK = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_098_ID.qIMsgs, MsgType.qIModulationControl_51);
                                        if (qIMsg_MPPFSK != null)
                                        {
                                            if (qIMsg_MPPFSK.msgType == MsgType.qIFODFSK_AB10)
                                            {
                                                // The ACK is mapped once with its timing in
                                                // microseconds before the verdict and again after
                                                // it.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultTest7, qIMsg_MPPFSK, "PTx sent MPP-ACK response at " + StaticHelpers.FormatTime(qIMsg_MPPFSK.dStartTime, Units.uS) + ".");

                                                //Connect to FOP
                                                QIPhaseControl qIMSGPhase_FOP = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_098_ID.index);

                                                //will get the FWAssertion of FOP[1] 
                                                AssersionMsg fOPQimsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(qIMsg_MPPFSK, QIPktData.FWassersionMsgs, qIPhase_098_ID.qIMsgs, qIMSGPhase_FOP);
                                                // fOPQimsg is taken from QIPktData.FWassersionMsgs
                                                // for the FSK packet and the first phase past the
                                                // re-entry ping, which Find leaves null if there is
                                                // none. An F_switchingCycle of 0 gives PASS, and any
                                                // other value gives FAIL.
                                                if (fOPQimsg != null)
                                                {
                                                    resultTest7.UpdateTestResult(fOPQimsg.F_switchingCycle == 0 ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultTest7, qIMsg_MPPFSK, (resultTest7.TestResult == TestResult.PASS ? "Measured one bit length in the MPP-ACK response is in 512 range." : "Measured one bit length in the MPP-ACK response is not in 512 range.") ?? "");

                                                }
                                                else
                                                {
                                                    resultTest7.UpdateTestResult(TestResult.NOT_RUN);
                                                    resultTest7.UpdateTestDesc("Frequency data packet was not found in 360kHz sequence. Verify setup and rerun.");
                                                }

                                                // resultTest7 is added in each outcome of the FSK
                                                // check.
                                                testobj.AddTest(resultTest7);
                                            }
                                            else
                                            {
                                                resultTest7.UpdateTestResult(TestResult.NOT_RUN);
                                                resultTest7.UpdateTestDesc("MPP-ACK response was not found. Verify setup and rerun.");
                                                testobj.AddTest(resultTest7);
                                            }
                                        }
                                        else
                                        {
                                            resultTest7.UpdateTestResult(TestResult.NOT_RUN);
                                            resultTest7.UpdateTestDesc("MPP ACK FSK response was not found. Verify setup and rerun.");
                                            testobj.AddTest(resultTest7);
                                        }
                                    }
                                    else
                                    {
                                        resultTest5.UpdateTestResult(TestResult.FAIL);
                                        resultTest5.UpdateTestDesc("PTx did not enter identification phase at 128kHz operating frequency. Verify setup and rerun.");
                                        testobj.AddTest(resultTest5);
                                    }
                                }
                                else
                                {
                                    resultTest4.UpdateTestResult(TestResult.NOT_RUN);
                                    resultTest4.UpdateTestDesc("PTx did not send response for GET request. Verify setup and rerun.");
                                    testobj.AddTest(resultTest4);
                                }
                            }
                            else
                            {
                                resultTest4.UpdateTestResult(TestResult.NOT_RUN);
                                resultTest4.UpdateTestDesc("GET Request PTX XID packet was not found, verify setup and rerun");
                                testobj.AddTest(resultTest4);
                            }
                        }
                        else
                        {
                            resultTest4.UpdateTestResult(TestResult.NOT_RUN);
                            resultTest4.UpdateTestDesc("PTx failed to enter Negotiation Phase, verify setup and rerun");
                            testobj.AddTest(resultTest4);
                        }
                    }
                    else
                    {
                        // With no ping phase after calibration, resultTest2 carries the
                        // communication failure, and no later checks run.
                        resultTest2.UpdateTestResult(TestResult.NOT_RUN);
                        resultTest2.UpdateTestDesc("Tester could not establish communication with PTx");
                        testobj.AddTest(resultTest2);
                    }
                }
                else
                {
                    // The rest of the chain needs this calibration phase, so only resultTest1 is
                    // added here.
                    resultTest1.UpdateTestResult(TestResult.NOT_RUN);
                    resultTest1.UpdateTestDesc("128kHz PT phase sequence was not found");
                    testobj.AddTest(resultTest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, so results already added
                // stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return retvalue;
        }
    }
}
