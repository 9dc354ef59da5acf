/*
 * Runs a calibration-preserve check on an MPP transmitter. ExecuteTestcase captures one packet log
 * during a 25 W sequence, and ValidateTest passes it to ValidateSubTest. ValidateSubTest first
 * asks TR1_ValidateCPM_support whether the UUT reports CPM-only support. If it does, only that
 * single result is reported; otherwise a shared MPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper runs the
 * calibration, negotiated-load, alpha/beta and Prect checks. Two assertion records, fetched once
 * by GetAllXceIDeal, are shared by the later helper checks.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    /// <summary>
    /// Test Case Id : 6.2.5.4.3
    /// Calibration Preserve
    /// Objective
    /// The objective of this test is to ensure that Calibration preserve flag is honored by the UUT.
    /// 
    /// Test 1 Verify UUT Supports Only CPM.
    /// Test 2 Verify PTxDUT completes calibration in MODE1 with CAL_OP_RSP[Status=ACCEPTED]
    /// Test 3 Verify  PTxDUT Negotiable Load Power after MSS[Status=SUCCESS, Error Code=NO_ERR] is 25 W.
    /// Test 4 Verify PTxDUT reports same alpha and beta parameters after the cal preserve is set
    /// Test 5 Verify PTxDUT Prect>Prect_final-0.5 
    /// </summary>
    public class MPP_PTX_FOD_DPLOSS_CAL_PRESERVE : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Follows the same capture flow as the other calibration cases, with scenario 8 passed to
        /// startTestCase_MPP_25W. Returns false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool bContinue = false;
            CoilType selectedCoil;
            StatusMessage message;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                selectedCoil = CoilType.MPP_Coil;

                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                
                ObjComm.startTestCase_MPP_25W(8, selectedCoil, MPP_TestCase_Phase_25W.Complete, true);

                // Mating uses PRU_PAD and removal uses the MPP coil, in that order.
                ObjComm.Pol_UserInteractions(TestAction.Mating, CoilType.PRU_PAD, true);
                ObjComm.Pol_UserInteractions(TestAction.Removal, selectedCoil, true);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, message = new StatusMessage(new List<StatusMessageElement>(), 0));
                // One capture per run, so ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), currentSubTestPhase, selectedCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bContinue;
        }

        public override bool ValidateTest()
        {
            bool bContinue = false;

            // An empty list means nothing was captured, and the case is marked NOT_EXECUTED with a
            // rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return bContinue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The helper gets the communication object, the captured packets and the test case, so
            // its check methods can report against them.
            MPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper _mPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper = new MPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper()
            {
                ObjComm = this.ObjComm,
                QiPktData = QiPktData,
                testCase = this.testCase
            };
            bool bContinue = false;
            bool bNoCPMMode = false;
            QITestResult itest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify UUT Supports Only CPM ", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTxDUT completes calibration in MODE1 with CAL_OP_RSP[Status=ACCEPTED]", 1);
            QITestResult itest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTxDUT Negotiable Load Power after MSS[Status=SUCCESS, Error Code=NO_ERR] is 25 W", 1);
            QITestResult itest4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Alpha and Beta parameters", 1);
            QITestResult itest5 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Prect_avg > 24.5W", 1);
            AssersionMsg tempdata = null;
            AssersionMsg Disptempdata = null;
            // This threshold is handed to VerifyPrectavg and matches the 24.5 W in itest5's title,
            // so the two must change together.
            double Prect_Final_Value = 24.5;
            // Called before the try block, so an exception thrown here is not caught by this
            // method's handler. Both records start as null and are filled by reference for the
            // checks below.
            _mPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper.GetAllXceIDeal(QiPktData, ref tempdata, ref Disptempdata);
            try
            {
                // A true result means the UUT is CPM-only, and in that case the calibration checks
                // are skipped.
                bNoCPMMode = TR1_ValidateCPM_support(itest, QiPktData);
                if (!bNoCPMMode)
                {
                    string reqpkt = "MODE1";
                    // MODE1 is the mode name the CAL_OP_RSP check looks for.
                    _mPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper.GetCalOpRSpPacketStatus(QiPktData, itest2, reqpkt);
                    _mPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper.VerifyNegLoadfromECAP(QiPktData, itest3, Disptempdata);
                    _mPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper.TR2VerifyAlphaBetaParameters(itest4, QiPktData, tempdata, Disptempdata);
                    _mPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper.VerifyPrectavg(QiPktData, itest5, Disptempdata, Prect_Final_Value);
                }
            }
            catch (System.Exception ex)
            {
                // bNoCPMMode keeps whatever value it had when the exception occurred, and the
                // finally block uses it to decide which results to attach.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Only one branch's results are attached: the four calibration results when the
                // UUT is not CPM-only, or the CPM-support result alone otherwise. itest4 is
                // attached ahead of itest2.
                if (!bNoCPMMode)
                {
                    testobj.AddTest(itest4);
                    testobj.AddTest(itest2);
                    testobj.AddTest(itest3);
                    testobj.AddTest(itest5);
                }
                else
                {
                    testobj.AddTest(itest);
                }
            }
            return bContinue;
        }

        /// <summary>
        /// Returns true only when the 360_ID packet in the PT1 phase containing MODECAP carries a
        /// sense-power-cap indication element with a nonzero decoded value. A missing MODECAP phase
        /// or a missing PT2 phase leaves itest as NOT_EXECUTED, and the method then returns false.
        /// </summary>
        private bool TR1_ValidateCPM_support(QITestResult itest, QIvalidationhelper QiPktData)
        {
            bool bNoCPMMode = false;
            QIMsg QI360ID = null;
            QIPhaseControl PTPhase = null;
            QIPhaseControl PTPhase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT1, 0, 0, MsgType.MPP_MODECAP);
            if (PTPhase2 != null)
            {
                QI360ID = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest, PTPhase2.qIMsgs, MsgType.MPP_360_ID, MsgDecodedEnum.MAXPacketvalue, 10, MsgType.MPP_MODECAP,true,true);
                // A missing 360_ID packet or a missing element both short-circuit to false through
                // the null-conditional checks. Example: a DecodedVal of 1 gives true, and 0 gives
                // false.
                bNoCPMMode = QI360ID?.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_Sense_power_cap_indication)!=null&&QI360ID?.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_Sense_power_cap_indication).DecodedVal!=0;
                // PT2 is looked up only when the MODECAP phase exists. Otherwise PTPhase stays
                // null, and the PT2-not-found branch below also runs.
                PTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT2);
            }
            else
            {
                itest.UpdateTestDesc("Negotiation phase with MODECAP was not found,verify setup and rerun");
                itest.UpdateTestResult(TestResult.NOT_EXECUTED);
            }
            if (bNoCPMMode)
            {
                // Clears what the packet verification recorded, so only the CPM-only verdict
                // remains.
                itest.ResetTestResults();
                itest.UpdateTestResult(TestResult.True);
                
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, QI360ID, " UUT supports only CPM Mode");
            }
            else if (PTPhase == null)
            {
                itest.UpdateTestDesc("Power transfer phase was not found,verify setup and rerun");
                itest.UpdateTestResult(TestResult.NOT_EXECUTED);
            }
            else if (itest.TestResult == TestResult.True)
            {
                itest.ResetTestResults();
                itest.UpdateTestResult(TestResult.True);
                itest.UpdateTestDesc("UUT does not support CPM mode");
            }


            return bNoCPMMode;
        }
    }
}
