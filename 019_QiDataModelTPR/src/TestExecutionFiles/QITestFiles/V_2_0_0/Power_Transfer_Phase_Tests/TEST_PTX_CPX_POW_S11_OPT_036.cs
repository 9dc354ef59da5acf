/*
 * Runs one capture in which an RP_231 packet is supplied to the tester, then grades it in three
 * child rows. ExecuteTestcase builds the packet, starts and stops the run, waits for the messages
 * from AddStatusMsgs and stores the capture in qIvalidationhelpers. ValidateTest takes only the
 * first stored capture and gives it to ValidateSubTest. That method finds a power transfer phase
 * with RP_64561 and searches backward from its index for the calibration phase, where it counts
 * RP_231 packets, and for the configuration phase, where it checks the Identification packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_036 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns false on every path; results are recorded during validation instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            Boolean ret = false;
            // The service is started and stopped even for an unselected test, which then captures
            // nothing.
            ObjComm.Start_Service(testCase.TestId);

            // Skipping this block leaves qIvalidationhelpers empty, so ValidateTest later reports
            // Skip.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The packet starts with the RP_231 type as one byte and continues with the
                // payload UpdatePayload returns for that type.
                List<byte> Pkt = new List<byte>();
                Pkt.Add((byte)MsgType.RP_231);
                Pkt.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.RP_231));
                // Earlier test case state is cleared before the new run begins.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // Pkt goes in as the packet to send on the PRU0_BSUT coil in the power transfer
                // section; the remaining arguments are passed through as they stand.
                ObjComm.StartTestCase_V_1_3((int)SubTestTypes.PTX_CPX_POW_S11_OPT_035, CoilType.PRU0_BSUT, SectionID.PowerTransfer_10, false, false, Pkt, false, -1, true, 0, true);
                ObjComm.Pol_UserInteractions(TestAction.Monitor, CoilType.QuiProd, true);
                // The 500 pause separates monitoring on QuiProd from the StopCalAndPolu action on
                // PRU0_BSUT.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.StopCalAndPolu, CoilType.PRU0_BSUT, true);
                // Waits on the CommRequestPacket and RP_231 elements built by AddStatusMsgs,
                // passing 10, 180 and iFWmsupdateCount along.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored as a compliance 1.3 capture for PRU0_BSUT; ValidateTest reads index 0
                // only.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                     ComplianceSubtestEnum.ComplianceSubtest_1_3, CoilType.PRU0_BSUT));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public override Boolean ValidateTest()
        {
            Boolean ret = false;
            // An empty list means no capture was taken, so the test as a whole becomes Skip with a
            // re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The child rows are written by ValidateSubTest; the parent's current TestResult
                // is then applied again.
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
        /// Rows 0, 1 and 2 are created first and added only when their check is reached; if an
        /// exception occurs the rows added so far remain and it is only logged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean ret = false;

            try
            {
                QITestResult qITestId = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qITestReservedPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved Packet", 1);
                QITestResult qITestIDpkt_Minor_Version = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);
                // No power transfer phase with RP_64561 fails row 0 and stops grading there.
                var QIMag_Power_Transfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_Transfer_Phase_4, 0, 0, MsgType.RP_64561);
                if (QIMag_Power_Transfer != null)
                {
                    // Pass is set early and replaced by Fail below when the RP_64561 packet cannot
                    // be found in the phase.
                    qITestId.UpdateTestResult(TestResult_Pass);
                    // Its dStartTime is shown with up to two decimals, for example 7.5 stays 7.5
                    // and 7.456 becomes 7.46.
                    var VerifyRP_0 = ObjComm.objhelper.GetExpectedPacketfromPhase(QIMag_Power_Transfer, MsgType.RP_64561, 1);
                    if (VerifyRP_0 != null)
                    {
                        qITestId.UpdateTestDesc("Tester sent RP/0 packet at " +
                            VerifyRP_0.dStartTime.ToString("0.##"));

                        qITest.AddTest(qITestId);

                        // Searching back from the power transfer phase's index limits the match to
                        // a calibration phase found from that point.
                        var QI_Mag_Calibrate = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                            Phase_Type.Calibration_Phase_6, QIMag_Power_Transfer.index);

                        if (QI_Mag_Calibrate != null)
                        {
                            // _________________Collect The Reserved Packets
                            List<QIMsg> ls230_234 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QI_Mag_Calibrate.qIMsgs,
                                MsgType.RP_231);
                            //Verify _230_234 Pkt
                            if (ls230_234.Count >= 3)
                            {
                                // At least three RP_231 packets pass; fewer give Skip, not Fail.
                                // The first packet's start time fills both timing ends of the row.
                                qITestReservedPkt.UpdateTestResult(TestResult_Pass);
                                //adding timestamps to grid
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestReservedPkt, ls230_234.First().GlobalPktIndex,
                                    ls230_234.First().dStartTime, ls230_234.First().dStartTime);
                            }
                            else
                                qITestReservedPkt.UpdateTestResult(TestResult_Skip);

                            // The count goes into the description for Pass and Skip alike.
                            qITestReservedPkt.UpdateTestDesc("Tester sent " + ls230_234.Count + " Reserved packets");

                        }
                        else
                        {
                            qITestReservedPkt.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qITestReservedPkt.UpdateTestResult(TestResult_Skip);
                        }

                        // Row 1 is always added once the RP_64561 packet was found.
                        qITest.AddTest(qITestReservedPkt);
                        //************* Verify Id PAcket
                        var QI_Mag_Config_Power = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                            Phase_Type.Config_Phase_Power_Profile_Messages_Exchange_3, QIMag_Power_Transfer.index);

                        if (QI_Mag_Config_Power != null)
                        {
                            // The first Identification message in the configuration phase, or null
                            // if none, is passed with -1, 2, 1 and 0 to
                            // VerifyIdentificationPacket, which fills row 2.
                            ObjComm.objhelper.VerifyIdentificationPacket(qITestIDpkt_Minor_Version,
                            QI_Mag_Config_Power.qIMsgs.Find(x => x.msgType == MsgType.Identification),
                            -1, 2, 1, 0);
                        }
                        else
                        {
                            qITestIDpkt_Minor_Version.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qITestIDpkt_Minor_Version.UpdateTestResult(TestResult_Skip);
                        }

                        qITest.AddTest(qITestIDpkt_Minor_Version);
                    }
                    else
                    {
                        // Without the RP_64561 packet row 0 ends as Fail and rows 1 and 2 are left
                        // out.
                        qITestId.UpdateTestResult(TestResult_Fail);
                        qITestId.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qITestId);
                    }

                }
                else
                {
                    qITestId.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qITestId.UpdateTestResult(TestResult_Fail);
                    qITest.AddTest(qITestId);
                }
            }
            catch (Exception ex)
            {
                // Logged only; the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Process, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Builds the two elements waitforvalidMsgs waits for, CommRequestPacket as element 1 and
        /// RP_231 as element 2, each with a received and a missing text; 2 matches the element
        /// count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            var StatusMessageElements = new List<StatusMessageElement>();
            var pki = new StatusMessageElement(MsgType.CommRequestPacket, false, 1, MsgDecodedEnum.Baseline_2298);
            pki.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pki.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(pki);

            var DigPing = new StatusMessageElement(MsgType.RP_231, false, 2, MsgDecodedEnum.Baseline_2298);
            DigPing.strReceivedExpData = "Tester sent Reserved data packet.";
            DigPing.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            StatusMessageElements.Add(DigPing);
            var stsmsg = new StatusMessage(StatusMessageElements, 2);

            return stsmsg;
        }
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation may always run.
        /// </summary>
        public override Boolean PreValidationCheck()
        {
            return true;
        }
    }
}
