/*
 * Runs the service and collects messages for a fixed 180 s estimated window, storing them in one
 * validation helper. ValidateTest later hands that helper to ValidateSubTest. ValidateTest marks
 * the result INCOMPLETE when ExecuteTestcase added no helper, which happens when the test is not
 * selected. Unlike the power transfer tests, no MPP subtest is started before waiting, and the
 * coil type comes from the test result object.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using WelvoTra.MPP_Development;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.TD_TTV
{
    public class TD_TTV_2_CEP_Gain_Settings : TCExecutionAbstract
    {
        public TD_TTV_2_CEP_Gain_Settings()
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
            // An unselected test still brackets the service but captures nothing.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The estimated time is fixed at 180 s, not scaled by the number of selected
                // cases. The current iFWmsupdateCount is passed as the previous index.
                ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10,
                    iEstTimeSecs: 180,
                    iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: new StatusMessage(new List<StatusMessageElement>(), 0));
                // The coil type is read from the test result object, not fixed.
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
            // Only ExecuteTestcase fills this list, so it must run first.
            if (qIvalidationhelpers.Count > 0) // if all SubTest are captured.
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the main result after ValidateSubTest has run.
                testCase.TestResultObject.UpdateTestResult(res: testCase.TestResultObject.TestResult);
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
