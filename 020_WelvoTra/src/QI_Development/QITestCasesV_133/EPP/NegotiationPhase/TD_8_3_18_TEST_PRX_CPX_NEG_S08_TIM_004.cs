/*
 * Runs the negotiation-phase RP timeout test and checks whether a 24-bit Received Power packet is
 * logged within 20 seconds of the last tester GFR assertion before the selected phase.
 * ExecuteTestcase starts the tester section for a selected test, waits for messages and stores the
 * log in qIvalidationhelpers. ValidateTest passes the first stored log to ValidateSubtest, which
 * adds a single subtest to the result. DefaultConfigCheck measures response times in the
 * negotiation phase that precedes a given phase and grades them against a 14.4 to 15 ms window.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    /// <summary>
    /// 8.3.18 TEST_PRx_CPx_NEG_S08_TIM_004
    /// </summary>
    public class TD_8_3_18_TEST_PRX_CPX_NEG_S08_TIM_004 : iTestCase
    {
        #region Reference Links
        // Details in official QI QHD v1.24 - 8.3.18 TEST_PRX_CPX_NEG_S08_TIM_004
        #endregion

        #region Parameters for Test case

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase. ValidateTest reads only its first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        /// <summary>
        /// Communication Class
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }

            set
            {
                this._qivalidation = value;
            }
        }
        #endregion

        #region Test Case Constructor

        public TD_8_3_18_TEST_PRX_CPX_NEG_S08_TIM_004()
        {
            this.ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
            // Sets a flag on the static ModuleHelperTPT.testSpecificPhaseCheck object, so the
            // setting reaches every reader of that object.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        #endregion
        #region Execute and Validate

        public bool ExecuteTestcase()
        {
            bool retstatus = false;
            #region Start Service and Execute Test case
            // Unlike a capability-gated test, this one starts the service unconditionally.
            // Stop_Service below always runs after it.
            ObjComm.Start_Service(testCase.TestId, null);
            #region Testcase specific section - Start Services - Execute Test and Capture Logs
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the negotiation-phase section with the spec coil. The numeric arguments
                // are passed as given.
                ObjComm.startTestCase_V201(SectionID_V201.Section_8_3_Negotiation_Phase, 18, 1, CoilType.Spec);

                // Waits for valid messages for up to the five-minute timing parameter, with an
                // empty status message list from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoilSelectionPropertySetAdapt_1_1, testCase.TestResultObject.TestCoilType));
            }
            #endregion
            #endregion

            #region Stop Service
            ObjComm.Stop_Service(testCase.TestId, null);
            #endregion
            // retstatus is never changed, so this always returns false. Results live in
            // TestResultObject.
            return retstatus;
        }
        public bool ValidateTest()
        {
            var retstatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the current aggregate result after the subtest has been added, to
                    // commit it through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);                                       
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed. Any result recorded before the exception remains.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return retstatus;
        }

        #endregion Execute and Validate

        #region Status Message
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            return new StatusMessage(elements);
        }
        #endregion


        #region Validation
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retStatus = false;
            // The subtest's pass window is the 20-second limit applied below.
            var subtestresult = new QITestResult("TD_8_3_18 : RP data packet timeout verification", 1);
            AssersionMsg lastTremiaAssertion = null;
            QIMsg rp_msg;
            double threshold;
            try
            {
                //Get the calibreqperiod to shutdown phase for the logged msgs
                QIPhaseControl desired_phase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.ReceiverToShutdown, MsgType._24_bit_Received_Power, true);
                // A null phase, a null message list or an empty list all fall through to
                // NotSelected.
                if (desired_phase?.qIMsgs?.Count > 0)
                {
                    // Maps the subtest to the whole phase range first. A found RP packet narrows
                    // the mapping at UpdateTestResultswithMapping below.
                    ModuleHelperTPT.Map_TestResult_Index_Timing(subtestresult, desired_phase.qIMsgs.First().GlobalPktIndex, desired_phase.qIMsgs.First().dStartTime, desired_phase.qIMsgs.Last().dStopTime);

                    //Get last GFR before the calibphase start
                    lastTremiaAssertion = QiPktData.FWassersionMsgs?.FindAll(x => x.msgType == Msgs.TresponseHWGFR && x.dStartTime < desired_phase.qIMsgs.First().dStartTime)?.Last();
                    // When FindAll matches nothing, Last throws on the empty list, and the catch
                    // records the subtest as NotSelected.
                    if (lastTremiaAssertion != null)
                    {
                        // Uses the first RP packet in the phase's list order.
                        rp_msg = desired_phase.qIMsgs.Find(z => z.msgType == MsgType._24_bit_Received_Power);
                        if(rp_msg != null)
                        {
                            // Times are in seconds. For example, an assertion at 3.5 s and an RP
                            // packet at 21.0 s give 17.5, which passes.
                            threshold = rp_msg.dStartTime - lastTremiaAssertion.dStartTime;
                            ObjComm.objhelper.UpdateTestResultswithMapping(subtestresult, rp_msg);
                            // The limit is inclusive, so a gap of exactly 20.0 s still passes.
                            if (threshold <= 20)
                            {
                                subtestresult.UpdateTestDesc("TPT logged an RP data packet within 20 seconds ", -1);
                                subtestresult.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                subtestresult.UpdateTestDesc("TPT did't logged RP data packet within 20 seconds", -1);
                                subtestresult.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            subtestresult.UpdateTestResult(TestResult.NotSelected);
                            subtestresult.UpdateTestDesc("TPT failed to log RP data packets" , -1);
                        }
                        // The subtest is added once, whether it passed, failed or found no RP
                        // packet.
                        testobj.AddTest(subtestresult, true);
                    }                    
                }
                else
                {
                    subtestresult.UpdateTestResult(TestResult.NotSelected);
                    subtestresult.UpdateTestDesc("TPT failed to log RP data packet", -1);
                    testobj.AddTest(subtestresult, true);
                }

            }
            catch (Exception e)
            {
                // Ensures the subtest still appears, as NotSelected, when validation throws.
                subtestresult.UpdateTestResult(TestResult.NotSelected);
                testobj.AddTest(subtestresult, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return retStatus;
        }

        /// <summary>
        /// Grades response times in the negotiation phase that comes before calibToShutdown. The
        /// first out-of-window response ends the scan with a NotSelected result.
        /// </summary>
        private void DefaultConfigCheck(QITestResult testobj, QIvalidationhelper QiPktData, QIPhaseControl calibToShutdown)
        {
            var tresponse_5ms_15ms = new QiDataResultsModel.QITestResult("TD_8_3_18 : Verify Tresponse", 2);
            QIPhaseControl calibRes = null;

            // Looks backward from calibToShutdown.index for the previous negotiation phase.
            calibRes = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, calibToShutdown.index);

            if (calibRes != null)
            {
                double diff = -1;
                // -1 marks a value that was never measured, which the report lines below skip.
                double real_tresMin = -1, real_tresMax = -1;

                List<double> tresv = new List<double>();

                foreach (QIMsg item in calibRes.qIMsgs)
                {
                    // Pairs each packet with its response through the TwentyMSTimer response
                    // lookup. Packets with no response are skipped.
                    QIMsg targetMessage = ObjComm.objhelper.GetQImessageResponse(calibRes.qIMsgs, item, MsgDecodedEnum.TwentyMSTimer_RespMsg);
                    if (targetMessage != null)
                    {
                        // Converts the gap from seconds to ms. For example, a stop at 1.2000 s and
                        // a response at 1.2147 s give 14.7 ms.
                        diff = (targetMessage.dStartTime - item.dStopTime) * 1000;

                        // The window 14.4 to 15 ms is 14.7 ± 0.3 ms, inclusive at both ends.
                        if (diff >= 14.4 && diff <= 15)
                            tresponse_5ms_15ms.UpdateTestResult(TestResult.PASS);
                        else
                        {
                            tresponse_5ms_15ms.UpdateTestResult(TestResult.NotSelected);
                            ObjComm.objhelper.UpdateTestResultswithMapping(tresponse_5ms_15ms, item.GlobalPktIndex, item.dStopTime, targetMessage.dStartTime, "TPT transmitted with tresponse of " + StaticHelpers.FormatTime(diff));
                            testobj.AddTest(tresponse_5ms_15ms, true);
                            // Stops at the first out-of-window gap, after the failing subtest has
                            // already been added.
                            break;
                        }

                    }
                }
                // Records the last gap computed by the loop, or -1 if no response was found.
                tresv.Add(diff);

                if (tresponse_5ms_15ms.TestResult == TestResult.PASS)
                {
                    tresponse_5ms_15ms.UpdateTestDesc("TPT set tresponse = (14.7±0.3) ms", -1);
                    // Sorts descending, so the first entry is the largest gap and the last is the
                    // smallest.
                    tresv = tresv.OrderByDescending(x => x).ToList();

                    real_tresMax = tresv.FirstOrDefault();//Max value
                    real_tresMin = tresv.Last();//Min Value

                    if (real_tresMin != -1)
                    {
                        tresponse_5ms_15ms.UpdateTestDesc("Measured Min tresponse is " + StaticHelpers.FormatTime(real_tresMin), -1);
                    }
                    if (real_tresMax != -1)
                    {
                        tresponse_5ms_15ms.UpdateTestDesc("Measured Max tresponse is " + StaticHelpers.FormatTime(real_tresMax), -1);
                    }
                    // Adds the passing subtest only here, so a phase with no measurable responses
                    // adds nothing.
                    testobj.AddTest(tresponse_5ms_15ms, true);
                }
            }
            else
            {
                // The result is updated but not added to testobj on this path.
                tresponse_5ms_15ms.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun", -1);
                tresponse_5ms_15ms.UpdateTestResult(TestResult.NotSelected);
            }
        }
        #endregion Validation 
    }
}
