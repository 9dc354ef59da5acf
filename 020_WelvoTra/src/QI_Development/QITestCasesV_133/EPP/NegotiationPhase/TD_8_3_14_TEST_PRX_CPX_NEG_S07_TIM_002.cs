/*
 * Runs one negotiation-phase timing test by capturing packets and then checking the gaps between
 * each captured data packet and the response before it. ExecuteTestcase starts packet logging,
 * runs the test sequence if the case is selected, waits for messages and stores them as one
 * validation helper, then stops logging. ValidateTest takes that stored helper and hands it to
 * ValidateSubtest. ValidateSubtest finds the negotiation phase and the data packets in it, and
 * requires an earlier configuration phase. It then measures Tstart and Tsilent for each data
 * packet and adds both sub-results to the test result.
 */
using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Generic;
using static WelvoTra.ModuleHelperTPT;
using System;
using System.Reflection;
using System.Linq;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    public class TD_8_3_14_TEST_PRX_CPX_NEG_S07_TIM_002 : iTestCase
    {
        #region Public Properties
        /// <summary>
        /// Object of TestCaseDetails Class
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Object of TestComm class to interact with Test Interface
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// List of QI Validation Helper object which consists all the data required for a current test case Validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Private member variables
        /// <summary>
        /// The three fields back the public properties and are filled in the constructor, so
        /// ExecuteTestcase and ValidateTest can run on the same list of captured helpers.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Public Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_3_14_TEST_PRX_CPX_NEG_S07_TIM_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // This sets a static flag shared through ModuleHelperTPT, so it holds for any later
            // user of that helper and not only for this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// This function include number of steps required to execute a test case.
        /// Test procedure present in specifications must be included in this function
        /// </summary>
        /// <returns> return true if the test case is successfully executed and false otherwise </returns>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start Packet Logging Service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);// control SID R1 :: 2.23 in PRx 1.33



            // An unselected case still starts and stops logging but adds no helper, so
            // ValidateTest later reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The section, the arguments 3 and 1, and the coil type choose which sequence the
                // tester runs; they are passed through unchanged.
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase_Supported_Requests_Section_7_2_3_1, 3, 1, CoilType.AirGap_A10XP);

                // Below function waits untill all the sequences are captured and displays the captured sequence count
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());  // By default Time Stamps are enabled for all & add any additional cmd if required.
                // Messages are read only after the wait returns, so the helper holds everything
                // captured up to that point.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default_Presence_of_data_packets_in_Negotiation_phase, testCase.TestResultObject.TestCoilType));
            }


            // Stop the Packet Logging Service
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first helper is validated; ExecuteTestcase adds at most one per
                    // run.
                    result = this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // This writes the overall result back through UpdateTestResult after the
                    // sub-checks have changed it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;

            QITestResult Tstart = new QITestResult("TD_8_3_14 : Verify Tstart for the packets", 1);
            QITestResult Tsilent = new QITestResult("TD_8_3_14 : Verify Tsilent for the packets", 2);
            try
            {
                QIPhaseControl srq_neg_control = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_Ph);

                //  if srq_neg_control is available then we hadd successfully moved into negotion phase
                if (srq_neg_control != null)
                {
                    // The first Specific_Request whose decoded Request is 0 marks a cut-off; only
                    // data packets that start before it are timed.
                    QIMsg srq_control_en = srq_neg_control.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && 
                                                                            x.iMsgElements.GetMsgElement (MsgDecodedEnum.Request).DecodedVal == 0);
                    //  Data packets befor srq 0
                    List<QIMsg> data_pkts = new List<QIMsg>();
                    if (srq_control_en != null)
                    {
                        data_pkts = srq_neg_control.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data_Pkt && x.dStartTime < srq_control_en.dStartTime);
                    }
                    else
                    {
                        // With no such packet, every data packet in the phase is timed.
                        data_pkts = srq_neg_control.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data_Pkt);
                    }
                    if (data_pkts.Count > 0)
                    {
                        // The configuration phase found here sits before the negotiation phase's
                        // index; without it the timing checks are skipped and the case is
                        // INCOMPLETE.
                        QIPhaseControl Last_cfg_control = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Configuration_Ph, srq_neg_control.index);
                        if (Last_cfg_control != null)
                        {
                            // Only the presence of a Configuration packet is checked. Its contents
                            // are not used in the timing below.
                            QIMsg cfg_pkt = Last_cfg_control.qIMsgs.Find(y => y.msgType == MsgType.Configuration);

                            if (cfg_pkt != null)
                            {
                                double T_start = -1;
                                double T_silent = -1;
                                foreach (QIMsg pkt in data_pkts)
                                {
                                    // The search covers all captured messages, not just this
                                    // phase, and takes the last Bid-category message in list order
                                    // that starts before the packet as the preceding response.
                                    List<QIMsg> Pre_Pkts = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Bid && x.dStartTime < pkt.dStartTime);
                                    QIMsg prepkt = Pre_Pkts?.LastOrDefault();
                                    if (prepkt != null)
                                    {
                                        // Example in seconds: a response stopping at 2.000 and a
                                        // packet starting at 2.008 with its header at 2.015 give
                                        // Tsilent 0.008 and Tstart 0.015, and both checks pass.
                                        T_silent = pkt.dStartTime - prepkt.dStopTime;
                                        T_start = pkt.dStartheaderTime - prepkt.dStopTime;

                                        // Once a check has failed it is not re-evaluated, so the
                                        // first failing packet's mapping is kept and later packets
                                        // cannot turn it back to PASS.
                                        if (Tstart.TestResult != TestResult.FAIL)
                                        {
                                            // The check passes only when Tstart is between 0.0115
                                            // and 0.019 inclusive, which the PASS text gives as
                                            // 11.5 ms to 19 ms.
                                            if (T_start < 0.0115 || T_start > 0.019)
                                            {
                                                Tstart.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.objhelper.UpdateTestResultswithMapping(Tstart, prepkt.GlobalPktIndex, prepkt.dStopTime, pkt.dStartheaderTime, "Measured Tstart is " + StaticHelpers.FormatTime(T_start, Units.MILLI));
                                            }
                                            else
                                            {

                                                Tstart.UpdateTestResult(TestResult.PASS);

                                            }
                                        }

                                        if (Tsilent.TestResult != TestResult.FAIL)
                                        {
                                            // Only values below 0.006 fail, so a gap of exactly
                                            // 0.006 counts as a pass.
                                            if (T_silent < 0.006)
                                            {
                                                Tsilent.UpdateTestResult(TestResult.FAIL);

                                                ObjComm.objhelper.UpdateTestResultswithMapping(Tsilent, prepkt.GlobalPktIndex, prepkt.dStopTime, pkt.dStartTime, "Measured Tsilent is " + StaticHelpers.FormatTime(T_silent, Units.MILLI));


                                            }
                                            else
                                            {

                                                Tsilent.UpdateTestResult(TestResult.PASS);

                                            }
                                        }
                                    }
                                    else
                                    {

                                        // When a packet has no preceding response, the whole test
                                        // is marked INCOMPLETE and the loop stops. Tstart and
                                        // Tsilent are still added below, keeping whatever results
                                        // earlier packets gave them.
                                        ObjComm.objhelper.UpdateTestResultswithMapping(testobj, pkt, "TPT failed to transmit response before " + EnumHelper.GetEnumDescription(pkt.msgType, true) + " packet");
                                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                                        break;
                                    }
                                }

                                if (Tstart.TestResult == TestResult.PASS)
                                {

                                    // The PASS mapping spans from the first data packet's start to
                                    // the last one's stop.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Tstart, data_pkts.First().GlobalPktIndex, data_pkts.First().dStartTime, data_pkts.Last().dStopTime, "All measured time intervals Tstart satisfy 11.5 ms ≤ Tstart ≤ 19 ms");
                                }
                                if (Tsilent.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Tsilent, data_pkts.First().GlobalPktIndex, data_pkts.First().dStartTime, data_pkts.Last().dStopTime, "All measured time intervals Tsilent satisfy Tsilent > 6 ms");
                                }


                                // Both sub-results are added even when one has failed; a failing
                                // one already holds the mapping to the offending packet.
                                testobj.AddTest(Tstart, true);
                                testobj.AddTest(Tsilent, true);
                            }
                            else
                            {

                                testobj.UpdateTestDesc("TPT failed to log CFG packet");
                                testobj.UpdateTestResult(TestResult.INCOMPLETE);

                            }
                        }
                        else
                        {
                            testobj.UpdateTestDesc("PRx failed to enter configuration phase, verify the setup and rerun");
                            testobj.UpdateTestResult(TestResult.INCOMPLETE);

                        }
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
                else
                {

                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }

            return result;
        }
        #endregion
        /// <summary>
        /// Returns an empty element list with 1; this is the status message passed to
        /// waitforvalidMsgs during capture.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();

            return new StatusMessage(msgs, 1);
        }

    }
}
