/*
 * Drives one protocol test case against a PTx tester and then judges what it captured.
 * ExecuteTestcase opens the service log for the test id. Only when the case is selected does it
 * load this case's bytes, start the tester, run a stop-then-start interaction, wait for a WPID/hi
 * message and store the capture as a QIvalidationhelper. ValidateTest must run afterwards. It
 * passes the first stored helper and the test's result object to Validate812, or marks the case
 * NotCompleted when nothing was captured. The comm object and the helper list are the state both
 * steps share.
 */
using AppFrameWork;
using TelroTraTPR;
using System.Collections.Generic;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_027 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled only by ExecuteTestcase on a selected run. ValidateTest reads its Count and first
        /// item, so it must not be null.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Starts with an empty helper list, so calling ValidateTest before any run takes the
        /// NotCompleted branch instead of dereferencing null.
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_027()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // Open the log file
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null);
            // An unselected case skips sending and capture and adds no helper, so it later
            // validates as NotCompleted; the service is still stopped below.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> byGiven = new List<byte>();
                // The bytes sent to the tester come from EnumDecodeV_1_3 for this case's own enum
                // value.
                byGiven = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_027, -1);
                // The test case is started with these bytes before the two user interaction calls
                // below, which run stop and then start.
                this.ObjComm.StartTestCase_V_1_3((int)TestAction.StopTest, CoilType.PTx, SectionID.PROTOCOL, false, true, byGiven);

                this.ObjComm.Pol_UserInteractions(TestAction.StopTest, CoilType.PTx, true, true, false);
                this.ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.PTx, true, true, false);

                // Waits on the status message built by AddStatusMsgs with the one-minute delay
                // setting; Getupdatedmsgs on the next line must come after this wait so it reads
                // what was captured.
                this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the captured messages with subtest int_16 and the PTx coil; each selected
                // run appends one more helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.int_16, CoilType.PTx));
            }
            // Runs whether or not the case was selected, closing the service opened at the start.
            ObjComm.Stop_Service(this.testCase.TestId.ToString(), null);
            return bResult;
        }
        public bool ValidateTest()
        {
            bool bResult = false;

            // Zero helpers means ExecuteTestcase captured nothing, because the case was unselected
            // or not run yet.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Calls UpdateTestResult with whatever result Validate812 left on the result
                // object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bResult;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;

            try
            {
                QITestResult qITestDataRate = new QITestResult("TD_8_1_2 : Verify WPID packet");
                QITestResult testTerminateStatus = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);
                double rt5 = 0.00;
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.MSG_WPID_HI, 2330273, AppFrameWork.MsgDecodedEnum.WPID, ObjComm);

            }
            catch (Exception ex)
            {
                // An exception from validation is logged with the test id and not rethrown, so the
                // outer ValidateTest still goes on to update the result.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Testing, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MessageList = new List<StatusMessageElement>();
            // The single element waited for is MSG_WPID_HI; the two texts below cover its received
            // and still-missing states.
            StatusMessageElement sme = new StatusMessageElement(MsgType.MSG_WPID_HI, false, 1);
            sme.strReceivedExpData = "Tester sent WPID/hi packet.";
            sme.strNotreceivedExpData = "Tester yet to send WPID/hi packet!";
            MessageList.Add(sme);

            return new StatusMessage(MessageList, 1);
        }
    }

}
