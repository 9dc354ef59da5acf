/*
 * Runs one capture in which an RP_230 packet is supplied to the tester, then grades that capture
 * in three child rows. ExecuteTestcase builds the packet, starts and stops the run, waits for the
 * messages listed by AddStatusMsgs and stores the capture in qIvalidationhelpers. ValidateTest
 * reads only the first stored capture and passes it to ValidateSubTest. ValidateSubTest first
 * finds a power transfer phase with RP_64561, then looks backward from that phase's index for the
 * calibration and configuration phases, adding each row to the parent result it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_035 : TCExecutionAbstract
    {
        /// <summary>
        /// The return value is false on every path; the verdict is stored later through
        /// ValidateTest, not here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            Boolean ret = false;
            // Start_Service and Stop_Service wrap the run even when the test is not selected, so
            // an unselected test opens and closes the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test adds nothing to qIvalidationhelpers, which makes ValidateTest
            // mark it Skip.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The packet is the RP_230 type cast to one byte, followed by the payload bytes
                // UpdatePayload returns for that same type.
                List<byte> Pkt = new List<byte>();
                Pkt.Add((byte)MsgType.RP_230);
                Pkt.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.RP_230));
                // Clears what an earlier test case left behind before this run starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // Pkt is handed over as the packet to send on the PRU0_BSUT coil in the power
                // transfer section; the other flags and the -1 and 0 are passed through as they
                // stand.
                ObjComm.StartTestCase_V_1_3((int)SubTestTypes.PTX_CPX_POW_S11_OPT_035, CoilType.PRU0_BSUT, SectionID.PowerTransfer_10, false, false, Pkt, false, -1, true, 0, true);
                ObjComm.Pol_UserInteractions(TestAction.Monitor, CoilType.QuiProd, true);
                // The pause of 500 sits between starting to monitor on QuiProd and the
                // StopCalAndPolu action on PRU0_BSUT.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.StopCalAndPolu, CoilType.PRU0_BSUT, true);
                // Waits on the two elements from AddStatusMsgs, with 10, 180 and the current
                // iFWmsupdateCount as its other arguments.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages Getupdatedmsgs returns are stored as a compliance 1.3 capture for
                // PRU0_BSUT; only index 0 is read later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                     ComplianceSubtestEnum.ComplianceSubtest_1_3, CoilType.PRU0_BSUT));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public override Boolean ValidateTest()
        {
            Boolean ret = false;
            // A non-empty list means ExecuteTestcase ran with the test selected; otherwise the
            // whole test becomes Skip with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubTest writes child rows into TestResultObject; its current TestResult
                // is then applied again through UpdateTestResult.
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
        /// Builds rows 0, 1 and 2 up front but adds them to qITest only as each check is reached;
        /// an exception is logged and the rows added before it stay.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean ret = false;

            try
            {
                QITestResult qITestId = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qITestReservedPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved Packet", 1);
                QITestResult qITestIDpkt_Minor_Version = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);
                // Null means no power transfer phase with RP_64561 was found; row 0 then fails and
                // rows 1 and 2 are never added.
                var QIMag_Power_Transfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_Transfer_Phase_4, 0, 0, MsgType.RP_64561);
                if (QIMag_Power_Transfer != null)
                {
                    // Row 0 is set Pass as soon as the phase exists and is overwritten with Fail
                    // if the RP_64561 packet itself is missing.
                    qITestId.UpdateTestResult(TestResult_Pass);
                    // The packet's dStartTime is written with at most two decimals, so 12.3456
                    // shows as 12.35.
                    var VerifyRP_0 = ObjComm.objhelper.GetExpectedPacketfromPhase(QIMag_Power_Transfer, MsgType.RP_64561, 1);
                    if (VerifyRP_0 != null)
                    {
                        qITestId.UpdateTestDesc("Tester sent RP/0 packet at " +
                            VerifyRP_0.dStartTime.ToString("0.##"));

                        qITest.AddTest(qITestId);

                        // The search starts from the power transfer phase's index, so only a
                        // calibration phase found from that point counts.
                        var QI_Mag_Calibrate = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                            Phase_Type.Calibration_Phase_6, QIMag_Power_Transfer.index);

                        if (QI_Mag_Calibrate != null)
                        {
                            // _________________Collect The Reserved Packets
                            List<QIMsg> ls230_234 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QI_Mag_Calibrate.qIMsgs,
                                MsgType.RP_230);
                            //Verify _230_234 Pkt
                            if (ls230_234.Count >= 3)
                            {
                                // Three or more RP_230 packets pass; two, for example, give Skip
                                // rather than Fail. The first packet's start time is mapped as
                                // both start and end of the row.
                                qITestReservedPkt.UpdateTestResult(TestResult_Pass);
                                //adding timestamps to grid
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestReservedPkt, ls230_234.First().GlobalPktIndex,
                                    ls230_234.First().dStartTime, ls230_234.First().dStartTime);
                            }
                            else
                                qITestReservedPkt.UpdateTestResult(TestResult_Skip);

                            // The count is written in both branches, so a Skip still shows how
                            // many were seen.
                            qITestReservedPkt.UpdateTestDesc("Tester sent " + ls230_234.Count + " Reserved packets");

                        }
                        else
                        {
                            qITestReservedPkt.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qITestReservedPkt.UpdateTestResult(TestResult_Skip);
                        }

                        // Row 1 is added whether or not the calibration phase was found.
                        qITest.AddTest(qITestReservedPkt);
                        //************* Verify Id PAcket
                        var QI_Mag_Config_Power = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                            Phase_Type.Config_Phase_Power_Profile_Messages_Exchange_3, QIMag_Power_Transfer.index);

                        if (QI_Mag_Config_Power != null)
                        {
                            // Find returns the first Identification message in the configuration
                            // phase or null when there is none, and that value goes straight to
                            // VerifyIdentificationPacket along with -1, 2, 1 and 0, which fills
                            // row 2.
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
                        // Phase present but no RP_64561 packet: row 0 moves from Pass to Fail and
                        // only row 0 is added.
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
                // The exception is logged, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Process, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Lists what waitforvalidMsgs waits for: CommRequestPacket as element 1 and RP_230 as
        /// element 2, each with a text for received and for still missing; the StatusMessage is
        /// built with 2, equal to the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            var StatusMessageElements = new List<StatusMessageElement>();
            var pki = new StatusMessageElement(MsgType.CommRequestPacket, false, 1, MsgDecodedEnum.Baseline_2298);
            pki.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pki.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(pki);

            var DigPing = new StatusMessageElement(MsgType.RP_230, false, 2, MsgDecodedEnum.Baseline_2298);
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
        /// Validation is always allowed to proceed.
        /// </summary>
        public override Boolean PreValidationCheck()
        {
            return true;
        }
    }
}
