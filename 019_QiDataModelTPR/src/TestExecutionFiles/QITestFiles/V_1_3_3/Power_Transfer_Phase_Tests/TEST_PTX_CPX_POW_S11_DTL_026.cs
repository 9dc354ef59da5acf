/*
 * Runs a Qi power transfer test in which the tester sends proprietary 0x29 packets, then grades
 * the captured traffic. ExecuteTestcase sets up the bench with decoded additional-test bytes and
 * operator prompts, waits for the status messages from AddStatusMsgs, and stores the capture in
 * qIvalidationhelpers. ValidateTest, called later, passes the first stored helper to
 * ValidateSubTest. ValidateSubTest checks for the power transfer phase, the 0x29 packet, four RP,
 * CE 0x03, PROP sequences and the BSUT reply to each PROP, adding numbered sub-results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using System.Text.RegularExpressions;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    // <summary>
    /// Test Function      : TEST_PTX_CPX_POW_S11.DTL_026
    /// Version            : 1.0
    /// Test Case ID       : TPR-TC-00067
    /// Qi Document Version : 1.3.3
    /// Qi Resource Version : 1.6
    /// </summary>
    /// 

    class TEST_PTX_CPX_POW_S11_DTL_026 : TCExecutionAbstract
    {
        /// <summary>
        /// Start and stop of the service bracket the whole method. Capture and helper storage
        /// happen only for a selected case.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRslt = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> ADT = new List<byte>();
                // Decodes the enum entry for this case into the additional-test bytes sent with
                // StartTestCase_V_1_3. This result replaces the empty list made just above.
                ADT = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TPR_TC_00067_191_Proprietary_0x29_few_msgs_PTperiod_notification_ACK_and_response);
                CoilType usedCoil;
                usedCoil = CoilType.MTP_90x50;


                // Sets up a phase test in section S11 with the MTP 90x50 coil, so the tester is
                // configured before the operator places the device.
                ObjComm.StartTestCase_V_1_3(TestCaseIDs_Int._QIPhaseTest, usedCoil, SectionID.S11_TPR_PT_Extended_PT_Indications, ADT: ADT);
                // This removal prompt passes the standard coil; the positioning prompt after it
                // passes the MTP 90x50 coil.
                ObjComm.Pol_UserInteractions(TestAction.Remove_BSS_with_BSUT_Placement_On_Vertical_Support, CoilType.Standard_Coil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coils_to_Nominal_Position, usedCoil, true, true);


                // Waits on the status list from AddStatusMsgs, with the arguments 10, the
                // two-minute delay and the framework update count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Keeps the updated messages with the subtest id and coil for ValidateTest, which
                // uses only the first stored helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DTL_1_1_S11_PT_TST_Port_60, usedCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bRslt;
        }

        public override bool ValidateTest()
        {
            bool bRslt = false;

            // No helper exists when ExecuteTestcase found the case unselected. The result is then
            // FAIL with a setup message, and validation is skipped.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are added to the test case's own result object, which is then
                // updated with its own TestResult.
                bRslt = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                // Message validation Failed to Capture
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return bRslt;
        }

        /// <summary>
        /// Four sub-results are numbered 1 to 4: phase entry, the first PROP packet, the inserted
        /// sequence and the BSUT reply. A missing phase stops after sub-result 1, and a missing
        /// 0x29 packet stops after sub-result 2. Exceptions are logged, and entries added before
        /// them remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRslt = false;
            try
            {
                var qITest_PT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);

                var qITest_Prop = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x29 Packet", 2);
                var qITest_InsertedPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                var qITest_RespProp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x29 Packet", 4);

                // All following lookups search only the messages of the power transfer phase found
                // here.
                var PTPhase =
                    ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                if (PTPhase != null)
                {
                    qITest_PT.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_PT);

                    // Fetches the 0x29 packet from the phase, passing 1. Its index and times are
                    // mapped onto sub-result 2.
                    var PT0x29 =
                        ObjComm.objhelper.GetExpectedPacketfromPhase(PTPhase, MsgType.Proprietary_Only_0x29, 1);
                    if (PT0x29 != null)
                    {
                        qITest_Prop.UpdateTestResult(TestResult.PASS);
                        qITest_Prop.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(PT0x29.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Prop, PT0x29.GlobalPktIndex, PT0x29.dStartTime, PT0x29.dStopTime);

                        qITest.AddTest(qITest_Prop);

                        // Each sequence must be a received power packet, then command status 0x03,
                        // then the proprietary 0x29 packet.
                        var lstMsgs = new List<MsgType>
                        {MsgType.ReceivedPowerPacket, MsgType.Command_Status_0x03, MsgType.Proprietary_Only_0x29};

                        List<MsgType> lstMissingMsgs;

                        // Indices 0 to 3 give four passes. Every pass adds a sequence entry and a
                        // response entry, eight in total.
                        for (int iRsltIndex = 0; iRsltIndex < 4; iRsltIndex++)
                        {
                            // The helper receives the pass index and the expected types, and
                            // reports unmatched types through lstMissingMsgs.
                            var lstPkts = ObjComm.objhelper.GetQImsgSequencefromList(PTPhase.qIMsgs, lstMsgs, out lstMissingMsgs,
                                iRsltIndex);


                            // A new sub-result each pass keeps earlier passes' added results
                            // unchanged.
                            qITest_InsertedPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                            // A null list gives a null count that compares unequal to 3, so it
                            // fails here rather than throwing.
                            if (lstPkts?.Count == lstMsgs.Count)
                            {
                                if (lstPkts[0].msgType == MsgType.ReceivedPowerPacket)
                                {
                                    // RP/0 passes only when the echoed command header decodes to
                                    // 0. Any other value is shown in the FAIL description.
                                    var DecodeCID = ObjComm.objhelper.GetQIdecodedElement(lstPkts[0].iMsgElements, MsgDecodedEnum.CommandHeaderECHO);
                                    if (DecodeCID.ParamValue == 0x0)
                                    {
                                        qITest_InsertedPkt.UpdateTestResult(TestResult.PASS);
                                        qITest_InsertedPkt.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(lstPkts.First().dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_InsertedPkt, lstPkts.First().GlobalPktIndex, lstPkts.First().dStartTime, lstPkts.First().dStopTime);
                                    }
                                    else
                                    {
                                        qITest_InsertedPkt.UpdateTestResult(TestResult.FAIL);
                                        qITest_InsertedPkt.UpdateTestDesc("Tester sent RP/" + DecodeCID.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(lstPkts.First().dStartTime));

                                    }

                                }
                                // Two or more missing types fail the sequence. Zero or one passes
                                // and maps the first packet's timing.
                                if (lstMissingMsgs.Count > 1)
                                {
                                    qITest_InsertedPkt.UpdateTestResult(TestResult.FAIL);
                                    qITest_InsertedPkt.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else
                                {
                                    qITest_InsertedPkt.UpdateTestResult(TestResult.PASS);
                                    qITest_InsertedPkt.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(lstPkts.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_InsertedPkt, lstPkts.First().GlobalPktIndex, lstPkts.First().dStartTime, lstPkts.First().dStopTime);

                                }

                                // The response check and a fresh sub-result 4 follow only when the
                                // sequence holds a 0x29 packet.
                                var Proppkt = lstPkts.Find(x => x.msgType == MsgType.Proprietary_Only_0x29);

                                if (Proppkt != null)
                                {
                                    // Finds the BSUT reply to this PROP packet among the phase
                                    // messages, matched through the received command element.
                                    var respType = ObjComm.objhelper.GetQImessageResponse(PTPhase.qIMsgs, Proppkt, MsgDecodedEnum.Command_Received);
                                    qITest_RespProp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x29 Packet", 4);
                                    if (respType != null)
                                    {

                                        // ACK or status with TID gives PASS, and either NAK type
                                        // gives InformativeData. Other reply types leave the
                                        // result as created but still get a description and
                                        // timing.
                                        if (respType.msgType == MsgType.Command_Status_ACK
                                            || respType.msgType == MsgType.Command_Status_With_TID)
                                            qITest_RespProp.UpdateTestResult(TestResult.PASS);
                                        else if (respType.msgType == MsgType.Command_Status_NAK
                                            || respType.msgType == MsgType.Command_Status_NAK_Ignored)
                                            qITest_RespProp.UpdateTestResult(TestResult.InformativeData);

                                        qITest_RespProp.UpdateTestDesc("BSUT generated " + respType.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(respType.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_RespProp, respType.GlobalPktIndex, respType.dStartTime, respType.dStopTime);

                                    }
                                    else
                                    {
                                        // With no reply, the PROP packet's start time is reported
                                        // instead.
                                        qITest_RespProp.UpdateTestResult(TestResult.FAIL);
                                        qITest_RespProp.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(Proppkt.dStartTime));

                                    }
                                }
                            }
                            else
                            {
                                // The pass number is the index plus one, so index 0 reads "for 1
                                // time."
                                qITest_InsertedPkt.UpdateTestResult(TestResult.FAIL);
                                qITest_InsertedPkt.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (iRsltIndex + 1) + " time.");

                            }
                            qITest.AddTest(qITest_InsertedPkt);
                            qITest.AddTest(qITest_RespProp);


                        }


                    }
                    else
                    {
                        // Without a 0x29 packet, none of the four sequence passes run.
                        qITest_Prop.UpdateTestResult(TestResult.FAIL);
                        qITest_Prop.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(qITest_Prop);

                    }





                }
                else
                {
                    // Without a power transfer phase, only sub-result 1 is added.
                    qITest_PT.UpdateTestResult(TestResult.FAIL);
                    qITest_PT.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITest_PT);
                }



            }
            catch (Exception ex)
            {
                // Writes the test id and full exception text to the debug logger at ERROR level,
                // then returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }

            return bRslt;
        }

        /// <summary>
        /// Builds two status entries, CE 0x03 then PROP 0x29, both keyed to the received command
        /// element. Each carries texts shown when the packet is received and while it is still
        /// awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMessage = new List<StatusMessageElement>();


            var statusMSG1 = new StatusMessageElement(MsgType.Command_Status_0x03, false, 1, MsgDecodedEnum.Command_Received)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",



            }; lststatusMessage.Add(statusMSG1);


            var statusMSG2 = new StatusMessageElement(MsgType.Proprietary_Only_0x29, false, 2, MsgDecodedEnum.Command_Received)
            {
                strReceivedExpData = "Tester sent Prop 0x29 data packet.",
                strNotreceivedExpData = "Tester yet to send Prop 0x29, please adjust the coil!",

            }; lststatusMessage.Add(statusMSG2);



            // Both entries and the value 2 make up the StatusMessage given to waitforvalidMsgs.
            return new StatusMessage(lststatusMessage, 2);
        }
    }
}
