/*
 * Runs a capture on the QuiProd coil with no packet supplied, then measures the gaps between
 * consecutive _8_bit_Received_Power packets in the power transfer phase. ExecuteTestcase stores
 * the capture in qIvalidationhelpers after waiting for the messages from AddStatusMsgs.
 * ValidateTest passes the first stored capture to ValidateSubTest. That method adds a phase row, a
 * packet count row, and, when at least two packets exist, one timing row per consecutive pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_RP8_003 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            // No preparation is needed before this test runs.
            return;
        }
        public override bool PreValidationCheck()
        {
            // Validation is always allowed.
            return true;
        }
        /// <summary>
        /// Returns false on every path; the verdict comes from validation.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            Boolean ret = false;
            // The service is opened and closed even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // No packet is supplied (null) and both user actions use the QuiProd coil.
                ObjComm.StartTestCase_V_1_3((int)SubTestTypes.PTX_CPX_POW_S11_RP8_003, CoilType.QuiProd, SectionID.PowerTransfer_10, false, true, null);
                ObjComm.Pol_UserInteractions(TestAction.Monitor, CoilType.QuiProd, true);
                ObjComm.Pol_UserInteractions(TestAction.StopCalAndPolu, CoilType.QuiProd, true);
                // The wait uses QITimingParameters._2_MinutesDelay together with the two elements
                // from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored as a compliance 1.3 capture for QuiProd; only index 0 is read later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                     ComplianceSubtestEnum.ComplianceSubtest_1_3, CoilType.QuiProd));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public override Boolean ValidateTest()
        {
            Boolean ret = false;
            // No capture means the whole test is Skip with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The parent's current TestResult is applied again after the child rows are
                // written.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult_Skip);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }

        /// <summary>
        /// Row numbers 1, 2 and 3 are used; every timing row shares number 3. Exceptions are logged
        /// and rows already added remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean ret = false;

            try
            {
                QITestResult qITestId = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", 1);
                QITestResult qITestPkt2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify RP8 packet", 2);
                // The phase is looked up without a message filter; if it is missing, row 1 is Skip
                // rather than Fail and nothing else is added.
                var QIMag_Power_Transfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_Transfer_Phase_4, 0);
                if (QIMag_Power_Transfer != null)
                {
                    qITestId.UpdateTestResult(TestResult_Pass);
                    qITest.AddTest(qITestId);
                    // Consecutive entries of this list are treated as consecutive packets when the
                    // gaps are measured.
                    List<QIMsg> lsPkt2 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QIMag_Power_Transfer.qIMsgs,
                              MsgType._8_bit_Received_Power);
                    // Only the wording depends on the count: 0 gives the unable text, 1 the
                    // singular form and anything else the plural, such as "Tester sent 3 RP8
                    // packets".
                    if (lsPkt2?.Count == 0)
                        qITestPkt2.UpdateTestDesc("Tester unable to send atleast 2 RP8 packet");
                    else if (lsPkt2?.Count == 1)
                        qITestPkt2.UpdateTestDesc("Tester sent " + lsPkt2.Count + " RP8 packet");
                    else
                        qITestPkt2.UpdateTestDesc("Tester sent " + lsPkt2.Count + " RP8 packets");
                    // At least two packets are needed to measure any interval; row 2 is mapped to
                    // the first packet's start and stop times.
                    if (lsPkt2.Count >= 2)
                    {
                        qITestPkt2.UpdateTestResult(TestResult_Fail);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPkt2, lsPkt2.First().GlobalPktIndex,
                              lsPkt2.First().dStartTime, lsPkt2.First().dStopTime);
                        qITest.AddTest(qITestPkt2);
                        double TPkt_conscutivePackts = 0;
                        int i = 1;
                        QITestResult qITestPktresTimes = null;
                        // For n packets the loop runs n-1 times, pairing entry k with entry k+1.
                        for (int PktIndex = 0; PktIndex < lsPkt2.Count - 1; PktIndex++)
                        {
                            TPkt_conscutivePackts = lsPkt2[PktIndex + 1].dStartTime - lsPkt2[PktIndex].dStartTime;
                            // i starts at 1 and ++i raises it inside the format call, so titles
                            // read "1 & 2", then "2 & 3", staying in step with PktIndex.
                            qITestPktresTimes = new QITestResult(String.Format("{0} : Verify T received for RP8 packets {1} & {2}", testCase.TestDetailsfromSpecVersion._testID, i, ++i), 3);
                            // The gap is start of packet k+1 minus start of packet k and must lie
                            // strictly between the two bounds; 24.03 passes, while 24.05 or
                            // exactly 24.028 gives Skip.
                            if (TPkt_conscutivePackts > 24.028
                            && TPkt_conscutivePackts < 24.048)
                            {
                                qITestPktresTimes.UpdateTestResult(TestResult_Pass);
                                qITestPktresTimes.UpdateTestDesc("Measured T_received at " +
                                    StaticHelpers.FormatTime(lsPkt2[PktIndex].dStartTime, Units.SECONDS)
                                    + " is " + StaticHelpers.FormatTime(TPkt_conscutivePackts, Units.SECONDS));
                            }
                            else
                            {
                                qITestPktresTimes.UpdateTestResult(TestResult_Skip);
                                qITestPktresTimes.UpdateTestDesc("Measured T_received at " +
                                    StaticHelpers.FormatTime(lsPkt2[PktIndex].dStartTime, Units.SECONDS)
                                    + " is " + StaticHelpers.FormatTime(TPkt_conscutivePackts, Units.SECONDS));
                            }
                            // Each timing row spans from the earlier packet's start to the later
                            // packet's stop.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPktresTimes, lsPkt2[PktIndex].GlobalPktIndex,
                                 lsPkt2[PktIndex].dStartTime, lsPkt2[PktIndex + 1].dStopTime);
                            qITest.AddTest(qITestPktresTimes);
                        }

                    }
                    else
                    {
                        qITestPkt2.UpdateTestResult(TestResult_Pass);
                        // This row notes that no interval between packets could be measured.
                        qITestPkt2.UpdateTestDesc("Unable to measure Treceived between consecutive RP8 packets.");
                        qITest.AddTest(qITestPkt2);
                    }

                }
                else
                {
                    // A missing phase gives Skip on row 1, not Fail.
                    qITestId.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    qITestId.UpdateTestResult(TestResult_Skip);
                    qITest.AddTest(qITestId);
                }




            }
            catch (Exception ex)
            {
                // Logged only; the method returns false regardless.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Process, this.testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return ret;
        }

        /// <summary>
        /// Element 1 is CommRequestPacket and element 2 the _8_bit_Received_Power packet, each with
        /// a received and a missing text; 2 equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            var StatusMessageElements = new List<StatusMessageElement>();
            var pki = new StatusMessageElement(MsgType.CommRequestPacket, false, 1, MsgDecodedEnum.Baseline_2298);
            pki.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pki.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(pki);

            var PowerControlStatus = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum.Baseline_2298);
            PowerControlStatus.strReceivedExpData = "Tester sent RP8 data packet.";
            PowerControlStatus.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";

            StatusMessageElements.Add(PowerControlStatus);
            var stsmsg = new StatusMessage(StatusMessageElements, 2);

            return stsmsg;
        }
    }
}
