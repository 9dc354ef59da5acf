/*
 * Runs the Digital Ping 360 CPM test. ExecuteTestcase starts the communication service, runs the
 * setup phase for the IUT coil, establishes the RST power transfer load and the IUT initial load,
 * and waits for status messages. It stores them as a power consumption measurement helper and then
 * stops the service. ValidateTest must follow; it checks the first stored helper through the
 * Digital Ping 360 kHz helper, or marks the test Blocked if nothing was captured.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping
{
    public class MPP_PTX_POW_Digital_Ping_360_CPM : TCExecutionAbstract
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
                CoilType ptxTstTo = CoilType.IUT;

                // The sub-test ID is derived from the test case enum by EnumHelper rather than by
                // the database lookup used in the Cloak Ping OV test classes.
                ObjComm.startTestCase_MPP_25W(12, ptxTstTo, MPP_TestCase_Phase_25W.Testsetup_Phase, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_PowTransfer, CoilType.RST, true, true, false);  //hardcoded RST as discussed
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_Initial, ptxTstTo, true, true, false);

                // Getupdatedmsgs is called only after this wait returns, so the stored messages
                // follow both load steps.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPM_POWER_CONSUMPTION_MEASUREMENT, ptxTstTo));
            }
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
                // testobj in ValidateSubTest is this same result object, so the helper's verdict
                // is what gets applied here.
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
                QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.MPP_PTX_POW_Digital_Ping_360kHz_Helper testhelper = new CommonTCHelperMethods.MPP_PTX_POW_Digital_Ping_360kHz_Helper
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };

                // The helper shares this test's communication object, test case and result object
                // and writes its verdict into testobj.
                testhelper.validateSubTest();
            }
            catch (Exception ex)
            {
                // Unlike the other test classes, the log entry names the test ID rather than the
                // enum; the exception is swallowed and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestId + " --> ValidateSubTest()" + ex?.ToString());
            }

            return result;
        }
    }
}
