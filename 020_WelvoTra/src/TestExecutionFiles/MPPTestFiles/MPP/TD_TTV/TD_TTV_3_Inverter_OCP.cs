/*
 * Runs the service and waits for messages over a fixed 180 s estimated window, keeping the capture
 * in one validation helper for ValidateTest. No MPP subtest is started; the wait runs on whatever
 * the tester is already doing. When the test is not selected, no helper is stored, and validation
 * then records INCOMPLETE with a request to check the setup and rerun.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using WelvoTra.MPP_Development;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.TD_TTV
{
    public class TD_TTV_3_Inverter_OCP : TCExecutionAbstract
    {
        public TD_TTV_3_Inverter_OCP()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // Capture happens only for a selected test; the service is started and stopped either
            // way.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The 180 s estimate does not depend on how many test cases are selected. Messages
                // are collected from the current iFWmsupdateCount onward.
                ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10,
                           iEstTimeSecs: 180,
                           iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: new StatusMessage(new List<StatusMessageElement>(), 0));
                // The coil type comes from the test result object.
                qIvalidationhelpers.Add(item: new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP_NEG, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // This list is empty unless ExecuteTestcase ran for a selected test.
            if (qIvalidationhelpers.Count > 0) // if all SubTest are captured.
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the main result after ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", reqInd: -1);
            }
            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            
            try
            {
            }
            catch (Exception)
            {
            }
            return retVal;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
