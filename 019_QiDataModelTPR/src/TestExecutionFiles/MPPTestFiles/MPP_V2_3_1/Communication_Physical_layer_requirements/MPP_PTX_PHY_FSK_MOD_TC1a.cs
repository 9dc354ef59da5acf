using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;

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
    /// FSK modulation test TC1a. It runs on coil ECoil24, and all validation is delegated to
    /// MPP_PTX_PHY_FSK_MOD_TC1_Helper.
    /// </summary>
    public class MPP_PTX_PHY_FSK_MOD_TC1a : TCExecutionAbstract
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
                CoilType objCoilType = CoilType.ECoil24;
                // The sub-test ID taken from the enum is what separates TC1a from TC1b. Both start
                // with argument 6.
                ObjComm.startTestCase_MPP(6, objCoilType, MPP_TestCase_Phase.Communication, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.READY_FOR_BPP_SIGNAL, CoilType.ECoil1);
                ObjComm.Pol_UserInteractions(TestAction.TEST_SYSTEM_READY, objCoilType);
                // Uses a 180 wait argument here, compared with 600 in the ASK power-mode tests.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All_messages, objCoilType));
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
            // No capture means nothing is validated, and unlike the ASK tests no Error result is
            // set.
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bretVal = false;
            //Sample test case logic goes here
            try
            {
                // Uses qIvalidationhelpers[0] and the test case's own result object, not the
                // QiPktData and testobj parameters.
                MPP_PTX_PHY_FSK_MOD_TC1_Helper _instance = new MPP_PTX_PHY_FSK_MOD_TC1_Helper() { ObjComm = ObjComm, QiPktData = qIvalidationhelpers[0], _testCase = testCase, _testobj = testCase.TestResultObject };
                _instance.ValidateSubTest();
            }
            catch (Exception e)
            {
                // Exceptions from the helper are only logged, and the result keeps whatever the
                // helper set before it threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Iteration, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
            }
            return bretVal;
        }
        //Other Helper functions to be added in the same file right here



    }
}
