/*
 * Runs one PTx_CPx negotiation-phase case in which the tester must send a BPP DATA packet carrying
 * this case's EPT code, and then judges the captured traffic. ExecuteTestcase starts the service,
 * sends the encoded case payload, drives the BPP and run-in steps, waits on the status message
 * from AddStatusMsgs, stores the capture in qIvalidationhelpers and stops the service.
 * ValidateTest later hands the first stored capture to ValidateSubTest. That method adds up to
 * three numbered sub-results to the case result, covering the EPT code, the consecutive-packet
 * timing and T-terminate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Overrides the TCExecutionAbstract hooks for the EPT code 003 case; apart from the enum
    /// member, the expected code value 2 and the result texts, the flow matches the 002 and 004
    /// cases.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_EPT_003 : TCExecutionAbstract
    {
       
        /// <summary>
        /// The service is stopped whether or not the case is selected, and an unselected case adds
        /// nothing to qIvalidationhelpers, which ValidateTest then treats as FailRetest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumPayload = new List<byte>();

                // Encodes this case's own enum member into the byte payload, which selects the EPT
                // code the tester sends.
                enumPayload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTX_CPX_NEG_S07_EPT_CODE_003);
                                
                //Intializes From coil 09
                ObjComm.StartTestCase_V_1_3(3,CoilType.PTX_78uF, SectionID.SECTION_9, false, true, enumPayload, false, -1, true);

                //Tester starts sending BPP
                ObjComm.Pol_UserInteractions(TestAction.TransmitBPP, CoilType.PTx_REF_2per, true, true);

                ObjComm.Pol_UserInteractions(TestAction.RunIn, CoilType.PTX_78uF, true, true);

                // Blocks on the single DATA/BPP_EPT_CODE expectation from AddStatusMsgs with a
                // one-minute timing parameter, and the messages gathered here are read back by
                // Getupdatedmsgs below.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay,
                    (ObjComm.iFWmsupdateCount), AddStatusMsgs());

                // Stores the capture tagged with PTx_CPx and the 78uF coil type, and only index 0
                // of this list is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_CPx, CoilType.PTX_78uF));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
           
            return result;
        }      
        /// <summary>
        /// With no stored capture the case is set to FailRetest with a setup message; otherwise the
        /// verdict comes from the sub-results ValidateSubTest adds to the case result.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;           
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the case's current TestResult once the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //If complete packets not captured, 
                //Fail test case
                testCase.TestResultObject.UpdateTestResult(TestResult.FailRetest);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return result;
        }
        /// <summary>
        /// The three sub-results are numbered 1 for the EPT code, 2 for T-terminate and 3 for
        /// consecutive packets, and each is added to qITest only after its own check has run.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QiDataResultsModel.QITestResult msgResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/if packet", 1);

                QiDataResultsModel.QITestResult Tterminate = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);

                QiDataResultsModel.QITestResult _3TxFramesTest = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);

                // Finds the Negotiation_phase to inspect: the one preceding NP_DligentDetach by
                // index when that phase exists, or else the Negotiation_phase looked up with
                // argument 1.
                QIPhaseControl EndPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                       Phase_Type.NP_DligentDetach, 0);

                if (EndPhase == null)
                {
                    EndPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                    Phase_Type.Negotiation_phase, 1);
                }
                else
                {
                    EndPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                       Phase_Type.Negotiation_phase, EndPhase.index);
                }

                // A missing phase yields only sub-result 1, as FailRetest, and no timing or
                // T-terminate checks.
                if (EndPhase != null)
                {
                    // The DATA packet returned for argument 0 is the one whose EPT code and timing
                    // are recorded in sub-result 1.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(EndPhase,
                        MsgType.DATA, 0);

                    if (Illegal_pkt != null)
                    {
                        //Fetch EPT/if from SS when packet received    
                        QIMsgElement ept = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.BPP_EPT_CODE);

                        //Fetch packetindex and time received for Passed/Failed test cases
                        ModuleHelperTPR.Map_TestResult_Index_Timing(msgResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Only an EPT code value of 2 passes, and every other value gives
                        // FailRetest; the packet index and times are mapped onto the result before
                        // this choice in both cases.
                        if (ept.ParamValue == 2)
                        {
                            //Pass messages if tester sent EPT if
                            msgResult.UpdateTestResult(TestResult.PASS);
                            msgResult.UpdateTestDesc("Tester sent EPT/if data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            msgResult.UpdateTestResult(TestResult.FailRetest);
                            msgResult.UpdateTestDesc("Tester unable to send EPT/if data packet.");

                        }
                        qITest.AddTest(msgResult, true);

                        // Collects every DATA packet of the phase, and the last one replaces the
                        // checked packet as the reference for T-terminate, so with three packets
                        // the timing starts from the third.
                        List<QIMsg> TesterMsgs = EndPhase.qIMsgs.FindAll(x => x.msgType == MsgType.DATA);
                        if (TesterMsgs.Count > 0)
                            Illegal_pkt = TesterMsgs.Last();
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(_3TxFramesTest, TesterMsgs);
                        // The description and the timing check read the same DATA list and write
                        // into sub-result 3, with 60 and 20 passed through unchanged.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(_3TxFramesTest, TesterMsgs, 60, 20);
                        qITest.AddTest(_3TxFramesTest, true);

                        //Now Verify Tterminate

                        AssersionMsg RectifierEnabled = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL && x.dStartTime > Illegal_pkt.dStartTime);
                            // The first COIL assertion message after the last DATA packet is used
                            // for a coil-voltage T-terminate; without one, the first later
                            // FOD_Status message is used instead.
                            if (RectifierEnabled != null)
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, RectifierEnabled, Illegal_pkt, testCase.m_MeasurementObj);
                            else
                            {
                                QIMsg FOD = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FOD_Status && x.dStartTime > Illegal_pkt.dStartTime);
                                if (FOD != null)
                                    ObjComm.objhelper.GetT_terminate(Tterminate, FOD, Illegal_pkt, testCase.m_MeasurementObj);
                                else
                                {
                                    // No later COIL or FOD_Status event means no detach was
                                    // observed, so this is a hard FAIL and not FailRetest.
                                    Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    Tterminate.UpdateTestResult( TestResult.FAIL);
                                }
                        }
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        // The phase was found but yielded no DATA packet, so the EPT check alone
                        // is added, as FailRetest.
                        msgResult.UpdateTestResult(TestResult.FailRetest);
                        msgResult.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(msgResult, true);
                    }
                }
                else
                {

                    msgResult.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    msgResult.UpdateTestResult(TestResult.FailRetest);
                    qITest.AddTest(msgResult, true);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id and swallows it, so validation returns
                // normally and keeps the sub-results already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " --> ValidateTest()" + ex);                
            }

            return result;
        }
         /// <summary>
         /// Builds the single expectation ExecuteTestcase waits on, a DATA packet with a decoded
         /// BPP_EPT_CODE element, plus the texts shown when it has or has not been received.
         /// </summary>
         public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sts_msgs = new List<StatusMessageElement>();

            StatusMessageElement sm1 = new StatusMessageElement(MsgType.DATA, false, 1, MsgDecodedEnum.BPP_EPT_CODE);
            sm1.strReceivedExpData = "Tester sent EPT data packet.";
            sm1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            sts_msgs.Add(sm1);

            return new StatusMessage(sts_msgs, 1);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
