/*
 * Runs an MPP cloak-exit test in which the operator removes and then replaces a coil, and grades
 * the captured packet trace. ExecuteTestcase starts the service, drives the cloak remove/place
 * phase, prompts the two coil actions, waits for traffic and stores the captured messages in a
 * QIvalidationhelper. ValidateTest hands the first stored helper to ValidateSubTest.
 * ValidateSubTest then walks the trace in protocol order: power transfer phase, cloak negotiation,
 * EOP reason, cloak phase, operator popups, ping frequency, t-detect and renewed power transfer.
 * It adds one QITestResult per step it reaches, and the first missing step ends the chain with an
 * Error result.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    /// <summary>
    /// Plugs into the TCExecutionAbstract flow; per-run state is shared through the inherited
    /// ObjComm, testCase and qIvalidationhelpers members, filled in ExecuteTestcase and read in
    /// ValidateTest.
    /// </summary>
    public class MPP_PTX_CPX_CLOAK_EXIT_OBJECT_REMOVAL : TCExecutionAbstract
    {
        /// <summary>
        /// No setup is done before execution for this test case.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so validation is never blocked by a precondition here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

       

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // The operator is warned before the service starts, because the later remove and place
            // prompts must be answered quickly for the timing checks to hold.
            FWAppObj.FWHost.ShowMessage("Alert: This test case requires the removal and placement of coils within 5~10 seconds. Please exercise caution while executing this test case.");
            // Start_Service and Stop_Service bracket the run; Stop_Service is reached whether or
            // not the test case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // When the test case is not selected, nothing is captured and no helper is added here,
            // so ValidateTest finds nothing to check.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type feeds the phase start, the place prompt and the stored
                // helper, so all three refer to one coil.
                var coil = CoilType.MPP_PRU_TCP;
                // Starts the MPP sequence in the cloak phase variant that expects an object
                // removal followed by a placement.
                ObjComm.startTestCase_MPP(10, coil, MPP_TestCase_Phase.CloakPhase_removeObject_placeObject);
                // Remove comes before place; ValidateSubTest later finds these two actions in
                // FWassersionMsgs by testAction and expects the place popup to follow the remove
                // popup.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coil);
                // Blocks until valid messages arrive beyond the current firmware update count,
                // using an empty StatusMessage as the expected status.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Captured messages are stored with no compliance subtest; ValidateTest reads only
                // index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Nil, coil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retval;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            // The count guard avoids an index exception when no capture was stored; only the first
            // helper is validated.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Pass or fail is carried by the results added to testCase.TestResultObject, not by
            // this return value.
            return retval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var Assersionlist = new List<AssersionMsg>();
            // Assertion messages from the stream service are used further down to find the
            // PTX_Confirm_Removal acknowledgement after the place popup.
            Assersionlist = ObjComm.m_StrmSrv.FWAserMsgList;

            bool retval = false;
            // Each check gets its own named result prefixed with the spec test ID; a result is
            // added to testobj only on the branch that reaches it.
            var Negotiate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negtiate t_cloak =60 seconds", 1);
            var VerifySRQdetect = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/detect =0", 1);
            var VerifyPTPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTPhase", 1);
            var VerifyEOPpacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EOP packet with Cloak: reason", 2);
            var VerifyCloakPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Cloak Phase", 2);
            var VardifyDectachTiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify detach and re-attach timing", 2);
            var VerifyDetectTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tdetect", 2);
            var VerifyPTPhase2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PT phase after re-attach", 2);
            var VerifyPTping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 128kHz digital ping in Tdetect", 2);

            try
            {
                //360kHz sequence PT Phase
                var p2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MPP_PowerTransfer);
                // Without a 360kHz power transfer phase nothing else can be anchored, so only the
                // Negotiate result is reported, as Error.
                if (p2 != null)
                {

                    // Takes the last PC phase whose index is below the power transfer phase, i.e.
                    // the control phase just before it, where the SRQ cloak negotiation is
                    // expected.
                    var p0 = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.PC && x.index < p2.index);
                    if (p0 != null)
                    {
                        //Calculate tcloak time
                        var msgp0_SRQTCloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(p0.qIMsgs, MsgType.DCP_SRQ, MsgDecodedEnum.DCP_SRQ_TCloak_low_Octet, 8.8);
                        // Both the t_cloak low octet and its bottom-flag part must be found; the
                        // mapped span runs from the low octet start to the flag stop time.
                        var msgp0_SRQTCloakButtomFlag = ObjComm.obj_MPPhelper.GetExpectedQIMessage(p0.qIMsgs, MsgType.DCP_SRQ, MsgDecodedEnum.DCP_SRQ_TCloak_low_Octet_BottomFlag, 0.2);

                        if (msgp0_SRQTCloak != null && msgp0_SRQTCloakButtomFlag != null)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Negotiate, msgp0_SRQTCloak.GlobalPktIndex, msgp0_SRQTCloak.dStartTime, msgp0_SRQTCloakButtomFlag.dStopTime);
                            Negotiate.UpdateTestResult(TestResult.PASS);

                        }
                        else
                        {
                            Negotiate.UpdateTestResult(TestResult.Error);
                            // The text names the part that was missing: "Low Byte" when the low
                            // octet is null, otherwise "High Byte" for the missing flag part.
                            Negotiate.UpdateTestDesc("Unable to verify SRQ/Cloak delay " + (msgp0_SRQTCloak == null ? "Low Byte" : "High Byte") + " was not found");
                        }
                        testobj.AddTest(Negotiate);

                        //SRQ detect
                        var SRQdetect = ObjComm.obj_MPPhelper.GetExpectedQIMessage(p0.qIMsgs, MsgType.DCP_SRQ, MsgDecodedEnum.DCP_plainSRQ_Detect, 0);
                        // A missing SRQ detect gives Error but does not stop the chain; the cloak
                        // checks below still run.
                        VerifySRQdetect.UpdateTestResult(SRQdetect != null ? TestResult.PASS : TestResult.Error);
                        // When detect is missing, the mapping falls back to the last message of
                        // the control phase; if that phase has no messages, Last() throws and the
                        // catch block ends validation.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifySRQdetect, SRQdetect ?? p0.qIMsgs.Last());
                        testobj.AddTest(VerifySRQdetect);


                        //Cloak sequence PT Phase
                        var cloakSequencePT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, 0, 0, MsgType.DCP_EOP_Cloak, 0);

                        if (cloakSequencePT != null)
                        {

                            // Uses the first EOP cloak message in that phase for the reason check.
                            var EOPwithGenericRsp = cloakSequencePT.qIMsgs.Find(x => x.msgType == MsgType.DCP_EOP_Cloak);
                            if (EOPwithGenericRsp != null)
                            {
                                //check for Generic reason
                                var Reason = EOPwithGenericRsp.iMsgElements.GetMsgElement(MsgDecodedEnum.DCP_EOP_Reason);
                                if (Reason != null)
                                {
                                    // Only a reason value of 0 passes; the result text reports it
                                    // as the Generic cloak reason.
                                    if (Reason.ParamValue == 0)
                                    {
                                        VerifyEOPpacket.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyEOPpacket, EOPwithGenericRsp, "EOP with Cloak reason:Generic was found at " + (EOPwithGenericRsp.dStartTime.FormatTime(Units.NANO)));
                                        testobj.AddTest(VerifyEOPpacket);


                                        // Looks for a cloak phase starting at the power transfer
                                        // phase index, so a cloak phase that lies before that
                                        // point is not accepted.
                                        var p3_popup_while_cloak_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, p2.index, 0, 0, 0);
                                        if (p3_popup_while_cloak_phase != null)
                                        {
                                            VerifyCloakPhase.UpdateTestResult(TestResult.PASS);
                                            testobj.AddTest(VerifyCloakPhase);
                                            // The remove popup is matched by start time after the
                                            // first cloak phase message; the place popup below is
                                            // matched by message index after the remove popup.
                                            var p3_removeCoilPopup = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > p3_popup_while_cloak_phase.qIMsgs.First().dStartTime && x.testAction == TestAction.RemoveCoil);
                                            if (p3_removeCoilPopup != null)
                                            {
                                                var p3_placeCoilPopup = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > p3_removeCoilPopup.iMsgInd && x.testAction == TestAction.PlaceCoil);
                                                if (p3_placeCoilPopup != null)
                                                {
                                                    // Evidence of removal is either an EOP flag byte
                                                    // between the cloak start and the remove popup, or
                                                    // any message between the remove and place popups;
                                                    // one of the two is enough.
                                                    var p3_lastflagByte = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > p3_popup_while_cloak_phase.qIMsgs.First().iMsgInd && x.iMsgInd < p3_removeCoilPopup.iMsgInd && x.msgType == MsgType.EOP_FlagByte);
                                                    var p3_lastMessageBeforeRemoveCoilPopup = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > p3_removeCoilPopup.iMsgInd && x.iMsgInd < p3_placeCoilPopup.iMsgInd);
                                                    if (p3_lastflagByte != null || p3_lastMessageBeforeRemoveCoilPopup!=null)
                                                    {
                                                        //check for t_detect
                                                        var p3_PlaceCoilacknowledment = Assersionlist.Find(x => x.dStartTime > p3_placeCoilPopup.dStartTime && x.msgType == MsgType.PTX_Confirm_Removal);
                                                        if (p3_PlaceCoilacknowledment != null)
                                                        {

                                                            // Takes the first phase that holds any message after
                                                            // the place popup, treated as the PTx pinging again
                                                            // after re-attach.
                                                            var p7 = QiPktData.QIPhaseControl.Find(x => x.qIMsgs.Find(y => y.iMsgInd > p3_placeCoilPopup.iMsgInd) != null);

                                                            if (p7 != null)
                                                            {
                                                                //measure operating frequency
                                                                var MsgOp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > p3_placeCoilPopup.iMsgInd && x.msgType == MsgType.PINGReq_Response);
                                                                if (MsgOp != null)
                                                                {
                                                                    // The frequency is rounded to 0.1 kHz before the
                                                                    // inclusive 127.5 to 128.5 check, e.g. 128.46 rounds
                                                                    // to 128.5 and passes, while 128.56 rounds to 128.6
                                                                    // and fails.
                                                                    var freq = Math.Round(MsgOp.F_operatingFreq_kHz, 1);
                                                                    VerifyPTping.UpdateTestResult(freq >= 127.5 && freq <= 128.5 ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyPTping, MsgOp, string.Format("Measured operating frequency: {0}kHz", freq));
                                                                }
                                                                else
                                                                {
                                                                    // A missing ping response gives Error for this
                                                                    // result only; the t-detect checks below still run.
                                                                    VerifyPTping.UpdateTestResult(TestResult.Error);
                                                                    VerifyPTping.UpdateTestDesc("Frequency measurement data was not found. Verify setup and rerun.");
                                                                }

                                                                testobj.AddTest(VerifyPTping);

                                                                




                                                                // t-detect is measured from the removal
                                                                // confirmation, not from the place popup itself.
                                                                var VerifyCloakPhsTime = p3_PlaceCoilacknowledment.dStartTime;
                                                                #region *** Measurement update ****  

                                                                // Needs a select phase at or after the re-attach
                                                                // phase that contains CONFIGSTART_Data_none; its
                                                                // first such message ends the t-detect interval.
                                                                var p9_selectPhase = QiPktData.QIPhaseControl.Find(x => x.index >= p7.index && x.PhaseType == Phase_Type.SelectPhase && x.qIMsgs.Find(y => y.msgType == MsgType.CONFIGSTART_Data_none) != null);
                                                                if (p9_selectPhase != null)
                                                                {
                                                                    var p9_startSessionstart = p9_selectPhase.qIMsgs.Find(x => x.msgType == MsgType.CONFIGSTART_Data_none);
                                                                    // Times are in seconds, which the 5 second limit and
                                                                    // the *1000 millisecond conversion below rely on,
                                                                    // e.g. confirmation at 12.0 and config start at 15.2
                                                                    // gives 3.2, a pass stored as 3200 mS.
                                                                    var TDetect = p9_startSessionstart.dStartTime - VerifyCloakPhsTime;
                                                                   

                                                                    VerifyDetectTime.UpdateTestResult(TDetect < 5 ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyDetectTime, p9_startSessionstart.GlobalPktIndex, VerifyCloakPhsTime, p9_startSessionstart.dStartTime,
                                                                        "Measured t-detect is " + (TDetect.FormatTime(Units.NANO)));

                                                                    // The description is chosen from the result just
                                                                    // set, so it must run after UpdateTestResult.
                                                                    VerifyDetectTime.UpdateTestDesc(
                                                                        "Measured t-detect is " + (VerifyDetectTime.TestResult == TestResult.PASS ? "within 5000 mSec" : "not within 5000 mSec limits"));

                                                                    testobj.AddTest(VerifyDetectTime);

                                                                    // The measurement keeps the reference time as text
                                                                    // and the t-detect value in milliseconds.
                                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Measurement_SendSPT_TDetect, VerifyCloakPhsTime.ToString(), TDetect * 1000, Measurement_Unit.mS, Measurement_Unit_Prefix.milli));

                                                                    //PT phase after Cloak Exit & reattach
                                                                    var NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, p9_selectPhase.index, 0, MsgType.MPP_PowerTransfer, 0);

                                                                    //Verify Initiate  PT phase 
                                                                    if (NegoPhase != null)
                                                                    {
                                                                        VerifyPTPhase2.UpdateTestResult(TestResult.PASS);
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyPTPhase2, NegoPhase?.qIMsgs.First() ?? p9_selectPhase.qIMsgs.Last());
                                                                    }
                                                                    else VerifyPTPhase2.UpdateTestResult(TestResult.FAIL);

                                                                    // The description is built from the result set just
                                                                    // above, so it stays in line with PASS or FAIL.
                                                                    VerifyPTPhase2.UpdateTestDesc("MPP power transfer phase" + (VerifyPTPhase2.TestResult == TestResult.PASS ? " was observed " : " not observed") + " after re-attach");
                                                                    testobj.AddTest(VerifyPTPhase2);
                                                                }
                                                                else
                                                                {
                                                                    // With no select phase carrying a config start,
                                                                    // t-detect cannot be measured, so only this Error
                                                                    // result is added for this branch.
                                                                    VerifyDetectTime.UpdateTestDesc("PTx failed to abandom cloak and transition to Ping Phase to receive SIG from TPR.");
                                                                    VerifyDetectTime.UpdateTestResult(TestResult.Error);
                                                                    testobj.AddTest(VerifyDetectTime);
                                                                }

                                                                #endregion
                                                            }
                                                            else
                                                            {
                                                                // No phase held messages after the place popup, so
                                                                // the ping, t-detect and renewed power transfer
                                                                // checks are all skipped.
                                                                VardifyDectachTiming.UpdateTestDesc("PTx didn't initiate pings after re-attaching");
                                                                VardifyDectachTiming.UpdateTestResult(TestResult.Error);
                                                                testobj.AddTest(VardifyDectachTiming);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Without the removal confirmation there is no
                                                            // t-detect reference, so the checks after it are not
                                                            // attempted.
                                                            VardifyDectachTiming.UpdateTestDesc("User placed PTx confirmation not observed, verify setup and rerun");
                                                            VardifyDectachTiming.UpdateTestResult(TestResult.Error);
                                                            testobj.AddTest(VardifyDectachTiming);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Neither removal sign was seen, so the detach and
                                                        // re-attach timing is reported as Error.
                                                        VardifyDectachTiming.UpdateTestDesc("PTx was not removed after remove coil popup");
                                                        VardifyDectachTiming.UpdateTestResult(TestResult.Error);
                                                        testobj.AddTest(VardifyDectachTiming);
                                                    }
                                                }
                                                else
                                                {
                                                    // A remove popup without a following place popup
                                                    // stops the chain here.
                                                    VardifyDectachTiming.UpdateTestDesc("place coil popup not observed, verify setup and rerun");
                                                    VardifyDectachTiming.UpdateTestResult(TestResult.Error);
                                                    testobj.AddTest(VardifyDectachTiming);
                                                }
                                            }
                                            else
                                            {
                                                // With no remove popup, the last EOP flag byte and
                                                // the last config start after the cloak phase start
                                                // are used to tell why.
                                                var p3_remove_eop_flagbyte = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > p3_popup_while_cloak_phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.EOP_FlagByte);
                                                var p3_remove_eop_timeout = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > p3_popup_while_cloak_phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.CONFIGSTART_Data_none);
                                                if (p3_remove_eop_flagbyte != null && p3_remove_eop_timeout != null)
                                                {
                                                    // The gap runs from the flag byte stop to the config
                                                    // start, e.g. 20.0 to 24.0 gives 4, which is at most
                                                    // 5 and selects the failed-to-wait text.
                                                    var difference = p3_remove_eop_timeout.dStartTime - p3_remove_eop_flagbyte.dStopTime;
                                                    if (difference <= 5)
                                                        VardifyDectachTiming.UpdateTestDesc("PTx failed to wait 10 seconds for Reattach");
                                                    else VardifyDectachTiming.UpdateTestDesc("Remove coil popup not observed after 5" +
                                                            " seconds (and no greater than 10 seconds) of Cloak, verify setup and rerun");
                                                }
                                                else VardifyDectachTiming.UpdateTestDesc("Remove coil popup not observed after 5 seconds (and no greater than 10 seconds) of Cloak, verify setup and rerun");


                                                // Every branch without a remove popup ends as Error;
                                                // only the description differs.
                                                VardifyDectachTiming.UpdateTestResult(TestResult.Error);
                                                testobj.AddTest(VardifyDectachTiming);
                                            }
                                        }
                                        else
                                        {
                                            VerifyCloakPhase.UpdateTestDesc("Cloak Phase was not found, verify setup and rerun");
                                            VerifyCloakPhase.UpdateTestResult(TestResult.Error);
                                            testobj.AddTest(VerifyCloakPhase);
                                        }
                                    }
                                    else
                                    {
                                        // A reason element other than 0 is reported as a missing
                                        // Generic cloak reason.
                                        VerifyEOPpacket.UpdateTestResult(TestResult.Error);
                                        VerifyEOPpacket.UpdateTestDesc("EOP packet with Cloak reason: Generic was not found, verify setup and rerun");
                                        testobj.AddTest(VerifyEOPpacket);


                                    }
                                }
                                else
                                {
                                    // Reached when the EOP cloak message carries no reason element
                                    // at all.
                                    VerifyEOPpacket.UpdateTestResult(TestResult.Error);
                                    VerifyEOPpacket.UpdateTestDesc("EOP packet was not found with Cloak reason: Generic, verify setup and rerun");
                                    testobj.AddTest(VerifyEOPpacket);


                                }
                            
                            }
                            else
                            {
                                // The cloak phase was found but the EOP cloak message could not be
                                // located inside it.
                                VerifyEOPpacket.UpdateTestResult(TestResult.Error);
                                VerifyEOPpacket.UpdateTestDesc("EOP packet was not found, verify setup and rerun");
                                testobj.AddTest(VerifyEOPpacket);

                            }



                        }
                        else
                        {
                            // Reported on the EOP result because the cloak phase search already
                            // requires an EOP cloak message.
                            VerifyEOPpacket.UpdateTestResult(TestResult.Error);
                            VerifyEOPpacket.UpdateTestDesc("Cloak Phase sequence was not found, verify setup and rerun");
                            testobj.AddTest(VerifyEOPpacket);


                        }
                    }
                    else
                    {
                        // No control phase came before the power transfer phase, so negotiation
                        // cannot be checked.
                        Negotiate.UpdateTestDesc("360kHz Negtiation phase was not found, verify setup and rerun");
                        Negotiate.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(Negotiate);
                    }
                }
                else
                {
                    Negotiate.UpdateTestResult(TestResult.Error);
                    Negotiate.UpdateTestDesc("360kHz sequence PT_phase was not found, verify setup and rerun");
                    testobj.AddTest(Negotiate);
                }
            }

            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_10_5_10_MPP_PTX_CPX_CLOAK_EXIT_OBJECT_REMOVAL --> ValidateSubtest()" + ex); }
            // Outcomes are reported through testobj; this return value stays false on every path.
            return retval;
        }
    }
}
