/*
 * Judges whether a power transmitter negotiated its maximum negotiable power, working from an
 * already decoded packet capture. TR1 finds the first negotiation phase and the one after it
 * (named 128 kHz and 360 kHz in its messages). It pulls the capability requests and responses plus
 * the ECAP packet, compares ECAP's maximum power with the MODEXCAP value, and hands that value
 * back through a ref parameter. TR2 must run after TR1, because it takes that value as Plim and
 * checks the transmitted power reported after control stabilized. TR3 separately compares ECAP
 * fields with values from the project configuration. Each test writes its verdict and description
 * into the QITestResult it receives.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.PowerModeHelper
{
    public static class MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER_Helper
    {
        /// <summary>
        /// Validate Mode capabilities in packet and ECap
        /// </summary>
        public static void TR1_Validate_ModeXcapParam(QI_TesterCommCfg ObjComm, QITestResult itest1, QIvalidationhelper QiPktData, MsgDecodedEnum powermode, ref double modeXcapPow)
        {
            // This is the first negotiation phase that holds a BIST_REPORT_HPM_FOD_CXP_ESA
            // message. Its index anchors the lookup of the second negotiation phase, so a null
            // here skips every 360 kHz lookup and ends TR1 with an Error.
            var Neg128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_3, 0, 0, MsgType.BIST_REPORT_HPM_FOD_CXP_ESA, 0);            

            QIPhaseControl Neg360 = null;
            QIMsg eCap = null;
            QIMsg modeCap = null;
            QIMsg modeCapResponse = null;
            QIMsg modeXCap = null;
            QIMsg modeXCapResponse = null;
            QIMsg modeCap_360 = null;
            QIMsg modeCapResponse_360 = null;
            QIMsg modeXCap_360 = null;
            QIMsg modeXCapResponse_360 = null;

            // ECAP is the last non-tester HPM_ESA message. When an XCE stabilized assertion
            // exists, only messages indexed before the last such assertion count, so an ECAP sent
            // later is ignored.
            var XceStable = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.MPP_XCE_Stabilized);
            if (XceStable != null)
                eCap = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.HPM_ESA && !x.IsTesterMsg && x.iMsgInd < XceStable.iMsgInd);
            else
                eCap = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.HPM_ESA && !x.IsTesterMsg);


            if (Neg128 != null)
            {
                Neg360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_3, Neg128.index, 0, MsgType.BIST_REPORT_HPM_FOD_CXP_ESA, 0);
                // The MODECAP and MODEXCAP lookups differ only in their final argument, 10 or 11,
                // and the error texts below tie each result to its packet. Each response is
                // searched only when its request was found.
                modeCap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg128.qIMsgs, MsgType.PROPRIETARY_MSGS, MsgDecodedEnum.READ_POWER_MODE_CAPABILITIES, 10);
                if (modeCap != null)
                {
                    modeCapResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg128.qIMsgs, modeCap, MsgDecodedEnum.POWER_MODE_CAPABILITIES);
                }
                modeXCap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg128.qIMsgs, MsgType.PROPRIETARY_MSGS, MsgDecodedEnum.READ_POWER_MODE_CAPABILITIES, 11);
                if (modeXCap != null)
                {
                    modeXCapResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg128.qIMsgs, modeXCap, MsgDecodedEnum.POWER_MODE_CAPABILITIES);
                }
            }

            // These are the same four lookups in the second negotiation phase. Their results are
            // only required when the MODECAP value read below equals 1.
            if (Neg360 != null)
            {
                modeCap_360 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg360.qIMsgs, MsgType.PROPRIETARY_MSGS, MsgDecodedEnum.READ_POWER_MODE_CAPABILITIES, 10);
                if (modeCap_360 != null)
                {
                    modeCapResponse_360 = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg360.qIMsgs, modeCap_360, MsgDecodedEnum.POWER_MODE_CAPABILITIES);
                }
                modeXCap_360 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg360.qIMsgs, MsgType.PROPRIETARY_MSGS, MsgDecodedEnum.READ_POWER_MODE_CAPABILITIES, 11);
                if (modeXCap_360 != null)
                {
                    modeXCapResponse_360 = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg360.qIMsgs, modeXCap_360, MsgDecodedEnum.POWER_MODE_CAPABILITIES);
                }
            }

            // The first-phase checks run in order and the first missing item decides the Error
            // text, so a missing MODECAP response hides a missing MODEXCAP response.
            if (Neg128 == null)
            {
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("PTx unable to enter Negotiation Phase at 128kHz");
            }
            else if (modeCapResponse == null)
            {
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("TPR did not receive the MODECAP packet");
            }
            else if (modeXCapResponse == null)
            {
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("TPR did not receive the MODEXCAP packet");
            }
            else
            {
                // This picks which MODECAP element to read from the requested power mode. For
                // example, DESIGNATION_HPM_CXP_IM reads PTX_PWR_CLS_COMPR_HPM_IM, and any mode not
                // listed falls back to POWER_MODE_CAPABILITIES.
                MsgDecodedEnum response = MsgDecodedEnum.POWER_MODE_CAPABILITIES;

                if (powermode == MsgDecodedEnum.DESIGNATION_HPM_CXP_RM)
                    response = MsgDecodedEnum.EXTENDED_PTX_HPM_RM;
                else if (powermode == MsgDecodedEnum.DESIGNATION_HPM_CXP_IM)
                    response = MsgDecodedEnum.PTX_PWR_CLS_COMPR_HPM_IM;
                else if (powermode == MsgDecodedEnum.DESIGNATION_HPM_CXP_XM)
                    response = MsgDecodedEnum.PTX_PWR_CLS_COMPR_HPM_XM;
                else if (powermode == MsgDecodedEnum.DESIGNATION_HPM_CXP_BM)
                    response = MsgDecodedEnum.PTX_PWR_CLS_COMPR_HPM_BM;

                double cap128 = modeCapResponse.iMsgElements.GetMsgElement(response).DecodedVal;

                // -1 marks a missing ECAP value. The pass test below rejects -1 on either side, so
                // a missing value can never count as a match.
                double ecapPower = -1;
                if (eCap != null)
                    ecapPower = eCap.iMsgElements.GetMsgElement(MsgDecodedEnum.READ_MAX_POWER_MODE).DecodedVal;

                // The ref output is written only when the second-phase MODEXCAP response exists,
                // and it is read with the power mode itself as the element key. Otherwise the
                // caller's value stays unchanged, and TR2 uses it as it is.
                if (modeXCapResponse_360 != null)
                    modeXcapPow = modeXCapResponse_360.iMsgElements.GetMsgElement(powermode).DecodedVal;

                // Only a MODECAP value of exactly 1 leads to the second-phase checks. Any other
                // value, 0 included, ends in an Error that names the chosen element as conflicting
                // with the SDF.
                if (cap128 == 1)
                {
                    if (Neg360 == null)
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        itest1.UpdateTestDesc("PTx unable to enter Negotiation Phase at 360Khz");
                    }
                    else if (modeCapResponse_360 == null)
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        itest1.UpdateTestDesc("TPR did not receive the MODECAP packet in 360kHz");
                    }
                    else if (modeXCapResponse_360 == null)
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        itest1.UpdateTestDesc("TPR did not receive the MODEXCAP packet in 360kHz");
                    }
                    else if (eCap == null)
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        itest1.UpdateTestDesc("ECAP packet was not found in test sequence");
                    }
                    else
                    {
                        // This is exact floating-point equality: ECAP 15 with MODEXCAP 15 passes,
                        // while 15 with 14.5 fails.
                        if (ecapPower == modeXcapPow && modeXcapPow != -1 && ecapPower != -1)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, eCap, "Power Transmitter negotiated the maximum negotiable power level in the Power Transmitter MODEXCAP");
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, eCap, "Power Transmitter product does not negotiates the maximum negotiable power level in the Power Transmitter MODEXCAP");

                        }
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, modeCapResponse, "SDF conflicts between PTx " + response.ToString() + " support and MODECAP packet value");
                }
            }
        }

        /// <summary>
        /// Validate Plim Percent
        /// </summary>
        public static void TR2_Validate_Plim(QI_TesterCommCfg ObjComm, QITestResult itest2, QIvalidationhelper QiPktData, double modexCapPow)
        {
            // This is the first power transfer phase that holds an IMPROVED_POWER_TRANSFER
            // message.
            QIPhaseControl PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_7, 0, 0, MsgType.IMPROVED_POWER_TRANSFER, 0);
            var XceStable = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.MPP_XCE_Stabilized);
            // Plim starts as the MODEXCAP power handed back by TR1 and is lowered by 2% before the
            // comparison.
            double minPlim = modexCapPow;
            QIMsg pla = null;
            // The PLA packet is the first QIG_PT_PROP in the power transfer phase indexed after
            // the last XCE stabilized assertion. It is searched only when both the phase and the
            // assertion exist.
            if (XceStable != null && PTphase != null)
                pla = PTphase.qIMsgs.Find(x => x.msgType == MsgType.QIG_PT_PROP && x.iMsgInd > XceStable.iMsgInd);

            if (PTphase == null)
            {
                itest2.UpdateTestResult(TestResult.Error);
                itest2.UpdateTestDesc("PTx unable to enter PT phase");
            }
            else if (XceStable == null)
            {
                // Unlike the other missing items, a missing stabilization marker is reported as
                // FAIL rather than Error.
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("PTx failed to stabalize power");
            }
            else if (pla == null)
            {
                itest2.UpdateTestResult(TestResult.Error);
                itest2.UpdateTestDesc("TPR did not receive the PLA_2 packet");
            }
            else
            {
                double prectPower = pla.iMsgElements.GetMsgElement(MsgDecodedEnum.POWER_TRANSMITTED).DecodedVal;

                // Worked example: a Plim of 15 W becomes 15 - 0.3 = 14.7 W, so a reported 14.7 W
                // passes and 14.6 W fails. The lowered value is also what the result text prints
                // as Plim.
                minPlim = minPlim - minPlim * 0.02;
                if (prectPower >= minPlim)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, pla, string.Format("Prect[{0}]W ≥ Plim[{1}]W, Plim tolerance is -2%", prectPower, minPlim));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, pla, string.Format("Prect[{0}]W < Plim[{1}]W, Plim tolerance is -2%", prectPower, minPlim));
                }
            }
        }

        /// <summary>
        /// Validate values Taken from SDF in ECAP
        /// </summary>
        public static void TR3_Validate_Ecap(QI_TesterCommCfg ObjComm, QITestResult itest3, QIvalidationhelper QiPktData)
        {
            // This phase only gates the test, because the ECAP packet itself is taken from the
            // whole capture.
            QIPhaseControl PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_3, 0, 0, MsgType.HPM_ESA, 0);
            QIMsg ECap = null;
            // The expected powers come from the project configuration as integers and are compared
            // by exact equality with the decoded doubles, so a fractional decoded value can never
            // match.
            int expPotentialLoadPwr = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.PRODUCT_POTENTIAL_POWER_360KHZ_W);
            int expNegotiableLoadPwr = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.PRODUCT_NEGOTIABLE_POWER_360KHZ_W);

            // Unlike TR1, this ECAP lookup ignores the stabilization marker and takes the last
            // non-tester HPM_ESA in the capture.
            ECap = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.HPM_ESA && !x.IsTesterMsg);
            if (PTphase == null)
            {
                itest3.UpdateTestResult(TestResult.Error);
                itest3.UpdateTestDesc("PTx unable to enter 360kHz negotiation phase");
            }
            else if (ECap == null)
            {
                itest3.UpdateTestResult(TestResult.Error);
                itest3.UpdateTestDesc("TPR did not receive the ECAP packet");
            }
            else
            {
                // READ_MAX_POWER_MODE is compared with the potential power value, and
                // READ_BASIC_POWER_MODE with the negotiable power value.
                double actPotentialLoadPwr = ECap.iMsgElements.GetMsgElement(MsgDecodedEnum.READ_MAX_POWER_MODE).DecodedVal;
                double actNegotiableLoadPwr = ECap.iMsgElements.GetMsgElement(MsgDecodedEnum.READ_BASIC_POWER_MODE).DecodedVal;
                if (actPotentialLoadPwr == expPotentialLoadPwr)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ECap, "Recorded Negotiable Load Power matches with SDF Negotiable Load Power");
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ECap, "Recorded Negotiable Load Power does not align with the SDF Negotiable Load Power configuration");
                }

                // The second comparison reports its own verdict and text after the first, into the
                // same test result.
                if (actNegotiableLoadPwr == expNegotiableLoadPwr)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ECap, "Recorded Potential Load Power matches with SDF Potential Load Power");
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ECap, "Recorded Potential Load Power does not align with the SDF Potential Load Power configuration");
                }
            }
        }
    }
}
