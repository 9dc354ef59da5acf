/*
 * Runs a coil test in which the tester is expected to send two Control Error packets around the
 * FOD phase, then grades the captured trace. ExecuteTestcase starts the service, drives the tester
 * and the operator prompts, waits for the packets listed by AddStatusMsgs and stores the captured
 * messages as one QIvalidationhelper in the list. ValidateTest grades the first stored helper: it
 * finds the FOD phase and the negotiation phase before it, then records two sub results. The first
 * is whether the FOD phase was found. The second is whether the packet decoded as 1 (FOD/rf)
 * starts before the packet decoded as 0 (FOD/qf). The testCase property must be set before either
 * method runs, since both read it.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_4_TEST_PTX_CPX_NEG_S07_FOD_001 : iTestCase
    {
        /// <summary>
        /// testCase starts null and is never assigned in this class, yet ExecuteTestcase and both
        /// ValidateTest overloads dereference it, so the caller must set it first.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_4_TEST_PTX_CPX_NEG_S07_FOD_001()
        {
            // The comm object is obtained from QI_TesterCommCfg.GetTesterCommCfgObject, and the
            // validation list starts empty so ValidateTest can tell whether a capture was stored.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            var result = false;
            // Start_Service and Stop_Service run on every call whether or not the test is
            // selected; only the tester steps in between depend on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(4, CoilType.COIL_PTX, SectionID.MULTIPLE_COIL_COMMAND, false, true);
                ObjComm.Pol_UserInteractions(TestAction.Take_Coil_Action, CoilType.COIL_TPR, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_Action, CoilType.COIL_PTX, true, true);

                // The wait uses the expectations built by AddStatusMsgs, then wraps the messages
                // returned by Getupdatedmsgs in one helper; a run that is not selected adds
                // nothing to the list.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                _qivalidation.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }

        public bool ValidateTest()
        {
            var result = false;
            // Only the first stored helper is graded; an empty list, as left by an unselected run,
            // gives FAIL_NO_MSGS with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_NO_MSGS);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var result = false;
            try
            {
                var qiSubTest1Result = new QITestResult("TD_8_3_4 : Verify Second Control error packet", 1);
                var qiSubTest2Result1 = new QITestResult("TD_8_3_4 : Verify Sequence of packet", 2);

                // The FOD phase lookup gates the whole check: when it returns null, sub test 1 is
                // added as FAIL and the packet order is never examined.
                var qifod_Qfphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FOD, 0, 2);
                if (qifod_Qfphase != null)
                {
                    qiSubTest1Result.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qiSubTest1Result);

                    // Control Error packets are gathered from the negotiation phase found before
                    // the FOD phase's index, not from the FOD phase itself.
                    var qiprevphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qifod_Qfphase.index);
                    if (qiprevphase != null)
                    {
                        var fod_Qfmsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiprevphase.qIMsgs, MsgType.Control_Error);
                        QIMsg firstcontrolerrormsg = null;
                        // Stops at the first packet whose first control error parameter decodes to
                        // 0; only this FOD/qf packet's index and timing are mapped onto sub test
                        // 2.
                        foreach (var ele in fod_Qfmsgs)
                        {
                            var FOD_Qfval = ObjComm.objhelper.GetQIdecodedElement(ele.iMsgElements, MsgDecodedEnum.PARAMETER_1_CONTROL_ERROR);
                            if (FOD_Qfval.DecodedVal == 0)
                            {
                                firstcontrolerrormsg = ele;
                                qiSubTest2Result1.UpdateTestDesc("Inserted FOD/qf data packet is " + FOD_Qfval.ParamValue.ToString() + " observed at " + firstcontrolerrormsg.dStartTime.FormatTime(Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTest2Result1, ele.GlobalPktIndex, ele.dStartTime, ele.dStopTime);
                                break;
                            }
                        }
                        QIMsg secondcontrolerrormsg = null;
                        // A second pass over the same list picks the first packet decoding to 1,
                        // the FOD/rf packet, without mapping its timing.
                        foreach (var element in fod_Qfmsgs)
                        {
                            var FOD_Qfval = ObjComm.objhelper.GetQIdecodedElement(element.iMsgElements, MsgDecodedEnum.PARAMETER_1_CONTROL_ERROR);
                            if (FOD_Qfval.DecodedVal == 1)
                            {
                                secondcontrolerrormsg = element;
                                qiSubTest2Result1.UpdateTestDesc("Inserted FOD/rf data packet is " + FOD_Qfval.ParamValue.ToString() + " observed at " + secondcontrolerrormsg.dStartTime.FormatTime(Units.MILLI));
                                break;
                            }
                        }

                        if (firstcontrolerrormsg != null)
                        {
                            if (secondcontrolerrormsg != null)
                            {
                                // Passes only when the qf packet starts strictly later than the rf
                                // one; for example qf at 120 ms and rf at 100 ms passes, while
                                // equal start times fall to PARTIALLY_COMPLETE.
                                if (firstcontrolerrormsg.dStartTime > secondcontrolerrormsg.dStartTime)
                                {
                                    qiSubTest2Result1.UpdateTestResult(TestResult.PASS);
                                    qiSubTest2Result1.UpdateTestDesc("FOD_rf packet is swapped with FOD_qf");

                                }
                                else
                                {
                                    qiSubTest2Result1.UpdateTestDesc("FOD_rf packet is not swapped with FOD_qf, Verify the setup and rerun");
                                    qiSubTest2Result1.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                                }
                            }
                            else
                            {
                                qiSubTest2Result1.UpdateTestDesc("Tester unable to send FOD/rf packet ,Verify the setup and rerun");
                                qiSubTest2Result1.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                            }
                        }
                        else
                        {

                            qiSubTest2Result1.UpdateTestDesc("Tester unable to send FOD/qf packet ,Verify the setup and rerun");
                            qiSubTest2Result1.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                        }
                        qITest.AddTest(qiSubTest2Result1);
                    }
                    else
                    {
                        // Sub test 1 has already been added as PASS here; it is switched to
                        // PARTIALLY_COMPLETE and added again, and sub test 2 is not added.
                        qiSubTest1Result.UpdateTestDesc("BSUT could not enter into negotiation Phase,Verify the setup and rerun");
                        qiSubTest1Result.UpdateTestResult(TestResult.PARTIALLY_COMPLETE);
                        qITest.AddTest(qiSubTest1Result);
                    }
                }
                else
                {
                    qiSubTest1Result.UpdateTestDesc("Tester unable to send two Control error packets,Verify the setup and rerun");
                    qiSubTest1Result.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiSubTest1Result);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test case name, so sub results added before
                // it stay in qITest and the method returns result unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CriticalError, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex.ToString());
            }
            return result;
        }
        /// <summary>
        /// Describes the packets the wait in ExecuteTestcase looks for: two Control Error messages
        /// numbered 1 and 2, each carrying the text for when it has or has not arrived; the 2 given
        /// to StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageelements = new List<StatusMessageElement>();

            var se = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Type);
            se.strReceivedExpData = "Tester sent FOD/rf data packet.";
            se.strNotreceivedExpData = "Tester yet to send FOD/rf data packet, please adjust the coil!";
            statusMessageelements.Add(se);

            var s2 = new StatusMessageElement(MsgType.Control_Error, false, 2, MsgDecodedEnum.Type);
            s2.strReceivedExpData = "Tester sent FOD/qf data packet.";
            s2.strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!";
            statusMessageelements.Add(s2);
            return new StatusMessage(statusMessageelements, 2);
        }
    }
}
