/*
 * Checks the estimated K value a transmitter reports against an actual value supplied by the
 * caller, and writes the verdict into a QITestResult. TR1_Validate_Kest_Err finds the PRP
 * negotiation phase, starting the search from the 360 kHz power transfer phase when isHPM is set.
 * It can first run the power-modes-capabilities gate, then locates the KEST Get Request and its
 * response and hands that response to VerifyKest_Err. Each lookup that comes back empty stops the
 * chain with a Troubleshoot or FAIL result and a description. ObjComm and QiPktData must be
 * assigned before any call, because every step reads them.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.KEstTestHelper
    {
        public class KEstTesCaseHelper
        {
            /// <summary>
            /// Provides obj_MPPhelper, which does the phase lookups, response matching and mapped
            /// result updates used throughout this class.
            /// </summary>
            public QI_TesterCommCfg ObjComm { get; set; }
            /// <summary>
            /// Decoded capture. QIPhaseControl is the phase list searched for the negotiation and
            /// power transfer phases, and qIMsgs is the full message list searched for requests and
            /// responses.
            /// </summary>
            public QIvalidationhelper QiPktData { get; set; }

            /// <summary>
            /// This Method validates and gets the Kest Err on Phylayer Test cases 2 and 3
            /// </summary>
            /// <param name="itest1"></param>
            /// <param name="Ki_actual"></param>
            /// <param name="testCase"></param>
            /// <param name="isModeCAPCheckReq"></param>
            /// <param name="isHPM"></param>
            public void TR1_Validate_Kest_Err(QITestResult itest1, double Ki_actual, TestCaseDetails testCase, bool isModeCAPCheckReq = false, bool isHPM = false)
            {
                // Any exception is only written to the debug log. A throw part-way through
                // therefore leaves itest1 with whatever result had been set before it.
                try
                {
                    // Start index for the negotiation-phase search. It stays 0 unless isHPM is
                    // set; then it becomes the index of the 360 kHz power transfer phase, so the
                    // PRP phase is looked up from there.
                    int neg128phaseCounter = 0;
                    if (isHPM)
                    {
                        QIPhaseControl GetQiPhase = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NEGOTIATION_360000kHz, 0);
                        if (GetQiPhase == null)
                        {
                            this.ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Troubleshoot, "TPR unable to find 360kHz power transfer phase sequence");
                            return;
                        }
                        neg128phaseCounter = GetQiPhase.index;
                    }
                    QIPhaseControl GetK_PTx_Emd128 = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, neg128phaseCounter, 0, MsgType.PRP, 0);
                    QIMsg getrequestMsg = null;
                    QIMsg getresponse = null;
                    QIMsg EstimatedK = null;

                    if (GetK_PTx_Emd128 == null)
                    {
                        itest1.UpdateTestDesc("TPR unable to find 128kHz negotiation phase sequence",-1);
                        itest1.UpdateTestResult(TestResult.Troubleshoot);
                    }
                    else
                    {
                        // A true return means the gate has already written a Troubleshoot result,
                        // so nothing more is checked. With isModeCAPCheckReq false the gate
                        // returns false without looking at any packet.
                        if (VerifyGetReqPTxModeCapPktandResponse(GetK_PTx_Emd128.qIMsgs, this.QiPktData, itest1, isModeCAPCheckReq))
                            return;

                        // The KEST request is searched only within the negotiation-phase messages.
                        // Its response is then matched against the whole capture in
                        // QiPktData.qIMsgs rather than that phase alone.
                        if (VerifyGetReqEstimateKpkt(GetK_PTx_Emd128?.qIMsgs, out getrequestMsg) == null)
                        {
                            itest1.UpdateTestDesc("TPR unable to find Get Request PTx [Estimated K] packet",-1);
                            itest1.UpdateTestResult(TestResult.Troubleshoot);
                        }
                        else if (VerifyResponseforGetRequestPacket(this.QiPktData.qIMsgs, getrequestMsg, out getresponse) == null)
                        {
                            // Graded FAIL, unlike the missing-request case above, because the
                            // request was found and no response to it was.
                            itest1.UpdateTestDesc("PTx failed to respond to Get Request PTx [Estimated K]",-1);
                            itest1.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                        {
                            // getresponse can be any response type; VerifyKest_Err decides whether
                            // it is an Estimated K packet.
                            VerifyKest_Err(itest1, getresponse, Ki_actual, testCase.m_MeasurementObj);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, MethodBase.GetCurrentMethod().Name + ex);
                }
            }

            /// <summary>
            /// Returns true when it has set Troubleshoot and the caller must stop. It takes the
            /// last mode-capabilities Get Request in the whole capture and finds its response
            /// within the negotiation messages. It continues only if that response is a REPLY whose
            /// MODE_IN_USE differs from 0x03; any other response type also ends in Troubleshoot.
            /// </summary>
            private bool VerifyGetReqPTxModeCapPktandResponse(List<QIMsg> neg128_qIMsgs, QIvalidationhelper QiPktData, QITestResult itest, bool isModeCAPCheckReq)
            {
                var result = false;
                if (isModeCAPCheckReq)
                {
                    // FindLast picks the most recent request when the request was sent more than
                    // once.
                    QIMsg GetRequestPwrModeCap = QiPktData.qIMsgs.FindLast(s => s.msgType == MsgType.PRP && s.iMsgElements.GetMsgElement(MsgDecodedEnum.REQ_PKT_SUBCODE).ParamValue == (double)GetRequestParam.MODECAP);
                    if (GetRequestPwrModeCap == null)
                    {
                            itest.UpdateTestResult(TestResult.Troubleshoot);
                            itest.UpdateTestDesc("TPR unable to find Get Request PTx Power Modes Capabilities packet", -1);
                        return true;
                    }

                    QIMsg GetRequestPwrCap;
                    if (VerifyResponseforGetRequestPacket(neg128_qIMsgs, GetRequestPwrModeCap, out GetRequestPwrCap) == null)
                    {
                            itest.UpdateTestResult(TestResult.Troubleshoot);
                            itest.UpdateTestDesc("PTx failed to respond to Get Request PTx Power Modes Capabilities packet", -1);
                        return true;
                    }

                    if (GetRequestPwrCap.msgType == MsgType.REPLY)
                    {
                        if (GetRequestPwrCap.iMsgElements.GetMsgElement(MsgDecodedEnum.MODE_IN_USE).DecodedVal == 0x03)
                        {
                            itest.UpdateTestResult(TestResult.Troubleshoot);
                            this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, GetRequestPwrCap, "Active main mode in Power Modes Capabilities packet is set to HPM");
                            return true;
                        }
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.Troubleshoot);
                        this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, GetRequestPwrCap, "PTx failed to respond with Power Modes Capabilities packet");
                        return true;
                    }

                }

                return result;
            }

            /// <summary>
            /// Returns the first PRP request in the list whose subcode is KEST, or null. The out
            /// value and the return value are the same object, so callers can test either.
            /// </summary>
            private QIMsg VerifyGetReqEstimateKpkt(List<QIMsg> neg128_qIMsgs, out QIMsg GetrequestEsimatedK)
            {
                GetrequestEsimatedK = neg128_qIMsgs.Find(s => s.msgType == MsgType.PRP && s.iMsgElements.GetMsgElement(MsgDecodedEnum.REQ_PKT_SUBCODE).ParamValue == (double)GetRequestParam.KEST);
                return GetrequestEsimatedK;
            }

            private QIMsg Verify2ndGetRequest(List<QIMsg> neg128_qIMsgs, QIMsg GetrequestEsimatedK, out QIMsg _2ndGetEstimatedK)
            {
                // GetrequestEsimatedK must not be null, because its iMsgInd is passed as the
                // reference point for finding a later KEST request.
                _2ndGetEstimatedK = this.ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(neg128_qIMsgs, MsgType.PRP, MsgDecodedEnum.REQ_PKT_SUBCODE, (double)GetRequestParam.KEST, GetrequestEsimatedK.iMsgInd);
                return _2ndGetEstimatedK;
            }

            private QIMsg VerifyResponseforGetRequestPacket(List<QIMsg> neg128_qIMsgs, QIMsg GetRequestMsg, out QIMsg responsepkt)
            {
                // Matching is keyed on RESP_PKT_SUBCODE. The out parameter and the return value
                // are the same object, so callers test the return for null.
                responsepkt = this.ObjComm.obj_MPPhelper.GetQImessageResponse(neg128_qIMsgs, GetRequestMsg, MsgDecodedEnum.RESP_PKT_SUBCODE);
                return responsepkt;
            }
            /// <summary>
            /// This methid updates the test result with Kest err
            /// </summary>
            /// <param name="itest1"></param>
            /// <param name="EstimatedK"></param>
            /// <param name="Ki_actual"></param>
            public void VerifyKest_Err(QITestResult itest1, QIMsg EstimatedK, double Ki_actual, List<Measurement> m_MeasurementObj = null)
            {
                // Any other message type counts as the transmitter not sending the estimate and is
                // graded FAIL.
                if (EstimatedK.msgType == MsgType.Estimated_K)
                {
                    double Kest_err = 0;
                    double KestValue = EstimatedK.iMsgElements.GetMsgElement(MsgDecodedEnum.COEFFICIENT_EST_x3fffff).DecodedVal;
                    // Relative error against the actual value. For example, Ki_actual 0.50 with
                    // KestValue 0.52 gives 0.02 / 0.50 = 0.04 and passes, while KestValue 0.54
                    // gives 0.08 and fails.
                    Kest_err = (Math.Abs(Ki_actual - KestValue) / Ki_actual);

                    // Only an error strictly above 0.06 fails.
                    if (Kest_err > 0.06)
                        itest1.UpdateTestResult(TestResult.FAIL);
                    else
                        itest1.UpdateTestResult(TestResult.PASS);

                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, EstimatedK,
                        $"k value from SDF is {Ki_actual}\n" +
                        $"Kest value recorded from PTx Estimated K is {KestValue}\n" +
                        $"Calculated Kest(Err) = |k - Kest| / k is {Kest_err}. Limit [< 0.06]");
                    // Records the error keyed by the packet start time. Nothing is recorded when
                    // no measurement list was passed.
                    m_MeasurementObj?.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Kest_err, EstimatedK.dStartTime.ToString(), Kest_err, Measurement_Unit.Dimensionless, Measurement_Unit_Prefix.None));

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, EstimatedK, "PTx failed to respond with Estimated K packet");
                }
            }

        }
    }
}
