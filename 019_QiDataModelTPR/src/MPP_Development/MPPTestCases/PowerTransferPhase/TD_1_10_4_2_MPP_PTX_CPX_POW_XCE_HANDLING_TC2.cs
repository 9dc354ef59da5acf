/*
 * Runs and grades an MPP power-transfer test built around XCE packets carrying the value -60.
 * ExecuteTestcase follows the same order as TC1a: start the service, and when the test is selected
 * start MPP case 2, request the two user actions, wait for messages and store the capture, then
 * stop the service. ValidateTest grades the first stored capture through ValidateSubtest.
 * ValidateSubtest finds the power-transfer phase, reads the configured delay and checks the target
 * load after the ramp-end and fixed-load assertions. It then requires at least five XCE packets of
 * -60 and, for each one, compares an RMS voltage read before the packet with one read after its
 * ACK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase;
using System.CodeDom;
using QiDataModelTPR.MPP_Development;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_10_4_2_MPP_PTX_CPX_POW_XCE_HANDLING_TC2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }

        /// <summary>
        /// Fetches the tester connection from QI_TesterCommCfg and starts with an empty capture
        /// list, so validating before executing reports a rerun.
        /// </summary>
        public TD_1_10_4_2_MPP_PTX_CPX_POW_XCE_HANDLING_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            // The service is started and stopped even when the test is not selected; in that case
            // nothing is captured.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.TX_ETSI_BASE_PRIMARY;
                ObjComm.startTestCase_MPP(2, coil, MPP_TestCase_Phase.In_PowerTransfer);
                ObjComm.Pol_UserInteractions(TestAction.MaintainPower_PowerTransfer, CoilType.RX_ETSI_BASE_SECONDARY);
                ObjComm.Pol_UserInteractions(TestAction.StartCharging_PowerTransfer, coil);
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;
            // An empty list means no capture was stored, which is reported as a rerun rather than
            // a failure.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestRerunRequired);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // Each sub-result is added only on the branch that decides it. qiTResult1 appears only
            // when the phase is missing, and the per-packet RMS results are numbered from 4
            // upward.
            QITestResult qiTResult1 = new QITestResult("TD_1_10_4_2 : Verify power transfer phase", 1);
            QITestResult qiTResult2 = new QITestResult("TD_1_10_4_2 : Verify target load", 2);
            QITestResult qiTResult3 = new QITestResult("TD_1_10_4_2 : Verify XCEV is -60", 3);
            try
            {
                #region Verify Power Transfer Phase
                // The XCE and ACK lookups below use only this phase's packets, while the delay
                // lookup and the RMS readings use the whole capture.
                QIPhaseControl pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.RP_CONTROL_ERROR_PKT);
                if (pt_phase != null)
                {
                    //Verify the Target Load
                    double ideal_dtime = 0.005;
                    // ideal_dtime starts at 0.005 s and is replaced by the ConfigTDelay field of a
                    // configuration packet found anywhere in the capture, divided by 1000; for
                    // example, a field value of 8 gives 0.008.
                    QIMsg tdelay = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.qIMsgs, MsgType.RP_CONFIGURATION_PKT, MsgDecodedEnum.ConfigTDelay);
                    if (tdelay != null)
                    {
                        QIMsgElement ele = tdelay.iMsgElements.GetMsgElement(MsgDecodedEnum.ConfigTDelay);
                        if (ele != null)
                            ideal_dtime = ele.ParamValue / 1000d;
                    }

                    // The ramp end must follow the phase's first packet, and the fixed-load
                    // assertion must follow the ramp end.
                    AssersionMsg LoadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > pt_phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.eRampEnd);
                    if (LoadRamp != null)
                    {
                        AssersionMsg FixedLoad = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.eFixedLoad && x.iMsgInd > LoadRamp.iMsgInd);
                        if (FixedLoad != null)
                        {
                            // The XCE packet before the fixed-load assertion sets the start time
                            // for the search for stable rectified values.
                            QIMsg xce_N = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pt_phase.qIMsgs, FixedLoad);
                            if (xce_N != null)
                            {
                                double ptx_avg = 0, ptx_rect_vol = 0, stableCount_rect = 0,
                                stable_timestamp = 0, stability_time = 0;
                                double mintheoretical_val = 0, max_theoretical_val = 0;

                                //Get all the values after Target Load is reached.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_N.dStartTime, out ptx_avg, out ptx_rect_vol, out stableCount_rect,
                                   out stable_timestamp, out stability_time);

                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out mintheoretical_val, out max_theoretical_val);
                                // The load counts as reached only when stableCount_rect is
                                // strictly above mintheoretical_val; otherwise a rerun is asked.
                                qiTResult2.UpdateTestResult(stableCount_rect > mintheoretical_val ? TestResult.PASS : TestResult.TestRerunRequired);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiTResult2, xce_N.GlobalPktIndex, stable_timestamp, stable_timestamp + stability_time, (qiTResult2.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + $" at {StaticHelpers.FormatTime(stable_timestamp, Units.SECONDS)}");
                            }
                            else
                            {
                                qiTResult2.UpdateTestResult(TestResult.TestRerunRequired);
                                qiTResult2.UpdateTestDesc("Tester failed to apply Target load, Verify setup and rerun");
                            }
                        }
                        // qiTResult2 is added whether or not a fixed-load assertion was found, as
                        // long as a ramp end exists.
                        testobj.AddTest(qiTResult2);

                        #region Validate 5 XCE packets with -60 value
                        // Collects every XCE after the ramp end whose decoded ChargeControlError
                        // equals -60, regardless of the fixed-load assertion. At least five are
                        // needed, and every match, not just five, is checked below.
                        List<QIMsg> xce_5 = pt_phase.qIMsgs.FindAll(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.RP_CONTROL_ERROR_PKT && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ChargeControlError).DecodedVal == -60);
                        if (xce_5.Count >= 5)
                        {
                            qiTResult3.UpdateTestResult(TestResult.PASS);
                            // The mapping spans from the first to the last matching packet's start
                            // time.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiTResult3, xce_5.First().GlobalPktIndex, xce_5.First().dStartTime, xce_5.Last().dStartTime, $"Tester sent {xce_5.Count} XCE packets with -60 value.");

                            testobj.AddTest(qiTResult3);

                            #region Verify Uro1 - Urol
                            QIMsg qimessage_response = null;
                            double diff = 0;
                            QITestResult qIRms_result = null;
                            int globalpktid = 0;

                            for (int index = 0; index < xce_5.Count; index++)
                            {
                                QIMsg qIMsg = xce_5[index];
                                // Each packet gets its own result; for example, the third -60
                                // packet is named "for 3 XCE -60" and gets number 6.
                                qIRms_result = new QITestResult($"TD_1_10_4_2 : Verify Uro1 - Uro2 for {index + 1} XCE -60", index + 4);
                                // First RMS reading, reported in the texts below as taken before
                                // the XCE packet; if it is missing, this packet's result becomes a
                                // rerun.
                                var rms_v = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, qIMsg, 0.016, 0.001, true);
                                if (rms_v != null)
                                {
                                    // The second voltage is measured only when the response is an
                                    // ACK; any other response, or no response, asks for a rerun.
                                    qimessage_response = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, qIMsg, MsgDecodedEnum.ChargeStatus);
                                    if (qimessage_response != null && qimessage_response.msgType == MsgType.ACK_RESPONSE_PACKET)
                                    {
                                        globalpktid = qimessage_response.iMsgInd;

                                        //Calculate the res uro1 response value
                                        var rms_ = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, qIMsg, 0.021 + ideal_dtime, 0.0005, false);
                                        // rms_ is read at an offset of 0.021 plus ideal_dtime from
                                        // the XCE packet; with the default 0.005 that offset is
                                        // 0.026, and with a configured 0.008 it is 0.029.
                                        if (rms_ != null)
                                        {
                                            double rms_v_Val = rms_v.rmsVoltage;
                                            double rms__Val = rms_.rmsVoltage;
                                            // The difference is rounded to three decimals and
                                            // passes at 100 or less. For example, 1250.4 against
                                            // 1180.1 gives 70.3 and passes, while 120.0004 rounds
                                            // to 120 and fails.
                                            diff = Math.Round(Math.Abs(rms_v_Val - rms__Val), 3);

                                            qIRms_result.UpdateTestResult(diff <= 100 ? TestResult.PASS : TestResult.FAIL);
                                            // The "##.###" format prints an empty string for zero,
                                            // so a zero difference is written out as "0".
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qIRms_result, qIMsg.GlobalPktIndex, rms_v.dStopTime, rms_.dStartTime, "Measured Uro1- Uro2 is " + $"{(diff != 0 ? diff.ToString("##.###") : "0")}mV, Limit [≤ 100 mV(rms)].");

                                            globalpktid = rms_.iMsgInd;
                                        }
                                        else
                                        {
                                            // The time shown is the XCE packet's stop time plus
                                            // the same offset used for rms_.
                                            qIRms_result.UpdateTestDesc($"RMS data was not found at {StaticHelpers.FormatTime(qIMsg.dStopTime + (0.021 + ideal_dtime), Units.SECONDS)} after  XCE response packet");
                                            qIRms_result.UpdateTestResult(TestResult.TestRerunRequired);
                                        }
                                    }
                                    else if (qimessage_response != null && qimessage_response.msgType != MsgType.ACK_RESPONSE_PACKET)
                                    {
                                        globalpktid = qimessage_response.iMsgInd;
                                        // A non-ACK reply is mapped at the response packet itself.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qIRms_result, qimessage_response, $"ACK response is not observed for XCE -60 at {StaticHelpers.FormatTime(qimessage_response.dStartTime, Units.MILLI)}.");
                                        qIRms_result.UpdateTestResult(TestResult.TestRerunRequired);
                                    }
                                    else if (qimessage_response == null)
                                    {
                                        // With no response, the result is mapped at the XCE
                                        // packet.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qIRms_result, qIMsg, $"BSUT did not respond to XCEV -60 at {StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI)}.");
                                        qIRms_result.UpdateTestResult(TestResult.TestRerunRequired);
                                    }
                                }
                                else
                                {
                                    if (index - 1 >= 0)
                                        globalpktid = qIMsg.iMsgInd;

                                    qIRms_result.UpdateTestDesc("RMS data was not found before XCE packet");
                                    qIRms_result.UpdateTestResult(TestResult.TestRerunRequired);
                                }
                                testobj.AddTest(qIRms_result);
                            }
                            #endregion
                        }
                        else
                        {
                            // With fewer than five -60 packets, no per-packet RMS results are
                            // produced.
                            qiTResult3.UpdateTestResult(TestResult.TestRerunRequired);
                            qiTResult3.UpdateTestDesc("Tester did not send 5 XCE packets with -60 as value, verify setup and rerun.");
                            testobj.AddTest(qiTResult3);
                        }
                        #endregion
                    }
                    else
                    {
                        // Without a ramp end, neither the -60 packet check nor the RMS comparisons
                        // run.
                        qiTResult2.UpdateTestResult(TestResult.TestRerunRequired);
                        qiTResult2.UpdateTestDesc("Target load was not applied, verify setup and rerun.");
                        testobj.AddTest(qiTResult2);
                    }
                }
                else
                {
                    // Without a power-transfer phase, no other sub-result is produced.
                    qiTResult1.UpdateTestResult(TestResult.TestRerunRequired);
                    qiTResult1.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(qiTResult1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception ends grading. Sub-results already added stay in testobj, and the
                // error goes only to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> ValidateSubtest(){ex}");
            }

            return result;
        }
    }
}
