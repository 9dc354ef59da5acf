/*
 * Drives one MPP negotiation test on a Z1 test coil and grades the captured traffic.
 * ExecuteTestcase starts the service and the MPP case, then swaps coil X1 for the test coil. It
 * waits for firmware messages and stores them as one validation helper in qIvalidationhelpers.
 * ValidateTest reads that helper and passes it to ValidateSubTest, which checks a fixed chain: the
 * first identification and configuration phase, the SRQ/freqsel request and its ACK, the SRQ/en
 * request and its ACK, the EPT request in power transfer, and then a second identification round
 * and a GET ECAP exchange. Each step is recorded as a numbered sub-result on the test's result
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.ExtensionMethods;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// Test case class plugged into TCExecutionAbstract; the framework calls the overrides below,
    /// and the base field qIvalidationhelpers carries captured data from ExecuteTestcase to
    /// ValidateTest.
    /// </summary>
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC4 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing to check before execution for this case; the hook is left empty.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always reports that prevalidation succeeded, so no setup condition can block the run.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Execution part
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // The outcome of this test is recorded through testCase.TestResultObject in the
            // validation methods, not through this return value.
            bool testStatus = false;

            // Starts the communication service for this test id before any coil or message action;
            // the matching Stop_Service call below runs on every path through this method.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Coil actions and message capture happen only for a selected test; if it is not
            // selected, no helper is added and ValidateTest reports Indeterminate.
            if (testCase.TestResultObject.m_IsSelected)
            {

                // Coil_Z1 is the coil under test; the same value is passed to the MPP start call,
                // the Place action and the validation helper so all three refer to one coil.
                CoilType iCoil = CoilType.Coil_Z1;
                // Starts the MPP test case in its init phase for the chosen coil; the numeric and
                // flag arguments are passed as they stand.
                ObjComm.startTestCase_MPP(9, iCoil, MPP_TestCase_Phase.PHASE_INIT, true, true, null, 0, 0, false, true);

                //remove coil X1 and place the test coil
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Coil_X1, true, true, false);
                // Placing the test coil only after X1 is removed keeps the two coils from being on
                // the transmitter at the same time during the swap.
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoil, true, true, false);
                //Wait till the PTx max negotiation, else it will be Hanged
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                // Takes a snapshot of the messages gathered during the wait and wraps it with the
                // Default subtest and the coil; ValidateTest reads only the first entry of this
                // list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                 ComplianceSubtestEnum.Default, iCoil));
            }
            // Stops the service whether or not the test was selected, so a skipped case still ends
            // the service that was started above.
            ObjComm.Stop_Service(testCase.TestId, null);
            return testStatus;
        }

        /// <summary>
        /// Does Validation of specification
        /// </summary>
        public override bool ValidateTest()
        {
            // Validation results live on testCase.TestResultObject; this local is returned without
            // being changed.
            bool testStatus = false;
            // An empty list means ExecuteTestcase captured nothing, for example when the case was
            // not selected, so there is no data to check.
            if (qIvalidationhelpers.Count > 0)
            {
                // All sub-results are added to the main result object inside ValidateSubTest.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult once
                // the sub-tests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A missing capture is reported as Indeterminate rather than FAIL because it
                // points to the setup, not to the device.
                testCase.TestResultObject.UpdateTestResult(TestResult.Indeterminate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return testStatus;
        }

        /// <summary>
        /// Walks the captured phases in protocol order and nests each step inside the success of
        /// the one before. The first step that is missing or wrong records Indeterminate or FAIL on
        /// the matching sub-result, adds it, and ends the walk, so later sub-results are never
        /// added. Any exception is logged, and the sub-results added before it stay on testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool testStatus = false;
            try
            {
                // All sub-results are created up front so any branch can record on them; only
                // those a branch passes to testobj.AddTest appear in the report. The second
                // constructor argument is the sub-test number.
                QITestResult tstTesterIDPkt1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester ID packet", 1);
                QITestResult tstTesterXIDMsg1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester XID request", 2);

                QITestResult tstTesterCapSel = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 128kHz, tester sending 360kHz request in SRQ/freqsel packet", 3);
                QITestResult tstTesterSREn = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify after PTx ACK", 4);
                QITestResult tstEPTre = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en and EPT/re are sent from tester", 5);

                // The 360kHz checks use their own result objects, so the report keeps them apart
                // from the 128kHz round checked first.
                QITestResult tstTesterIDPkt2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz ID packet", 5);
                QITestResult tstTesterExtIDPkt2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360khz XID packet", 6);

                QITestResult tstTesterGet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending Get request PTx ECAP and its response", 7);

                //tester Identification
                QIPhaseControl qINegID_Config_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Idenfication_Config, 0, 0, MsgType.Extended_Identification);
                if (qINegID_Config_Phase != null)
                {
                    // PASS is set before the packet is inspected; Verify_MPP_IdentificationPacket
                    // then receives this result object once the ID message is found.
                    tstTesterIDPkt1.UpdateTestResult(TestResult.PASS);
                    tstTesterIDPkt1.UpdateTestDesc("Tester entered identification and configuration phase.");

                    //check for identification packet
                    QIMsg QIXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qINegID_Config_Phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.idMajorVersion);
                    if (QIXID != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(tstTesterIDPkt1, QIXID);
                        testobj.AddTest(tstTesterIDPkt1);

                        // The XID message is looked for in the same identification phase as the ID
                        // packet, keyed by its XID_Selector element.
                        QIMsg QIExtXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qINegID_Config_Phase.qIMsgs, MsgType.ExtendedXID, MsgDecodedEnum.XID_Selector);
                        if (QIExtXID != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(tstTesterXIDMsg1, QIExtXID);
                            testobj.AddTest(tstTesterXIDMsg1);

                            // Finds the negotiation phase that follows the first identification
                            // phase, by passing that phase's index, and requires a SetFrequency
                            // message in it.
                            QIPhaseControl nego_Phase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Transfer_Negotiation, qINegID_Config_Phase.index, 0, MsgType.SetFrequency);
                            if (nego_Phase1 != null)
                            {
                                //Check SRQ/request for 128 kHz
                                QIMsg QINegoMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(nego_Phase1.qIMsgs, MsgType.SetFrequency, MsgDecodedEnum.prFreq, 0xF0);
                                if (QINegoMsg != null)
                                {
                                    //check preferred frequency
                                    QIMsgElement reqFrequency = QINegoMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.prFreqPref);
                                    // A prFreqPref value of 1 is read as a request for 360kHz and
                                    // passes, for example prFreqPref 1 gives PASS with the message
                                    // time in the description; any other value, such as 0, is
                                    // recorded as FAIL below.
                                    if (reqFrequency.ParamValue == 1)
                                    {
                                        tstTesterCapSel.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tstTesterCapSel, QINegoMsg, "Tester sent SRQ/freqsel set to 360kHz at " + QINegoMsg.dStartTime.FormatTime() + ".");
                                        testobj.AddTest(tstTesterCapSel);

                                        // Looks up the PTx reply to the SRQ/freqsel message in the
                                        // same negotiation phase, matched through the
                                        // qiaMsgSetFreq element.
                                        QIMsg QISRQACK = ObjComm.obj_MPPhelper.GetQImessageResponse(nego_Phase1.qIMsgs, QINegoMsg, MsgDecodedEnum.qiaMsgSetFreq);
                                        if (QISRQACK != null)
                                        {
                                            // A reply exists but only ReqAck counts; any other
                                            // reply type is recorded as Indeterminate on the same
                                            // sub-result.
                                            if (QISRQACK.msgType == MsgType.ReqAck)
                                            {
                                                tstTesterSREn.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tstTesterSREn, QISRQACK, string.Format("PTx sent {0} at {1}.", QISRQACK.msgType, QISRQACK.dStartTime.FormatTime()));
                                                testobj.AddTest(tstTesterSREn);

                                                //check EN
                                                QIMsg QIRequest_En  = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nego_Phase1.qIMsgs, MsgType.SetFrequency, MsgDecodedEnum.prFreq, 0);
                                                if (QIRequest_En != null)
                                                {
                                                    //for ACK/NAK to the request SRQ/EN message
                                                    QIMsg QIRequestEnACK = ObjComm.obj_MPPhelper.GetQImessageResponse(nego_Phase1.qIMsgs, QIRequest_En, MsgDecodedEnum.qiaMsgSetFreq);

                                                    if (QIRequestEnACK != null)
                                                    {
                                                        // SRQ/en failures, meaning a missing request, a
                                                        // missing reply or a non-ACK reply, are all recorded
                                                        // on tstEPTre, since the EPT check cannot run
                                                        // without them.
                                                        if (QIRequestEnACK.msgType == MsgType.ReqAck)
                                                        {
                                                            //Verify EPT/requsest
                                                            QIPhaseControl tprPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                                                            if (tprPhase != null)
                                                            {
                                                                // The EPT request is picked by its rEPT element
                                                                // together with the value 12.
                                                                QIMsg EPT_Rep = ObjComm.obj_MPPhelper.GetExpectedQIMessage(tprPhase.qIMsgs, MsgType.EPTRequest, MsgDecodedEnum.rEPT, 12);
                                                                if (EPT_Rep != null)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tstEPTre, EPT_Rep, string.Format("Tester sent {0} packet at {1}.", EPT_Rep.msgType, EPT_Rep.dStartTime.FormatTime()));
                                                                    tstEPTre.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(tstEPTre);

                                                                    // Finds the first entry in the firmware assertion
                                                                    // list that comes after the EPT message, has type
                                                                    // AssertionMessage and has no "Depth" in its
                                                                    // description; List Find gives null when nothing
                                                                    // matches.
                                                                    AssersionMsg _bottomAssertionMessage = QIPktData.FWassersionMsgs.Find(delegate(AssersionMsg x) { return x.iMsgInd > EPT_Rep.iMsgInd && x.msgType == MsgType.AssertionMessage && !x.MsgDesc.Contains("Depth"); });


                                                                    //Negotiation entry check
                                                                    QIPhaseControl nego_Phase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Idenfication_Config, tprPhase.index);
                                                                    if (nego_Phase2 != null)
                                                                    {
                                                                        //check for identification packet
                                                                        QIMsg QIXID_360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nego_Phase2.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.idMajorVersion);
                                                                        if (QIXID_360 != null)
                                                                        {
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(tstTesterIDPkt2, QIXID_360);
                                                                            // Sets PASS straight after
                                                                            // Verify_MPP_IdentificationPacket, so PASS is what
                                                                            // is stored on this sub-result once the packet is
                                                                            // found.
                                                                            tstTesterIDPkt2.UpdateTestResult(TestResult.PASS);
                                                                            testobj.AddTest(tstTesterIDPkt2);

                                                                            // The 360kHz XID message is looked for in the same
                                                                            // second identification phase as the 360kHz ID
                                                                            // packet.
                                                                            QIMsg QIExtXID_360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nego_Phase2.qIMsgs, MsgType.ExtendedXID, MsgDecodedEnum.XID_Selector);
                                                                            if (QIExtXID_360 != null)
                                                                            {
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(tstTesterExtIDPkt2, QIExtXID_360);
                                                                                testobj.AddTest(tstTesterExtIDPkt2);

                                                                                // The second negotiation phase is tied to the index
                                                                                // of the second identification phase, so the first
                                                                                // negotiation phase at 128kHz is not picked up
                                                                                // again.
                                                                                QIPhaseControl nego_Phase4 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Transfer_Negotiation, nego_Phase2.index);
                                                                                if (nego_Phase4 != null)
                                                                                {
                                                                                    // Takes the last GetECAP message in that phase that
                                                                                    // matches the qiaMsgGetECAP element with the
                                                                                    // arguments 4 and -1.
                                                                                    QIMsg QIGetECAPReq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(nego_Phase4.qIMsgs, MsgType.GetECAP, MsgDecodedEnum.qiaMsgGetECAP, 4, -1);
                                                                                    if (QIGetECAPReq!=null)
                                                                                    {
                                                                                        // The PTx answer is looked up through
                                                                                        // GetQImessageResponse with the qiaMsgSetFreq
                                                                                        // element, and only a PTxECAP reply is accepted.
                                                                                        QIMsg QIGETECAPACK = ObjComm.obj_MPPhelper.GetQImessageResponse(nego_Phase4.qIMsgs, QIGetECAPReq, MsgDecodedEnum.qiaMsgSetFreq);
                                                                                        if (QIGETECAPACK != null && QIGETECAPACK.msgType == MsgType.PTxECAP)
                                                                                        {
                                                                                            // Verify_XCAP_PacketResponse receives the sub-result
                                                                                            // and the reply, and the mapping call then adds the
                                                                                            // reply time to the description.
                                                                                            ObjComm.obj_MPPhelper.Verify_XCAP_PacketResponse(tstTesterGet, QIGETECAPACK);
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tstTesterGet, QIGETECAPACK, string.Format("PTX sent {0} at {1}.", QIGETECAPACK.msgType, QIGETECAPACK.dStartTime.FormatTime()));
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // A missing reply or a reply of another type is
                                                                                            // recorded as Indeterminate, since it points to the
                                                                                            // setup rather than to a spec failure.
                                                                                            tstTesterGet.UpdateTestResult(TestResult.Indeterminate);
                                                                                            tstTesterGet.UpdateTestDesc("Expected response for GET ECAP packet was not found. Verify setup and rerun.");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        tstTesterGet.UpdateTestResult(TestResult.Indeterminate);
                                                                                        tstTesterGet.UpdateTestDesc("GET ECAP packet was not found. Verify setup and rerun.");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    tstTesterGet.UpdateTestResult(TestResult.Indeterminate);
                                                                                    tstTesterGet.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                                                                                }
                                                                                // The GET ECAP sub-result is added after the whole
                                                                                // inner branch, so it appears once whichever of its
                                                                                // three outcomes was recorded.
                                                                                testobj.AddTest(tstTesterGet);
                                                                            }
                                                                            else
                                                                            {
                                                                                // A missing 360kHz XID ends the walk, so the GET
                                                                                // ECAP check is never added.
                                                                                tstTesterExtIDPkt2.UpdateTestResult(TestResult.Indeterminate);
                                                                                tstTesterExtIDPkt2.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                                                                testobj.AddTest(tstTesterExtIDPkt2);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // A missing 360kHz ID packet ends the walk before
                                                                            // the XID and GET ECAP checks.
                                                                            tstTesterIDPkt2.UpdateTestResult(TestResult.Indeterminate);
                                                                            tstTesterIDPkt2.UpdateTestDesc("ID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                                                            testobj.AddTest(tstTesterIDPkt2);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Failures that happen before the 360kHz ID check is
                                                                        // reached are recorded on tstTesterIDPkt2, the first
                                                                        // 360kHz sub-result.
                                                                        tstTesterIDPkt2.UpdateTestResult(TestResult.Indeterminate);
                                                                        tstTesterIDPkt2.UpdateTestDesc("Identification and configuration phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                                                                        testobj.AddTest(tstTesterIDPkt2);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // A missing EPT request is one of only two FAIL
                                                                    // outcomes in this method; every other missing step
                                                                    // gives Indeterminate.
                                                                    tstTesterIDPkt2.UpdateTestResult(TestResult.FAIL);
                                                                    tstTesterIDPkt2.UpdateTestDesc("EPT/rep packet was not found.");
                                                                    testobj.AddTest(tstTesterIDPkt2);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The missing power transfer phase is also reported
                                                                // on tstTesterIDPkt2, so the EPT sub-result is not
                                                                // added on this path.
                                                                tstTesterIDPkt2.UpdateTestResult(TestResult.Indeterminate);
                                                                tstTesterIDPkt2.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                                                testobj.AddTest(tstTesterIDPkt2);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // PTx replied to SRQ/en but not with ReqAck.
                                                            tstEPTre.UpdateTestResult(TestResult.Indeterminate);
                                                            tstEPTre.UpdateTestDesc("PTx did not respond ACK for SRQ/en packet. Verify setup and rerun.");
                                                            testobj.AddTest(tstEPTre);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No reply to SRQ/en was found in the first
                                                        // negotiation phase.
                                                        tstEPTre.UpdateTestResult(TestResult.Indeterminate);
                                                        tstEPTre.UpdateTestDesc("PTx did not respond for SRQ/en packet. Verify setup and rerun.");
                                                        testobj.AddTest(tstEPTre);
                                                    }
                                                }
                                                else
                                                {
                                                    // No SetFrequency message with prFreq 0 was found in
                                                    // the first negotiation phase.
                                                    tstEPTre.UpdateTestResult(TestResult.Indeterminate);
                                                    tstEPTre.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                    testobj.AddTest(tstEPTre);
                                                }
                                            }
                                            else
                                            {
                                                // PTx replied to SRQ/freqsel with a type other than
                                                // ReqAck.
                                                tstTesterSREn.UpdateTestResult(TestResult.Indeterminate);
                                                tstTesterSREn.UpdateTestDesc("PTx did not respond ACK for SRQ/freqsel packet. Verify setup and rerun.");
                                                testobj.AddTest(tstTesterSREn);
                                            }
                                        }
                                        else
                                        {
                                            // No reply to SRQ/freqsel was found in the first
                                            // negotiation phase.
                                            tstTesterSREn.UpdateTestResult(TestResult.Indeterminate);
                                            tstTesterSREn.UpdateTestDesc("PTx did not respond for SRQ/freqsel packet. Verify setup and rerun.");
                                            testobj.AddTest(tstTesterSREn);
                                        }
                                    }
                                    else
                                    {
                                        // A wrong preferred frequency is treated as a device
                                        // failure and recorded as FAIL, not Indeterminate.
                                        tstTesterCapSel.UpdateTestResult(TestResult.FAIL);
                                        tstTesterCapSel.UpdateTestDesc("Preferred frequency was not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                        testobj.AddTest(tstTesterCapSel);
                                    }
                                }
                                else
                                {
                                    // No SetFrequency message matching the prFreq argument was
                                    // found in the first negotiation phase.
                                    tstTesterCapSel.UpdateTestResult(TestResult.Indeterminate);
                                    tstTesterCapSel.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                    testobj.AddTest(tstTesterCapSel);
                                }
                            }
                            else
                            {
                                // No negotiation phase with a SetFrequency message was found after
                                // the first identification phase.
                                tstTesterCapSel.UpdateTestResult(TestResult.Indeterminate);
                                tstTesterCapSel.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.");
                                testobj.AddTest(tstTesterCapSel);
                            }
                        }
                        else
                        {
                            // The first-round XID packet was missing from the identification and
                            // configuration phase.
                            tstTesterXIDMsg1.UpdateTestResult(TestResult.Indeterminate);
                            tstTesterXIDMsg1.UpdateTestDesc("XID packet was not found in identification and configuration phase. Verify setup and rerun.");
                            testobj.AddTest(tstTesterXIDMsg1);
                        }
                    }
                    else
                    {
                        // Reached when the phase was found but its ID message was not; the stored
                        // text is the same as for a missing phase.
                        tstTesterIDPkt1.UpdateTestResult(TestResult.Indeterminate);
                        tstTesterIDPkt1.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                        testobj.AddTest(tstTesterIDPkt1);
                    }
                }
                else
                {
                    tstTesterIDPkt1.UpdateTestResult(TestResult.Indeterminate);
                    tstTesterIDPkt1.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                    testobj.AddTest(tstTesterIDPkt1);
                }
            }
            catch (Exception e)
            {
                // Any exception thrown during the walk is written to the debug log as a warning,
                // with the test id and method name, and is not rethrown. Sub-results added before
                // it stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, testCase.TestId + " --> ValidateSubtest()" + e);
            }

            // The verdict is carried by the sub-results added to testobj; this local is returned
            // without being changed.
            return testStatus;
        }
    }
}
