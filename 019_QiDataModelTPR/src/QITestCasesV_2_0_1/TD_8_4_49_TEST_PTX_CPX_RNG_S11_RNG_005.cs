/*
 * Drives one compliance test and then grades what it captured. ExecuteTestcase runs only when the
 * test case is selected. It starts a negotiation on COIL2 with SRQ/fsk and SRQ/en added to the
 * supported constraints and waits for the status messages from AddStatusMsgs. It then stores the
 * captured messages as a single entry in qIvalidationhelpers. ValidateTest reads the first stored
 * entry, so it must run after ExecuteTestcase, or it reports NOT_PERFORMED. The two-argument
 * overload finds the power transfer phase, groups the renegotiation sequences, and fills five
 * numbered sub-results from their FSK and End Negotiation responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_4_49_TEST_PTX_CPX_RNG_S11_RNG_005 : iTestCase
    {
        /// <summary>
        /// testCase must be assigned by the caller before either public method runs, because both
        /// read TestId and TestResultObject from it without a null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// The communication and validation fields start as null and are replaced in the
        /// constructor; testObj stays null until the testCase setter is used.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_49_TEST_PTX_CPX_RNG_S11_RNG_005()
        {
            // The tester communication object comes from GetTesterCommCfgObject. The validation
            // list starts empty so ValidateTest can tell that no capture was stored.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var retVal = false;
            // The service is started before the selection check and stopped afterwards, so it is
            // bracketed even when the test is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, bErrorStatus: false, (int)QiDataResultsModel.QITestCasesEnum.TD_8_4_49_TEST_PTX_CPX_RNG_S11_RNG_005);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // COIL2 is the coil the test runs on and is recorded with the capture, while the
                // ping below is issued on COIL1.
                AppFrameWork.CoilType coilToActivate = AppFrameWork.CoilType.COIL2;
                List<byte> enumSupport = new List<byte>();
                // The supported list is rebuilt from the decoded SRQ_Fsk_Supported values, so the
                // empty list created above is discarded; the SRQ/fsk and SRQ/en constraints are
                // then appended to it.
                enumSupport = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.SRQ_Fsk_Supported);
                enumSupport.Add((byte)AppFrameWork.QI_NegotiationConstraint.SRQ_Fsk_0_59);
                enumSupport.Add((byte)AppFrameWork.QI_NegotiationConstraint.SRQ_En);
                // The test starts in the negotiation phase with the extended constraint list; the
                // remaining flags and numbers are passed through as they stand.
                ObjComm.StartTestCase_V_1_3((uint)AppFrameWork.TOServicesEnum.TOMax_PowerTransfer, coilToActivate, AppFrameWork.SectionID.Negotiation_Phase, true, true, enumSupport, false, -1, true, 0);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Ping, AppFrameWork.CoilType.COIL1, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ContinueToException, coilToActivate, true, true, false);

                // The wait starts from the current firmware update count and uses the expected
                // Start_Negotiation and SRQ_fsk elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Exactly one helper is appended per selected run, tagged with no compliance
                // subtest and with COIL2; ValidateTest only ever reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coilToActivate));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public bool ValidateTest()
        {
            var retVal = false;
            // An empty list means ExecuteTestcase stored no capture, either because the test was
            // not selected or because it never ran.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The overall result is written back from its own current TestResult value after
                // the sub-results have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);           
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }

        /// <summary>
        /// Builds five sub-results numbered 1 to 5 and adds them to qITest as they are decided.
        /// Power transfer comes first, then SRQ/fsk, first SRQ/en response and SRQ/en refusals, and
        /// the sequence check last. Any exception is logged, and sub-results already added stay on
        /// qITest.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var retVal = false;
            try
            {
                QiDataResultsModel.QITestResult qITestResult = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult qITestResult1 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify response for 1st inserted SRQ/en data packet", 2);
                QiDataResultsModel.QITestResult qITestResult2 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Sequence of packets", 3);
                QiDataResultsModel.QITestResult qITestResult4 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify the response of SRQ/en from sequences", 4);
                QiDataResultsModel.QITestResult qITestResult5 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify the response SRQ/fsk packet", 5);

                // This finds the power transfer phase; when it is missing, only sub-result 1 is
                // added, as NOT_PERFORMED.
                AppFrameWork.QIPhaseControl tftPngRcv = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, 0, 0, AppFrameWork.MsgType.Power_Transmitter_Data_Not_Available);
                if (tftPngRcv != null)
                {
                    // The Digital Ping is searched backwards from the power transfer phase's
                    // index; without it, only sub-result 1 is added, as NOT_PERFORMED.
                    AppFrameWork.QIPhaseControl ptPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Digital_Ping, tftPngRcv.index);
                    if (ptPhase != null)
                    {
                        List<AppFrameWork.QIMsg> qiMessages = null;
                        // This is the next Detection phase after the power transfer index; a null
                        // result lets the window run to the end of the capture.
                        AppFrameWork.QIPhaseControl tftDetect = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Detection, tftPngRcv.index, 0, AppFrameWork.MsgType.Power_Transmitter_Data_Not_Available);

                        // A window from the Digital Ping before power transfer up to the next
                        // Detection (or the end of the capture) is built here, but the out call
                        // below replaces it with the largest attach-to-shutdown group, which is
                        // what the later checks use.
                        if (tftDetect != null)
                            qiMessages = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= ptPhase.qIMsgs.First().dStartTime && x.dStartTime <= tftDetect.qIMsgs.First().dStartTime);
                        else
                            qiMessages = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= ptPhase.qIMsgs.First().dStartTime);
                        // From here on qiMessages holds the group chosen by
                        // GetAttachToShutdownGroups, not the window built above.
                        ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out qiMessages);
                        // Power transfer passes as soon as both the power transfer phase and its
                        // preceding Digital Ping were found.
                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);

                        qITest.AddTest(qITestResult, true);

                        // Each inner list is one renegotiation sequence; the checks below need at
                        // least five of them.
                        List<List<AppFrameWork.QIMsg>> renegotiateS = ObjComm.objhelper.GetRenegotiateSequence(qiMessages);

                        if (renegotiateS.Count > 4)
                        {
                            qITestResult2.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            qITestResult2.UpdateTestDesc("Tester sent NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");

                            // The SRQ/fsk result is overwritten for every sequence that holds an
                            // FSK configuration message, so the last such sequence decides it. If
                            // no sequence has one, the result is added without any update.
                            foreach (var item in renegotiateS)
                            {
                                var temp = item.Find(x => x.MsgDesc.Contains("FSK configuration"));
                                if (temp != null)
                                {
                                    var RespMsg = ObjComm.objhelper.GetQImessageResponse(qiMessages, temp, AppFrameWork.MsgDecodedEnum.SRQ_Fsk_Dec_ErrorCodesEnum_2128);
                                    if (RespMsg != null)
                                    {
                                        // Only an ACK passes; any other response type leaves this
                                        // NOT_PERFORMED rather than FAIL.
                                        if (RespMsg.msgType == AppFrameWork.MsgType.ACK) qITestResult5.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        else qITestResult5.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                                        qITestResult5.UpdateTestDesc(String.Format("Received {0} response for SRQ/fsk packet at {1}", RespMsg.msgType, AppFrameWork.StaticHelpers.FormatTime(RespMsg.dStartTime)));
                                    }
                                    else
                                    {
                                        qITestResult5.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                                        qITestResult5.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    }
                                }

                            }
                            qITest.AddTest(qITestResult5, true);
                            // inerneg gets one group per sequence that contains End Negotiation.
                            // Each group holds the End Negotiation message, followed by the
                            // message found after it when that message's category is NAK, so a
                            // group has one or two entries.
                            List<List<AppFrameWork.QIMsg>> inerneg = new List<List<AppFrameWork.QIMsg>>();
                            List<AppFrameWork.QIMsg> inerneg_inner = new List<AppFrameWork.QIMsg>();
                            for (int i = 0; i < renegotiateS.Count; i++)
                            {
                                var temp = renegotiateS[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                                if (temp != null)
                                {
                                    inerneg_inner.Add(temp);
                                    AppFrameWork.QIMsg qIMessageDefinition = ObjComm.objhelper.GetImmediateQImsg(renegotiateS[i], temp, false, AppFrameWork.MsgDecodedEnum.SRQ_Fsk_Dec_ErrorCodesEnum_2128);
                                    if (qIMessageDefinition != null && qIMessageDefinition.msgCategory == AppFrameWork.MsgCategory.NAK)
                                        inerneg_inner.Add(qIMessageDefinition);
                                    inerneg.Add(inerneg_inner);
                                    // A fresh inner list is started after each group is stored, so
                                    // groups never share a list.
                                    inerneg_inner = new List<AppFrameWork.QIMsg>();
                                }
                            }

                            // Fewer than five groups marks the first-response, sequence and refusal
                            // checks NOT_PERFORMED; the sequence check's PASS was provisional.
                            if (inerneg.Count > 4)
                            {
                                // A second entry in the first group is the response to the first
                                // inserted SRQ/en. An ACK or an ACK for transition to a stronger
                                // power source passes; a missing response fails.
                                if (inerneg[0].Count > 1)
                                {
                                    if (inerneg[0][1].msgType == AppFrameWork.MsgType.ACK || inerneg[0][1].msgType == AppFrameWork.MsgType.ACKTransitiontostrongerPowerSource)
                                        qITestResult1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                    else qITestResult1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    qITestResult1.UpdateTestDesc(String.Format("Logged Response for 1st inserted SRQ/en is {0}", inerneg[0][1].msgType));
                                }
                                else
                                {
                                    qITestResult1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    qITestResult1.UpdateTestDesc("No response for 1st inserted SRQ/en data packet");
                                }



                                // ACKs are counted across all groups including the first. For
                                // example, one ACK in group 1 and none elsewhere gives 1 and
                                // passes, while a second ACK anywhere gives 2 and fails.
                                int ACKcount = 0;
                                for (int p = 0; p < inerneg.Count; p++)
                                {
                                    for (int q = 0; q < inerneg[p].Count; q++)
                                    {
                                        if (inerneg[p][q].msgType == AppFrameWork.MsgType.ACK || inerneg[p][q].msgType == AppFrameWork.MsgType.ACKTransitiontostrongerPowerSource) ACKcount++;
                                    }
                                }
                                // This replaces the provisional PASS set when five sequences were
                                // seen; exactly one ACK is required.
                                if (ACKcount > 1)
                                {
                                    qITestResult2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    qITestResult2.UpdateTestDesc("Tester seen more then 1 ACK response");
                                }
                                else if (ACKcount == 0)
                                {
                                    qITestResult2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    qITestResult2.UpdateTestDesc("No ACK Response is observed");
                                }
                                else
                                {
                                    qITestResult2.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                    qITestResult2.UpdateTestDesc(String.Format("Tester seen {0} ACK response", ACKcount));
                                }


                                // Counting starts at the second group, so the first SRQ/en is
                                // excluded. For example, with five groups where groups 2 to 5 each
                                // hold one NAK, the count is 4 and the check passes.
                                int NAKcount = 0;
                                for (int p = 1; p < inerneg.Count; p++)
                                {
                                    for (int q = 0; q < inerneg[p].Count; q++)
                                    {
                                        if (inerneg[p][q].msgType == AppFrameWork.MsgType.NAK) NAKcount++;
                                    }
                                }
                                if (NAKcount < 4)
                                {
                                    qITestResult4.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    qITestResult4.UpdateTestDesc("Tester seen less than 4 NAK responses");
                                }
                                else
                                {
                                    qITestResult4.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                    qITestResult4.UpdateTestDesc(String.Format("Tester seen upto {0} NAK responses", NAKcount));
                                }
                            }
                            else
                            {
                                // With fewer than five End Negotiation groups, the first-response,
                                // sequence and refusal checks are all marked NOT_PERFORMED with
                                // the same description.
                                qITestResult1.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                                qITestResult1.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                                qITestResult2.TestResult = AppFrameWork.TestResult.NOT_PERFORMED;
                                qITestResult2.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                                qITestResult4.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                                qITestResult4.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            }

                            // Sub-results 1 and 4 are only added when at least five renegotiation
                            // sequences were found.
                            qITest.AddTest(qITestResult1, true);
                            qITest.AddTest(qITestResult4, true);
                        }
                        else
                        {
                            // With fewer than five sequences, End_Power_Transfer messages in the
                            // chosen group are counted instead. More than four fails the sequence
                            // check; otherwise it is NOT_PERFORMED.
                            var ACKforATN_seenonandafterpkt11 = qiMessages.FindAll(x => x.msgType == AppFrameWork.MsgType.End_Power_Transfer);
                            if (ACKforATN_seenonandafterpkt11.Count > 4)
                            {
                                qITestResult2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                qITestResult2.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                            }
                            else
                            {
                                qITestResult2.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                                qITestResult2.UpdateTestDesc("Tester failed to send NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");
                            }
                        }
                        // The sequence check is added in both branches, after every other
                        // sub-result.
                        qITest.AddTest(qITestResult2, true);
                    }
                    else
                    {
                        // The power transfer phase was found but no Digital Ping preceded it, so
                        // nothing beyond sub-result 1 is evaluated.
                        qITestResult.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                        qITest.AddTest(qITestResult, true);
                    }
                }
                else
                {
                    // Without a power transfer phase no later check is attempted, and sub-result 1
                    // carries the only outcome.
                    qITestResult.UpdateTestDesc("Tester unable to send Sequence of data Packets, Verify the setup and re run.");
                    qITestResult.UpdateTestResult(AppFrameWork.TestResult.NOT_PERFORMED);
                    qITest.AddTest(qITestResult, true);
                }
            }
            catch (Exception ex)
            {
                // The log entry is prefixed with the test id. Sub-results added before the
                // exception remain on qITest with whatever state they had reached.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Supplies the expected-message list used by the wait in ExecuteTestcase. It expects
        /// Start_Negotiation first and then SRQ_fsk, each with the text shown when the message is
        /// or is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The Start_Negotiation element carries the status texts shown to the user while the
            // wait in ExecuteTestcase checks whether the BSUT has entered negotiation.
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(AppFrameWork.MsgType.Start_Negotiation, false, 1, AppFrameWork.MsgDecodedEnum.SRQ_Fsk_Dec_ErrorCodesEnum_2128);
            statusMessageElement1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            statusMessageElement1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);

            // The SRQ_fsk element tells the user whether the tester has sent its SRQ data packet
            // yet.
            StatusMessageElement statusMessageElement2 = new StatusMessageElement(AppFrameWork.MsgType.SRQ_fsk, false, 2, AppFrameWork.MsgDecodedEnum.SRQ_Fsk_Dec_ErrorCodesEnum_2128);
            statusMessageElement2.strReceivedExpData = "Tester sent SRQ data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement2);
            // The list order matches the order in which the messages are expected during
            // negotiation.
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
