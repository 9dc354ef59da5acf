/*
 * Runs a configuration-phase test that starts test number 8 of the configuration section, waits
 * for the status messages its helper lists, and stores the capture. All result logic lives in the
 * helper: ValidateTest passes it the test case and the whole list of captures and returns its
 * verdict.
 */
using AppFrameWork;
using Newtonsoft.Json;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_0_1.Configuration_Phase_Tests
{
    public class PRX_CPX_CFG_S05_BPX_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Created in the constructor with the communication object, so ObjComm must already be set
        /// when this class is constructed.
        /// </summary>
        Helper_PRX_CPX_CFG_S05_BPX_001 objHelperTestCase = null;
        public PRX_CPX_CFG_S05_BPX_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            objHelperTestCase = new Helper_PRX_CPX_CFG_S05_BPX_001(ObjComm);
        }
        public override bool ExecuteTestcase()
        {
            bool executed = false;           
            // Paired with Stop_Service below, which runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);  //Start the service with the test id            
            if (testCase.TestResultObject.m_IsSelected)
            {                
                ObjComm.startTestCase_V201((int)SectionID.SectionID_V201_Configuration_Tests, 8, (int)ConfigCommands.ConfigurationResponse, testCase.TestResultObject.TestCoilType);
                ObjComm.waitforvalidMsgs(_TestResultTimeOut_Sec, _TestResultPollingPeriod_Sec, ObjComm.iFWmsupdateCount, objHelperTestCase.AddStatusMsgs());
                // At most one capture is added per selected run; the helper decides what an empty
                // list means.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
            }            
            ObjComm.Stop_Service(testCase.TestId);  //Stop the service with the test id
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
                // The helper receives every capture, not only the first, and writes the result
                // itself.
                valid = objHelperTestCase.ValidateTest(testCase,qIvalidationhelpers);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so valid stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return valid;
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
