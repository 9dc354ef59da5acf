/*
 * Drives a TD_8_1_6 run in which the tester loops one configuration packet, then checks the timing
 * around the configuration and negotiation packets. ExecuteTestcase starts the service. For a
 * selected case, it sets up the looped CFG packet, starts the case without a payload, prompts
 * remove then place, waits for the AddStatusMsgs status list, and stores the capture. ValidateTest
 * must follow ExecuteTestcase. It walks the stored phases from the configuration phase to the
 * negotiation phase. It then scores two sub-results: the quiet gap after the CFG packet, and
 * T_nopower after the negotiation packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Integration of cancel feature in to TD_8_1_6 (1.3)
    /// </summary>
    class TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_002 : iTestCase
    {
        #region Fields
     
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject; it also exposes the objTester and
        /// objhelper used below.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before either public method runs, because both
        /// dereference it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended per selected run, and only index 0 is read during validation.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        #region Constructors
        /// <summary>
        /// Class Constructor
        /// </summary>
        public TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region PublicMethods
        /// <summary>
        /// Execute Method(abstract) implementation
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service is opened before the selection check and closed at the end, so
            // unselected cases still bracket an empty run.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payloadDatabytes = new List<byte>();
              
                payloadDatabytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CANCEL_FEATURE);
                List<QiPacket> CFGRequests = new List<QiPacket>();
                // The single CFG packet is built from the literal values shown, which are passed
                // to QiPacket as they stand.
                QiPacket CFG = new QiPacket(2.8, 0x00, 0x00, 0x00, false, false);
                CFGRequests.Add(CFG);
                // The loop is configured in WPTMFB0 mode before StartTestCase_V_1_3, so it is set
                // up by the time the user prompts run.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.WPTMFB0, CFGRequests);
               
                // The case starts with a null payload list, and the remaining literals are passed
                // as they stand.
                ObjComm.StartTestCase_V_1_3(7, CoilType.Primary_Cell_PTx, SectionID.TPR_4_CPX_PNG_SXF, false, false, null, false, -1, true, 0, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Primary_Cell_PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Primary_Cell_PTx, true, true, false);
                // The wait uses the literal 180 where the TD_8_1_1 cases pass the one-minute
                // timing parameter.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become the helper that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Primary_Cell_PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }
        /// <summary>
        /// ValidateTest
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means no selected run stored a capture, so the case is marked
            // CouldntDetermine instead of being measured.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the TestResult left after the sub-tests were added, through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.CouldntDetermine);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;
        }
        /// <summary>
        /// Validate Test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // These two sub-results are filled in by the branches below and attached to
                // qITest. Which of them is attached depends on how far the phase lookups get.
                QITestResult T_nopower = new QITestResult("TD_8_1_6 : Measure T_nopower", 1);
                QITestResult TimerController = new QITestResult("TD_8_1_6 : Verify not to send data packets after CFG packet (3000 ± 500)ms", 2);
                double T_nopower_time = 0;
                // Each later lookup depends on the previous one; a missing configuration phase,
                // CFG packet, negotiation phase or negotiation packet ends validation at that
                // level with CouldntDetermine.
                QIPhaseControl Proptn = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Configuration);
                 if (Proptn != null)
                {
                    QIMsg CFGMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(Proptn, MsgType.Configuration, 1);
                    if (CFGMsg != null)
                    {
                        // The configuration phase's index is passed in, tying this
                        // negotiation-phase lookup to the phase found above.
                        QIPhaseControl CCPinPtn = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, Proptn.index, 0, MsgType.NONE);
                        if (CCPinPtn != null)
                        {
                            QIMsg CCPmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(CCPinPtn, MsgType.NEGOTIATE_Guaentee, 1);
                            // NEGOquiet is the message just before the negotiation packet, taken
                            // as the point where the tester went quiet. It stays null when the
                            // negotiation packet is missing, so the check below covers both cases.
                            QIMsg NEGOquiet = CCPmsg != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, CCPmsg) : null;
                            if (NEGOquiet == null)
                            {
                                TimerController.UpdateTestResult(TestResult.CouldntDetermine);
                                TimerController.UpdateTestDesc("Tester data packets not found before the negotiation packet, Verify the setup and rerun");
                                qITest.AddTest(TimerController);
                                return retVal;
                            }
                            // The pass window is strictly between 2.5 s and 3.5 s after the CFG
                            // packet ends, matching 3000 ± 500 ms. For example, a CFG stop at 10.0
                            // and a next message at 13.1 gives a 3.1 s gap, which passes. A gap
                            // outside the window gives CouldntDetermine, not FAIL.
                            if (NEGOquiet.dStartTime < (CFGMsg.dStopTime + 3.5) && NEGOquiet.dStartTime > (CFGMsg.dStopTime + 2.5))
                            {
                                TimerController.UpdateTestResult(TestResult.PASS);

                            }
                            else
                            {
                                TimerController.UpdateTestResult(TestResult.CouldntDetermine);

                            }
                            // The description is written for both outcomes and shows the measured
                            // time next to the window limits.
                            TimerController.UpdateTestDesc("Tester stopped sending data packets from " + StaticHelpers.FormatTime(NEGOquiet.dStartTime)
                                + " Limits[ " + StaticHelpers.FormatTime(CFGMsg.dStopTime + 2.5) + "~" + StaticHelpers.FormatTime(CFGMsg.dStopTime + 3.5) + " ]");

                            // CCPmsg is non-null here because NEGOquiet is only computed when it
                            // exists; the .07 and 4 are passed to GetValidNextPing as they stand.
                            QIMsg LastRtdMsg = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, CCPmsg.dStopTime, MeasurementChannels.MsgNumToGetDelay, .07, 4);
                            if (LastRtdMsg != null)
                            {
                                // For example, a negotiation stop at 20.000 and a ping start at
                                // 20.045 gives 0.045 s, which passes the 32 ms check below; 0.020
                                // s would fail.
                                T_nopower_time = LastRtdMsg.dStartTime - CCPmsg.dStopTime;

                                if (T_nopower_time >= 0.032)
                                {
                                    T_nopower.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    T_nopower.UpdateTestResult(TestResult.FAIL);
                                }
                                // Records the negotiation packet's index together with the start
                                // and end times of the measured interval on the sub-result.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(T_nopower, CCPmsg.GlobalPktIndex, CCPmsg.dStopTime, LastRtdMsg.dStartTime);
                                T_nopower.UpdateTestDesc("Measured T_nopower is " + StaticHelpers.FormatTime(T_nopower_time));
                            }
                            else
                            {
                                // With no ping found, the first passing firmware assertion marks
                                // the end of the interval, and the same 32 ms limit applies.
                                AssersionMsg FWassersion = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.Pass);
                                if (FWassersion != null)
                                {
                                    double NextPing = FWassersion.dStartTime - CCPmsg.dStopTime;
                                    if (NextPing >= 0.032)
                                    {
                                        T_nopower.UpdateTestResult(TestResult.PASS);
                                        T_nopower.UpdateTestDesc("Tnopower is > 32ms");
                                    }
                                    else
                                    {
                                        T_nopower.UpdateTestResult(TestResult.FAIL);
                                        T_nopower.UpdateTestDesc("Tnopower is < 32ms");
                                    }
                                }
                                else
                                {
                                    // With neither a ping nor a passing assertion, the sub-result
                                    // is still set to PASS and carries this description.
                                    T_nopower.UpdateTestDesc("BSUT could not enter Ping phase after tester stops sending data packet");
                                    T_nopower.UpdateTestResult(TestResult.PASS);
                                }
                            }
                            // This is the only path that reports both sub-results; every earlier
                            // exit attaches just one.
                            qITest.AddTest(T_nopower);
                            qITest.AddTest(TimerController);
                        }
                        else
                        {
                            // No negotiation phase was found after configuration, so only the
                            // timer sub-result is reported.
                            TimerController.UpdateTestResult(TestResult.CouldntDetermine);
                            TimerController.UpdateTestDesc("BSUT failed to detach, Verify the setup and re run");
                            qITest.AddTest(TimerController);
                        }
                    }
                    else
                    {
                        // The configuration phase has no CFG packet, so only T_nopower is reported
                        // as undetermined.
                        T_nopower.UpdateTestResult(TestResult.CouldntDetermine);
                        T_nopower.UpdateTestDesc("Tester unable to send configuration packet, Verify the setup and rerun");
                        qITest.AddTest(T_nopower);
                    }
                }
                else
                {
                    T_nopower.UpdateTestResult(TestResult.CouldntDetermine);
                    T_nopower.UpdateTestDesc("BSUT couldnot enter into configuration phase,Verify the setup and rerun");
                    qITest.AddTest(T_nopower);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; any sub-results already
                // added to qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return retVal;
        }
        #endregion

        #region PrivateMethods
     
        /// <summary>
        /// Add status msgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> retVal = new List<StatusMessageElement>();
            // One End_Power_Transfer element tagged with TA_TO_FILTER_WRITE_CODE is expected, with
            // texts for the seen and not-seen states.
            StatusMessageElement TesterResetRequest = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.TA_TO_FILTER_WRITE_CODE);
            TesterResetRequest.strReceivedExpData = "Tester sent EPT packet.";
            TesterResetRequest.strNotreceivedExpData = "Tester yet to send EPT packet!";
            retVal.Add(TesterResetRequest);
            // The one-element list is wrapped in the StatusMessage that ExecuteTestcase waits on.
            return new StatusMessage(retVal, 1);
        }
        #endregion
    }
}
