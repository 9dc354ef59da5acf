/*
 * Captures one session of messages from a transmitter under test and grades it as nine sub-steps.
 * The sub-steps track four load changes and the stable operating point reached after each one.
 * ExecuteTestcase drives placement and latching, waits for traffic and stores a single
 * QIvalidationhelper. ValidateTest passes that helper to ValidateSubtest, or marks the case
 * TERMINATED when nothing was stored. ValidateSubtest locates the 128 kHz and 360 kHz phases. It
 * then pairs consecutive load markers to bound windows of Control_Error messages, stopping at the
 * first step that cannot be confirmed.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
  
    /// <summary>
    /// Callers set testCase, then call ExecuteTestcase, then ValidateTest. The capture list is the
    /// only state passed between the two calls.
    /// </summary>
    public class TD_1_10_1_MPP_PTX_ASK_DEMOD_ILOAD : iTestCase
    {
        /// <summary>
        /// Null until assigned through testCase. Both ExecuteTestcase and ValidateTest read TestId
        /// or TestResultObject from it.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// ValidateTest uses only the first entry. A second ExecuteTestcase on the same instance
        /// appends a capture that is never graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// The communication object comes from QI_TesterCommCfg.GetTesterCommCfgObject. The capture
        /// list starts empty so validation can detect a run that captured nothing.
        /// </summary>
        public TD_1_10_1_MPP_PTX_ASK_DEMOD_ILOAD()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnvalue = false;
            // The service is stopped after the if, so start and stop happen whether or not the
            // case is selected.
            ObjComm.Start_Service(testCase.TestId);
            // Unselected cases skip the tester interactions entirely, leaving the capture list
            // empty for ValidateTest.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // A single coil type is used for starting the MPP test, for latching and for
                // tagging the helper.
                CoilType ctype = CoilType.Coil_11_Custom_UR31;
                ObjComm.startTestCase_MPP(1, ctype, MPP_TestCase_Phase.phase_Steady);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_1_ACS_Tx, true);
                ObjComm.Pol_UserInteractions(TestAction.Latch, ctype, true);
                // Getupdatedmsgs on the next line reads the messages gathered by this wait, so the
                // two calls must stay in this order.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the captured messages with the QPP subtest tag and coil type.
                // ValidateSubtest later reads QIPhaseControl and FWassersionMsgs from this object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.QPP, ctype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return returnvalue;
        }

        public bool ValidateTest()
        {
            bool returnvalue = false;
            if (_qivalidation.Count > 0)
            {
                // Grading writes sub-step entries into the test case's own result object, and its
                // current result is then passed back to UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No stored capture makes the whole case TERMINATED, with a message asking to
                // check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.TERMINATED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return returnvalue;
        }

        /// <summary>
        /// Evaluates the sub-steps strictly in order. Each one is added to testobj when it is
        /// decided, so the report stops at the first TERMINATED or FAIL sub-step.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool returnvalue = false;
            QiDataResultsModel.QITestResult testSubStep1 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Establish communication with BSUT", 0);
            QiDataResultsModel.QITestResult testSubStep2 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Configure DC Load of 3.75W (Vr=12V, Iload=312.5mA)", 1);
            testSubStep2 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Configure DC Load of 2.5W (Vr=12V, Iload=208.3mA)", 1);
            QiDataResultsModel.QITestResult testSubStep3 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Verify power transfer reaches stable operating point", 2);

            QiDataResultsModel.QITestResult testSubStep4 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Configure DC Load of 7.5W (Vr=12V, Iload=625mA)", 3);
            QiDataResultsModel.QITestResult testSubStep5 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Verify power transfer reaches stable operating point", 4);

            QiDataResultsModel.QITestResult testSubStep6 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Configure DC Load of 7.5W (Vr=14V, Iload=536mA)", 5);
            QiDataResultsModel.QITestResult testSubStep7 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Verify power transfer reaches stable operating point", 6);

            QiDataResultsModel.QITestResult testSubStep8 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Configure DC Load of 15W (Vr=14V, Iload=1071mA)", 7);
            QiDataResultsModel.QITestResult testSubStep9 = new QiDataResultsModel.QITestResult($"TD_1_10_1 : Verify power transfer reaches stable operating point", 8);
            // The 128 kHz phase anchors everything after it: its first message marks the end of
            // the window for the first load search.
            QIPhaseControl objqiPhase_PT128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PT128);
            if (objqiPhase_PT128 != null)
            {
                // The 360 kHz phase is searched from the 128 kHz phase index onward and must hold
                // a Control_Error message. Both phases together make sub-step 1 pass.
                QIPhaseControl objqiPhase_PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PT360, objqiPhase_PT128.index, 0, MsgType.Control_Error);
                if (objqiPhase_PT360 != null)
                {
                    testSubStep1.UpdateTestResult(TestResult.PASS);
                    testSubStep1.UpdateTestDesc("");
                    testobj.AddTest(testSubStep1);


                    //200mA + 112.5mA = 312.5 mA
                    //200mA + 8.33mA = 208.3 mA
                    string Irect1 = "312.5";
                    Irect1 = "208.3";
                    // The first load marker is searched only among assertion messages earlier than
                    // the first 128 kHz message. This requires that phase's message list to be
                    // non-empty, because First() throws otherwise.
                    AssersionMsg firstIrect_312 = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < objqiPhase_PT128.qIMsgs.First().dStartTime), 312.5);
                    if (firstIrect_312 != null)
                    {
                        testSubStep2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep2, firstIrect_312, $"Load current {Irect1}mA is applied at {StaticHelpers.FormatTime(firstIrect_312.dStartTime)}");
                        testobj.AddTest(testSubStep2);

                        //300mA + 325mA = 625 mA
                        AssersionMsg firstIrect_625 = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime > firstIrect_312.dStartTime), 625);
                        if (firstIrect_625 != null)
                        {
                            // For example, markers at 1.5 s and 8.0 s select only Control_Error
                            // messages with start times strictly between those two values.
                            List<QIMsg> qIMsg_TartPT360 = objqiPhase_PT360.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime > firstIrect_312.dStartTime && x.dStartTime < firstIrect_625.dStartTime);
                            // A result above zero is treated as the iMsgInd of the stable point.
                            // Zero or less fails sub-step 3, and the two out results are
                            // discarded.
                            int MsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(testSubStep3, out _, out _, qIMsg_TartPT360, 3, 5);
                            if (MsgInd>0)
                            {
                                testSubStep3.UpdateTestResult(TestResult.PASS);
                                // If no message in the window has that index, sub-step 3 still
                                // passes but carries no time mapping.
                                QIMsg stableoperatingpoint = qIMsg_TartPT360.Find(x => x.iMsgInd == MsgInd);
                                if (stableoperatingpoint != null)
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep3, stableoperatingpoint, $"Power level stable operating point found at {StaticHelpers.FormatTime(stableoperatingpoint.dStartTime)}");
                                testobj.AddTest(testSubStep3);

                                // Sub-step 4 is reported after sub-step 3 even though its marker
                                // was found first. The marker was needed earlier as the upper
                                // bound of sub-step 3's window.
                                testSubStep4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep4, firstIrect_625, $"Load current 625mA applied at {StaticHelpers.FormatTime(firstIrect_625.dStartTime)}");
                                testobj.AddTest(testSubStep4);


                                // The 536 mA marker must come after the 625 mA marker. The
                                // assertion list is filtered by time before the exact-load lookup.
                                AssersionMsg Irect_536 = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime > firstIrect_625.dStartTime), 536);
                                if (Irect_536 != null)
                                {
                                     // Rebuilds the window between the 625 mA and 536 mA markers,
                                     // reusing the list variable from the previous check.
                                     qIMsg_TartPT360 = objqiPhase_PT360.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime > firstIrect_625.dStartTime && x.dStartTime < Irect_536.dStartTime);
                                    MsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(testSubStep5, out _, out _, qIMsg_TartPT360, 3, 5);
                                    if (MsgInd > 0)
                                    {
                                        testSubStep5.UpdateTestResult(TestResult.PASS);
                                        stableoperatingpoint = qIMsg_TartPT360.Find(x => x.iMsgInd == MsgInd);
                                        if (stableoperatingpoint != null)
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep5, stableoperatingpoint, $"Power level stable operating point found at {StaticHelpers.FormatTime(stableoperatingpoint.dStartTime)}");
                                        testobj.AddTest(testSubStep5);

                                        testSubStep6.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep6, Irect_536, $"Load current 536mA applied at {StaticHelpers.FormatTime(Irect_536.dStartTime)}");
                                        testobj.AddTest(testSubStep6);

                                        // Finding 1071 mA is searched only after 536 mA. If it is
                                        // absent, sub-step 8 is TERMINATED and sub-step 9 never
                                        // runs.
                                        AssersionMsg Irect_1071 = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime > Irect_536.dStartTime), 1071);
                                        if (Irect_1071 != null)
                                        {
                                            qIMsg_TartPT360 = objqiPhase_PT360.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime > Irect_536.dStartTime && x.dStartTime < Irect_1071.dStartTime);
                                            MsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(testSubStep7, out _, out _, qIMsg_TartPT360, 3, 5);
                                            if (MsgInd > 0)
                                            {
                                                testSubStep7.UpdateTestResult(TestResult.PASS);
                                                stableoperatingpoint = qIMsg_TartPT360.Find(x => x.iMsgInd == MsgInd);
                                                if (stableoperatingpoint != null)
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep7, stableoperatingpoint, $"Power level stable operating point found at {StaticHelpers.FormatTime(stableoperatingpoint.dStartTime)}");
                                                testobj.AddTest(testSubStep7);

                                                testSubStep8.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep8, Irect_1071, $"Load current 1071mA applied at {StaticHelpers.FormatTime(Irect_1071.dStartTime)}");
                                                testobj.AddTest(testSubStep8);

                                                // With no later marker, this window is open-ended.
                                                // It runs from the 1071 mA marker to the last
                                                // Control_Error message in the 360 kHz phase.
                                                qIMsg_TartPT360 = objqiPhase_PT360.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime > Irect_1071.dStartTime);
                                                MsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(testSubStep9, out _, out _, qIMsg_TartPT360, 3, 5);
                                                if (MsgInd > 0)
                                                {
                                                    testSubStep9.UpdateTestResult(TestResult.PASS);
                                                    stableoperatingpoint = qIMsg_TartPT360.Find(x => x.iMsgInd == MsgInd);
                                                    if (stableoperatingpoint != null)
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testSubStep9, stableoperatingpoint, $"Power level stable operating point found at {StaticHelpers.FormatTime(stableoperatingpoint.dStartTime)}");
                                                    testobj.AddTest(testSubStep9);
                                                }
                                                else
                                                {
                                                    // A missing stable point is graded FAIL, not
                                                    // TERMINATED, because the load marker itself was
                                                    // found.
                                                    testSubStep9.UpdateTestResult(TestResult.FAIL);
                                                    testSubStep9.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                                    testobj.AddTest(testSubStep9);
                                                }
                                            }
                                            else
                                            {
                                                testSubStep7.UpdateTestResult(TestResult.FAIL);
                                                testSubStep7.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                                testobj.AddTest(testSubStep7);
                                            }
                                        }
                                        else
                                        {
                                            // Earlier sub-steps up to 7 are already recorded as
                                            // PASS. Only sub-step 8 is added here.
                                            testSubStep8.UpdateTestResult(TestResult.TERMINATED);
                                            testSubStep8.UpdateTestDesc("Load current 1071mA was not applied, verify setup and rerun");
                                            testobj.AddTest(testSubStep8);
                                        }
                                    }
                                    else
                                    {
                                        testSubStep5.UpdateTestResult(TestResult.FAIL);
                                        testSubStep5.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                        testobj.AddTest(testSubStep5);
                                    }
                                }
                                else
                                {
                                    testSubStep6.UpdateTestResult(TestResult.TERMINATED);
                                    testSubStep6.UpdateTestDesc("Load current 536mA was not applied, verify setup and rerun");
                                    testobj.AddTest(testSubStep6);
                                }
                            }
                            else
                            {
                                testSubStep3.UpdateTestResult(TestResult.FAIL);
                                testSubStep3.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                testobj.AddTest(testSubStep3);
                            }
                        }
                        else
                        {
                            // Sub-step 3 stays unreported on this path, because its window could
                            // not be bounded without the 625 mA marker.
                            testSubStep4.UpdateTestResult(TestResult.TERMINATED);
                            testSubStep4.UpdateTestDesc("Load current 625mA was not applied, verify setup and rerun");
                            testobj.AddTest(testSubStep4);
                        }

                    }
                    else
                    {
                        testSubStep2.UpdateTestResult(TestResult.TERMINATED);
                        testSubStep2.UpdateTestDesc($"Load current {Irect1}mA was not applied, verify setup and rerun");
                        testobj.AddTest(testSubStep2);
                    }
                }
                else
                {
                    testSubStep1.UpdateTestResult(TestResult.TERMINATED);
                    testSubStep1.UpdateTestDesc($"360KHz PTPhase packet sequence was not found, Verify setup and rerun");
                    testobj.AddTest(testSubStep1);
                }
            }
            else
            {
                // Only sub-step 1 is added when the 128 kHz phase is missing, and none of the load
                // checks run.
                testSubStep1.UpdateTestResult(TestResult.TERMINATED);
                testSubStep1.UpdateTestDesc($"128KHz PTphase packet sequence was not found, Verify setup and rerun");
                testobj.AddTest(testSubStep1);
            }

            return returnvalue;
        }
    }
}
