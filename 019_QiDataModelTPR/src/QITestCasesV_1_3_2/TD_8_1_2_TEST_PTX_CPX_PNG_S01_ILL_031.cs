/*
 * Runs one protocol test case that sends the PTx tester a fixed leading byte followed by random
 * data, then captures and checks the tester's Proprietary_0x58 packet. ExecuteTestcase starts the
 * service for the test id and, for a selected case, sends the bytes. It then runs a
 * stop-then-start interaction, waits for the packet and saves the capture in a QIvalidationhelper.
 * ValidateTest must come next. It hands the first saved capture and the test's result object to
 * Validate812, and reports NotCompleted with a rerun hint when nothing was saved. The comm object
 * and helper list tie the two steps together.
 */
using AppFrameWork;
using TelroTraTPR;
using System.Collections.Generic;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_031 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the random bytes of the most recent selected run.
        /// </summary>
        private List<byte> payload = new List<byte>();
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
        /// The list starts empty, which is how ValidateTest detects that no capture was made.
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_031()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // Open the log file
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null);
            // If the case is unselected, no bytes are sent and no helper is saved; the service is
            // still stopped.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Five fresh random bytes are drawn on each selected run.
                payload = ObjComm.objhelper.getrandomData(5);

                List<byte> byGiven = new List<byte>();
                // The leading byte has the same value that appears in the awaited type name
                // Proprietary_0x58; the five random bytes follow it, so six bytes are sent.
                byGiven.Add(0x58);
                byGiven.AddRange(payload);
                // Starts the test with these bytes before the stop and start interactions below.
                this.ObjComm.StartTestCase_V_1_3((int)TestAction.StopTest, CoilType.PTx, SectionID.PROTOCOL, false, true, byGiven);
                this.ObjComm.Pol_UserInteractions(TestAction.StopTest, CoilType.PTx, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.PTx, true, true, false);

                // Waits, with the one-minute delay setting, for the element from AddStatusMsgs;
                // Getupdatedmsgs must follow so it reads the captured messages.
                this.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Saves the capture under subtest int_16 and the PTx coil; only index 0 is
                // validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.int_16, CoilType.PTx));
            }
            ObjComm.Stop_Service(this.testCase.TestId.ToString(), null);
            return bResult;
        }
        public bool ValidateTest()
        {
            bool bResult = false;

            // Zero saved helpers means there is nothing to validate.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Calls UpdateTestResult with whatever Validate812 set on the result object.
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
                QITestResult qITestDataRate = new QITestResult("TD_8_1_2 : Verify Proprietary/5 packet");
                QITestResult testTerminateStatus = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);
                double rt5 = 0.00;
                // Validates Proprietary_0x58, giving Validate812 -1 and MsgDecodedEnum.NONE along
                // with the helper and the result object.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.Proprietary_0x58, -1, AppFrameWork.MsgDecodedEnum.NONE, ObjComm);
            }
            catch (Exception ex)
            {
                // Errors are logged with the test id and go no further, so the caller still
                // updates the result.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Testing, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MessageList = new List<StatusMessageElement>();
            // The single element watched for is Proprietary_0x58, with one text for arrival and
            // one for while it is pending.
            StatusMessageElement sme = new StatusMessageElement(MsgType.Proprietary_0x58, false, 1);
            sme.strReceivedExpData = "Tester sent proprietary/5 packet.";
            sme.strNotreceivedExpData = "Tester yet to send proprietary/5 packet!";
            MessageList.Add(sme);

            return new StatusMessage(MessageList, 1);
        }
    }
}
