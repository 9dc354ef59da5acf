/*
 * Runs one TPR primary-coil test case in which the tester starts a session with no extra bytes,
 * then checks that an Identification packet was sent within the identification and configuration
 * phase. ExecuteTestcase opens the service and, only for a selected case, drives the tester,
 * prompts the user twice, waits for the AddStatusMsgs expectation with a 180 argument and stores
 * the captured messages. Unlike the delegating cases, ValidateTest does the check itself. It finds
 * the phase and then the packet in the first capture, fills a sub-result with PASS or FAIL and a
 * description, and attaches it to the parent result. With no capture the parent becomes
 * NotCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_3_TEST_PTX_CPX_PNG_S01_SIG_001 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object from GetTesterCommCfgObject; ObjComm can replace it
        /// before a run.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set through testCase before either entry point runs, because TestId and
        /// TestResultObject are read from it unchecked.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one capture per selected run, but only index 0 is validated.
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
        public TD_8_1_3_TEST_PTX_CPX_PNG_S01_SIG_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty so that an unselected run leaves Count at zero for ValidateTest.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Started ahead of the selection check so that the final Stop_Service closes it on
            // both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, Convert.ToInt16("223", 10));
            // When false, no session traffic or capture happens and ValidateTest reports
            // NotCompleted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Execute test case
                ObjComm.StartTestCase_V_1_3(Convert.ToInt16(3), CoilType.TPR_Primary, SectionID.Proprietary, false, true, null, false, -1, true, 0, false, false);

                // Interact with user
                ObjComm.Pol_UserInteractions(TestAction.Connection_Established, CoilType.TPR_Primary);

                // The 180-argument wait below begins only after this prompt and the connection
                // prompt have returned.
                ObjComm.Pol_UserInteractions(TestAction.LowPower_Disabled, CoilType.TPR_Primary);

                // Acquire status update for test case
                ObjComm.waitforvalidMsgs(10, Convert.ToInt16(180), ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Get the update messages from QI_TesterCommCfg
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            // Closes the session whether or not the case was selected.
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
                // Checks only the first capture; the sub-result is added to TestResultObject,
                // passed in as qITest.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the current TestResult of TestResultObject back through UpdateTestResult
                // after the sub-result has been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured the phase cannot be looked up, so the case becomes
                // NotCompleted with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetVal;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                // Created before the lookups so that each branch has a sub-result to fill; the 1
                // argument is passed through as given.
                QITestResult qITestPhase = new QITestResult("TD_8_1_3 : Verify Identification packet", 1);
                // A null return means the capture holds no matching identification and
                // configuration phase, which fails the sub-result with a setup hint.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                   Phase_Type.Identification_And_Configuration_Phase, 0, 1);
                if (qIPhase != null)
                {
                    // The Identification packet is searched only inside the phase found above;
                    // null means it was not captured there.
                    QIMsg expectedmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Identification);
                    if (expectedmsg != null)
                    {
                        qITestPhase.UpdateTestResult(TestResult.PASS);
                        // The start time is formatted in milliseconds through
                        // StaticHelpers.FormatTime for the pass description.
                        qITestPhase.UpdateTestDesc("Tester sent ID data packet at " + StaticHelpers.FormatTime(expectedmsg.dStartTime, Units.MILLI));
                        // Ties the sub-result to the packet's global index and its start and stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPhase, expectedmsg.GlobalPktIndex, expectedmsg.dStartTime, expectedmsg.dStopTime);
                    }
                    else
                    {
                        qITestPhase.UpdateTestResult(TestResult.FAIL);
                        qITestPhase.UpdateTestDesc("Tester unable to send ID packet, Verify the setup and re-run.");
                    }
                }
                else
                {
                    qITestPhase.UpdateTestDesc("BSUT unable to enter into Identification and configuration phase , verify the setup and re-run.");
                    qITestPhase.UpdateTestResult(TestResult.FAIL);
                }
                // Reached after all three branches, so each call adds exactly one sub-result
                // unless an exception is thrown first.
                qITest.AddTest(qITestPhase);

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
            // Builds the expectation that waitforvalidMsgs tracks: one Identification element,
            // with the false and 1 arguments and the 1 given to StatusMessage passed through
            // unchanged.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement elem5 = new StatusMessageElement(MsgType.Identification, false, 1);
            elem5.strReceivedExpData = "Tester sent ID packet.";
            elem5.strNotreceivedExpData = "Tester yet to send ID packet!";
            lstStatusMsgs.Add(elem5);

            return new StatusMessage(lstStatusMsgs,1);
        }
    }
}
