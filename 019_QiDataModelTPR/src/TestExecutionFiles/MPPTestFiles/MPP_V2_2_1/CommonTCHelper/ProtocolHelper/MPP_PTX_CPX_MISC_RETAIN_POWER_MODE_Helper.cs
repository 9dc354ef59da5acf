/*
 * Checks a power transmitter's behaviour after it moves to the 360 kHz negotiation, working from a
 * decoded capture. TR1 needs the first negotiation phase from the caller and finds the next one.
 * It then requires the MODECAP and MODEXCAP requests and the MODEXCAP response, and waits for
 * control to stabilize in the 360 kHz power transfer phase. Finally it checks XCE packet spacing
 * and compares the Vrect of the first following PLA packet with the MODEXCAP voltage reference.
 * TR2 requires a digital ping after the 360 kHz power transfer phase and checks the ID or XID
 * packet of the next identification phase. It passes only if a further ping follows.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Linq;
using AppFrameWork;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.ProtocolHelper
{
    public static class MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper
    {
        /// <summary>
        /// Validate Vrect After Reconfiguration
        /// </summary>
        public static void TR1_Validate_Vrect(QI_TesterCommCfg ObjComm, QIvalidationhelper QiPktData, QITestResult itest1, QIPhaseControl Neg128)
        {
            // Any exception is only logged, such as the one from First() on an empty power
            // transfer phase in VerifyControlStabilization. The result then keeps whatever was set
            // before the exception.
            try
            {
                QIMsg modeCap = null, modeXCap = null, modeXCapResponse = null;
                AssersionMsg XCEStable = null;
                QIPhaseControl Neg360 = null;
                // This is an absolute tolerance in volts around the HPM voltage reference, applied
                // in CalculateFinalVrect.
                double Tolerance = 0.05;

                if (Neg128 == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("TPR unable to enter 128kHz Negotiation phase");
                    return;
                }

                // Each guard assigns its lookup inside the condition and returns on null, so every
                // later step can rely on all earlier items being present. This phase lookup passes
                // default(MsgType) rather than a specific message type.
                if ((Neg360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_3, Neg128.index, 0, default(MsgType), 0)) == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("TPR unable to enter 360kHz Negotiation phase");
                    return;
                }

                // The MODECAP request must exist in the second negotiation phase before the
                // MODEXCAP request is looked for.
                if ((modeCap = VerifyGetRequestPMCPkt(Neg360.qIMsgs, ObjComm)) == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("TPR did not send Get Request [PTx Power Modes Capabilities] packet");
                    return;
                }

                if ((modeXCap = VerifyGetRequestPMECPkt(Neg360.qIMsgs, ObjComm)) == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("TPR did not send Get Request [PTx Power Modes Extended Capabilities] packet");
                    return;
                }

                // The MODEXCAP response is looked for among the same phase's messages and matched
                // to this request.
                if ((modeXCapResponse = VerifyResponseForGetRequestPMECPkt(Neg360.qIMsgs, modeXCap, ObjComm)) == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, modeXCap, "TPR did not received PTx Power Modes Extended Capabilities packet");
                    return;
                }

                // Null here means either that no 360 kHz power transfer phase was found, or that
                // no XCE stabilized assertion follows its first message.
                if ((XCEStable = VerifyControlStabilization(itest1, QiPktData, ObjComm)) == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("Extended control Error was not stabilized");
                    return;
                }

                // Apart from interval errors, this call sets no result when no PLA packet follows
                // stabilization.
                VerifyVrectForTestResult(itest1, QiPktData, XCEStable, modeXCapResponse, Tolerance, ObjComm);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// These three wrappers give TR1's lookups names. The final argument, 10 or 11, picks the
        /// MODECAP or MODEXCAP request, the same values used in the negotiable power helper.
        /// </summary>
        private static QIMsg VerifyGetRequestPMCPkt(List<QIMsg> Neg360Qimsgs, QI_TesterCommCfg ObjComm)
        {
            QIMsg modeCap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg360Qimsgs, MsgType.PROPRIETARY_MSGS, MsgDecodedEnum.READ_POWER_MODE_CAPABILITIES, 10);
            return modeCap;
        }

        private static QIMsg VerifyGetRequestPMECPkt(List<QIMsg> Neg360Qimsgs, QI_TesterCommCfg ObjComm)
        {
            QIMsg modeXCap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg360Qimsgs, MsgType.PROPRIETARY_MSGS, MsgDecodedEnum.READ_POWER_MODE_CAPABILITIES, 11);
            return modeXCap;
        }

        private static QIMsg VerifyResponseForGetRequestPMECPkt(List<QIMsg> Neg360Qimsgs, QIMsg GetRequestPMECpkt, QI_TesterCommCfg ObjComm)
        {
            QIMsg modeXCapResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg360Qimsgs, GetRequestPMECpkt, MsgDecodedEnum.POWER_MODE_CAPABILITIES);
            return modeXCapResponse;
        }

        private static AssersionMsg VerifyControlStabilization(QITestResult itest1, QIvalidationhelper QiPktData, QI_TesterCommCfg ObjComm)
        {
            AssersionMsg XCEStable = null;
            // The stabilization marker is the first MPP_XCE_Stabilized assertion that starts after
            // the first message of the 360 kHz power transfer phase. First() throws when that
            // phase holds no messages, and TR1's catch logs the exception.
            QIPhaseControl PTphase360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData);
            if (PTphase360 != null)
            {
                XCEStable = QiPktData.FWassersionMsgs.FirstOrDefault(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.MPP_XCE_Stabilized);
            }
            return XCEStable;
        }

        private static void VerifyVrectForTestResult(QITestResult itest1, QIvalidationhelper QiPktData, AssersionMsg XCEIdeal, QIMsg ModeXCAP, double tolerance, QI_TesterCommCfg ObjComm)
        {
            // This collects every IMPROVED_POWER_TRANSFER message in the whole capture after
            // stabilization, and verifyXCETimeInterval checks their spacing pair by pair.
            var XCEAftrControlStable = QiPktData.qIMsgs.FindAll(i => i.dStartTime > XCEIdeal.dStartTime && i.msgType == MsgType.IMPROVED_POWER_TRANSFER);
            verifyXCETimeInterval(itest1, XCEAftrControlStable, ObjComm);

            // Vrect is read from the PWR_RECV_ESTM element of the first QIG_PT_PROP packet after
            // stabilization. The packet is mapped into the result with an empty text before the
            // verdict is added.
            QIMsg PLA2Response = QiPktData.qIMsgs.FirstOrDefault(s => s.dStartTime > XCEIdeal.dStartTime && s.msgType == MsgType.QIG_PT_PROP);
            if (PLA2Response != null)
            {
                double VrectFromPLA2 = PLA2Response.iMsgElements.GetMsgElement(MsgDecodedEnum.PWR_RECV_ESTM).DecodedVal;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PLA2Response, "");

                CalculateFinalVrect(itest1, ModeXCAP, VrectFromPLA2, tolerance, ObjComm);
            }
        }

        private static void CalculateFinalVrect(QITestResult itest1, QIMsg ModeXCAP, double VrectFromPLA2, double tolerance, QI_TesterCommCfg ObjComm)
        {
            // The response must be of type BIST_REPORT_HPM_FOD_CXP_ESA for the
            // POWER_TX_VOLT_LEVEL_REF element to be read below; any other type ends in Error.
            if (ModeXCAP.msgType != MsgType.BIST_REPORT_HPM_FOD_CXP_ESA)
            {
                itest1.UpdateTestResult(TestResult.Error);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ModeXCAP, "TPR did not received Power Modes Extended Capabilities packet");
                return;
            }

            string result = "";
            double VrefHPM = ModeXCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.POWER_TX_VOLT_LEVEL_REF).DecodedVal;
            // The window is inclusive: with a 12.00 V reference and 0.05 tolerance, 11.95 V and
            // 12.05 V pass, while 12.06 V fails.
            var upperLimit = VrefHPM + tolerance;
            var lowerLimit = VrefHPM - tolerance;

            if (VrectFromPLA2 >= lowerLimit && VrectFromPLA2 <= upperLimit)
            {
                itest1.UpdateTestResult(TestResult.PASS);
                result = "Measured Vrect is approximately equal to HPM Voltage Ref0 value from MODEXCAP response";
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                result = "Measured Vrect is not approximately equal to HPM Voltage Ref0 value from MODEXCAP response";
            }
            // The description shows the measured Vrect, the reference and the verdict on separate
            // lines.
            itest1.UpdateTestDesc(String.Format("Measured Vrect is {0}V \n", VrectFromPLA2) +
                                      String.Format("HPM Voltage Ref0 value from MODEXCAP response is {0}V. \n", VrefHPM) +
                                      result);
        }

        private static void verifyXCETimeInterval(QITestResult itest1, List<QIMsg> XCEAftrControlStable, QI_TesterCommCfg ObjComm)
        {
            // Fewer than two packets give no interval to check. Adjacent start times are compared
            // in seconds, matching the 2150 mS text: 10.00 and 12.20 differ by 2.20 and are
            // flagged, while 10.00 and 12.10 are not. Every late pair adds its own Error, and the
            // loop does not stop at the first one.
            if (XCEAftrControlStable.Count > 1)
            {
                for (int i = 0; i < XCEAftrControlStable.Count - 1; i++)
                {
                    double firstTime_XCE = XCEAftrControlStable[i].dStartTime;
                    double SecondTime_XCE = XCEAftrControlStable[i + 1].dStartTime;
                    double ElapsedTime = SecondTime_XCE - firstTime_XCE;
                    if (ElapsedTime > 2.15)
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, XCEAftrControlStable[i].GlobalPktIndex, firstTime_XCE, SecondTime_XCE, "XCE packet interval time is more than 2150 mS");
                    }
                }
            }
        }

        /// <summary>
        /// Validate Remove signal and ping with Configured power mode
        /// </summary>
        public static void TR2_Validate_RemovePowSig(QI_TesterCommCfg ObjComm, QIvalidationhelper QiPktData, QITestResult itest2, bool isXIDCheckReq = false)
        {
            QIPhaseControl PTphase360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest2, QiPktData);
            // This variable only fills a parameter slot, because the callee stores the ID phase in
            // its own copy.
            QIPhaseControl AttachPhase = null;

            if (PTphase360 != null)
            {
                VerifyAttachAfter360Phase(QiPktData, itest2, PTphase360, AttachPhase, ObjComm, isXIDCheckReq);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.Error);
                itest2.UpdateTestDesc("TPR unable to enter 360kHz Negotiation phase");
            }
        }

        private static void VerifyAttachAfter360Phase(QIvalidationhelper QiPktData, QITestResult itest2, QIPhaseControl Neg360, QIPhaseControl IDPhase, QI_TesterCommCfg ObjComm, bool isXIDCheckReq)
        {
            // The parameter named Neg360 receives TR2's 360 kHz power transfer phase. A PHASE_1
            // ping phase at or after its index must exist, and its absence is a FAIL.
            QIPhaseControl PingPhase = QiPktData.QIPhaseControl.Find(c => c.index >= Neg360.index && c.PhaseType == Phase_Type.PHASE_1);
            if (PingPhase == null)
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("PTx DUT is expected to do digital ping.");
                return;
            }

            // The identification phase is a PHASE_2 phase with an ID_REPORT, looked up from the
            // same starting index.
            if ((IDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_2, Neg360.index, 0, MsgType.ID_REPORT, 0)) == null)
            {
                itest2.UpdateTestResult(TestResult.Error);
                itest2.UpdateTestDesc("TPR did not sent ID packet");
                return;
            }

            VerifyIDPktAndAttach(QiPktData, itest2, IDPhase, ObjComm, isXIDCheckReq);
        }

        private static void VerifyIDPktAndAttach(QIvalidationhelper QiPktData, QITestResult itest2, QIPhaseControl IDPhase, QI_TesterCommCfg ObjComm, bool isXIDCheckReq)
        {
            bool idCheckFailed = false;
            // With isXIDCheckReq set, the Extended_Identification packet must exist and its first
            // element must not decode to 0xFE. Otherwise the ID packet must report major version 2
            // and minor version 1; for example, 2.0 or 3.1 gives an Error that names the versions.
            if (isXIDCheckReq)
            {
                if (IDPhase.qIMsgs?.Find(x => x.msgType == MsgType.Extended_Identification) == null)
                {
                    itest2.UpdateTestResult(TestResult.Error);
                    itest2.UpdateTestDesc("TPR did not sent XID packet");
                    idCheckFailed = true;
                }
                else
                {
                    var iMsgElements = IDPhase.qIMsgs?.Find(x => x.msgType == MsgType.Extended_Identification)?.iMsgElements[0];
                    if (iMsgElements?.DecodedVal == 0xFE)
                    {
                        itest2.UpdateTestResult(TestResult.Error);
                        itest2.UpdateTestDesc("TPR sent XID packet with first byte 0xFE");
                        idCheckFailed = true;
                    }
                }
            }
            else
            {
                QIMsg idPkt = IDPhase.qIMsgs?.Find(x => x.msgType == MsgType.ID_REPORT);
                if (idPkt == null)
                {
                    itest2.UpdateTestResult(TestResult.Error);
                    itest2.UpdateTestDesc("TPR did not sent ID packet");
                    idCheckFailed = true;
                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, idPkt, "");
                    double minorVer = idPkt.iMsgElements.GetMsgElement(MsgDecodedEnum.MINOR_VERSION_NUMBER).DecodedVal;
                    double majorver = idPkt.iMsgElements.GetMsgElement(MsgDecodedEnum.MAJOR_VERSION_NUMBER).DecodedVal;
                    if (minorVer != 1 || majorver != 2)
                    {
                        itest2.UpdateTestResult(TestResult.Error);
                        itest2.UpdateTestDesc(string.Format("TPR sent ID packet with Major version: {0}, Minor version: {1}", majorver, minorVer));
                        idCheckFailed = true;
                    }
                }
            }

            // The search is for a further ping after the ID phase. The final PASS is given only
            // when the ID checks raised no TEST_ERROR.
            QIPhaseControl PingPhase = QiPktData.QIPhaseControl.Find(c => c.index >= IDPhase.index && c.PhaseType == Phase_Type.PHASE_1);
            // A missing further ping is checked first and gives FAIL, even when an ID check has
            // already set Error.
            if (PingPhase == null)
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("PTx DUT is expected to do digital ping.");
                return;
            }

            if (idCheckFailed)
                return;

            itest2.UpdateTestResult(TestResult.PASS);
            // FirstOrDefault gives null when the second ping phase holds no messages.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PingPhase.qIMsgs.FirstOrDefault(), "The PTx DUT is expected to remove power signal and reping with default power mode.");
        }
    }
}
