/*
 * Runs one Qi negotiation-phase test in which the tester is set up to send an EPT packet carrying
 * an illegal error code, then grades the captured trace. ExecuteTestcase starts the service,
 * configures the tester and coil, waits for Rx_Idle traffic using the condition from
 * AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest later passes the
 * first stored capture to ValidateSubTest. ValidateSubTest picks a phase, checks the decoded error
 * code, checks the spacing of repeated EPT packets and measures T-terminate. ExecuteTestcase must
 * run before ValidateTest, because with an empty helper list the test ends INCONCLUSIVE.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_EPT_005 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // Nothing assigns iRetVal, so this method returns false on every path; later steps
            // work from the capture stored in qIvalidationhelpers.
            bool iRetVal = false;

            // The service is started before the selection check and stopped after it, so
            // Start_Service and Stop_Service pair up whether or not the test is selected.
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionalParameters = new List<byte>();
                // The empty list is replaced by the bytes encoded from the illegal-EPT enum value,
                // which go to the tester as extra test parameters.
                additionalParameters = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_EPT_Error_Code__Reserved_for_Future_Purpose);
                ObjComm.StartTestCase_V_1_3(
                       3,
                       CoilType.AFA35Ultra160040818,
                       SectionID.AFA35UltraAFA35UltraReducedPower5W_StaticPosition,
                       false,
                       true,
                       additionalParameters
                   );
                // The setup steps name one coil configuration, while the following call, which
                // triggers the test, names the coil that was passed to StartTestCase_V_1_3.
                ObjComm.Pol_UserInteractions(TestAction.TestSetup_StepsToCheck, CoilType.Coil_Configuration17AFA35UltraReducedPower5W, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.MessageAssertion_CheckForFWMessages, CoilType.AFA35Ultra160040818, true, true, false); //Trigger_TestCase

                // Waits for the Rx_Idle condition from AddStatusMsgs, with 10 and a one-minute
                // delay as its limits and the current firmware message count as the starting
                // point.
                this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is wrapped and appended even if the wait ended without the expected
                // packet; ValidateSubTest then reports what is missing.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return iRetVal;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            // Only the first capture is graded, and any further entries are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                res = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's own result after ValidateSubTest has attached its
                // sub-results to it.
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
                // The three sub-results are numbered 1 to 3 but are added to qITest in the order
                // packet check, consecutive-packet check, T-terminate.
                QITestResult Test_EPT_ov_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/ov packet", 1);
                QITestResult t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);

                QITestResult QIphasecount = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);

                // get the phase type 0x6
                QIPhaseControl NegotiationsQiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiNegotiation_Type);

                // With a negotiation phase present, the power transfer phase before its index is
                // used. Without one, the helper is asked for a power transfer phase with an extra
                // argument of 1.
                if (NegotiationsQiphase == null)
                    NegotiationsQiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPhaseType_4, 1);
                else
                    NegotiationsQiphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPhaseType_4, NegotiationsQiphase.index);


                if (NegotiationsQiphase != null)
                {
                    // EPT packets appear in the trace as Rx_Idle messages, the same type
                    // AddStatusMsgs waits for.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationsQiphase, MsgType.Rx_Idle);

                    if (Illegal_pkt != null)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.PTX_Error_Code);
                        // Links the sub-result to the packet's global index and start and stop
                        // times before the verdict is set.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_EPT_ov_packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Only a decoded error code of 0x04 passes. A decoded 0x05, for example,
                        // gives INCONCLUSIVE rather than FAIL, and the text puts the problem on
                        // the tester.
                        if (qIMsgElement.ParamValue == 0x04)
                        {
                            Test_EPT_ov_packet.UpdateTestResult(TestResult.PASS);
                            Test_EPT_ov_packet.UpdateTestDesc("Tester sent EPT/ov data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);

                        }
                        else
                        {
                            Test_EPT_ov_packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                            Test_EPT_ov_packet.UpdateTestDesc("Tester unable to send EPT/ov data packet.", -1);
                        }
                        qITest.AddTest(Test_EPT_ov_packet, true);

                        // All Rx_Idle messages of the chosen phase feed the consecutive-packet
                        // check, and the last one becomes the reference for T-terminate. For
                        // example, with EPT packets starting at 1.0, 1.5 and 2.0, timing is
                        // measured from the packet at 2.0.
                        List<QIMsg> EPT_pkts = NegotiationsQiphase.qIMsgs.FindAll(x => x.msgType == MsgType.Rx_Idle);

                        if (EPT_pkts.Count > 0)
                        {
                            Illegal_pkt = EPT_pkts.Last();
                        }
                        else
                            Illegal_pkt = null;

                        // The description is filled in first, then the timing check runs on the
                        // same list with the limits 60 and 20.
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(QIphasecount, EPT_pkts);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(QIphasecount, EPT_pkts, 60, 20);
                        qITest.AddTest(QIphasecount, true);

                        //// t_terminate

                        AssersionMsg CommandFoundAssertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AttachPing_DetachCommandFound && x.dStartTime > Illegal_pkt.dStartTime);

                        // The search above takes the first AttachPing_DetachCommandFound assertion
                        // that starts after the reference packet. With the reference at 2.0, one
                        // at 1.8 is skipped and one at 2.1 is used, and T-terminate then comes
                        // from the coil voltage.
                        if (CommandFoundAssertionMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate, CommandFoundAssertionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            //// Go for Decoded Msgc

                            QIMsg idle_data_packet = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Idle_Row9_Byte2 && x.dStartTime > Illegal_pkt.dStartTime);
                            // When no such assertion exists, the first decoded Idle_Row9_Byte2
                            // message after the reference packet is used instead.
                            if (idle_data_packet != null)
                            {
                                ObjComm.objhelper.GetT_terminate(t_terminate, idle_data_packet, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither marker after the last EPT packet, the BSUT is
                                // treated as not having detached, and T-terminate fails.
                                t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                t_terminate.UpdateTestResult(TestResult.FAIL);
                            }

                        }

                        // T-terminate is added on both measurement routes and in the failing case.
                        qITest.AddTest(t_terminate, true);


                    }
                    else
                    {
                        // A phase with no Rx_Idle packet is put down to the tester setup, so the
                        // result is INCONCLUSIVE and the other two checks are never added.
                        Test_EPT_ov_packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Test_EPT_ov_packet.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                        qITest.AddTest(Test_EPT_ov_packet, true);
                        return res;
                    }

                }
                else
                {
                    // The outcome is the same when no phase could be chosen at all, though the
                    // code falls through to the final return instead of returning here.
                    Test_EPT_ov_packet.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                    Test_EPT_ov_packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(Test_EPT_ov_packet, true);
                }

            }
            catch (Exception e)
            {
                // Any exception ends validation with a log entry, and sub-results added before the
                // throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestExecution, testCase.TestId.ToString() + " --> ValidateTest()" + e);
            }

            // res is never set true, so the verdict lives only in the sub-results attached to
            // qITest.
            return res;
        }

        /// <summary>
        /// Builds the wait condition used by ExecuteTestcase: one element watching Rx_Idle, with
        /// text for the packet seen and the packet not yet seen, which is what the operator reads
        /// while the wait runs.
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
