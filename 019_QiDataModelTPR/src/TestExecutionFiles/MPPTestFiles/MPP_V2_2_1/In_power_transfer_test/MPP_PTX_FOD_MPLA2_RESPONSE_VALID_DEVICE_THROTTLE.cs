using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using System.Security.Cryptography;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    /// <summary>
    /// Test case that expects the PTx to answer PLA_2 packets with NAK after the offset, throttle,
    /// and then remove the power signal. The flow matches the not-throttle variant, except for the
    /// start argument and the validation.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE : TCExecutionAbstract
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
            bool reTry = false;
            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected) // To run only selected test cases as per user selection on scope selection
            {
                CoilType coilType = CoilType.ACGATE_TYPE_4_RFRAMP_30;
                // Instruct the user
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.", null, MessageBoxButtons.OK, MessageBoxIcon.Information);
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.", null, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // The first argument is 9 here and 8 in the not-throttle variant. This is the only
                // difference in the start call.
                ObjComm.startTestCase_MPP_25W(9, coilType, MPP_TestCase_Phase_25W.PowerTransfer, true, true, null,
                EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0);

                GetLoadPercnt(out int loadPercnt);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadPercnt);

                // For test condition set
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.WPCACGNDCOIL, true);
                ObjComm.Pol_UserInteractions(TestAction.Attach, coilType, true);

                // Captures only messages after the current firmware update count, waiting for two
                // valid messages with a 600 limit.
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotApplicabe, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return reTry;
        }

        public override bool ValidateTest()
        {
            bool reTry = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAILED_TO_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return reTry;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx removes the Power Signal", 1);
            var itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA_2 response and PTx throttles while sending NAK ", 2);
            // The finally block adds both results even when an exception occurs. A result that was
            // never updated is then reported in its initial state.
            try
            {
                // Phase verification to check 360PT phase is present
                var qIPhase_PT_360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false, MsgType.XCEEntry);
                // Only the first XCEIdeal assertion is used as the stabilisation point.
                AssersionMsg XCE_Ideal = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCEIdeal);

                // TC ID 3360 PTX removes CL-1 after 360ms from entering PT phase [3381 , 3386 , 3391 , 3396 , 3405 , 3410]
                TR_1VerifyPowerSignalRemoval(QiPktData, qIPhase_PT_360, XCE_Ideal, itest1);

                // TC ID 3353 PLA_2 packets will be sent after PRECT/PPR. Available test cases: 3381 , 3386 , 3391 , 3396 , 3405 , 3410
                // TC ID 3354 PTX will respond to a PLA_2 packet with only one of the valid responses. Available test cases: 3381 , 3386 , 3391 , 3396 , 3405 , 3410
                // TC ID 3356 PTX will respond to a PLA_2 packet unResponded with NAK packet
                // TC ID 3355 PTX responds to the PLA_2 packets with ACK
                TR_2VerifyPLA_2Response_NAK_throttle(QiPktData, qIPhase_PT_360, itest2);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { itest1, itest2 }, true);
            }
            return false;
        }

        #region " Local/Private Methods "

        //TC ID 3360 PTX removes CL-1 after 360ms from entering PT phase [3381 , 3386 , 3391 , 3396 , 3405 , 3410]
        public bool TR_1VerifyPowerSignalRemoval(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, AssersionMsg XCE_Ideal, QITestResult itest1)
        {
            // return value that determines if retry is required
            bool reTry = false;
            try
            {
                AssersionMsg PrectConfigMsg = null; // Declare variables to hold intermediate results
                QIMsg qiControlLowSignal = null;

                // Find the PrectConfigMsg assertion message after XCE_Ideal
                if (XCE_Ideal != null) PrectConfigMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CONTROL_ERROR_CODE && x.iMsgInd > XCE_Ideal.iMsgInd);
                // Find the qiControlLowSignal message after PrectConfigMsg
                if (qIPhase_PT_360 != null) qiControlLowSignal = QiPktData.qIMsgs.Find(x => x.dStartTime > PrectConfigMsg?.dStartTime && x.msgType == MsgType.Control);

                // Evaluate results based on found messages
                if (qIPhase_PT_360 == null)
                {
                    itest1.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    itest1.UpdateTestDesc("PTx Failed to enter power transfer phase");
                }
                else if (XCE_Ideal == null)
                {
                    itest1.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    itest1.UpdateTestDesc("Control Error stabilization did not occured");
                }
                else if (PrectConfigMsg == null)
                {
                    itest1.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    itest1.UpdateTestDesc("PRECT/PPR offset configuration does not happened, Verify setup and rerun");
                }
                else if (qiControlLowSignal == null)
                {
                    // If qiControlLowSignal is not found, it fails the test
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("PTx does not remove the power signal");
                }
                else
                {
                    // If qiControlLowSignal is found, it passes the test
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qiControlLowSignal, $"PTx removed the power signal during the PT phase");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"TR1_VerifyPowerSignalRemoval{ex.ToString()}");
            }

            return reTry;
        }

        //TC ID 3354 PTX will respond to a PLA_2 packet with only one of the valid responses [3381 , 3386 , 3391 , 3396 , 3405 , 3410]
        //TC ID 3356 PTX will respond to a PLA_2 packet unResponded with NAK packet
        //TC ID 3355 PTX responds to the PLA_2 packets with ACK
        public bool TR_2VerifyPLA_2Response_NAK_throttle(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, QITestResult itest2)
        {
            // return value that determines if retry is required
            bool reTry = false;
            try
            {
                List<QIMsg> PLA_2_Packets = new List<QIMsg>(); // Declare variables to hold intermediate results
                List<QIMsg> NAK_Packets = new List<QIMsg>();

                // Unlike TR_1, this uses the first CONTROL_ERROR_CODE assertion overall, with no
                // requirement that it follow XCE_Ideal.
                var PrectConfigMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CONTROL_ERROR_CODE);
                List<MPP_Helper.ThrottleData> ThrottlingData = null;
                if (PrectConfigMsg != null) // Retrieve PLA_2 packets
                {
                    // qIPhase_PT_360 is dereferenced here. If it is null, the exception is caught
                    // and itest2 keeps its initial result.
                    PLA_2_Packets = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIPhase_PT_360.qIMsgs, MsgType.Power_Loss_Accounting_2, MsgType.NAK, PrectConfigMsg.iMsgInd);
                }
                // Runs even when the list is empty. The result is only used when packets were
                // found.
                var PLA_2_Throttling = ObjComm.obj_MPPhelper.PLA_2_Throttling(PLA_2_Packets, out ThrottlingData); // Check throttling status

                // Based on the collected information, we can update the test results accordingly.
                if (PrectConfigMsg == null) // Evaluate results based on found messages
                {
                    itest2.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    itest2.UpdateTestDesc("Offset not applied in PLA_2 packets");
                }
                else if (PLA_2_Packets?.Count == 0)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("PLA_2 did not receive a NAK response after applying the offset.");
                }
                else if (PLA_2_Throttling <= 0)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PLA_2_Packets.FirstOrDefault().iMsgInd, PLA_2_Packets.FirstOrDefault().dStartTime, PLA_2_Packets.LastOrDefault().dStopTime,
                        $"PTx did not throttle while sending NAK to PLA_2 packets");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PLA_2_Packets.FirstOrDefault().iMsgInd, PLA_2_Packets.FirstOrDefault().dStartTime, PLA_2_Packets.LastOrDefault().dStopTime,
                        $"PTx throttled while sending NAK to PLA_2 packets");
                }
            }
            catch (Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + excp.Message);
            }
            return reTry;
        }


        //With the use of testcase ENUM, gets which load to be applied .
        private void GetLoadPercnt(out int loadPercent)
        {
            // Same mapping as the not-throttle case, with TC_THROTTLE enums. Unlisted enums run at
            // 0% load.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.TC_THROTTLE_P_MIN: // 0% Load - TC ID 3381
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_MIN ://0% Load - TC ID 3386
                case ComplianceTestEnum.TC_THROTTLE_P_LQ://0% Load - TC ID 3391
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_LQ://0% Load - TC ID 3396
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_7_5W://0% Load - TC ID 3405
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_P_7_5W_CNT://0% Load - TC ID 3410
                    loadPercent = 0;
                    break;

                case ComplianceTestEnum.TC_THROTTLE_P_MIN_and_PA://25% Load - TC ID 3382
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_MIN_and_PA://25% Load - TC ID 3387
                case ComplianceTestEnum.TC_THROTTLE_P_LQ_and_PA://25% Load - TC ID 3392
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_LQ_and_PA://25% Load - TC ID 3397
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_TARGET_7_5W_and_PA://25% Load - TC ID 3406
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_P_7_5W_CNT_and_PA://25% Load - TC ID 3411
                    loadPercent = 25;
                    break;

                case ComplianceTestEnum.TC_THROTTLE_P_MIN_and_P_A_MIN://50% Load - TC ID 3383
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_MIN_and_P_A_MIN_CNT://50% Load - TC ID 3388
                case ComplianceTestEnum.TC_THROTTLE_P_LQ_and_P_A_LQ://50% Load - TC ID 3393
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_LQ_and_P_A_LQ_CNT://50% Load - TC ID 3398
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_to_P_A_7_5W://50% Load - TC ID 3407
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_P_7_5W_CNT_and_P_A_7_5W_CNT://50% Load - TC ID 3412
                    loadPercent = 50;
                    break;

                case ComplianceTestEnum.TC_THROTTLE_P_MIN_and_P_TARGET_MIN://75% Load - TC ID 3384
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_MIN_and_P_TARGET_MIN://75% Load - TC ID 3389
                case ComplianceTestEnum.TC_THROTTLE_P_LQ_and_P_TARGET_LQ://75% Load - TC ID 3394
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_LQ_and_P_TARGET_LQ_CNT://75% Load - TC ID 3399
                case ComplianceTestEnum.TC_THROTTLE_P_LQ_and_PA_LQ://75% Load - TC ID 3401
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_LQ_and_PA_LQ_CNT://75% Load - TC ID 3403
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_to_P_TARGET_7_5W://75% Load - TC ID 3408
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_P_7_5W_CNT_and_P_TARGET_7_5W_CNT://75% Load - TC ID 3413
                    loadPercent = 75;
                    break;

                case ComplianceTestEnum.TC_THROTTLE_P_MIN_and_Q_MAX://100% Load - TC ID 3385
                case ComplianceTestEnum.TC_THROTTLE_CONT_P_MIN_and_Q_MAX_CONTINUE://100% Load - TC ID 3390
                case ComplianceTestEnum.TC_THROTTLE_P_LQ_and_Q_MAX_7_5W://100% Load - TC ID 3395
                case ComplianceTestEnum.TC_THROTTLE_CONT_P_LQ_and_Q_MAX_CONTINUE://100% Load - TC ID 3400
                case ComplianceTestEnum.TC_THROTTLE_P_LQ_and_Q_A_MAX_7_5W://100% Load - TC ID 3402
                case ComplianceTestEnum.TC_THROTTLE_CNT_P_LQ_and_P_A_MAX_CNT://100% Load - TC ID 3404
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_to_Q_MAX://100% Load - TC ID 3409
                case ComplianceTestEnum.TC_THROTTLE_ED_FIX_P_7_5W_CNT_and_Q_MAX_7_5W_CNT://100% Load - TC ID 3414
                    loadPercent = 100;
                    break;

                default:
                    loadPercent = 0;
                    break;
            }
        }
        #endregion
    }
}
