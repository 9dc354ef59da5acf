/*
 * Runs a dither frequency deviation check on an MP_A13 coil. ExecuteTestcase starts the service
 * and the test case, swaps the MP_A1 coil for MP_A13, waits for messages and stores them as a
 * validation helper in qIvalidationhelpers. ValidateTest later passes the first stored helper to
 * ValidateSubTest, which walks from the negotiation phase to the power transfer phase, then to an
 * ideal power transfer assertion, and then to a Dither message after it.
 * GetFreqValueWithoutGlitch_TottimePeriodApproach cleans that message's period list by trying
 * Get128Or360GlitchFreq with a series of tolerance pairs, falling back to the first 16 periods.
 * The cleaned periods give Ftol, ΔFmax and ΔFmin, and each is checked against its own limit.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_DITHER_FREQ_DEVIATION : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
           
        }
        public override bool PreValidationCheck()
        {           
            return true;
        }
        /// <summary>
        /// Messages are captured only when the test case is selected, but Stop_Service runs either
        /// way, so every Start_Service here is matched by a stop. The stored helper is tagged
        /// Main_test with the coil that was placed.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.MP_A13;
                ObjComm.startTestCase_MPP(6, coilType, MPP_TestCase_Phase.MPP_TestCase_Standard);

                #region check for 2 alignement forward tp power transfer, i.e No localize need for this instance.
                // The MP_A1 coil is taken off before MP_A13 is placed, so the captured traffic
                // follows the MP_A13 placement.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.MP_A1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_ON, coilType);
                #endregion

                // require number of messages require to validate test case.               
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Getupdatedmsgs is read only after waitforvalidMsgs returns, so the helper holds
                // whatever had been captured by then.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main_test, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }
        

        /// <summary>
        /// Only the first stored helper is validated. When no helper exists, for example because
        /// the test was not selected, the whole test is marked Unable_To_Test.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bResult = false;
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result that the sub-results left on the test result
                // object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Unable_To_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bResult;
        }

        /// <summary>
        /// Each step in the chain must find its message before the next one runs. A miss adds one
        /// Unable_To_Test sub-result and ends validation there, so at most the stability and
        /// frequency sub-results both appear.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            try
            {
                QITestResult Phase_Verification = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase"), 1);
                QITestResult control_Stability_Verification = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability"), 3);
                QITestResult frequency_Verification = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify frequency parameters"), 4);

                // FindLast picks the latest negotiation phase when the capture holds more than
                // one.
                QIPhaseControl qIPhase_Neg = QiPktData.QIPhaseControl.FindLast((x => (x.PhaseType == Phase_Type.Negotiation_phase)));
                if (qIPhase_Neg != null)
                {
                    // The power transfer phase is searched from that negotiation phase's index and
                    // must contain a forward active message.
                    QIPhaseControl qIPhase_PTX = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase_Neg.index, 0, MsgType.QI_MSG_FORWARD_ACTIVE, 0);
                    if (qIPhase_PTX != null)
                    {
                        // verify pwr Stability...
                        AssersionMsg XCE_Ideal_assertion = QiPktData.FWassersionMsgs.Find((x => ((x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd) && (x.msgType == MsgType.QI_ASSERTION_IDEAL_POWER_TRANSFER))));
                        // The ideal assertion is searched after the negotiation phase's first
                        // message, not after the power transfer phase. Finding one passes the
                        // stability sub-result before any frequency data is examined.
                        if (XCE_Ideal_assertion != null)
                        {
                            control_Stability_Verification.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(control_Stability_Verification, XCE_Ideal_assertion, "Power stabilized at " + XCE_Ideal_assertion.dStartTime.FormatTime());
                            //verify Fop DTM parameters...

                            testobj.AddTest(control_Stability_Verification, true);

                            // Takes the first Dither message after the ideal assertion whose
                            // description lacks "Depth" and that carries at least one period. The
                            // length check below then rejects short lists.
                            AssersionMsg msgFrequencyValues = QiPktData.FWassersionMsgs.Find((x => (x.msgType == MsgType.Dither && x.iMsgInd > XCE_Ideal_assertion.iMsgInd && !x.MsgDesc.Contains("Depth") && x.Fop_Tperiod.Count > 0)));                            
                            // More than 16 periods are needed because the glitch filter and its
                            // fallback both work on 16-sample windows and return nothing for 16.
                            if (msgFrequencyValues != null && msgFrequencyValues.Fop_Tperiod.Count > 16)
                            {
                                // The mapping to the Fop packet is attached before the three
                                // checks set results on the same sub-result.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(frequency_Verification, msgFrequencyValues, "Fop packet at " + msgFrequencyValues.dStartTime.FormatTime() + ".");

                                // With more than 16 periods the filter or its fallback always
                                // returns a non-empty list.
                                List<int> totPeriodList = GetFreqValueWithoutGlitch_TottimePeriodApproach(msgFrequencyValues.Fop_Tperiod);

                                // 2777.777… equals 1,000,000 / 360, so Ftol is zero when the
                                // average period equals it. For example, an average of 2780 gives
                                // 2777.778 / 2780 − 1 ≈ −0.00080, which is within 0.0015.
                                double dNominalfreq = 2777.777777777778;
                                double dFtol = (dNominalfreq / totPeriodList.Average()) -  1;
                                double dmaxTotPeriod = totPeriodList.Max();
                                double dminTotPeriod = totPeriodList.Min();
                                // ΔFmax comes from the shortest period and ΔFmin from the longest,
                                // so ΔFmin is never above ΔFmax. For example, a minimum of 2770
                                // gives 1,000,000 / 2770 − 360 ≈ 1.011.
                                double dDeltaFmax = (1 / (dminTotPeriod) * 1000000) - 360;
                                double dDeltaFmin = (1 / (dmaxTotPeriod) * 1000000) - 360;

                                // The absolute value bounds Ftol on both sides. A measurement is
                                // recorded only when the check passes.
                                if (Math.Abs(dFtol) <= 0.0015)
                                {
                                    frequency_Verification.UpdateTestResult(TestResult.PASS);
                                    frequency_Verification.UpdateTestDescWithoutDecimalRounding("Measured Ftol is " + dFtol.ToString("0.00000") + " and it is with in limit [<= 0.0015].");
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Dither_Frequency_Deviation, msgFrequencyValues.dStartTime.ToString(), dFtol, Measurement_Unit.FREQUENCY, Measurement_Unit_Prefix.None));
                                }
                                else
                                {
                                    frequency_Verification.UpdateTestResult(TestResult.FAIL);
                                    frequency_Verification.UpdateTestDescWithoutDecimalRounding("Measured Ftol is " + dFtol.ToString("0.00000") + " and it is not in range [<= 0.0015]. Verify setup and rerun.");
                                }

                                // The rounded value is used only in the description; the limit
                                // test below uses the unrounded value.
                                var dDeltaFmaxTemp = Math.Round(dDeltaFmax, 3);
                                // All three checks call UpdateTestResult on the same sub-result,
                                // so QITestResult decides how a pass and a fail together combine.
                                if (dDeltaFmax < 10)
                                {
                                    frequency_Verification.UpdateTestResult(TestResult.PASS);
                                    frequency_Verification.UpdateTestDesc(string.Format("Measured ΔFmax is {0}kHz and it is with in limit [< 10kHz].", dDeltaFmaxTemp));
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Dither_Frequency_Max, msgFrequencyValues.dStartTime.ToString(), dDeltaFmax, Measurement_Unit.HERTZ, Measurement_Unit_Prefix.KILO));
                                }
                                else
                                {
                                    frequency_Verification.UpdateTestResult(TestResult.FAIL);
                                    frequency_Verification.UpdateTestDesc(string.Format("Measured ΔFmax is {0}kHz and it is not in range [< 10kHz]. Verify setup and rerun.", dDeltaFmaxTemp));
                                }

                                var dDeltaFminTemp = Math.Round(dDeltaFmin, 3);
                                if (dDeltaFmin > -10)
                                {
                                    frequency_Verification.UpdateTestResult(TestResult.PASS);
                                    frequency_Verification.UpdateTestDesc(string.Format("Measured ΔFmin is {0}kHz and it is with in limit [> -10kHz].", dDeltaFminTemp));
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Dither_Frequency_Min, msgFrequencyValues.dStartTime.ToString(), dDeltaFmin, Measurement_Unit.HERTZ, Measurement_Unit_Prefix.KILO));
                                }
                                else
                                {
                                    frequency_Verification.UpdateTestResult(TestResult.FAIL);
                                    frequency_Verification.UpdateTestDesc(string.Format("Measured ΔFmin is {0}kHz and it is not in range[> -10kHz]. Verify setup and rerun.", dDeltaFminTemp));

                                }

                                // The frequency sub-result is added once, after all three checks
                                // have written to it.
                                testobj.AddTest(frequency_Verification, true);

                            }
                            else
                            {
                                // Also reached when no Dither message after the ideal assertion
                                // meets the filter.
                                frequency_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                                frequency_Verification.UpdateTestDesc("Frequency data was not found. Verify setup and rerun.");
                                testobj.AddTest(frequency_Verification, true);
                            }


                        }
                        else
                        {
                            control_Stability_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                            control_Stability_Verification.UpdateTestDesc("Power transfer not stabilized. Verify setup and rerun.");
                            testobj.AddTest(control_Stability_Verification, true);
                        }
                    }
                    else
                    {
                        Phase_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                        Phase_Verification.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                        testobj.AddTest(Phase_Verification, true);
                    }
                }
                else
                {
                    Phase_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                    Phase_Verification.UpdateTestDesc("Expected negotiation phase was not found. Verify setup and rerun");
                    testobj.AddTest(Phase_Verification, true);
                }

            }
            catch (Exception ex)
            {
                // Sub-results added before the exception stay on testobj; the method still returns
                // bResult.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bResult;
        }



        /// <summary>
        /// Returns an empty list for 16 or fewer periods. Otherwise it tries Get128Or360GlitchFreq
        /// with the tolerance pairs in the listed order and keeps the first non-empty result. The
        /// order of the attempts, not the size of each tolerance, decides which result is used.
        /// </summary>
        public  List<int> GetFreqValueWithoutGlitch_TottimePeriodApproach(List<int> totPeriod)
        {
            List<int> totFinalList = new List<int>();
            try
            {

                if (totPeriod.Count > 16)
                {
                    // With this pair the 128 band is 128 ± 0.512, or [127.488, 128.512], and the
                    // 360 band is 360 ± 0.54, or [359.46, 360.54].
                    totFinalList = Get128Or360GlitchFreq(totPeriod, 0.004, 0.0015); //totFinalList in usecs
                    if (totFinalList.Count <= 0)
                        totFinalList = Get128Or360GlitchFreq(totPeriod, 0.01, 0.005);  //totFinalList in usecs
                    if (totFinalList.Count <= 0)
                        totFinalList = Get128Or360GlitchFreq(totPeriod, 0.02, 0.001);  //totFinalList in usecs
                    if (totFinalList.Count <= 0)
                        totFinalList = Get128Or360GlitchFreq(totPeriod, 0.03, 0.002);  //totFinalList in usecs
                    if (totFinalList.Count <= 0)
                        totFinalList = Get128Or360GlitchFreq(totPeriod, 0.05, 0.0035);  //totFinalList in usecs
                    if (totFinalList.Count <= 0)
                        totFinalList = Get128Or360GlitchFreq(totPeriod, 0.1, 0.08);  //totFinalList in usecs
                    if (totFinalList.Count <= 0)
                        totFinalList = Get128Or360GlitchFreq(totPeriod, 0.12, 0.1);  //totFinalList in usecs

                    //if still unable to fetch the actual values, then take first 16 packets
                    if (totFinalList.Count <= 0)
                    {
                        //just to check onnly first 16 packet frequency values
                        List<int> FirstsixteenPacketsfreq = new List<int>();
                        // Because the list has more than 16 entries here, this loop always reaches
                        // 16. The result is the first 16 periods, unfiltered.
                        for (int i = 0; i < totPeriod.Count; i++)
                        {
                            FirstsixteenPacketsfreq.Add(totPeriod[i]);
                            if (FirstsixteenPacketsfreq.Count >= 16)
                            {
                                totFinalList = FirstsixteenPacketsfreq;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception yields an empty list, which the caller treats like too few
                // periods.
                totFinalList = new List<int>();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QImessageDecodeEngine()->", ex);
            }
            return totFinalList;
        }

        /// <summary>
        /// Method to get 128 or 360 khz frequency values in usecs
        /// </summary>
        /// <param name="timperiods"> // Tot Time period values</param>
        /// <param name="dtolerance128">128khz tolerance value in percentage</param>
        /// <param name="dtolerance360">360 khz tolerance value in percentage</param>
        /// <returns></returns>
        public List<int> Get128Or360GlitchFreq(List<int> timperiods, double dtolerance128, double dtolerance360)
        {
            // Each tolerance is applied as a plain fraction of the centre value, so 0.004 widens
            // 128 by 0.512 on each side.
            double dmin128 = 128 - (128 * dtolerance128);
            double dmax128 = 128 + (128 * dtolerance128);

            double dmin360 = 360 - (360 * dtolerance360);
            double dmax360 = 360 + (360 * dtolerance360);

            List<int> bestfreqList = new List<int>();

            // Needs more than 17 periods, so a list of exactly 17 returns empty; in that case the
            // caller's first-16 fallback supplies the result.
            if (timperiods.Count > 17)
            {
                bestfreqList.AddRange(timperiods.GetRange(0, 16));
                //check Frequency Values ranges
                double dAvg_usecs = bestfreqList.Average();
                // For example, an average of 2778 gives 1,000,000 / 2778 ≈ 359.97, which falls
                // inside the 360 band of the first tolerance pair, so the first 16 periods are
                // returned unchanged.
                double dAvg_Hz = (1 / (dAvg_usecs)) * 1000000;
                if (dAvg_Hz >= dmin128 && dAvg_Hz <= dmax128)
                {
                    return bestfreqList;
                }
                else if (dAvg_Hz >= dmin360 && dAvg_Hz <= dmax360)
                {
                    return bestfreqList;
                }
                else
                {
                    // Fallback. It collects periods into first25Freqcount while keeping a running
                    // sum, and stops once 16,000,000 / sum, the rate for sixteen periods of that
                    // average, lands in the 360 band. If that rate drops below the band, the sum
                    // restarts from the current period. Every visited period is kept in the list
                    // even after a restart, and the loop never reaches the last element.
                    bestfreqList = new List<int>();

                    List<int> first25Freqcount = new List<int>();
                    ulong sum = (ulong)timperiods[0];
                    first25Freqcount.Add(timperiods[0]);

                    for (int i = 1; i < timperiods.Count - 1; i++)
                    {
                        // For example, sixteen periods of 2778 sum to 44448, giving about 359.97
                        // and stopping the loop. Fifteen periods give about 383.97, which is above
                        // the band, so accumulation continues.
                        double data = (1.0 / sum) * 1000000 * 16;
                        if (data >= dmin360 && data <= dmax360)
                        {
                            break;
                        }
                        else if (data < dmin360)
                        {
                            sum = 0;
                        }
                        sum = sum + (ulong)timperiods[i];
                        first25Freqcount.Add(timperiods[i]);
                    }

                    // Second pass. It keeps a running total of the collected periods and adds the
                    // total itself to the result whenever 1,000,000 / total is in the 360 band.
                    // For example, a first period of 2778 gives 359.97 and is added; the next
                    // total of 5556 gives about 180 and is not. The last collected period is only
                    // added to the total and never tested.
                    int refFor128freq = first25Freqcount[0];

                    for (int i = 1; i < first25Freqcount.Count; i++)
                    {
                        double data = (1.0 / refFor128freq) * 1000000;
                        if (data >= dmin360 && data <= dmax360)
                        {
                            bestfreqList.Add(refFor128freq);
                        }
                        refFor128freq = refFor128freq + first25Freqcount[i];
                    }
                }
            }
            // Empty when there are 17 or fewer periods, or when neither pass found a match.
            return bestfreqList;
        }


     }
}
