/*
 * Runs and scores one negotiation-phase test. ExecuteTestcase starts the tester, sets up the DUT,
 * waits for the packets listed by AddStatusMsgs and stores the capture as a single
 * QIvalidationhelper. ValidateTest later reads that stored helper. It finds a QINEG phase and adds
 * a parent result for it. It then adds two child results: whether the response logged after the
 * SRQ/en packet is a NAK, and whether an SRQ_rpr packet is absent. ExecuteTestcase must run first,
 * and testCase must be set before either method, because both read it.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_40_TEST_PTX_CPX_NEG_S10_NAK_003 : iTestCase
    {
        /// <summary>
        /// Every start, stop, wait and lookup call goes through this object. The constructor fills
        /// it, and the ObjComm setter can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Both ExecuteTestcase and ValidateTest dereference this object's TestId and
        /// TestResultObject, so testCase must be assigned before either is called.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected run of ExecuteTestcase appends one capture here. ValidateTest reads only
        /// index 0 and treats an empty list as a tester error.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// The list starts empty, so calling ValidateTest before ExecuteTestcase takes the
        /// tester-error branch instead of throwing.
        /// </summary>
        public TD_8_3_40_TEST_PTX_CPX_NEG_S10_NAK_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Start Service
            ObjComm.Start_Service(testCase.TestId);
            // Start_Service and Stop_Service run for unselected tests too. The capture and the
            // helper entry are made only when m_IsSelected is true, so an unselected test leaves
            // the list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(40, CoilType.NONE, SectionID.SEC_5_3_2, true, true);

                //init DUT
                ObjComm.Pol_UserInteractions(TestAction.UPDATE, CoilType.TX1, true, true, false);
                // UPDATE on TX1 is followed by NEXT, and both finish before the wait below begins.
                ObjComm.Pol_UserInteractions(TestAction.NEXT, CoilType.NONE, true, true, false);

                // Waits for the packets described by AddStatusMsgs, passing 10, 180 and the
                // tester's current iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The messages are read only after the wait returns. They are wrapped with no
                // compliance subtest and no coil, and this becomes the entry ValidateTest reads at
                // index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.NONE));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the child results have been added, the test object's own TestResult is
                // passed back to UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture exists because the test was unselected or never executed, so the
                // whole test becomes a tester error with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.Testererror);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Children are numbered 2 and 3 under parent 1. The parent is always added to qITest, but
        /// the children are added only when a negotiation phase is found.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QiDataResultsModel.QITestResult TD_8_3_46 = new QiDataResultsModel.QITestResult("TD_8_3_40 : Verify Negotiation Phase", 1);
                QiDataResultsModel.QITestResult TD_8_3_46_TR_1 = new QiDataResultsModel.QITestResult("TD_8_3_40 : Verify Response of SRQ/en data packet", 2);
                QiDataResultsModel.QITestResult TD_8_3_46_TR_2 = new QiDataResultsModel.QITestResult("TD_8_3_40 : Verify SRQ_rpr data packet", 3);
                // Under the TPR_V2_0 and TPR_V2_0_ETH app modes the same three checks are
                // relabelled TD_8_3_46. Scoring is identical in every mode.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_V2_0 || LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_V2_0_ETH)
                {
                    TD_8_3_46 = new QiDataResultsModel.QITestResult("TD_8_3_46 : Verify Negotiation Phase", 1);
                    TD_8_3_46_TR_1 = new QiDataResultsModel.QITestResult("TD_8_3_46 : Verify Response of SRQ/en data packet", 2);
                    TD_8_3_46_TR_2 = new QiDataResultsModel.QITestResult("TD_8_3_46 : Verify SRQ_rpr data packet", 3);
                }

                //parent
                QIPhaseControl negphase = null;
                // The phase search falls back in three steps. If a QINGEXIT phase exists, it takes
                // the previous QINEG phase relative to that phase's index. Otherwise it looks for
                // a QINEG phase holding a Specific_Request IDHs_411f message with the final flag
                // true, and failing that with the flag false.
                QIPhaseControl tempphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QINGEXIT);
                if (tempphase != null)
                    negphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QINEG, tempphase.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QINEG, MsgType.Specific_Request, 0, MsgDecodedEnum.IDHs_411f, true) != null)
                    negphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QINEG, MsgType.Specific_Request, 0, MsgDecodedEnum.IDHs_411f, true);
                else
                    negphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QINEG, MsgType.Specific_Request, 0, MsgDecodedEnum.IDHs_411f, false);

                //Negotiation phase
                if (negphase != null)
                {
                    // Finding any negotiation phase is enough to pass the parent check.
                    TD_8_3_46.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TD_8_3_46, true);

                    // SRQrpr and SRQen are looked up with the same message type and decoded value
                    // inside the phase. They differ only in the extra argument 2 passed for
                    // SRQrpr.
                    QIMsg SRQrpr = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.IDHs_411f, 2);
                    QIMsg SRQen = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.IDHs_411f);

                    //Check 2 and 3
                    if (SRQen != null)
                    {
                        // The response is searched across the whole capture, starting from the
                        // SRQen packet, not only within negphase's messages.
                        QIMsg responsetime = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQen, MsgDecodedEnum.TIME_TO_RESPOND);
                        if (responsetime != null)
                        {
                            // Only a NAK passes, and any other response type fails.
                            if (responsetime.msgType == MsgType.NAK)
                                TD_8_3_46_TR_1.UpdateTestResult(TestResult.PASS);
                            else
                                TD_8_3_46_TR_1.UpdateTestResult(TestResult.FAIL);

                            TD_8_3_46_TR_1.UpdateTestDesc("Logged response for SRQ/en data packet is " + responsetime.msgType.ToString());
                            // Links the child result to the response packet's global index and
                            // start and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_46_TR_1, responsetime.GlobalPktIndex, responsetime.dStartTime, responsetime.dStopTime);
                        }
                        else
                        {
                            // SRQen exists but nothing answered it, so the check cannot be judged.
                            // It is a tester error, not a fail.
                            TD_8_3_46_TR_1.UpdateTestResult(TestResult.Testererror);
                            TD_8_3_46_TR_1.UpdateTestDesc("No response is detected for SRQ/en data packet, Verify the set and rerun.");
                        }
                    }
                    else
                    {
                        // With no SRQen, the stimulus was never sent, so there is nothing to judge
                        // and the check is a tester error.
                        TD_8_3_46_TR_1.UpdateTestResult(TestResult.Testererror);
                        TD_8_3_46_TR_1.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun.");
                    }
                    qITest.AddTest(TD_8_3_46_TR_1, true);

                    // This check is inverted: an SRQ_rpr packet being present is a tester error,
                    // and its absence is the pass.
                    if (SRQrpr != null)
                    {
                        TD_8_3_46_TR_2.UpdateTestDesc("Tester sent SRQ/rpr packet at " + StaticHelpers.FormatTime(SRQrpr.dStartTime, Units.MicroSeconds));
                        TD_8_3_46_TR_2.UpdateTestResult(TestResult.Testererror);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_46_TR_2, SRQrpr.GlobalPktIndex, SRQrpr.dStartTime, SRQrpr.dStopTime);
                    }
                    else
                    {
                        TD_8_3_46_TR_2.UpdateTestResult(TestResult.PASS);
                        TD_8_3_46_TR_2.UpdateTestDesc("Tester haven't sent SRQ_rpr data packet.");
                    }
                    qITest.AddTest(TD_8_3_46_TR_2, true);

                }
                else
                {
                    // With no negotiation phase, only the parent is added, as a tester error, and
                    // neither child appears.
                    TD_8_3_46.UpdateTestResult(TestResult.Testererror);
                    TD_8_3_46.UpdateTestDesc("Could not find SRQ/en packet");
                    qITest.AddTest(TD_8_3_46, true);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and not rethrown. Any children added
                // before the throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Builds the packet expectations for the wait in ExecuteTestcase, each carrying texts for
        /// the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> slist = new List<StatusMessageElement>();
            // Both elements use Specific_Request, false and 1, and differ only in the decoded
            // value: RST here and SRQ_EN below.
            StatusMessageElement s1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.RST);
            s1.strReceivedExpData = "Tester sent SRQ/rpr data packet.";
            s1.strNotreceivedExpData = "Tester havent sent SRQ/rpr data packet";
            slist.Add(s1);

            StatusMessageElement s2 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.SRQ_EN);
            s2.strReceivedExpData = "Tester sent SRQ/en data packet.";
            s2.strNotreceivedExpData = "Tester havent sent SRQ/en data packet";
            slist.Add(s2);

            return new StatusMessage(slist);
        }
    }
}
