/*
 * Runs an extended-calibration check on an MPP transmitter. ExecuteTestcase captures one packet
 * log during the 25 W sequence, and ValidateTest passes that log to ValidateSubTest.
 * ValidateSubTest hands all checking to MPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper, and
 * results reach the test case through the QITestResult object given to the helper as _testobj.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.In_power_transfer_test;
using QiDataResultsModel;
using System;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    /// <summary>
    /// Test Case Id :  6.2.5.4.4 Extended Calibration
    /// 
    /// Objective
    /// The objective of this test is to verify that calibration did not terminate if the calibration extended bit is 
    /// set from the PTxDUT 
    /// </summary>
    public class MPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false on every path. Start_Service and Stop_Service run even when the case is
        /// not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bContinue = false;
            CoilType selectedCoil;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                selectedCoil = CoilType.MPP_Coil;

         
                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                // Unlike the other two calibration cases, this call also passes a sub-test ID
                // taken from the test case enum, along with scenario 10.
                ObjComm.startTestCase_MPP_25W(10, selectedCoil, MPP_TestCase_Phase_25W.Complete, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                
                // Both mating and removal use the MPP coil here, whereas the other calibration
                // cases mate with PRU_PAD.
                ObjComm.Pol_UserInteractions(TestAction.Mating, selectedCoil, true);
                ObjComm.Pol_UserInteractions(TestAction.Removal, selectedCoil, true);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), currentSubTestPhase, selectedCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bContinue;
        }

        public override bool ValidateTest()
        {
            bool bContinue = false; 
            // An empty list means nothing was captured, so the case is marked NOT_EXECUTED.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bContinue;
        }
         
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            try
            {
                // The helper is created inside the try block, so a failure while building or
                // running it is logged rather than propagated.
                MPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper _mPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper = new MPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper()
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = this.testCase,
                    _testobj = testobj
                };
                // Runs every check with false as its only argument and records the results on
                // _testobj, the same object the caller supplied.
                _mPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper.ValidateSubTest(false);
                 testobj= _mPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper._testobj;
                  
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
          
            // Returns true even when an exception was logged. ValidateTest ignores this value.
            return true;
        }
    }
}
