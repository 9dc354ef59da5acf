/*
 * Captures status messages for one test case and validates them with the Cloak Ping 360 OV helper.
 * ExecuteTestcase must run before ValidateTest. It starts the service, sets up the IUT coil,
 * brings up the RST power transfer load and then the IUT initial load, waits, and stores the
 * messages. ValidateTest reads the first stored entry, or marks the test Blocked when none exists.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping
{
    public class MPP_PTX_POW_Cloak_Ping_360_OV_NPM : TCExecutionAbstract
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
            bool result = false;

            // Start_Service and the Stop_Service call at the end bracket the whole method and are
            // not skipped when the test is unselected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.IUT; //hardcoded

                ObjComm.startTestCase_MPP_25W(14, coilType, MPP_TestCase_Phase_25W.Testsetup_Phase, true, true, SubTestID: DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.SubTestID));
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_PowTransfer, CoilType.RST, true, true, false);  //hardcoded RST as discussed
                // The initial load on the tested coil follows the power transfer load on RST, and
                // the wait below begins only after both.
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_Initial, coilType, true, true, false);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //--------prm_Testcase_Execution----------
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPM_POWER_CONSUMPTION_MEASUREMENT, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        //--------------------Validate-------------------
        public override bool ValidateTest()
        {

            // The returned flag stays false; the verdict is kept in the test result object
            // instead.
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return result;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {
                QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.MPP_PTX_POW_Cloak_Ping_360_OV_Helper testhelper = new CommonTCHelperMethods.MPP_PTX_POW_Cloak_Ping_360_OV_Helper
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };

                // The helper reads the stored messages and writes the outcome into testobj; a
                // fresh helper is built on each call, so no helper state carries over between
                // runs.
                testhelper.ValidateSubTest();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return result;
        }
    }
}
