/*
 * Runs and judges an extended data stream timing test. ExecuteTestcase runs only when
 * SDF_PRXSupportCLOAK_EDS reports AUTH_CCEDS support; it starts test case 1 in the EDS DTS timing
 * phase, waits for messages and stores one validation helper built from the capture. ValidateTest
 * hands the first stored helper to ValidateSubtest, which checks the 128 kHz and 360 kHz
 * assertions, the EDS negotiation and the ATN answer. It then measures the gaps between
 * consecutive stream-1 packets sent by the PRx. Each gap is sorted into one of four pair kinds
 * tracked by PktTimimgStatus records, and a min/max summary per kind is written to the sub-result.
 * ExecuteTestcase must run before ValidateTest, or ValidateTest finds no helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;


namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
    {
    /// <summary>
    /// [4.5.2.28.1]  XPX_DTS Timing test procedure
    /// </summary>
    public class TD_1_10_5_1_MPP_PRX_CPX_XDATAS_DTS_TIMING : iTestCase
        {
        #region Declaration


        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with at most one helper per run; ValidateTest reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor. When false, ExecuteTestcase and ValidateTest both skip all
        /// work and record no result at all.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;

        #endregion

        #region Getter/Setter Properites
        /// <summary>
        /// Current Test Case
        /// </summary>
        public TestCaseDetails testCase
            {
            get { return testObj; }
            set
                {
                testObj = value;
                }
            }

        /// <summary>
        /// Communiation configuration
        /// </summary>
        public QI_TesterCommCfg ObjComm
            {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
            }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_10_5_1_MPP_PRX_CPX_XDATAS_DTS_TIMING()
            {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);  //Getting Communication Configuration Instance.
            _qivalidation = new List<QIvalidationhelper>();
            // Evaluated once at construction, so the flag reflects the configuration at the moment
            // the test object is created.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.AUTH_CCEDS);
            }

        #region Public Methods
        /// <summary>
        /// Executes the current Test Case 
        /// </summary>
        /// <returns>true / false</returns>
        public bool ExecuteTestcase()
            {
            bool result = false;

            if (IS_AUTH_SUPPORTED)
                {
                ObjComm.Start_Service(testCase.TestId, null);
                // The wait scales with the number of selected test cases; for example, a constant
                // of 30 with 3 cases selected gives 90.
                int waitduration = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.EDS_DTS_TIMING);
                ObjComm.waitforvalidMsgs(10,
                           waitduration, ObjComm.iFWmsupdateCount
                           , new StatusMessage(new List<StatusMessageElement>()));

                // The capture is snapshotted only after the wait returns. The default subtest enum
                // and the coil type of the current result are attached to it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId, null);
                }

            return result;
            }

        /// <summary>
        /// Validates the captured messages
        /// </summary>
        /// <returns>true / false</returns>
        public bool ValidateTest()
            {
            bool result = false;
            if (IS_AUTH_SUPPORTED)
                {
                // An empty list means ExecuteTestcase stored no capture. That case is reported as
                // MarginalFail rather than FAIL.
                if (_qivalidation.Count > 0)
                    {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the aggregate result that ValidateSubtest left on the result
                    // object through UpdateMainTestRes.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                else
                    {
                    testCase.TestResultObject.UpdateTestResult(TestResult.MarginalFail);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                }


            return result;
            }

        /// <summary>
        /// Validates Subtest
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns>True / False</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
            {
            bool res = false;
            QITestResult itest1 = new QITestResult("Verify PRx responded with DSR/POLL for PTx ATN", 1);
            QITestResult itest2 = new QITestResult("Verify data transport stream window(t_dts)", 2);
            try
                {
                // start is passed by ref into each check and moved forward on a match, so later
                // checks search only after earlier ones.
                int start = 0;
                int stop = QiPktData.tcParams.TestStopInd;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                bool AssertionOkflag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref start, "128kHz");

                // An early return still runs the finally block, so both sub-results are merged
                // into testobj even when an assertion is not met.
                if (!AssertionOkflag)
                    {
                    return res;
                    }

                AssertionOkflag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref start, "360kHz");

                if (!AssertionOkflag)
                    {
                    return res;
                    }

                //[1.1] Negotitaion Phase: PTx Sends eds
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref start, stop);

                //[2] Verify PRx responded with DSR/POLL for PTx ATN
                ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest1, start, stop,
                    new List<MsgType>() { MsgType.Extended_Control_Error });
                // Uses the start index as moved by ValidateEDS, so only stream packets after the
                // negotiation are timed.
                verify_stream_window(QiPktData, itest2, start, stop);

                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex?.ToString());
                }
            finally
                {
                // Runs on success, early return and exception alike, so the main result always
                // receives itest1 and itest2.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2 });
                }



            return res;
            }

        private void verify_stream_window(QIvalidationhelper QiPktData, QITestResult testobj, int start_index, int stop_index)
            {
            try
                {

                // Only packets whose SADTSTR element decodes to this stream number take part in
                // the timing.
                double stream_number = 1;
                // Keeps PRx-to-PTx packets in the range (start_index, stop_index] that are Feature
                // or S-ADT types carrying stream 1. The list keeps capture order, so neighbours in
                // it are consecutive stream packets.
                List<QIMsg> adc_t_dts_pkt = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgCategory == MsgCategory.PRU_to_PTU) &&
                    ((x.msgType == MsgType.Feature && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADTSTR).DecodedVal == stream_number) || (Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADTSTR).DecodedVal == stream_number)));

                // At least two packets are needed to form a single gap; zero or one packet ends
                // the check with FAIL.
                if (adc_t_dts_pkt.Count <= 1)
                    {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("[FAIL]:Insufficient SADC and SADT packet was found, verify setup and rerun", -1);
                    return;
                    }
                // Keys 1 to 4 each accumulate one kind of consecutive pair. A Feature packet is
                // the one labelled SADC here.
                Dictionary<int, PktTimimgStatus> dtsStatusDic = new Dictionary<int, PktTimimgStatus>();
                dtsStatusDic.Add(1, new PktTimimgStatus("SADC and SADT"));
                dtsStatusDic.Add(2, new PktTimimgStatus("SADT and SADT"));
                dtsStatusDic.Add(3, new PktTimimgStatus("SADT and SADC"));
                dtsStatusDic.Add(4, new PktTimimgStatus("SADC and SADC"));

                // Walks every adjacent pair once, so N packets give N-1 candidate gaps.
                for (int i = 0; i < adc_t_dts_pkt.Count - 1; i++)
                    {

                    var currentPkt = adc_t_dts_pkt[i];
                    var nextPkt = adc_t_dts_pkt[i + 1];
                    // Start times are in seconds, as the ×1000 millisecond formatting below shows.
                    // For example, 2.100 and 4.350 give a tdts of 2.25, shown as 2250ms.
                    double tdts = nextPkt.dStartTime - currentPkt.dStartTime;
                    if (currentPkt.msgType == MsgType.Feature && Constants_MPP_TPT.SADTMessagesList.Contains(nextPkt.msgType))//adc - adt
                        {

                        var pktTimingStatus = dtsStatusDic[1];
                        // PktTimimgStatus is a class, so changes made through this local reference
                        // land in the dictionary entry.
                        UpdateTesRes(testobj, tdts, currentPkt, nextPkt, ref pktTimingStatus);
                        }
                    else if (Constants_MPP_TPT.SADTMessagesList.Contains(currentPkt.msgType) && Constants_MPP_TPT.SADTMessagesList.Contains(nextPkt.msgType))
                        {
                        var pktTimingStatus = dtsStatusDic[2];
                        UpdateTesRes(testobj, tdts, currentPkt, nextPkt, ref pktTimingStatus);
                        }
                    else if (Constants_MPP_TPT.SADTMessagesList.Contains(currentPkt.msgType) && nextPkt.msgType == MsgType.Feature)
                        {
                        var pktTimingStatus = dtsStatusDic[3];
                        UpdateTesRes(testobj, tdts, currentPkt, nextPkt, ref pktTimingStatus);
                        }
                    else if (currentPkt.msgType == MsgType.Feature && nextPkt.msgType == MsgType.Feature)
                        {
                        double cur_op_code_val = ObjComm.obj_MPPhelper.GetQIdecodedElement(currentPkt.iMsgElements, MsgDecodedEnum.OpCode).DecodedVal;
                        double next_op_code_val = ObjComm.obj_MPPhelper.GetQIdecodedElement(nextPkt.iMsgElements, MsgDecodedEnum.OpCode).DecodedVal;

                        // A Feature-to-Feature pair counts only when an opcode of 4 is followed by
                        // an opcode of 2 or 3. Any other opcode pair is ignored.
                        if (cur_op_code_val == 4 && (next_op_code_val == 2 || next_op_code_val == 3))
                            {
                            var pktTimingStatus = dtsStatusDic[4];
                            UpdateTesRes(testobj, tdts, currentPkt, nextPkt, ref pktTimingStatus);
                            }



                        }
                    }

                //update final result
                testobj.UpdateTestDesc("Limit: tdts ≤ 5000ms", -1);
                // Kinds with no occurrences print nothing. A single occurrence prints one value
                // and more than one prints min and max.
                foreach (var item in dtsStatusDic)
                    {
                    PktTimimgStatus pktsStatus = item.Value;
                    if (pktsStatus.totaloccurence == 1)
                        {
                        // With one occurrence, min equals max, so minTimeDiff alone is the
                        // measured gap.
                        string desc = $"Measured tdts: {pktsStatus.minTimeDiff * 1000:#0.###}ms " +
                            $"between {pktsStatus.Desc}.Total occurence:{pktsStatus.totaloccurence}";
                        testobj.UpdateTestDesc(desc, -1);
                        }
                    else if (pktsStatus.totaloccurence > 1)
                        {
                        string desc = $"Measured tdts min: {pktsStatus.minTimeDiff * 1000:#0.###}ms max: {pktsStatus.maxTimeDiff * 1000:#0.###}ms " +
                        $"between {pktsStatus.Desc}.Total occurence:{pktsStatus.totaloccurence}";
                        testobj.UpdateTestDesc(desc, -1);
                        }

                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex?.ToString());
                }

            }
        /// <summary>
        /// Records one gap in the per-kind status and sets the sub-result's pass state for this
        /// pair. It also maps the later packet to the result.
        /// </summary>
        void UpdateTesRes(QITestResult testobj, double tdts, QIMsg currentPkt, QIMsg nextPkt, ref PktTimimgStatus pktTimingStatus)
            {
            try
                {
                pktTimingStatus.currentMsgPkt = currentPkt;
                pktTimingStatus.nextMsgPkt = nextPkt;
                // The MaxValue and MinValue seeds from the constructor make the first call store
                // tdts as both min and max.
                pktTimingStatus.minTimeDiff = Math.Min(pktTimingStatus.minTimeDiff, tdts);
                pktTimingStatus.maxTimeDiff = Math.Max(pktTimingStatus.maxTimeDiff, tdts);
                pktTimingStatus.totaloccurence++;

                string passMsg = "";
                // The comparison is in seconds: below 5 passes, and 5 or more, including exactly
                // 5, fails. Every timed pair sets the result again.
                if (tdts < 5)
                    {
                    testobj.UpdateTestResult(TestResult.PASS);
                    }
                else
                    {
                    passMsg = "[FAIL]:";
                    testobj.UpdateTestResult(TestResult.FAIL);
                    }
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, nextPkt);
                string desc = passMsg + $"Measured Tdts is {StaticHelpers.FormatTime(tdts, Units.MILLI)} " +
                        $"from {currentPkt.msgType} {(StaticHelpers.FormatTime(currentPkt.dStartTime, Units.MILLI))} to {nextPkt.msgType} " +
                        $"{StaticHelpers.FormatTime(nextPkt.dStartTime, Units.MILLI)}, Limit: tdts ≤ 5000ms ";
                // The per-pair description goes only to the debug log at Error level. The
                // sub-result gets the summaries written after the loop.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, desc);

                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex?.ToString());
                }
            }
        #endregion
        }
    /// <summary>
    /// Accumulates the gap statistics for one pair kind. The two packet fields hold the most
    /// recently timed pair, and Desc is the label used in summaries.
    /// </summary>
    public class PktTimimgStatus
        {
        public QIMsg currentMsgPkt;
        public QIMsg nextMsgPkt;
        public double minTimeDiff;
        public double maxTimeDiff;
        public int totaloccurence;
        public string Desc = "";


        public PktTimimgStatus(string desc)
            {
            this.currentMsgPkt = null;
            this.nextMsgPkt = null;
            // The extreme seeds guarantee that the first real gap replaces both min and max. They
            // are read only once totaloccurence is above 0.
            this.minTimeDiff = double.MaxValue;
            this.maxTimeDiff = double.MinValue;
            this.totaloccurence = 0;
            this.Desc = desc;
            }
        }
    }
