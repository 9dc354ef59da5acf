/*
 * Runs a detachment scenario in which the tester sends proprietary packets between control error
 * packets, then grades whether it reached power transfer while doing so. ExecuteTestcase follows
 * the same capture flow as test 16: open the service, prompt, wait against the two-element status
 * from AddStatusMsgs16a, and store the messages. ValidateTest passes the first capture to
 * ValidateSubtest2, which needs a Power_transfer_Phase. It then runs
 * validatePropPacketwithControlError over that phase's messages. That helper checks thirteen
 * vendor-specific types through ValidatepropMessages, and all of them report into one sub-result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// 5.3.5.1 detachment: FOD detection threshold:(a) simulate silent human detachment,Pro packets send between successive control error packets
    /// </summary>
    public class TD_5_3_5_1_Test_16a : iTestCase
    {
        #region PITest properties
        /// <summary>
        /// Must be set before either PITest method runs, since both read the test id, the selection
        /// flag and the result object through it.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only index 0, and an empty list becomes a
        /// FAIL.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region constructor
        public TD_5_3_5_1_Test_16a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting empty lets ValidateTest detect a run that captured nothing.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region PITest Methods
        /// <summary>
        /// Excute the current test case and save messages in to QI phases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is started and stopped whether or not the test is selected; only the
            // capture steps in between depend on m_IsSelected.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                string strStepName = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase ot not," + Environment.NewLine +
                    "Update PASS if enters. else FAIL" + Environment.NewLine;
                // StartTestCase gets 21, 2 here, where test 16 uses 21, 1; the prompts, pause and
                // wait that follow are the same sequence.
                ObjComm.StartTestCase(21, 2);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, true, isAlwaysPrompted: true, referenceMsgs: false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.TestEnd, true, isAlwaysPrompted: true, referenceMsgs: false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs16a());
                // A skipped run still stores its messages below, so ValidateTest finds a helper
                // and preserves SKIPPED rather than failing.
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
                // A SKIPPED result is kept and ValidateSubtest2 is not called.
                if (test.TestResult == TestResult.SKIPPED)
                {
                    test.TestResult = TestResult.SKIPPED;
                }
                else
                {
                    ValidateSubtest2(test, qIvalidationhelpers[0]);
                }

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retval;
        }
        #endregion
        #region Qi Test case 16
        /// <summary>
        /// 5.3.5.1 detachment: FOD detection threshold:(a) simulate silent human detachment
        /// Subtest 2
        /// </summary>
        /// <param name="testobj"></param>
        /// <returns></returns>
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool ret = false;
            QITestResult qiTest1 = new QITestResult("TD 5_3_5_1_#16(a)(1.a) : Establish communication and continue into power transfer phase.", 1);
            QITestResult qiTest2 = new QITestResult("TD 5_3_5_1_#16(a)(1.b) : Send T = 250ms between successive control error packets", 2);
            QITestResult qiTest3 = new QITestResult("TD 5_3_5_1_#16(a)(1.c) : sending proprietary packet between successive control error packets", 3);
            // The power transfer phase is looked up with the arguments 0, 26; finding it is the
            // only condition qiTest1 checks.
            AppFrameWork.QIPhaseControl PTphase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, AppFrameWork.Phase_Type.Power_transfer_Phase, 0,26);
            if (PTphase != null)
            {
                // Reaching the phase is itself the pass condition for qiTest1, and the proprietary
                // checks run only inside it.
                qiTest1.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(qiTest1);
                //Validation of Control error messages.
                validatePropPacketwithControlError(qiTest3, PTphase);
                // qiTest3 is added once, after all thirteen type checks have written their results
                // into it.
                testobj.AddTest(qiTest3);
            }
            else
            { 
                // Without a power transfer phase the proprietary checks are skipped entirely, and
                // only the failed qiTest1 is reported.
                qiTest1.UpdateTestResult(TestResult.FAIL);
                qiTest1.UpdateTestDesc("Tester failed to sustain communication to power transfer phase with Proprietary packets,Verify setup and re-run again.",-1);
                testobj.AddTest(qiTest1);
            }
              
            return ret;
        }
        /// <summary>
        /// Runs ValidatepropMessages on the same phase message list for thirteen vendor-specific
        /// types, in a fixed order, each writing into the same qITest.
        /// </summary>
        private bool validatePropPacketwithControlError(QITestResult qITest, AppFrameWork.QIPhaseControl qIPhase)
        {
            bool ret = false;
            bool passed = false;
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific24);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific25);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific40);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific41);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific56);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific72);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific88);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific104);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific120);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific132);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific164);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific196);
            ValidatepropMessages(qITest, qIPhase.qIMsgs, MsgType.Vendor_Specific226);
            return ret;
        }
        /// <summary>
        /// Looks up a Reply message of propType through GetQImessage, then asks GetImmediateQImsg
        /// for the CRC-decoded message it pairs with that one. A missing proprietary message and a
        /// missing control error message give different FAIL texts.
        /// </summary>
        private void ValidatepropMessages(QITestResult qITest, List<QIMsg> qimsgs, MsgType propType)
        {
            QIMsg msg = ObjComm.objhelper.GetQImessage(qimsgs, false, propType, MsgCategory.Reply, 0, 0);
            if (msg != null)
            {
                QIMsg multiplepingmsg = ObjComm.objhelper.GetImmediateQImsg(qimsgs, msg, true, MsgDecodedEnum.CRC);
                if (multiplepingmsg != null)
                {
                    // Each type writes PASS or FAIL into the shared qITest, so the final outcome
                    // depends on how UpdateTestResult treats successive calls across the thirteen
                    // types.
                    qITest.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("Tester unable to send Control Error message, verfy capture and confirm failure", -1);
                }
            }
            else
            {
                // No Reply message of this type was captured in the phase, so the control error
                // check for it never runs.
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Tester unable to send Proprietary message, verfy capture and confirm failure", -1);
            }
            
        }
        /// <summary>
        /// Status messages for the application
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs16a()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            // Two elements, numbered 1 and 2: the first is keyed on ProprietaryHeader to show that
            // communication was established, and the second on Vendor_Specific24 to show
            // proprietary traffic between control errors.
            StatusMessageElement stateelement = new StatusMessageElement(MsgType.ProprietaryHeader, false, 1, MsgDecodedEnum.CRC);
            stateelement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stateelement.strNotreceivedExpData = "Tester yet to establishes Communication with BSUT, please adjust the coil!";
            statusElements.Add(stateelement);
            StatusMessageElement stateelement1 = new StatusMessageElement(MsgType.Vendor_Specific24, false, 2, MsgDecodedEnum.CRC);
            stateelement1.strReceivedExpData = "Tester sent Proprietary messages between Control Error messages.";
            stateelement1.strNotreceivedExpData = "Tester yet to send Proprietary messages, please adjust the coil !";
            statusElements.Add(stateelement1);
            return new StatusMessage(statusElements, 2);
        }
        #endregion
    }
}
