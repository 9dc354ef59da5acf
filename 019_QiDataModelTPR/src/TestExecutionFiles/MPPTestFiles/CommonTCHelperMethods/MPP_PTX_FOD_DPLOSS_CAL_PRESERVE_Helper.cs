/*
 * Grades parts of a dynamic power-loss calibration test from one captured Qi MPP trace. Each
 * internal method sets the verdict of one QITestResult, using packets in QIvalidationhelper.qIMsgs
 * and firmware assertions in FWassersionMsgs, and writes a mapped description through
 * ObjComm.obj_MPPhelper. GetAllXceIDeal picks the first two MPP_PTx stabilisation assertions,
 * which the alpha/beta, negotiable-load and Prect checks can take as time anchors. A missing
 * anchor or packet gives Invalid, and a value that is found but out of limit gives FAIL. ObjComm
 * must be set before the checks run, and testCase must be set before ValidatePrect, which appends
 * a measurement to it.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_FOD_DPLOSS_CAL_PRESERVE_Helper
    {
        /// <summary>
        /// Supplies obj_MPPhelper, which the checks use to look up packets and to write mapped
        /// result descriptions.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        /// <summary>
        /// Receives the Prect_avg measurement that ValidatePrect adds, so it must be non-null
        /// before that call.
        /// </summary>
        public TestCaseDetails testCase { get; set; }
        /// <summary>
        /// Passes only when the calibration alpha and beta read just after the first stabilisation
        /// equal those read just before the second one. The two anchors are handled independently,
        /// so a missing anchor marks the result Invalid while the other side is still read. The
        /// comparison runs only when both packets were found.
        /// </summary>
        internal void TR2VerifyAlphaBetaParameters(QITestResult itest1, QIvalidationhelper QiPktData, AssersionMsg FirstXCIDeal, AssersionMsg LastXCEIdeal)
        {
            // -1 marks a value that has not been read yet, and the final comparison requires all
            // four values to differ from it.
            double acp1 = -1, acp2 = -1, bcp1 = -1, bcp2 = -1;
            QIMsg CP1Pkt = null, CP2Pkt = null;
            #region Verify alpha and beta values
            if (FirstXCIDeal != null)
            {
                // Takes the first DPCAL_Param packet that starts strictly after the first
                // stabilisation assertion, which is the calibration in force once power control
                // settled.
                CP1Pkt = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.DPCAL_Param && x.dStartTime > FirstXCIDeal.dStartTime);
                if (CP1Pkt != null)
                {
                    acp1 = CP1Pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.dpcal_alpha).DecodedVal;
                    bcp1 = CP1Pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.dpcal_beta).DecodedVal;
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Invalid);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, FirstXCIDeal, $"Could not capture {MsgType.DPCAL_Param} packet");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Invalid);
                itest1.UpdateTestDesc("Power control was not stabilized");
            }

            if (LastXCEIdeal != null)
            {
                // FindLast gives the DPCAL_Param packet nearest before the second stabilisation,
                // and a packet starting exactly at that time is excluded.
                CP2Pkt = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.DPCAL_Param && x.dStartTime < LastXCEIdeal.dStartTime);
                if (CP2Pkt != null)
                {
                    acp2 = CP2Pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.dpcal_alpha).DecodedVal;
                    bcp2 = CP2Pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.dpcal_beta).DecodedVal;
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Invalid);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, LastXCEIdeal, $"Could not capture {MsgType.DPCAL_Param} packet");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Invalid);
                itest1.UpdateTestDesc("Power control was not stabilized after regulating to new guaranteed power");
            }
            if (acp1 != -1 && acp2 != -1 && bcp1 != -1 && bcp2 != -1 && CP1Pkt != null && CP2Pkt != null)
            {
                // Equality is exact on the decoded doubles: alpha 0.5 and 0.5 with beta 120 and
                // 121 gives FAIL. The mapping spans from the first packet's start to the second
                // packet's stop.
                itest1.UpdateTestResult((acp1 == acp2 && bcp1 == bcp2) ? TestResult.PASS : TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, CP1Pkt.GlobalPktIndex, CP1Pkt.dStartTime, CP2Pkt.dStopTime,
                    $"Received alpha1 = {acp1} and beta1 = {bcp1} from {MsgType.DPCAL_Param} packet at {CP1Pkt.dStartTime.FormatTime()}\n" +
                    $"Received alpha2 = {acp2} and beta2 = {bcp2} from {MsgType.DPCAL_Param} packet at {CP2Pkt.dStartTime.FormatTime()}\n" +
                    $"alpha1 = {acp1}, alpha2 = {acp2}\nbeta1 = {bcp1}, beta2 = {bcp2}\nExpected [alpha1 = alpha2, beta1 = beta2]");
            };
            #endregion
        }
        /// <summary>
        /// Counts calibration as performed only if some DPCAL_Param firmware assertion has
        /// dp_cal_fullyqualified decoded as exactly 1. Only then are the last CAL_OP and its
        /// response graded. mode_desc appears only in the description text.
        /// </summary>
        internal void GetCalOpRSpPacketStatus(QIvalidationhelper QipktData, QITestResult itest3, string mode_desc = "MODE1")
        {
            AssersionMsg CalRsp = QipktData.FWassersionMsgs.Find(x => (MsgType)x.msgType == MsgType.DPCAL_Param && x.assertionMsgElements.GetMsgElement(MsgDecodedEnum.dp_cal_fullyqualified).DecodedVal == 1);
            if (CalRsp == null)
            {
                itest3.UpdateTestResult(TestResult.Invalid);
                itest3.UpdateTestDesc("DPLOSS calibration was not performed");
            }
            else
            {
                // get last CAL_OP packet
                QIMsg CalOP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QipktData.qIMsgs, MsgType.CAL_OP);
                VerifyCAloPandResponse(QipktData, CalOP, itest3, mode_desc);
            }
        }

        /// <summary>
        /// Grades the response that GetQImessageResponse pairs with CalOP through cal_op_status. A
        /// response of type CAL_Op_Rsp passes and any other message type fails. No response, or no
        /// CAL_OP, gives Invalid.
        /// </summary>
        internal void VerifyCAloPandResponse(QIvalidationhelper QipktData, QIMsg CalOP, QITestResult itest3, string mode_desc)
        {
            // verify response from last CAL_OP
            if (CalOP != null)
            {
                // verify CAL_OPRSP after last CAL_OP packet
                QIMsg CalPRsp = ObjComm.obj_MPPhelper.GetQImessageResponse(QipktData.qIMsgs, CalOP, MsgDecodedEnum.cal_op_status);
                if (CalPRsp != null)
                {
                    if (CalPRsp.msgType == MsgType.CAL_Op_Rsp)
                    {
                        itest3.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, CalPRsp, $"PTxDUT completes calibration in {mode_desc} with CAL_OP_RSP[Status=ACCEPTED]");
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, CalPRsp, $"PTxDUT failed to complete calibration in {mode_desc} with CAL_OP_RSP[Status=ACCEPTED]");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.Invalid);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, CalOP, $"Could not capture response for {MsgType.CAL_OP} packet");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.Invalid);
                itest3.UpdateTestDesc($"Could not capture {MsgType.CAL_OP} packet");
            }
        }

        /// <summary>
        /// Guards VerifyECAPdataPacket, whose search predicate dereferences lastXCEIdeal, by
        /// turning a null anchor into Invalid here.
        /// </summary>
        internal void VerifyNegLoadfromECAP(QIvalidationhelper QiPktData, QITestResult itest4, AssersionMsg lastXCEIdeal)
        {
            if (lastXCEIdeal != null)
            {
                VerifyECAPdataPacket(QiPktData, itest4, lastXCEIdeal);
            }
            else
            {
                itest4.UpdateTestResult(TestResult.Invalid);
                itest4.UpdateTestDesc("Power control was not stabilized");
            }
        }

        internal void VerifyECAPdataPacket(QIvalidationhelper QiPktData, QITestResult itest4, AssersionMsg lastXCEIdeal)
        {
            // get the last ECAP data packet before the last stable power control
            QIMsg ECAPpkt = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.Extended_Power_Receiver_Capabilities && x.dStartTime < lastXCEIdeal.dStartTime);
            if (ECAPpkt != null)
            {
                // The decoded negotiable load is compared to 25 by exact double equality, so 24.9
                // and 25.1 both fail.
                double NegLoadesttot = ECAPpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.negloadout).DecodedVal;
                if (NegLoadesttot == 25)
                {
                    itest4.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.FAIL);
                }
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, ECAPpkt, $"PTxDUT Negotiable Load Power after MSS[Status=SUCCESS, Error Code=NO_ERR] is {NegLoadesttot} W,Expected 25W");
            }
            else
            {
                itest4.UpdateTestResult(TestResult.Invalid);
                itest4.UpdateTestDesc($"TPR could not capture { MsgType.Extended_Power_Receiver_Capabilities} packet");
            }
        }

        /// <summary>
        /// Selects the Power_Loss_Accounting_2 packets after the last stabilisation and sizes the
        /// sample. None gives FAIL with no averaging. One to nine marks the result Invalid but
        /// still averages what exists. Ten or more keeps the first ten.
        /// </summary>
        internal void VerifyPrectavg(QIvalidationhelper QipktData, QITestResult itest5, AssersionMsg lastXCEideal, double Powvalue)
        {
            if (lastXCEideal == null)
            {
                itest5.UpdateTestResult(TestResult.Invalid);
                itest5.UpdateTestDesc("Power control was not stabilized after regulating to new guranteed power");
                return;
            }

            // FindAll keeps qIMsgs order, so Take(10) below yields the ten earliest PLA_2 packets
            // after the anchor.
            List<QIMsg> AllPLaAftrXCEIdeal = QipktData.qIMsgs.FindAll(x => x.dStartTime > lastXCEideal.dStartTime && x.msgType == MsgType.Power_Loss_Accounting_2);
            if (AllPLaAftrXCEIdeal.Count == 0)
            {
                itest5.UpdateTestResult(TestResult.FAIL);
                itest5.UpdateTestDesc("10 PLA_2 packets were not found, verify setup and rerun");
                return;
            }
            else if (AllPLaAftrXCEIdeal.Count > 0 && AllPLaAftrXCEIdeal.Count < 10)
            {
                itest5.UpdateTestResult(TestResult.Invalid);
                itest5.UpdateTestDesc($"Received PLA_2 after final XCE stable is {AllPLaAftrXCEIdeal.Count}, Expected 10");
                // ValidatePrect then calls UpdateTestResult again with its own PASS or FAIL on
                // this same result, after the Invalid set above.
                ValidatePrect(AllPLaAftrXCEIdeal, Powvalue, itest5);
            }
            else
            {
                AllPLaAftrXCEIdeal = AllPLaAftrXCEIdeal.Take(10).ToList();
                ValidatePrect(AllPLaAftrXCEIdeal, Powvalue, itest5);
            }
        }

        /// <summary>
        /// Averages the Prx element of each packet, rounds it to two decimals and passes only when
        /// the average is strictly above Powvalue. For example, 15.2, 15.3 and 15.4 average to
        /// 15.3, which passes against 15 but fails against 15.3. Average throws on an empty list,
        /// and VerifyPrectavg calls this method only with at least one packet.
        /// </summary>
        internal void ValidatePrect(List<QIMsg> AllPLaAftrXCEIdeal, double Powvalue, QITestResult itest5)
        {
            List<double> PrectSamples = new List<double>();
            foreach (QIMsg PLApkt in AllPLaAftrXCEIdeal)
            {
                PrectSamples.Add(PLApkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Prx).DecodedVal);
            }
            double PreAvg = (Math.Round(PrectSamples.Average(), 2));
            if (PreAvg > Powvalue)
            {
                itest5.UpdateTestResult(TestResult.PASS);
            }
            else
                itest5.UpdateTestResult(TestResult.FAIL);
            // The mapping covers the first packet's start through the last packet's stop, which is
            // the whole averaged span.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, AllPLaAftrXCEIdeal.FirstOrDefault().GlobalPktIndex, AllPLaAftrXCEIdeal.FirstOrDefault().dStartTime, AllPLaAftrXCEIdeal.LastOrDefault().dStopTime, $"Measured Prect_avg is {PreAvg}W, Limit: Prect_avg > {Powvalue}W");
            // The measurement is timestamped with the start time of the first sampled packet.
            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_Prct, AllPLaAftrXCEIdeal.FirstOrDefault().dStartTime.ToString(), PreAvg, Measurement_Unit.Watt, Measurement_Unit_Prefix.None));
        }
        /// <summary>
        /// Takes the first MPP_PTx assertion as FirstXCEIDeal and the second one, not the final
        /// one, as LastXCEIdeal. With fewer matches, the matching ref argument keeps whatever value
        /// the caller passed in.
        /// </summary>
        internal void GetAllXceIDeal(QIvalidationhelper QiPktData, ref AssersionMsg FirstXCEIDeal, ref AssersionMsg LastXCEIdeal)
        {
            var filteredAssersions = QiPktData.FWassersionMsgs.Where(x => x.msgType == MsgType.MPP_PTx).ToList();

            if (filteredAssersions.Count > 0)
                FirstXCEIDeal = filteredAssersions[0];

            if (filteredAssersions.Count > 1)
                LastXCEIdeal = filteredAssersions[1];
        }
    }
}
