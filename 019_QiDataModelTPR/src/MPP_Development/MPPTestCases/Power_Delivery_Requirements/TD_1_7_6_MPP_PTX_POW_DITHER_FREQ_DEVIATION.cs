/*
 * Runs an MPP power transfer test on coil H14 and judges how far the measured operating frequency
 * strays from nominal. ExecuteTestcase drives the tester through digital ping and device placement
 * and stores the captured messages in qIvalidationhelpers, which ValidateTest later reads, so the
 * two must be called in that order. ValidateSubtest walks the captured phases to find the power
 * transfer phase, its stabilization point and the first usable operating-frequency message, then
 * scores that message's period list. That list is first cleaned by
 * GetFreqValueWithoutGlitch_TottimePeriodApproach, which retries Get128Or360GlitchFreq with other
 * tolerances before falling back to raw periods.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Collections.Generic;
using System;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_7_6_MPP_PTX_POW_DITHER_FREQ_DEVIATION : iTestCase
    {
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry per ExecuteTestcase run with the test selected; only the first entry is
        /// ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_7_6_MPP_PTX_POW_DITHER_FREQ_DEVIATION()
        {
            // Fetched through QI_TesterCommCfg's static accessor rather than constructed with new.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool coilStatus = false;
            // Start_Service and Stop_Service bracket the run for this TestId and are called even
            // when the test is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // coilName is used to start the case, to place the device and to tag the captured
                // data, so the coil is chosen only here.
                CoilType coilName = CoilType.H14;

                ObjComm.startTestCase_MPP(6, coilName, MPP_TestCase_Phase.PTX_POW, true, true);
                // Digital ping is entered on all coils before the device is put on coilName; the
                // interactions run in that order.
                ObjComm.Pol_UserInteractions(TestAction.EnterDigitalPing, CoilType.ALL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PutDevice, coilName, true, true, false);
                // Waits on the tester's message stream, passing the current iFWmsupdateCount and
                // an empty StatusMessage, before the captured messages are read.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the captured messages with no compliance subtest and the coil used, for
                // ValidateTest to read.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilName));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return coilStatus;
        }

        public bool ValidateTest()
        {
            bool tsRes = false;
            //Validating test via QiPacketData stored in local qipktdata obj
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is scored, even if repeated runs appended more.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubtest left on the object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list, as left when the test was not selected, is reported as Invalid
                // rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return tsRes;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bFlag = false;
            try
            {
                
                // Only the sub-results reached by the checks below are added to testobj, so a run
                // reports the first alone, the second alone, or the second followed by the third.
                QITestResult NegStatus = new QITestResult("TD_1_7_6 : Verify power transfer phase", 1);
                QITestResult XPTStatus = new QITestResult("TD_1_7_6 : Verify control stability", 3);
                QITestResult Freqvalues = new QITestResult("TD_1_7_6 : Verify frequency parameters", 4);
                // FindLast picks the latest PTX_POW phase, so an earlier one in the same capture
                // is ignored.
                QIPhaseControl negPhase = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.PTX_POW);
                if (negPhase != null)
                {
                    // Looks for an XPT phase after the power phase's index; the result is only
                    // null-checked and not used further.
                    QIPhaseControl xptPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PTX_XPT, negPhase.index, 0, MsgType.mpp_config, 0);
                    if (xptPhase != null)
                    {
                        // The first CEP assertion after the power phase's first message marks
                        // stabilization; if that phase holds no messages, First throws and the
                        // catch below logs it with no sub-result added.
                        AssersionMsg XCEIdealAssertionmsg = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > (negPhase.qIMsgs.First()).iMsgInd && x.msgType == MsgType.CEPMSG);
                        if (XCEIdealAssertionmsg!=null)
                        {
                            XPTStatus.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(XPTStatus, XCEIdealAssertionmsg, "Power stabilized at " + StaticHelpers.FormatTime(XCEIdealAssertionmsg.dStartTime, Units.SECONDS));
                            testobj.AddTest(XPTStatus);
                            // Takes the first FOP_NORMAL assertion after stabilization whose
                            // description lacks "Depth" and which carries period data.
                            AssersionMsg FOpAssertionmsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.FOP_NORMAL && x.iMsgInd > XCEIdealAssertionmsg.iMsgInd && !x.MsgDesc.Contains("Depth") && x.Fop_Tperiod.Count > 0);
                            // More than 16 periods are needed here. The filter below returns an
                            // empty list unless there are more than 16, and its pattern search
                            // needs more than 17. With 17 periods the first 16 raw periods are
                            // used unfiltered.
                            if(FOpAssertionmsg!=null && FOpAssertionmsg.Fop_Tperiod.Count> 16)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Freqvalues, FOpAssertionmsg, "Fop packet at " + StaticHelpers.FormatTime(FOpAssertionmsg.dStartTime, Units.SECONDS) + ".");
                                List<int> timeperiod = GetFreqValueWithoutGlitch_TottimePeriodApproach(FOpAssertionmsg.Fop_Tperiod);
                                // fNom is the period that maps to 360 on the same 1e6-over-period
                                // scale used below, about 2777.78; dFtpl is its relative deviation
                                // from the averaged period. An average of 2775 gives 2777.78 /
                                // 2775 - 1 ≈ 0.0010, a pass, while 2770 gives about 0.0028, a
                                // fail.
                                double fNom = 1e+6 / 360d;
                                double dFtpl = ((fNom / timeperiod.Average()) - 1);
                                double fMaxX = timeperiod.Max();
                                double fMinX = timeperiod.Min();
                                // The shortest period gives the highest frequency: a minimum of
                                // 2710 gives 369.0 - 360 = 9.0, under 10, while 2700 gives about
                                // 10.37 and fails.
                                double fMaxkhz = (1/fMinX *1e+6) - 360d; //fmin timeperiod value
                                // Likewise the longest period gives the lowest frequency: a
                                // maximum of 2860 gives about 349.65 - 360 = -10.35, which fails
                                // the -10 limit.
                                double fMinkhz = (1/fMaxX *1e+6) - 360d; //fMax timperiod value
                                
                                // The three checks below each report into the one Freqvalues
                                // entry, which is added to testobj once after all of them.
                                if (Math.Abs(dFtpl) <= 0.0015)
                                {
                                    Freqvalues.UpdateTestResult(TestResult.PASS);
                                    // The unrounded description keeps the 12 decimal places of
                                    // dFtpl, while the two frequency messages round to 3 places
                                    // themselves.
                                    Freqvalues.UpdateTestDescWithoutDecimalRounding("Measured Ftol is " + dFtpl.ToString("0.############") + " and it is with in limit [<= 0.0015].");
                                }
                                else
                                {
                                    Freqvalues.UpdateTestResult(TestResult.FAIL);
                                    Freqvalues.UpdateTestDescWithoutDecimalRounding("Measured Ftol is " + dFtpl.ToString("0.############") + " and it is not in range [<= 0.0015]. Verify setup and rerun.");
                                }
                                if (fMaxkhz < 10)
                                {
                                    Freqvalues.UpdateTestResult(TestResult.PASS);
                                    Freqvalues.UpdateTestDesc(string.Format("Measured Fmax is {0}kHz and it is with in limit [< 10kHz].", Math.Round(fMaxkhz,3)));
                                }
                                else
                                {
                                    Freqvalues.UpdateTestResult(TestResult.FAIL);
                                    Freqvalues.UpdateTestDesc(string.Format("Measured Fmax is {0}kHz and it is not in range [< 10kHz]. Verify setup and rerun.", Math.Round(fMaxkhz,3)));
                                }
                                if (fMinkhz > -10)
                                {
                                    Freqvalues.UpdateTestResult(TestResult.PASS);
                                    Freqvalues.UpdateTestDesc(string.Format("Measured Fmin is {0}kHz and it is with in limit [> -10kHz].", Math.Round(fMinkhz, 3)));
                                }
                                else
                                {
                                    Freqvalues.UpdateTestResult(TestResult.FAIL);
                                    Freqvalues.UpdateTestDesc(string.Format("Measured Fmin is {0}kHz and it is not in range[> -10kHz]. Verify setup and rerun.", Math.Round(fMinkhz, 3)));
                                }
                                testobj.AddTest(Freqvalues);
                            }
                            else
                            {
                                Freqvalues.UpdateTestResult(TestResult.Invalid);
                                Freqvalues.UpdateTestDesc("Frequency data was not found. Verify setup and rerun.");
                                testobj.AddTest(Freqvalues);
                            }
                        }
                        else
                        {
                            XPTStatus.UpdateTestResult(TestResult.Invalid);
                            XPTStatus.UpdateTestDesc("Power transfer not stabilized. Verify setup and rerun.");
                            testobj.AddTest(XPTStatus);
                        }
                    }
                    else
                    {
                        NegStatus.UpdateTestResult(TestResult.Invalid);
                        NegStatus.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                        testobj.AddTest(NegStatus);
                    }
                }
                else
                {
                    NegStatus.UpdateTestResult(TestResult.Invalid);
                    NegStatus.UpdateTestDesc("Expected negotiation phase was not found. Verify setup and rerun");
                    testobj.AddTest(NegStatus);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation with only the sub-results added so far and is
                // logged under this TestId.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bFlag;
        }

        /// <summary>
        /// Tries Get128Or360GlitchFreq with a fixed sequence of (128, 360) tolerance pairs and
        /// keeps the first non-empty result; the 360 tolerances do not grow in step with the 128
        /// ones, so the order of the calls decides which band is accepted first.
        /// </summary>
        public List<int> GetFreqValueWithoutGlitch_TottimePeriodApproach(List<int> totPeriod)
        {
            List<int> timefreqvalue = new List<int>();
            try
            {
                // With 16 or fewer periods the result stays empty.
                if (totPeriod.Count > 16)
                {
                    timefreqvalue = Get128Or360GlitchFreq(totPeriod, 0.004, 0.0015);
                    if (timefreqvalue.Count <= 0)
                    {
                        timefreqvalue = Get128Or360GlitchFreq(totPeriod, 0.010, 0.0050);
                    }
                    if (timefreqvalue.Count <= 0)
                    {
                        timefreqvalue = Get128Or360GlitchFreq(totPeriod, 0.020, 0.0010);
                    }
                    if (timefreqvalue.Count <= 0)
                    {
                        timefreqvalue = Get128Or360GlitchFreq(totPeriod, 0.030, 0.0020);
                    }
                    if (timefreqvalue.Count <= 0)
                    {
                        timefreqvalue = Get128Or360GlitchFreq(totPeriod, 0.050, 0.0035);
                    }
                    if (timefreqvalue.Count <= 0)
                    {
                        timefreqvalue = Get128Or360GlitchFreq(totPeriod, 0.100, 0.0800);
                    }
                    if (timefreqvalue.Count <= 0)
                    {
                        timefreqvalue = Get128Or360GlitchFreq(totPeriod, 0.120, 0.1000);
                    }

                    if (timefreqvalue.Count <= 0)
                    {
                        // Fallback to the first 16 raw periods; since more than 16 exist here, the
                        // list always reaches 16 and the loop breaks.
                        List<int> timeList = new List<int>();
                        for (int i = 0; i < totPeriod.Count; i++)
                        {
                            timeList.Add(totPeriod[i]);
                            if (timeList.Count >= 16)
                            {
                                timefreqvalue = timeList;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the caller gets an empty list.
                timefreqvalue = new List<int>();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QImessageDecodeEngine()->", ex);
            }
            return timefreqvalue;
        }

        /// <summary>
        /// Returns 16 raw periods when their average already matches 128 or 360 on the
        /// 1e6-over-period scale, otherwise a list of cumulative period sums that each match 360.
        /// </summary>
        public List<int> Get128Or360GlitchFreq(List<int> timperiods, double dtolerance128, double dtolerance360)
        {
            // Despite the names, the Max values are the lower bounds and the Min values the upper
            // bounds; with dtolerance128 of 0.004 the 128 band runs from 127.488 to 128.512.
            double fOpMaxFreq128 = 128 - (128 * dtolerance128);
            double fOpMinFreq128 = 128 + (128 * dtolerance128);
            double fOpMaxFreq360 = 360 - (360 * dtolerance360);
            double fOpMinFreq360 = 360 + (360 * dtolerance360);
            List<int> timefreqvalue = new List<int>();
            // Fewer than 18 periods returns an empty list, which makes the caller try the next
            // tolerance pair.
            if (timperiods.Count > 17)
            {
                timefreqvalue.AddRange(timperiods.GetRange(0, 16));
                double avgfreq = timefreqvalue.Average();
                // An average of 2777 gives about 360.1, inside the 360 band even at tolerance
                // 0.0015 (359.46 to 360.54), so those 16 periods are returned unchanged.
                double frequency = 1 / avgfreq * 1000000;
                if (frequency >= fOpMaxFreq128 && frequency <= fOpMinFreq128)
                {
                    return timefreqvalue;
                }
                else if (frequency >= fOpMaxFreq360 && frequency <= fOpMinFreq360)
                {
                    return timefreqvalue;
                }
                else
                {
                    timefreqvalue = new List<int>();
                    List<int> temptot = new List<int>();
                    // The scan adds periods into itotperiod and treats the sum as 16 periods,
                    // stopping once 16e6 divided by the sum lands in the 360 band; a sum of 44432
                    // gives about 360.1 and stops it.
                    ulong itotperiod = (ulong)timperiods[0];
                    temptot.Add(timperiods[0]);
                    // The last period is never added, and on a match the current period is left
                    // out of temptot because the break comes first.
                    for (int i = 1; i < timperiods.Count - 1; i++)
                    {
                        double frequency16byte = (1d / itotperiod * 1000000) * 16;
                        if (frequency16byte >= fOpMaxFreq360 && frequency16byte <= fOpMinFreq360)
                        {
                            itotperiod = 0;
                            break;
                        }
                        else if (frequency16byte < fOpMaxFreq360)
                        {
                            // A sum too long to reach the band restarts from the current period,
                            // while temptot still keeps every period scanned.
                            itotperiod = 0;
                        }
                        itotperiod += (ulong)timperiods[i];
                        temptot.Add(timperiods[i]);
                    }
                    // temptot always holds at least timperiods[0], so this index is valid.
                    int temTotp = temptot[0];
                    for (int i = 1; i < temptot.Count; i++)
                    {
                        // Each running prefix sum of temptot is tested as one period; at tolerance
                        // 0.0015 only sums from about 2773.6 to 2782.0 qualify, so periods 1000
                        // and 1777 together add 2777, and the sum that includes the final element
                        // is never tested.
                        double fOpfreq_8byte = 1d / temTotp * 1000000;
                        if (fOpfreq_8byte >= fOpMaxFreq360 && fOpfreq_8byte <= fOpMinFreq360)
                        {
                            timefreqvalue.Add(temTotp);
                        }
                        temTotp = temTotp + temptot[i];
                    }
                }
            }
            return timefreqvalue;
        }
    }
}
