/*
 * Runs a compliance test that captures the message exchange of a communication-phase session on
 * coil ECoil31 and validates it as two child results. ExecuteTestcase fills qIvalidationhelpers
 * and ValidateTest consumes it, so that order is required. Validation is delegated to an
 * MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES instance that shares this test's ObjComm and capture. That
 * instance first extracts packets, then checks two step results, each into its own child. The
 * parent result always gets both children, even if extraction or a check throws.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.CommPhyLayerHelper;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


/*****************************
* Comment : This is a Compliance Testcase.  
* Modify the below sections for testcase execution

*  ExecuteTestcase -->   Following code will execute the PTx with PRU and capture the messages.
*  ValidateTest    -->   Refer ValidateSubTest
*  ValidateSubTest -->   This API will validate the PTx with helper class and update the result.

******************************/
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_ASK_DEMOD_CAP_POWER_MODES_LPM : TCExecutionAbstract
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

            // An unselected case skips capture entirely, and ValidateTest then marks the result as
            // Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Test case logic goes here
                CoilType objCoilType = CoilType.ECoil31;

                // The first argument here is 1. The per-enum beacon type and modulation are
                // applied to the tester only after this session start.
                ObjComm.startTestCase_MPP_25W(1, objCoilType, MPP_TestCase_Phase_25W.Communication, true, true, null, 0, 0, false, true, -1, false);
                (int iBeaconType, ModulationType eMod) = ObjComm.obj_MPPhelper.GetTestParameters(testCase.TestCaseEnum);
                ObjComm.objTester.ObjTesterAPI.ConfigureTestCaseModulationAndPosition(iBeaconType, eMod);
                // The BPP-signal prompt names ECoil1, while the system-ready prompt names the test
                // coil.
                ObjComm.Pol_UserInteractions(TestAction.READY_FOR_BPP_SIGNAL, CoilType.ECoil1);
                ObjComm.Pol_UserInteractions(TestAction.TEST_SYSTEM_READY, objCoilType);
                // The capture is collected only after this wait returns and is tagged with the
                // coil type as All_messages.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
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
            if (qIvalidationhelpers.Count > 0)
            {
                // Only index 0 is validated. The following UpdateTestResult reapplies the result
                // ValidateSubTest left on TestResultObject.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This covers the case with no capture at all, for example an unselected case or
                // an execution that never added one.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bretVal = false;
            //Sample test case logic goes here

            string sPRECTparam_ID_1 = "PRECT1";
            string sVRECTparam_ID_1 = "VRECT1";

            string sPRECTparam_ID_2 = "PRECT2";
            string sVRECTparam_ID_2 = "VRECT2";

            QITestResult objChildTest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {sVRECTparam_ID_1} and {sPRECTparam_ID_1} calculation", 1);
            QITestResult objChildTest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {sVRECTparam_ID_2} and {sPRECTparam_ID_2} calculation", 2);

            AssersionMsg DefaultstepResult = null;
            AssersionMsg Loadedstepresult = null;
            // The -1 starting values are passed by ref so the helper can return the values it
            // derives.
            double VOUT1Value = -1;
            double IOUT1Value = -1;
            double VOUT2Value = -1;
            double IOUT2Value = -1;
            // The fractions are matched to the checks: 0.1 goes with child 1 and 0.9 with child 2.
            double MPP_Power_THL_testPct = 0.1;
            double MPP_Power_THH_testPct = 0.9;
            // Both checks receive this by ref after GettheXCEIdlePkts sets it, so any change made
            // by the first check carries into the second.
            QIPhaseControl DefaultPhasePktwithfeedbackDpm = null;

            MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES objTestClass = new MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData,
                TestCaseEnum = testCase.TestCaseEnum
            };

            try
            {
                // This call provides the inputs of both checks below: the phase packet, the
                // default-step result and the loaded-step result.
                objTestClass.GettheXCEIdlePkts(testobj, ref DefaultPhasePktwithfeedbackDpm, ref DefaultstepResult, ref Loadedstepresult);

                // Child 1 uses the loaded-step result, flag false and 0.1.
                objTestClass.TR2_3_ValidateVRECTandPRECT(Loadedstepresult, ref DefaultPhasePktwithfeedbackDpm, objChildTest1, ref IOUT1Value, ref VOUT1Value, sPRECTparam_ID_1, sVRECTparam_ID_1, false, MPP_Power_THL_testPct, testCase);

                // Child 2 uses the default-step result, flag true and 0.9.
                objTestClass.TR2_3_ValidateVRECTandPRECT(DefaultstepResult, ref DefaultPhasePktwithfeedbackDpm, objChildTest2, ref IOUT2Value, ref VOUT2Value, sPRECTparam_ID_2, sVRECTparam_ID_2, true, MPP_Power_THH_testPct, testCase);
            }
            catch (Exception e)
            {
                // Failures are only logged, as the method name plus the exception text; the checks
                // after the failing call are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Iteration, System.Reflection.MethodBase.GetCurrentMethod().Name + e);

            }
            finally
            {
                // Because this is in finally, both children are merged into testobj even when a
                // check was skipped by an exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { objChildTest1, objChildTest2});
            }

            return bretVal;
        }
        //Other Helper functions to be added in the same file right here
    }
}
