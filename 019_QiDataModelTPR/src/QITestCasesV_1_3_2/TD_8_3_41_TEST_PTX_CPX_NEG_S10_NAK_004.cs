/*
 * Runs and scores a negotiation-phase test in two stages. ExecuteTestcase starts the tester, sets
 * up the DUT, waits for messages and stores the capture as one QIvalidationhelper. ValidateTest
 * then scores that stored capture. Scoring locates a QINEG phase and adds it as the parent result.
 * It then checks that the response logged after the SRQ/en packet is a NAK and that no FOD_Status
 * REPORT_VALUE packet appears in the phase. If ExecuteTestcase never ran for a selected test,
 * ValidateTest reports a tester error.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_41_TEST_PTX_CPX_NEG_S10_NAK_004 : iTestCase
    {
        /// <summary>
        /// Used for every tester call below. The constructor fills it, and the ObjComm setter can
        /// replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Its TestId and TestResultObject are dereferenced in both public methods, so testCase
        /// must be set first.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Only the first captured helper is ever validated, and an empty list is scored as a
        /// tester error.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// The empty list created here is what makes ValidateTest fall into its tester-error branch
        /// when no capture was taken.
        /// </summary>
        public TD_8_3_41_TEST_PTX_CPX_NEG_S10_NAK_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Start Service
            ObjComm.Start_Service(testCase.TestId);
            // The service start and stop bracket every call. Capturing happens only for selected
            // tests, so unselected ones leave no helper.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(41, CoilType.NONE, SectionID.SEC_5_3_2, true, true);

                //init DUT
                ObjComm.Pol_UserInteractions(TestAction.UPDATE, CoilType.TX1, true, true, false);
                // The DUT is set up with UPDATE on TX1 and then NEXT before any messages are
                // awaited.
                ObjComm.Pol_UserInteractions(TestAction.NEXT, CoilType.NONE, true, true, false);

                // The wait uses the single FOD_Status element from AddStatusMsgs together with 10,
                // 180 and the current iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Messages are collected only after the wait ends and are stored with no
                // compliance subtest or coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.NONE));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            // Only qIvalidationhelpers[0] is scored, so helpers from any later ExecuteTestcase
            // calls are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // There is no capture to inspect, so the overall result is a tester error with a
                // hint to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.Testererror);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Adds parent result 1 and, only when a negotiation phase is found, children 2 and 3 to
        /// qITest. Exceptions are logged and swallowed.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QiDataResultsModel.QITestResult TD_8_3_47 = new QiDataResultsModel.QITestResult("TD_8_3_41 : Verify Negotiation Phase", 1);
                QiDataResultsModel.QITestResult TD_8_3_47_TR_1 = new QiDataResultsModel.QITestResult("TD_8_3_41 : Verify Response of SRQ/en data packet", 2);
                QiDataResultsModel.QITestResult TD_8_3_47_TR_2 = new QiDataResultsModel.QITestResult("TD_8_3_41 : Verify FOD/qf data packet", 3);
                // In the TPR_V2_0 and TPR_V2_0_ETH app modes the labels switch to TD_8_3_47, while
                // the checks stay unchanged.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_V2_0 || LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_V2_0_ETH)
                {
                    TD_8_3_47 = new QiDataResultsModel.QITestResult("TD_8_3_47 : Verify Negotiation Phase", 1);
                    TD_8_3_47_TR_1 = new QiDataResultsModel.QITestResult("TD_8_3_47 : Verify Response of SRQ/en data packet", 2);
                    TD_8_3_47_TR_2 = new QiDataResultsModel.QITestResult("TD_8_3_47 : Verify FOD/qf data packet", 3);
                }

                //parent
                QIPhaseControl negphase = null;
                // The phase is chosen in order. First it takes the previous QINEG phase before a
                // QINGEXIT phase's index. If there is no QINGEXIT phase, it takes a QINEG phase
                // holding a Specific_Request IDHs_411f message, tried with the last flag true and
                // then false.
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
                    // Finding a negotiation phase on its own passes the parent check.
                    TD_8_3_47.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TD_8_3_47, true);

                    // The FOD lookup has no extra argument, unlike the one in TD_8_3_42, which
                    // passes 1.
                    QIMsg FOD = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.REPORT_VALUE);
                    QIMsg SRQen = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.IDHs_411f);

                    //Check 2 and 3
                    if (SRQen != null)
                    {
                        // The response after SRQen is searched in the full capture rather than in
                        // negphase's messages alone.
                        QIMsg responsetime = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQen, MsgDecodedEnum.TIME_TO_RESPOND);
                        if (responsetime != null)
                        {
                            // Only a NAK reply passes, and every other response type fails.
                            if (responsetime.msgType == MsgType.NAK)
                                TD_8_3_47_TR_1.UpdateTestResult(TestResult.PASS);
                            else
                                TD_8_3_47_TR_1.UpdateTestResult(TestResult.FAIL);

                            // The description records the response type that was actually seen, so
                            // a failure shows what came back.
                            TD_8_3_47_TR_1.UpdateTestDesc("Logged response for SRQ/en data packet is " + responsetime.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_47_TR_1, responsetime.GlobalPktIndex, responsetime.dStartTime, responsetime.dStopTime);
                        }
                        else
                        {
                            TD_8_3_47_TR_1.UpdateTestResult(TestResult.Testererror);
                            TD_8_3_47_TR_1.UpdateTestDesc("No response is detected for SRQ/en data packet, Verify the set and rerun.");
                        }
                    }
                    else
                    {
                        TD_8_3_47_TR_1.UpdateTestResult(TestResult.Testererror);
                        TD_8_3_47_TR_1.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun.");
                    }
                    // Child 2 is added in every branch once a phase exists: pass, fail or tester
                    // error.
                    qITest.AddTest(TD_8_3_47_TR_1, true);

                    // This check is inverted: a FOD packet found in the phase means a tester
                    // error, and its absence is the pass.
                    if (FOD != null)
                    {
                        // The packet's start time is formatted in microseconds, and its index and
                        // times are mapped onto the result.
                        TD_8_3_47_TR_2.UpdateTestResult(TestResult.Testererror);
                        TD_8_3_47_TR_2.UpdateTestDesc("Tester sent FOD/qf data packet at " + StaticHelpers.FormatTime(FOD.dStartTime, Units.MicroSeconds));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_47_TR_2, FOD.GlobalPktIndex, FOD.dStartTime, FOD.dStopTime);
                    }
                    else
                    {
                        TD_8_3_47_TR_2.UpdateTestResult(TestResult.PASS);
                        TD_8_3_47_TR_2.UpdateTestDesc("Tester haven't sent FOD/qf data packet.");
                    }
                    qITest.AddTest(TD_8_3_47_TR_2, true);

                }
                else
                {
                    // Without a negotiation phase, only the parent is recorded, as a tester error,
                    // and both children are left out.
                    TD_8_3_47.UpdateTestResult(TestResult.Testererror);
                    TD_8_3_47.UpdateTestDesc("Could not find SRQ/en packet");
                    qITest.AddTest(TD_8_3_47, true);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and not rethrown. Children added before
                // the throw remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Supplies the wait in ExecuteTestcase with its one packet expectation.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> slist = new List<StatusMessageElement>();
            // A single FOD_Status element with decoded value TIME_TO_RESPOND, flag false and value
            // 1. Its two texts are attached for the received and not-received outcomes.
            StatusMessageElement s1 = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.TIME_TO_RESPOND);
            s1.strReceivedExpData = "Tester havent sent FOD/qf data packet.";
            s1.strNotreceivedExpData = "Tester sent FOD/qf data packet.";
            slist.Add(s1);
            return new StatusMessage(slist);
        }
    }
}
