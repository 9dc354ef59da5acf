/*
 * Runs and scores one negotiation-phase test. ExecuteTestcase drives the tester through start, DUT
 * setup and a message wait, then keeps the captured messages as a single QIvalidationhelper.
 * ValidateTest scores that helper in a later step. It finds a QINEG phase, marks it as the parent
 * result, and adds two children: whether the reply to the SRQ/en packet is a NAK, and whether the
 * FOD_Status REPORT_VALUE lookup with argument 1 finds nothing. The two methods must run in that
 * order, with testCase already assigned.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_42_TEST_PTX_CPX_NEG_S10_NAK_005 : iTestCase
    {
        /// <summary>
        /// The constructor fills this object, and every service, wait and message lookup goes
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Both public methods read TestId and TestResultObject from this object without a null
        /// check, so testCase must be assigned first.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// A selected ExecuteTestcase run appends one capture. ValidateTest uses index 0 only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Starting with an empty list lets ValidateTest report a tester error, rather than throw,
        /// when nothing was captured.
        /// </summary>
        public TD_8_3_42_TEST_PTX_CPX_NEG_S10_NAK_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Start Service
            ObjComm.Start_Service(testCase.TestId);
            // Unselected tests still start and stop the service but add no helper, which later
            // yields a tester error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(42, CoilType.NONE, SectionID.SEC_5_3_2, true, true);

                //init DUT
                ObjComm.Pol_UserInteractions(TestAction.UPDATE, CoilType.TX1, true, true, false);
                // NEXT follows UPDATE on TX1, and both come before the wait.
                ObjComm.Pol_UserInteractions(TestAction.NEXT, CoilType.NONE, true, true, false);

                // Waits using the expectation from AddStatusMsgs, with 10, 180 and the current
                // iFWmsupdateCount passed through.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is read after the wait returns and becomes the helper at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.NONE));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            // Any helpers after the first are never scored.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture the test is marked a tester error and told to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.Testererror);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Parent 1 is always added to qITest. Children 2 and 3 are added only under a found
        /// negotiation phase, and exceptions are logged and swallowed.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QiDataResultsModel.QITestResult TD_8_3_48 = new QiDataResultsModel.QITestResult("TD_8_3_42 : Verify Negotiation Phase", 1);
                QiDataResultsModel.QITestResult TD_8_3_48_TR_1 = new QiDataResultsModel.QITestResult("TD_8_3_42 : Verify Response of SRQ/en data packet", 2);
                QiDataResultsModel.QITestResult TD_8_3_48_TR_2 = new QiDataResultsModel.QITestResult("TD_8_3_42 : Verify FOD/rf data packet", 3);
                // The TPR_V2_0 and TPR_V2_0_ETH app modes relabel the three results TD_8_3_48
                // without changing the checks.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_V2_0 || LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_V2_0_ETH)
                {
                    TD_8_3_48 = new QiDataResultsModel.QITestResult("TD_8_3_48 : Verify Negotiation Phase", 1);
                    TD_8_3_48_TR_1 = new QiDataResultsModel.QITestResult("TD_8_3_48 : Verify Response of SRQ/en data packet", 2);
                    TD_8_3_48_TR_2 = new QiDataResultsModel.QITestResult("TD_8_3_48 : Verify FOD/rf data packet", 3);
                }

                //parent
                QIPhaseControl negphase = null;
                // The phase is resolved in three tries. The first is the QINGEXIT phase, whose
                // index is used to step back to the previous QINEG phase. The next two look for a
                // QINEG phase with a Specific_Request IDHs_411f message, using the last flag true
                // and then false.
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
                    // Locating the phase is all the parent check needs to pass.
                    TD_8_3_48.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TD_8_3_48, true);

                    QIMsg SRQen = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.IDHs_411f);
                    // This FOD lookup passes the extra argument 1, which is where it differs from
                    // the otherwise identical lookup in TD_8_3_41.
                    QIMsg FOD = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.REPORT_VALUE, 1);

                    //Check 2 and 3
                    if (SRQen != null)
                    {
                        // The response lookup covers the whole capture from SRQen onward, not just
                        // the phase.
                        QIMsg responsetime = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQen, MsgDecodedEnum.TIME_TO_RESPOND);
                        if (responsetime != null)
                        {
                            // A NAK is the only passing reply, and any other type fails.
                            if (responsetime.msgType == MsgType.NAK)
                                TD_8_3_48_TR_1.UpdateTestResult(TestResult.PASS);
                            else
                                TD_8_3_48_TR_1.UpdateTestResult(TestResult.FAIL);

                            TD_8_3_48_TR_1.UpdateTestDesc("Logged response for SRQ/en data packet is " + responsetime.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_48_TR_1, responsetime.GlobalPktIndex, responsetime.dStartTime, responsetime.dStopTime);
                        }
                        else
                        {
                            TD_8_3_48_TR_1.UpdateTestResult(TestResult.Testererror);
                            TD_8_3_48_TR_1.UpdateTestDesc("No response is detected for SRQ/en data packet, Verify the set and rerun.");
                        }
                    }
                    else
                    {
                        TD_8_3_48_TR_1.UpdateTestResult(TestResult.Testererror);
                        TD_8_3_48_TR_1.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun.");
                    }
                    // Child 2 is always added under a found phase, whatever its outcome.
                    qITest.AddTest(TD_8_3_48_TR_1, true);

                    // Presence of the FOD packet is a tester error, and absence is the pass.
                    if (FOD != null)
                    {
                        // The description carries the packet's start time in microseconds, and its
                        // index and timing are mapped onto the result.
                        TD_8_3_48_TR_2.UpdateTestResult(TestResult.Testererror);
                        TD_8_3_48_TR_2.UpdateTestDesc("Tester sent FOD/rf data packet at " + StaticHelpers.FormatTime(FOD.dStartTime, Units.MicroSeconds));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_48_TR_2, FOD.GlobalPktIndex, FOD.dStartTime, FOD.dStopTime);
                    }
                    else
                    {
                        TD_8_3_48_TR_2.UpdateTestResult(TestResult.PASS);
                        TD_8_3_48_TR_2.UpdateTestDesc("Tester haven't sent FOD/rf data packet.");
                    }
                    qITest.AddTest(TD_8_3_48_TR_2, true);

                }
                else
                {
                    // With no negotiation phase found, only the parent is recorded, as a tester
                    // error.
                    TD_8_3_48.UpdateTestResult(TestResult.Testererror);
                    TD_8_3_48.UpdateTestDesc("Could not find SRQ/en packet");
                    qITest.AddTest(TD_8_3_48, true);
                }

            }
            catch (Exception ex)
            {
                // Logged with the test id and swallowed. Children added before the exception stay
                // in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Builds the single expectation that the wait in ExecuteTestcase watches for.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> slist = new List<StatusMessageElement>();
            // Expects FOD_Status with decoded value TIME_TO_RESPOND, flag false and value 1. Its
            // texts are shown for the received and not-received outcomes.
            StatusMessageElement s1 = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.TIME_TO_RESPOND);
            s1.strReceivedExpData = "Tester havent sent FOD/qf data packet.";
            s1.strNotreceivedExpData = "Tester sent FOD/qf data packet.";
            slist.Add(s1);
            return new StatusMessage(slist);
        }
    }
}
