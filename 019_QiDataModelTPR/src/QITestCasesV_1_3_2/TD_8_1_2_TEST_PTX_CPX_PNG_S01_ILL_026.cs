/*
 * Runs one TPR primary-coil test case in which the tester starts a proprietary-section session
 * with extra bytes decoded from the Illegal_CFG_BP entry with an argument of 5, then checks for a
 * Configuration packet. ExecuteTestcase opens the service and, only for a selected case, decodes
 * those bytes, starts the tester, prompts the user twice, waits for the AddStatusMsgs expectation
 * and stores the capture. ValidateTest relies on that capture. It passes the first stored helper
 * to Validate812 with 0 and MsgDecodedEnum.CFG, which writes into testCase.TestResultObject, and
 * marks the result NotCompleted when no capture exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_026 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object from GetTesterCommCfgObject, replaceable through
        /// ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, since both read TestId and
        /// TestResultObject from it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One capture is added per selected run; only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Property which get QIvalidationhelper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Property which get test case deatisl
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Property which gets QI_TesterCommCfg
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_026()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty rather than null so that the Count check in ValidateTest works
            // after an unselected run.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Opening the service before the selection check lets the final Stop_Service close it
            // on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, Convert.ToInt16("223", 10));
            // An unselected case sends nothing and stores no capture, so ValidateTest reports
            // NotCompleted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionalcustomizablebytes = new List<byte>();
                // The decoded list replaces the empty one created above; 5 is passed through to
                // EnumDecodeV_1_3 unchanged.
                additionalcustomizablebytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_CFG_BP, Convert.ToInt16(5));
                // Execute test case
                ObjComm.StartTestCase_V_1_3(Convert.ToInt16(2), CoilType.TPR_Primary, SectionID.Proprietary, false, true,
                    additionalcustomizablebytes, false, -1, true);

                // Interact with user
                ObjComm.Pol_UserInteractions(TestAction.Connection_Established, CoilType.TPR_Primary);

                // The message wait below starts only after both prompts have returned.
                ObjComm.Pol_UserInteractions(TestAction.LowPower_Disabled, CoilType.TPR_Primary);

                // Acquire status update for test case
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Get the update messages from QI_TesterCommCfg
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            // Runs for selected and unselected cases alike.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }
        /// <summary>
        /// Validate test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is judged, and the nested overload stores the verdict on
                // TestResultObject.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the current TestResult of TestResultObject through UpdateTestResult
                // once validation has run.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture the case cannot be judged, so it is marked NotCompleted with a
                // setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetVal;
        }
        /// <summary>
        /// Delegates the Configuration packet check to Validate812; when called from
        /// ValidateTest(), qITest and testCase.TestResultObject are the same object.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            // Exceptions are logged with the test id and swallowed, so the outer ValidateTest
            // still runs its UpdateTestResult step.
            try
            {
                QITestResult qICfgPacket = new QITestResult("TD_8_1_2 : Verify Configuration packet");
                QITestResult qITerminateTestcase = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);
                double t = 0;
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Configuration, 0, MsgDecodedEnum.CFG, ObjComm);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }
            return bRetVal;
        }
        /// <summary>
        /// Status message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the one Configuration expectation, with the texts for received and not yet
            // received, that waitforvalidMsgs tracks.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement elem5 = new StatusMessageElement(MsgType.Configuration);
            elem5.strReceivedExpData = "Tester sent CFG packet.";
            elem5.strNotreceivedExpData = "Tester yet to send CFG packet!";
            lstStatusMsgs.Add(elem5);

            return new StatusMessage(lstStatusMsgs);
        }
    }
}
