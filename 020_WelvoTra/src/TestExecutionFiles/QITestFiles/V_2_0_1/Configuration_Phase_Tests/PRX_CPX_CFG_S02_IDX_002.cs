/*
 * Runs a configuration-phase test in which the device sends its ID packet, then checks the
 * packet's major/minor version pair against an allowed table and checks its manufacturer code.
 * ExecuteTestcase builds the helper, starts the test on the tester, waits for the expected
 * messages and stores the captured packets. ValidateTest later reads the first stored capture and
 * hands its ID packet to the helper's checks. The helper field is set only in ExecuteTestcase, so
 * validation has to run after execution.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_0_1.Configuration_Phase_Tests
{
    public class PRX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Created in ExecuteTestcase, not in the constructor; until then it is null, and any
        /// validation that reaches it throws and is only logged.
        /// </summary>
        Helper_PRX_CPX_CFG_S02_IDX_004 _helperClass = null;
        /// <summary>
        /// Maps each allowed major version to the minor versions accepted with it; the helper
        /// receives the whole table.
        /// </summary>
        Dictionary<int,List<int>> MajorMinorVersionCombo = new Dictionary<int,List<int>>();
        public PRX_CPX_CFG_S02_IDX_002()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            // Filled once per instance; Dictionary.Add throws on a repeated key, so a new minor
            // for an already listed major must go into that major's existing list.
            InitializeMajorMinorVersionCombo();
        }
        private void InitializeMajorMinorVersionCombo()
        {
            // With these two entries the table lists 1.2, 1.3 and 2.0 as the allowed pairs.
            MajorMinorVersionCombo.Add(1, new List<int>() { 2, 3 });
            MajorMinorVersionCombo.Add(2, new List<int>() { 0 });
        }
        public override bool ExecuteTestcase()
        {
            bool executed = false;
            //Instantiate the helper class
            _helperClass = new Helper_PRX_CPX_CFG_S02_IDX_004(ObjComm,testCase);            
            // Stop_Service below runs whether or not the test is selected, so start and stop stay
            // paired.
            ObjComm.Start_Service(testCase.TestId);
            //Check if the testcase is selected in the UI or not
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Arguments are the configuration test section, test number 2 in that section, the
                // configuration-response command and the coil type of this result.
                ObjComm.startTestCase_V201((int)SectionID.SectionID_V201_Configuration_Tests, 2, (int)ConfigCommands.ConfigurationResponse, testCase.TestResultObject.TestCoilType);
                //Monitor for the message to return a response. Allow for additional 3 secs
                ObjComm.waitforvalidMsgs(_TestResultTimeOut_Sec, _TestResultPollingPeriod_Sec, ObjComm.iFWmsupdateCount, _helperClass.AddStatusMsgs());
                //Add the packets that monitored by the framework to list qIvalidationhelpers. This will be checked later
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return executed;
        }
        /// <summary>
        /// Validate the number of test cases as per the configurations. 
        /// </summary>
        public override bool ValidateTest()
        {
            bool valid = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first capture is checked; ExecuteTestcase adds at most one per run.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]); //receive test result object
                    // Re-submits the result that ValidateSubtest left on the object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // The list is empty when the test was not selected or execution stopped before
                    // the add, so the result is marked not complete instead of pass or fail.
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {

                // Exceptions are logged with the method name and not rethrown, so the result keeps
                // whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return valid;
        }
        /// <summary>
        /// Add the test cases if applicable and log the test cases and update the result and description properly
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool executed = false;
            // Both sub-results go to the helper, which fills them; the titles and indices 1 and 2
            // identify the two checks.
            QITestResult te1 = new QITestResult("Verify Major version and Minor version of ID data packet", 1);
            QITestResult te3 = new QITestResult("Verify Manufacturer ID", 2);
            try
            {
                // Find returns the first Identification message in capture order, or null when
                // none was logged.
                QIMsg iDMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                if (iDMsg != null)
                {
                    // Versions are checked first, then the manufacturer code, and both write into
                    // the same parent result.
                    _helperClass.ValidateMajorMinorVersionsCombo(testobj, te1, iDMsg, MajorMinorVersionCombo);
                    _helperClass.ValidateManufacturereCode(testobj, te3, iDMsg);
                }
                else
                {
                    // Without an ID packet neither check can run, so the parent result is set not
                    // complete with an explanation.
                    testobj.UpdateTestResult(TestResult.NOT_COMPLETE);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return executed;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
