/*
 * Captures tester messages for one test case and turns the capture into a pass, fail or
 * inconclusive result. The constructor takes the tester communication object from QI_TesterCommCfg
 * and starts with an empty helper list. ExecuteTestcase fills that list with one helper holding
 * the updated messages, but only when the test case is selected. ValidateTest then hands the first
 * helper to ValidateSubTest and reapplies the result already on the test object. When no capture
 * was stored, it marks the test INCONCLUSIVE instead.
 */
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.TD_TTV
{
    /// <summary>
    /// Kest Accuracy and Transmitter Tuning capacitor switching between Ping and Power transfer
    /// </summary> 
    public class TD_TTV_1_Kest_Accuracy_and_Tuning_cap_switching_Check : TCExecutionAbstract
    {
        public TD_TTV_1_Kest_Accuracy_and_Tuning_cap_switching_Check()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool status = default;
            ObjComm.Start_Service(testCase.TestId, null);
            // An unselected test case stores nothing, so qIvalidationhelpers stays empty and
            // ValidateTest later reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            // Stop_Service runs whether or not the test case was selected, so every Start_Service
            // call is paired with a stop.
            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = default;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = default;
            try
            {

            }
            catch (Exception)
            {

            }
            return status;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
