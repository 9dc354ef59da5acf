/*
 * Runs configuration-phase test number 10; its sub-test id and the number of selected conditions
 * come from shared MPP_Helper state rather than from this class. The constructor sets the shared
 * multiple-condition flag. ExecuteTestcase runs the test, waits for a time scaled by the selected
 * count and stores the capture. The helper then decides the result from the test case and all
 * captures.
 */
using AppFrameWork;
using Newtonsoft.Json;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_0_1.Configuration_Phase_Tests
{
    /// <summary>
    /// No access modifier, so the class is internal to its assembly.
    /// </summary>
    class PRX_CPX_CFG_S06_BPX : TCExecutionAbstract
    {
        Helper_PRX_CPX_CFG_S06_BPX objHelper_PRX_CPX_CFG_S06_BPX = null;
        public PRX_CPX_CFG_S06_BPX()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            // This is shared static state: it stays set for any later code that reads MPP_Helper
            // until something resets it.
            MPP_Helper.isMultipleCondition = true;
            objHelper_PRX_CPX_CFG_S06_BPX = new Helper_PRX_CPX_CFG_S06_BPX(ObjComm);
        }
        public override bool ExecuteTestcase()
        {
            bool executed = false;
            ObjComm.Start_Service(testCase.TestId);
            //Check if the testcase is selected in the UI or not
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The sub-test id comes from MPP_Helper instead of a configuration command, so it
                // must be set before execution.
                ObjComm.startTestCase_V201((SectionID_V201)SectionID.SectionID_V201_Configuration_Tests, 10, MPP_Helper.subTestId, testCase.TestResultObject.TestCoilType);

                // In the slot other tests fill with the polling period, this passes the
                // _2_MinutesDelay value times the number of selected conditions. For example, 3
                // selected gives three times that delay, and 0 gives 0. The status message lists
                // no expected packets.
                ObjComm.waitforvalidMsgs(_TestResultTimeOut_Sec, (ObjComm.QITimingParameters._2_MinutesDelay * MPP_Helper.noOfTestCaseSel), ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                //Add the packets that monitored by the framework to list qIvalidationhelpers. This will be checked later
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
            }
            //Stop the service with the test id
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
                // The helper sees every capture and writes the result itself.
                valid = objHelper_PRX_CPX_CFG_S06_BPX.ValidateTest(testCase, qIvalidationhelpers);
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
