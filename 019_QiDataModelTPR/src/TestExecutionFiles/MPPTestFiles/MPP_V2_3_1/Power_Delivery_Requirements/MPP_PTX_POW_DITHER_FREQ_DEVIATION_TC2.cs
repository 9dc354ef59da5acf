/*
 * Measures the frequency dither of an MPP PTx in power transfer, using the gap between each
 * maximum-power packet and its out-of-band alert response. ExecuteTestcase starts modulation case
 * 13 with coil KIT_BPP_Coil6, has the operator swap coils, waits and stores the capture.
 * ValidateTest passes the first stored capture to ValidateSubTest. ValidateSubTest pairs each PMax
 * packet sent after the last expected-power assertion with its response, pulls FSK eye timing data
 * for each gap, writes the periods to a CSV file and slides a 16-period window over them. The
 * largest relative deviation from 360 and the largest upward and downward deviations are checked
 * against limits on one frequency sub-result, while a missing phase, assertion or pair gives an
 * INCONCLUSIVE sub-result instead.
 */
using System;
using AppFrameWork;
using TelroTra;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_DITHER_FREQ_DEVIATION_TC2 : TCExecutionAbstract
    {
        #region Call Back methods
        /// <summary>
        /// PreExecutionCheck: This function verifies if the test case is eligible for execution
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// PreValidationCheck:This function checks if the the test case needs operator assisted
        /// validation
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            // Returns true unconditionally.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase: This function executes the test case
        /// </summary>
        /// <returns>boolean based on success of test case</returns>
        public override bool ExecuteTestcase()
        {
            // Stays false on every path; results are carried by qIvalidationhelpers and the test
            // result.
            bool bReturn = false;

            //Initializing
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            //Start the Test execution
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Place Primary Coil
                CoilType CoilID = CoilType.KIT_BPP_Coil6;
                // Starts MPP case 13 in the modulation phase with coil KIT_BPP_Coil6, before the
                // coil swap below.
                ObjComm.startTestCase_MPP(13, CoilID, MPP_TestCase_Phase.MPP_TP_Modulation, true, true);
                //Remove Primary Coil
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Dynamic_QI120, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilID, true, true);
                //Wait for expected messages to get captured
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                //Append the QI Validation Helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoTest, CoilID));

            }
            //Stop Service
            ObjComm.Stop_Service(testCase.TestId);

            return bReturn;
        }

        /// <summary>
        /// ValidateTest: This function validates the test case
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool bReturn = false;

            //Check if there is atleast one instance of iFWmsupdateCount
            if (qIvalidationhelpers.Count > 0)
            {
                // testCase.TestResultObject is passed as testobj, so sub-results that
                // ValidateSubTest adds to either one end up on the same object.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bReturn;
        }

        /// <summary>
        /// ValidateSubTest:This function calls the sub test cases for validation
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;
            try
            {
                // Sub-results are numbered 1, 3 and 4, and each run without an exception adds
                // exactly one of them, depending on how far validation gets.
                QITestResult _PingPhaseTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", 1);
                QITestResult _stabalizePwrTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Control Stability", 3);
                QITestResult _frqparamTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Frequency Parameters", 4);
                //Verify the Control phase
                QIPhaseControl TR1ReceivedQIphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.power_transfer_phase_tr, 0, 0, MsgType.msg_typeRxPmaximumPowerPMax);
                // Needs a power-transfer phase containing PMax packets; a null phase or one with
                // no messages ends in the INCONCLUSIVE branch for sub-result 1.
                if (TR1ReceivedQIphase != null && TR1ReceivedQIphase.qIMsgs.Count > 0)
                {
                    // The last expected-power assertion from firmware opens the measurement
                    // window, and PMax packets starting before it are ignored.
                    AssersionMsg assertionPkt = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.msg_typeRxExpectedPower);
                    if (assertionPkt != null)
                    {
                        List<QIMsg> lstExpectedpkts = TR1ReceivedQIphase.qIMsgs.FindAll(x => x.dStartTime >= assertionPkt.dStartTime && x.msgType == MsgType.msg_typeRxPmaximumPowerPMax) ?? new List<QIMsg>();
                        var qIMsgsRel = new List<QIMsg>();
                        FSKEyeData _FSKEyeData = new FSKEyeData();

                        foreach (QIMsg item in lstExpectedpkts)
                        {
                            // Each PMax packet is paired with its out-of-band alert response, and
                            // packets without a response are dropped, so qIMsgsRel holds requests
                            // at even indexes and their responses at the following odd indexes.
                            QIMsg item2 = ObjComm.objhelper.GetQImessageResponse(TR1ReceivedQIphase.qIMsgs, item, MsgDecodedEnum.msg_typeOutOfBandAlert);
                            if (item2 != null)
                            {
                                qIMsgsRel.Add(item);
                                qIMsgsRel.Add(item2);
                            }
                        }
                        // At least one complete request/response pair is needed before any
                        // frequency can be computed.
                        if (qIMsgsRel.Count >= 2)
                        {
                            List<double> FtolMax = new List<double>();

                            List<double> FminMax = new List<double>();
                            List<double> FMaxmax = new List<double>();

                            for (int i = 0; i < qIMsgsRel.Count - 1; i += 2)
                            {

                                // Fills _FSKEyeData through the ref parameter with timing data
                                // between the end of the PMax packet and the start of its
                                // response.
                                List<FSKEyeData> objDMA3DataList = ObjComm.m_StrmSrv.FormatFSKEyeDataMPPTC2(qIMsgsRel[i].dStopTime, qIMsgsRel[i + 1].dStartTime, ref _FSKEyeData, "");

                                // The tick distance from the eye data's start to the response
                                // start, times 10 and divided by 2800, caps how many periods are
                                // kept; e.g. a gap of 56,000 ticks gives 560,000 / 2800 = 200
                                // periods.
                                long jointimeticks = (qIMsgsRel[i + 1].dStartTick * 10) - (_FSKEyeData.timeticks * 10);
                                int indexMax = (int)(jointimeticks / 2800);

                                // Each period value is multiplied by 16 before the cap is applied.
                                var timeperiods = _FSKEyeData?.Timeperiods.Select(x => x * 16).ToList();
                                if (timeperiods.Count > indexMax)
                                {
                                    timeperiods = timeperiods.GetRange(0, indexMax);
                                }
                                // Discards the first 400 periods; with fewer than 400 left,
                                // GetRange throws, the outer catch logs it and no frequency
                                // sub-result is added.
                                timeperiods = timeperiods.GetRange(400, (timeperiods.Count - 400));

                                // The name uses the pair's even index i (0, 2, 4, ...), so each
                                // pair gets its own CSV under SampleFiles in the app data folder.
                                string fileName3 = string.Format(FWAppObj.FWHost.AppDataFolder + "SampleFiles\\QiSignalCapture_{0}", i) + "_DMA3Timeperiods.csv";

                                try
                                {
                                    // An existing file is deleted first and a failed delete is
                                    // ignored; the StreamWriter below then opens the same path for
                                    // writing.
                                    if (File.Exists(fileName3))
                                    {
                                        try
                                        {
                                            File.Delete(fileName3);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    using (StreamWriter sw = new StreamWriter(fileName3))
                                    {
                                        // The first line holds timeticks scaled by 1e-8, and each
                                        // following line holds one period.
                                        string text = (_FSKEyeData.timeticks * 0.00000001).ToString() + "\n";
                                        text += string.Join("\n", timeperiods);
                                        sw.WriteLine(text);
                                    }
                                }
                                catch(Exception ex)
                                {
                                    // A write error is only logged, and the measurement continues
                                    // with the same periods.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
                                }

                                List<double> bufferlist = new List<double>();
                                double SystemFMax = 360.0;
                                // Slides a 16-period window one step at a time, giving Count - 15
                                // windows; a pair with fewer than 16 periods adds no windows.
                                for (int k = 0; k <= timeperiods.Count - 16; k++)
                                {
                                    bufferlist = timeperiods.Skip(k).Take(16).ToList();
                                    double buffValue = bufferlist.Average();

                                    // Ftol is the relative deviation of the window-average
                                    // frequency 1,000,000 / period from 360; e.g. an average of
                                    // 2777 gives 360.101, a ratio of 1.00028 and an Ftol of
                                    // 0.00028, which is within 0.0015.
                                    FtolMax.Add(Math.Abs((((1000000 / buffValue) / SystemFMax) - 1)));

                                    buffValue = bufferlist.Min();
                                    // The shortest period in the window gives the highest
                                    // frequency, so FminMax collects how far each window's top
                                    // frequency lies above 360.
                                    FminMax.Add((1000000 / buffValue) - SystemFMax);

                                    buffValue = bufferlist.Max();
                                    // The longest period gives the lowest frequency, so FMaxmax
                                    // collects how far each window's bottom frequency lies from
                                    // 360, negative when it is below.
                                    FMaxmax.Add((1000000 / buffValue) - SystemFMax);
                                }
                            }
                            // Max of an empty list throws, so if no pair produced a window, the
                            // outer catch logs it and no frequency sub-result is added.
                            double Freqdither_fmax_500KHz_tolerance = FtolMax.Max();
                            // All three checks below write to the same _frqparamTest one after
                            // another, and UpdateTestResult decides how a later PASS or FAIL
                            // combines with an earlier one.
                            if (FtolMax.Max() <= 0.0015)
                            {
                                _frqparamTest.UpdateTestResult(TestResult.PASS);
                                // Ftol is printed with five decimals through the non-rounding
                                // description update, while the ΔF values below are rounded to
                                // three decimals.
                                _frqparamTest.UpdateTestDescWithoutDecimalRounding("Measured Ftol is " + Math.Abs(FtolMax.Max()).ToString("0.00000") + " and it is with in limit [<= 0.0015]");
                            }
                            else
                            {
                                _frqparamTest.UpdateTestResult(TestResult.FAIL);
                                _frqparamTest.UpdateTestDescWithoutDecimalRounding("Measured Ftol is " + Math.Abs(FtolMax.Max()).ToString("0.00000") + " and it is not in range [<= 0.0015]");
                            }

                            // The largest upward deviation across all windows of all pairs must
                            // stay below 10, and it is reported as ΔFmax.
                            if (FminMax.Max() < 10)
                            {
                                _frqparamTest.UpdateTestResult(TestResult.PASS);
                                _frqparamTest.UpdateTestDesc(string.Format("Measured ΔFmax is {0}kHz and it is with in limit [< 10kHz]", Math.Round(FminMax.Max(), 3)));
                            }
                            else
                            {
                                _frqparamTest.UpdateTestResult(TestResult.FAIL);
                                _frqparamTest.UpdateTestDesc(string.Format("Measured ΔFmax is {0}kHz and it is not in range [< 10kHz]", Math.Round(FminMax.Max(), 3)));
                            }

                            // The smallest value, which is the largest downward deviation, must
                            // stay above -10, and it is reported as ΔFmin.
                            if (FMaxmax.Min() > -10)
                            {
                                _frqparamTest.UpdateTestResult(TestResult.PASS);
                                _frqparamTest.UpdateTestDesc(string.Format("Measured ΔFmin is {0}kHz and it is with in limit [> -10kHz]", Math.Round(FMaxmax.Min(), 3)));
                            }
                            else
                            {
                                _frqparamTest.UpdateTestResult(TestResult.FAIL);
                                _frqparamTest.UpdateTestDesc(string.Format("Measured ΔFmin is {0}kHz and it is not in range[> -10kHz]", Math.Round(FMaxmax.Min(), 3)));
                            }

                            testobj.AddTest(_frqparamTest);
                            // Maps the result from the assertion packet's stop time to the stop
                            // time of the last response in qIMsgsRel.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_frqparamTest, assertionPkt.GlobalPktIndex, assertionPkt.dStopTime, qIMsgsRel.LastOrDefault().dStopTime);
                        }
                        else
                        {
                            // Reached when no PMax packet after the assertion had a matching
                            // out-of-band alert response.
                            _frqparamTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                            _frqparamTest.UpdateTestDesc("Required data packet for frequency parameter calculation is not captured");
                            testCase.TestResultObject.AddTest(_frqparamTest);
                        }
                    }
                    else
                    {
                        // No expected-power assertion was captured, so sub-result 3 is reported
                        // instead of the frequency check.
                        _stabalizePwrTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        _stabalizePwrTest.UpdateTestDesc("Power Control was not stabilized, Verify setup and rerun");
                        testCase.TestResultObject.AddTest(_stabalizePwrTest);
                    }
                }
                else
                {
                    // No usable power-transfer phase was found, so only sub-result 1 is reported.
                    _PingPhaseTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    _PingPhaseTest.UpdateTestDesc("Tester unable to capture Power Transfer Phase Response");
                    testCase.TestResultObject.AddTest(_PingPhaseTest);
                }
            }
            catch (Exception ex)
            {
                // Logs any exception under the label ValidateTest(), including the short-list and
                // empty-list cases above; a sub-result is only present if it was added before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return bReturn;
        }
        #endregion
    }
}
