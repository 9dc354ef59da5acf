/*
 * Runs one wireless-charging compliance case on the tester and then grades the captured message
 * log in four steps. ExecuteTestcase opens the service and, when the case is selected, enables
 * subtest codes decoded from TD_8_4_48_SRQ_2_SEQUENCE plus two SRQ2 subtests. It then starts
 * monitoring and the test on a BAR|AFA coil, waits for messages and stores them as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest reads the first stored helper, finds the
 * power transfer window, splits it into renegotiation groups and grades the End Negotiation
 * responses by their ACK and NAK counts. testCase must be assigned before either entry point runs,
 * and ExecuteTestcase must store a helper first or validation reports Could_Not_Test.
 */
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The three public properties wrap the private fields below with no checks, so callers can
    /// swap the config, the test case or the helper list between calls.
    /// </summary>
    class TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_002 : iTestCase
    {
        #region  Variables
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase adds one helper each time it runs a selected case, but ValidateTest
        /// reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_002()
        {
            // The tester config from this factory call is used for service start and stop, test
            // control, and the objhelper lookups in ValidateTest.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that ValidateTest can tell from a count of zero that no capture was
            // stored.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Entry point
        /// <summary>
        /// Stop_Service runs whether or not the case is selected. retValue is never changed, so
        /// this method returns false on every path and the outcome comes only from ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // The test id string is the service key, and Stop_Service below is called with the
            // same key.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (byte)ObjComm.appControlCmdPriority.TestCaseInProgress);

            // An unselected case sends no test traffic and stores no helper, so ValidateTest later
            // reports Could_Not_Test.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstEnabledTestCases = new List<byte>();
                // The decoded list replaces the empty list made on the line above, and the two
                // subtest codes added next go after the decoded entries.
                lstEnabledTestCases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_48_SRQ_2_SEQUENCE, -1);
                lstEnabledTestCases.Add((byte)AppFrameWork.AdditionalSubtest.SRQ2_RV_SRQ2_RV);
                lstEnabledTestCases.Add((byte)AppFrameWork.AdditionalSubtest.SRQ2_RV_SRQ2_EN_SRQ2_EN_SRQ2_EN_SRQ2_EN);
                // One combined coil value is passed to the start call, the StartTest action and
                // the validation helper, so all three see the same coil type.
                CoilType _coilType = CoilType.BAR | CoilType.AFA;
                ObjComm.StartTestCase_V_1_3(50, _coilType, SectionID.WIRELESS_CHARGING, true, true, lstEnabledTestCases, false, -1, true, 0, false, false, -1);
                // Monitoring is requested on the TX coil first, and only then the test on the
                // combined coil type.
                ObjComm.Pol_UserInteractions(TestAction.StartMonitoring, CoilType.TX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, _coilType, true, true, false);
                // Waits using the 10 and 650 arguments and the firmware update count; no status
                // message list is passed in this class.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount);
                // Snapshots the updated messages into a helper with no compliance subtest;
                // ValidateTest later reads its phase control and message list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, _coilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retValue;
        }

        /// <summary>
        /// With no stored helper, the overall result becomes Could_Not_Test with a setup hint and
        /// the method returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the overload has added its step results, the object's current TestResult is
                // passed back through UpdateTestResult.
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
        /// Adds step results to qITest according to how far the checks get. Only Step1 is added
        /// when a phase is missing. Step1 then Step3 are added when fewer than five renegotiate
        /// groups exist. Otherwise Step1, Step2, Step4 and Step3 are added in that order. retValue
        /// is never set, so the method returns false.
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

                // In ENHANCED or COMPATIBILITY_MODE the four steps are rebuilt with TD_8_4_49
                // labels, and the step IDs stay the same.
                if (QIHelper.QIAppmode == QIAppMode.ENHANCED || QIHelper.QIAppmode == QIAppMode.COMPATIBILITY_MODE)
                {
                    testResult1 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Power Transfer Phase", (int)QiDataResultsModel.ComplianceTestIDEnum.Step1);
                    testResult2 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify response for 1st inserted SRQ/en data packet", (int)QiDataResultsModel.ComplianceTestIDEnum.Step2);
                    testResult3 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Sequence of packets", (int)QiDataResultsModel.ComplianceTestIDEnum.Step3);
                    testResult4 = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify the response of SRQ/en from sequences", (int)QiDataResultsModel.ComplianceTestIDEnum.Step4);
                }

                double starttime = 0;
                // Looks for a power transfer phase starting at index 0. If none is found, only
                // Step1 is reported, as Could_Not_Test.
                QIPhaseControl expectedQIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, default(MsgType));
                if (expectedQIPhase_PT != null)
                {
                    // Steps back from the power transfer index to a digital ping phase; the start
                    // time of that phase's first message opens the window.
                    QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.DigitalPingPhase, expectedQIPhase_PT.index);
                    if (qIPhase_PT != null)
                    {
                        List<QIMsg> lstQIMgsPT = null;
                        // A DENEGOTIATION phase found from the power transfer index onward closes
                        // the window at its first message; otherwise the window runs to the end of
                        // the log. Example: ping starts at 2.0 and DENEGOTIATION at 30.0, so
                        // messages from 2.0 to 30.0 inclusive are kept.
                        QIPhaseControl qIPhase_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DENEGOTIATION, expectedQIPhase_PT.index, 0, default(MsgType));
                        if (qIPhase_D != null)
                            lstQIMgsPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_D.qIMsgs.First().dStartTime);
                        else
                            lstQIMgsPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);
                        // lstQIMgsPT is an out argument, so after this call it holds whatever the
                        // helper assigns, not the window list built above. Both
                        // GetRenegotiateSequence and the Renegotiate count in the else branch use
                        // that value.
                        ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out lstQIMgsPT);

                        // Step1 passes as soon as both phases are found, before any sequence check
                        // runs.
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
                        // Splits the messages into renegotiation groups. Steps 2 to 4 are graded
                        // only when there are at least five groups (Count > 4).
                        List<List<QIMsg>> lstQIMsgPT = ObjComm.objhelper.GetRenegotiateSequence(lstQIMgsPT);
                        if (lstQIMsgPT.Count > 4)
                        {
                            // This PASS can change: on the five-group path the ACK count below
                            // overwrites it, and the Could_Not_Test branch replaces it.
                            testResult3.UpdateTestResult(TestResult.PASS);
                            testResult3.UpdateTestDesc("Tester sent NEGO - SRQ/gp - SRQ/en sequence for 5 times.");

                            List<List<QIMsg>> msgPT1 = new List<List<QIMsg>>();
                            List<QIMsg> temp1 = new List<QIMsg>();
                            // Each group that contains an End Negotiation message adds one entry:
                            // that message, then the message GetImmediateQImsg returns after it if
                            // that message is in the SRQ category. Groups without End Negotiation
                            // add nothing, so msgPT1 can be shorter than lstQIMsgPT.
                            for (int i = 0; i < lstQIMsgPT.Count;i++)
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
                            // If fewer than five groups have an End Negotiation message, Step2,
                            // Step3 and Step4 are marked Could_Not_Test.
                            if (msgPT1.Count>4)
                            {
                                // Step2 looks only at the first group: a second entry means a
                                // response was recorded, and Step2 passes only if it is EN_ACK or
                                // EN_ACK_ATN.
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

                                
                                // Counts EN_ACK and EN_ACK_ATN across all groups, and Step3 passes
                                // only at exactly one. Example: ACK in the first group and NAK in
                                // the other four gives 1, so PASS; ACK in two groups gives 2, so
                                // FAIL.
                                int colo4 = 0;
                                for(int cd=0;cd<msgPT1.Count;cd++)
                                {
                                    for(int df=0;df<msgPT1[cd].Count;df++)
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
                                else if(colo4 == 0)
                                {
                                    testResult3.UpdateTestResult(TestResult.FAIL);
                                    testResult3.UpdateTestDesc(string.Format("No ACK Response is observed"));
                                }
                                else
                                {
                                    testResult3.UpdateTestResult(TestResult.PASS);
                                    testResult3.UpdateTestDesc(string.Format("Tester seen {0} ACK response",colo4));
                                }
                                
                                // Counts EN_NAK from the second group on, so a NAK in the first
                                // group is not counted, and Step4 needs four or more. With exactly
                                // five groups, every group after the first must hold a NAK.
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
                            // Step2 and Step4 are added only on this five-group path. Step3 is
                            // added after the outer if/else, so it is reported on both paths.
                            qITest.AddTest(testResult2, true);
                            qITest.AddTest(testResult4, true);
                        }
                        else
                        {
                            // With fewer than five groups, raw Renegotiate messages are counted
                            // instead: five or more make Step3 FAIL, and fewer make it
                            // Could_Not_Test.
                            var lstnegomessages = lstQIMgsPT.FindAll(x => x.msgType == MsgType.Renegotiate);
                            if (lstnegomessages.Count > 4)
                            {
                                testResult3.UpdateTestResult(TestResult.FAIL);
                                testResult3.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                            }
                            else
                            {
                                testResult3.UpdateTestResult(TestResult.Could_Not_Test);
                                testResult3.UpdateTestDesc("Tester failed to send NEGO - SRQ/gp - SRQ/en sequence for 5 times.");
                            }
                        }
                        qITest.AddTest(testResult3, true);
                    }
                    else
                    {
                        // Reached when no digital ping phase comes before the power transfer
                        // phase.
                        testResult1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                        testResult1.UpdateTestResult(TestResult.Could_Not_Test);
                        qITest.AddTest(testResult1, true);
                    }
                }
                else
                {
                    // Reached when no power transfer phase is found in the phase list.
                    testResult1.UpdateTestDesc("Tester unable to send Sequence of data Packets, Verify the setup and re run.");
                    testResult1.UpdateTestResult(TestResult.Could_Not_Test);
                    qITest.AddTest(testResult1, true);
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged against the test id and not rethrown. Steps added before
                // it stay in qITest, and the method returns false.
                ex.WriteExceptionLog(testCase.TestId, " --> ValidateTest()");
            }
            return retValue;
        }

        /// <summary>
        /// Builds four status prompts in this order: communication established (Control_Error),
        /// NEGO sent, SRQ/gp sent and SRQ/en sent. The third constructor argument runs from 1 to 4
        /// in list order, and the 4 passed to StatusMessage equals the element count.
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
            // Both SRQ entries use Specific_Request and differ only by the decoded service and the
            // trailing number, 9 here and 1 for SRQ/en.
            var ds2 = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.Generic_GeneralPurpose_SRQService, 9);
            ds2.strReceivedExpData = "Tester sent SRQ/gp data packet.";
            ds2.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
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
