/*
 * Runs and checks one Power Transfer Phase compliance case on a mid-power coil, with the
 * COM_PROP_PLUS packet as the packet under test. ExecuteTestcase starts the service and, only for
 * a selected case, configures the firmware from the ALL_PLUS options plus sixteen zero bytes,
 * prompts the user, monitors traffic and stores the capture in qIvalidationhelpers. ValidateTest
 * gives the first stored helper to ValidateSubTest. ValidateSubTest looks for the current phase, a
 * COM_PROP_PLUS packet, and up to four COM, 24-bit received power, COM_PROP_PLUS sequences, with
 * the BSUT reply to each one. AddStatusMsgs names the packets the monitor waits for, and
 * ExecuteTestcase has to run first so a helper exists.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// <u><b>[TEST_PTX_CPX_POW_S11_DTL_034] Power Transfer Phase → PTX → Compliance → Power Transfer Phase → Duty-Cycle Length of State P311.</b></u><br></br>
    ///01.00 §63.1.1 §63.1.3 
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_034 : TCExecutionAbstract
    {
        /// <summary>
        /// This method contains execution steps
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // Returned unchanged; results travel through the stored helper and the result objects.
            // The service started below is stopped at the end whether or not the case is selected.
            bool bRetVal = false;

            //Start Communication 
            ObjComm.Start_Service(testCase.TestId);

            //if the testresult is selected by user, step execution will be performed
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Set CommandFramework
                List<byte> iExplicitEnumMsgOptionslist = new List<byte>();

                //Additional Test Case 
                iExplicitEnumMsgOptionslist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ALL_PLUS, -1);

                //Add additional byte here as the TPx test cases don't have optional parameters for proprietary sequence 

                //This packet requires 16 bytes of data
                for (int i = 0; i < 16; i++)
                    iExplicitEnumMsgOptionslist.Add(0x00);


                //Initiate Test 
                CoilType coilType = CoilType.MidPower;
                //start the FW for the testcase
                ObjComm.StartTestCase_V_1_3(ExecFlow: (int)ExecutionFLow_Enum.ComplianceTest, coilType: coilType, section_ID: SectionID.Power_Transfer_Phase, blnconfigureRpp: true, ActivateAllFWMsgs: true, iExplicitEnumMsgOptionsList: iExplicitEnumMsgOptionslist, blnResetIPP: false, defaultRppControlFlag: 0, blnActivateFreqHoppingPing: true, blnInvalidNegoConfig: false, blnActivateIdlePhase: false, iBiDirectionalAvpControlFlags: -1);

                //Ask user to adjust coil and click on OK button
                ObjComm.Pol_UserInteractions(TestAction.PTXPowerOnMsg, CoilType.LowPower, true);
                // The firmware is already started when these prompts appear. The power-on prompt
                // names the low-power coil, and this one names the mid-power coilType used to
                // start the firmware.
                ObjComm.Pol_UserInteractions(TestAction.PTXMsg, coilType, true);

                //start monitoring for valid messages - check for 1 minutes and long monitoring for max 60 seconds with monitor count as 2 , if both the condition fails
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is read after monitoring returns and is tagged Compliance with the
                // mid-power coil. An unselected case stores nothing here, which ValidateTest then
                // reports as a failed capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, coilType));

            }

            //Stop service 
            ObjComm.Stop_Service(testCase.TestId);
            // False on every path; the outcome is read from testCase.TestResultObject.
            return bRetVal;
        }

        /// <summary>
        /// This method gets the message from the common trace window and filter the messages to validate the test
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // No stored capture, for example because the case was skipped, fails the case with a
            // setup message and runs no sub-checks.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked, and its sub-results go into the case's own
                // result object.
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's TestResult after the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bRetVal;
        }

        /// <summary>
        /// Validate sub test for compliance
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never set to true here; the four numbered QITestResult objects carry the verdicts.
            bool blnRetval = false;
            try
            {
                // Sub-results 1 to 4 cover the phase, the PROP_PLUS packet, the inserted sequence
                // and the BSUT response. Numbers 3 and 4 are rebuilt per loop pass so each pass
                // reports separately.
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", 1);
                QITestResult qITestResult_PropPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Proprietary 0xC4 Packet", 2);
                QITestResult qITestResult_InsertedSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", 3);
                QITestResult qITestResult_RspPropPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of Proprietary 0xC4Packet", 4);

                //List of All Phases
                QIPhaseControl QPC_PropRsp = (QIPhaseControl)ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CurrPhase);

                // Without the current phase, only sub-result 1 is added, as FAIL, and nothing else
                // is checked.
                if (QPC_PropRsp != null)
                {
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult, true);

                    //Check for PPP in the Power Transfer Phase
                    QIMsg QM_PropPkt = (QIMsg)ObjComm.objhelper.GetExpectedPacketfromPhase(QPC_PropRsp, MsgType.COM_PROP_PLUS);
                    //Compliance packet if null - Fail then 
                    if (QM_PropPkt != null)
                    {
                        // The lookup's COM_PROP_PLUS packet passes sub-result 2, and its packet
                        // index and timing are mapped onto that result.
                        qITestResult_PropPacket.UpdateTestResult(TestResult.PASS);
                        qITestResult_PropPacket.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(QM_PropPkt.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_PropPacket, QM_PropPkt.GlobalPktIndex, QM_PropPkt.dStartTime, QM_PropPkt.dStopTime);
                        qITest.AddTest(qITestResult_PropPacket, true);


                        //In the Power Transfer Phase, at least once, the third and fourth messages sent by the Tester shall be RP/0 CE (PROP).
                        List<MsgType> lstInserSeq = new List<MsgType>()
                        {
                            MsgType.COM,
                            MsgType._24_bit_Received_Power,
                            MsgType.COM_PROP_PLUS
                        };

                        // Written by the lookup's out parameter on each pass and read only after a
                        // full three-packet match.
                        List<MsgType> actualPktlist = null;
                        // Passes i = 0, 1, 2, 3, each handed to the sequence lookup. Each pass
                        // adds two results, so eight entries come from this loop.
                        for (int i = 0; i < 4; i++)
                        {
                            // A result counts as a full match only when it holds three packets,
                            // the length of lstInserSeq.
                            var qmsgS3CompSeq = ObjComm.objhelper.GetQImsgSequencefromList(QPC_PropRsp.qIMsgs, lstInserSeq, out actualPktlist, i, true);

                            qITestResult_InsertedSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", 3);

                            // A null result becomes a null count through ?., which never equals 3,
                            // so missing and short matches fail alike.
                            if (qmsgS3CompSeq?.Count == lstInserSeq.Count)
                            {
                                if (qmsgS3CompSeq[0].msgType == MsgType.COM)
                                {
                                    // The first packet's COM_MID_NM_TYPE element decides the RP/0
                                    // wording: ParamValue 0 passes, and any other value is
                                    // reported as RP/ followed by its decoded value.
                                    QIMsgElement Qmsg = ObjComm.objhelper.GetQIdecodedElement(qmsgS3CompSeq[0].iMsgElements, MsgDecodedEnum.COM_MID_NM_TYPE);

                                    if (Qmsg.ParamValue == 0)
                                    {
                                        qITestResult_InsertedSequence.UpdateTestResult(TestResult.PASS);
                                        qITestResult_InsertedSequence.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qmsgS3CompSeq.First().dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_InsertedSequence, qmsgS3CompSeq.First().GlobalPktIndex, qmsgS3CompSeq.First().dStartTime, qmsgS3CompSeq.First().dStopTime);
                                    }
                                    else
                                    {
                                        qITestResult_InsertedSequence.UpdateTestResult(TestResult.FAIL);
                                        qITestResult_InsertedSequence.UpdateTestDesc("Tester sent RP/" + Qmsg.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(qmsgS3CompSeq.First().dStartTime));
                                    }
                                }

                                // Whatever the RP/0 check set, the count of actualPktlist then
                                // decides sub-result 3 for this pass. For example, a count of 2
                                // gives FAIL and a count of 1 gives PASS with the sequence timing.
                                if (actualPktlist.Count > 1)
                                {
                                    qITestResult_InsertedSequence.UpdateTestResult(TestResult.FAIL);
                                    qITestResult_InsertedSequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else
                                {
                                    qITestResult_InsertedSequence.UpdateTestResult(TestResult.PASS);
                                    qITestResult_InsertedSequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(qmsgS3CompSeq.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_InsertedSequence, qmsgS3CompSeq.First().GlobalPktIndex, qmsgS3CompSeq.First().dStartTime, qmsgS3CompSeq.First().dStopTime);
                                }


                                // Taken from this pass's match, so each pass checks the reply to
                                // its own PROP_PLUS occurrence.
                                QIMsg qmsg_PropPkt = qmsgS3CompSeq.Find(x => x.msgType == MsgType.COM_PROP_PLUS);

                                if (qmsg_PropPkt != null)
                                {
                                    // Looks for the BSUT reply to that packet among the phase
                                    // messages, using PtRxPowerTimeOut in the lookup.
                                    QIMsg qmsg_PropRspPkt = ObjComm.objhelper.GetQImessageResponse(QPC_PropRsp.qIMsgs, qmsg_PropPkt, MsgDecodedEnum.PtRxPowerTimeOut);
                                    // Rebuilt only when the match holds a PROP_PLUS packet.
                                    // Otherwise the pass adds whichever response object was
                                    // created before.
                                    qITestResult_RspPropPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of Proprietary 0xC4Packet", 4);
                                    if (qmsg_PropRspPkt != null)
                                    {
                                        // Renegotiate and IPP replies pass, and END_POWER and AVP
                                        // replies are Exempted. Other reply types keep the
                                        // constructed result, while the text still names the reply
                                        // type.
                                        if (qmsg_PropRspPkt.msgType == MsgType.Renegotiate || qmsg_PropRspPkt.msgType == MsgType.IPP)
                                            qITestResult_RspPropPacket.UpdateTestResult(TestResult.PASS);
                                        else if (qmsg_PropRspPkt.msgType == MsgType.END_POWER || qmsg_PropRspPkt.msgType == MsgType.AVP)
                                        {
                                            qITestResult_RspPropPacket.UpdateTestResult(TestResult.Exempted);
                                        }

                                        qITestResult_RspPropPacket.UpdateTestDesc("BSUT generated " + qmsg_PropRspPkt.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(qmsg_PropRspPkt.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_RspPropPacket, qmsg_PropRspPkt.GlobalPktIndex, qmsg_PropRspPkt.dStartTime, qmsg_PropRspPkt.dStopTime);
                                    }
                                    else
                                    {
                                        qITestResult_RspPropPacket.UpdateTestResult(TestResult.FAIL);
                                        qITestResult_RspPropPacket.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(qmsg_PropPkt.dStartTime));
                                    }

                                }

                            }
                            else
                            {
                                qITestResult_InsertedSequence.UpdateTestResult(TestResult.FAIL);
                                // Reports the one-based attempt; i = 3 on the last pass gives "4
                                // time".
                                qITestResult_InsertedSequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i+1).ToString() + " time.");
                            }

                            // Added on every pass, matched or not, so each of the four attempts
                            // shows in the report.
                            qITest.AddTest(qITestResult_InsertedSequence, true);
                            qITest.AddTest(qITestResult_RspPropPacket, true);
                        }

                    }
                    else
                    {
                        // Without a PROP_PLUS packet, the sequence and response checks are skipped
                        // and only sub-results 1 and 2 exist.
                        qITestResult_PropPacket.UpdateTestResult(TestResult.FAIL);
                        qITestResult_PropPacket.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(qITestResult_PropPacket, true);
                    }
                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITestResult, true);
                }
            }
            catch (Exception ex)
            {
                // The exception ends validation and is logged under the test ID. Results already
                // added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG, this.testCase.TestId + "--> ValidateTest()" + ex);
            }

            return blnRetval;
        }
        /// <summary>
        /// Returns the watch list for waitforvalidMsgs: a 24-bit received power entry and a
        /// COM_PROP_PLUS entry, each with a received and a not-yet-received message for the user.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessages = new List<StatusMessageElement>();
            StatusMessageElement element_1 = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 1, MsgDecodedEnum.PtRxPowerTimeOut);
            element_1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            element_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessages.Add(element_1);

            StatusMessageElement element_2 = new StatusMessageElement(MsgType.COM_PROP_PLUS, false, 2, MsgDecodedEnum.PtRxPowerTimeOut);
            element_2.strReceivedExpData = "Tester sent Prop 0xC4 data packet.";
            element_2.strNotreceivedExpData = "Tester yet to send Prop 0xC4, please adjust the coil!";
            lstStatusMessages.Add(element_2);

            // Each call wraps the list in a new StatusMessage, so no monitoring run shares status
            // state with another.
            StatusMessage stsMsg = new StatusMessage(lstStatusMessages);

            return stsMsg;
        }
    }
}
