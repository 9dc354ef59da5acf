/*
 * Runs one wireless-charging compliance case on the tester and grades the captured log in four
 * steps, using the SRQ3 subtests and an SRQ/rp packet. ExecuteTestcase opens the service and, when
 * the case is selected, enables the decoded TD_8_4_48_SRQ_2_SEQUENCE codes plus two SRQ3 subtests.
 * It then starts monitoring and the test on a BAR|AFA coil, and waits with the prompts from
 * AddStatusMsgs before storing a QIvalidationhelper. ValidateTest grades the first stored helper:
 * it finds the power transfer window, groups renegotiations, checks the first End Negotiation
 * response, and counts ACKs and NAKs. testCase must be set first, and without a stored helper the
 * result is Could_Not_Test.
 */
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The public properties wrap the private fields with no checks, so callers can replace the
    /// config, the test case or the helper list between calls.
    /// </summary>
    class TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_003 : iTestCase
    {
        #region  Variables
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase appends one helper for each selected run, and ValidateTest uses only the
        /// first.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_003()
        {
            // This tester config serves service control, test start, waiting, and the objhelper
            // lookups in ValidateTest.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list lets ValidateTest detect, by a count of zero, that no capture was
            // stored.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Entry point
        /// <summary>
        /// retValue is never changed, so this method always returns false. Stop_Service runs
        /// whether the case is selected or not.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (byte)ObjComm.appControlCmdPriority.TestCaseInProgress);

            // An unselected case sends no traffic and stores no helper, so ValidateTest reports
            // Could_Not_Test.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstEnabledTestCases = new List<byte>();
                // The decoded codes replace the empty list above, and the SRQ3 subtest codes are
                // appended after them.
                lstEnabledTestCases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_48_SRQ_2_SEQUENCE, -1);
                lstEnabledTestCases.Add((byte)AppFrameWork.AdditionalSubtest.SRQ3_NACK_SRQ3_NACK);
                lstEnabledTestCases.Add((byte)AppFrameWork.AdditionalSubtest.SRQ3_NACK_SRQ3_EN_SRQ3_EN_SRQ3_EN_SRQ3_EN);
                // The same combined coil value goes to the start call, the StartTest action and
                // the validation helper.
                CoilType _coilType = CoilType.BAR | CoilType.AFA;
                ObjComm.StartTestCase_V_1_3(50, _coilType, SectionID.WIRELESS_CHARGING, true, true, lstEnabledTestCases, false, -1, true, 0, false, false, -1);
                // Monitoring is requested on the TX coil before the test is started on the
                // combined coil type.
                ObjComm.Pol_UserInteractions(TestAction.StartMonitoring, CoilType.TX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, _coilType, true, true, false);
                // Passes a fresh status list from AddStatusMsgs along with the 10 and 650
                // arguments and the firmware update count.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated messages with no compliance subtest; ValidateTest later reads
                // their phase control and message list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, _coilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retValue;
        }

        /// <summary>
        /// Only qIvalidationhelpers[0] is graded; an empty list gives Could_Not_Test with a setup
        /// hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The TestResult left on the object after the overload adds its steps is passed
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Could_Not_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }

        /// <summary>
        /// Adds step results to qITest according to how far the checks get. A missing phase adds
        /// only Step1. Fewer than five renegotiate groups add Step1 then Step3. Otherwise Step1,
        /// Step2, Step4 and Step3 are added in that order. The method returns false because
        /// retValue is never set.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                QiDataResultsModel.QITestResult testResult1 = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify Power Transfer Phase", (int)QiDataResultsModel.ComplianceTestIDEnum.Step1);
                QiDataResultsModel.QITestResult testResult2 = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify response for 1st inserted SRQ/en data packet", (int)QiDataResultsModel.ComplianceTestIDEnum.Step2);
                QiDataResultsModel.QITestResult testResult3 = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify Sequence of packets", (int)QiDataResultsModel.ComplianceTestIDEnum.Step3);
                QiDataResultsModel.QITestResult testResult4 = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify the response of SRQ/en from sequences", (int)QiDataResultsModel.ComplianceTestIDEnum.Step4);

                // ENHANCED and COMPATIBILITY_MODE relabel the four steps as TD_8_4_49 and keep the
                // same step IDs.
                if (QIHelper.QIAppmode == QIAppMode.ENHANCED || QIHelper.QIAppmode == QIAppMode.COMPATIBILITY_MODE)
                {
                    testResult1 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Power Transfer Phase", (int)QiDataResultsModel.ComplianceTestIDEnum.Step1);
                    testResult2 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify response for 1st inserted SRQ/en data packet", (int)QiDataResultsModel.ComplianceTestIDEnum.Step2);
                    testResult3 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Sequence of packets", (int)QiDataResultsModel.ComplianceTestIDEnum.Step3);
                    testResult4 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify the response of SRQ/en from sequences", (int)QiDataResultsModel.ComplianceTestIDEnum.Step4);
                }

                double starttime = 0;
                // Looks for a power transfer phase starting from index 0; null ends grading with
                // Step1 as Could_Not_Test.
                QIPhaseControl expectedQIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, default(MsgType));
                if (expectedQIPhase_PT != null)
                {
                    // The digital ping phase before the power transfer index supplies the window
                    // start: the start time of its first message.
                    QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.DigitalPingPhase, expectedQIPhase_PT.index);
                    if (qIPhase_PT != null)
                    {
                        List<QIMsg> lstQIMgsPT = null;
                        // If a DENEGOTIATION phase is found from the power transfer index on, its
                        // first message closes the window inclusively; otherwise the window is
                        // open-ended. Example: start 5.0 and end 40.0 keeps messages stamped from
                        // 5.0 to 40.0.
                        QIPhaseControl qIPhase_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DENEGOTIATION, expectedQIPhase_PT.index, 0, default(MsgType));
                        if (qIPhase_D != null)
                            lstQIMgsPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_D.qIMsgs.First().dStartTime);
                        else
                            lstQIMgsPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);
                        // Because lstQIMgsPT is an out argument, the list assigned by this helper
                        // replaces the window list above for all later steps.
                        ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out lstQIMgsPT);

                        // Step1 passes once both phases exist, before any sequence is examined.
                        testResult1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(testResult1, true);

                        List<List<QIMsg>> lstQIMsgs = new List<List<QIMsg>>();
                        List<MsgType> sequence = new List<MsgType>() { MsgType.Renegotiate, MsgType.Specific_Request, MsgType.Specific_Request };
                        List<AppFrameWork.MsgType> msgs = new List<AppFrameWork.MsgType>();
                        AppFrameWork.QIMsg eNegQIMsg = null;
                        AppFrameWork.QIMsg srqEnQIMsg = null;
                        AppFrameWork.QIMsg chargeStatusQIMsg = null;
                        List<QIMsg> srqMsgs = new List<QIMsg>();
                        List<QIMsg> srqGpMsgs = new List<QIMsg>();
                        // Renegotiation groups from the message list; at least five (Count > 4)
                        // are required for Steps 2 to 4.
                        List<List<QIMsg>> lstQIMsgPT = ObjComm.objhelper.GetRenegotiateSequence(lstQIMgsPT);
                        if (lstQIMsgPT.Count > 4)
                        {
                            // This PASS can change: the ACK count overwrites it on the five-group
                            // path, and the Could_Not_Test branch replaces it.
                            testResult3.UpdateTestResult(TestResult.PASS);
                            testResult3.UpdateTestDesc("Tester sent NEGO - SRQ/rp - SRQ/en sequence for 5 times.");

                            List<List<QIMsg>> msgPT1 = new List<List<QIMsg>>();
                            List<QIMsg> temp1 = new List<QIMsg>();
                            // Each group with an End Negotiation message yields one entry: that
                            // message, plus the next message from GetImmediateQImsg if that
                            // message is in the SRQ category. Groups lacking End Negotiation are
                            // skipped, so msgPT1 may hold fewer entries than lstQIMsgPT.
                            for (int i = 0; i < lstQIMsgPT.Count; i++)
                            {
                                var _eneg = lstQIMsgPT[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                                if (_eneg != null)
                                {
                                    temp1.Add(_eneg);
                                    var _srqen = m_ObjComm.objhelper.GetImmediateQImsg(lstQIMsgPT[i], _eneg, false);
                                    if (_srqen != null && _srqen.msgCategory == MsgCategory.SRQ)
                                        temp1.Add(_srqen);
                                    msgPT1.Add(temp1);
                                    temp1 = new List<QIMsg>();
                                }
                            }
                            // Below five usable groups, Step2, Step3 and Step4 are marked
                            // Could_Not_Test.
                            if (msgPT1.Count > 4)
                            {
                                // Only the first group decides Step2: it needs a recorded
                                // response, and that response must be EN_ACK or EN_ACK_ATN.
                                if (msgPT1[0].Count > 1)
                                {
                                    if (msgPT1[0][1].msgType != MsgType.EN_ACK && msgPT1[0][1].msgType != MsgType.EN_ACK_ATN)
                                        testResult2.UpdateTestResult(TestResult.FAIL);
                                    else
                                        testResult2.UpdateTestResult(TestResult.PASS);
                                    testResult2.UpdateTestDesc(string.Format("Logged Response for 1st inserted SRQ/en is {0}", msgPT1[0][1].msgType));
                                }
                                else
                                {
                                    testResult2.UpdateTestResult(TestResult.FAIL);
                                    testResult2.UpdateTestDesc(string.Format("No response for 1st inserted SRQ/en data packet"));
                                }

                                // Totals EN_ACK and EN_ACK_ATN over every group, and Step3 passes
                                // only at exactly one. Example: five groups with one ACK give
                                // PASS; zero ACKs or two ACKs give FAIL.
                                int colo4 = 0;
                                for (int cd = 0; cd < msgPT1.Count; cd++)
                                {
                                    for (int df=0;df<msgPT1[cd].Count;df++)
                                    {
                                        if (msgPT1[cd][df].msgType == MsgType.EN_ACK || msgPT1[cd][df].msgType == MsgType.EN_ACK_ATN)
                                            colo4++;
                                    }
                                }

                                if (colo4 > 1)
                                {
                                    testResult3.UpdateTestResult(TestResult.FAIL);
                                    testResult3.UpdateTestDesc("Tester seen more then 1 ACK response");
                                }
                                else if (colo4 == 0)
                                {
                                    testResult3.UpdateTestResult(TestResult.FAIL);
                                    testResult3.UpdateTestDesc(string.Format("No ACK Response is observed"));
                                }
                                else
                                {
                                    testResult3.UpdateTestResult(TestResult.PASS);
                                    testResult3.UpdateTestDesc(string.Format("Tester seen {0} ACK response", colo4));
                                }

                                // Starts at the second group, so a NAK in the first group does not
                                // count, and Step4 needs at least four. Example: five groups with
                                // NAKs in groups 2 to 5 give 4, so PASS.
                                int colo5 = 0;
                                for (int cd = 1; cd < msgPT1.Count; cd++)
                                {
                                    for (int df = 0; df < msgPT1[cd].Count; df++)
                                    {
                                        if (msgPT1[cd][df].msgType == MsgType.EN_NAK)
                                            colo5++;
                                    }
                                }
                                if (colo5 < 4)
                                {
                                    testResult4.UpdateTestResult(TestResult.FAIL);
                                    testResult4.UpdateTestDesc("Tester seen less than 4 NAK responses");
                                }
                                else
                                {
                                    testResult4.UpdateTestResult(TestResult.PASS);
                                    testResult4.UpdateTestDesc(string.Format("Tester seen upto {0} NAK responses", colo5));
                                }
                            }
                            else
                            {
                                testResult2.UpdateTestResult(TestResult.Could_Not_Test);
                                testResult2.UpdateTestDesc("Could not capture 5 End Negotiation sequences, verify setup and re-run");
                                testResult3.TestResult = TestResult.Could_Not_Test;
                                testResult3.UpdateTestDesc("Could not capture 5 End Negotiation sequences, verify setup and re-run");
                                testResult4.UpdateTestResult(TestResult.Could_Not_Test);
                                testResult4.UpdateTestDesc("Could not capture 5 End Negotiation sequences, verify setup and re-run");
                            }
                            // Step2 and Step4 are reported only on this five-group path; Step3 is
                            // added after the if/else and so appears either way.
                            qITest.AddTest(testResult2, true);
                            qITest.AddTest(testResult4, true);
                        }
                        else
                        {
                            // Below five groups, the count of raw Renegotiate messages decides
                            // Step3: five or more is FAIL, and fewer is Could_Not_Test.
                            var lstnegomessages = lstQIMgsPT.FindAll(x => x.msgType == MsgType.Renegotiate);
                            if (lstnegomessages.Count > 4)
                            {
                                testResult3.UpdateTestResult(TestResult.FAIL);
                                testResult3.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                            }
                            else
                            {
                                testResult3.UpdateTestResult(TestResult.Could_Not_Test);
                                testResult3.UpdateTestDesc("Tester failed to send NEGO - SRQ/rp - SRQ/en sequence for 5 times.");
                            }
                        }
                        qITest.AddTest(testResult3, true);
                    }
                    else
                    {
                        // Reached when the power transfer phase has no preceding digital ping
                        // phase.
                        testResult1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                        testResult1.UpdateTestResult(TestResult.Could_Not_Test);
                        qITest.AddTest(testResult1, true);
                    }
                }
                else
                {
                    // Reached when no power transfer phase is found.
                    testResult1.UpdateTestDesc("Tester unable to send Sequence of data Packets, Verify the setup and re run.");
                    testResult1.UpdateTestResult(TestResult.Could_Not_Test);
                    qITest.AddTest(testResult1, true);
                }
            }
            catch (System.Exception ex)
            {
                // Logs the exception with the test id and does not rethrow. Steps already added
                // remain in qITest, and false is returned.
                ex.WriteExceptionLog(testCase.TestId, " --> ValidateTest()");
            }
            return retValue;
        }

        /// <summary>
        /// Prompts in order: communication established (Control_Error), NEGO sent, SRQ/rp sent and
        /// SRQ/en sent. The third argument counts from 1 to 4 in list order, and StatusMessage
        /// receives 4, the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstSMsgs = new List<StatusMessageElement>();
            var ds = new StatusMessageElement(MsgType.Control_Error, false, 1);
            ds.strReceivedExpData = "Tester establishes Communication with BSUT.";
            ds.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstSMsgs.Add(ds);
            var ds1 = new StatusMessageElement(MsgType.Renegotiate, false, 2);
            ds1.strReceivedExpData = "Tester sent NEGO data packet.";
            ds1.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            lstSMsgs.Add(ds1);
            // The two Specific_Request entries differ only by the decoded service and the trailing
            // number, 11 here and 1 for SRQ/en.
            var ds2 = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.Generic_PowerNeedQueryService, 11);
            ds2.strReceivedExpData = "Tester sent SRQ/rp data packet.";
            ds2.strNotreceivedExpData = "Tester yet to send SRQ/rp data packet, please adjust the coil!";
            lstSMsgs.Add(ds2);
            var ds3 = new StatusMessageElement(MsgType.Specific_Request, false, 4, MsgDecodedEnum.Generic_Confidential_SRQService, 1);
            ds3.strReceivedExpData = "Tester sent SRQ/en data packet.";
            ds3.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            lstSMsgs.Add(ds3);
            return new StatusMessage(lstSMsgs, 4);
        }
        #endregion
    }
}
