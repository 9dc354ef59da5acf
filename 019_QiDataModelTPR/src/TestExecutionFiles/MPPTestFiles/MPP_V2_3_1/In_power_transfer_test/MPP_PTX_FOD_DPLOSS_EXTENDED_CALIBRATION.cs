/*
 * Runs one operator-guided power transfer capture and hands what was captured to a separate
 * calibration helper for checking. ExecuteTestcase starts the service and prompts the operator.
 * When the case is selected, it also starts the test, mates, enters power transfer, waits for
 * messages and stores them as one validation helper. ValidateTest then reads the first stored
 * helper through ValidateSubTest, or fails the case when nothing was stored. The stored helper
 * list is the only state passed from execution to validation, so ExecuteTestcase must run first.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.In_power_transfer_test;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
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
        /// Stop_Service runs whether or not the case is selected, so a service started for an
        /// unselected case is still stopped.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isExecuted_DuringExecution = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.CoilDesignName150; //2325G3201-01

                // Both prompts are modal OK boxes, so the DUT is powered with a clear surface
                // before the test starts, and mating only begins after the second click.
                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // The capture is started before mating so that messages from the moment of mating
                // onward are collected.
                ObjComm.startTestCase_MPP_25W(10, coilType, MPP_TestCase_Phase_25W.Power_Transfer_Only, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Mate here

                ObjComm.Pol_UserInteractions(TestAction.MateTest, coilType, true, true, true);


                // Mating is done with the same design 150 coil type that is later stored with the
                // captured messages.
                ObjComm.Pol_UserInteractions(TestAction.PowerTranfer, coilType, true, true, true);
                // wait for valid qi packets (rep == 0, not last pkt) to be captured for time out of 20 sec, this guarantee that data selector is in valid window. A (min/min) should be negotiated
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));//wait 120s for valid identification message
                // Update data collection
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return isExecuted_DuringExecution;
        }

        /// <summary>
        /// Only the first stored helper is checked. With one capture per run this is the Subtest1
        /// data added in ExecuteTestcase. An empty list means nothing was captured, and the case
        /// fails with a setup message.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isBestSubtestErrorCode = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This re-applies the result that the helper left on the test result object, so it
                // is the helper's verdict that gets recorded.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");// Pre/post validation error
            }

            return isBestSubtestErrorCode;
        }

        /// <summary>
        /// Builds the calibration helper from the shared communication object, the captured
        /// packets, the test case and the result object, and runs it with isPro set to true. An
        /// exception is written only to the debug log file and true is still returned. ValidateTest
        /// then records whatever result the object holds at that point.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            try
            {
                bool isPro = true;

                MPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper helper = new MPP_PTX_FOD_DPLOSS_EXTENDED_CALIBRATION_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj,
                };

                helper.ValidateSubTest(isPro);
                testobj = helper._testobj;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ToFile, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return true;
        }

    }
}
