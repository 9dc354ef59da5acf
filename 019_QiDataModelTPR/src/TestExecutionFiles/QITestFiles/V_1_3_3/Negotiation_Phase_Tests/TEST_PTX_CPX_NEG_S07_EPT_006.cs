/*
 * Runs the negotiation-phase test in which the tester sends an EPT packet with an illegal
 * over-current error code, then grades the trace it captured. ExecuteTestcase drives the tester
 * and waits for Rx_Idle traffic, using the condition from AddStatusMsgs. It appends the captured
 * messages to qIvalidationhelpers, and ValidateTest reads them back later. ValidateSubTest chooses
 * a phase and uses its Rx_Idle packets for three checks: the decoded error code, the
 * consecutive-packet timing and T-terminate after the last packet. ValidateTest depends on
 * ExecuteTestcase having stored a capture; otherwise it reports INCONCLUSIVE.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_EPT_006 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // iRetVal is never changed, so the return value is always false; the result of a run
            // is the stored capture.
            bool iRetVal = false;

            // Start_Service runs unconditionally and Stop_Service runs after the selection block,
            // so the service is stopped even for an unselected test.
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionalParameters = new List<byte>();
                // The extra parameter bytes come from encoding the over-current enum value; the
                // empty list created just above is discarded.
                additionalParameters = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_EPT_Error_Code__Over_Current);
                ObjComm.StartTestCase_V_1_3(
                       3,
                       CoilType.AFA35Ultra160040818,
                       SectionID.AFA35UltraAFA35UltraReducedPower5W_StaticPosition,
                       false,
                       true,
                       additionalParameters
                   );
                // The setup prompt uses one coil configuration; the next prompt, which triggers
                // the test, uses the coil given to StartTestCase_V_1_3.
                ObjComm.Pol_UserInteractions(TestAction.TestSetup_StepsToCheck, CoilType.Coil_Configuration17AFA35UltraReducedPower5W, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.MessageAssertion_CheckForFWMessages, CoilType.AFA35Ultra160040818, true, true, false); //Trigger_TestCase

                // Blocks on the condition built by AddStatusMsgs, with 10 and a one-minute delay
                // as limits, starting from the current firmware message count.
                this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Appends whatever was captured, even after a wait that ended without an EPT
                // packet; the missing packet then shows up in ValidateSubTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return iRetVal;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            // When nothing was captured, the test is marked INCONCLUSIVE with a setup hint.
            // Otherwise only the first capture is graded.
            if (qIvalidationhelpers.Count > 0)
            {
                res = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the parent's own current result back once ValidateSubTest has added its
                // sub-results.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return res;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool res = false;
            try
            {
                // The sub-results carry the numbers 1 to 3, but they reach qITest in the order
                // packet check, consecutive-packet check, T-terminate.
                QITestResult Test_EPT_ov_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/oc packet", 1);
                QITestResult t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);

                QITestResult QIphasecount = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);


                QIPhaseControl NegotiationsQiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiNegotiation_Type);

                // get the phase type 0x6
                if (NegotiationsQiphase == null)
                    NegotiationsQiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPhaseType_4, 1);
                else
                    NegotiationsQiphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPhaseType_4, NegotiationsQiphase.index);

                if (NegotiationsQiphase != null)
                {
                    // Rx_Idle is the message type under which the EPT packets are decoded,
                    // matching the wait condition in AddStatusMsgs.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationsQiphase, MsgType.Rx_Idle);

                    if (Illegal_pkt != null)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.PTX_Error_Code);
                       

                        // The check passes only when the decoded error code is 0x05. A decoded
                        // 0x04, for instance, yields INCONCLUSIVE with a message about the tester.
                        if (qIMsgElement.ParamValue == 0x05)
                        {
                            Test_EPT_ov_packet.UpdateTestResult(TestResult.PASS);
                            Test_EPT_ov_packet.UpdateTestDesc("Tester sent EPT/oc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);

                        }
                        else
                        {
                            Test_EPT_ov_packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                            Test_EPT_ov_packet.UpdateTestDesc("Tester unable to send EPT/oc data packet.", -1);
                        }
                        // Here the index and timing are mapped after the verdict is set; the
                        // sub-result is only added to qITest after both steps.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_EPT_ov_packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(Test_EPT_ov_packet, true);

                        // Every Rx_Idle packet of the chosen phase goes into the
                        // consecutive-packet check, and the last one is kept as the T-terminate
                        // reference. With packets at 3.0, 3.4 and 3.8, the reference is the one at
                        // 3.8.
                        List<QIMsg> EPT_pkts = NegotiationsQiphase.qIMsgs.FindAll(x => x.msgType == MsgType.Rx_Idle);

                        if (EPT_pkts.Count > 0)
                        {
                            Illegal_pkt = EPT_pkts.Last();
                        }
                        else
                            Illegal_pkt = null;

                        // The helper writes the description from the packet list before the timing
                        // check runs with the limits 60 and 20.
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(QIphasecount, EPT_pkts);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(QIphasecount, EPT_pkts, 60, 20);
                        qITest.AddTest(QIphasecount, true);

                        //// t_terminate

                        AssersionMsg CommandFoundAssertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AttachPing_DetachCommandFound && x.dStartTime > Illegal_pkt.dStartTime);

                        // The assertion is the first AttachPing_DetachCommandFound entry starting
                        // after the reference packet. When one exists, T-terminate is taken from
                        // the coil voltage.
                        if (CommandFoundAssertionMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate, CommandFoundAssertionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            //// Go for Decoded Msgc

                            QIMsg idle_data_packet = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Idle_Row9_Byte2 && x.dStartTime > Illegal_pkt.dStartTime);
                            // As a fallback, the first decoded Idle_Row9_Byte2 message after the
                            // reference packet supplies the end time for T-terminate.
                            if (idle_data_packet != null)
                            {
                                ObjComm.objhelper.GetT_terminate(t_terminate, idle_data_packet, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither marker was found after the last EPT packet, so
                                // detachment is counted as not seen and the check fails.
                                t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                t_terminate.UpdateTestResult(TestResult.FAIL);
                            }

                        }

                        // T-terminate is added whichever of the three branches produced it.
                        qITest.AddTest(t_terminate, true);

                    }
                    else
                    {
                        // No Rx_Idle packet in the phase means the stimulus itself is missing, so
                        // only this INCONCLUSIVE sub-result is added.
                        Test_EPT_ov_packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Test_EPT_ov_packet.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                        qITest.AddTest(Test_EPT_ov_packet, true);
                        return res;
                    }
                }
                else
                {
                    // When no phase could be chosen, the same INCONCLUSIVE entry is added and
                    // control falls through to the final return.
                    Test_EPT_ov_packet.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                    Test_EPT_ov_packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(Test_EPT_ov_packet, true);
                }

            }
            catch (Exception e)
            {
                // Exceptions are only logged with the test id; sub-results already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestExecution, testCase.TestId.ToString() + " --> ValidateTest()" + e);
            }

            // res is not assigned anywhere after its declaration, so the verdict has to be read
            // from the sub-results attached to qITest.
            return res;
        }

        /// <summary>
        /// Supplies the single wait element for ExecuteTestcase, which watches for Rx_Idle. Its two
        /// texts tell the operator whether the EPT packet has been seen or whether the coil should
        /// be adjusted.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement eptuvlomsg = new StatusMessageElement(MsgType.Rx_Idle, false, 1, MsgDecodedEnum.signal_Strength, null);
            eptuvlomsg.strReceivedExpData = "Tester sent EPT data packet.";
            eptuvlomsg.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            statusMessages.Add(eptuvlomsg);
            return new StatusMessage(statusMessages, 1);
        }
    }
}
