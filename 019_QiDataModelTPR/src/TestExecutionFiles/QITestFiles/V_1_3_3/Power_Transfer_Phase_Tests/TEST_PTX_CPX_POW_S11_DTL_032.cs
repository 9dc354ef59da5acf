/*
 * Runs and then grades a power-transfer test in which the tester injects a proprietary packet
 * built from TX_PROP_PACKET_84_SENDS padded with eight zero bytes. ExecuteTestcase captures
 * messages into a QIvalidationhelper kept in qIvalidationhelpers, and ValidateTest, called
 * afterwards, grades only the first helper through ValidateSubTest. Grading goes in stages: the
 * power-transfer phase, an MSG_PROP_RP_BE packet, then four passes over the DHCP/VIOCONFIG,
 * receive-power, MSG_PROP_RP_BE sequence and the responder's reply to each packet. AddStatusMsgs
 * gives the progress entries used during capture.
 */
using AppFrameWork;
using Microsoft.AspNetCore.Http;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Inherits testCase, ObjComm and qIvalidationhelpers from TCExecutionAbstract; these carry the
    /// capture from ExecuteTestcase into ValidateTest.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_032 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is started and stopped whether or not the test is selected, but only a
        /// selected test runs the rig and stores a helper. The return value is false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                var list = new List<byte>(); //Prop 0x84 data
                list = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)AdditionalTestcasesEnum_V_1_3.TX_PROP_PACKET_84_SENDS, -1);
                // Appends eight zero bytes after the decoded payload. Example: a decoded list of n
                // bytes reaches StartTestCase_V_1_3 as n + 8 bytes.
                for (int i = 0; i < 8; i++)
                    list.Add(0);
                AppFrameWork.CoilType coilType = AppFrameWork.CoilType.HPP_TRIUMPH_TX;
                // Sets up the run with the HPP_TRIUMPH_TX coil and the padded payload. The
                // operator is then asked to place the MFG_SPECIAL_CALIBRATION_TOOL coil before the
                // start prompt.
                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.SECTIONID_0_1_3, true, true, list);
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_PLACE_COIL, AppFrameWork.CoilType.MFG_SPECIAL_CALIBRATION_TOOL, true);
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_START, coilType, true); //Start the *test case*
                // Waits on the AddStatusMsgs entries with the two-minute timing parameter. It then
                // wraps the messages from Getupdatedmsgs, with the same coil type, for grading.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Complaincetests, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retStatus;
        }
        /// <summary>
        /// Without a captured helper the test becomes Incomplete with a re-run hint. Otherwise the
        /// first helper is graded and the result already held by the object is written back.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        /// <summary>
        /// Each stage runs only when the one before found its target, and a missing target is
        /// recorded as Incomplete and ends grading. Exceptions are logged and swallowed,
        /// sub-results already added are kept, and the method returns false on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retStatus = false;
            try
            {
                var QITestPowerTransferphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", Verbosity_level.MIN_V0);
                var QITestRPBAPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x84 Packet", Verbosity_level.V1);
                var QITestSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", Verbosity_level.V2);
                // The loop replaces this response record only when a pass finds an MSG_PROP_RP_BE
                // in its series. Passes before that add this initial record, which has no result
                // or description set here.
                var QITestRPBAResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x84 Packet", Verbosity_level.V3);

                // A null phase means the V1.3 power-transfer phase was not reached in the capture.
                var hpp_power_transfer_control = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, (Phase_Type)(int)Phases.Phase_PowertransferV_1_3);
                if (hpp_power_transfer_control != null)
                {
                    QITestPowerTransferphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QITestPowerTransferphase);

                    // This only confirms that an MSG_PROP_RP_BE exists and records its timing.
                    // Replies are graded per occurrence in the loop.
                    QIMsg RPBAPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(hpp_power_transfer_control, (MsgType)(int)MsgType.MSG_PROP_RP_BE);
                    if (RPBAPacket != null)
                    {
                        QITestRPBAPacket.UpdateTestResult(TestResult.PASS);
                        QITestRPBAPacket.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(RPBAPacket.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestRPBAPacket, RPBAPacket.GlobalPktIndex, RPBAPacket.dStartTime, RPBAPacket.dStopTime);
                        qITest.AddTest(QITestRPBAPacket);

                        // This is the expected three-message order. Only a series of exactly this
                        // length counts as a found sequence.
                        List<MsgType> msgTypes = new List<MsgType>() { MsgType.MSG_DECODED_DHCP_S_VIOCONFIG, MsgType.MSG_RECEIVE_POWER, MsgType.MSG_PROP_RP_BE };
                        List<MsgType> outSeq0;

                        // Each pass asks for the sequence at index x and adds two records.
                        // Example: if only x = 0 and 1 yield a full series, passes 3 and 4 are
                        // reported Incomplete by their x + 1 count.
                        for (int x = 0; x < 4; x++)
                        {
                            var series = ObjComm.objhelper.GetQImsgSequencefromList(hpp_power_transfer_control.qIMsgs, msgTypes, out outSeq0, x);
                            // A new record each pass stops an Incomplete from an earlier pass
                            // being kept by the else-if below.
                            QITestSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", Verbosity_level.V2);

                            // The null-conditional turns a null series into a mismatch, so it
                            // reaches the Incomplete branch rather than throwing.
                            if (series?.Count == msgTypes.Count)
                            {
                                // If the first entry is another type, the RP check is skipped and
                                // the record keeps its constructed state.
                                if (series[0].msgType == MsgType.MSG_DECODED_DHCP_S_VIOCONFIG)
                                {
                                    var element = ObjComm.objhelper.GetQIdecodedElement(series[0].iMsgElements, (MsgDecodedEnum)(int)MsgDecodedEnum.MsgDecodedDhcpState);
                                    // A non-zero RP value gives Incomplete, which the outSeq0
                                    // check below keeps.
                                    if (element.ParamValue == (int)RP_values.ZERO_RP)
                                    {
                                        QITestSequence.UpdateTestResult(TestResult.PASS);
                                        QITestSequence.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(series.First().dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestSequence, series.First().GlobalPktIndex, series.First().dStartTime, series.First().dStopTime);
                                    }
                                    else
                                    {
                                        QITestSequence.UpdateTestResult(TestResult.INCOMPLETE);
                                        QITestSequence.UpdateTestDesc("Tester sent RP/" + element.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(series.First().dStartTime, Units.MILLI));
                                    }
                                }
                                // This overrides the RP result. Example: RP/0 gave Pass but
                                // outSeq0 has two entries, so the pass ends Incomplete; with zero
                                // or one entry a Pass is restated with the full sequence
                                // description.
                                if (outSeq0.Count > 1) //validate for CE message (if DHCP has not transitioned to 0)
                                {
                                    QITestSequence.UpdateTestResult(TestResult.INCOMPLETE);
                                    QITestSequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else if (QITestSequence.TestResult != TestResult.INCOMPLETE)
                                {
                                    QITestSequence.UpdateTestResult(TestResult.PASS);
                                    QITestSequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(series.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(QITestSequence, series.First().GlobalPktIndex, series.First().dStartTime, series.First().dStopTime);
                                }

                                // Comparing the enum values as ints matches the same messages as
                                // comparing the enums directly. The packet found is this
                                // occurrence's own.
                                var RPBAmsg = series.Find(msg => (int)msg.msgType == (int)MsgType.MSG_PROP_RP_BE);
                                if (RPBAmsg != null)
                                {
                                    // Ack types give Pass and retry or nack types give Fail. Other
                                    // types leave the result as constructed, though the
                                    // description and timing are still written.
                                    var message = ObjComm.objhelper.GetQImessageResponse(hpp_power_transfer_control.qIMsgs, RPBAmsg, MsgDecodedEnum.Response);
                                    QITestRPBAResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x84 Packet", Verbosity_level.V3);

                                    if (message != null)
                                    {
                                        if (message.msgType == MsgType.MSG_RESPONSE_ACK_PROP || message.msgType == MsgType.MSG_RESPONSE_ACK_GINFO)
                                            QITestRPBAResponse.UpdateTestResult(TestResult.PASS);
                                        else if (message.msgType == MsgType.MSG_RESPONSE_RETRY_PDATA || message.msgType == MsgType.MSG_RESPONSE_NACK_PROP)
                                            QITestRPBAResponse.UpdateTestResult(TestResult.FAIL);

                                        QITestRPBAResponse.UpdateTestDesc("BSUT generated " + message.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(message.dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestRPBAResponse, message.GlobalPktIndex, message.dStartTime, message.dStopTime);
                                    }
                                    else
                                    {
                                        QITestRPBAResponse.UpdateTestResult(TestResult.INCOMPLETE);
                                        QITestRPBAResponse.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(RPBAmsg.dStartTime, Units.MILLI));
                                    }
                                }
                            }

                            else
                            {
                                // No full sequence was found for this pass. The response record
                                // added next is left from the last pass that found a packet, or is
                                // the initial empty one.
                                QITestSequence.UpdateTestResult(TestResult.INCOMPLETE);
                                QITestSequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (x+1) + " time.");
                            }

                            qITest.AddTest(QITestSequence);
                            qITest.AddTest(QITestRPBAResponse);
                        }
                    }
                    else
                    {
                        QITestRPBAPacket.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestRPBAPacket.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(QITestRPBAPacket);
                    }
                }
                else
                {
                    QITestPowerTransferphase.UpdateTestResult(TestResult.INCOMPLETE);
                    QITestPowerTransferphase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(QITestPowerTransferphase);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so ValidateTest goes on to write the overall
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retStatus;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with two entries, one for receive-power messages and one for
        /// MSG_PROP_RP_BE. Each entry holds the text shown once it has or has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            StatusMessageElement stsmsgelmen_1 = new StatusMessageElement((MsgType)(int)MsgType.MSG_RECEIVE_POWER);
            stsmsgelmen_1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stsmsgelmen_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(stsmsgelmen_1);

            StatusMessageElement stsmsgelmen_2 = new StatusMessageElement((MsgType)(int)MsgType.MSG_PROP_RP_BE, false, 2);
            stsmsgelmen_2.strReceivedExpData = "Tester sent Prop 0x84 data packet.";
            stsmsgelmen_2.strNotreceivedExpData = "Tester yet to send Prop 0x84, please adjust the coil!";
            elements.Add(stsmsgelmen_2);

            StatusMessage stsmsgupdata = new StatusMessage(elements, 2);

            return stsmsgupdata;
        }
    }
}
