/*
 * Measures the ping-test time of the BSUT's AC signal from a captured run. ExecuteTestcase starts
 * the service and, if the test is selected, starts the test case, sets up communication, pauses,
 * then verifies power and waits for the digital-ping prompt from AddStatusMsgs. It stores the
 * capture in qIvalidationhelpers. ValidateTest then grades entry 0 of that list by timing the span
 * from the digital ping being enabled to its removal. The test fails critically when nothing was
 * captured.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Security.Policy;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Holds the comm config, the test case details and the list of captures that ExecuteTestcase
    /// fills and ValidateTest reads.
    /// </summary>
    public class TD_5_3_2_2_Test4 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Backs ObjComm, and the methods use both names for it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_5_3_2_2_Test4()
        {
            // The comm config comes from the shared factory. The list starts empty, so validating
            // before a capture takes the critical-failure branch.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRes = false;
            ObjComm.Start_Service(testObj.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase(7, 1, CoilType.RX_TPRONLY, false, true);
                ObjComm.Pol_UserInteractions(TestAction.SetupCommunication, CoilType.RX_TPRONLY, true, true);
                // A WaitFor pause of 500 separates communication setup from the power step.
                ObjComm.WaitFor(500, null);
                ObjComm.Pol_UserInteractions(TestAction.VerifyRPPS_and_SetPower, CoilType.RX_TPRONLY, true, true);
                // Waits up to the two-minute delay parameter for the digital-ping status message.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                if (CommonHelper.IsSkip_testCase == true)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ForceSkip);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // Snapshots the captured messages under the AC-signal timing subtest. Validation
                // reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Verify_transmit_timing_for_AC_Signal, CoilType.RX_TPRONLY));

            }
            ObjComm.Stop_Service(testObj.TestId, null, false);
            return bRes;
        }
        public bool ValidateTest()
        {
            bool bRes = false;
            // An empty capture list fails critically here. Otherwise ForceSkip becomes SKIPPED, or
            // the capture is graded into the test result.
            if (qIvalidationhelpers.Count > 0)
            {
                if (testCase.TestResultObject.TestResult == TestResult.ForceSkip) testCase.TestResultObject.TestResult = TestResult.SKIPPED;
                else
                    ValidateTest(testCase.TestResultObject);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_CRITICAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRes;

        }
        /// <summary>
        /// Appends one sub-result, or marks qITest itself failed when no usable messages exist.
        /// Exceptions are logged and swallowed.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, double dPingtime = -1)
        {
            bool brs = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    List<QIMsg> fmsgs = qIvalidationhelpers[0].qIMsgs;
                    QITestResult TestRes2 = new QITestResult("5.3.2.2(3) : Measure t(pingtest) of AC signal ", 1);

                    // Narrows the capture to the attach and detach messages. If none are found,
                    // the parent result, not a sub-result, is marked a critical failure.
                    List<QIMsg> attchdetchmsgs = ObjComm.objhelper.GetAttachDetach(fmsgs, -1);
                    if (attchdetchmsgs.Count > 0)
                    {
                        // Timing needs both the Enable Digital Ping message in the RPP category
                        // and the matching removal message in the Other category.
                        QIMsg popmsg = ObjComm.objhelper.GetQImessage(attchdetchmsgs, true, MsgType.EnableDigitalPingPacket, MsgCategory.RPP);
                        if (popmsg != null)
                        {
                            QIMsg popupres = ObjComm.objhelper.GetQImessage(attchdetchmsgs, true, MsgType.RemoveDigitalPingPacket, MsgCategory.Other);
                            if (popupres != null)
                            {
                                // Passes only when the time lies strictly between 0 and 0.098, the
                                // limit printed as "<98mS". For example, 0.045 passes, while 0 or
                                // 0.1 is a non-critical failure.
                                double stabltime = ObjComm.objhelper.Get50perStabletime(popmsg, popupres, false, false);
                                if (stabltime > 0 && stabltime < 0.098)
                                    TestRes2.UpdateTestResult(TestResult.PASS);
                                else
                                    TestRes2.UpdateTestResult(TestResult.Fail_NonCritical);
                                TestRes2.UpdateTestDesc(" Time interval (Tpingtest) of AC signal is " + AppFrameWork.StaticHelpers.FormatTime(stabltime, Units.Mili_Sec) + ", Measured at: " + AppFrameWork.StaticHelpers.FormatTime(popmsg.dStartTime, Units.Mili_Sec) + ", Limit [𝑡pingtest <98mS]", -1);
                                // The measurement is recorded whether or not the step passed,
                                // keyed by the start time of the enable message.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tpingtest", popmsg.dStartTime.ToString(), stabltime.ToString(), Measurement_Unit.ms, "None"));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestRes2, popmsg.GlobalPktIndex, popmsg.dStartTime, popmsg.dStopTime);
                                qITest.AddTest(TestRes2, true);
                            }
                            else
                            {
                                // A missing removal message and a missing enable message both give
                                // the same critical failure text.
                                TestRes2.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                TestRes2.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                                qITest.AddTest(TestRes2, true);
                            }
                        }
                        else
                        {
                            TestRes2.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            TestRes2.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                            qITest.AddTest(TestRes2, true);
                        }
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                        qITest.UpdateTestDesc("Could not find digital ping, verify setup and re-run", -1);
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return brs;
        }
        /// <summary>
        /// Builds the single prompt shown while waiting, which reports whether the tester has
        /// entered the digital ping phase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StmsgArray = new List<StatusMessageElement>();
            StatusMessageElement stmsgEle = new StatusMessageElement(MsgType.EnableDigitalPingPacket, false, 1, MsgDecodedEnum.ByteToCheck);
            stmsgEle.strReceivedExpData = "Tester enabled Digital ping Phase.";
            stmsgEle.strNotreceivedExpData = "Tester yet to be in Digital Ping Phase!";
            StmsgArray.Add(stmsgEle);
            return new StatusMessage(StmsgArray, 3);
        }
    }
}
