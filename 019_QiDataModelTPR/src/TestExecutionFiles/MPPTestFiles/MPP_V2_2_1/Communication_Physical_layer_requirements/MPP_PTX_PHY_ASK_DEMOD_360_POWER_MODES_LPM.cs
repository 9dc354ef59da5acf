/*
 * Runs an ASK demodulation power-mode case with the AirGap coil and grades two rectifier readings.
 * ExecuteTestcase starts 25W test case 1, applies this case's position and modulation type to the
 * tester, prompts the coil swap, waits for messages and stores them. ValidateSubTest uses an
 * MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES object on those packets. It first extracts two idle
 * packets and a phase-control object, then checks VRECT1/PRECT1 and afterwards VRECT2/PRECT2. Both
 * sub-results are reported from a finally block.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Reflection;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.CommPhyLayerHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES_LPM : TCExecutionAbstract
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
            bool blnresult = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType qicoil = CoilType.AirGap;
                ObjComm.startTestCase_MPP_25W(1, qicoil, MPP_TestCase_Phase_25W.Comm);
                var testResult = ObjComm.obj_MPPhelper.GetTestParameters(testCase.TestCaseEnum);
                // GetTestParameters is keyed by this test case's enum. Its Position and modType
                // reach the tester before the coil prompts run.
                ObjComm.objTester.ObjTesterAPI.ConfigureTestCaseModulationAndPosition(testResult.Position, testResult.modType);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Red);
                ObjComm.Pol_UserInteractions(TestAction.Place, qicoil);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Other, qicoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnresult;
        }
        public override bool ValidateTest()
        {
            bool blnres = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_FAIL_COMM);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blnres;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnres = false;
            string strCriteriaOUT = "PRECT1";
            string strCriteriaIN = "VRECT1";
            string strCriteriaOUT2 = "PRECT2";
            string strCriteriaIN2 = "VRECT2";
            // The sub-result names combine the spec test ID with the criteria strings, for example
            // "X : Verify VRECT2 and PRECT2 calculation" for the second check on ID X.
            QITestResult testRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + strCriteriaIN + " and " + strCriteriaOUT + " calculation", SubTestResultEnum.Test_1);
            QITestResult testRes2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + strCriteriaIN2 + " and " + strCriteriaOUT2 + " calculation", SubTestResultEnum.Test_2);
            AssersionMsg idlePkt1, idlePkt2;
            idlePkt1 = idlePkt2 = null;
            // These start at -1 and are filled through ref by the two validation calls. A value
            // still at -1 means its call did not write it.
            double doubresCriteria2OUT = -1;
            double doubresCriteria2IN = -1;
            double doubresOUT2 = -1;
            double doubresIN2 = -1;
            double doubtolerance = 0.1;
            double doubtolerance2 = 0.9;
            QIPhaseControl objPhaseControl = null;
            MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES objMPPCommPhy = new MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES() { ObjComm = ObjComm, QiPktData = QiPktData, TestCaseEnum = testCase.TestCaseEnum };
            try
            {
                // The idle packets and objPhaseControl are filled here by ref and read by both
                // validation calls below, so this line must stay first. Because objPhaseControl is
                // passed by ref again, the VRECT2 check receives it as the VRECT1 check left it.
                objMPPCommPhy.GettheXCEIdlePkts(testobj, ref objPhaseControl, ref idlePkt1, ref idlePkt2);

                //VRECT1 & PRECT1 Calculation 
                objMPPCommPhy.TR2_3_ValidateVRECTandPRECT(idlePkt2, ref objPhaseControl, testRes, ref doubresCriteria2OUT, ref doubresCriteria2IN, strCriteriaOUT, strCriteriaIN, false, doubtolerance, testCase);

                //VRECT2 & PRECT2 Calculation 
                objMPPCommPhy.TR2_3_ValidateVRECTandPRECT(idlePkt1, ref objPhaseControl, testRes2, ref doubresOUT2, ref doubresIN2, strCriteriaOUT2, strCriteriaIN2, true, doubtolerance2, testCase);

            }
            catch (Exception ex)
            {
                // On any exception the rest of the try is skipped and the method name plus the
                // exception text is logged with no separator. The finally block still posts both
                // sub-results, unrun ones included.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            finally { ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { testRes, testRes2 }); }
            // Returns false in every path, since blnres is never reassigned.
            return blnres;
        }
    }
}
