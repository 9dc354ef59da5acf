/*
 * Runs one test case for an ADT/1o authentication data packet in the power transfer phase, then
 * grades the captured messages. ExecuteTestcase builds the packet data from UpdatePayload(23),
 * drives the coil steps, waits for the messages from AddStatusMsgs and stores one
 * QIvalidationhelper. ValidateSubTest grades the phase, the packet, and four RP/CE/ADT sequences
 * with their responses. A local rpFailed flag records the RP grade of each sequence.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case whose Execute, Validate and status-message steps all target the ADT/1o packet
    /// type.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_010 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the UpdatePayload result; it is rewritten on every run of ExecuteTestcase.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // Paired with Stop_Service after the selection check, which runs on both paths.
            ObjComm.Start_Service(base.testCase.TestId, null, false, 223);
            if (base.testCase.TestResultObject.m_IsSelected)
            {
                // Values starts with the same value passed to UpdatePayload, followed by the
                // returned payload bytes; this list is the data given to StartTestCase_V_1_3.
                payload = ObjComm.objhelper.UpdatePayload(23);
                List<byte> Values = new List<byte> { 23 };
                Values.AddRange(payload);
                CoilType coilName1 = CoilType.LoadedCoil;
                ObjComm.StartTestCase_V_1_3(3, coilName1, SectionID._3_ADT__Authentication_Msg, true, true, Values, false, -1, true, 0, false, false);
                // The unloaded coil step comes before the load insertion on the loaded coil.
                ObjComm.Pol_UserInteractions(TestAction.BringCoilInProximity, CoilType.UnLoadedCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.InsertLoadForBsut, coilName1, true, true, false);
                // Waits up to the two-minute timing parameter for the message types that
                // AddStatusMsgs lists.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The only place a helper is added; ValidateTest uses element 0 and falls back to
                // a UI grade when none exists.
                base.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coilName1));
            }
            ObjComm.Stop_Service(base.testCase.TestId);
            return flag;
        }
        public override bool ValidateTest()
        {
            bool flag = false;
            if (base.qIvalidationhelpers.Count > 0)
            {
                // Rows from ValidateSubTest are added straight onto the case's own result object.
                flag = ValidateSubTest(base.testCase.TestResultObject, base.qIvalidationhelpers[0]);
                // Re-applies the result value already held once the rows are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                base.testCase.TestResultObject.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                base.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QITestResult Test1_Phase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult Test2_Packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/1o Packet", 2);
                QITestResult Test3_sequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult Test4_response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/1o Packet", 4);

                // Searches for a power transfer phase holding an EPP-decoded ADT/1o message; null
                // adds only Test1, graded UI.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.GROUP_ADT_1o, -1, MsgDecodedEnum.EPP_MSG);
                if (qIPhase != null)
                {
                    // The phase returned here replaces the one just found for every later lookup.
                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.GROUP_ADT_1o);   /*** Filtering the msgs from multiple PTP ***/
                    Test1_Phase.UpdateTestResult(TestResult.QCOMP_TPASS1);
                    qITest.AddTest(Test1_Phase);

                    QIMsg qIMsg_Exp_10 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.GROUP_ADT_1o);
                    if (qIMsg_Exp_10 != null)
                    {
                        Test2_Packet.UpdateTestResult(TestResult.QCOMP_TPASS1);
                        Test2_Packet.UpdateTestDesc("Tester sent ADT/1o packet at " + StaticHelpers.FormatTime(qIMsg_Exp_10.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test2_Packet, qIMsg_Exp_10.GlobalPktIndex, qIMsg_Exp_10.dStartTime, qIMsg_Exp_10.dStopTime);
                        qITest.AddTest(Test2_Packet);

                        // The sequence each occurrence must match, in order; a match returns
                        // exactly these three messages.
                        List<MsgType> expMsgs_toBeInserted = new List<MsgType> { MsgType.PT_RP, MsgType.GROUP_CE_01, MsgType.GROUP_ADT_1o };
                        List<MsgType> receivedmsgs = null;
                        // Four fixed passes, each with i as the occurrence index, each adding a
                        // sequence row and a response row, for 10 rows in all when the packet is
                        // present.
                        for (int i = 0; i < 4; i++)
                        {
                            // receivedmsgs is filled by this call and read only when the returned
                            // list has three messages.
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, expMsgs_toBeInserted, out receivedmsgs, i, true);

                            // New rows for each pass, labelled with the ordinal of i+1.
                            Test3_sequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + (i + 1).nthDescription() + " Inserted Packet sequence", 3);
                            Test4_response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + (i + 1).nthDescription() + " ADT/1o Packet", 4);

                            // A null list yields a null count, so it is graded as a failed
                            // sequence in the else branch.
                            if (qIMsgs?.Count == expMsgs_toBeInserted.Count)
                            {
                                // Starts false on every pass, so a bad RP in one sequence does not
                                // affect the next.
                                bool rpFailed = false;
                                if (qIMsgs[0].msgType == MsgType.PT_RP)
                                {
                                    // The RPP-decoded element supplies both the value that is
                                    // checked and the decoded text in the description.
                                    QIMsgElement qIMsg_RP = ObjComm.objhelper.GetQIdecodedElement(qIMsgs[0].iMsgElements, MsgDecodedEnum.RPP_MSG);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test3_sequence, qIMsgs[0].GlobalPktIndex, qIMsgs[0].dStartTime, qIMsgs[0].dStopTime);
                                    // A failing RP grade is kept; the receivedmsgs check after it
                                    // only replaces a passing grade or reports a bad order.
                                    if (qIMsg_RP.ParamValue == 0)
                                    {
                                        // ParamValue 0 passes and any other value grades UI and
                                        // sets rpFailed. For example, RP 3 leaves the row UI even
                                        // when the order below is correct.
                                        Test3_sequence.UpdateTestResult(TestResult.QCOMP_TPASS1);
                                        Test3_sequence.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                    }
                                    else
                                    {
                                        Test3_sequence.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                        Test3_sequence.UpdateTestDesc("Tester sent RP/" + qIMsg_RP.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                        rpFailed = true;
                                    }
                                }
                                // More than one entry in receivedmsgs means the order was broken;
                                // this grades UI even over a passing RP.
                                if (receivedmsgs.Count > 1)
                                {
                                    Test3_sequence.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                    Test3_sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1o");
                                }
                                else if (!rpFailed)
                                {
                                    // Reached with an unbroken order and RP not failed, which
                                    // includes a first message other than PT_RP.
                                    Test3_sequence.UpdateTestResult(TestResult.QCOMP_TPASS1);
                                    Test3_sequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/1o at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                    // Times the passing row to the first message of the sequence.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test3_sequence, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                }
                                // When the sequence holds no ADT/1o, Test4 keeps its constructed
                                // result and gets no description.
                                QIMsg _adt1o = qIMsgs.Find(x => x.msgType == MsgType.GROUP_ADT_1o);
                                if (_adt1o !=null)
                                {
                                    // Looks up the response in the full phase message list, using
                                    // the ADT/1o from this sequence.
                                    QIMsg qIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, _adt1o);
                                    if (qIMsgResponse != null)
                                    {
                                        // PACK or FOD_01 passes, FOD_05 or FOD_04 fails, and other
                                        // types leave Test4's result as constructed.
                                        if (qIMsgResponse.msgType == MsgType.GROUP_PACK || qIMsgResponse.msgType == MsgType.GROUP_FOD_01)
                                            Test4_response.UpdateTestResult(TestResult.QCOMP_TPASS1);
                                        else if (qIMsgResponse.msgType == MsgType.GROUP_FOD_05 || qIMsgResponse.msgType == MsgType.GROUP_FOD_04)
                                            Test4_response.UpdateTestResult(TestResult.FAIL);
                                        // The description and timing both use the response
                                        // message's own start time and index.
                                        Test4_response.UpdateTestDesc("BSUT generated " + qIMsgResponse.msgType.ToString() + " response for ADT/1o packet at" + StaticHelpers.FormatTime(qIMsgResponse.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test4_response, qIMsgResponse.GlobalPktIndex, qIMsgResponse.dStartTime, qIMsgResponse.dStopTime);
                                    }
                                    else
                                    {
                                        // A missing response grades Test4 UI and reports the
                                        // ADT/1o packet time instead.
                                        Test4_response.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                        Test4_response.UpdateTestDesc("No Response is observed for ADT packet at " + StaticHelpers.FormatTime(_adt1o.dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                // The else branch of the sequence check: both rows are graded UI
                                // and only Test3 gets a description.
                                Test3_sequence.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                                Test3_sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1o for " + (i + 1).nthDescription() + " time.");
                                Test4_response.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                            }
                            // Added on every pass, so the result always holds four sequence and
                            // response pairs once the packet was found.
                            qITest.AddTest(Test3_sequence);
                            qITest.AddTest(Test4_response);
                        }
                    }
                    else
                    {
                        // Missing packet: only Test1 and Test2 are added to the result.
                        Test2_Packet.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                        Test2_Packet.UpdateTestDesc("Tester unable to send ADT/1o data packet.");
                        qITest.AddTest(Test2_Packet);
                    }
                }
                else
                {
                    Test1_Phase.UpdateTestResult(TestResult.QC_TSTATUS_UI);
                    Test1_Phase.UpdateTestDesc("Tester unable to send ADT/1o data packet.");
                    qITest.AddTest(Test1_Phase);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test ID; rows already added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return flag;
        }

        /// <summary>
        /// Lists the two message types that ExecuteTestcase waits for, the allowed-power-level
        /// response and then ADT/1o, each with a received text and a not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement comm = new StatusMessageElement(MsgType.RES_AllowedPowerLevel_1p2To6p5W, false, 1, MsgDecodedEnum.EPP_MSG);
            comm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            comm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(comm);

            StatusMessageElement _adtOce = new StatusMessageElement(MsgType.GROUP_ADT_1o, false, 2, MsgDecodedEnum.EPP_MSG);
            _adtOce.strReceivedExpData = "Tester sent ADT/1o data packet.";
            _adtOce.strNotreceivedExpData = "Tester yet to send ADT/1o, please adjust the coil!";
            statusMessageElements.Add(_adtOce);

            // The list is passed together with the value 2 to build the StatusMessage.
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
