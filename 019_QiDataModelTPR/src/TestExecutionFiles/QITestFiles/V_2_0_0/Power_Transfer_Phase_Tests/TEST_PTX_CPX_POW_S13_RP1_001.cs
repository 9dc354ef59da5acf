/*
 * Supplies a packet built from Valid_RP1_Received_in_PowerTransfer_Packet plus the bytes 3 and 0,
 * then checks the RP_64561 packets whose MaximumPacketNumber_24 decodes to 1 and how each was
 * answered. ExecuteTestcase stores the capture in qIvalidationhelpers and ValidateTest hands the
 * first one to ValidateSubTest. That method finds the phase, filters the packets, records a count
 * row, and only when that row passes adds one response row per kept packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_RP1_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // Returns false on every path; grading happens in validation.
            Boolean ret = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The empty list is replaced at once by EnumDecodeV_1_3's result, so 3 and 0 are
                // appended to the list that call returns.
                var Pkt = new List<byte>();
                Pkt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Valid_RP1_Received_in_PowerTransfer_Packet);
                Pkt.Add((byte)3); Pkt.Add((byte)0);
                // Only BSUTDistance, ReservedRP and ReservedPkt are named here; every other
                // parameter keeps its default.
                ObjComm.StartTestCase_V_1_3((int)SubTestTypes.PTX_CPX_POW_S13_RP1_001, CoilType.PRU0_BSUT,
                    SectionID.PowerTransfer_10, BSUTDistance: true, ReservedRP: true, ReservedPkt: Pkt);
                ObjComm.Pol_UserInteractions(TestAction.Monitor, CoilType.QuiProd, true);
                ObjComm.Pol_UserInteractions(TestAction.StopCalAndPolu, CoilType.PRU0_BSUT, true);
                // Waits with QITimingParameters._2_MinutesDelay for the two elements from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                     ComplianceSubtestEnum.ComplianceSubtest_1_3, CoilType.PRU0_BSUT));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public override Boolean ValidateTest()
        {
            Boolean ret = false;
            // With no stored capture the whole test becomes Skip with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The parent's current TestResult is applied again once ValidateSubTest has
                // written its rows.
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
        /// Rows 1, 2 and 3 are built; row 3 may appear once per kept packet. Exceptions are logged
        /// and rows already added stay.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean ret = false;

            try
            {
                QITestResult qITestId = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestReservedPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/1 packets", 2);
                QITestResult qITestRersponses_RPKts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of RP/1 packets", 3);
                // The phase requested is Calibration_Phase_6 with arguments 0 and 4, and its
                // messages are what the rest of the method searches.
                var QIMag_Power_Transfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                   Phase_Type.Calibration_Phase_6, 0, 4);
                if (QIMag_Power_Transfer != null)
                {
                    qITestId.UpdateTestResult(TestResult_Pass);
                    qITest.AddTest(qITestId);
                    List<QIMsg> ReservedPkts = new List<QIMsg>();
                // Of RP_64561 packets decoding to 1, 0 and 1, for example, two are kept. A null
                // element would throw at DecodedVal and land in the catch below.
                var ListRP_1pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QIMag_Power_Transfer.qIMsgs, MsgType.RP_64561);
                    foreach (var ReservedPkt in ListRP_1pkts)
                    {
                        var EncodeElement = ObjComm.objhelper.GetQIdecodedElement(ReservedPkt.iMsgElements, MsgDecodedEnum.MaximumPacketNumber_24);
                        if (EncodeElement.DecodedVal == 1)
                            ReservedPkts.Add(ReservedPkt);
                    }

                    // One kept packet is enough to pass; none gives Skip, and the response checks
                    // then never run.
                    if (ReservedPkts.Count >= 1)
                        qITestReservedPkt.UpdateTestResult(TestResult_Pass);
                    else
                        qITestReservedPkt.UpdateTestResult(TestResult_Skip);

                    qITestReservedPkt.UpdateTestDesc("Tester sent " + ReservedPkts.Count + " RP/1 packets");
                    // Timing is mapped only when a packet exists, since First() throws on an empty
                    // list.
                    if (ReservedPkts.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestReservedPkt, ReservedPkts.First().GlobalPktIndex,
                        ReservedPkts.First().dStartTime, ReservedPkts.First().dStopTime);
                    qITest.AddTest(qITestReservedPkt);
                    //*********Verify response from BSUT
                    if (qITestReservedPkt.TestResult == TestResult_Pass)
                    {
                        foreach (QIMsg ReservedPkt in ReservedPkts)
                        {
                            // The reply is searched for in the whole capture, not only in the
                            // phase.
                            var ResponsePkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ReservedPkt, MsgDecodedEnum.Baseline_2298);
                            // Each kept packet gets its own row, each added to qITest.
                            qITestRersponses_RPKts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of RP/1 packets", 3);
                            if (ResponsePkt != null)
                            {
                                // Types 43751 and 43752 pass and 43753 and 43775 fail; any other
                                // type keeps the row's initial result but still gets a description
                                // and timing.
                                if ((int)ResponsePkt.msgType == 43751 || (int)ResponsePkt.msgType == 43752)
                                    qITestRersponses_RPKts.UpdateTestResult(TestResult_Pass);
                                else if ((int)ResponsePkt.msgType == 43753 || (int)ResponsePkt.msgType == 43775)
                                    qITestRersponses_RPKts.UpdateTestResult(TestResult_Fail);
                                qITestRersponses_RPKts.UpdateTestDesc("Response observed for RP/1 packet at "
                                + StaticHelpers.FormatTime(ReservedPkt.dStartTime, Units.SECONDS)
                                + " is " + ResponsePkt.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRersponses_RPKts, ResponsePkt.GlobalPktIndex,
                                ResponsePkt.dStartTime, ResponsePkt.dStopTime);
                            }
                            else
                            {
                                // No reply found for this packet gives Skip on its row.
                                qITestRersponses_RPKts.UpdateTestResult(TestResult_Skip);
                                qITestRersponses_RPKts.UpdateTestDesc("No response observed for RP/1 packet at " + StaticHelpers.FormatTime(ReservedPkt.dStartTime, Units.SECONDS));
                            }
                            qITest.AddTest(qITestRersponses_RPKts);
                        }
                    }

                }
                else
                {
                    qITestId.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    qITestId.UpdateTestResult(TestResult_Skip);
                    qITest.AddTest(qITestId);
                }
            }
            catch (Exception ex)
            {
                // Logged only; the return stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Process, this.testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return ret;
        }

        /// <summary>
        /// Element 2 asks for RP_64561 with MaximumPacketNumber_24 and 1, the same value
        /// ValidateSubTest filters for; element 1 is CommRequestPacket, and 2 equals the element
        /// count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            var StatusMessageElements = new List<StatusMessageElement>();
            var pki = new StatusMessageElement(MsgType.CommRequestPacket, false, 1, MsgDecodedEnum.Baseline_2298);
            pki.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pki.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(pki);

            var ReservedPkt = new StatusMessageElement(MsgType.RP_64561, false, 2, MsgDecodedEnum.MaximumPacketNumber_24, 1);
            ReservedPkt.strReceivedExpData = "Tester sent RP/1 data packet.";
            ReservedPkt.strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!";

            StatusMessageElements.Add(ReservedPkt);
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
