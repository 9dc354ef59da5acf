/*
 * Two near-identical test cases drive a Qi tester through one capture run and then grade what was
 * captured. ExecuteTestcase starts the tester service and, only when the test is selected, loads
 * the payload for its enum entry and starts the test on a TPR_1D coil. It then prompts the
 * operator to adjust and place coils, waits for the status messages built by AddStatusMsgs, and
 * stores the captured messages in a QIvalidationhelper. ValidateTest later reads the first stored
 * helper and attaches sub-results to the test result object: power transfer phase present,
 * proprietary packet sent, then four passes over the restart, signal strength and proprietary
 * sequence and the response to each proprietary packet. The classes differ only in the proprietary
 * message type they look for and their labels, and ExecuteTestcase must run on the same instance
 * before ValidateTest or the helper list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case for the TEST_PTX_CPX_POW_S11_DTL_026 entry; it looks for MsgType.PropDefinedPkt as
    /// the proprietary packet, and its three fields below are the only state shared between
    /// ExecuteTestcase and ValidateTest.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_026 : iTestCase
    {
        #region PROPERTIES
        /// <summary>
        /// Supplies the TestId and TestResultObject that both ExecuteTestcase and ValidateTest
        /// dereference, so it must be set before either is called.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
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
        /// Starts out as the object returned by GetTesterCommCfgObject in the constructor; the
        /// setter lets the caller replace it before execution.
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
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected execution appends one helper; ValidateTest only reads index 0, so a second
        /// run on the same instance adds an entry that is never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Both the comm object and an empty helper list are ready after construction, so
        /// ValidateTest can safely check Count even if ExecuteTestcase never ran.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_026()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion
        #region EXECUTE TESTCASE
        /// <summary>This Function is construct the packet and communicate with tester based on selected option. This trigger the QI tester to communicate with DUT</summary>
        /// <returns>Returns the boolean val</returns>
        public bool ExecuteTestcase()
        {
            // status is not assigned again below, so this method returns false on every path; the
            // outcome is carried by the captured messages, not this flag.
            bool status = false;
            // The service is started before the selection check, so unselected tests still start
            // and stop it; the Stop_Service call at the end pairs with this one on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, 223); //Start_Service
            // When the test is not selected nothing is captured and no helper is added, which
            // makes ValidateTest take its FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The empty list created on the previous line is replaced by the payload derived
                // from this class's enum entry.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_S11_DTL_026);
                CoilType coilType = CoilType.TPR_1D;
                // coilType set just above is passed here and again when the helper is built, so
                // the started test and the stored capture share the same coil type.
                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.SecionIDAll, true, true, payload, false, -1, true, 0, false);
                // The first operator prompt names CoilType.small for adjustment, while the
                // placement prompt after it uses the TPR_1D coil chosen above.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.small, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coilType, true, true, false);
                // Blocks until the messages described by AddStatusMsgs arrive or the two-minute
                // delay from the timing parameters passes; the captured list is then read by
                // Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the captured messages with anyTestPhase and the coil type; this is the
                // entry ValidateTest later reads as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.anyTestPhase, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null); //Stop_Service
            return status;
        }

        #endregion
        #region VALIDATE TESTCASE
        /// <summary>This Function validates the captured messages of the test case</summary>
        /// <returns>Returns the boolean val</returns>
        public bool ValidateTest()
        {
            bool status = false;
            // An empty list means ExecuteTestcase did not run or the test was not selected, so the
            // whole case is failed with a setup message instead of being graded.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds sub-results to TestResultObject and returns its own flag,
                // which stays false on every path.
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result the object holds after the sub-results were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        /// <summary>This Function validates the captured messages and
        ///  adds the sub test results</summary>
        /// <returns>Returns the boolean val</returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // i is never assigned after this, so false is returned whether the sub-tests pass or
            // fail; the verdicts are the sub-results added to qITest.
            bool i = false;
            try
            {
                // All four sub-results are created up front with indices 1 to 4, but only those
                // reached by the checks below are added to qITest.
                QiDataResultsModel.QITestResult qITestSub1 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult qITestSub2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Proprietary 0x29 Packet", 2);
                QiDataResultsModel.QITestResult qITestSub3 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QiDataResultsModel.QITestResult qITestSub4 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x29 Packet", 4);

                //First Validation Sub
                QIPhaseControl qiPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // Without a power transfer phase only sub-test 1 is recorded, as FAIL, and
                // sub-tests 2 to 4 are skipped entirely.
                if (qiPhaseControl != null)
                {
                    qITestSub1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestSub1);

                    //Second Validation Sub
                    QIMsg sentHostPCK = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl, MsgType.PropDefinedPkt);
                    if (sentHostPCK != null)
                    {
                        qITestSub2.UpdateTestResult(TestResult.PASS);
                        qITestSub2.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(sentHostPCK.dStartTime, Units.MILLI));
                        // Links the sub-result to the packet's global index and its start and stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub2, sentHostPCK.GlobalPktIndex, sentHostPCK.dStartTime, sentHostPCK.dStopTime);
                        qITest.AddTest(qITestSub2);
                        //Third Validation Sub
                        List<MsgType> msgTypes = new List<MsgType>
                        {
                            (MsgType)MsgDecodedEnum.V_1_3_Mode_Based_Restart,MsgType.SigStrngthPkt,MsgType.PropDefinedPkt,
                        };

                        // Filled through the out argument on every loop pass and read after the
                        // sequence check, so it always reflects the latest search.
                        List<MsgType> outmsgcheck = null;
                        // Four passes, with i1 passed as the occurrence index; each pass adds one
                        // sequence result and one response result, so up to eight entries follow
                        // sub-tests 1 and 2.
                        for (int i1 = 0; i1 < 4; i1++)
                        {
                            // The helper is asked for the expected three-type sequence at
                            // occurrence i1; the result may be null, which the null-conditional
                            // check below handles.
                            List<QIMsg> inqimsg = ObjComm.objhelper.GetQImsgSequencefromList(qiPhaseControl.qIMsgs, msgTypes, out outmsgcheck, i1);
                            // A fresh object per pass gives each occurrence its own sequence entry
                            // instead of rewriting one shared result.
                            qITestSub3 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                            // Only a match of all three types counts; a null or shorter result
                            // goes to the else branch, which names the pass, e.g. i1 = 0 gives
                            // "for 1 time.".
                            if (inqimsg?.Count == msgTypes.Count)
                            {
                                // The restart packet must carry mode option 0, reported as RP/0;
                                // any other decoded value is reported in the FAIL description.
                                if (inqimsg[0].msgType == (MsgType)MsgDecodedEnum.V_1_3_Mode_Based_Restart)
                                {
                                    var inqimsgitm = ObjComm.objhelper.GetQIdecodedElement(inqimsg[0].iMsgElements, MsgDecodedEnum.V_1_3_Restart_ModeOption);
                                    if (inqimsgitm.ParamValue == 0)
                                    {
                                        qITestSub3.UpdateTestResult(TestResult.PASS);
                                        qITestSub3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(inqimsg.First().dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub3, inqimsg.First().GlobalPktIndex, inqimsg.First().dStartTime, inqimsg.First().dStopTime);
                                    }
                                    else
                                    {
                                        qITestSub3.UpdateTestResult(TestResult.FAIL);
                                        qITestSub3.UpdateTestDesc("Tester sent RP/" + inqimsgitm.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(inqimsg.First().dStartTime, Units.MILLI));
                                    }

                                }
                                // Updates the sequence result again from outmsgcheck regardless of
                                // the restart check above: more than one entry is treated as a
                                // failed sequence, otherwise PASS with the first packet's timing.
                                if (outmsgcheck.Count > 1)
                                {
                                    qITestSub3.UpdateTestResult(TestResult.FAIL);
                                    qITestSub3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else
                                {
                                    qITestSub3.UpdateTestResult(TestResult.PASS);
                                    qITestSub3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(inqimsg.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub3, inqimsg.First().GlobalPktIndex, inqimsg.First().dStartTime, inqimsg.First().dStopTime);
                                }
                                //Fourth Validation Sub
                                var temp = inqimsg.Find(x => x.msgType == MsgType.PropDefinedPkt);
                                // temp is the proprietary packet inside the matched sequence;
                                // without it this pass adds no new response result.
                                if (temp != null)
                                {
                                    // Looks up, among all phase messages, the response that
                                    // followed this proprietary packet.
                                    var inqimsgitm = ObjComm.objhelper.GetQImessageResponse(qiPhaseControl.qIMsgs, temp, MsgDecodedEnum.bReserved21_28);
                                    // A new response result per pass, so each occurrence's ACK or
                                    // NAK is reported separately.
                                    qITestSub4 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x29 Packet", 4);
                                    if (inqimsgitm != null)
                                    {
                                        // ACK or NAK combined with ReservedAckNakMsgType5 passes;
                                        // the Pkt2 variants give NotTested; any other response
                                        // type leaves the result as it was, though the description
                                        // and timing are still recorded.
                                        if (inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.NAK) || inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.ACK))
                                            qITestSub4.UpdateTestResult(TestResult.PASS);
                                        else if (inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.NAKPkt2) || inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.ACKPkt2))
                                            qITestSub4.UpdateTestResult(TestResult.NotTested);
                                        // The description names the response message type and its
                                        // start time.
                                        qITestSub4.UpdateTestDesc("BSUT generated " + inqimsgitm.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(inqimsgitm.dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub4, inqimsgitm.GlobalPktIndex, inqimsgitm.dStartTime, inqimsgitm.dStopTime);
                                    }
                                    else
                                    {
                                        // A missing response fails this occurrence, timed at the
                                        // proprietary packet rather than a response.
                                        qITestSub4.UpdateTestResult(TestResult.FAIL);
                                        qITestSub4.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(temp.dStartTime, Units.MILLI));
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the sequence search returned null or fewer than
                                // three messages.
                                qITestSub3.UpdateTestResult(TestResult.FAIL);
                                qITestSub3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i1 + 1).ToString() + " time.");
                            }
                            // Both results are added on every pass, including passes where the
                            // sequence was not matched.
                            qITest.AddTest(qITestSub3);
                            qITest.AddTest(qITestSub4);
                        }
                    }
                    else
                    {
                        // With no proprietary packet only sub-tests 1 and 2 are recorded and the
                        // sequence loop is skipped.
                        qITestSub2.UpdateTestResult(TestResult.FAIL);
                        qITestSub2.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(qITestSub2);
                    }

                }
                else
                {
                    // This is the only entry recorded when the phase lookup returns null.
                    qITestSub1.UpdateTestResult(TestResult.FAIL);
                    qITestSub1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITestSub1);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged with the TestId; sub-results already added to qITest
                // before the throw stay attached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return i;
        }
        #endregion
        #region STATUS_MSG
        /// <summary>
        /// Builds the two messages ExecuteTestcase waits for: the signal strength packet as item 1
        /// and the proprietary packet as item 2, each with operator text for received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> m_Status_element = new List<StatusMessageElement>();
            // The not-received text asks the operator to adjust the coil, matching the coil
            // prompts issued just before the wait.
            m_Status_element.Add(new StatusMessageElement(MsgType.SigStrngthPkt, false, 1, MsgDecodedEnum.bReserved21_28, null)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });
            // Must use the same proprietary type that ValidateTest searches for, otherwise the
            // wait and the grading would track different packets.
            m_Status_element.Add(new StatusMessageElement(MsgType.PropDefinedPkt, false, 2, MsgDecodedEnum.bReserved21_28, null)
            {
                strReceivedExpData = "Tester sent Prop 0x29 data packet.",
                strNotreceivedExpData = "Tester yet to send Prop 0x29, please adjust the coil!"
            });
            return new StatusMessage(m_Status_element, 2);
        }
        #endregion
    }
    /// <summary>
    /// Test case for the TEST_PTX_CPX_POW_S11_DTL_027 entry; it follows DTL_026 step for step but
    /// uses MsgType.V_1_3_PropDefinedPkt2 as the proprietary packet everywhere.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_027 : iTestCase
    {
        #region PROPERTIES
        /// <summary>
        /// Needed before ExecuteTestcase and ValidateTest, which both read TestId and
        /// TestResultObject from it.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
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
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled only by ExecuteTestcase on this instance; ValidateTest grades just the first
        /// entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Prepares the comm object and an empty helper list so ValidateTest can run its Count
        /// check even without an execution.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_027()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion
        #region EXECUTE TESTCASE
        /// <summary>This Function is construct the packet and communicate with tester based on selected option. This trigger the QI tester to communicate with DUT</summary>
        /// <returns>Returns the boolean val</returns>
        public bool ExecuteTestcase()
        {
            // Never reassigned, so this method returns false on every path.
            bool status = false;
            // Started before the selection check and stopped at the end on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, 223); //Start_Service
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The payload comes from the DTL_027 enum entry, which is what distinguishes this
                // run from DTL_026 on the tester side.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_S11_DTL_027);
                CoilType coilType = CoilType.TPR_1D;
                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.SecionIDAll, true, true, payload, false, -1, true, 0, false);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.small, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coilType, true, true, false);
                // Waits for the signal strength and V_1_3_PropDefinedPkt2 messages defined in this
                // class's AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored with the same TPR_1D coil type used to start the test.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.anyTestPhase, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null); //Stop_Service
            return status;
        }

        #endregion
        #region VALIDATE TESTCASE
        /// <summary>This Function validates the captured messages of the test case</summary>
        /// <returns>Returns the boolean val</returns>
        public bool ValidateTest()
        {
            bool status = false;
            // Without a stored helper the case fails with the setup message instead of being
            // graded.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        /// <summary>This Function validates the captured messages and
        ///  adds the sub test results</summary>
        /// <returns>Returns the boolean val</returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never assigned after this, so the overload returns false regardless of the
            // sub-results.
            bool i = false;
            try
            {
                QiDataResultsModel.QITestResult qITestSub1 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult qITestSub2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Proprietary 0x38 Packet", 2);
                QiDataResultsModel.QITestResult qITestSub3 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Inserted Packet 0x38 sequence", 3);
                QiDataResultsModel.QITestResult qITestSub4 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x38 Packet", 4);

                //First Validation Sub
                QIPhaseControl qiPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (qiPhaseControl != null)
                {
                    qITestSub1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestSub1);

                    //Second Validation Sub
                    QIMsg sentHostPCK = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl, MsgType.V_1_3_PropDefinedPkt2);
                    if (sentHostPCK != null)
                    {
                        qITestSub2.UpdateTestResult(TestResult.PASS);
                        qITestSub2.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(sentHostPCK.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub2, sentHostPCK.GlobalPktIndex, sentHostPCK.dStartTime, sentHostPCK.dStopTime);
                        qITest.AddTest(qITestSub2);
                        //Third Validation Sub
                        List<MsgType> msgTypes = new List<MsgType>
                        {
                            (MsgType)MsgDecodedEnum.V_1_3_Mode_Based_Restart,MsgType.SigStrngthPkt,MsgType.V_1_3_PropDefinedPkt2,
                        };

                        // Filled by each sequence search and checked after the restart-option test
                        // on the same pass.
                        List<MsgType> outmsgcheck = null;
                        // Four occurrence passes, each adding one sequence result and one response
                        // result after sub-tests 1 and 2.
                        for (int i1 = 0; i1 < 4; i1++)
                        {
                            // The expected sequence here ends with V_1_3_PropDefinedPkt2, so a
                            // PropDefinedPkt in that position does not match.
                            List<QIMsg> inqimsg = ObjComm.objhelper.GetQImsgSequencefromList(qiPhaseControl.qIMsgs, msgTypes, out outmsgcheck, i1);
                            qITestSub3 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Inserted Packet 0x38 sequence", 3);
                            // A null or short result fails the pass and names it, e.g. i1 = 3
                            // gives "for 4 time.".
                            if (inqimsg?.Count == msgTypes.Count)
                            {
                                if (inqimsg[0].msgType == (MsgType)MsgDecodedEnum.V_1_3_Mode_Based_Restart)
                                {
                                    var inqimsgitm = ObjComm.objhelper.GetQIdecodedElement(inqimsg[0].iMsgElements, MsgDecodedEnum.V_1_3_Restart_ModeOption);
                                    // Mode option 0 is reported as RP/0; another value is reported
                                    // by its decoded value.
                                    if (inqimsgitm.ParamValue == 0)
                                    {
                                        qITestSub3.UpdateTestResult(TestResult.PASS);
                                        qITestSub3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(inqimsg.First().dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub3, inqimsg.First().GlobalPktIndex, inqimsg.First().dStartTime, inqimsg.First().dStopTime);
                                    }
                                    else
                                    {
                                        qITestSub3.UpdateTestResult(TestResult.FAIL);
                                        qITestSub3.UpdateTestDesc("Tester sent RP/" + inqimsgitm.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(inqimsg.First().dStartTime, Units.MILLI));
                                    }

                                }
                                // The sequence result is updated again here from outmsgcheck,
                                // after the restart check above.
                                if (outmsgcheck.Count > 1)
                                {
                                    qITestSub3.UpdateTestResult(TestResult.FAIL);
                                    qITestSub3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else
                                {
                                    qITestSub3.UpdateTestResult(TestResult.PASS);
                                    qITestSub3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(inqimsg.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub3, inqimsg.First().GlobalPktIndex, inqimsg.First().dStartTime, inqimsg.First().dStopTime);
                                }
                                //Fourth Validation Sub
                                var temp = inqimsg.Find(x => x.msgType == MsgType.V_1_3_PropDefinedPkt2);
                                // temp is the V_1_3_PropDefinedPkt2 packet inside the matched
                                // sequence; its absence means no new response result this pass.
                                if (temp != null)
                                {
                                    // Looks for the response to this packet among all power
                                    // transfer phase messages.
                                    var inqimsgitm = ObjComm.objhelper.GetQImessageResponse(qiPhaseControl.qIMsgs, temp, MsgDecodedEnum.bReserved21_28);
                                    qITestSub4 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x38 Packet", 4);
                                    if (inqimsgitm != null)
                                    {
                                        // Same grading as DTL_026: ACK or NAK with
                                        // ReservedAckNakMsgType5 passes, Pkt2 variants give
                                        // NotTested, other types keep the prior result.
                                        if (inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.NAK) || inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.ACK))
                                            qITestSub4.UpdateTestResult(TestResult.PASS);
                                        else if (inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.NAKPkt2) || inqimsgitm.msgType == ((MsgType)MsgDecodedEnum.ReservedAckNakMsgType5 | MsgType.ACKPkt2))
                                            qITestSub4.UpdateTestResult(TestResult.NotTested);
                                        qITestSub4.UpdateTestDesc("BSUT generated " + inqimsgitm.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(inqimsgitm.dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSub4, inqimsgitm.GlobalPktIndex, inqimsgitm.dStartTime, inqimsgitm.dStopTime);
                                    }
                                    else
                                    {
                                        // No response fails the occurrence and reports the
                                        // proprietary packet's start time.
                                        qITestSub4.UpdateTestResult(TestResult.FAIL);
                                        qITestSub4.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(temp.dStartTime, Units.MILLI));
                                    }
                                }
                            }
                            else
                            {
                                qITestSub3.UpdateTestResult(TestResult.FAIL);
                                qITestSub3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i1 + 1).ToString() + " time.");
                            }
                            // Added on every pass, matched or not.
                            qITest.AddTest(qITestSub3);
                            qITest.AddTest(qITestSub4);
                        }
                    }
                    else
                    {
                        // Only sub-tests 1 and 2 are recorded when the proprietary packet is
                        // missing.
                        qITestSub2.UpdateTestResult(TestResult.FAIL);
                        qITestSub2.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(qITestSub2);
                    }

                }
                else
                {
                    qITestSub1.UpdateTestResult(TestResult.FAIL);
                    qITestSub1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITestSub1);
                }
            }
            catch (System.Exception ex)
            {
                // Logs the exception with the TestId; sub-results added before it remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return i;
        }
        #endregion
        #region STATUS_MSG
        /// <summary>
        /// Same two-item status list as DTL_026, with the proprietary item switched to
        /// V_1_3_PropDefinedPkt2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> m_Status_element = new List<StatusMessageElement>();
            m_Status_element.Add(new StatusMessageElement(MsgType.SigStrngthPkt, false, 1, MsgDecodedEnum.bReserved21_28, null)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });
            // Must match the type ValidateTest searches for, so the wait ends on the same packet
            // that is later graded.
            m_Status_element.Add(new StatusMessageElement(MsgType.V_1_3_PropDefinedPkt2, false, 2, MsgDecodedEnum.bReserved21_28, null)
            {
                strReceivedExpData = "Tester sent Prop 0x38 data packet.",
                strNotreceivedExpData = "Tester yet to send Prop 0x38, please adjust the coil!"
            });
            return new StatusMessage(m_Status_element, 2);
        }
        #endregion
    }
}
