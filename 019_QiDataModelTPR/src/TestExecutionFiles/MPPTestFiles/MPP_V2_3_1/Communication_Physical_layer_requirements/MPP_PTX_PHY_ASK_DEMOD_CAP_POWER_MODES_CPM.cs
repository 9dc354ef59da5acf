/*
 * Runs one MPP compliance test case on the tester and then checks two pairs of rectified power and
 * voltage readings taken from the captured packets. ExecuteTestcase starts the service and a 25W
 * phase-6 run with the cell phone coil. It applies the brick and modulation picked for this test
 * case, requests the Place and Launch interactions, and stores the captured messages as one
 * validation helper. ValidateTest must run afterwards. It reads that helper and hands packet
 * extraction and both checks to an MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES instance, so the two test
 * case classes share one validation path.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.CommPhyLayerHelper;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_ASK_DEMOD_CAP_POWER_MODES_CPM : TCExecutionAbstract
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
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, nothing is captured and the helper list stays empty.
            // ValidateTest then reports admin review.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //CPM
                var coiltype = CoilType.Coil_5_Cell_Phone_Coil;
                ObjComm.startTestCase_MPP_25W(4, coiltype, MPP_TestCase_Phase_25W.Phase6_25W, true, true);


                (int BrickID, ModulationType modtype) = ObjComm.obj_MPPhelper.GetTestParameters(this.testCase.TestCaseEnum);
                // The brick ID and modulation type come from the test case enum, so this class
                // keeps no per-case table of its own.
                ObjComm.objTester.ObjTesterAPI.ConfigureTestCaseModulationAndPosition(BrickID, modtype);

                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_19_MPP_65mm_Reference_PTx_Compliance_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Launch, coiltype);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CommonforallMapping, coiltype));
            }
            // Stop_Service sits outside the selection check, so it is paired with Start_Service on
            // both paths.
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ADMIN_REVIEW);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return status;
        }



        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool status = false;
            string Parametername1_1 = "PRECT1";
            string Parametername1_2 = "VRECT1";
            string Parametername2_1 = "PRECT2";
            string Parametername2_2 = "VRECT2";

            // The sub-results are numbered 1 and 2. The first covers VRECT1/PRECT1 and the second
            // covers VRECT2/PRECT2.
            QITestResult SubTestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + Parametername1_2 + " and " + Parametername1_1 + " calculation", 1);
            QITestResult SubTestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + Parametername2_2 + " and " + Parametername2_1 + " calculation", 2);
            AssersionMsg Vpvotdata = null;
            AssersionMsg Spvotdata = null;
            QIPhaseControl Phase = null;

            double PRECT1 = -1;
            double VRECT1 = -1;
            double PRECT2 = -1;
            double VRECT2 = -1;
            // The lower fraction goes to the first check and the upper fraction to the second.
            double minpert = 0.1; // 10% 
            double maxpert = 0.9; // 90%

            MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES PTX_PHY_ASK_DEMOD_CAP_POW_MOD_CPM_1 = new MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData,
                TestCaseEnum = this.testCase.TestCaseEnum
            };
            try
            {
                // Fills Phase and both packet references by ref. The two checks below read them,
                // so this call must come first.
                PTX_PHY_ASK_DEMOD_CAP_POW_MOD_CPM_1.GettheXCEIdlePkts(testobj, ref Phase, ref Spvotdata, ref Vpvotdata);

                // The first check uses Vpvotdata with flag false and the 10% fraction. Phase is
                // passed by ref, so any change made here is seen by the second check.
                PTX_PHY_ASK_DEMOD_CAP_POW_MOD_CPM_1.TR2_3_ValidateVRECTandPRECT(Vpvotdata, ref Phase, SubTestResult1, ref PRECT1, ref VRECT1, Parametername1_1, Parametername1_2
                 , false, minpert, this.testCase);
                // The second check uses Spvotdata with flag true and the 90% fraction.
                PTX_PHY_ASK_DEMOD_CAP_POW_MOD_CPM_1.TR2_3_ValidateVRECTandPRECT(Spvotdata, ref Phase, SubTestResult2, ref PRECT2, ref VRECT2, Parametername2_1, Parametername2_2
                 , true, maxpert, this.testCase);
            }
            catch (Exception ex)
            {
                // An exception ends the checks early but is only logged. The sub-results filled so
                // far are still recorded in the finally block.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Runs on every path and folds both sub-results into the main result, even when an
                // exception cut the checks short.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { SubTestResult1, SubTestResult2 }, null);
            }

            return status;
        }
    }
}
