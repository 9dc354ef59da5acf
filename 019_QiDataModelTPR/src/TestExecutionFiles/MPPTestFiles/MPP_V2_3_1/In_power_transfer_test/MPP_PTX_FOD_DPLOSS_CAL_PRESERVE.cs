/*
 * Runs a calibration session on the transmitter under test without setting any load or offset,
 * then checks the captured messages against four expectations. ExecuteTestcase prompts the
 * operator, starts the test case, power-cycles the coils and stores one message capture in
 * qIvalidationhelpers. ValidateTest checks only the first capture through ValidateSubTest.
 * ValidateSubTest uses a helper class to fill four result entries and attaches them to the test
 * result object.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_DPLOSS_CAL_PRESERVE : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            Boolean bRet = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _CoilTypeToFocusFinalApproachPT = CoilType.BothCoils;

                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName);
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName);

                ObjComm.startTestCase_MPP_25W(8, _CoilTypeToFocusFinalApproachPT, MPP_TestCase_Phase_25W.Perform_Calibration_Or_Control_Error,
                    true, SubTestID: 0);

                // The power source is removed from the receiver coil before it is applied to both
                // coils. The wait that follows must finish before Getupdatedmsgs collects the
                // messages.
                ObjComm.Pol_UserInteractions(TestAction.RemovePowerSource, CoilType.RxCoil);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPowerSource, _CoilTypeToFocusFinalApproachPT);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negative, _CoilTypeToFocusFinalApproachPT));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            Boolean bRet = false;
            // With no capture, the test is marked skipped and the description asks for a rerun.
            // Otherwise the result left by the sub-test checks is applied again.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bRet;
        }

        #region Helper Methods
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            MPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper helper = new MPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData,
                testCase = testCase,
            };

            Boolean bRet = false;

            // Each entry starts as ValidateOption.NA and keeps that state if its check never runs.
            QITestResult TR1_CAL_OP_RSP_ACCEPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTxDUT completes calibration in NPM with CAL_OP_RSP[Status=ACCEPTED]", Convert.ToInt32(ValidateOption.NA));
            QITestResult TR2_negotiable_load_power = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTxDUT Negotiable Load Power after MSS[Status=SUCCESS, Error Code=NO_ERR] is 25 W", Convert.ToInt32(ValidateOption.NA));            
            QITestResult TR3_alpha_beta_exists = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Alpha and Beta parameters", Convert.ToInt32(ValidateOption.NA));
            QITestResult TR5_Prect_avg_pwr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect_avg > 24.5W", Convert.ToInt32(ValidateOption.NA));

            AssersionMsg calOpStemp0XceID = null;
            AssersionMsg winningXceID = null;
            double val24point5 = 24.5;

            // Finds the two messages the checks rely on. winningXceID feeds three checks, and
            // calOpStemp0XceID is used only by the alpha/beta check.
            helper.GetAllXceIDeal(QiPktData, ref calOpStemp0XceID, ref winningXceID);

            try
            {
                // This mode name is given to the CAL_OP_RSP check and matches the NPM wording in
                // the first entry's description.
                string modeName = "NPM";
                helper.GetCalOpRSpPacketStatus(QiPktData, TR1_CAL_OP_RSP_ACCEPT, modeName);
                helper.VerifyNegLoadfromECAP(QiPktData, TR2_negotiable_load_power, winningXceID);
                helper.TR2VerifyAlphaBetaParameters(TR3_alpha_beta_exists, QiPktData, calOpStemp0XceID, winningXceID);
                // 24.5 is the threshold given to the Prect_avg check named in the fourth entry.
                helper.VerifyPrectavg(QiPktData, TR5_Prect_avg_pwr, winningXceID, val24point5);
            }
            catch (Exception ex)
            {
                // An exception in one check stops the later checks in this block. It is logged
                // with the method name and message only.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally {
                // All four entries are attached whether or not a check threw, in the order
                // alpha/beta, CAL_OP_RSP, load power, Prect_avg.
                testobj.AddTest(TR3_alpha_beta_exists);
                testobj.AddTest(TR1_CAL_OP_RSP_ACCEPT);
                testobj.AddTest(TR2_negotiable_load_power);
                testobj.AddTest(TR5_Prect_avg_pwr);
            }

            return bRet;

        }
        #endregion
    }


}
