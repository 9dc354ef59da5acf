using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    /// <summary>
    /// Send ID Packet
    /// Result : Pass when Major Version in ID packet is equal to the value of parameter Version.Major, and the Minor version in the ID packet is equal to 
    /// the value of parameter Version.Minor and checks the manufafcturer code is same as defined in the configuration
    /// </summary>
    class PRX_CPX_CFG_S02_IDX_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Created in ExecuteTestcase, not here, so it is null until the test has run;
        /// ValidateSubtest relies on that run having happened first.
        /// </summary>
        Helper_PRX_CPX_CFG_S02_IDX_004 _helperClass = null;
        /// <summary>
        /// Single-element lists holding the only accepted Major and Minor values, passed to the
        /// shared helper that expects lists.
        /// </summary>
        List<int> expectedMajorVersion = new List<int>();
        List<int> expectedMinorVersion = new List<int>();
        public PRX_CPX_CFG_S02_IDX_004()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            //For all the Configurations in AW1 and .2 the Version.Major and Version.Minor values are 2 and 1 respectively
            //which is base value. So hard coding it just for this test case. Those does not need to be configurable
            expectedMajorVersion.Add(2);
            expectedMinorVersion.Add(1);
        }
        public override bool ExecuteTestcase()
        {
            bool executed = false;
            //Instantiate the helper class
            _helperClass = new Helper_PRX_CPX_CFG_S02_IDX_004(ObjComm,testCase);            
            //Start the service with the test id
            ObjComm.Start_Service(testCase.TestId);
            //Check if the testcase is selected in the UI or not
            if (testCase.TestResultObject.m_IsSelected)
            {                
                // Section and test number 14 select this case on the tester; the number must match
                // the tester's own test table.
                ObjComm.startTestCase_V201(
                    (int)SectionID.SectionID_V201_Configuration_Tests,
                    14,
                    (int)ConfigCommands.ConfigurationResponse,
                    testCase.TestResultObject.TestCoilType);
                //Monitor for the message to return a response. Allow for additional 3 secs
                ObjComm.waitforvalidMsgs(_TestResultTimeOut_Sec, _TestResultPollingPeriod_Sec, ObjComm.iFWmsupdateCount, _helperClass.AddStatusMsgs());
                //Add the packets that monitored by the framework to list qIvalidationhelpers. This will be checked later
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
            }
            //Stop the service with the test id
            ObjComm.Stop_Service(testCase.TestId);
            // Always false; callers get the outcome from the test result object, not from this
            // return value.
            return executed;
        }

        /// <summary>
        /// Validate the number of test cases as per the configurations. If more than 1 test cases are required, then override this function
        /// Call the validateSubtest function from this for additional test cases
        /// </summary>
        public override bool ValidateTest()
        {
            bool valid = false;
            try
            {
                // Only the first capture is validated; any later helpers in the list are ignored.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]); //receive test result object
                    // Re-applies the result already set by ValidateSubtest so the update path runs
                    // once more at test-case level.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);//workaround for maxforce
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            // Always false; exceptions are only logged, so a throw inside validation leaves
            // whatever result was already recorded.
            return valid;
        }
        /// <summary>
        /// Add the test cases if applicable and log the test cases and update the result and description properly
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool executed = false;
            try
            {
                QITestResult te1 = new QITestResult("Verify the Major Version");
                QITestResult te2 = new QITestResult("Verify the Minor Version");
                QITestResult te3 = new QITestResult("Verify the Manufacturer ID");

                // Find returns the first Identification packet only; later ID packets in the same
                // capture are not checked.
                QIMsg iDMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                if (iDMsg != null)
                {
                    // Major and Minor are each compared against the single allowed value, 2 and 1.
                    _helperClass.ValidateMajorAndMinorVersions(testobj, te1, te2, iDMsg, expectedMajorVersion, expectedMinorVersion);
                    _helperClass.ValidateManufacturereCode(testobj, te3, iDMsg);
                }
                else
                {
                    // With no ID packet none of the three sub-results is added, so the case is
                    // reported Not_Complete rather than Fail.
                    testobj.UpdateTestResult(TestResult.NOT_COMPLETE);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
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
