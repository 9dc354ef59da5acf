/*
 * Runs a power-transfer convergence compliance case and judges the captured traffic under one of
 * three load conditions. ExecuteTestcase sends the setup command, waits for a phase change and
 * stores the captured messages in qIvalidationhelpers. ValidateTest then passes the first stored
 * helper to ValidateSubTest. ValidateSubTest checks the two ping assertions, the negotiated load,
 * control stabilisation, ITPT_Max, |XCEV|stable, PDelta and the negotiated-power outcome, in that
 * order. Each check writes its own sub-result, and all five are merged into the main result at the
 * end. set_target_nlp must run first because it sets the condition letter used in later
 * descriptions.
 */
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

using WelvoTra.MPP_Development;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    internal class MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE : TCExecutionAbstract
    {
        /// <summary>
        /// Fraction of the negotiated power used as the load target. ValidateSubTest overwrites it
        /// from the test enum on every run, so the initial 1 is never used for judging.
        /// </summary>
        double TragetLoadPrect = 1;
        /// <summary>
        /// Ping assertions copied from the captured parameters in ValidateSubTest and passed to
        /// CheckForAssertionStatus.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Condition letter (A, B or C) shown in the PDelta and ITPT_Max descriptions. It keeps its
        /// previous value when set_target_nlp meets an unlisted enum.
        /// </summary>
        string condition = "A";
        public MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE()
        {
            // Gets the shared tester communication object that every capture and helper call below
            // goes through.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty, so ValidateTest reports an incomplete judgement unless ExecuteTestcase
            // adds a capture.
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Sets the multiple-condition flag on MPP_Helper as soon as the case is constructed,
            // before any execution.
            MPP_Helper.isMultipleCondition = true;
        }
        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is stopped again further down whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Coil_A11_Coil;
                // The wait grows with the number of selected cases. With three cases selected, the
                // timeout is three times the per-case constant.
                int expectedTimeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                // Sends the setup command for the active power-transfer-level phase, tagged with
                // the current sub-test id.
                ObjComm.startTestCase_MPP((byte)CGMsgId.CG_TestCaseSetup, subTestNumberExt: MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPL_ActPwrTransferLevel, true);
                // Blocks until a TestPhaseChange message arrives or the timeout runs out. An empty
                // status message is given as the expected status.
                ObjComm.waitforvalidMsgs((int)FMMsgId.TestPhaseChange, expectedTimeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stores the updated messages as a single capture with the default sub-test and
                // the A11 coil, so only one helper is normally present.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only the first capture is judged, even if more were added.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest writes the merged verdict into TestResultObject, and the next
                // line re-applies that same verdict.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Note: result will be updated inside
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture was stored, so no judgement is possible.
                testCase.TestResultObject.UpdateTestResult(TestResult.JudgementIncomplete);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Also sets condition. An unknown enum gives -1, which makes the target load negative.
            TragetLoadPrect = set_target_nlp(testCase.TestCaseEnum);
            bool retVal = false;
            // Negotiated power is capped at 15. For example, a maximum of 20 gives 15, and
            // condition B (0.5) then gives a target of 7.5.
            int negPow = Math.Min(15, QIHelper.maxPower_MPTPT);
            double targetNLP = TragetLoadPrect * negPow;
            int StInd = 0;
            // Falls back to 0 when the capture or its parameters are missing.
            int stop_ind = QiPktData?.tcParams?.TestStopInd ?? 0;
            // Sub-results are numbered 1 to 5 in reporting order, so itest_7 is step 4 and itest_6
            // is step 5.
            QITestResult itest_XCEStable = new QITestResult("Verify control stabilises", 1);
            QITestResult itest_4 = new QITestResult("Verify |XCEV|stable", 2);
            QITestResult itest_5 = new QITestResult("Verify PDelta", 3);
            QITestResult itest_7 = new QITestResult("Verify ITPT_Max", 4);
            QITestResult itest_6 = new QITestResult("Verify Negotiable load power", 5);

            try

            {
                if (QiPktData != null)
                {
                    //Before checking stabilizing contorl check assertions are sent to PRx
                    //128kHz and 360kHz assertion check
                    if (QiPktData.tcParams != null)
                    {
                        //After PTx sends the packet, assertion will be sent:
                        _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                        _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                        // StInd is shared by reference across both assertion checks and the load
                        // check, so each call starts from the index the previous helper left.
                        bool isValidReceived = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest_XCEStable, _128kHzAssertion, ref StInd, "128kHz");
                        if (!isValidReceived)
                        {
                            // Returning here still runs the finally block, so the partly filled
                            // sub-results are merged.
                            return retVal;
                        }

                        isValidReceived = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest_XCEStable, _360kHzAssertion, ref StInd, "360kHz");
                        if (!isValidReceived)
                        {
                            return retVal;
                        }

                        // Keeps the index from before the load check, because StInd is moved on
                        // below. This copy marks the start of the ITPT_Max window.
                        int stInd = StInd;
                        // Walks the messages from StInd to the stop index, checking the negotiated
                        // load against targetNLP, and reports whether the target was reached.
                        ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref StInd, stop_ind, QiPktData.allmgs, targetNLP, negPow, itest_XCEStable, out bool isNegoLoadReached, true, true);
                        if (isNegoLoadReached)
                        {
                            // Returns -1 when control does not stabilise. The stabilisation
                            // assertion is returned through the out parameter for the
                            // negotiated-power check.
                            int endInd = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, QiPktData.allmgs, itest_XCEStable, out AssersionMsg xceStableAssertion, stop_ind, -1, false);
                            // ITPT_Max, |XCEV|stable and PDelta are judged only after
                            // stabilisation. The negotiated-power check below runs either way.
                            if (endInd != -1)
                            {
                                StInd = endInd;
                                // ITPT_Max is measured from before the load check up to
                                // stabilisation. The next two checks use the span from
                                // stabilisation to the stop index.
                                verify_rms_current(itest_7, QiPktData, stInd, StInd);
                                VerifyMaxXCEVStableVal(itest_4, QiPktData, StInd, stop_ind);
                                verify_Pdelta(itest_5, QiPktData, StInd, stop_ind, targetNLP);
                            }
                            verifyNegPowerLoad(QiPktData, itest_6, xceStableAssertion);
                        }
                    }
                    else
                    {
                        // Without captured parameters neither ping assertion can be checked, so
                        // the main result is marked incomplete.
                        testCase.TestResultObject.UpdateTestResult(TestResult.JudgementIncomplete);

                        testCase.TestResultObject.UpdateTestDesc("Couldn't capture the Ping Detected Assertions for 128kHz and 360kHz");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. The finally block still merges whatever
                // sub-results were reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> ValidateTest(){ex}");
            }
            finally
            {
                // Merges the five sub-results into the main result in their numbered order.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest_XCEStable, itest_4, itest_5, itest_7, itest_6 });
            }
            return retVal;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        /// <summary>
        /// Maps the A, B and C variants (and their 2 versions) to 0.25, 0.5 and 1 of the negotiated
        /// power. It returns -1 and notes the problem in the description when no case matches.
        /// </summary>
        private double set_target_nlp(ComplianceTestEnum testEnum)
        {
            bool isUpdated = false;
            double targetPrect = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE_A:
                case ComplianceTestEnum.MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE_A2:
                    condition = "A";
                    targetPrect = 0.25;
                    isUpdated = true;
                    break;
                case ComplianceTestEnum.MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE_B:
                case ComplianceTestEnum.MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE_B2:
                    condition = "B";
                    targetPrect = 0.5;
                    isUpdated = true;
                    break;
                case ComplianceTestEnum.MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE_C:
                case ComplianceTestEnum.MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE_C2:
                    condition = "C";
                    targetPrect = 1;
                    isUpdated = true;
                    break;
            }
            if (!isUpdated)
            {
                testCase.TestResultObject.UpdateTestDesc("Target power load value is not updated");
            }
            return targetPrect;
        }

        /// <summary>
        /// A halt assertion takes priority. With no halt and no stabilisation assertion, itest_6 is
        /// left as it was.
        /// </summary>
        private void verifyNegPowerLoad(QIvalidationhelper QiPktData, QITestResult itest_6, AssersionMsg XCEStable)
        {
            if (QiPktData.tcParams.TestHaltAssertion != null)
            {
                AssertionMsgElement aie_0 = ObjComm.obj_MPPhelper.GetAssertionDecodedElement(QiPktData.tcParams.TestHaltAssertion.assertionMsgElements, MsgDecodedEnum.NegotaitedPower);
                // A NegotiatedPower element with ParamValue 1 in the halt assertion means the
                // receiver did not reach the negotiated power.
                if (aie_0 != null && aie_0.ParamValue == 1)
                {
                    itest_6.UpdateTestDesc(String.Format("[{0}]:PRx failed to reach the negotiated power", TestDescriptionStatus.FAIL));
                    itest_6.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    // Any other halt cause is reported as incomplete. When the element is missing,
                    // the cause text is empty.
                    itest_6.UpdateTestDesc(String.Format("[{0}]:Test halted due to {1}", TestDescriptionStatus.INC, aie_0?.ElementDes));
                    itest_6.UpdateTestResult(TestResult.JudgementIncomplete);
                }

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_6, QiPktData.tcParams.TestHaltAssertion, "");
            }
            else
            {
                if (XCEStable != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_6, XCEStable, "PRx reached the negotiated power");
                    itest_6.UpdateTestResult(TestResult.PASS);
                }
            }
        }

        /// <summary>
        /// Compares the first FSK power-loss-accounting power level between StInd and SpInd with
        /// p_exp, the target load.
        /// </summary>
        private void verify_Pdelta(QITestResult itest, QIvalidationhelper QiPktData, int StInd, int SpInd, double p_exp)
        {
            try
            {
                QIMsg Mppla_qiMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Power_Loss_Accounting, MsgDecodedEnum.PowerLevel, out QIMsgElement qIMsgElement, StInd, SpInd, false, MsgCategory.FSK);
                if (Mppla_qiMsg != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, Mppla_qiMsg, "Received PLA packet at " + StaticHelpers.FormatTime(Mppla_qiMsg.dStartTime, Units.SECONDS));
                    double p_ach = qIMsgElement.DecodedVal;
                    // Example: a target of 7.5 W gives a 0.75 W range, and a reported 7.0 W gives
                    // a difference of 0.5 W, which passes. The comparison is strict, so a
                    // difference equal to the range fails.
                    double p_diff = Math.Abs(p_ach - p_exp);
                    double errRange = 0.1 * p_exp;

                    string failString = "";
                    // The difference is recorded as a measurement whether the check passes or
                    // fails.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PDelta, Mppla_qiMsg.dStartTime, p_diff, Measurement_Unit.Power, Measurement_Unit_Prefix.Raw));
                    if (p_diff < errRange)
                    {
                        itest.UpdateTestResult(TestResult.PASS);

                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.FAIL);

                        failString = "[FAIL]:";
                    }
                    itest.UpdateTestDesc($"{failString}Expected range: PDelta < 0.1 * Pexpected \nMeasured values PDelta: {p_diff}W" +
                        $" \n0.1 * Pexpected: {errRange}W \nPexpected: {p_exp}W PPlax_{condition}:{p_ach}W");
                }
                else
                {
                    itest.UpdateTestResult(TestResult.JudgementIncomplete);
                    itest.UpdateTestDesc("[INC]:PLA packet cannot be found. Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> verify_Pdelta(){ex}");
            }
        }

        private void VerifyMaxXCEVStableVal(QITestResult itest, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            try
            {
                // Keeps Extended_Control_Error messages strictly after the stabilisation index.
                List<QIMsg> xceVals = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > stInd && x.msgType == MsgType.Extended_Control_Error) ?? new List<QIMsg>();

                // The helper checks runs of 5 consecutive XCE values and returns the largest
                // absolute value. If it reports failure, the sub-result is left to the helper.
                bool isValidReceived = ObjComm.obj_MPPhelper.GetMaxAbsValueOfConsecutiveXCE(xceVals, 5, itest, out double maxAbsXCEV, out double xceValue);
                if (isValidReceived)
                {
                    // The measurement is stamped with the time of the first XCE message after the
                    // start index.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MaxXCE, xceVals.FirstOrDefault().dStartTime, maxAbsXCEV, Measurement_Unit.Unitless, Measurement_Unit_Prefix.Raw));
                    string failString = "";
                    // The limit is inclusive, so a maximum |XCE| of exactly 1 passes.
                    if (maxAbsXCEV <= 1)
                    {
                        itest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.FAIL);
                        failString = "[FAIL]:";
                    }
                    itest.UpdateTestDesc($"{failString}Expected range: |XCEV|stable <= 1 \nObtained |XCEV|stable: {maxAbsXCEV}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> VerifyMaxXCEVStableVal(){ex}");
            }
        }

        private void verify_rms_current(QITestResult itest, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            try
            {
                // Try to get the ITPT_Max value using MPLA_AC_DC_Current_Assertion message
                bool isMPLACurrAssertion = true;
                // The local flag is set to true, so the assertion-based route is taken and the
                // method returns before the ADC route.
                if (isMPLACurrAssertion)
                {
                    ITPTMaxValUsingMPLAAssertion(itest, QiPktData, stInd, stop_index);
                    return;
                }

                ITPTMAxValUsingADCCurrent(itest, QiPktData, stInd, stop_index);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> verify_rms_current(){ex}");
            }
        }

        #region Verify ITPT_MAX
        /// <summary>
        /// Uses current assertions strictly between the two indices and keeps the one with the
        /// highest decoded RMS current.
        /// </summary>
        private void ITPTMaxValUsingMPLAAssertion(QITestResult itest, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            // Find all MPLA_AC_DC_Current_Assertion
            double max = 0.0;
            List<AssersionMsg> assertions = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > stInd && x.iMsgInd < stop_index && x.msgType == MsgType.MPLA_AC_DC_Current_Assertion);
            if (assertions != null && assertions.Count > 0)
            {
                AssersionMsg maxAssertionPkt = assertions[0];

                for (int c = 0; c < assertions.Count; c++)
                {
                    AssersionMsg each_assertion = assertions[c];
                    AssertionMsgElement aie_rmscurr = ObjComm.obj_MPPhelper.GetAssertionDecodedElement(each_assertion.assertionMsgElements, MsgDecodedEnum.RMSCurrentValue);

                    if (aie_rmscurr != null)
                    {
                        double curr = aie_rmscurr.DecodedVal;

                        // Example: currents 2.1, 3.0 and 2.8 give a maximum of 3.0 from the second
                        // assertion, which then passes the 3.5 A limit. On a tie the earlier
                        // packet is kept.
                        if (curr > max)
                        {
                            max = curr;
                            maxAssertionPkt = each_assertion;
                        }
                    }
                }

                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ITPT_Max, maxAssertionPkt.dStartTime, max, Measurement_Unit.Current, Measurement_Unit_Prefix.Raw));

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, maxAssertionPkt, "");

                itest.UpdateTestDesc($"Measured ITPT_Max value: {max}A at {maxAssertionPkt.dStartTime}" + "s");

                // The limit check runs after the mapping and the description, and sets the pass or
                // fail result.
                ValITPTMaxVal(itest, max);
            }
            else
            {
                itest.UpdateTestResult(TestResult.JudgementIncomplete);
                itest.UpdateTestDesc("[INC]:Couldn't capture MPLA_AC_DC_Current assertion message");
            }
        }

        private void ITPTMAxValUsingADCCurrent(QITestResult itest, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            // stInd and stop_index are used as positions in allmgs here, not as message ids.
            iMsg startPkt = QiPktData.allmgs[stInd];
            iMsg stopPkt = QiPktData.allmgs[stop_index];

            if (startPkt != null && stopPkt != null)
            {
                Dictionary<int, double> rmsValues_currents = new Dictionary<int, double>();

                // Collects ASK-category messages strictly between the two boundary packets. Each
                // one gives one RMS sample, keyed by its message index.
                List<QIMsg> moduleOutputs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > startPkt.iMsgInd && x.iMsgInd < stopPkt.iMsgInd && x.msgCategory == MsgCategory.Ask);
                if (moduleOutputs != null && moduleOutputs.Count > 0)
                {
                    for (int moInd = 0; moInd < moduleOutputs.Count; moInd++)
                    {
                        QIMsg currQiMsg_ask = moduleOutputs[moInd];
                        GetRMSCurrValForGvnPkt(itest, ref rmsValues_currents, currQiMsg_ask);
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc($"[FAIL]:ASK packets are not found between {startPkt.dStartTime}s and {stopPkt.dStartTime}s");
                }

                // Runs even after a failed search. An empty dictionary then leads to a fail for
                // missing current data.
                ValMaxCurrVal(itest, QiPktData, startPkt, stopPkt, rmsValues_currents);
            }
            else
            {
                itest.UpdateTestResult(TestResult.JudgementIncomplete);
                itest.UpdateTestDesc("[INC]:Start and stop interval to capture ITPT_Max is not defined");
            }
        }

        /// <summary>
        /// Reads current samples for a window before the packet and stores their RMS value under
        /// the packet's message index. A missing read marks the sub-result incomplete.
        /// </summary>
        private void GetRMSCurrValForGvnPkt(QITestResult itest, ref Dictionary<int, double> rmsValues, QIMsg currQiMsg)
        {
            try
            {
                // The window opens 3 ms before the packet start and lasts 1 ms. A packet at 2.500
                // s reads from 2.497 s to 2.498 s.
                double start = currQiMsg.dStartTime - 0.003;
                double interval = 0.001;
                //Get Curr samples b/w pkt time to calculate rms value for a gvn interval:
                (List<double> Currvalues, bool IsFullSetRead) = FWAppObj.FWHost.RTDataManager.GetListOfValForGvnInterval(3, start, interval);

                if (Currvalues != null && Currvalues.Count > 0)
                {
                    // Partial reads are only logged, and the RMS is still computed from whatever
                    // samples came back.
                    if (!IsFullSetRead)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"Found partial " + $"sample data between {start} and {start + interval}");

                    string currValues = String.Join(",", Currvalues);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId}" + $"Current(I) sample values received:{currValues} between {start} and {start + interval}");
                    //Calulate the rms value for 1ms window:
                    double rmsValue = ObjComm.obj_MPPhelper.getRMSValue(Currvalues);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"RMS value:{rmsValue}");
                    // Dictionary.Add throws on a repeated message index. Such an exception is
                    // caught below and only logged.
                    rmsValues.Add(currQiMsg.iMsgInd, rmsValue);
                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, currQiMsg, "[INC]:Couldn't capture current (rms over 1 ms window) at " + StaticHelpers.FormatTime(currQiMsg.dStartTime, Units.SECONDS));
                    itest.UpdateTestResult(TestResult.JudgementIncomplete);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> GetRMSCurrValForGvnPkt(){ex}");
            }
        }

        private void ValMaxCurrVal(QITestResult itest, QIvalidationhelper QiPktData, iMsg startPkt, iMsg stopPkt, Dictionary<int, double> rmsValues)
        {
            // Find the max among the rmsvalues and validate the max value
            try
            {
                if (rmsValues.Count > 0)
                {
                    // Get the key of max value:
                    int maxbyKey = rmsValues.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
                    double maxValue = rmsValues[maxbyKey];

                    // Looks up the message by its iMsgInd in allmgs, which relies on that index
                    // matching its position in the list and on the entry being a QIMsg.
                    QIMsg resQiMsg = (QIMsg)QiPktData.allmgs[maxbyKey];
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, resQiMsg, $"Obtained ITPT_Max value:{maxValue}A" + $" at {resQiMsg.dStartTime}s" + $" between {startPkt.dStartTime}s and {stopPkt.dStartTime}s ");

                    ValITPTMaxVal(itest, maxValue);
                }
                else
                {
                    itest.UpdateTestDesc("[FAIL]:Couldn't capture current (rms over 1 ms window) bewteen " + $"{startPkt.dStartTime}s and {stopPkt.dStartTime}s");
                    itest.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> GetRMSCurrValForGvnPkt(){ex}");
            }
        }

        /// <summary>
        /// The limit is strict: 3.49 A passes and 3.5 A fails. The condition letter is shown in the
        /// limit text.
        /// </summary>
        private void ValITPTMaxVal(QITestResult itest, double max)
        {
            if (max < 3.5)
            {
                itest.UpdateTestResult(TestResult.PASS);
                itest.UpdateTestDesc("ITPT_Max value is within the limit [ITPT_Max_" + condition + " < 3.5 A]");
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("[FAIL]:ITPT_Max value is not within the limit [ITPT_Max_" + condition + " < 3.5 A]");
            }
        }
        #endregion





    }

}
