/*
 * Runs and grades a compliance test in which the tester, on the CPX coil, inserts a proprietary
 * 0x78 packet during power transfer, and the BSUT's reply to it is judged. ExecuteTestcase drives
 * the capture. It starts the service, sets up the run with the decoded packet list, prompts the
 * operator through coil selection, waits for the expected messages and stores the capture as a
 * QIvalidationhelper. ValidateTest takes the first stored helper and adds numbered sub-results for
 * the power transfer phase, the 0x78 packet, four checks of the RP, CE, PROP sequence, and the
 * response to the packet. The capture must run before validation, which reads only what was
 * stored.
 */
#region [ NameSpaces Declarations ]

using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;

using QiDataResultsModel;
using static AppFrameWork.AdditionalTestcasesEnum_V_1_3;

#endregion

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before either ExecuteTestcase or ValidateTest runs, since both
    /// read its TestId and TestResultObject.
    /// </summary>
    internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_031 : iTestCase
    {
        #region [ Private Declarations ]

        /// <summary>
        /// Communication object obtained from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor; capture calls and message lookups all go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured runs appended by ExecuteTestcase; only the entry at index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region [ Public Declarations ]
        /// <summary>
        ///  This is used to get/set testcase details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// Get and Set the value of the communication object with FW
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// holds the list of validation helper object
        /// And it provides the information all the received message for a testcase's validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        #endregion

        #region [ Constructor ]
        /// <summary>
        /// An empty capture list at construction makes validation without a prior capture report
        /// not completed.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_031()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region [ Public Methods ]

        /// <summary>
        /// Drives the capture on the tester; the outcome is left in qIvalidationhelpers for
        /// ValidateTest, not in the returned value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool i = false;

            // Started before the selection check and stopped at the end, so the service is opened
            // and closed even for an unselected test.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test captures nothing, which later makes ValidateTest mark it not
            // completed.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> PacketList = new List<byte>();
                // Decodes this test's packet enum into the bytes sent to the tester; the result
                // replaces the empty list created just above.
                PacketList = ObjComm.EnumDecodeV_1_3(TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_031_Listofpackets, -1);
                CoilType coil = CoilType.CPX;
                // Starts the run on the CPX coil with the decoded packets, under the alternative
                // power transfer protocols section.
                ObjComm.StartTestCase_V_1_3(3, coil, SectionID._8_4_1_Alternative_Power_Transfer_Protocols,
                                                        true, true, PacketList, false, -1, true);
                // The coil-selection prompt (passing A5) comes before the communications
                // confirmation on the CPX coil, and both come before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.TestAction_SelectCoil, CoilType.A5, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.TestAction_CommunicationsIsOk, coil, true, true, false);
                // Waits, bounded by the two-minute timing parameter, for the messages named in
                // AddStatusMsgs, whose texts keep the operator informed.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Keeps the captured messages with the communication-established subtest tag and
                // the coil for later validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Seq19_CommunicationEstablished, coil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return i;
        }

        /// <summary>
        /// Grades the first stored capture through the detailed overload and passes on its return
        /// value.
        /// </summary>
        public bool ValidateTest()
        {
            bool i = false;
            // No stored capture means the run did not happen, for example when the test was not
            // selected.
            if (qIvalidationhelpers.Count > 0)
            {
                i = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current result once the sub-results have been
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestCase_Not_Completed);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return i;
        }

        /// <summary>
        /// Sub-results are gated in order: without a power transfer phase only result 1 is added,
        /// and without a 0x78 packet it stops after result 2. Any exception is logged and leaves
        /// only the sub-results added so far, for instance when a lookup returns null and a member
        /// of it is read.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool i = false;
            try
            {
                // Result objects are created before the checks; the sequence and response ones are
                // created again on each loop pass.
                QITestResult qITestResult = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult qITestResult1 = new QITestResult("TD_8_4_3 : Verify Proprietary 0x78 Packet", 2);
                QITestResult qITestResult2 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult qITestResult3 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x78 Packet", 4);
                // Finds the power transfer phase among the captured phases, passing
                // CHARACTERISTIC_INFORMATION as the message type; a null result means the phase
                // was never reached.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CHARACTERISTIC_INFORMATION);

                if (qIphase != null)
                {
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult);

                    // Searches that phase for the 0x78 packet; when present, its index and timing
                    // are mapped onto result 2.
                    QIMsg PktMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.PROP_0x78, 1);
                    if (PktMessage != null)
                    {
                        qITestResult1.UpdateTestResult(TestResult.PASS);
                        qITestResult1.UpdateTestDesc("Tester sent Proprietary packet at " + PktMessage.dStartTime.FormatTime(Units.MILLI));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, PktMessage.GlobalPktIndex, PktMessage.dStartTime, PktMessage.dStopTime);
                        qITest.AddTest(qITestResult1);

                        // Required order of the inserted sequence: RP response, Control Error,
                        // then the 0x78 packet, as in the RP/0 CE PROP descriptions.
                        List<MsgType> lstTypes = new List<MsgType>() { MsgType.PROP_PROT_RESP_TYPE9, MsgType.Control_Error, MsgType.PROP_0x78 };
                        List<MsgType> missingmsgs;

                        // Four passes, each adding a sequence result and a response result, give
                        // eight entries after results 1 and 2.
                        for (int i1 = 0; i1 < 4; i1++)
                        {
                            // Returns the matched messages and fills missingmsgs with the types
                            // not found; the pass number is handed to the helper on each pass.
                            var seqmessages = ObjComm.objhelper.GetQImsgSequencefromList(qIphase.qIMsgs, lstTypes, out missingmsgs, i1, true);
                            // Recreated on each pass so that each added entry holds only that
                            // pass's outcome.
                            qITestResult2 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                            // With the null-conditional, a null return never equals 3, so a
                            // missing sequence falls to the not-completed branch.
                            if (seqmessages?.Count == lstTypes.Count())
                            {
                                if (seqmessages[0].msgType == MsgType.PROP_PROT_RESP_TYPE9)
                                {
                                    QIMsgElement resp = ObjComm.objhelper.GetQIdecodedElement(seqmessages[0].iMsgElements, MsgDecodedEnum.Ping_Response_Proprietary_RP);
                                    // RP 0 passes; any other value sets not completed and puts the
                                    // decoded value into the description.
                                    if (resp.ParamValue == 0)
                                    {
                                        qITestResult2.UpdateTestResult(TestResult.PASS);
                                        qITestResult2.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + seqmessages.First().dStartTime.FormatTime(Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, seqmessages.First().GlobalPktIndex, seqmessages.First().dStartTime, seqmessages.First().dStopTime);
                                    }
                                    else
                                    {
                                        qITestResult2.UpdateTestResult(TestResult.TestCase_Not_Completed);
                                        qITestResult2.UpdateTestDesc("Tester sent RP/" + resp.DecodedVal + " in the sequence, at " + seqmessages.First().dStartTime.FormatTime(Units.MILLI));
                                    }
                                }

                                // This check runs after the RP check. More than one missing type
                                // gives not completed; none or one missing gives passed unless
                                // the RP value was not 0.
                                if (missingmsgs.Count > 1)
                                {
                                    qITestResult2.UpdateTestResult(TestResult.TestCase_Not_Completed);
                                    qITestResult2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else if (qITestResult2.TestResult != TestResult.TestCase_Not_Completed)
                                {
                                    // Worked case: RP 0 with no missing types passes twice, and
                                    // this branch overwrites the RP/0 text with the sequence text.
                                    // A nonzero RP leaves not completed set, so this branch is
                                    // skipped and the RP text remains.
                                    qITestResult2.UpdateTestResult(TestResult.PASS);
                                    qITestResult2.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + seqmessages.First().dStartTime.FormatTime(Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, seqmessages.First().GlobalPktIndex, seqmessages.First().dStartTime, seqmessages.First().dStopTime);
                                }

                                // Finds the 0x78 packet in the matched sequence; the response is
                                // graded only when it is present.
                                QIMsg qIMsg = seqmessages.Find(x => x.msgType == MsgType.PROP_0x78);
                                if (qIMsg != null)
                                {
                                    // Searches all messages of the phase for the BSUT's reply to
                                    // the packet, keyed by the proprietary response PTID element.
                                    QIMsg qIResp = ObjComm.objhelper.GetQImessageResponse(qIphase.qIMsgs, qIMsg, MsgDecodedEnum.Proprietary_Response_Type_2_PTID);
                                    qITestResult3 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x78 Packet", 4);
                                    if (qIResp != null)
                                    {
                                        // Types 4 and 2 pass and types 3 and 1 fail; other
                                        // response types leave the result as created, while the
                                        // description and timing are still written.
                                        if (qIResp.msgType == MsgType.PROP_PROT_RESP_TYPE4 || qIResp.msgType == MsgType.PROP_PROT_RESP_TYPE2)
                                            qITestResult3.UpdateTestResult(TestResult.PASS);
                                        else if (qIResp.msgType == MsgType.PROP_PROT_RESP_TYPE3 || qIResp.msgType == MsgType.PROP_PROT_RESP_TYPE1)
                                            qITestResult3.UpdateTestResult(TestResult.FAIL);

                                        qITestResult3.UpdateTestDesc("BSUT generated " + qIResp.msgType.ToString() + " response for PROP packet at " + qIResp.dStartTime.FormatTime(Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, qIResp.GlobalPktIndex, qIResp.dStartTime, qIResp.dStopTime);
                                    }
                                    else
                                    {
                                        qITestResult3.UpdateTestResult(TestResult.TestCase_Not_Completed);
                                        qITestResult3.UpdateTestDesc("No Response is observed for PROP packet at " + qIMsg.dStartTime.FormatTime(Units.MILLI));
                                    }
                                }
                            }
                            else
                            {
                                // Worked case: on the last pass i1 is 3, so the description ends
                                // with "for 4 time.".
                                qITestResult2.UpdateTestResult(TestResult.TestCase_Not_Completed);
                                qITestResult2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i1 + 1).ToString() + " time.");
                            }
                            // Both results are added on every pass regardless of which branch ran.
                            qITest.AddTest(qITestResult2);
                            qITest.AddTest(qITestResult3);
                        }
                    }
                    else
                    {
                        qITestResult1.UpdateTestResult(TestResult.TestCase_Not_Completed);
                        qITestResult1.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(qITestResult1);
                    }
                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.TestCase_Not_Completed);
                    qITestResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITestResult);
                }


            }
            catch (Exception e)
            {
                // Writes the test ID and exception to the debug log, after which the method
                // returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }
            return i;
        }
        /// <summary>
        /// Builds the progress message passed to waitforvalidMsgs: Control Error is numbered 1 and
        /// the 0x78 packet is numbered 2, each with a received text and a not-yet-received text
        /// that asks the operator to adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stmsgs = new List<StatusMessageElement>();
            StatusMessageElement stmgselem = new StatusMessageElement(
                                                MsgType.Control_Error,
                                                false,
                                                1
                                                );
            stmgselem.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stmgselem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stmsgs.Add(stmgselem);

            StatusMessageElement stmgselem1 = new StatusMessageElement(
                                               MsgType.PROP_0x78,
                                               false,
                                               2
                                               );
            stmgselem1.strReceivedExpData = "Tester sent Prop 0x78 data packet.";
            stmgselem1.strNotreceivedExpData = "Tester yet to send Prop 0x78, please adjust the coil!";
            stmsgs.Add(stmgselem1);

            // The 2 given here equals the number of elements added above.
            StatusMessage st = new StatusMessage(stmsgs, 2);
            return st;
        }

        #endregion
    }
}
