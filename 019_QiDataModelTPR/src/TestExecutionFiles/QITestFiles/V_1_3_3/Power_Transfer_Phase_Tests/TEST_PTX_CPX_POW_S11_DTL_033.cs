/*
 * Runs and checks one Power Transfer Phase compliance case on a mid-power coil, with the Com_PROP
 * packet as the packet under test. ExecuteTestcase starts the service and, only when the case is
 * selected, configures the firmware, prompts the user, monitors traffic and stores the capture as
 * a QIvalidationhelper in qIvalidationhelpers. ValidateTest passes the first stored helper to
 * ValidateSubTest. ValidateSubTest finds the current phase, a Com_PROP packet in it, and up to
 * four COM, 24-bit received power, Com_PROP sequences, recording numbered sub-results on the
 * case's result object. AddStatusMsgs supplies the two packets the monitor watches for.
 * ExecuteTestcase must run before ValidateTest, because the helper it stores is what gets
 * validated.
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
    /// <u><b>[TEST_PTX_CPX_POW_S11_DTL_033] Power Transfer Phase → PTX → Compliance → Power Transfer Phase → Duty-Cycle Length of State P311.</b></u><br></br>
    ///§61.1.1 §61.1.3
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_033 : TCExecutionAbstract
    {
        /// <summary>
        /// This method contains execution steps
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // Returned unchanged; the run's outcome is carried by the stored helper and later by
            // the result objects. Start_Service below is matched by Stop_Service at the end even
            // when the case is not selected.
            bool bRetVal = false;

            //Start Communication 
            ObjComm.Start_Service(testCase.TestId);

            //if the testresult is selected by user, step execution will be performed
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Set CommandFramework
                List<byte> iExplicitEnumMsgOptionslist = new List<byte>();

                //Additional Test Case 
                iExplicitEnumMsgOptionslist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ALL, -1);

                //Add additional byte here as the TPx test cases don't have optional parameters for proprietary sequence 
                for (int i = 0; i < 12; i++)
                    iExplicitEnumMsgOptionslist.Add(0x00);

                //Initiate Test 
                CoilType coilType = CoilType.MidPower;
                //start the FW for the testcase
                ObjComm.StartTestCase_V_1_3(ExecFlow: (int)ExecutionFLow_Enum.ComplianceTest, coilType: coilType, section_ID: SectionID.Power_Transfer_Phase, blnconfigureRpp: true, ActivateAllFWMsgs: true, iExplicitEnumMsgOptionsList: iExplicitEnumMsgOptionslist, blnResetIPP: false, defaultRppControlFlag: 0, blnActivateFreqHoppingPing: true, blnInvalidNegoConfig: false, blnActivateIdlePhase: false, iBiDirectionalAvpControlFlags: -1);

                //Ask user to adjust coil and click on OK button
                ObjComm.Pol_UserInteractions(TestAction.PTXPowerOnMsg, CoilType.LowPower, true);
                // Both prompts come after StartTestCase_V_1_3, so the firmware is already
                // configured when the user acts. The first prompt names the low-power coil, while
                // this one uses coilType, the mid-power coil the firmware was started with.
                ObjComm.Pol_UserInteractions(TestAction.PTXMsg, coilType, true);

                //start monitoring for valid messages - check for 1 minutes and long monitoring for max 60 seconds with monitor count as 2 , if both the condition fails
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Getupdatedmsgs is read only after waitforvalidMsgs returns, so the helper holds
                // the traffic captured during monitoring, tagged Compliance with the mid-power
                // coil. No helper is added when the case is not selected.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.Compliance,coilType));

            }

            //Stop service 
            ObjComm.Stop_Service(testCase.TestId);
            // False on every path; callers read the outcome from testCase.TestResultObject.
            return bRetVal;
        }

        /// <summary>
        /// This method gets the message from the common trace window and filter the messages to validate the test
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // An empty list means no capture was stored, for example because the case was not
            // selected, so the case fails with a setup message instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, and the sub-results are added to the case's
                // own result object.
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's own TestResult after the sub-results have been added to
                // it.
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
            // Stays false; ValidateSubTest reports through the QITestResult objects it adds to
            // qITest.
            bool blnRetval = false;
            try
            {
                // Four sub-results numbered 1 to 4, each labelled with the spec test ID. Numbers 3
                // and 4 are created again inside the sequence loop so that each pass adds its own
                // pair.
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", 1);
                QITestResult qITestResult_PropPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Proprietary 0xA4 Packet", 2);
                QITestResult qITestResult_InsertedSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", 3);
                QITestResult qITestResult_RspPropPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of Proprietary 0xA4 Packet", 4);

                //List of All Phases
                QIPhaseControl QPC_PropRsp = (QIPhaseControl)ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CurrPhase);

                // A null phase ends the checks, and sub-result 1 is the only one recorded, as
                // FAIL.
                if (QPC_PropRsp != null)
                {
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult, true);

                    //Check for PPP in the Power Transfer Phase
                    QIMsg QM_PropPkt = (QIMsg)ObjComm.objhelper.GetExpectedPacketfromPhase(QPC_PropRsp, MsgType.Com_PROP);
                    //Compliance packet if null - Fail then 
                    if (QM_PropPkt != null)
                    {
                        // The PROP packet returned by the lookup passes sub-result 2, and its
                        // global packet index and start and stop times are mapped onto the result.
                        qITestResult_PropPacket.UpdateTestResult(TestResult.PASS);
                        qITestResult_PropPacket.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(QM_PropPkt.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_PropPacket, QM_PropPkt.GlobalPktIndex, QM_PropPkt.dStartTime, QM_PropPkt.dStopTime);
                        qITest.AddTest(qITestResult_PropPacket, true);


                        //In the Power Transfer Phase, at least once, the third and fourth messages sent by the Tester shall be RP/0 CE (PROP).
                        List<MsgType> lstInserSeq = new List<MsgType>()
                        {
                            MsgType.COM,
                            MsgType._24_bit_Received_Power,
                            MsgType.Com_PROP
                        };

                        // Set by each GetQImsgSequencefromList call through its out parameter and
                        // read after a full match.
                        List<MsgType> actualPktlist = null;
                        // Four passes, i from 0 to 3, each passing i to the sequence lookup. Every
                        // pass adds one sequence result and one response result, so this loop adds
                        // eight entries to qITest.
                        for (int i = 0; i < 4; i++)
                        {
                            // A full match is a list with as many packets as lstInserSeq, which is
                            // 3.
                            var qmsgS3CompSeq = ObjComm.objhelper.GetQImsgSequencefromList(QPC_PropRsp.qIMsgs, lstInserSeq, out actualPktlist, i, true);

                            qITestResult_InsertedSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", 3);

                            // With ?. a null lookup result compares unequal to 3, so null results
                            // and partial matches both take the FAIL branch.
                            if (qmsgS3CompSeq?.Count == lstInserSeq.Count)
                            {
                                if (qmsgS3CompSeq[0].msgType == MsgType.COM)
                                {
                                    // ParamValue 0 of the first packet's COM_MID_NM_TYPE element
                                    // is reported as RP/0. Any other value is reported through its
                                    // decoded value.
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

                                // The count of actualPktlist sets the final state of sub-result 3
                                // for this pass and replaces the RP/0 outcome set above. More than
                                // one entry gives FAIL; zero or one gives PASS with the sequence
                                // start time.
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


                                // The PROP packet is taken from this matched sequence, so the
                                // response is looked up for this occurrence and not for the packet
                                // used in sub-result 2.
                                QIMsg qmsg_PropPkt = qmsgS3CompSeq.Find(x => x.msgType == MsgType.Com_PROP);

                                if (qmsg_PropPkt != null)
                                {
                                    // Searches the phase messages for the BSUT reply to that
                                    // packet, passing PtRxPowerTimeOut to the lookup.
                                    QIMsg qmsg_PropRspPkt = ObjComm.objhelper.GetQImessageResponse(QPC_PropRsp.qIMsgs, qmsg_PropPkt, MsgDecodedEnum.PtRxPowerTimeOut);
                                    // Created only when the match contains a PROP packet.
                                    // Otherwise the response result added at the end of the pass
                                    // is the object created earlier.
                                    qITestResult_RspPropPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of Proprietary 0xA4 Packet", 4);
                                    if (qmsg_PropRspPkt != null)
                                    {
                                        // A Renegotiate or IPP reply passes, and an END_POWER or
                                        // AVP reply marks the check Exempted. Any other reply type
                                        // leaves the result as constructed, while the description
                                        // below still names the reply.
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
                                // i + 1 turns the zero-based pass into a count, so the first pass
                                // (i = 0) reports "1 time".
                                qITestResult_InsertedSequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i + 1).ToString() + " time.");
                            }

                            // Both results are added on every pass, whether or not the sequence
                            // matched.
                            qITest.AddTest(qITestResult_InsertedSequence, true);
                            qITest.AddTest(qITestResult_RspPropPacket, true);
                        }

                    }
                    else
                    {
                        // A missing PROP packet skips the sequence and response checks, so only
                        // sub-results 1 and 2 are recorded.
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
                // An exception stops the remaining checks and is logged with the test ID.
                // Sub-results added before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG, this.testCase.TestId + "--> ValidateTest()" + ex);
            }

            return blnRetval;
        }
        /// <summary>
        /// Builds the status list passed to waitforvalidMsgs. It has one entry for a 24-bit
        /// received power packet and one for Com_PROP, each with a text for received and for not
        /// yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessages = new List<StatusMessageElement>();
            StatusMessageElement element_1 = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 1, MsgDecodedEnum.PtRxPowerTimeOut);
            element_1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            element_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessages.Add(element_1);

            StatusMessageElement element_2 = new StatusMessageElement(MsgType.Com_PROP, false, 2, MsgDecodedEnum.PtRxPowerTimeOut);
            element_2.strReceivedExpData = "Tester sent Prop 0xA4 data packet.";
            element_2.strNotreceivedExpData = "Tester yet to send Prop 0xA4, please adjust the coil!";
            lstStatusMessages.Add(element_2);

            // A new StatusMessage is built on each call, so each monitoring run gets its own
            // instance.
            StatusMessage stsMsg = new StatusMessage(lstStatusMessages);

            return stsMsg;
        }
    }
}
