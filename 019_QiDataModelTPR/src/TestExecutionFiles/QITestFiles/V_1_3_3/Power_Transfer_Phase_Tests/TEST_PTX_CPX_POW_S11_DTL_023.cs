/*
 * Runs one Qi power transfer phase test on the MP1A coil and then grades the captured packet log.
 * ExecuteTestcase starts the service, loads this case's test data, prompts a coil swap, waits for
 * traffic and stores the captured messages in a validation helper. ValidateTest hands the first
 * stored helper to ValidateSubTest. ValidateSubTest adds up to four kinds of result: the phase was
 * reached, a PROP 0x18 packet appeared in a Proprietary phase, the Command/Identification/PROP
 * sequence appears in the power transfer phase, and the BSUT answered that PROP packet.
 * AddStatusMsgs supplies the packets the wait step tracks.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_DTL_023 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service run even when the case is not selected, but then no
        /// helper is stored, so ValidateTest later reports FAIL.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isprocessingsucess = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstTestData = new List<byte>();
                // The test data comes from the enum entry named like this class, so reusing this
                // file for another case means changing this entry and the PROP type used below.
                lstTestData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_S11_DTL_023, -1);
                CoilType coilType = CoilType.TPR_MP1A;
                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.Power_Transfer_Phase, true, true, lstTestData, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The operator is asked to remove the TPR_1A coil first and then place the MP1A
                // coil, before any capture is awaited.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.TPR_1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, coilType, true, true, false);
                // Waits using the two-minute timing parameter and hands over the Identification
                // and PROP 0x18 elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages captured so far, tagged with the coil type; ValidateTest
                // reads only the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return isprocessingsucess;
        }

        /// <summary>
        /// After ValidateSubTest, the test object's own aggregated result is applied again so the
        /// table reflects the added subtests.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Parsing validation helper for a Subtest
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Once done with parsing of helper, update test result table with all test results corresponding to subtest
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return retVal;
        }
        /// <summary>
        /// The checks are nested, so a failure at one level stops the deeper ones and only the
        /// results reached so far are added to qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult t1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult qit2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x18 Packet", 2);
                QITestResult t3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QiDataResultsModel.QITestResult t4 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x18 Packet", 4);

                QIPhaseControl pt_ReceivedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Unknown);
                if (pt_ReceivedPhase != null)
                {

                    t1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(t1, true);

                    // Unlike the first lookup, which passes 0, this one passes the power transfer
                    // phase's index.
                    QIPhaseControl phase_send_proprietary = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Proprietary, pt_ReceivedPhase.index, 0, MsgType.Unknown);
                    if (phase_send_proprietary != null)
                    {

                        #region Verify PROP packet recived
                        QIMsg FoundProp = ObjComm.objhelper.GetExpectedPacketfromPhase(phase_send_proprietary, MsgType.PROP_0x18, 1);

                        if (FoundProp != null)
                        {
                            qit2.UpdateTestResult(TestResult.PASS);
                            qit2.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(FoundProp.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qit2, FoundProp.GlobalPktIndex, FoundProp.dStartTime, FoundProp.dStopTime);

                            qITest.AddTest(qit2, true);

                            #region search message sequence
                            // Expected order inside the power transfer phase is Command packet,
                            // Identification, PROP_0x18; the descriptions call these RP/0, CE and
                            // PROP.
                            List<MsgType> Searchmsgsequence = new List<MsgType>();
                            Searchmsgsequence.Add(MsgType.CommandPacket);
                            Searchmsgsequence.Add(MsgType.Identification);
                            Searchmsgsequence.Add(MsgType.PROP_0x18);

                            //Search and get the message sequence found
                            List<MsgType> foundmsgsequencetypes = null;
                            // Four search passes, each given its pass number and each adding its
                            // own result 3 and result 4, so a full run adds four of each.
                            for (int searchcounter = 0; searchcounter < 4; searchcounter++)
                            {
                                List<QIMsg> foundmsgsequence = ObjComm.objhelper.GetQImsgSequencefromList(pt_ReceivedPhase.qIMsgs, Searchmsgsequence, out foundmsgsequencetypes, searchcounter, true);
                                // Result 3 is rebuilt every pass so each pass reports separately.
                                t3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                                // A null search result compares as not equal, so a missing
                                // sequence and a partial one such as 2 of 3 messages both take the
                                // FAIL branch.
                                if ((foundmsgsequence?.Count == Searchmsgsequence.Count))
                                {
                                    if (foundmsgsequence[0].msgType == MsgType.CommandPacket)//Packet counter for RP
                                    {
                                        QIMsgElement decodedElement = ObjComm.objhelper.GetQIdecodedElement(foundmsgsequence[0].iMsgElements, MsgDecodedEnum.CMD_Data); //RP
                                        // The first matched message's timing is mapped onto result
                                        // 3 before its data is checked, so it is set whether the
                                        // value is 0 or not.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(t3, foundmsgsequence[0].GlobalPktIndex, foundmsgsequence[0].dStartTime, foundmsgsequence[0].dStopTime);
                                        // CMD_Data of 0 passes; any other value fails, with the
                                        // decoded value shown after RP/.
                                        if (decodedElement.ParamValue == 0)
                                        {
                                            t3.UpdateTestResult(TestResult.PASS);
                                            t3.UpdateTestDesc(string.Format("Tester sent {0} in the sequence, at {1}",
                                              "RP/0",
                                              StaticHelpers.FormatTime(foundmsgsequence.First().dStartTime)));
                                        }
                                        else
                                        {
                                            t3.UpdateTestResult(TestResult.FAIL);
                                            t3.UpdateTestDesc(string.Format("Tester sent {0} in the sequence, at {1}",
                                              "RP/" + decodedElement.DecodedVal,
                                              StaticHelpers.FormatTime(foundmsgsequence.First().dStartTime)));
                                        }
                                    }
                                    // This check runs after the RP check and sets result 3 and its
                                    // description again: more than one reported type gives FAIL,
                                    // otherwise PASS.
                                    if (foundmsgsequencetypes.Count > 1)
                                    {
                                        t3.UpdateTestResult(TestResult.FAIL);
                                        t3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, " + "RP/0" + " CE" + " PROP");
                                    }
                                    else
                                    {
                                        t3.UpdateTestResult(TestResult.PASS);
                                        t3.UpdateTestDesc(string.Format("Tester sent the sequence of packets i.e, {0} {1} at {2}",
                                        "RP/0",
                                        "CE PROP", StaticHelpers.FormatTime(foundmsgsequence.First().dStartTime)));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(t3, foundmsgsequence.First().GlobalPktIndex, foundmsgsequence.First().dStartTime, foundmsgsequence.First().dStopTime);
                                    }
                                    QIMsg proprietaray = foundmsgsequence.Find(x => x.msgType == MsgType.PROP_0x18);
                                    if (proprietaray != null)
                                    {
                                        // The response is searched in the power transfer phase's
                                        // messages, keyed on the Response_Code element.
                                        QIMsg ResponseMsg = ObjComm.objhelper.GetQImessageResponse(pt_ReceivedPhase.qIMsgs, proprietaray, MsgDecodedEnum.Response_Code);
                                        // Result 4 is rebuilt only here, so a pass whose sequence
                                        // was not found adds the result 4 from the previous pass,
                                        // or the initial unset one on the first pass.
                                        t4 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x18 Packet", 4);
                                        if (ResponseMsg != null)
                                        {
                                            // APP_CE_OP1 or OP3 passes and OP0 or OP2 is
                                            // INCONCLUSIVE; any other type keeps the result as
                                            // constructed but still gets description and timing.
                                            if (ResponseMsg.msgType == MsgType.APP_CE_OP1 || ResponseMsg.msgType == MsgType.APP_CE_OP3)
                                            {
                                                t4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else if (ResponseMsg.msgType == MsgType.APP_CE_OP0 || ResponseMsg.msgType == MsgType.APP_CE_OP2)
                                            {
                                                t4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            }
                                            t4.UpdateTestDesc("BSUT generated " + ResponseMsg.msgType + " response for PROP packet at " + StaticHelpers.FormatTime(ResponseMsg.dStartTime));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(t4, ResponseMsg.GlobalPktIndex, ResponseMsg.dStartTime, ResponseMsg.dStopTime);

                                        }
                                        else
                                        {
                                            t4.UpdateTestResult(TestResult.FAIL);
                                            t4.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(proprietaray.dStartTime));

                                        }
                                    }
                                }
                                else
                                {
                                    t3.UpdateTestResult(TestResult.FAIL);
                                    // The pass number is shown 1-based, so searchcounter 0 reads
                                    // "for 1 time".
                                    t3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, " + "RP/0" + " CE" + " PROP for " + (searchcounter + 1) + " time.");
                                }

                                qITest.AddTest(t3, true);
                                qITest.AddTest(t4, true);
                            }
                            #endregion
                        }
                        else
                        {
                            // No PROP_0x18 in the Proprietary phase fails result 2 and skips the
                            // sequence and response checks.
                            qit2.UpdateTestResult(TestResult.FAIL);
                            qit2.UpdateTestDesc("Tester failed to send PROP packet.");
                            qITest.AddTest(qit2, true);
                        }
                        #endregion
                    }
                    else
                    {
                        // With no Proprietary phase, result 2 fails with its own message and
                        // nothing further is added.
                        qit2.UpdateTestResult(TestResult.FAIL);
                        qit2.UpdateTestDesc("Tester failed to send Proprietary packet.");
                        qITest.AddTest(qit2, true);
                    }
                }//close of  if (pt_ReceivedPhase != null) inner
                else
                {
                    // Without a power transfer phase only result 1 is added, as FAIL.
                    t1.UpdateTestResult(TestResult.FAIL);
                    t1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(t1, true);

                }

            }
            catch (Exception e)
            {
                // Exceptions are logged at Info level with the test id and not rethrown, so
                // results added before the failure stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + e?.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Each element carries the operator text for the received and not-yet-received states of
        /// one expected packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstMsgs = new List<StatusMessageElement>();

            StatusMessageElement objSMRG = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Response_Code, null);
            objSMRG.strReceivedExpData = "Tester establishes Communication with BSUT.";
            objSMRG.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstMsgs.Add(objSMRG);

            // Must match the PROP type graded in ValidateSubTest.
            StatusMessageElement objSMRG1 = new StatusMessageElement(MsgType.PROP_0x18, false, 2, MsgDecodedEnum.Response_Code, null);
            objSMRG1.strReceivedExpData = "Tester sent Prop 0x18 data packet.";
            objSMRG1.strNotreceivedExpData = "Tester yet to send Prop 0x18, please adjust the coil!";
            lstMsgs.Add(objSMRG1);


            return new StatusMessage(lstMsgs, 2);
        }
    }
}
