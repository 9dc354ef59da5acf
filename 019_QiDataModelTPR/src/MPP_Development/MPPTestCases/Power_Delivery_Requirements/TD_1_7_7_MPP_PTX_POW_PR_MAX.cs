/*
 * Runs one power-delivery compliance test from start to finish, first capturing traffic from the
 * tester and then grading it. ExecuteTestcase starts the tester service and configures an MPP run
 * with a fixed coil and byte list. It then prompts the operator to handle the device, waits for
 * messages and stores the captured snapshot in the validation helper list. ValidateTest grades the
 * first stored snapshot through ValidateSubtest, which walks the captured phases in order: it
 * finds negotiation, then power transfer and a stable XCE packet. From these it measures rectified
 * voltage, computes G1 and G2 as Vrect divided by the inverter voltage from Get responses, checks
 * XCEV values and the 400 load step, and adds each check as a sub-result. testCase must be
 * assigned and ExecuteTestcase must run before ValidateTest, because only ExecuteTestcase fills
 * the helper list.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_7_7_MPP_PTX_POW_PR_MAX : iTestCase
    {
        /// <summary>
        /// Shared tester communication object from GetTesterCommCfgObject(false). It owns the
        /// service lifecycle, operator prompts, captured messages and the MPP helper that both
        /// execution and validation rely on.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Assigned by the caller before either entry point runs; it supplies TestId,
        /// TestResultObject and TestCaseEnum, and ValidateSubtest also reads it for the sub-test id
        /// and exception logging.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        QiDataResultsModel.TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }



        /// <summary>
        /// Captured snapshots, one appended per selected run of ExecuteTestcase. ValidateTest only
        /// ever reads index 0, and nothing here clears the list between runs.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Fetches the comm object and starts with an empty helper list, so ValidateTest on a fresh
        /// instance takes its empty-list FAIL branch.
        /// </summary>
        public TD_1_7_7_MPP_PTX_POW_PR_MAX()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Capture stage. Stop_Service is reached whether or not the test is selected, and the
        /// returned flag is left at false; the outcome is carried by the result object.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bIsRetVal = false;
            // The service must be started before any capture calls and is paired with Stop_Service
            // under the same TestId at the end of the method.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test captures nothing, so the helper list stays empty and ValidateTest
            // will later record a FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil is used to start the run, in the PlaceDevice prompt and as the tag
                // on the stored helper, so the captured data and its label agree.
                CoilType primcoil = CoilType.NW_24_D50_10T_RHS_ITZ;

                // These six bytes are handed unchanged to startTestCase_MPP as its list argument.
                List<byte> test = new List<byte>();
                test.Add(0x28);
                test.Add(0x00);
                test.Add(0x02);
                test.Add(0x28);
                test.Add(0x00);
                test.Add(0x02);

                ObjComm.startTestCase_MPP(8, primcoil, MPP_TestCase_Phase.Ping, false, true, test, 0, 0, false, true);

                // The prompts run in this order: first a remove-or-place action naming a different
                // coil type, then placement with primcoil, and only then the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Or_PlaceDevice, CoilType.NW_34_D50_5T_RHS_BQTECH, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PlaceDevice, primcoil, true, true);

                // Blocks until the comm object reports valid messages, using 10 and 600 with the
                // current update count. The snapshot from Getupdatedmsgs is then stored under
                // subtest A9.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A9, primcoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bIsRetVal;
        }

        /// <summary>
        /// Only the first captured snapshot is graded; an empty list means no capture happened and
        /// yields a FAIL with a rerun hint.
        /// </summary>
        public bool ValidateTest()
        {

            bool bIsRetVal = false;
            //Validate the data
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubtest adds its sub-results to the test's result object; the object's
                // own TestResult is then passed back into UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return bIsRetVal;
        }

        /// <summary>
        /// Builds sub-results through a nested chain of lookups. Each missing packet or assertion
        /// records one FAIL and stops all deeper checks, so later sub-results appear only when
        /// every earlier step succeeded. Out-of-range G values give Warning, not FAIL.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bIsRetVal = false;
            try
            {
                // The second constructor argument is an id; several sub-results share the value 3.
                QITestResult testcase_powertransfer = new QITestResult("TD_1_7_7 : Verify power transfer phase", 1);
                QITestResult initialload = new QITestResult("TD_1_7_7 : Verify initial load current and voltage level", 2);
                QITestResult ri_amb_measurement = new QITestResult("TD_1_7_7 : Verify control stability", 3);
                QITestResult vrect_1 = new QITestResult("TD_1_7_7 : Verify VRECT-1", 3);
                QITestResult G1_calculation = new QITestResult("TD_1_7_7 : Calculate G1", 3);
                QITestResult stepup = new QITestResult("TD_1_7_7 : Verify Configure TPR send XCEV=0", 3);
                QITestResult loadramp = new QITestResult("TD_1_7_7 : Verify Load ramp to 400mA", 3);
                QITestResult vrect_2 = new QITestResult("TD_1_7_7 : Verify VRECT-2", 3);
                QITestResult G2_calculation = new QITestResult("TD_1_7_7 : Calculate G2", 3);
                QITestResult Vinv_calculation = new QITestResult("TD_1_7_7 : Calculate |VINV2 - VINV1|", 3);
                // Custom numeric format used for displayed values; for example 12.3456 renders as
                // "12.346".
                string format = "##.##0";

                // Locates the TPR negotiation phase in the snapshot; every later search is
                // anchored at or after it.
                QIPhaseControl negotiationPhase_ = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.TPR, 0);

                if (negotiationPhase_ != null)
                {
                    // Both assertion searches start after the first negotiation message.
                    // StartMPPEntryRequest is tried first to locate the power transfer phase, and
                    // FrequencyHopRequest is used only if that yields no phase.
                    AssersionMsg supportBegin_ = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > negotiationPhase_.qIMsgs.First().iMsgInd && x.msgType == MsgType.StartMPPEntryRequest);
                    AssersionMsg supportsss_ = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > negotiationPhase_.qIMsgs.First().iMsgInd && x.msgType == MsgType.FrequencyHopRequest);
                    QIPhaseControl powertransferPhase_ = null;
                    if (supportBegin_ != null)
                        powertransferPhase_ = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, supportBegin_, Phase_Type.Power_transfer_Phase, 0);
                    if (powertransferPhase_ == null && supportsss_ != null)
                        powertransferPhase_ = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, supportsss_, Phase_Type.Power_transfer_Phase, 0);

                    if (powertransferPhase_ != null)
                    {
                        // Searched again, now after the first power transfer message. Only
                        // StartMPPEntryRequest is accepted here, so a phase located through
                        // FrequencyHopRequest alone still ends in the missing-XCE FAIL below.
                        supportBegin_ = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.StartMPPEntryRequest && x.iMsgInd > powertransferPhase_.qIMsgs.First().iMsgInd);
                        if (supportBegin_ != null)
                        {
                            // The XCE packet taken as stable is the one the helper finds before
                            // that StartMPPEntryRequest assertion; its start time anchors the
                            // voltage measurement.
                            QIMsg msgXCE_stable = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(powertransferPhase_.qIMsgs, supportBegin_);
                            if (msgXCE_stable != null)
                            {
                                double vMeanRect = 0, vRect = 0, dStarttime = 0, Pkt_StableVal = 0, Pkt_StableDuration = 0;
                                // Returns the mean rectified voltage plus the stable window start
                                // and duration. vRect and dStarttime are not used afterwards.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgXCE_stable.dStartTime, out vMeanRect, out vRect, out dStarttime, out Pkt_StableVal, out Pkt_StableDuration);

                                double realminvoltage_ = 0;
                                double realmaxvoltage_ = 0;
                                // 15 is passed to getMinAndMaxVoltageLimit, which returns the
                                // inclusive window the mean must fall in.
                                double _8wlimit = 15;
                                ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(_8wlimit, out realminvoltage_, out realmaxvoltage_);
                                // The range check uses the unrounded mean. The rounding that
                                // follows feeds both the displayed text and the G1 ratio below.
                                initialload.UpdateTestResult(vMeanRect >= realminvoltage_ && vMeanRect <= realmaxvoltage_ ? TestResult.PASS : TestResult.FAIL);
                                vMeanRect = Math.Round((double)vMeanRect, 3);
                                // Maps the result to the XCE packet index and the time window from
                                // Pkt_StableVal to Pkt_StableVal plus duration.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(initialload, msgXCE_stable.GlobalPktIndex, Pkt_StableVal, Pkt_StableVal + Pkt_StableDuration, "Vrect target " + vMeanRect.ToString(format) + "V found at: " + StaticHelpers.FormatTime(Pkt_StableVal, Units.MILLI) + ".");
                                testobj.AddTest(initialload, true);

                                // Marked PASS as soon as a stable XCE packet exists; this
                                // sub-result fails only in the branches where that packet is
                                // missing.
                                ri_amb_measurement.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ri_amb_measurement, msgXCE_stable, "Stable XCE packet found at: " + StaticHelpers.FormatTime(msgXCE_stable.dStartTime, Units.MILLI) + ".");
                                testobj.AddTest(ri_amb_measurement, true);

                                // Any positive mean passes VRECT-1; a zero measurement fails it.
                                vrect_1.UpdateTestResult(vMeanRect > 0 ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vrect_1, msgXCE_stable.GlobalPktIndex, Pkt_StableVal, Pkt_StableVal + Pkt_StableDuration, "VRECT-1 is  " + vMeanRect.ToString(format) + "V found at: " + StaticHelpers.FormatTime(Pkt_StableVal, Units.MILLI) + ".");
                                testobj.AddTest(vrect_1, true);
                                // Five limits chosen by sub-test id: G[0] and G[1] bound G1, G[2]
                                // and G[3] bound G2, and G[4] is printed in the inverter delta
                                // description.
                                double[] G = getGRangeAndVINVLimit(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                                //Find the Get request packet
                                QIMsg getRequest_Inverter = powertransferPhase_.qIMsgs.Find(x => x.iMsgInd > msgXCE_stable.iMsgInd && x.msgType == MsgType.Get_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.NAMEDIRVALUEVAL) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.NAMEDIRVALUEVAL).DecodedVal == 2);
                                if (getRequest_Inverter != null)
                                {
                                    double VINV1 = 0;
                                    // The paired response must exist and be of type GetResponse;
                                    // otherwise G1 is recorded as FAIL and VINV1 stays 0.
                                    QIMsg resp = ObjComm.obj_MPPhelper.GetQImessageResponse(powertransferPhase_.qIMsgs, getRequest_Inverter, MsgDecodedEnum.XMITTERVRECTIFIED);
                                    if (resp != null && resp.msgType == MsgType.GetResponse)
                                    {
                                        VINV1 = resp.iMsgElements.GetMsgElement(MsgDecodedEnum.XMITTERVRECTIFIED).DecodedVal;
                                        // Example: vMeanRect 12.0 and VINV1 10.0 give G1 = 1.2,
                                        // inside the sub-test 0 window 0.910–1.742, so it passes.
                                        // A VINV1 of 0 gives Infinity or NaN, which fails both
                                        // comparisons and yields Warning.
                                        double G1 = vMeanRect / VINV1;
                                        G1_calculation.UpdateTestResult((G1 >= G[0] && G1 <= G[1]) ? TestResult.PASS : TestResult.Warning);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G1_calculation, resp, string.Format("Response for Get[PTx Inverter Voltage] packet. Measure VINV1 is {0}V. Calculated G1 is {1}, Limit [{2} - {3}]", VINV1, G1.ToString(format), G[0], G[1]));
                                        testobj.AddTest(G1_calculation, true);

                                    }
                                    else
                                    {
                                        G1_calculation.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G1_calculation, getRequest_Inverter, "Expected response for Get[PTx Inverter Voltage] packet was not found");
                                        testobj.AddTest(G1_calculation, true);
                                    }

                                    // Looks for the first ExtendedControl packet after the Get
                                    // request whose XCEV is not 0. If one is found, stepup fails;
                                    // if none is found, no stepup sub-result is added.
                                    QIMsg xcev_0 = powertransferPhase_.qIMsgs.Find(x => x.iMsgInd > getRequest_Inverter.iMsgInd && x.msgType == MsgType.ExtendedControl && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XCEV).DecodedVal != 0);
                                    if (xcev_0 != null)
                                    {
                                        stepup.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(stepup, xcev_0, " Extended control packet value not set to 0");
                                        testobj.AddTest(stepup, true);
                                    }

                                    // Searched over all assertion messages regardless of position:
                                    // the first constant-current setting of exactly 400.
                                    AssersionMsg loadUpdate = QiPktData.FWassersionMsgs.Find(x => x.eloadMode == EloadMode.CC_Mode && x.EloadValue == 400);
                                    if (loadUpdate != null)
                                    {
                                        loadramp.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(loadramp, loadUpdate, "Load configured to 400mA");
                                        testobj.AddTest(loadramp, true);
                                        // The second inverter Get request must come after the load
                                        // assertion's index, so VINV2 reflects the raised load.
                                        QIMsg getRequest_Inverter_ = powertransferPhase_.qIMsgs.Find(x => x.iMsgInd > loadUpdate.iMsgInd && x.msgType == MsgType.Get_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.NAMEDIRVALUEVAL) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.NAMEDIRVALUEVAL).DecodedVal == 2);

                                        if (getRequest_Inverter_ != null)
                                        {
                                            QIMsg resp_2 = ObjComm.obj_MPPhelper.GetQImessageResponse(powertransferPhase_.qIMsgs, getRequest_Inverter_, MsgDecodedEnum.XMITTERVRECTIFIED);
                                            if (resp_2 != null && resp_2.msgType == MsgType.GetResponse)
                                            {
                                                // The first ExtendedControl packet after the second
                                                // Get request, with any XCEV value; its start time
                                                // anchors the second rectified measurement.
                                                QIMsg xce_afterloadincreased = powertransferPhase_.qIMsgs.Find(x => x.iMsgInd > getRequest_Inverter_.iMsgInd && x.msgType == MsgType.ExtendedControl);
                                                if (xce_afterloadincreased != null)
                                                {
                                                    //Stable XCE found ,calculate Vrect and VInv 
                                                    double _VMeanRect = 0, _VRect = 0, dStarttime_ = 0, Pkt_StableVal_ = 0, Pkt_StableDuration_ = 0, _VInv = 0;
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_afterloadincreased.dStartTime, out _VMeanRect, out _VRect, out dStarttime_, out Pkt_StableVal_, out Pkt_StableDuration_);
                                                    // A mean of 0 means no stable window was measured,
                                                    // and VRECT-2 is recorded as FAIL instead of
                                                    // computing G2.
                                                    if (_VMeanRect > 0)
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vrect_2, xce_afterloadincreased.GlobalPktIndex, Pkt_StableVal_, Pkt_StableVal_ + Pkt_StableDuration_, "VRECT-2 is  " + _VMeanRect.ToString(format) + "V found at: " + StaticHelpers.FormatTime(Pkt_StableVal_, Units.MILLI) + ".");
                                                        vrect_2.UpdateTestResult(TestResult.PASS);
                                                        testobj.AddTest(vrect_2, true);

                                                        _VInv = resp_2.iMsgElements.GetMsgElement(MsgDecodedEnum.XMITTERVRECTIFIED).DecodedVal;
                                                        // Example: VRECT-2 of 8.0 and VINV2 of 10.0 give G2
                                                        // = 0.8, inside both the sub-test 0 window
                                                        // 0.749–1.508 and the sub-test 3 window 0.490–1.144,
                                                        // so it passes; outside the window it gives Warning.
                                                        double G2 = _VMeanRect / _VInv;
                                                        G2_calculation.UpdateTestResult((G2 >= G[2] && G2 <= G[3]) ? TestResult.PASS : TestResult.Warning);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G2_calculation, resp_2, string.Format("Response for Get[PTx Inverter Voltage] packet. Measure VINV2 is {0}V. Calculated G2 is {1}, Limit [{2} - {3}]", _VInv, G2.ToString(format), G[2], G[3]));
                                                        testobj.AddTest(G2_calculation, true);

                                                        // Skipped when either voltage is not positive, for
                                                        // example when the first Get response was missing
                                                        // and VINV1 stayed 0.
                                                        if (VINV1 > 0 && _VInv > 0)
                                                        {
                                                            // The pass test is the signed difference within ±0.2
                                                            // inclusive. For example, 10.0 and 10.15 differ by
                                                            // 0.15 and pass, while 10.0 and 10.3 give Warning.
                                                            // The description prints the absolute difference
                                                            // next to G[4].
                                                            Vinv_calculation.UpdateTestResult((_VInv - VINV1 >= -0.2 && _VInv - VINV1 <= 0.2) ? TestResult.PASS : TestResult.Warning);
                                                            Vinv_calculation.UpdateTestDesc(string.Format("calculated Vinverter delta |VINV2-VINV1| is {0}V, Limit[<= {1}mV]", Math.Abs(_VInv - VINV1), G[4]));
                                                            testobj.AddTest(Vinv_calculation, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        vrect_2.UpdateTestResult(TestResult.FAIL);
                                                        vrect_2.UpdateTestDesc("Unable to measure VRECT2");
                                                        testobj.AddTest(vrect_2, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // The second response existed but no ExtendedControl
                                                    // packet followed it, so no VRECT-2 window can be
                                                    // measured.
                                                    G2_calculation.UpdateTestResult(TestResult.FAIL);
                                                    G2_calculation.UpdateTestDesc("XCE packet after GetRequest[Inverter volatge] was not found,unable to VRECT-2");
                                                    testobj.AddTest(G2_calculation, true);
                                                }
                                            }
                                            else
                                            {
                                                // The second Get request was found but had no
                                                // GetResponse paired with it.
                                                G2_calculation.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G2_calculation, getRequest_Inverter_, "Expected response for Get[PTx Inverter Voltage] packet was not found");
                                                testobj.AddTest(G2_calculation, true);
                                            }

                                        }
                                        else
                                        {
                                            // The load step was found, but no inverter Get request
                                            // followed it.
                                            G2_calculation.UpdateTestResult(TestResult.FAIL);
                                            G2_calculation.UpdateTestDesc("Get[PTx Inverter Voltage] packet was not found, verify setup and rerun");
                                            testobj.AddTest(G2_calculation, true);
                                        }
                                    }
                                    else
                                    {
                                        // No 400 constant-current assertion was captured, so
                                        // neither the second measurement nor G2 is attempted.
                                        loadramp.UpdateTestResult(TestResult.FAIL);
                                        loadramp.UpdateTestDesc("Load ramp to 400mA configuration failed");
                                        testobj.AddTest(loadramp, true);
                                    }
                                }
                                else
                                {
                                    // Without the first inverter Get request, neither G1 nor any
                                    // later step is checked.
                                    G1_calculation.UpdateTestResult(TestResult.FAIL);
                                    G1_calculation.UpdateTestDesc("Get[PTx Inverter Voltage] packet was not found, verify setup and rerun");
                                    testobj.AddTest(G1_calculation, true);
                                }
                            }
                            else
                            {
                                // The StartMPPEntryRequest was found, but the helper returned no
                                // XCE packet before it.
                                ri_amb_measurement.UpdateTestResult(TestResult.FAIL);
                                ri_amb_measurement.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                                testobj.AddTest(ri_amb_measurement, true);
                            }
                        }
                        else
                        {
                            // Reported with the same text when no StartMPPEntryRequest follows the
                            // start of the power transfer phase.
                            ri_amb_measurement.UpdateTestResult(TestResult.FAIL);
                            ri_amb_measurement.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                            testobj.AddTest(ri_amb_measurement, true);
                        }
                    }
                    else
                    {
                        // Neither assertion led to a power transfer phase.
                        testcase_powertransfer.UpdateTestResult(TestResult.FAIL);
                        testcase_powertransfer.UpdateTestDesc("Power transfer phase sequence was not found. Verify setup and rerun");
                        testobj.AddTest(testcase_powertransfer, true);
                    }
                }
                else
                {
                    // No TPR negotiation phase was found, so nothing after it is checked.
                    testcase_powertransfer.UpdateTestResult(TestResult.FAIL);
                    testcase_powertransfer.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                    testobj.AddTest(testcase_powertransfer, true);
                }
            }

            catch (Exception ee)
            {
                // Any exception from the chain is logged with the TestId. Sub-results added before
                // it remain on testobj, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, testCase.TestId + " --> ValidateTest()" + ee);
            }

            return bIsRetVal;
        }

        /// <summary>
        /// Maps sub-test ids 0 to 3 to fixed limit sets. Any other id keeps five zeros, which makes
        /// both G windows exactly [0, 0], so any nonzero ratio gets a Warning.
        /// </summary>
        private double[] getGRangeAndVINVLimit(int subTestID)
        {
            double[] G = new double[5] { 0, 0, 0, 0, 0 };
            if (subTestID == 0)
            {

                // Within each set, the G1 window is listed first, then the G2 window, and finally
                // the 200 shown as the inverter delta limit.
                G = new double[5] { 0.910, 1.742, 0.749, 1.508, 200 };

            }
            else if (subTestID == 1)
            {
                G = new double[5] { 0.945, 1.781, 0.700, 1.482, 200 };

            }
            else if (subTestID == 2)
            {
                G = new double[5] { 0.938, 1.755, 0.546, 1.287, 200 };

            }
            else if (subTestID == 3)
            {
                G = new double[5] { 0.847, 1.716, 0.490, 1.144, 200 };

            }

            return G;
        }
    }
}
