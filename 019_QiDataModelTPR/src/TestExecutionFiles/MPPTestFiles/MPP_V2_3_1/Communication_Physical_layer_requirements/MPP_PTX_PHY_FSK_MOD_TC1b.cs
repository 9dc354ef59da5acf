using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;



/*****************************
* Comment : This is a Compliance Testcase.  
* Modify the below sections for testcase execution

*  ExecuteTestcase -->   Following code will execute the PTx with PRU and capture the messages.
*  ValidateTest    -->   Refer ValidateSubTest
*  ValidateSubTest -->   This API will validate the PTx with helper class and update the result.

******************************/
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    /// <summary>
    /// FSK modulation test TC1b. It shares the helper and flow with TC1a, and the sub-test ID from
    /// the enum selects the variant.
    /// </summary>
    public class MPP_PTX_PHY_FSK_MOD_TC1b : TCExecutionAbstract
    {
        //Object Declaration, Properties and contructors from the base class  

        public override void PreExecutionCheck() { }

        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            //service initializations
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                //Test case logic goes here

                AppFrameWork.CoilType objCoilType = AppFrameWork.CoilType.ECoil24;

                // Power-mode argument 6 and the sub-test ID from the enum; the helper
                // distinguishes TC1a from TC1b through _testCase.
                ObjComm.startTestCase_MPP(6, objCoilType, AppFrameWork.MPP_TestCase_Phase.Communication, true, true, null, AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.READY_FOR_BPP_SIGNAL, AppFrameWork.CoilType.ECoil1);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.TEST_SYSTEM_READY, objCoilType);

                // Waits with arguments 10 and 180, the same as TC1a.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.All_messages, objCoilType));
            }

            //service exits
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            //Validation logic goes here
            if (qIvalidationhelpers.Count > 0) { ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]); testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); }
            // If the capture list is empty, no result is updated and the result stays at its prior
            // state.
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bretVal = false;
            //Sample test case logic goes here
            try
            {
                // Reads qIvalidationhelpers[0] directly and ignores both method parameters, so it
                // needs at least one capture.
                MPP_PTX_PHY_FSK_MOD_TC1_Helper _instace = new MPP_PTX_PHY_FSK_MOD_TC1_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = qIvalidationhelpers[0],
                    _testCase = testCase,
                    _testobj = testCase.TestResultObject
                };
                _instace.ValidateSubTest();
            }
            catch (Exception e)
            {
                // Logs the exception and returns normally; any partial helper results remain on
                // the result object.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Iteration, $"{testCase.TestCaseEnum.ToString()}" + " --> ValidateTest()" + e);
            }
            return bretVal;
        }
        //Other Helper functions to be added in the same file right here
    }
}
