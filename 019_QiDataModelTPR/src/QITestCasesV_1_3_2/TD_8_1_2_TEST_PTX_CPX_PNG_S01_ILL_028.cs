/*
 * Runs one protocol test case on a PTx tester and checks the WPID/lo message it captures.
 * ExecuteTestcase always opens and closes the service log for the test id. Only a selected case
 * sends its decoded bytes, runs a stop-then-start interaction, waits up to the one-minute setting
 * for WPID/lo and records the capture in a QIvalidationhelper. ValidateTest, called afterwards,
 * hands the first recorded helper to Validate812 together with the test's result object. With no
 * recorded helper it sets NotCompleted and a rerun hint. Both steps share the comm object and the
 * helper list.
 */
using AppFrameWork;
using TelroTraTPR;
using System.Collections.Generic;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_028 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Written only by ExecuteTestcase on a selected run and read by ValidateTest, which
        /// expects it non-null.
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
        /// The empty list created here lets ValidateTest report NotCompleted when ExecuteTestcase
        /// has not captured anything.
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_028()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // Open the log file
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null);
            // When the case is not selected, nothing is sent or captured and no helper is added,
            // which leads ValidateTest into its NotCompleted branch.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> byGiven = new List<byte>();
                // The bytes sent come from EnumDecodeV_1_3 for this class's enum value, passed
                // with -1.
                byGiven = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_028, -1);
                // The tester is configured with these bytes before the stop and start interactions
                // that follow.
                this.ObjComm.StartTestCase_V_1_3((int)TestAction.StopTest, CoilType.PTx, SectionID.PROTOCOL, false, true, byGiven);

                this.ObjComm.Pol_UserInteractions(TestAction.StopTest, CoilType.PTx, true, true, false);
                this.ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.PTx, true, true, false);

                // Waits for the WPID/lo element from AddStatusMsgs; the messages are collected by
                // Getupdatedmsgs only after this call returns.
                this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Records the capture under subtest int_16 for the PTx coil; a second selected run
                // on the same instance appends another entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.int_16, CoilType.PTx));
            }
            // Closes the service for the test id on both the selected and unselected paths.
            ObjComm.Stop_Service(this.testCase.TestId.ToString(), null);
            return bResult;
        }
        public bool ValidateTest()
        {
            bool bResult = false;

            // An empty list here means no capture exists for this instance.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Calls UpdateTestResult with the result that Validate812 stored on the same
                // result object.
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
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.MSG_WPID_LO, 2330273, AppFrameWork.MsgDecodedEnum.WPID, ObjComm);

            }
            catch (Exception ex)
            {
                // Validation errors are written to the debug log with the test id and swallowed
                // rather than passed to the caller.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Testing, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MessageList = new List<StatusMessageElement>();
            // The element watched for is MSG_WPID_LO, with one text for when it arrives and one
            // for while it is still awaited.
            StatusMessageElement sme = new StatusMessageElement(MsgType.MSG_WPID_LO, false, 1);
            sme.strReceivedExpData = "Tester sent WPID/lo packet.";
            sme.strNotreceivedExpData = "Tester yet to send WPID/lo packet!";
            MessageList.Add(sme);

            return new StatusMessage(MessageList, 1);
        }
    }

}
