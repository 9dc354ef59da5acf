/*
 * Runs a certificate-length test that passes 24 to startTestCase_MPP and hands validation to
 * PTX_APX_CRT_LEN_004_MPP_Helper. ExecuteTestcase first settles whether authentication is
 * supported. If it is and the case is selected, messages are captured into qIvalidationhelpers; if
 * it is not, the case is marked FAIL. ValidateTest then passes the first captured helper to
 * ValidateSubTest, which wraps it with ObjComm in a new helper instance.
 */
using System;
using System.Windows.Forms;
using AppFrameWork;
using PelvoTec;
using LordeLix;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using static AppFrameWork.AppController;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CRT_LEN_006_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {

            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool Passed = false;
            // Does PTx supports Authentication?
            bool AuthSupport = projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthSupport_Query);
            DialogResult AuthSupport_Query = DialogResult.None;
            // The operator is asked only when the configuration does not already report support;
            // any answer other than Yes leaves support false.
            if (!AuthSupport)
            {
                AuthSupport_Query = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (AuthSupport_Query == DialogResult.Yes) AuthSupport = true;
            }
            if (AuthSupport)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    AppFrameWork.CoilType coilType = CoilType.Max_FAN;
                    ObjComm.startTestCase_MPP(24, coilType, MPP_TestCase_Phase.MPP_ExtnDataSequence);
                    // The transmitter is removed and then placed, in that order, before messages
                    // are awaited; the removal uses CoilType.Miniature1 and the placement uses
                    // coilType.
                    ObjComm.Pol_UserInteractions(TestAction.RemoveTx, CoilType.Miniature1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.PutTx, coilType, true, true);
                    ObjComm.waitforvalidMsgs();
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));
                }
                // Stop_Service runs whether or not the case was selected, pairing with
                // Start_Service above.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // This FAIL is kept by ValidateTest, whose SKIPPED branch runs only for results
                // not already FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return Passed;
        }
        public override bool ValidateTest()
        {
            bool Passed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                Passed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back through UpdateTestResult
                // after the helper has added its sub-tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return Passed;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Passed = false;
            // A new helper is built on each call with ObjComm and the captured data; the same
            // QiPktData also goes to its ValidateSubTest together with testCase.
            PTX_APX_CRT_LEN_004_MPP_Helper objPTX_APX_CRT_LEN_004_MPP_Helper = new PTX_APX_CRT_LEN_004_MPP_Helper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData
            };
            try
            {
                objPTX_APX_CRT_LEN_004_MPP_Helper.ValidateSubTest(testobj, QiPktData, testCase);
            }
            catch (Exception ex)
            {
                // Helper exceptions are logged at DebugMode level and swallowed, leaving the
                // result object as the helper left it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, testCase.TestCaseEnum + " --> ValidateTest()" + ex);
            }
            return Passed;
        }
    }
}
