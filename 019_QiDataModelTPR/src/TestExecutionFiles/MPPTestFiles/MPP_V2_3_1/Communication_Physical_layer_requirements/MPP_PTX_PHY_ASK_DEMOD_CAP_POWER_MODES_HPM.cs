/*
 * Runs a compliance test that starts a communication-phase session on coil ECoil31, captures the
 * exchanged messages and then checks them in two child steps. ExecuteTestcase must run before
 * ValidateTest, because it is the only method here that adds to qIvalidationhelpers, the list
 * ValidateTest reads. ValidateSubTest builds an MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES helper over
 * the first capture. The helper pulls out the packets and validates one child result against each
 * of two of them. Both child results are merged into the parent result whether or not validation
 * throws.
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
    public class MPP_PTX_PHY_ASK_DEMOD_CAP_POWER_MODES_HPM : TCExecutionAbstract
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

            // When the case is not selected, nothing is captured, so qIvalidationhelpers stays
            // empty and ValidateTest reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Test case logic goes here
                CoilType objCoilType = CoilType.ECoil31;

                // The session starts first, with 3 as its first argument; the beacon type and
                // modulation for this test-case enum are then fetched and sent to the tester.
                ObjComm.startTestCase_MPP_25W(3, objCoilType, MPP_TestCase_Phase_25W.Communication, true, true, null, 0, 0, false, true, -1, false);
                (int iBeaconType, ModulationType eMod) = ObjComm.obj_MPPhelper.GetTestParameters(testCase.TestCaseEnum);
                ObjComm.objTester.ObjTesterAPI.ConfigureTestCaseModulationAndPosition(iBeaconType, eMod);
                // The BPP readiness prompt uses ECoil1, while the system-ready prompt below uses
                // the test coil ECoil31.
                ObjComm.Pol_UserInteractions(TestAction.READY_FOR_BPP_SIGNAL, CoilType.ECoil1);
                ObjComm.Pol_UserInteractions(TestAction.TEST_SYSTEM_READY, objCoilType);
                // Getupdatedmsgs is read only after this wait returns, and its messages are
                // wrapped with the coil type as an All_messages capture.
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
                // Only the first capture is validated. ValidateSubTest writes its outcome into
                // TestResultObject, and the next line applies whatever result that leaves.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase added no capture, for example when the case was not
                // selected.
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
            // These start at -1 and are passed by ref, so the helper can write the voltage and
            // current values back.
            double VOUT1Value = -1;
            double IOUT1Value = -1;
            double VOUT2Value = -1;
            double IOUT2Value = -1;
            // The first check takes 0.1 and the second takes 0.9.
            double MPP_Power_THL_testPct = 0.1;
            double MPP_Power_THH_testPct = 0.9;
            // GettheXCEIdlePkts fills this, and it is passed by ref to both checks, so the second
            // check sees whatever the first left in it.
            QIPhaseControl DefaultPhasePktwithfeedbackDpm = null;

            // The helper shares this test's ObjComm and capture, so it reads the same messages.
            MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES objTestClass = new MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData,
                TestCaseEnum = testCase.TestCaseEnum
            };

            try
            {
                // This must run first, because it fills the phase packet and the two AssersionMsg
                // values that the checks below take as input.
                objTestClass.GettheXCEIdlePkts(testobj, ref DefaultPhasePktwithfeedbackDpm, ref DefaultstepResult, ref Loadedstepresult);

                // Child 1 checks the loaded-step result with flag false and the 0.1 fraction.
                objTestClass.TR2_3_ValidateVRECTandPRECT(Loadedstepresult, ref DefaultPhasePktwithfeedbackDpm, objChildTest1, ref IOUT1Value, ref VOUT1Value, sPRECTparam_ID_1, sVRECTparam_ID_1, false, MPP_Power_THL_testPct, testCase);

                // Child 2 checks the default-step result with flag true and the 0.9 fraction.
                objTestClass.TR2_3_ValidateVRECTandPRECT(DefaultstepResult, ref DefaultPhasePktwithfeedbackDpm, objChildTest2, ref IOUT2Value, ref VOUT2Value, sPRECTparam_ID_2, sVRECTparam_ID_2, true, MPP_Power_THH_testPct, testCase);
            }
            catch (Exception e)
            {
                // An exception ends the checks early and is not rethrown; the log text is the
                // method name followed by the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Iteration, System.Reflection.MethodBase.GetCurrentMethod().Name + e);

            }
            finally
            {
                // This runs even after an exception, so the parent always receives both children,
                // including one whose check never ran.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { objChildTest1, objChildTest2});
            }

            return bretVal;
        }
        //Other Helper functions to be added in the same file right here
    }
}
