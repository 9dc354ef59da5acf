/*
 * Runs and scores a Qi test in which the tester, on a CPx coil, sends a data packet whose decoded
 * Type field this test expects to be 8, then checks the timing that follows it. ExecuteTestcase
 * starts the service, starts the test case with an enum-decoded byte list, runs the user
 * interactions, waits for the expected data packet and stores the captured messages as a
 * QIvalidationhelper in the shared qIvalidationhelpers list. ValidateTest must run afterwards. It
 * hands the first stored helper to ValidateSubTest, which finds the phase holding the packet and
 * adds up to three subtests: the packet's type, the timing of consecutive data packets, and
 * T-terminate measured from the last data packet. AddStatusMsgs supplies the packet expectation
 * that the wait step watches for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_EPT_008 : TCExecutionAbstract
    {
        #region "Public Methods"

        public override bool ExecuteTestcase()
        {
            bool exeTest = false;
            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is started and stopped even when the test is not selected; only the capture
            // steps inside the if are skipped.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Arrdata = new List<byte>();

                // The decoded byte list replaces the empty list created above and is passed
                // unchanged as the sixth argument of StartTestCase_V_1_3.
                Arrdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TPR_PRx_CPx_SECTION07_EPT_08, -1);

                ObjComm.StartTestCase_V_1_3(3, CoilType.CPx, SectionID.Section_7_9, false, true, Arrdata, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);

                // Both user-interaction calls come after the test case is started and before
                // waitforvalidMsgs, so the wait begins only after both have returned.
                ObjComm.Pol_UserInteractions(TestAction.start, CoilType.Light, true, true);

                ObjComm.Pol_UserInteractions(TestAction.stop, CoilType.CPx, true, true);
                // The wait watches for the single data-packet expectation built by AddStatusMsgs,
                // with the one-minute timing parameter and the current firmware message count
                // passed in.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The captured messages are wrapped once per run; ValidateTest reads only index 0,
                // so if the list ever holds more than one helper, only the first is scored.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceTest, CoilType.CPx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return exeTest;
        }

        /// <summary>
        /// Entry point for scoring, which depends on ExecuteTestcase having stored a helper; with
        /// none stored, for example because the test was not selected, the result is UnDefined with
        /// a rerun message instead.
        /// </summary>
        public override bool ValidateTest()
        {

            bool validated = false;
            if (qIvalidationhelpers.Count > 0)
            {


                validated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UnDefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return validated;
        }


        /// <summary>
        /// Builds subtests numbered 1 to 3 and adds them to qITest as they are decided; any
        /// exception is logged and swallowed, and the method returns its local flag.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validated = false;


            QITestResult subTest;
            QITestResult subTest1;
            QITestResult subTest2;
            try
            {
                subTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/nr packet", 1);
                subTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                subTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);


                // The phase lookup first searches for a negotiation phase with a command packet.
                // If one is found, its index is passed to GetPreviousQIPhase with
                // Power_transfer_Phase; if not, a power-transfer phase is requested directly with
                // the arguments 1 and 0.
                QIPhaseControl Expected_qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.CommandPacket);
                if (Expected_qIPhase == null) Expected_qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 1, 0, MsgType.CommandPacket);
                else Expected_qIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, Expected_qIPhase.index);

                if (Expected_qIPhase != null)
                {


                    // The data packet at position 0 of the chosen phase is the packet checked for
                    // its type.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Expected_qIPhase, MsgType.DataPacket, 0);

                    if (Illegal_pkt != null)
                    {
                        QIMsgElement qMsg = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Type);
                        // Only a decoded Type value of exactly 8 gives Yes. Any other value marks
                        // subtest 1 UnDefined rather than failed, and its timing is still mapped
                        // and subtests 3 and 2 still run.
                        if(qMsg.ParamValue == 8)
                        {
                            subTest.UpdateTestResult(TestResult.Yes);
                            subTest.UpdateTestDesc("Tester sent EPT/nr data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        }
                        else
                        {
                            subTest.UpdateTestResult(TestResult.UnDefined);
                            subTest.UpdateTestDesc("Tester unable to send EPT/nr data packet.", -1);
                        }

                        // Links subtest 1 to the packet's global index and its start and stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(subTest, true);

                        // The phase's full data-packet list feeds the consecutive-packet subtest.
                        // Illegal_pkt is then reassigned to the last entry, so T-terminate is
                        // measured from the last data packet: with packets starting at 10, 60 and
                        // 110 ms, the reference is 110 ms.
                        List<QIMsg> qIMsgs = Expected_qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.DataPacket);

                        if (qIMsgs.Count > 0)
                        {
                            Illegal_pkt = qIMsgs.Last();
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(subTest2, qIMsgs);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(subTest2, qIMsgs);
                        qITest.AddTest(subTest2, true);

                        #region calculate T_Terminate timeline // T_terminate should be less than 28ms.

                        // Takes the first firmware assertion message with type 4105 that starts
                        // after the reference packet; when it exists, T-terminate is derived from
                        // the coil voltage through the measurement object.
                        AssersionMsg FWObj = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (FWObj != null)
                        {//AMP test
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(subTest1, FWObj, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            //BPP test or MA pc5.2.6 EPT
                            QIMsg State1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            // Without that assertion, the first decoded message of type 4066 after
                            // the reference packet is used as the end point for GetT_terminate.
                            if (State1 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(subTest1, State1, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither end point exists, subtest 2 gets NoResult and a
                                // failure description.
                                subTest1.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                subTest1.UpdateTestResult(TestResult.NoResult);
                            }

                        }
                        #endregion
                        // Subtest 2 is added last, so the result lists the subtests in the order
                        // 1, 3, 2.
                        qITest.AddTest(subTest1, true);
                    }
                    else
                    {
                        // With no data packet in the phase, only subtest 1 is added, as UnDefined;
                        // the consecutive-packet and T-terminate subtests are left out.
                        subTest.UpdateTestResult(TestResult.UnDefined);
                        subTest.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                        qITest.AddTest(subTest, true);
                    }
                }
                else
                {
                    // When no phase is found, the outcome matches the missing-packet case: subtest
                    // 1 alone, UnDefined.
                    subTest.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                    subTest.UpdateTestResult(TestResult.UnDefined);
                    qITest.AddTest(subTest, true);

                }
            }



            catch (Exception ex)
            {
                // Subtests added before an exception stay in qITest; the log line carries the test
                // id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QiIndTest_Run, testCase.TestId + " --> ValidateTest()" + ex);

            }

            return validated;

        }

        #endregion

        #region "Private Methods"

        #region "StatusMsges"

        /// <summary>
        /// Builds a one-element StatusMessage that expects a tester data packet, matched by
        /// TESTER_PACKET_PACKET_TYPE, with the texts shown when it arrives and while it is missing;
        /// the values false and 1 are passed through unchanged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement statusMessage;


            statusMessage = new StatusMessageElement(MsgType.DataPacket, false, 1, MsgDecodedEnum.TESTER_PACKET_PACKET_TYPE);
            statusMessage.strReceivedExpData = "Tester sent EPT data packet.";
            statusMessage.strNotreceivedExpData = @"Tester yet to send EPT data packet, please adjust the coil!";
            StatusMsgElements.Add(statusMessage);



            StatusMessage statusMsgObj = new StatusMessage(StatusMsgElements, 1);
            return statusMsgObj;
        }
        #endregion

        #endregion
    }
}
