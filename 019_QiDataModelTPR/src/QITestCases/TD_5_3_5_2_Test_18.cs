/*
 * Runs a detachment timing test and grades how long the BSUT keeps power after the tester's
 * configuration packet. ExecuteTestcase captures messages in the same way as the other cases, with
 * a single ProprietaryHeader status element. ValidateSubtest3 walks the phases by index. It
 * confirms a Power_transfer_Phase exists, steps back to the ping phase before it, then forward to
 * PTtr, to the next power transfer phase and to the TF phase after that. The final sub-result
 * compares the BstStatus start time in TF with the configuration header time against an 8 to
 * 24.028 second window.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// TD 5_3_5_2 #18 Test the functionality of 40mS initiate
    /// </summary>
    public class TD_5_3_5_2_Test_18 : iTestCase
    {
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, which both read the test id and
        /// result object through it.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase adds one helper per selected run; ValidateTest grades only the first.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_5_3_5_2_Test_18()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list at validation time means no capture was stored and leads to a FAIL.
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Excute the current test case and save messages in to QI phases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service and Stop_Service bracket the run regardless of selection.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                string strStepName = "Monitor Picoscope application and measure first edge of the header byte of the Configuration Packet to detach," + Environment.NewLine +
                    "Update Measured values.";

                // StartTestCase receives 22, 3 for this case; the start prompt, pause, end prompt
                // and waitforvalidMsgs then follow in the same order as the other cases.
                ObjComm.StartTestCase(22, 3);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, true, isAlwaysPrompted: true, referenceMsgs: false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.TestEnd, true, isAlwaysPrompted: true, referenceMsgs: false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs18());
                // A skip still stores the captured messages, so ValidateTest sees a helper and
                // keeps the SKIPPED state.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testObj.TestId, null);
            return retVal;
        }
        /// <summary>
        /// Validates the current test case and reports the result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult test = testCase.TestResultObject;
                // A skipped result bypasses ValidateSubtest3 and keeps its SKIPPED state.
                if (test.TestResult == TestResult.SKIPPED)
                {
                    test.TestResult = TestResult.SKIPPED;
                }
                else
                {
                    ValidateSubtest3(test, qIvalidationhelpers[0]);
                }

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retval;
        }
        /// <summary>
        /// 5.3.5.2_#18 Test the functionality of 40mS initiate
        /// Subtest 3
        /// </summary>
        /// <param name="testobj"></param>
        /// <returns></returns>
        public bool ValidateSubtest3(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool ret = false;
            QITestResult qiTest1 = new QITestResult("TD 5_3_5_2_#18(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult qiTest2 = new QITestResult("TD 5_3_5_2_#18(1.b): 11 bit Preamble checking", 2);
            QITestResult qiTest3 = new QITestResult("TD 5_3_5_2_#18(1.c): Signal strength packet as first packet", 3);
            QITestResult qiTest4 = new QITestResult("TD 5_3_5_2_#18(1.d) : Verify identification packet", 4);
            QITestResult qiTest5 = new QITestResult("TD 5_3_5_2_#18(1.e) : Verify configuration packet", 5);
            QITestResult qiTest7 = new QITestResult("TD 5_3_5_2_#18(1.g) : Verify Time Tstart", 6);
            QITestResult qiTest9 = new QITestResult("TD  5_3_5_2_#18(1.i) : Verifying recieved power packet exactly 24 seconds after Configuration packet", 8);
            //values to be validated
            QIMsg identmsg = null, configmsg = null;
            // This first lookup only proves a power transfer phase exists and supplies an index to
            // search backward from. If there is none, only a failed qiTest1 is reported.
            AppFrameWork.QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, 0);
            if (qIPhase != null)
            {
                // From here qIPhase is reused: at each step its index is the start point for the
                // next lookup, so these steps must stay in this order.
                qIPhase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.Ping_Phase, qIPhase.index);
                QIMsg receivesth = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Signal_Strength);
                // qiTest1 is graded with 40, the 40 mS named in its title, against the ping phase
                // found before the power transfer phase.
                m_ObjComm.objhelper.ValidatepingPhase(qiTest1, qIPhase, 40);
                testobj.AddTest(qiTest1);
                if (receivesth != null)
                { qiTest3.UpdateTestResult(TestResult.PASS); }
                else
                {
                    qiTest3.UpdateTestResult(TestResult.FAIL);
                    qiTest3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }
                testobj.AddTest(qiTest3);
                // If no PTtr phase is found here, the remaining checks cannot run and a tester
                // failure is reported.
                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.PTtr, qIPhase.index);
                if (qIPhase == null)
                {
                    qiTest2.UpdateTestResult(TestResult.FAIL);
                    qiTest2.UpdateTestDesc("Tester could not enter into identification and configuration phase, Verify and re-run the setup", -1);
                    testobj.AddTest(qiTest2);
                    return ret;
                }
                // Reached only when a PTtr phase follows the ping phase; the 11 passed here is the
                // preamble length named in qiTest2's title.
                m_ObjComm.objhelper.ValidatePreamble(qiTest2, qIPhase, 11);
                testobj.AddTest(qiTest2);
                // Unlike test 16, Power_Control_Hold_off is not among the compared messages, and
                // no hold-off sub-result is created.
                List<AppFrameWork.MsgType> compMsgs = new List<MsgType>() { AppFrameWork.MsgType.RPHeader, AppFrameWork.MsgType.ConfigHeader};
                // configmsg stays null when this returns false. That later turns qiTest9 into the
                // Configuration-message failure instead of a timing check, while qiTest7 is still
                // added.
                if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(qiTest7, qIPhase, compMsgs, 15))
                {
                    identmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, AppFrameWork.MsgType.RPHeader);
                    configmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, AppFrameWork.MsgType.ConfigHeader);
                    m_ObjComm.objhelper.VerifyIdentificationPacket(qiTest4, identmsg, 0, -1, -1, 0);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(qiTest5, configmsg, 0, 0, -1, -1, -1, -1, -1, -1);
                    
                    testobj.AddTest(qiTest4);
                    testobj.AddTest(qiTest5);

                }
                testobj.AddTest(qiTest7);
                // Moves from PTtr to the next power transfer phase and then to the TF phase after
                // it, whose BstStatus message marks the end of the timed interval.
                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, qIPhase.index);
                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.TF, qIPhase.index);
          
                QIMsg statusmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.BstStatus);
                if (configmsg != null)
                {
                    if (statusmsg != null)
                    {
                        // Both values are in seconds, as the limit text shows: a header at 2.000
                        // and a status at 22.500 give 20.5, which is inside the window and passes.
                        double timingdiff = statusmsg.dStartTime - configmsg.dStartheaderTime;
                        // The bounds are inclusive: exactly 8 or exactly 24.028 passes, 24.03
                        // fails as too slow, and 7.9 fails as too fast, each with its own
                        // description.
                        if (timingdiff < 8 || timingdiff > 24.028)
                        {
                            qiTest9.UpdateTestResult(TestResult.FAIL);
                            if (timingdiff > 24.028)
                                qiTest9.UpdateTestDesc("BSUT took more time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(timingdiff, Units.SECONDS) + ", Limit: [8Sec ~ 24.028Sec]", -1);
                            else if (timingdiff < 8)
                                qiTest9.UpdateTestDesc("BSUT took less time to remove power signal, Measured BSUT time " + StaticHelpers.FormatTime(timingdiff, Units.SECONDS) + ", Limit: [8Sec ~ 24.028Sec]", -1);
                        }
                        else
                        {
                            qiTest9.UpdateTestResult(TestResult.PASS);
                            qiTest9.UpdateTestDesc("Measured time BSUT to remove power signal is: " + StaticHelpers.FormatTime(timingdiff, Units.SECONDS) + ", Limit: [8Sec ~ 24.028Sec]", -1);

                        }
                    }
                    else { 
                    // No BstStatus in the TF phase means the end point is missing, reported as a
                    // failed detachment.
                    qiTest9.UpdateTestResult(TestResult.FAIL);
                    qiTest9.UpdateTestDesc("BSUT could not able to detach.", -1);
                    }
                }
                else
                {
                    qiTest9.UpdateTestResult(TestResult.FAIL);
                    qiTest9.UpdateTestDesc("Tester unable to send Configuration message, Verify setup and re-run.", -1);
                }
                // On every path past the PTtr check, qiTest9 is added last, after the ping,
                // preamble and identification results.
                testobj.AddTest(qiTest9);
            }
            else
            {
                qiTest1.UpdateTestResult(TestResult.FAIL);
                qiTest1.UpdateTestDesc("Tester could not enter into power transfer phase , Verify and re-run the setup",-1);
                testobj.AddTest(qiTest1);
            }
            return ret;
        }
        public StatusMessage AddStatusMsgs18()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            // A single status element keyed on a CRC-decoded ProprietaryHeader; its received text
            // asks the operator to watch the power signal for 24000mS, close to the 24.028 second
            // upper limit checked in ValidateSubtest3.
            StatusMessageElement stateelement = new StatusMessageElement(MsgType.ProprietaryHeader, false, 1, MsgDecodedEnum.CRC);
            stateelement.strReceivedExpData= "Tester entered Power Transfer phase, Monitor power signal for 24000mS.";
            stateelement.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            statusElements.Add(stateelement);
            return new StatusMessage(statusElements, 2);
        }
    }
}
