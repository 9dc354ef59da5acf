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
    /// Test case that expects the PTx to keep power on and not throttle when PLA_2 packets are
    /// answered after a -72 ms PRECT/PPR offset is applied. The load step is chosen from the test
    /// case enum in GetLoadPercnt.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Service start and stop frame the whole run, so messages are captured even when the case
        /// is not selected. In that case no helper is added, and ValidateTest reports FailedToRun.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool reTry = false;
            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected) // To run only selected test cases as per user selection on scope selection
            {
                CoilType coilType = CoilType.ACGATE_TYPE_4_RFRAMP_30;
                // Instruct the user
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.", null, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The PTxDUT must already be powered and unmated before the session starts. The
                // tester then expects the mate to happen after these prompts.
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.", null, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // The first argument is 8 here and 9 in the throttle variant. This is the only
                // difference in the start call between the two cases.
                ObjComm.startTestCase_MPP_25W(8, coilType, MPP_TestCase_Phase_25W.PowerTransfer, true, true, null,
                EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0);

                // The load is configured after the session starts and before the coil swap. The
                // step therefore lands on a transfer that is already running.
                GetLoadPercnt(out int loadPercnt);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadPercnt);

                // For test condition set
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.WPCACGNDCOIL, true);
                // The grounded coil is detached before the test coil is attached, so only one coil
                // is present during capture.
                ObjComm.Pol_UserInteractions(TestAction.Attach, coilType, true);

                // Waits for two valid messages with a 600 limit, counted from the current firmware
                // message update count. Only messages after this point are meant to be captured.
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Only one helper is ever added per run. Validation reads index 0 only.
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
                // The result is written back to itself so the sub-test outcome gathered in
                // ValidateSubTest is committed through UpdateTestResult.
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
            try
            {
                // itest1 is always reported. itest2 and itest3 are added only once control error
                // stabilisation is found.
                var itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx does not remove the power signal ", 1);
                var itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx responded with ACK/ATN for PLA_2 packets ", 1);
                var itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx does not throttle while sending ACK to PLA_2 packets ", 1);
                (int ACKs, int ATNs, int NAKs) pLA_2_Packets_Type = (0, 0, 0);

                // CL1 Not removed - TC ID 3415 , 3420, 3425 , 3430, 3439 , 3444
                // PT entry is 360
                var qIPhase_PT_360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false, MsgType.XCEEntry);
                // Without a 360 PT phase nothing is added inside this block. Only itest1 is then
                // added by the fallback below.
                if (qIPhase_PT_360 != null)
                {
                    // stabilization of Power in PT phase . ie Ctrl error stabilization 
                    (bool XceIdealFound, bool IsTimeOut, QIMsg XceIdealPkt) PT_Stabilization_Treturn = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest1, qIPhase_PT_360.qIMsgs, QiPktData.FWassersionMsgs, XceIdealOrTimeoutSequence.Ideal, false);
                    //  TC ID 3360  PTX does not remove CL-1 after 360ms from entering PT phase [3415, 3420, 3425, 3430, 3439, 3444]
                    // PRECT/PPR offset should be -72ms in PT 360 (assertoin no 7)
                    if (PT_Stabilization_Treturn.XceIdealFound)
                    {
                        // TC ID 3360 PRECT/ PPR offsets verification.
                        var precNgPrMsgs = ObjComm.obj_MPPhelper.verifyShutDownAfterOffset(itest1, QiPktData.FWassersionMsgs, QiPktData.qIMsgs, -72, PT_Stabilization_Treturn.XceIdealPkt.dStartTime, false);
                        //TC ID 3353 PLA_2 packets will have an offset of 72ms. Validate xxx PLA_2 will be sent after PRECT/PPR. Available test cases:3415, 3420, 3425, 3430, 3439, 3444
                        //TC ID 3354 PTX will respond to a PLA_2 packet with only one of the valid responses. Available test cases:3415, 3420, 3425, 3430, 3439, 3444
                        pLA_2_Packets_Type = verifyPTXRespondsForPLA2Packet(itest2, QiPktData.qIMsgs, PT_Stabilization_Treturn.XceIdealPkt.iMsgInd, QiPktData.FWassersionMsgs, -72);
                        //TC ID 3356 PTX will respond to a PLA_2 packet unResponded with NAK packet.
                        //TC ID 3355 PTX responds to the PLA_2 packets with ACK


                        // TC ID 3355 PTX does not throttle to PLA_2 packets with ACK, after applying offset
                        // TC ID 3350 PTX does not throttle in 20ms after PRECT/PPR offset application to PLA_2 packets with ACK
                        // TC ID 3352 PTX does not throttle .20sec latter after PRECT/PPR offset application to PLA_2 packets with ACK
                        if (pLA_2_Packets_Type.ACKs > 0) verifyPowerThrottlingWhenACKResponse(itest3, QiPktData.qIMsgs, MsgType.Power_Loss_Accounting_2, MsgType.NAK, PT_Stabilization_Treturn.XceIdealPkt.iMsgInd, 0, true, QiPktData.FWassersionMsgs, -72);
                        // result collation and result caputre :
                        testobj.AddTest(pLA_2_Packets_Type.ACKs <= 0 ? new List<QITestResult> { itest1, itest2 } : new List<QITestResult> { itest1, itest2, itest3 }, true);
                    }
                }
                // This fallback covers the case where no list was added, when stabilisation or the
                // PT phase is missing. It makes sure the power-removal result is still recorded.
                if (!(testobj.TestList.Count > 1))
                    testobj.AddTest(itest1, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            // Always returns false, so validation never asks for a retry. Exceptions are logged,
            // not rethrown.
            return false;
        }


        #region " Local/Private Methods "
        //TC ID 3354 PTX will respond to a PLA_2 packet with only one of the valid responses

        public (int ACKs, int ATNs, int NAKs) verifyPTXRespondsForPLA2Packet(QITestResult itest, List<QIMsg> qimssgs,
            int StartIndex, List<AssersionMsg> assersionMsgs, int expectedOffsetValue)
        {

            (int ACKs, int ATNs, int NAKs) pLA_2_Packets_Type = (0, 0, 0);
            List<QIMsg> PLA_2_Packets = new List<QIMsg>();
            try
            {
                PLA_2_Packets = ObjComm.obj_MPPhelper.TakeAllExpectedresponseForExpectedPackets(qimssgs, MsgType.Power_Loss_Accounting_2,
                                new List<MsgType> { MsgType.ACK, MsgType.ATN, MsgType.NAK},
                                StartIndex, 0, MsgDecodedEnum.Valid, true, assersionMsgs, expectedOffsetValue);
                if (PLA_2_Packets.Count > 0)
                {
                    pLA_2_Packets_Type.ACKs = PLA_2_Packets.Count(x => x.msgType == MsgType.ACK);
                    pLA_2_Packets_Type.ATNs = PLA_2_Packets.Count(x => x.msgType == MsgType.ATN);
                    pLA_2_Packets_Type.NAKs = PLA_2_Packets.Count(x => x.msgType == MsgType.NAK);

                    // To pass, there must be more than one ACK or more than one ATN, and no NAK.
                    // For example 3 ACK, 0 ATN, 0 NAK passes; 3 ACK, 0 ATN, 1 NAK fails; 1 ACK, 1
                    // ATN, 0 NAK fails.
                    itest.UpdateTestResult((pLA_2_Packets_Type.ACKs > 1 || pLA_2_Packets_Type.ATNs > 1) && pLA_2_Packets_Type.NAKs == 0 ? TestResult.PASS : TestResult.FAIL);
                    // The result is mapped to the first matching packet. The count text lists all
                    // three response types.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PLA_2_Packets.FirstOrDefault(), $"PTx responded to PLA_2 packet with {pLA_2_Packets_Type.ACKs} ACK, {pLA_2_Packets_Type.ATNs} ATN and {pLA_2_Packets_Type.NAKs} NAK");
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    itest.UpdateTestDesc("Response not found for PLA_2");
                }
            }
            catch (Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + excp.Message);
            }
            return pLA_2_Packets_Type;
        }

        //TC ID 3355 PTX does not throttle to PLA_2 packets with ACK, after applying offset
        //TC ID 3350 PTX does not throttle in 20ms after PRECT/PPR offset application to PLA_2 packets with ACK
        //TC ID 3352 PTX does not throttle .20sec latter after PRECT/PPR offset application to PLA_2 packets with ACK
        public void verifyPowerThrottlingWhenACKResponse(QITestResult itest, List<QIMsg> qIMsgs, MsgType expectedMssgType, MsgType responseMsgType,
            int startIndex = 0, int endIndex = 0, bool isAfterOFFset = false, List<AssersionMsg> assersion = null, int expectedOffset = 0)
        {
            try
            {
                AssersionMsg PrectConfigMsg = null;
                // After an offset, the search starts at the first CONTROL_ERROR_CODE assertion,
                // which marks the PRECT/PPR configuration. Without that assertion it starts at
                // startIndex.
                if (isAfterOFFset && assersion?.Count > 0)
                    PrectConfigMsg = assersion.Find(x => x.msgType == MsgType.CONTROL_ERROR_CODE);
                List<QIMsg> PLA_2_Packets = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIMsgs, expectedMssgType, responseMsgType, PrectConfigMsg?.iMsgInd ?? startIndex, endIndex, false);
                if (PLA_2_Packets.Count == 0)  ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.PASS, "PTx does not Throttle for any PLA_2 packet");
                else ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "PTx does Throttle for one or more PLA_2 packet", PLA_2_Packets.First(), PLA_2_Packets.FirstOrDefault().dStartTime, PLA_2_Packets.LastOrDefault().dStopTime);
            }
            catch (Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + excp.Message);
            }
        }

        //With the use of testcase ENUM, gets which load to be applied .
        private void GetLoadPercnt(out int loadPercent)
        {
            // Any enum not listed falls to the default case and runs at 0% load. The -1 value is
            // always overwritten.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_MIN: // 0% Load - TC ID 3415
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_MIN: // 0% Load - TC ID 3420
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_LQ: // 0% Load - TC ID 3425
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_LQ: // 0% Load - TC ID 3430
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_7_5W: // 0% Load - TC ID 3439
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_P_7_5W_CNT: // 0% Load - TC ID 3444
                    loadPercent = 0; break;

                case ComplianceTestEnum.TC_NOT_THROTTLE_P_MIN_and_PA: // 25% Load - TC ID 3416
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_MIN_and_PA: // 25% Load - TC ID 3421
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_LQ_and_PA: // 25% Load - TC ID 3426
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_LQ_and_PA: // 25% Load - TC ID 3431
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_TARGET_7_5W_and_PA: // 25% Load - TC ID 3440
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_P_7_5W_CNT_and_PA: // 25% Load - TC ID 3445
                    loadPercent = 25; break;

                case ComplianceTestEnum.TC_NOT_THROTTLE_P_MIN_and_P_A_MIN: // 50% Load - TC ID 3417
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_MIN_and_P_A_MIN_CNT: // 50% Load - TC ID 3422
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_LQ_and_P_A_LQ: // 50% Load - TC ID 3427
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_LQ_and_P_A_LQ_CNT: // 50% Load - TC ID 3432
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_to_P_A_7_5W: // 50% Load - TC ID 3441
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_P_7_5W_CNT_and_P_A_7_5W_CNT: // 50% Load - TC ID 3446
                    loadPercent = 50; break;

                case ComplianceTestEnum.TC_NOT_THROTTLE_P_MIN_and_P_TARGET_MIN: // 75% Load - TC ID 3418
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_MIN_and_P_TARGET_MIN: // 75% Load - TC ID 3423
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_LQ_and_P_TARGET_LQ: // 75% Load - TC ID 3428
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_LQ_and_P_TARGET_LQ_CNT: // 75% Load - TC ID 3433
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_LQ_and_PA_LQ: // 75% Load - TC ID 3435
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_LQ_and_PA_LQ_CNT: // 75% Load - TC ID 3437
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_to_P_TARGET_7_5W: // 75% Load - TC ID 3442
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_P_7_5W_CNT_and_P_TARGET_7_5W_CNT: // 75% Load - TC ID 3447
                    loadPercent = 75; break;

                case ComplianceTestEnum.TC_NOT_THROTTLE_P_MIN_and_Q_MAX: // 100% Load - TC ID 3419
                case ComplianceTestEnum.TC_NOT_THROTTLE_CONT_P_MIN_and_Q_MAX_CONTINUE: // 100% Load - TC ID 3424
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_LQ_and_Q_MAX_7_5W: // 100% Load - TC ID 3429
                case ComplianceTestEnum.TC_NOT_THROTTLE_CONT_P_LQ_and_Q_MAX_CONTINUE: // 100% Load - TC ID 3434
                case ComplianceTestEnum.TC_NOT_THROTTLE_P_LQ_and_Q_A_MAX_7_5W: // 100% Load - TC ID 3436
                case ComplianceTestEnum.TC_NOT_THROTTLE_CNT_P_LQ_and_P_A_MAX_CNT: // 100% Load - TC ID 3438
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_to_Q_MAX: // 100% Load - TC ID 3443
                case ComplianceTestEnum.TC_NOT_THROTTLE_ED_FIX_P_7_5W_CNT_and_Q_MAX_7_5W_CNT: // 100% Load - TC ID 3448
                    loadPercent = 100; break;

                default:
                    loadPercent = 0;
                    break;
            }
        }
        #endregion
    }
}
