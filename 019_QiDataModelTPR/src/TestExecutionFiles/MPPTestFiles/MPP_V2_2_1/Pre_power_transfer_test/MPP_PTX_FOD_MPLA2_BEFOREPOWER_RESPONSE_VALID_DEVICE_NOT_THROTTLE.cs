/*
 * Runs a pre-power FOD case on a Cpx coil, with the load percentage taken from the test-case enum.
 * It checks that the PTx keeps the power signal, answers PLA_2 packets with ACK or ATN and no NAK,
 * and does not throttle. ExecuteTestcase shows operator prompts, starts the FOD case with the
 * sub-test id, sets the load, configures the platform, waits, and stores one QIvalidationhelper.
 * ValidateSubTest finds the 360 power-transfer phase and checks that power stabilises, then checks
 * shutdown timing and counts PLA_2 responses from the stabilisation message onward. The throttle
 * check runs last and starts at the Offset assertion when one is present.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using static System.Windows.Forms.LinkLabel;
using MessageBox = System.Windows.Forms.MessageBox;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Pre_power_transfer_test
{
    /// <summary>
    /// Class responsible for execution and validation of test cases MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Method to execute test
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isdisposeRequired = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Cpx;
                // The first prompt asks the operator to keep the PTx off while mating; the second
                // asks them to power it on after clicking Ok.
                FWAppObj.FWHost.ShowMessage($"Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR");
                FWAppObj.FWHost.ShowMessage($"Click Ok, then power on the PTxDUT.");
                // The sub-test id passed here comes from the test-case enum, so every load and
                // variant case shares this class.
                ObjComm.startTestCase_MPP_25W(4, coilType, MPP_TestCase_Phase_25W.FOD, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, false, -1, false);
                GetLoadPercnt(out int loadpercent);
                // The load is configured before the platform and mating steps, so the chosen
                // percentage is already set when the captured traffic starts.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadpercent);
                ObjComm.Pol_UserInteractions(TestAction.SetPlatformFODCoil, CoilType.CPPlatformGood, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RestPlatform_Mate_DUT, coilType, true, true, true);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                var stabilityMessage = ObjComm.Getupdatedmsgs();
                qIvalidationhelpers.Add(new QIvalidationhelper(stabilityMessage, ComplianceSubtestEnum.Default, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return isdisposeRequired;
        }
        /// <summary>
        /// Maps each enum value to 0, 25, 50, 75 or 100. For example, ..._LoadPercent_50_A11_...
        /// gives 50. The A10, A30 and A28 variants appear only in the 75 and 100 groups.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_0_A6_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_0_A26_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_0_A11_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_0_A31_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_0_A29_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_INTEGRATED_Response_Valid_LoadPercent_0_DEVICE_NOT_THROTTLE:
                    loadPercent = 0;
                    break;

                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_25_A6_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_25_A26_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_25_A11_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_25_A31_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_25_A29_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_INTEGRATED_Response_Valid_LoadPercent_25_DEVICE_NOT_THROTTLE:
                    loadPercent = 25;
                    break;

                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_50_A6_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_50_A26_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_50_A11_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_50_A31_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_50_A29_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_INTEGRATED_Response_Valid_LoadPercent_50_DEVICE_NOT_THROTTLE:
                    loadPercent = 50;
                    break;

                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_75_A6_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_75_A26_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_75_A11_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_75_A31_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_75_A10_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_75_A30_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_75_A28_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_INTEGRATED_Response_Valid_LoadPercent_75_DEVICE_NOT_THROTTLE:
                    loadPercent = 75;
                    break;

                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_100_A6_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_100_A26_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_100_A11_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_100_A31_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_100_A10_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_100_A30_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_Response_Valid_LoadPercent_100_A28_DEVICE_NOT_THROTTLE:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BeforePower_INTEGRATED_Response_Valid_LoadPercent_100_DEVICE_NOT_THROTTLE:
                    loadPercent = 100;
                    break;
                // Unlisted enum values fall back to 0, so the -1 set earlier is always
                // overwritten.
                default:
                    loadPercent = 0;
                    break;
            }

        }

        /// <summary>
        /// Method to validate test
        /// </summary>
        public override bool ValidateTest()
        {
            bool isValid = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result left on TestResultObject by ValidateSubTest is applied again through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.QiFail);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            // isValid is never set, so false is returned and the verdict lives in
            // TestResultObject.
            return isValid;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            try
            {
                // All three sub-results are created up front, but how many of them are attached
                // depends on the branches below.
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx does not remove the power signal ");
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx responded with ACK/ATN for PLA_2 packets ");
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx does not throttle while sending ACK to PLA_2 packets ");
                // The counts start at zero, so ackcount stays 0 whenever the phase or
                // stabilisation checks do not pass.
                var CountOfack_atnACk = (ackcount: 0, atncount: 0, naccount: 0);
                // The phase lookup records its outcome on itest1, and a null return skips every
                // later check.
                QIPhaseControl qIPhaseControl = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false, MsgType.Extended_Control_Error);
                if (qIPhaseControl != null)
                {
                    (bool PowerStabilisesornot, bool TPRTerminatedOrNot, QIMsg ReceivedxceidealorTimeoutmssg) = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest1, qIPhaseControl.qIMsgs, QiPktData.FWassersionMsgs);
                    // The message returned by the stabilisation check supplies both the start time
                    // for the shutdown check and the start index for the response search.
                    if(PowerStabilisesornot)
                    {
                        // This same millisecond offset is passed to both the shutdown check and
                        // the PLA_2 response search.
                        int ExpectedRelTimeInms = -72;
                        ObjComm.obj_MPPhelper.verifyShutDownAfterOffset(itest1, QiPktData.FWassersionMsgs, QiPktData.qIMsgs, ExpectedRelTimeInms, ReceivedxceidealorTimeoutmssg.dStartTime);
                        // The response counts are taken from the stabilisation message index
                        // onward.
                        CountOfack_atnACk = verifyPTXRespondsForPLA2Packet(itest2, QiPktData.qIMsgs, ReceivedxceidealorTimeoutmssg.iMsgInd, QiPktData.FWassersionMsgs, ExpectedRelTimeInms);
                        // The throttle check runs whenever at least one ACK was seen, so itest3
                        // is evaluated before it is attached.
                        if (CountOfack_atnACk.ackcount > 0)
                        {
                            verifyPowerThrottlingWhenACKResponse(itest3, QiPktData.qIMsgs,MsgType.NegotiatedPowerLevelAlert_NeitherXNorY, MsgType.AcknowledgeInvalidChecksum, ReceivedxceidealorTimeoutmssg.iMsgInd,0,true, QiPktData.FWassersionMsgs, ExpectedRelTimeInms);
                        }
                        // itest3 is attached only when ACKs were counted. For example, 0 ACK with
                        // 2 ATN attaches only itest1 and itest2.
                        testobj.AddTest(CountOfack_atnACk.ackcount > 0 ? new List<QITestResult> { itest1, itest2, itest3 } : new List<QITestResult> { itest1, itest2 });
                    }
                    
                }
                // If the list holds at most one entry, as it does when the phase or stabilisation
                // branch added nothing, itest1 is attached on its own so its failure is still
                // reported.
                if (testobj.TestList.Count <= 1)
                    testobj.AddTest(itest1);
            }
            catch (Exception ex)
            {
                // Sub-results already attached before the exception stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return false;
        }
        /// <summary>
        /// Returns the ACK, ATN and NAK counts of the responses to
        /// NegotiatedPowerLevelAlert_NeitherXNorY and sets itest's verdict from them. The counts
        /// stay at zero when no response is found or an exception occurs first.
        /// </summary>
        public (int ackcount, int atncount, int naccount) verifyPTXRespondsForPLA2Packet(QITestResult itest, List<QIMsg> qimssgs, int StartIndex, List<AssersionMsg> assersionMsgs, int expectedOffsetValue)
        {
            var counts = (ackcount: 0, atncount: 0, naccount: 0);
            try
            {

                // Collects every response of the three listed types to PLA_2 packets from
                // StartIndex onward, pairing each request with its reply through
                // CheckSumVerification and passing the assertions and the offset to the helper.
                var mssgs = ObjComm.obj_MPPhelper.TakeAllExpectedresponseForExpectedPackets(
                    qimssgs,
                    MsgType.NegotiatedPowerLevelAlert_NeitherXNorY,
                    new List<MsgType> {
               MsgType.AcknowledgeSignalStrengthPacket,
               MsgType.AcknowledgeAttention,
               MsgType.AcknowledgeInvalidChecksum
                    },
                        StartIndex, 0, MsgDecodedEnum.CheckSumVerification, true, assersionMsgs, expectedOffsetValue: expectedOffsetValue);
                if (mssgs.Count > 0)
                {
                    counts.ackcount = mssgs.Count(x =>x.msgType == MsgType.AcknowledgeSignalStrengthPacket);
                    counts.atncount = mssgs.Count(x => x.msgType == MsgType.AcknowledgeAttention);
                    counts.naccount = mssgs.Count(x => x.msgType == MsgType.AcknowledgeInvalidChecksum);
                    // The check fails if any NAK was seen or if neither ACK nor ATN was seen. For
                    // example, 3,0,0 gives QI_PASS, 2,0,1 gives FAIL and 0,0,1 gives FAIL.
                    itest.UpdateTestResult((counts.ackcount < 1 && counts.atncount < 1) || counts.naccount != 0 ? TestResult.FAIL : TestResult.QI_PASS);
                    // The result is mapped to the first collected response.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                    itest,
                     mssgs.First(),
                    $"PTx responded to PLA_2 packet with {counts.ackcount} ACK, {counts.atncount} ATN and {counts.naccount} NAK");
                }

                else
                {
                    // When there are no responses, the counts stay zero, so the caller skips the
                    // throttle check and attaches only itest1 and itest2.
                    itest.UpdateTestResult(TestResult.QiFail);

                    itest.UpdateTestDesc("Response not found for PLA_2");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            return counts;
        }
        /// <summary>
        /// Reports FAIL when the helper returns any expectedMssgType packet paired with
        /// responseMsgType in the searched range, and QI_PASS when it returns none.
        /// </summary>
        public void verifyPowerThrottlingWhenACKResponse(QITestResult itest, List<QIMsg> qIMsgs, MsgType expectedMssgType, MsgType responseMsgType, int startIndex = 0, int endIndex = 0, bool isAfterOFFset= false, List<AssersionMsg> assersion = null, int expectedOffset = 0)
        {
            try
            {

               
                        AssersionMsg assersionMsg = null;
            // The index of the Offset assertion is used as the start only when isAfterOFFset is
            // set and assertions exist; otherwise, or when no Offset assertion is found,
            // startIndex is used.
            if (isAfterOFFset&&assersion?.Count>0)
              assersionMsg=  assersion.Find(x => x.msgType == MsgType.Offset);
                // The caller passes AcknowledgeInvalidChecksum as the response type and 0 as
                // endIndex.
                IEnumerable<QIMsg> mssgs = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIMsgs, expectedMssgType, responseMsgType, assersionMsg?.iMsgInd ?? startIndex, endIndex,false);
                // An empty result passes; otherwise the FAIL is mapped from the first packet's
                // start time to the last packet's stop time.
                if (mssgs.Count() == 0)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.QI_PASS, $"PTx does not Throttle for any PLA_2 packet");

                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, $"PTx does Throttle for one or more PLA_2 packets", mssgs.First(), mssgs.FirstOrDefault().dStartTime, mssgs.LastOrDefault().dStopTime);
            }
            catch (Exception ex)
            {
                // An exception leaves itest with whatever result it held before the call.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
    }

}
