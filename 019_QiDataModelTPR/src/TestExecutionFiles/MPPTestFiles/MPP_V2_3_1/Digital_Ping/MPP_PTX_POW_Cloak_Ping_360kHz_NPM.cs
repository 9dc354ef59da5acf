/*
 * Runs the Cloak Ping 360 kHz test in two steps that share the list of validation helpers.
 * ExecuteTestcase starts the communication service with default arguments, starts the setup phase
 * for the IUT coil, establishes the RST power transfer load and then the IUT initial load, waits
 * for status messages and stores them. ValidateTest then passes the first stored helper to the
 * Cloak Ping 360 kHz helper, which records the verdict; with no helper, the test is marked
 * Blocked.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping
{
    public class MPP_PTX_POW_Cloak_Ping_360kHz_NPM : TCExecutionAbstract
    {
        private string powerMode = string.Empty;

        public override void PreExecutionCheck()
        {
            powerMode = DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.MPP_CLOAK_POWDC);
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId);

            //------------------TEST OUT-----------------------
            if (testCase.TestResultObject.m_IsSelected)
            {
                int SubTestId = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                CoilType ptxTstTo = CoilType.IUT;

                byte StringToDecimalData = 6;   //hardcoded
                // Unlike the OV test classes, the sub-test ID comes from EnumHelper by enum and is
                // passed by position after an explicit null argument.
                ObjComm.startTestCase_MPP_25W(StringToDecimalData, ptxTstTo, MPP_TestCase_Phase_25W.Testsetup_Phase, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_PowTransfer, CoilType.RST, true, true, false);  //hardcoded RST as discussed
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_Initial, ptxTstTo, true, true, false);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Only runs with m_IsSelected set add an entry, so qIvalidationhelpers stays empty
                // for unselected tests.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPM_POWER_CONSUMPTION_MEASUREMENT, ptxTstTo));
            }
            // Stop_Service runs for selected and unselected tests alike.
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        //--------------------Validate-------------------
        public override bool ValidateTest()
        {

            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The helper updates this same result object, so the current TestResult is pushed
                // back through UpdateTestResult.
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
                CommonTCHelperMethods.MPP_PTX_POW_Cloak_Ping_360kHz_Helper testhelper = new CommonTCHelperMethods.MPP_PTX_POW_Cloak_Ping_360kHz_Helper
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };

                testhelper.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // A failed validation is logged with the enum name and swallowed; the method
                // returns false either way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return result;
        }
    }
}
