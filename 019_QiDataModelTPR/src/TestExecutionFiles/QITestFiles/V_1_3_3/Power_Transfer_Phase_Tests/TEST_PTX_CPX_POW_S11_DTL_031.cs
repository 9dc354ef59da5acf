/*
 * Runs and then grades a power-transfer test in which the tester injects a proprietary packet
 * built from TX_PROP_PACKET_78_RECIV_RESPON. ExecuteTestcase drives the rig and stores the
 * captured messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest must run after
 * it, since it reads only the first stored helper and hands it to ValidateSubTest. ValidateSubTest
 * grades in stages: the power-transfer phase, an MSG_PROP_RP_BA packet, then four passes over the
 * DHCP/VIOCONFIG, receive-power, MSG_PROP_RP_BA sequence and the reply to each packet.
 * AddStatusMsgs supplies the progress entries used while waiting for the capture.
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
    /// testCase, ObjComm and qIvalidationhelpers are not declared here and come from
    /// TCExecutionAbstract; they carry state from ExecuteTestcase to ValidateTest.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_031 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket the whole method, so the service is stopped even
        /// when the test case is not selected. Only a selected test drives the rig and adds a
        /// helper. The method returns false on every path, so the outcome is read later through
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                var list = new List<byte>(); //Prop 0x78 data
                // The list created just above is replaced by this result, which is passed
                // unchanged to StartTestCase_V_1_3.
                list = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)AdditionalTestcasesEnum_V_1_3.TX_PROP_PACKET_78_RECIV_RESPON, -1);
                AppFrameWork.CoilType coilType = AppFrameWork.CoilType.HPP_TRIUMPH_TX;
                // Configures the run with the HPP_TRIUMPH_TX coil and the payload. The two prompts
                // that follow ask the operator to place the MFG_SPECIAL_CALIBRATION_TOOL coil
                // first and then to start, in that order.
                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.SECTIONID_0_1_3, true, true, list);
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_PLACE_COIL, AppFrameWork.CoilType.MFG_SPECIAL_CALIBRATION_TOOL, true);
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_START, coilType, true); //Start the *test case*
                // Waits on the entries built by AddStatusMsgs, with the two-minute timing
                // parameter. It then takes the messages from Getupdatedmsgs and wraps them, tagged
                // with the same coil type, for ValidateSubTest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Complaincetests, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retStatus;
        }
        /// <summary>
        /// With no captured helper the whole test is Incomplete. Otherwise only the first helper is
        /// graded, and the overall result is written back with the value the object already holds
        /// after ValidateSubTest has added its sub-results.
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
        /// Each stage is reached only if the previous one found its target, and a missing target
        /// ends grading with that stage marked Incomplete. Any exception is logged, the sub-results
        /// already added stay in qITest, and the return value is false on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retStatus = false;
            try
            {
                var QITestPowerTransferphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", Verbosity_level.MIN_V0);
                var QITestRPBAPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x78 Packet", Verbosity_level.V1);
                var QITestSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", Verbosity_level.V2);
                // This initial response record is the one added by any loop pass that runs before
                // a pass finds an MSG_PROP_RP_BA in its series. No result or description is set on
                // it here.
                var QITestRPBAResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x78 Packet", Verbosity_level.V3);

                // Looks up the V1.3 power-transfer phase in the captured phase data. Null means it
                // was not reached.
                var hpp_power_transfer_control = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, (Phase_Type)(int)Phases.Phase_PowertransferV_1_3);
                if (hpp_power_transfer_control != null)
                {
                    QITestPowerTransferphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QITestPowerTransferphase);

                    // This is an existence check only. The packet found here supplies the timing
                    // for this record, while responses are graded per occurrence in the loop.
                    QIMsg RPBAPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(hpp_power_transfer_control, (MsgType)(int)MsgType.MSG_PROP_RP_BA);
                    if (RPBAPacket != null)
                    {
                        QITestRPBAPacket.UpdateTestResult(TestResult.PASS);
                        QITestRPBAPacket.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(RPBAPacket.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestRPBAPacket, RPBAPacket.GlobalPktIndex, RPBAPacket.dStartTime, RPBAPacket.dStopTime);
                        qITest.AddTest(QITestRPBAPacket);

                        // This is the expected order of one inserted sequence. A series must have
                        // the same length as this list, three, to count as found.
                        List<MsgType> msgTypes = new List<MsgType>() { MsgType.MSG_DECODED_DHCP_S_VIOCONFIG, MsgType.MSG_RECEIVE_POWER, MsgType.MSG_PROP_RP_BA };
                        List<MsgType> outSeq0;

                        // Passes x as the index of the wanted sequence and adds two records per
                        // pass, so a run that gets through all four passes adds eight. Example:
                        // with no full series for x = 2 and 3, those passes report "for 3 time"
                        // and "for 4 time" as Incomplete.
                        for (int x = 0; x < 4; x++)
                        {
                            var series = ObjComm.objhelper.GetQImsgSequencefromList(hpp_power_transfer_control.qIMsgs, msgTypes, out outSeq0, x);
                            // A fresh record per pass keeps each occurrence separate. A reused
                            // object would carry an Incomplete into the next pass, because the
                            // else-if below keeps any existing Incomplete.
                            QITestSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", Verbosity_level.V2);

                            // A null series compares unequal to 3 here, so it falls to the
                            // Incomplete branch instead of throwing.
                            if (series?.Count == msgTypes.Count)
                            {
                                // When the first entry is not the DHCP/VIOCONFIG message, the
                                // record keeps its state from construction and only the checks
                                // below set it.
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
                                // This runs after the RP check and overrides it. Example: RP/0
                                // seen (Pass) with two entries in outSeq0 ends as Incomplete,
                                // while with zero or one entry the Pass is restated with the
                                // sequence description and timing.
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

                                // Takes this occurrence's own proprietary packet, so its reply is
                                // graded rather than that of the packet found before the loop.
                                var RPBAmsg = series.Find(msg => msg.msgType == MsgType.MSG_PROP_RP_BA);
                                if (RPBAmsg != null)
                                {
                                    // Acks give Pass and retry or nack gives Fail. Any other
                                    // response type leaves the fresh record's result as
                                    // constructed, but its description and timing are still set.
                                    var message = ObjComm.objhelper.GetQImessageResponse(hpp_power_transfer_control.qIMsgs, RPBAmsg, MsgDecodedEnum.Response);
                                    QITestRPBAResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x78 Packet", Verbosity_level.V3);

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
                                // For a pass with no full sequence, the response record added just
                                // below is the one from the last pass that found a packet, or the
                                // initial empty one.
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
                // Because the exception is swallowed, ValidateTest still writes the overall
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retStatus;
        }
        /// <summary>
        /// Builds the progress list handed to waitforvalidMsgs: one entry for receive-power
        /// messages and one for the proprietary packet. Each entry carries the text for when it has
        /// or has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            StatusMessageElement stsmsgelmen_1 = new StatusMessageElement((MsgType)(int)MsgType.MSG_RECEIVE_POWER);
            stsmsgelmen_1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stsmsgelmen_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(stsmsgelmen_1);

            StatusMessageElement stsmsgelmen_2 = new StatusMessageElement((MsgType)(int)MsgType.MSG_PROP_RP_BA, false, 2);
            stsmsgelmen_2.strReceivedExpData = "Tester sent Prop 0x78 data packet.";
            stsmsgelmen_2.strNotreceivedExpData = "Tester yet to send Prop 0x78, please adjust the coil!";
            elements.Add(stsmsgelmen_2);

            StatusMessage stsmsgupdata = new StatusMessage(elements, 2);

            return stsmsgupdata;
        }
    }
}
