/*
 * Runs one MPP restricted-mode power delivery test case in two stages that share the
 * qIvalidationhelpers list. ExecuteTestcase drives the tester through the remove and load steps,
 * waits for traffic and appends one validation helper built from the captured messages.
 * ValidateTest passes only the first helper to ValidateSubTest. ValidateSubTest walks that capture
 * in a fixed order: the power transfer anchor, the identification phases before it, the
 * remove-power and re-ping sequence, then load assertions, control error runs and received-power
 * packets. Each check records a numbered sub-result, and a missing anchor ends the dependent chain
 * with an Error entry.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    /// <summary>
    /// Only the four overrides below are defined here. The shared members (ObjComm, testCase,
    /// qIvalidationhelpers, FWAppObj) come from TCExecutionAbstract and are used as they are.
    /// </summary>
    public class MPP_PTX_POW_RESTRICTED_MODE : TCExecutionAbstract
    {
        /// <summary>
        /// Left empty, so nothing is checked or prepared before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Returns true unconditionally, so this check never blocks the run.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false on every path, because isAbort is assigned once and never changed.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isAbort;
            isAbort = false;
            // Paired with Stop_Service below, which runs whether or not the case is selected, so
            // the service is opened and closed even for an unselected case.
            ObjComm.Start_Service(testCase.TestId);

            // For an unselected case nothing is added to qIvalidationhelpers here. That leaves
            // ValidateTest to take its Error branch unless the list already held a helper.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil type chosen here is used three times: to start the case, in the Load
                // interaction, and to tag the validation helper.
                CoilType enCoilType;

                enCoilType = CoilType.PRX_FCC_P;

                //Tester should load Ptx
                ObjComm.startTestCase_MPP(10, enCoilType, MPP_TestCase_Phase.Power_Transfer_Phase);

                // The BoardID coil is removed before the selected coil is loaded. The capture
                // therefore starts from a state with nothing placed.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.BoardID,
                                               true,
                                               true,
                                               false);

                //Place the device on the charging surface
                ObjComm.Pol_UserInteractions(TestAction.Load, enCoilType, 
                                               true,
                                               true,
                                               false);

                // Getupdatedmsgs is only called after this wait returns, so the helper built next
                // holds the messages gathered up to that point. The StatusMessage is built from an
                // empty element list with 0 as its second argument.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //Get all messages after end of Ping Phase
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, enCoilType));
            }
            // Runs after the selection branch, so it closes the service opened by Start_Service
            // above.
            ObjComm.Stop_Service(testCase.TestId);

            return isAbort;
        }
        /// <summary>
        /// Grades only qIvalidationhelpers[0]. Any further helpers in the list are ignored.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnIsAbort = false;
            // A non-empty list means a capture exists. ValidateSubTest then fills
            // testCase.TestResultObject with the numbered sub-results.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result that ValidateSubTest left back through UpdateTestResult, so
                // the final value is committed by that call and not only read.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no helper, no sub-results are added, and the case ends as Error with a
                // setup message.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            // blnIsAbort is never changed, so validation never requests an abort.
            return blnIsAbort;
        }

         
        /// <summary>
        /// Builds up to ten sub-results and adds each to testobj only when its branch is reached. A
        /// missing anchor therefore leaves the later sub-results out. Missing packets or phases
        /// give Error, and measured values outside their limits give FAIL.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isAbort = false;
            // The second constructor argument numbers the sub-results from 1 to 10, in the order
            // they are declared here. The order in which they are added to testobj follows the
            // branches and not these numbers.
            QITestResult res_IDPkt_128kHz = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult res_IDPkt_360kHz = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult res_IPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 3);
            QITestResult res_tvtc = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target Voltage and current", 4);
            QITestResult res_status = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer stabilize", 5);
            QITestResult res_CE40 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE value set to -1,0,1", 6);
            QITestResult res_PrecRP8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Preceived power after 40 CE packets", 7);
            QITestResult res_LoadIncrease = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Increasing target load ", 8);
            QITestResult Res_PrecSt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PReceived_Min and PReceived_Max", 9);
            QITestResult res_Resluttime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power signal not removed", 10);

            try
            {
                // Format pattern for the Vrect text at the TVTC step. Vrect is rounded to three
                // decimals just before it is formatted.
                string str = "##.##0";
                //Validate Id Packet and Xid packt
                int qIPhase_ID_360 = 0;
                // PT_Phase_1 anchors the TVTC, control error, load and power-removal checks. When
                // it is null, all of those fall through to the Error entry at the end of the
                // chain.
                QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error);
                // Without a power transfer phase, the fallback is the index Count - 1, so the
                // identification search covers the whole capture. With 8 phases, for example, the
                // limit is index 7.
                int ptPhase_index = (PT_Phase_1?.index) ?? (QiPktData.QIPhaseControl.Count - 1);

                // Takes the latest identification/configuration phase that holds an
                // Extended_Identification message and is not after the power transfer anchor. This
                // phase is treated as the 360 kHz sequence.
                QIPhaseControl x_Phase_360kHz = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index
                                                                           && x.PhaseType == Phase_Type.IdntConfig
                                                                           && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);

                // The same Count - 1 fallback applies, so the 128 kHz search below still has an
                // upper bound when no 360 kHz candidate exists.
                qIPhase_ID_360 = x_Phase_360kHz?.index ?? (QiPktData.QIPhaseControl.Count - 1);

                // The strict "<" makes the 128 kHz phase an earlier phase than the 360 kHz one.
                // The same phase can never fill both roles.
                QIPhaseControl x_Phase_128kHz = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360
                                                                                  && x.PhaseType == Phase_Type.IdntConfig
                                                                                  && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                // With only one qualifying phase, it is re-labelled as 128 kHz and the 360 kHz
                // check reports Error. Example: the only XID phase is index 2. The 360 kHz search
                // picks 2, the 128 kHz search for index < 2 finds nothing, so 128 kHz becomes
                // phase 2 and 360 kHz becomes null.
                if (x_Phase_128kHz == null)
                {
                    x_Phase_128kHz = x_Phase_360kHz;
                    x_Phase_360kHz = null;
                }

                if (x_Phase_128kHz != null)
                {
                    // The Identification packet is looked up by its PWRClss element and verified
                    // with the value 2 passed to the helper. The Verify_ helpers write their
                    // outcome into res_IDPkt_128kHz.
                    QIMsg msgID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(x_Phase_128kHz.qIMsgs, MsgType.Identification, MsgDecodedEnum.PWRClss);
                    if (msgID != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(res_IDPkt_128kHz, msgID, 2);
                        // The XID lookup uses the VendorSpecificVal element with 1 as an extra
                        // argument. Verification passes 254 and 1, and the helper interprets those
                        // values.
                        QIMsg msgXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(x_Phase_128kHz.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.VendorSpecificVal, 1);
                        if (msgXID != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(res_IDPkt_128kHz, msgXID, 254, 1);
                        else
                        {
                            res_IDPkt_128kHz.UpdateTestResult(TestResult.Error);
                            res_IDPkt_128kHz.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.", -1);
                        }
                    }
                    else
                    {
                        res_IDPkt_128kHz.UpdateTestResult(TestResult.Error);
                        res_IDPkt_128kHz.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.", -1);
                    }
                    // Maps the sub-result onto the span from the first message of the phase to the
                    // last one. An empty qIMsgs list would make First throw, which ends validation
                    // through the catch block.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_IDPkt_128kHz, x_Phase_128kHz.qIMsgs.First().GlobalPktIndex, x_Phase_128kHz.qIMsgs.First().dStartTime,
                                                           x_Phase_128kHz.qIMsgs.Last().dStopTime, "");
                    // Sub-result 1 is added here whatever the ID/XID outcome, because this line
                    // runs after both packet branches.
                    testobj.AddTest(res_IDPkt_128kHz, true);

                    //Verify Power remove and re-ping protocol
                    QIPhaseControl ptd_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Remove_Power_Signal_002,
                                                                            x_Phase_128kHz.index, 0, MsgType.EPT_LitePing);
                    // The remove-power search receives x_Phase_128kHz.index, so the remove and
                    // re-ping check is tied to the phase found as the 128 kHz sequence.
                    if (ptd_Phase != null)
                    {
                        // The re-ping is searched as a Power_Transfer_Cycle phase with an EPT_FSK
                        // message, starting from the remove-power phase index. The re-ping
                        // therefore counts only if it follows that removal.
                        QIPhaseControl Reping_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Transfer_Cycle, ptd_Phase.index, 0, MsgType.EPT_FSK);
                        if (Reping_Phase != null)
                        {                                
                            // PASS requires both phases to be present. No timing between them is
                            // checked here.
                            res_IPT.UpdateTestResult(TestResult.PASS);
                            res_IPT.UpdateTestDesc("PTx removed Power signal and reping at 360kHz"); 
                            // The span runs from the first message of the remove-power phase to
                            // the stop time of the first re-ping message.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_IPT, ptd_Phase.qIMsgs.First().GlobalPktIndex, ptd_Phase.qIMsgs.First().dStartTime,
                                                                           Reping_Phase.qIMsgs.First().dStopTime, ""); 
                        }
                        else
                        {
                            // A missing re-ping or a missing removal is reported as Error, not
                            // FAIL, because it is treated as a setup problem.
                            res_IPT.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                            res_IPT.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        res_IPT.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                        res_IPT.UpdateTestResult(TestResult.Error);
                    }
                    // Sub-result 3 is only added inside this branch. Without a 128 kHz phase it is
                    // absent from testobj.
                    testobj.AddTest(res_IPT, true);
                }
                else
                {
                    // No qualifying identification phase at all. Sub-result 1 carries the Error,
                    // and sub-results 2 and 3 both go missing or fail.
                    res_IDPkt_128kHz.UpdateTestResult(TestResult.Error);
                    res_IDPkt_128kHz.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.", -1);
                    testobj.AddTest(res_IDPkt_128kHz, true);
                }                          


                // The 360 kHz sequence repeats the ID and XID checks and also requires a
                // Power_Control_Hold_off packet in the same phase.
                if (x_Phase_360kHz != null)
                {
                    QIMsg msgID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(x_Phase_360kHz.qIMsgs, MsgType.Identification, MsgDecodedEnum.PWRClss);
                    if (msgID != null)
                    {
                        // The same expected values as the 128 kHz check are used, so both
                        // sequences must report the same identification data.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(res_IDPkt_360kHz, msgID, 2);
                        QIMsg msgXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(x_Phase_360kHz.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.VendorSpecificVal, 1);
                        if (msgXID != null)
                        {                             
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(res_IDPkt_360kHz, msgXID, 254, 1);
                            // Only searched once the XID packet exists. Without XID the PCH check
                            // is skipped and the XID Error is reported.
                            QIMsg msgPCH = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(x_Phase_360kHz, MsgType.Power_Control_Hold_off, 1);
                            //Verify PCH
                            if (msgPCH != null)
                            {
                                // The hold-off value is read from the PRXPowerClsVal element of
                                // the PCH message.
                                QIMsgElement t_PCHTimeout = msgPCH.iMsgElements.GetMsgElement(MsgDecodedEnum.PRXPowerClsVal);
                                // If that element is missing, neither the result nor the
                                // description is touched. The outcome set by the Verify_ helpers
                                // is kept.
                                if (t_PCHTimeout != null)
                                {
                                    // Only an exact decoded value of 20 passes. For example, 20
                                    // gives PASS and 25 gives Error, and the description reports
                                    // either value in ms.
                                    if (t_PCHTimeout.DecodedVal == 20)
                                        res_IDPkt_360kHz.UpdateTestResult(TestResult.PASS);
                                    else
                                        res_IDPkt_360kHz.UpdateTestResult(TestResult.Error);
                                    // UpdateTestDesc is called here without the -1 argument that
                                    // the Error messages pass.
                                    res_IDPkt_360kHz.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", t_PCHTimeout.DecodedVal));
                                }
                            }
                            else
                            {
                                res_IDPkt_360kHz.UpdateTestResult(TestResult.Error);
                                res_IDPkt_360kHz.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.", -1);
                            }
                        }
                        else
                        {
                            res_IDPkt_360kHz.UpdateTestResult(TestResult.Error);
                            res_IDPkt_360kHz.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.", -1);
                        }
                    }
                    else
                    {
                        res_IDPkt_360kHz.UpdateTestResult(TestResult.Error);
                        res_IDPkt_360kHz.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.", -1);
                    }
                    // The same first-to-last message span as the 128 kHz mapping. It is applied
                    // whichever branch above set the result.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_IDPkt_360kHz, x_Phase_360kHz.qIMsgs.First().GlobalPktIndex, x_Phase_360kHz.qIMsgs.First().dStartTime,
                                                           x_Phase_360kHz.qIMsgs.Last().dStopTime, "");
                    testobj.AddTest(res_IDPkt_360kHz, true);
                }
                else
                {
                    // The Error is added here because sub-result 2 would otherwise be absent when
                    // only one or no identification phase exists.
                    res_IDPkt_360kHz.UpdateTestResult(TestResult.Error);
                    res_IDPkt_360kHz.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.", -1);
                    testobj.AddTest(res_IDPkt_360kHz, true);
                }

                //Verify TVTC
                if (PT_Phase_1 != null)
                {
                    // megPhase is the last phase with an index below the power transfer phase. It
                    // marks where the relevant assertion messages begin.
                    QIPhaseControl megPhase = QiPktData.QIPhaseControl.FindLast(x => x.index < PT_Phase_1.index);

                    if (megPhase != null)
                    {                        
                        // Overwrites the helper's FWassersionMsgs. The list keeps assertions after
                        // megPhase's first message, plus every signal on/off Load or Remove
                        // assertion wherever it falls. All later Find calls on this list see only
                        // the filtered set.
                        QiPktData.FWassersionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > megPhase.qIMsgs.First().iMsgInd 
                        || ((x.msgType == MsgType.V_EPT_Mand_Signal_ON_OFF) && (x.testAction == TestAction.Load || x.testAction == TestAction.Remove)));
                        // Requires a load assertion of exactly 400 mA in the filtered list.
                        // Without one, only res_tvtc is added, as Error.
                        AssersionMsg msg_load_target = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 400);
                        if (msg_load_target != null)
                        {
                            // The first load ramp after the start of the power transfer phase. The
                            // stable point and the control error window are both measured from it.
                            AssersionMsg loadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.V_EPT_LoadRamp);
                            if (loadRamp != null)
                            {
                                // The first ideal-comparator marker after the ramp. It closes the
                                // window in which stability and the control error count are
                                // judged.
                                AssersionMsg msg_xce_ideal_last = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.xCE_idealComparator && x.iMsgInd > loadRamp.iMsgInd);
                                if (msg_xce_ideal_last != null)
                                {
                                    // The last Control_Error packet in the power transfer phase
                                    // before the ideal marker is used as the stable point.
                                    QIMsg msgXCE_stable = PT_Phase_1.qIMsgs.FindLast(x => x.msgType == MsgType.Control_Error && x.iMsgInd < msg_xce_ideal_last.iMsgInd);
                                    if (msgXCE_stable != null)
                                    {
                                        // The helper returns the rectified values, the stable time
                                        // and the duration from the stable control error start
                                        // time. Only Vrect, tStable and Dur are used below.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgXCE_stable.dStartTime, out double Vrect, out double VOut, out double Irect, out double tStable, out double Dur, "");
                                        Vrect = Math.Round(Vrect, 3);
                                        // The target is fixed at 12 V, and both limits from the
                                        // helper are inclusive. For example, with limits of 11.5
                                        // and 12.5, a Vrect of 12.5 passes and 12.501 gives Error.
                                        double dVTarget = 12;
                                        ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(dVTarget , out double dVMIn, out double dVMax);
                                        if (Vrect >= dVMIn && Vrect <= dVMax)
                                            res_tvtc.UpdateTestResult(TestResult.PASS);
                                        else
                                            res_tvtc.UpdateTestResult(TestResult.Error);
                                        // Maps TVTC over tStable to tStable + Dur and quotes the
                                        // rounded Vrect with the time it was found.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_tvtc, msgXCE_stable.GlobalPktIndex, tStable, tStable + Dur, "Vrect_Target " + Vrect.ToString(str) + "V found at: " + StaticHelpers.FormatTime(tStable) + ".");
                                        testobj.AddTest(res_tvtc, true);

                                        // Reaching this point means a stable control error packet
                                        // exists, which alone sets sub-result 5 to PASS.
                                        res_status.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_status, msgXCE_stable, "Stable XCE packet found at: " + StaticHelpers.FormatTime(msgXCE_stable.dStartTime) + ".");
                                        testobj.AddTest(res_status, true);

                                        //TC start from load ramp
                                        List<QIMsg> lst_CE_2mins = PT_Phase_1.qIMsgs.FindAll(x => x.iMsgInd > loadRamp.iMsgInd
                                                                                                    && x.msgType == MsgType.Control_Error
                                                                                                    && x.iMsgInd < msg_xce_ideal_last.iMsgInd);
                                        // At least 40 Control_Error packets must lie strictly
                                        // between the load ramp and the ideal marker. With 39,
                                        // res_CE40 is Error and sub-result 7 is never added.
                                        if (lst_CE_2mins.Count() >= 40)
                                        {
                                            // The helper receives the first and the required count
                                            // (1 and 40) and may mark res_CE40. Any state other
                                            // than Error is then replaced by PASS.
                                            int minCE = ObjComm.obj_MPPhelper.IsconsecutiveXCE(res_CE40, out QIMsg idealXCECE, out QIMsg nonIdealCE, lst_CE_2mins, 1, 40, true);
                                            if (res_CE40.TestResult != TestResult.Error)
                                                res_CE40.UpdateTestResult(TestResult.PASS);
                                            // When the helper returns no ideal or non-ideal
                                            // packet, the span falls back to the first and last
                                            // packet of the control error window.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_CE40, idealXCECE?.GlobalPktIndex ?? lst_CE_2mins.First().GlobalPktIndex,
                                                idealXCECE?.dStartTime ?? lst_CE_2mins.First().dStartTime, nonIdealCE?.dStopTime ?? lst_CE_2mins.Last().dStopTime, "");

                                            // Searches the whole capture, not just the power
                                            // transfer phase, for the last RP8 packet before the
                                            // ideal marker.
                                            QIMsg msgRP8_ideal = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < msg_xce_ideal_last.iMsgInd && x.msgType == MsgType._8_bit_Received_Power);
                                            if (msgRP8_ideal != null)
                                            {
                                                // The limit is inclusive, from 5 to 7.5 W. For
                                                // example, 7.5 gives PASS and 7.6 gives FAIL. A
                                                // missing packet gives Error instead.
                                                double Prec_idealCE = msgRP8_ideal.iMsgElements.GetMsgElement(MsgDecodedEnum.PRXRectifiedPwr).DecodedVal;
                                                if (Prec_idealCE >= 5 && Prec_idealCE <= 7.5)
                                                    res_PrecRP8.UpdateTestResult(TestResult.PASS);
                                                else
                                                    res_PrecRP8.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_PrecRP8, msgRP8_ideal, "Measured Preceived power is " + StaticHelpers.FormatPower(Prec_idealCE) + ", Limit: [5 ~ 7.5]W");
                                            }
                                            else
                                            {
                                                res_PrecRP8.UpdateTestDesc("RP8 packet was not found before  power stabilises");
                                                res_PrecRP8.UpdateTestResult(TestResult.Error);
                                            }
                                            // Sub-result 7 is only added when the 40-packet
                                            // condition held.
                                            testobj.AddTest(res_PrecRP8, true);
                                        }
                                        else
                                        {
                                            res_CE40.UpdateTestResult(TestResult.Error);
                                            res_CE40.UpdateTestDesc("40 CE packet was not found, verify setup and rerun");
                                        }
                                        // res_CE40 is added after both branches, so sub-result 6
                                        // is present whenever a stable control error packet was
                                        // found.
                                        testobj.AddTest(res_CE40, true);

                                        // Verify final Load change
                                        AssersionMsg t_fLoadMsg = QiPktData.FWassersionMsgs.Find(x =>x.iMsgInd > msgXCE_stable.iMsgInd && x.eloadMode == EloadMode.Incremental);
                                        if (t_fLoadMsg != null)
                                        {
                                            res_LoadIncrease.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_LoadIncrease, t_fLoadMsg, "Final load ramp at " + StaticHelpers.FormatTime(t_fLoadMsg.dStartTime));
                                            testobj.AddTest(res_LoadIncrease, true);

                                            double dbPrec_after800mA = 0;
                                            // Keeps RP8 packets from the power transfer phase that
                                            // start after the load assertion and stop within 120
                                            // of its stop time. For example, with a load stop at
                                            // 300, packets ending by 420 are kept.
                                            IEnumerable<QIMsg> lstRP8_after800ma = PT_Phase_1.qIMsgs.FindAll(q => q.iMsgInd > t_fLoadMsg.iMsgInd && q.msgType == MsgType._8_bit_Received_Power
                                                                                                                  && q.dStopTime <= t_fLoadMsg.dStopTime + 120);
                                            // The " 2mins" text is used only if the kept packets
                                            // span at least 120. For example, a first start at 301
                                            // and a last stop at 419 give 118, so the text stays
                                            // empty.
                                            string sDurene = lstRP8_after800ma.Count() > 0 && lstRP8_after800ma.Last().dStopTime - lstRP8_after800ma.First().dStartTime >= 120? " 2mins":"";
                                            QIMsg msgMax = null;
                                            QIMsg msgmin = null;
                                            double dMin = 0;
                                            double dMax = 0;
                                            int maxloc = 0;
                                            QIMsg msgExceeded = null;
                                            // The first packet seeds both min and max. Strict
                                            // comparisons then keep the earliest packet on ties.
                                            // Any packet outside 5 to 7.5 W sets FAIL, and
                                            // msgExceeded ends up as the last such packet.
                                            foreach ( QIMsg n in lstRP8_after800ma)
                                            {
                                                dbPrec_after800mA = n.iMsgElements.GetMsgElement(MsgDecodedEnum.PRXRectifiedPwr).DecodedVal;
                                                if (maxloc == 0 )
                                                {
                                                    msgmin = n;
                                                    msgMax = n;
                                                    maxloc++;
                                                }
                                                if (dbPrec_after800mA < msgmin.iMsgElements.GetMsgElement(MsgDecodedEnum.PRXRectifiedPwr).DecodedVal)
                                                    msgmin = n;
                                                if (dbPrec_after800mA > msgMax.iMsgElements.GetMsgElement(MsgDecodedEnum.PRXRectifiedPwr).DecodedVal)
                                                    msgMax = n;
                                                if (dbPrec_after800mA < 5 || dbPrec_after800mA > 7.5)
                                                {
                                                    Res_PrecSt.UpdateTestResult(TestResult.FAIL);
                                                    msgExceeded = n;
                                                }
                                            }                                               
                                          
                                            // With packets present, the result becomes PASS unless
                                            // the loop set FAIL.
                                            if (lstRP8_after800ma.Count() > 0)
                                            {
                                                if (Res_PrecSt.TestResult != TestResult.FAIL)
                                                    Res_PrecSt.UpdateTestResult(TestResult.PASS);
                                                dMax = msgMax.iMsgElements.GetMsgElement(MsgDecodedEnum.PRXRectifiedPwr).DecodedVal;
                                                dMin = msgmin.iMsgElements.GetMsgElement(MsgDecodedEnum.PRXRectifiedPwr).DecodedVal;
                                                // The mapped span runs from the earlier to the later
                                                // of the min and max packet start times. For
                                                // example, min at 350 and max at 330 give 330 to
                                                // 350.
                                                double tStart = msgmin.dStartTime < msgMax.dStartTime ? msgmin.dStartTime : msgMax.dStartTime;
                                                double tEnd = msgMax.dStartTime > msgmin.dStartTime ? msgMax.dStartTime : msgmin.dStartTime;
                                                // The packet index comes from the last out-of-range
                                                // packet when there is one, otherwise from the min
                                                // packet.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Res_PrecSt, msgExceeded?.GlobalPktIndex ?? msgmin.GlobalPktIndex, tStart, tEnd, string.Format("Measured Preceived min {0}W, Limit[>= 5W] and Preceived Max power {1}W, Limit[<= 7.5W]", dMin, dMax));
                                                // Both extremes are also stored as case
                                                // measurements, with each packet start time as the
                                                // measurement's time text.
                                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.P_RX_RP8_MIN, msgmin.dStartTime.ToString(), dMin, Measurement_Unit.Power, Measurement_Unit_Prefix.Milli));
                                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.P_RX_RP8_MAX, msgMax.dStartTime.ToString(), dMax, Measurement_Unit.Power, Measurement_Unit_Prefix.Milli));
                                            }
                                            else if(lstRP8_after800ma.Count() == 0)
                                            {
                                                // No RP8 packets in the window makes sub-result 9
                                                // FAIL, not Error. Sub-result 10 is Error in the
                                                // same case.
                                                Res_PrecSt.UpdateTestDesc("Insufficient RP8 packet found, unable to measure power");
                                                Res_PrecSt.UpdateTestResult(TestResult.FAIL);
                                            }                                 
                                            testobj.AddTest(Res_PrecSt, true);

                                            // The remove-power phase is searched from the power
                                            // transfer phase index. This is separate from the
                                            // earlier search, which started at the 128 kHz phase.
                                            QIPhaseControl ptd_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Remove_Power_Signal_002,
                                                                                    PT_Phase_1.index, 0, MsgType.EPT_LitePing);
                                            // The first RemoveOnPTx assertion anywhere in the
                                            // filtered list. It is only used when no remove-power
                                            // phase is found.
                                            AssersionMsg powerRemove = QiPktData.FWassersionMsgs.Find(x => (x.testStatus == TestStatus.RemoveOnPTx));
                                            // The removal is timed from the first RP8 packet, so
                                            // without one it cannot be timed.
                                            if (lstRP8_after800ma.Count() == 0)
                                            {
                                                res_Resluttime.UpdateTestResult(TestResult.Error);
                                                res_Resluttime.UpdateTestDesc("RP8 packet was not found after the load ramp, unable to time the power removal.");
                                            }
                                            else if (ptd_Phase != null)
                                            {
                                                // Timed from the first lite ping of the removal
                                                // phase to the start of the first RP8 packet.
                                                QIMsg Hping_msg = ptd_Phase.qIMsgs.Find(l => l.msgType == MsgType.EPT_LitePing);
                                                // A removal within 120 counts as FAIL, and later
                                                // counts as PASS. For example, with the first RP8 at
                                                // 310, a ping at 400 gives 90 and FAIL, while a ping
                                                // at 450 gives 140 and PASS.
                                                if ((Hping_msg.dStartTime - lstRP8_after800ma.First().dStartTime) <= 120.0)
                                                {                                           
                                                    res_Resluttime.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_Resluttime, Hping_msg, "Power signal was removed within 2mins after the load ramp.");
                                                }
                                                else
                                                {
                                                    res_Resluttime.UpdateTestResult(TestResult.PASS);
                                                    res_Resluttime.UpdateTestDesc("Power signal was not removed for " + sDurene + " after the load ramp.");

                                                    // On PASS the mapping covers the 120-long window
                                                    // from the first RP8 start, not the ping.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_Resluttime, lstRP8_after800ma.First().GlobalPktIndex, lstRP8_after800ma.First().dStartTime, lstRP8_after800ma.First().dStartTime +120.0, "");
                                                }
                                            }
                                            else if (powerRemove != null)
                                            {
                                                // The same 120 rule as the lite-ping branch, timed
                                                // from the start of the RemoveOnPTx assertion.
                                                if ((powerRemove.dStartTime - lstRP8_after800ma.First().dStartTime) <= 120.0)
                                                {
                                                    res_Resluttime.UpdateTestResult(TestResult.FAIL);
                                                    // On FAIL the mapping points at the last kept RP8
                                                    // packet.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_Resluttime, lstRP8_after800ma.Last(), "Power level was exceeded.");
                                                }
                                                else
                                                {
                                                    res_Resluttime.UpdateTestResult(TestResult.PASS);
                                                    res_Resluttime.UpdateTestDesc("Power signal was not removed for " + sDurene + " after the load ramp.");
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_Resluttime, lstRP8_after800ma.First().GlobalPktIndex, lstRP8_after800ma.First().dStartTime, lstRP8_after800ma.First().dStartTime + 120.0, "");
                                                }
                                            }
                                            else
                                            {
                                                // Neither a removal phase nor a removal assertion
                                                // was found, so the power signal counts as kept and
                                                // the result is PASS.
                                                res_Resluttime.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_Resluttime, lstRP8_after800ma.First().GlobalPktIndex, lstRP8_after800ma.First().dStartTime, lstRP8_after800ma.First().dStartTime + 120.0, "Power signal was not removed for " + sDurene + " after the load ramp.");
                                            }
                                            // Sub-result 10 is added on every path of this branch,
                                            // including the Error path with no RP8 packets.
                                            testobj.AddTest(res_Resluttime, true);
                                        }
                                        else
                                        {
                                            // Without the Incremental load assertion, only
                                            // sub-result 8 is added, as Error. Sub-results 9 and
                                            // 10 are absent.
                                            res_LoadIncrease.UpdateTestResult(TestResult.Error);
                                            res_LoadIncrease.UpdateTestDesc("Final load was not configured, Verify setup and rerun.");
                                            testobj.AddTest(res_LoadIncrease, true);
                                        }
                                    }
                                    else
                                    {
                                        // No stable control error packet was found before the
                                        // ideal marker. res_status carries the Error, and res_tvtc
                                        // is not added on this path.
                                        res_status.UpdateTestResult(TestResult.Error);
                                        res_status.UpdateTestDesc("Final Load configuration failed, Verify setup and rerun.");
                                        testobj.AddTest(res_status, true);
                                    }
                                }
                                else
                                {
                                    // No ideal-comparator marker followed the ramp, so stability
                                    // cannot be judged and sub-result 5 is Error.
                                    res_status.UpdateTestResult(TestResult.Error);
                                    res_status.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun.");
                                    testobj.AddTest(res_status, true);
                                }
                            }
                            else
                            {
                                // No load ramp after the start of power transfer. Sub-result 4
                                // carries the Error, and none of the later checks run.
                                res_tvtc.UpdateTestResult(TestResult.Error);
                                res_tvtc.UpdateTestDesc("Load ramp was not complete for initial configuration, Verify setup and rerun");
                                testobj.AddTest(res_tvtc, true);
                            }
                        }
                        else
                        {
                            // The 400 mA load assertion is missing from the filtered list, so the
                            // whole chain after it is skipped.
                            res_tvtc.UpdateTestResult(TestResult.Error);
                            res_tvtc.UpdateTestDesc("Load was not configured to 400mA");
                            testobj.AddTest(res_tvtc, true);
                        }
                    }
                    else
                    {
                        // No phase exists before the power transfer phase, so there is no starting
                        // point for filtering the assertions.
                        res_tvtc.UpdateTestResult(TestResult.Error);
                        res_tvtc.UpdateTestDesc("Expected negotiation phase was not found, verify setup and rerun");
                        testobj.AddTest(res_tvtc, true);
                    }
                }
                else
                {
                    // PT_Phase_1 is null. Only the identification and remove-power results above
                    // can be present in testobj.
                    res_tvtc.UpdateTestResult(TestResult.Error);
                    res_tvtc.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    testobj.AddTest(res_tvtc, true);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and the overall result is set to Error. Results already
                // added to testobj stay, and later checks are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLevel, testCase.TestId + " --> ValidateTest()" + e);
                // Marks the whole case as Error on top of whatever sub-results were already added.
                testobj.UpdateTestResult(TestResult.Error);
                testobj.UpdateTestDesc("Validation could not be completed, verify setup and rerun.", -1);
            }
            // isAbort is never changed, so the method returns false on every path.
            return isAbort;
        }
    }
}
