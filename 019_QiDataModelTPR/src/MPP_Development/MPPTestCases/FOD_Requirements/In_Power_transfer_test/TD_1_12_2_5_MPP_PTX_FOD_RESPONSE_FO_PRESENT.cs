/*
 * Runs a foreign-object-present check during power transfer and grades it from the captured packet
 * log. ExecuteTestcase starts the tester service, guides the operator through setup prompts,
 * drives the tester, waits for messages and stores one QIvalidationhelper snapshot. ValidateTest
 * then passes the first snapshot to ValidateSubtest, unless execution already ended inconclusive.
 * ValidateSubtest finds the power transfer phase, its preceding negotiation phase and the
 * load-ramp markers. It then grades the TPR's responses to Charge_Status packets, or the shutdown
 * timing when a later calibration phase appears. ExecuteTestcase must run before ValidateTest,
 * because the snapshot list and the inconclusive flag carry results between them.
 */
#region namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PacketModuleLib;

using AppFrameWork;
using QiDataResultsModel;

#endregion

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    /// <summary>
    /// One instance holds the comm configuration and the captured snapshots across the Execute and
    /// Validate calls made on it.
    /// </summary>
    public class TD_1_12_2_5_MPP_PTX_FOD_RESPONSE_FO_PRESENT : iTestCase
    {
        #region local variables

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled only by ExecuteTestcase; ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region local properties

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Set when the wait for messages left the result INCONCLUSIVE, so that ValidateTest keeps
        /// that verdict instead of grading the capture.
        /// </summary>
        private bool Is_testInconclusive_exec = false;
        #endregion

        #region class constructor
        public TD_1_12_2_5_MPP_PTX_FOD_RESPONSE_FO_PRESENT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list lets ValidateTest use Count without a null check when
            // execution added nothing.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Test Execution related methods
        /// <summary>
        /// Returns false on every path; the outcome is written to testCase.TestResultObject and the
        /// snapshot list instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Paired with Stop_Service below, which runs whether or not the test is selected.
            m_ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test adds no snapshot, so ValidateTest later marks it INCONCLUSIVE for
            // missing messages.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType PTx_360 = CoilType.eMPP_PTX;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \r\n" +
                    "1. Power off PTx \r\n" +
                    "2. Power on PTx with its surface clear from TPR or RFO#MPP.\r\n" +
                    "3. Lower the FO holder onto the PTx and Place Spacer thickness of z = 0.5 mm onto RFO \r\n" +
                    "Note : Since RFO(1.5mm)"+
                    "\r\n               RFO should be placed 45 mm away from the center  ", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // Drives the tester with the PTx coil type and the 20-second phase before the
                // operator steps that follow.
                m_ObjComm.startTestCase_MPP(5, PTx_360, MPP_TestCase_Phase.MPP_20sec, true, true);
                // The operator is first asked to clear the TPR, then to run the coding step with
                // the PTx coil.
                m_ObjComm.Pol_UserInteractions(TestAction.RemoveDUT, CoilType.eMPP_TPR_EMPTY);
                m_ObjComm.Pol_UserInteractions(TestAction.CodingTest, PTx_360);
                FWAppObj.FWHost.ShowMessage("Please click OK, and then place the PTx on the TPR.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // Blocks until the tester reports valid messages, starting from the current update
                // count with an empty status message as the baseline.
                m_ObjComm.waitforvalidMsgs1_10_2_4(10, 300, testCase, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                    Is_testInconclusive_exec = true;
                // The snapshot is added even when the run is inconclusive, so ValidateTest takes
                // its non-empty branch and then skips grading because of the flag.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PLA, PTx_360));
            }
            m_ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        #endregion

        #region validation related methods
        /// <summary>
        /// Always returns false; verdicts are stored on testCase.TestResultObject through
        /// ValidateSubtest.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0) {
                if (!Is_testInconclusive_exec)
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else {
                // Reached when ExecuteTestcase did not run its selected branch, so no packets
                // exist to grade.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// validate test case cases
        /// Verify PLAP response.
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QIPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Stays false and is returned on every path, including the early return below;
            // verdicts reach the caller only as sub-results added to testobj.
            bool result = false;
            try
            {
                // Each sub-result is added to testobj only when its branch is reached; the others
                // are discarded at the end of the call.
                QITestResult TR_ESTABLISH_COMMUNICATION = new QITestResult("TD_1_12_2_5 : Establish communication with BSUT", 1);
                QITestResult TR_MaxPower_Ramp = new QITestResult("TD_1_12_2_5 : Verify Load Ramp upto max power Capability of the PTx", 6);
                QITestResult TR_RFO_Detection = new QITestResult("TD_1_12_2_5 : Verify PLAP response", 2);
                QITestResult TR_PTx_Disconnect = new QITestResult("TD_1_12_2_5 : Verify PTx Disconnects power delivery", 3);
                QITestResult TR_NAK_VSAFE = new QITestResult("TD_1_12_2_5 : Verify VSafe after NAK response", 4);
                QITestResult TR_PTX_THROTTLE_OCU = new QITestResult("TD_1_12_2_5 : Verify PTx power throttling after NAK response", 5);

                // Locates the power transfer phase that contains an
                // Extended_Power_Receiver_Capabilities message; without it, no later check can run
                // and only the communication step is reported.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Power_Receiver_Capabilities);
                if (qIPhase_PT_360 != null)
                {
                    // The negotiation phase searched is the one before the power transfer phase's
                    // index, where the tester's PRACK is expected.
                    var prevPh =  ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_PT_360.index);
                    if (prevPh != null)

                    {
                        var PRACK_pkt = prevPh.qIMsgs.Find(x => x.msgType == MsgType.PRACK);
                        if (PRACK_pkt != null)
                        {
                            // GetMsgElement is read directly; if the element is absent, any
                            // resulting exception falls into the catch below and no sub-result is
                            // recorded.
                            double intialRecvdCourentPRACK = PRACK_pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.SEND_PKT_COUNT).DecodedVal;
                            // The first BLE_PACKET assertion after the first power transfer
                            // message marks the end of the load ramp; First() throws on an empty
                            // phase, which the catch logs.
                            AssersionMsg msgLoad_rampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.BLE_PACKET && x.dStartTime > qIPhase_PT_360.qIMsgs.First().dStartTime);
                            if (msgLoad_rampEnd != null)
                            {
                                // The first ASSERTION_80MS after the ramp end is taken as the
                                // point where control has settled; all later Vrect readings are
                                // anchored relative to it.
                                var XCE_Ideal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == MsgType.ASSERTION_80MS);
                                if (XCE_Ideal == null)
                                {
                                    TR_MaxPower_Ramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    TR_MaxPower_Ramp.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                    testobj.AddTest(TR_MaxPower_Ramp);
                                    // Returns before any Charge_Status checks, so only the ramp
                                    // sub-result is recorded.
                                    return false;
                                }
                                // Picks the last capabilities message sent before control settled;
                                // Last() throws if there is none, and the catch below handles it.
                                QIMsg pwr_msg = qIPhase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Power_Receiver_Capabilities && x.dStartTime < XCE_Ideal.dStartTime).Last();
                                double sample_Count = 0;
                                
                                double V_rect, I_rect, Vprect_end, Vprect_est;
                                // Fills the out values from the stable window measured from the
                                // chosen message's start time.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(pwr_msg.dStartTime, out V_rect, out I_rect, out sample_Count, out Vprect_est, out Vprect_end);
                                // Rounding to three decimals means a reading such as 0.0004
                                // becomes 0 and falls to INCONCLUSIVE rather than PASS.
                                V_rect = Math.Round(V_rect, 3);
                                if (V_rect > 0)
                                {
                                    TR_MaxPower_Ramp.UpdateTestResult(TestResult.PASS);
                                    // The mapped window runs from Vprect_est to Vprect_est plus
                                    // Vprect_end. The reported time is the packet start minus
                                    // 0.008 s, and "##.###" prints 12.3456 as 12.346.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_MaxPower_Ramp, pwr_msg.GlobalPktIndex, Vprect_est, Vprect_est + Vprect_end, "Measured Vrect is " + V_rect.ToString("##.###") + "V at " + StaticHelpers.FormatTime(pwr_msg.dStartTime - 0.008, Units.mSec));
                                }
                                else
                                {
                                    TR_MaxPower_Ramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_MaxPower_Ramp, pwr_msg.GlobalPktIndex, Vprect_est, Vprect_est + Vprect_end, "Measured Vrect is " + V_rect.ToString("##.###")+ "V at "+StaticHelpers.FormatTime(pwr_msg.dStartTime-0.008, Units.mSec));
                                }
                                testobj.AddTest(TR_MaxPower_Ramp);
                                // The value -1 marks a reading not yet taken; each is overwritten
                                // by the out parameters in the loop below.
                                double PDF_Before = -1;
                                double PDF_After = -1;
                                double I_before_RFO = -1;
                                double I_after_RFO = -1;
                                double Vpr_RFO = -1;
                                // Only Charge_Status packets sent after the load ramp ended count
                                // as packets sent with the foreign object present.
                                var PTharwr = qIPhase_PT_360.qIMsgs.FindAll(x => x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == MsgType.Charge_Status).ToList();
                                if (PTharwr.Count > 0)
                                {
                                    // A calibration phase with PPP after the power transfer phase
                                    // means the TPR left power transfer; otherwise the responses
                                    // within power transfer are graded.
                                    QIPhaseControl qIPhase_PTX_360_Capability = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Calibration_Phase, qIPhase_PT_360.index, 0, MsgType.PPP);
                                    if (qIPhase_PTX_360_Capability == null)
                                    {
                                        bool IsNPP = false, IsEPT = false;
                                        double V_rect_before_NAK = 0;
                                        double V_rect_after_NAK = 0;
                                        QIMsg RFO_pkt_after_pina = null;
                                        // Scans the Charge_Status packets in order, stopping at
                                        // the first End_Power_Transfer response that follows a
                                        // NAK.
                                        for (int i = 0; i < PTharwr.Count; i++)
                                        {
                                            // Sampled at 0.024 s after each packet's stop, before
                                            // its response is known; the first out value serves as
                                            // the "before" level in the drop check.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(PTharwr[i].dStopTime, 0.024, 0.003, out PDF_Before, out V_rect_before_NAK, out I_before_RFO);

                                            QIMsg Response_For_RFO = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT_360.qIMsgs, PTharwr[i], MsgDecodedEnum.XID2128);
                                            if (Response_For_RFO != null)
                                            {
                                                // The second sample is taken 0.047 s after the same
                                                // stop time, so the drop compares two points 23 ms
                                                // apart.
                                                ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(PTharwr[i].dStopTime, 0.047, 0.003, out PDF_After, out V_rect_after_NAK, out I_after_RFO);
                                                if (Response_For_RFO.msgType == MsgType.NAK)
                                                {
                                                    IsNPP = true;
                                                    // Only the first NAKed packet is kept, as the
                                                    // reference point for the later End_Power_Transfer.
                                                    if (RFO_pkt_after_pina == null) {
                                                        RFO_pkt_after_pina = PTharwr[i];
                                                    }

                                                    if (TR_PTX_THROTTLE_OCU.TestResult != TestResult.FAIL) {
                                                        // A drop of 1 V or more fails, for example 9.2 to
                                                        // 8.0 gives 1.2. Once failed, later NAKs skip this
                                                        // check, so the sub-result is added only once.
                                                        if (PDF_Before - PDF_After >= 1)
                                                        {
                                                            TR_PTX_THROTTLE_OCU.UpdateTestResult(TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_PTX_THROTTLE_OCU, Response_For_RFO.GlobalPktIndex, PTharwr[i].dStopTime + 0.024, PTharwr[i].dStopTime + 0.047, "Measured Vrectdrop is " + Math.Abs(PDF_Before - PDF_After).ToString("##.###") + "V, Limit : Vrect drop < 1V");
                                                            testobj.AddTest(TR_PTX_THROTTLE_OCU);
                                                        }
                                                        
                                                    }
                                                    // A NAKed packet cannot also count as the
                                                    // End_Power_Transfer step.
                                                    continue;
                                                }
                                                // An End_Power_Transfer response before any NAK is
                                                // ignored, and the scan continues.
                                                if (Response_For_RFO.msgType == MsgType.End_Power_Transfer && IsNPP)
                                                {
                                                    IsEPT = true;
                                                    Vpr_RFO = PTharwr[i].iMsgElements.GetMsgElement(MsgDecodedEnum.EPVAL).DecodedVal;
                                                    bool IsDectected = false;

                                                    double timegap = Math.Abs(RFO_pkt_after_pina.dStopTime - PTharwr[i].dStopTime);
                                                    // Passes as soon as End_Power_Transfer follows a
                                                    // NAK; the break leaves later packets unexamined.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_NAK_VSAFE, Response_For_RFO, "New safe power reached at " + StaticHelpers.FormatTime(Response_For_RFO.dStartTime, Units.uSec));
                                                    TR_NAK_VSAFE.UpdateTestResult(TestResult.PASS);
                                                    testobj.AddTest(TR_NAK_VSAFE);
                                                    break;
                                                }

                                            }
                                        }
                                        // With at least one NAK, VSAFE fails only if no
                                        // End_Power_Transfer followed it, and throttling passes
                                        // unless a drop already failed it. With no NAK, detection
                                        // fails.
                                        if (IsNPP)
                                        {
                                            if (!IsEPT)
                                            {
                                                TR_NAK_VSAFE.UpdateTestDesc("New safe power was not reached after NAK response");
                                                TR_NAK_VSAFE.UpdateTestResult(TestResult.FAIL);
                                                testobj.AddTest(TR_NAK_VSAFE);
                                            }
                                            if (TR_PTX_THROTTLE_OCU.TestResult != TestResult.FAIL)
                                            {
                                                TR_PTX_THROTTLE_OCU.UpdateTestResult(TestResult.PASS);
                                                TR_PTX_THROTTLE_OCU.UpdateTestDesc("During PTx power throttling, maximum TPR Vrect drop always < 1V");
                                                testobj.AddTest(TR_PTX_THROTTLE_OCU);
                                            }
                                        }
                                        else
                                        {
                                            TR_RFO_Detection.UpdateTestResult(TestResult.FAIL);
                                            TR_RFO_Detection.UpdateTestDesc("BSUT failed to detect RFO(NAK not observed after RFO insertion)");
                                            testobj.AddTest(TR_RFO_Detection);
                                        }
                                    }
                                    else
                                    {
                                            // Takes the first PPP in the calibration phase as the
                                            // point where power delivery stopped.
                                            var NAK2 = qIPhase_PTX_360_Capability.qIMsgs.Find(x => x.msgType == MsgType.PPP);
                                        double tiemegap = Math.Abs(NAK2.dStopTime - PTharwr[0].dStopTime);
                                        // Times are in seconds. For example, a first Charge_Status
                                        // stop at 12.0 and a PPP stop at 19.5 pass because 12.0 +
                                        // 8 ≥ 19.5.
                                        if((PTharwr[0].dStopTime+8)>= NAK2.dStopTime)
                                        {
                                            TR_PTx_Disconnect.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_PTx_Disconnect, NAK2.GlobalPktIndex, PTharwr[0].dStopTime, NAK2.dStopTime, "BSUT took " + StaticHelpers.FormatTime(tiemegap, Units.mSec) + " to Shutdown after Inserting RFO, Limit: 8Sec");
                                        }
                                        else
                                        {
                                            TR_PTx_Disconnect.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_PTx_Disconnect, NAK2.GlobalPktIndex, PTharwr[0].dStopTime, NAK2.dStopTime, "BSUT took "+ StaticHelpers.FormatTime(tiemegap, Units.mSec) + " to Shutdown after Inserting RFO, Limit: 8Sec");
                                        }

                                        // Only the first Charge_Status packet is used as the RFO
                                        // insertion time in this branch.
                                        testobj.AddTest(TR_PTx_Disconnect);
                                    }
                                }
                                else
                                {
                                    // Reached when no Charge_Status followed the ramp end, so no
                                    // responses exist to grade.
                                    TR_RFO_Detection.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    TR_RFO_Detection.UpdateTestDesc("BSUT detached before sending PLA packets.");
                                    testobj.AddTest(TR_RFO_Detection);
                                }
                            }
                            else
                            {
                                TR_MaxPower_Ramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                                TR_MaxPower_Ramp.UpdateTestDesc("Tester unable to ramp upto Target Load, verify setup and rerun");
                                testobj.AddTest(TR_MaxPower_Ramp);
                            }
                        }
                        else { 
                            TR_MaxPower_Ramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                            TR_MaxPower_Ramp.UpdateTestDesc("Tester unable to send ECAP packet");
                            testobj.AddTest(TR_MaxPower_Ramp);
                        }
                    }
                    else
                    {
                        TR_MaxPower_Ramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                        TR_MaxPower_Ramp.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase");
                        testobj.AddTest(TR_MaxPower_Ramp);
                    }
                }
                else
                {
                    TR_ESTABLISH_COMMUNICATION.UpdateTestResult(TestResult.INCONCLUSIVE);
                    TR_ESTABLISH_COMMUNICATION.UpdateTestDesc("BSUT failed to enter 360KHz Power Transfer Phase, verify setup and rerun");
                    testobj.AddTest(TR_ESTABLISH_COMMUNICATION);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including First or Last on empty sequences, is logged with the
                // test id; sub-results added before it remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Writeall,
                     testCase.TestId + " --> " + "ValidateSubtest()" + ex?.ToString());
            }
            return result;
        }
  
        #endregion
    }
}
