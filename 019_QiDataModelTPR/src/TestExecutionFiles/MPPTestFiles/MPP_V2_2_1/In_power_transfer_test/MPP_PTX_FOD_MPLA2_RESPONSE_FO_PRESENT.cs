/*
 * Runs an in-power-transfer foreign-object test and then grades the capture. The operator is
 * prompted to place the reference foreign object at the edge of the transmitter, and the code
 * starts MPP 25W test case 14 on the TPR_FO_X coil. The captured messages are wrapped in a
 * QIvalidationhelper. ValidateSubTest first runs verifyIsNotInconcluisveSequence, which finds the
 * restart power-transfer phase, a Ref_Position_Change assertion and the PLA_2 packets answered
 * with NAK. Only when all three are present do the two checks run: NAK-then-ACK with a
 * Power_Control_Hold, and a maximum Vrect drop under 1 V while throttling.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_RESPONSE_FO_PRESENT : TCExecutionAbstract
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
            bool result = false;
            // The service is started before the selection check, but the matching Stop_Service
            // call sits only at the end of the innermost branch.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The prompts below read element 0 as the RFO number suffix and element 1 as the
                // spacer thickness in mm, so the array needs at least two entries.
                string[] parameterArray = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.lstParameters);
                if (parameterArray != null && parameterArray.Length != 0)
                {
                    CoilType coilType = CoilType.TPR_FO_X;
                    FWAppObj.FWHost.ShowMessage("Power on the PTx-DUT with its surface clear from the TPR or RFO#MPP" + parameterArray[0]);
                    FWAppObj.FWHost.ShowMessage("Lower the FO holder\r\n" +
                                                "  Insert RFO#MPP" + parameterArray[0] +"(at Spacer thickness z= "+ parameterArray[1]+"mm)\r\n" +
                                                "Place the RFO#MPP" + parameterArray[0] +" at one edge (Radial Offset of RFO = 45mm) of the PTxDUT");
                    WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Click Ok, Mate the PTx-DUT and the TPR.");
                    // Starts MPP 25W test case 14 in the power-transfer phase on the
                    // foreign-object coil; the operator prompts above come first so the setup is
                    // in place.
                    ObjComm.startTestCase_MPP_25W(14, coilType, MPP_TestCase_Phase_25W.Power_Transfer);
                    // Posts the Response interaction with no coil, then Mated with the test coil,
                    // in that order.
                    ObjComm.Pol_UserInteractions(TestAction.Response, CoilType.NONE);
                    ObjComm.Pol_UserInteractions(TestAction.Mated, coilType);
                    int updatedCount;
                    // The current firmware message update count is passed as the starting point,
                    // together with an empty status message.
                    ObjComm.waitforvalidMsgs_MPLA_2_FO(10, 600, out updatedCount, coilType, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // Stores the messages from Getupdatedmsgs with no compliance subtest;
                    // ValidateTest reads this as qIvalidationhelpers[0].
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                    ObjComm.Stop_Service(testCase.TestId);
                }
            }
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // Only the first captured helper is validated; an empty list means nothing was
            // captured.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its subtests, the object's own TestResult is
                // passed back to UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Two subtest results, numbered 1 and 2, with names prefixed by the spec test ID; both
            // are filled by the checks or by the inconclusive precheck.
            QiDataResultsModel.QITestResult itest1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ":Verify PLA_2 NAK response and stable power level", 1);
            QiDataResultsModel.QITestResult itest2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ":Verify PTx-DUT power throttling, maximum TPR Vrect drop < 1V", 2);
            List<QIMsg> PLA_2_With_Nak = new List<QIMsg>();
            // Filled by validate__TR_1_Verify_New_safety_powerLevel with the ACK responses it
            // finds.
            List<QIMsg> ACkFor_PLA_2 = new List<QIMsg>();
            List<QIMsg> PLA_2_After_ACK = new List<QIMsg>();
            QIPhaseControl MPP_PowerTransferPhase = null;
            try
            {
                // Returns true only when the phase, the position-change assertion and at least one
                // NAK'd PLA_2 exist. In that case the phase and the NAK list come back through the
                // ref parameters. Otherwise both subtests have already been marked INCONCLUSIVE.
                bool bInvalid = verifyIsNotInconcluisveSequence(QiPktData, ref MPP_PowerTransferPhase, itest1, itest2, ref PLA_2_With_Nak);
                if (bInvalid)
                {
                    validate__TR_1_Verify_New_safety_powerLevel(itest1, PLA_2_With_Nak, ACkFor_PLA_2, MPP_PowerTransferPhase);
                    validate__TR_2_verify_power_throttle(itest2, MPP_PowerTransferPhase, QiPktData);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even if a check throws, so both subtests are always attached; one that was
                // never updated is added as constructed.
                testobj.AddTest(new List<QiDataResultsModel.QITestResult>() { itest1, itest2 }, true);
            }

            return false;
        }

        //verify the PTx throttle the power
        private void validate__TR_2_verify_power_throttle(QiDataResultsModel.QITestResult itest2, QIPhaseControl MPP_PowerTransferPhase, QIvalidationhelper QiPktData)
        {
            // Collects PLA_2 packets answered by NAK across the whole phase, not only after the
            // position change.
            List<QIMsg> PLA_2_For_Nak = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(MPP_PowerTransferPhase.qIMsgs, MsgType.Power_Loss_Accounting_2, MsgType.NAK);
            List<QIMsg> PLA_2_For_Nak_without_Crx = new List<QIMsg>();
            if (PLA_2_For_Nak.Count > 0)
            {
                // Removes PLA_2 packets next to Crx assertions before measuring throttling.
                PLA_2_For_Nak_without_Crx = GetPLA2withoutCrxAssertion(QiPktData, PLA_2_For_Nak);

                List<MPP_Helper.ThrottleData> lst = null;
                // Returns the number of PLA_2 packets where throttling was seen, and outputs one
                // ThrottleData per such packet.
                int intValue = ObjComm.obj_MPPhelper.PLA_2_Throttling(PLA_2_For_Nak_without_Crx, out lst, true);
                if (intValue > 0)
                {
                    // Picks the worst drop. For example, drops of 0.4, 0.9 and 0.7 V give a
                    // maximum of 0.9, which passes; a 1.2 V drop fails.
                    MPP_Helper.ThrottleData maxThrottle = lst.OrderByDescending(x => x.getVrectDrop()).FirstOrDefault();
                    string reason = string.Format("During PTx-DUT power throttling, Maximum Vrect drop: {0}V, Limit[Vrect drop < 1V ]\r\n", maxThrottle.getVrectDrop())
                        + " Vrect_1 :" + maxThrottle.Vrect1Str + maxThrottle.measuredTimingDesc_1() + " , Vrect_2 : " + maxThrottle.Vrect2Str + maxThrottle.measuredTimingDesc_2() + "\r\n" +
                        string.Format("PLA_2 packets count where PTx throttled: {0}", intValue);
                    if (maxThrottle.getVrectDrop() < 1)
                    {
                        // The result is mapped to the first NAK'd PLA_2, over the window from its
                        // start to the stop of the last one.
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.PASS, reason, PLA_2_For_Nak.FirstOrDefault(), PLA_2_For_Nak.FirstOrDefault().dStartTime, PLA_2_For_Nak.LastOrDefault().dStopTime);
                    }
                    else
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.FAIL, reason, PLA_2_For_Nak.FirstOrDefault(), PLA_2_For_Nak.FirstOrDefault().dStartTime, PLA_2_For_Nak.LastOrDefault().dStopTime);
                    }
                    // Records the maximum Vrect drop in volts, keyed by the first NAK'd PLA_2
                    // packet's string.
                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.PTx_Throttle_Measurement,
                        PLA_2_For_Nak.FirstOrDefault().ToString(),
                        maxThrottle.getVrectDrop(),
                        Measurement_Unit.Volt,
                        Measurement_Unit_Prefix.None));
                }
                else
                {
                    // A zero throttle count means no throttling was seen, which is a FAIL.
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.FAIL,
                    string.Format("PTx-DUT failed to throttle the power; PLA_2 packets count where PTx throttled: {0}", intValue), PLA_2_For_Nak.FirstOrDefault(), PLA_2_For_Nak.FirstOrDefault().dStartTime, PLA_2_For_Nak.LastOrDefault().dStopTime);
                }
            }
            else
            {
                // With no NAK'd PLA_2 at all there is nothing to throttle against, so the result
                // is FAIL without a mapping.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.FAIL, "PTx-DUT failed to throttle the power");
            }
        }


        // get the PLA_2 which is without CRX assertion
        private List<QIMsg> GetPLA2withoutCrxAssertion(QIvalidationhelper QiPktData, List<QIMsg> PLA_2_For_Nak)
        {
            List<QIMsg> lst = new List<QIMsg>();

            try
            {
                // Takes all messages from one index before the first NAK'd PLA_2 through the last
                // one.
                List<iMsg> qimsgs = QiPktData.allmgs.FindAll(x => x.iMsgInd >= PLA_2_For_Nak[0].iMsgInd - 1 && x.iMsgInd <= PLA_2_For_Nak[PLA_2_For_Nak.Count - 1].iMsgInd);
                // Crx assertions that start no more than 2 time units before the first packet and
                // stop before the last packet stops.
                List<AssersionMsg> CrxAssertions = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.Crx && x.dStartTime > PLA_2_For_Nak[0].dStartTime - 2 && x.dStopTime < PLA_2_For_Nak.LastOrDefault().dStopTime);
                if (CrxAssertions.Count > 0 && qimsgs.Count > 0)
                {
                    int indx, indx1;
                    foreach (AssersionMsg CrxAssertion in CrxAssertions)
                    {
                        indx = -1;
                        indx1 = -1;
                        // For each assertion, finds the first Push message after its start and the
                        // last Push message before it.
                        indx = qimsgs.FindIndex(x => x.msgCategory == MsgCategory.Push && x.dStartTime > CrxAssertion.dStartTime);
                        indx1 = qimsgs.FindLastIndex(x => x.msgCategory == MsgCategory.Push && x.dStartTime < CrxAssertion.dStartTime);

                        if (indx != -1 && qimsgs[indx].msgType == MsgType.Power_Loss_Accounting_2)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Removed PLA2 at {0}", qimsgs[indx].dStartTime));
                            // If the list is in time order, indx1 is below indx, so removing at
                            // indx first leaves indx1 pointing at the same message.
                            qimsgs.RemoveAt(indx);
                        }
                        if (indx1 != -1 && qimsgs[indx1].msgType == MsgType.Power_Loss_Accounting_2)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Removed PLA2 at {0}", qimsgs[indx1].dStartTime));
                            qimsgs.RemoveAt(indx1);
                        }
                    }
                    // Rebuilds the list from the remaining Push and Pull messages, then pairs
                    // PLA_2 with NAK again so that only packets still in the list are counted.
                    lst.AddRange(qimsgs.FindAll(x => x.msgCategory == MsgCategory.Push || x.msgCategory == MsgCategory.Pull).ConvertAll(x => (QIMsg)x));

                    lst = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(lst, MsgType.Power_Loss_Accounting_2, MsgType.NAK);
                }
                else
                {
                    // With no Crx assertion or no messages in the window, the input list is
                    // returned unchanged.
                    lst = PLA_2_For_Nak;
                }
            }
            catch (Exception)
            {
                // On an exception an empty error is logged, and lst is returned as it stood: empty
                // if the failure came before the rebuilding step.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "");
            }
            return lst;
        }


        // verify the PTx sends NAKs to PLA_2 until a new stable power level is reached, then sends an ACK
        private void validate__TR_1_Verify_New_safety_powerLevel(QiDataResultsModel.QITestResult itest1, List<QIMsg> PLA_2_With_Nak, List<QIMsg> ACkFor_PLA_2, QIPhaseControl MPP_PowerTransferPhase)
        {
            // Every PLA_2 that starts after the last NAK'd PLA_2.
            List<QIMsg> PLA_2_After_ACK = MPP_PowerTransferPhase.qIMsgs.FindAll(x => x.dStartTime > PLA_2_With_Nak.LastOrDefault().dStartTime && x.msgType == MsgType.Power_Loss_Accounting_2);
            QIMsg ackResponse = null;
            QIMsg msg = null;
            foreach (QIMsg PLA_2_2 in PLA_2_After_ACK)
            {
                // Looks up each packet's response; only ACKs go into the caller's list.
                ackResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PowerTransferPhase.qIMsgs, PLA_2_2);
                if (ackResponse != null && ackResponse.msgType == MsgType.ACK)
                {
                    ACkFor_PLA_2.Add(ackResponse);
                }
            }

            if (ACkFor_PLA_2.Count > 0)
            {
                // A Power_Control_Hold after the last NAK'd PLA_2 and ending before the last ACK
                // stops is taken as the new stable power level.
                msg = MPP_PowerTransferPhase.qIMsgs.Find(x => x.dStartTime > PLA_2_With_Nak.LastOrDefault().dStartTime && x.msgType == MsgType.Power_Control_Hold
                                         && x.dStopTime < ACkFor_PLA_2.LastOrDefault().dStopTime);
            }

            if (msg != null && ACkFor_PLA_2.Count > 0)
            {
                // PASS, over the window from the first NAK'd PLA_2 to the first ACK.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.PASS,
                "PTx-DUT sends NAKs to PLA_2 until a new stable power level is reached, then sends an ACK", ACkFor_PLA_2.FirstOrDefault(),
                PLA_2_With_Nak.FirstOrDefault().dStartTime, ACkFor_PLA_2.FirstOrDefault().dStartTime);
            }
            else if (msg != null && ACkFor_PLA_2.Count == 0)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL,
                "PTx-DUT does not send an ACK to PLA_2 after a new stable power level is reached", PLA_2_With_Nak.FirstOrDefault(),
                PLA_2_With_Nak.FirstOrDefault().dStartTime, msg.dStartTime);
            }
            else
            {
                // Reached when no hold packet was found; the window spans the NAK'd PLA_2 packets.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "New stable power level is not reached", PLA_2_With_Nak.FirstOrDefault(),
                PLA_2_With_Nak.FirstOrDefault().dStartTime, PLA_2_With_Nak.LastOrDefault().dStartTime);
            }
        }


        private bool verifyIsNotInconcluisveSequence(QIvalidationhelper QiPktData, ref QIPhaseControl MPP_PowerTransferPhase, QiDataResultsModel.QITestResult itest1, QiDataResultsModel.QITestResult itest2
            , ref List<QIMsg> PLA_2_Nak_responses)
        {
            bool isNotInconsclusive = false;

            //verify its not inconclusive
            QIPhaseControl PowerTransferPhase = MPP_PowerTransferPhase;
            AssersionMsg TransferPhaseStarted = null;

            // Looks for the restart_power_transfer phase identified by CEP.
            PowerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.restart_power_transfer, 0, 0, MsgType.CEP);
            if (PowerTransferPhase is not null)
            {
                MPP_PowerTransferPhase = PowerTransferPhase;

                // Takes the last Ref_Position_Change assertion after the phase's first message,
                // which is the operator moving the RFO.
                TransferPhaseStarted = QiPktData.FWassersionMsgs.FindLast(x => x.dStartTime > PowerTransferPhase.qIMsgs.FirstOrDefault().dStartTime && x.testAction == TestAction.Ref_Position_Change);

                // Gathers NAK responses to PLA_2 from the assertion's message index onward, or
                // from index 0 when there is no assertion.
                PLA_2_Nak_responses = ObjComm.obj_MPPhelper.TakeAllExpectedresponseForExpectedPackets(PowerTransferPhase.qIMsgs, MsgType.Power_Loss_Accounting_2, new List<MsgType> { MsgType.NAK }, TransferPhaseStarted is null ? 0 : TransferPhaseStarted.iMsgInd);
            }

            // The checks run in order, and the first missing element decides the reason; both
            // subtests get the same INCONCLUSIVE text.
            if (PowerTransferPhase is null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.INCONCLUSIVE, "Power transfer phase not observed");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.INCONCLUSIVE, "Power transfer phase not observed");
            }
            else if (TransferPhaseStarted is null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.INCONCLUSIVE, "RFO not moved toward the center of PTx-DUT");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.INCONCLUSIVE, "RFO not moved toward the center of PTx-DUT");
            }
            else if (PLA_2_Nak_responses.Count == 0)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.INCONCLUSIVE, "NAK response not observed after introducing the RFO");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.INCONCLUSIVE, "NAK response not observed after introducing the RFO");
            }
            else
            {
                isNotInconsclusive = true;
            }

            return isNotInconsclusive;
        }
    }
}
