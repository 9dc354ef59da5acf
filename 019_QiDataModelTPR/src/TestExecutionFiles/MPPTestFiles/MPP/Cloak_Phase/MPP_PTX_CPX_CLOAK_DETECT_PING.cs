/*
 * Runs and checks a cloak test in which the receiver must negotiate a cloak delay and a detection
 * length, then go through five cloak cycles. ExecuteTestcase starts MPP case 7 in the PingCloak
 * phase and walks the user through two coil actions. It then stores the captured packets in a
 * QIvalidationhelper, which ValidateTest hands to ValidateSubTest. ValidateSubTest finds the
 * negotiation phase and checks that the SRQ cloak-delay and SRQ detect requests were ACKed. Only
 * when a later signal-strength phase holds exactly five EOP packets does it check tdactive,
 * tcloakdetect and tcloak timing. Each outcome is added as a sub-test of the test result object,
 * and the boolean return values stay false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PTX_CPX_CLOAK_DETECT_PING : TCExecutionAbstract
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
            bool RetVal = false;
            // Paired with Stop_Service below, which runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            // A test that is not selected adds no helper, so ValidateTest later finds an empty
            // list and adds no sub-tests.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType defaultCoil = CoilType.Primary;
                // Starts the MPP sequence in the PingCloak phase on the primary coil, before the
                // user prompts below.
                ObjComm.startTestCase_MPP(7, defaultCoil, MPP_TestCase_Phase.PingCloak);
                // Asks the user to connect the PTx on the secondary coil and then to remove it
                // from the primary coil, in that order.
                ObjComm.Pol_UserInteractions(TestAction.ConnectPtx, CoilType.Secondary);
                ObjComm.Pol_UserInteractions(TestAction.Remove, defaultCoil);
                // Waits for valid messages, seeded with the current firmware update count and an
                // empty status message.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stores the updated messages as the only capture for this test; no compliance
                // sub-test applies, so the enum default is passed.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), defaultCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return RetVal;
        }

        public override bool ValidateTest()
        {

            bool RetVal = false;
            // Only the first stored capture is validated.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return RetVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetVal = false;
            // Each QITestResult is a named sub-test with a numeric index; tCloakDetect and tCloak
            // share index 5.
            var SRQCloakL = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : verify SRQ CloakL ", 1);
            var SRQDetect = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : verify SRQ Detect ", 2);
            var CloakSeq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : verify EOP/cloak count 5 ", 3);
            var tdActive = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : verify  tdactive ", 4);
            var tCloakDetect = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : verify  tcloakdetect ", 5);
            var tCloak = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : verify  tcloak ", 5);
            try
            {
                // The negotiation phase must contain an SRQ; without it only SRQCloakL is
                // recorded, as a failure, and nothing after it is checked.
                var FWcontrolPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.SRQ_en);
                if (FWcontrolPhase != null)
                {

                    // The cloak delay is in milliseconds; the decoded field is compared against
                    // 8700 / 1000 = 8.7.
                    double cloakDelay = 8700;
                    // verify SRQ for CloakL 
                    var qiTEST = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(FWcontrolPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.NegotiationCloakDelay_ms, cloakDelay / 100);
                    if (qiTEST != null)
                    {
                        // Rounding to one decimal tolerates small decode error, e.g. a decoded
                        // 8.68 rounds to 8.7 and matches.
                        if (Math.Round(qiTEST.iMsgElements.GetMsgElement(MsgDecodedEnum.NegotiationCloakDelay_ms).DecodedVal, 1) == cloakDelay / 1000)
                        {
                            // The response is matched inside the same negotiation phase via the
                            // CMD element, and only an ACK counts as PASS.
                            var Response = ObjComm.obj_MPPhelper.GetQImessageResponse(FWcontrolPhase.qIMsgs, qiTEST, MsgDecodedEnum.CMD);
                            if (Response != null)
                            {
                                SRQCloakL.UpdateTestResult(Response.msgType == MsgType.ACK ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SRQCloakL, qiTEST, string.Format("{0} for SRQ/cloakl = {1}ms", SRQCloakL.TestResult == TestResult.PASS ? "ACK response" : "Unexpected response", cloakDelay));
                            }
                            else
                            {
                                SRQCloakL.UpdateTestDesc("Response not found for SRQ/cloakl packet");
                                SRQCloakL.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            SRQCloakL.UpdateTestDesc(string.Format("SRQ/cloakl packet negotiate cloak delay value not set to {0}ms", cloakDelay));
                            SRQCloakL.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        SRQCloakL.UpdateTestDesc("SRQ Cloak Low Packet was not found, verify setup and rerun");
                        SRQCloakL.UpdateTestResult(TestResult.FAIL);
                    }
                    // SRQCloakL is added on every branch, whether it passed or failed.
                    testobj.AddTest(SRQCloakL);



                    //verify SRQ for Detect
                    double detectTime = 200;
                    // The detection length of 200 ms is searched as 200 / 1000 = 0.2, and this
                    // search uses GetExpectedQIMessage rather than the Last variant.
                    var qimsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(FWcontrolPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.NEG_Combined_Detection_Length_ms, detectTime / 1000);
                    if (qimsg != null)
                    {
                        var Response = ObjComm.obj_MPPhelper.GetQImessageResponse(FWcontrolPhase.qIMsgs, qimsg, MsgDecodedEnum.CMD);
                        if (Response != null)
                        {
                            SRQDetect.UpdateTestResult(Response.msgType == MsgType.ACK ? TestResult.PASS : TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SRQDetect, qimsg, string.Format("{0} for SRQ/detect = {1}ms", SRQDetect.TestResult == TestResult.PASS ? "ACK response" : "Unexpected response", detectTime));
                        }
                        else
                        {
                            SRQDetect.UpdateTestDesc("Response not found for SRQ/detect packet");
                            SRQDetect.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        SRQDetect.UpdateTestDesc("SRQ detect was not found, verify setup and rerun");
                        SRQDetect.UpdateTestResult(TestResult.FAIL);
                    }
                    testobj.AddTest(SRQDetect);

                    // The signal-strength phase is searched from the negotiation phase index
                    // onward; every missing step below is reported through CloakSeq.
                    var FWcontrolPhase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Signal_Strength,FWcontrolPhase.index);
                    if (FWcontrolPhase_PT != null)
                    {
                        // tdActive is passed in with the phase list, so the helper can record
                        // against it while collecting the cloak-sequence messages.
                        var Cloaks = ObjComm.obj_MPPhelper.iterrateCLoakSequencedPhase(tdActive, QiPktData.QIPhaseControl);
                        if (Cloaks != null && Cloaks.Count > 0)
                        {
                            var EOP5 = Cloaks.FindAll(x => x.msgType == MsgType.EOP);
                            // Exactly five EOP packets are needed, so four or six both fail.
                            if (EOP5.Count == 5)
                            {
                                CloakSeq.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(CloakSeq);
                                // tdactive and tcloakdetect are judged by the helper against the
                                // whole capture, and its measurements go into the test case's
                                // measurement list.
                                ObjComm.obj_MPPhelper.verifytdactiveCloakSequence(tdActive, Cloaks, QiPktData.qIMsgs, testCase.m_MeasurementObj);
                                testobj.AddTest(tdActive);
                                ObjComm.obj_MPPhelper.verifyTCloackDetect(tCloakDetect, Cloaks, QiPktData.qIMsgs, testCase.m_MeasurementObj);
                                testobj.AddTest(tCloakDetect);
                                // Takes the last EOP of each phase across all phases, not only
                                // cloak phases, and drops phases without one; these EOPs mark
                                // where each cloak starts.
                                var cloak_start_packets = QiPktData.QIPhaseControl.Select(x => x.qIMsgs.LastOrDefault(y => y.msgType == MsgType.EOP)).Where(z => z != null).ToList();
                                verifytCloak(cloak_start_packets, QiPktData.qIMsgs, tCloak);
                                testobj.AddTest(tCloak);
                            }
                            else
                            {
                                CloakSeq.UpdateTestDesc("5 EOP packet was not found, verify setup and rerun");
                                CloakSeq.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(CloakSeq);
                            }
                        }
                        else
                        {
                            CloakSeq.UpdateTestDesc("5 cloaking sequence was not found, verify setup and rerun");
                            CloakSeq.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(CloakSeq);
                        }
                    }
                    else
                    {
                        CloakSeq.UpdateTestDesc("PT phase was not found, verify setup and rerun");
                        CloakSeq.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(CloakSeq);
                    }
                }
                else
                {
                    SRQCloakL.UpdateTestDesc("360 Negotiation Sequence was not found, verify setup and rerun");
                    SRQCloakL.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(SRQCloakL);
                }

            }
            catch (Exception e)
            {
                // Logs the exception and does not rethrow it; sub-tests added before the failure
                // stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_10_5_7_MPP_PTX_CPX_CLOAK_DETECT_PING --> ValidateSubtest()" + e);
            }
            return RetVal;

        }
        //Verifying tCloak
        public void verifytCloak(List<QIMsg> EOPPackets, List<QIMsg> qimsgs, QiDataResultsModel.QITestResult itest)
        {
            // For each EOP except the last, tCloak runs from the end of the EOP's response to the
            // start of the last VOut before the next EOP; the EOP's own stop time is used if no
            // response is found.
            double stopTimecurentPkt;
            double startTimeNxtpkt = 0;

            bool Passed = true;
            QIMsg VoutPacket = null;
            double tCloakTime = 0;

            for (int i = 0; i < EOPPackets.Count; i++)
            {
                var response = ObjComm.obj_MPPhelper.GetQImessageResponse(qimsgs, EOPPackets[i], MsgDecodedEnum.CMD);

                if (response != null)
                    stopTimecurentPkt = response.dStopTime;
                else
                    stopTimecurentPkt = EOPPackets[i].dStopTime;

                // The last EOP has no successor and yields no interval, so N EOP packets give at
                // most N - 1 measurements.
                if (i + 1 < EOPPackets.Count)
                {
                    // Picks the latest VOut whose message index lies before the next EOP.
                    VoutPacket = qimsgs.FindLast(x => x.iMsgInd < EOPPackets[i + 1].iMsgInd && x.msgType == MsgType.VOut);

                    if (VoutPacket != null)
                    {
                        startTimeNxtpkt = VoutPacket.dStartTime;
                        tCloakTime = startTimeNxtpkt - stopTimecurentPkt;
                        // The window 8.265 to 9.135 equals 8.7 × 0.95 to 8.7 × 1.05; e.g. a stop
                        // at 10.000 and a VOut start at 18.800 give 8.8, which passes.
                        itest.UpdateTestResult(tCloakTime >= 8.265 && tCloakTime <= 9.135 ? TestResult.PASS : TestResult.FAIL);
                        // The result and the description are overwritten on every interval, so
                        // Passed is what remembers that any interval failed.
                        itest.UpdateTestDesc(string.Format("Measured TCloak {0} is {1} at {2}", i + 1, StaticHelpers.FormatTime(tCloakTime, Units.MILLI), StaticHelpers.FormatTime(startTimeNxtpkt, Units.MILLI)));
                        // Records the interval times 1000 with a milli prefix, so 8.8 is stored as
                        // 8800, keyed by the stop time as text.
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tcloak, stopTimecurentPkt.ToString(), tCloakTime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

                        if (itest.TestResult == TestResult.FAIL)
                        {
                            // Each failing interval is mapped to its VOut packet and to both
                            // timestamps.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, VoutPacket.GlobalPktIndex, stopTimecurentPkt, startTimeNxtpkt, "");

                            Passed = false;
                        }

                        // Reaching i == 4 inside this block needs at least six EOP packets; when
                        // all intervals passed, the fifth interval is mapped and the method
                        // returns early.
                        if (i == 4)
                        {
                            if (Passed && VoutPacket != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, VoutPacket.GlobalPktIndex, stopTimecurentPkt, startTimeNxtpkt, "");
                            return;
                        }

                    }


                }

            }

        }


    }
}
