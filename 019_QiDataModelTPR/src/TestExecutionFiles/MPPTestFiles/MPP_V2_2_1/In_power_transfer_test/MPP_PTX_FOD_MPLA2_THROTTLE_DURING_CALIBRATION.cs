/*
 * Runs an MPP in-power-transfer FOD test and then judges the captured traffic: after calibration
 * entry and an applied offset, the transmitter must NAK and throttle PLA_2 packets and must later
 * remove power. ExecuteTestcase captures messages into a single validation helper, ValidateTest
 * hands that helper to ValidateSubTest, and ValidateSubTest gates two step checks behind
 * verify_NotinconclusiveCase. The two sub-results are created up front and attached to the test
 * result in a finally block, so they are recorded even when a check throws.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_THROTTLE_DURING_CALIBRATION : TCExecutionAbstract
    {
        #region IMPPTestInterface
        public override void PreExecutionCheck()
        {
        }

      

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retvalue = false;

            // The service is started before the selection check, so Stop_Service below runs
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected, no helper is added, and ValidateTest then reports the
            // run as Invalid.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType coil = CoilType.WPC4_12W_AuthCoil_UUT;
                ObjComm.startTestCase_MPP_25W(17, coil, MPP_TestCase_Phase_25W.MPP_V_2_2_1_sec_5_1_8, true, true);
                ObjComm._25wCTSPowerOnPTX_Popup();
                ObjComm._25wCTSPlaceCoilPTX_Popup(coil);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new QiDataModelTPR.StatusMessage(new List<StatusMessageElement>(), 0));

                // The captured messages are wrapped in one helper tied to the coil; ValidateTest
                // only ever reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return retvalue;
        }

        public override bool ValidateTest()
        {
            bool retvalue = false;

            // An empty helper list means execution captured nothing for this case, so no sub-tests
            // run and the whole result is set to Invalid with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current result after ValidateSubTest has added the two
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            
            return retvalue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
          
            // Both sub-results are built outside the try so the finally block can attach them even
            // if verification throws partway.
            QITestResult test_TR_2VerifyPLA_2Response_NAK_throttle = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ":" + "Verify PTx Throttles while sending NAK to PLA_2 data packets", 1);
            QITestResult test_TR_1VerifyPowerSignalRemoval = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ":" + "Verify PTx removes power signal", 1);
           

            try
            {
                //initial verification step

                bool retvalv = verify_NotinconclusiveCase(QiPktData, out AppFrameWork.QIPhaseControl PTPhase, out AppFrameWork.QIMsg mssg,out AppFrameWork.AssersionMsg assersion, test_TR_2VerifyPLA_2Response_NAK_throttle, test_TR_1VerifyPowerSignalRemoval);

                // On false, verify_NotinconclusiveCase has already marked both sub-results Invalid
                // with the reason, so the step checks are skipped.
                if (retvalv == true)
                {
                    //Verification of steps
                    TR_2VerifyPLA_2Response_NAK_throttle(PTPhase, test_TR_2VerifyPLA_2Response_NAK_throttle,assersion.iMsgInd);
                    // The NAK search starts at the offset assertion's message index, while the
                    // power-removal search starts at the power transfer phase's index in the phase
                    // list.
                    TR_1VerifyPowerSignalRemoval(QiPktData.QIPhaseControl, PTPhase.index, test_TR_1VerifyPowerSignalRemoval);

                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
            finally
            {
                // Runs after a caught exception too, so both results are always attached in this
                // fixed order.
                testobj.AddTest(new List<QITestResult> { test_TR_2VerifyPLA_2Response_NAK_throttle, test_TR_1VerifyPowerSignalRemoval }, true);
            }
            return false;
        }

       

        #endregion

        #region Initial Verification

        /// <summary>
        /// Returns true only when all three prerequisites are found, in order: a power transfer
        /// phase, a CAL_ENTER in it, and a later offset-applied assertion. Only the first missing
        /// item is reported, as the same Invalid reason on both results.
        /// </summary>
        private bool verify_NotinconclusiveCase(QIvalidationhelper QiPktData, out AppFrameWork.QIPhaseControl PTPhase, out AppFrameWork.QIMsg mssg, out AppFrameWork.AssersionMsg assersion, QITestResult itest1, QITestResult itest2)
        {
            bool retvalue = false;
            mssg = null;
            assersion = null;
            // Searches the captured phases for a power transfer phase keyed on an MPLA2 message;
            // null means no such phase was seen.
            PTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerTransfer_State,0,0, MsgType.MPLA2);
            //Checking calibration enter packet
            if (PTPhase != null)
            {
                // Takes the last CAL_ENTER in that phase whose decoded verParam matches 0.
                mssg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage
                    (PTPhase.qIMsgs, MsgType.CAL_ENTER, MsgDecodedEnum.verParam, 0);
                //check the offset packet is applied
                if (mssg != null)
                {

                    int msgIndex = mssg.iMsgInd;
                    // List.Find returns the first offset-applied assertion strictly after the
                    // CAL_ENTER index, or null if none follows it.
                    assersion = QiPktData.FWassersionMsgs.Find(x =>
                    (x.iMsgInd > msgIndex && x.msgType == MsgType.OTHER_EXIT_PACKUPDATEDMSG));
                }
            }

            if (PTPhase == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Invalid, "Power transfer phase not observed");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Invalid, "Power transfer phase not observed");
            }
            else if (mssg == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Invalid, "CAL_ENTER[Resume=ZERO] not found");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Invalid, "CAL_ENTER[Resume=ZERO] not found");
            }
            else
                if (assersion == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Invalid, "Offset not applied");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Invalid, "Offset not applied");
            }
            else
                retvalue = true;
            return retvalue;
        }

        #endregion

        #region Main Verification Steps
        //STEP 2: Verify PTx throttles while sending NAK to PLA_2 data packets
        public bool TR_2VerifyPLA_2Response_NAK_throttle(QIPhaseControl qIPhase_PT_360, QITestResult itest, int startIndex)
        {
            bool retvalue = false;
            try
            {
                List<QIMsg> allMP = new List<QIMsg>();
                List<MPP_Helper.ThrottleData> throttledata = null ;
                // Collects packets in the phase from startIndex onward that match an MP_NAK
                // response, also matched against OTHER_TPREFPACKET.
                allMP = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIPhase_PT_360.qIMsgs, MsgType.MP_NAK, MsgType.OTHER_TPREFPACKET, startIndex);
                // count is the number of PLA_2 packets for which the helper found throttling; zero
                // or less fails the step.
                int count = ObjComm.obj_MPPhelper.PLA_2_Throttling(allMP,out throttledata );

                // The empty-list check comes first, so a run with no NAKed PLA_2 packets fails as
                // "no NAK" regardless of count.
                if (allMP.Count == 0)
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("PLA_2 did not receive a NAK response after applying the offset.");
                }
                else
                    if (count <= 0)
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, allMP.FirstOrDefault().iMsgInd, allMP.FirstOrDefault().dStartTime, allMP.LastOrDefault().dStopTime, "PTx did not throttle while sending NAK to PLA_2 packets");
                }
                else
                {
                    // Any positive count passes; for example, throttling on one packet out of ten
                    // still passes.
                    itest.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, allMP.First().GlobalPktIndex, allMP.First().dStartTime, allMP.Last().dStopTime, $"PTx does throttle for one or more PLA_2 packet,PLA_2 packets count where PTx throttled: {count}");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            // On an exception the error is only logged, and itest keeps whatever result it had
            // before.
            return retvalue;

        }

        //STEP 1: Verify PTx removes power signal
        public bool TR_1VerifyPowerSignalRemoval(List<QIPhaseControl> phases, int startindex, QITestResult itest1)
        {
            bool retvalue = false;
            try
            {
                QIPhaseControl ePTO_360 = null;
                // Looks for an ND_State phase with a TPP_x_Sig message at or after the power
                // transfer phase's index; finding one is taken as the power signal having been
                // removed.
                ePTO_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases, Phase_Type.ND_State,startindex, 0, MsgType.TPP_x_Sig);
                if (ePTO_360 == null)
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("PTx does not remove the power signal");
                }
                else
                {

                    itest1.UpdateTestResult(TestResult.PASS);
                    // The result is mapped to the first message of the phase in which the power
                    // signal was removed.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ePTO_360.qIMsgs.FirstOrDefault(), "PTx removed the power signal");
                }
                return retvalue;
            }
            catch (Exception e)
            {
                // Logs the whole exception text under a fixed label, not just its message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TR1_VerifyPowerSignalRemoval" + e);
            }
            return retvalue;
        }

        #endregion

    }
}
