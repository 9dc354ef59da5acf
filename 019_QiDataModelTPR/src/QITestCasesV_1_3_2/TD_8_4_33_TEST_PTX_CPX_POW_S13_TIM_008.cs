/*
 * Runs one compliance test case in two stages: ExecuteTestcase captures tester traffic and
 * ValidateTest grades it into numbered child results. ExecuteTestcase starts the service and, only
 * for a selected test, does the following in order: builds a message-type payload, starts the test
 * on a PTx_A12 coil, stops and restarts power transfer, waits for the status messages from
 * AddStatusMsgs, and stores the capture as a QIvalidationhelper. ValidateTest depends on that
 * capture, since it reads only the first stored helper. It checks for a power transfer phase
 * holding SetParameter_1, then the first such packet, then five
 * Ping_4/ChargeStatus_3/SetParameter_1 sequences with response times, and finally the spacing of
 * five responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// All state lives in the three fields below, which the constructor fills. The properties
    /// expose them unchanged, so the comm object or helper list can be swapped before either stage.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_008 : iTestCase
    {
        /// <summary>
        /// Property to Get/Set the TestCaseDetails object
        /// </summary>
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        /// <summary>
        /// Get/Set the QITesterComm Object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Get/Set the List of qIvalidationhelpers
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #region Private Fields
        /// <summary>
        /// Taken from GetTesterCommCfgObject in the constructor. Every tester call in both stages
        /// goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty. Each ExecuteTestcase run appends at most one helper, and ValidateTest
        /// reads only index 0, so helpers from later runs are not graded unless the list is
        /// replaced.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private Fields

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Executes the test-case operations which invokes the underlying framework / lib API
        /// </summary>
        /// <returns>Output true or false</returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Start_Service runs before the selection check, so the Stop_Service call further down
            // is paired with it for both selected and unselected tests.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test captures nothing and leaves the list empty, so ValidateTest
            // reports NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Selecting Message type
                List<byte> _msgType = new List<byte>();
                // The payload is the type byte followed by the bytes UpdatePayload returns for the
                // same value.
                _msgType.Add(Convert.ToByte(55));
                _msgType.AddRange(ObjComm.objhelper.UpdatePayload(55));

                //selecting CoilType --> A2 or A12
                CoilType _ctType = CoilType.PTx_A12;

                ObjComm.StartTestCase_V_1_3(3, _ctType, SectionID.Sect8_4_2_1_1_Power_Transfer_Control, true, true, _msgType, false);
                // Power transfer is stopped and then started again, in that order, before the
                // wait.
                ObjComm.Pol_UserInteractions(TestAction.StopPowerTransfer, _ctType);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, _ctType);
                // Blocks on ObjComm until the elements from AddStatusMsgs are met or the
                // two-minute delay expires. The arguments 10 and iFWmsupdateCount pass through
                // unchanged.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Getupdatedmsgs is read after the wait, so the helper holds the whole capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase, _ctType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // bRetVal is never changed, so the method returns false. The output of the run is the
            // appended helper.
            return bRetVal;
        }

        /// <summary>
        /// Validates the test-case and returns the computed result
        /// </summary>
        /// <returns>Output true or false</returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's own TestResult back into UpdateTestResult once child
                // results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no helper there is nothing to grade, so the test is marked NOT_EXECUTED
                // with a re-run hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        /// <summary>
        /// Appends children with indexes 1 to 5 to qITest. bRetVal stays false on every path.
        /// Exceptions are logged and swallowed, and children added before the exception stay in
        /// qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult Outer = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult ADT_3o_success = new QITestResult("TD_8_4_33 : Verify ADT/3o packet", 2);
                QITestResult IP = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                QITestResult Tresp = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/3o packet", 4);
                QITestResult Tresp_resp = new QITestResult("TD_8_4_33 : Verify ADT/3o response packets timing", 5);
                // These two app modes relabel every result as TD_8_4_34, with the same indexes.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.Authenticated_Firmware_Load || LordeLix.QIHelper.QIAppmode == QIAppMode.Sector_Erase)
                {
                    Outer = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                    ADT_3o_success = new QITestResult("TD_8_4_34 : Verify ADT/3o packet", 2);
                    IP = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                    Tresp = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/3o packet", 4);
                    Tresp_resp = new QITestResult("TD_8_4_34 : Verify ADT/3o response packets timing", 5);
                }

                // Used only as an existence test. If it is null, the sole child added is Outer, as
                // NOT_EXECUTED.
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.SetParameter_1, -1, MsgDecodedEnum.ADTcontrolPCTX_0);

                if (PowerTransferPhase != null)
                {
                    // The GetMaxPhaseMsgs result replaces the lookup result and is the phase used
                    // by every later step.
                    PowerTransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.SetParameter_1);

                    Outer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Outer);

                    // If no SetParameter_1 packet is found, this result alone is added, as
                    // NOT_EXECUTED, and the later checks are skipped.
                    QIMsg ADT_3o = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.SetParameter_1, 1);
                    if (ADT_3o != null)
                    {
                        ADT_3o_success.UpdateTestResult(TestResult.PASS);
                        ADT_3o_success.UpdateTestDesc("Tester sent ADT packet at " + StaticHelpers.FormatTime(ADT_3o.dStartTime, Units.mS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADT_3o_success, ADT_3o.GlobalPktIndex, ADT_3o.dStartTime, ADT_3o.dStopTime);
                        qITest.AddTest(ADT_3o_success);

                        // The expected order within one sequence. A match must contain exactly
                        // these 3 messages.
                        List<MsgType> mslist = new List<MsgType>() { MsgType.Ping_4, MsgType.ChargeStatus_3, MsgType.SetParameter_1 };
                        List<MsgType> _ActualMsgs;
                        // Five passes, with i handed to the sequence search. Each pass adds one IP
                        // and one Tresp result, ten in total.
                        for (int i = 0; i < 5; i++)
                        {
                            List<QIMsg> _temp2 = ObjComm.objhelper.GetQImsgSequencefromList(PowerTransferPhase.qIMsgs, mslist, out _ActualMsgs, i);
                            // Fresh objects on every pass give each occurrence its own entry in
                            // qITest.
                            IP = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            Tresp = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/3o packet", 4);

                            if (LordeLix.QIHelper.QIAppmode == QIAppMode.Authenticated_Firmware_Load || LordeLix.QIHelper.QIAppmode == QIAppMode.Sector_Erase)
                            {
                                IP = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                Tresp = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/3o packet", 4);
                            }
                            // A partial match marks both results NOT_EXECUTED. The description
                            // shows i + 1, so pass i = 0 reads "for 1 time.".
                            if (_temp2.Count == mslist.Count)
                            {
                                // More than one entry in _ActualMsgs marks IP NOT_EXECUTED, yet
                                // the timing below is still measured.
                                if (_ActualMsgs.Count > 1)
                                {
                                    IP.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    IP.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3o");
                                }
                                else
                                {
                                    IP.UpdateTestResult(TestResult.PASS);
                                    IP.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/3o at " + StaticHelpers.FormatTime(_temp2.First().dStartTime, Units.mS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(IP, _temp2.First().GlobalPktIndex, _temp2.First().dStartTime, _temp2.First().dStopTime);
                                }

                                // The response is sought among all of the helper's captured
                                // messages, and the message used is the sequence's last one.
                                QIMsg rpsrespond = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _temp2.Last(), MsgDecodedEnum.ADTcontrolPCTX_0);
                                if (rpsrespond != null)
                                {
                                    // Tres is the gap between the packet's end and the response's
                                    // start. For example, a stop at 2000.0 and a start at 2007.5
                                    // give 7.5, graded against the inclusive min-max bounds.
                                    double Tres = rpsrespond.dStartTime - _temp2.Last().dStopTime;


                                    if (Tres >= ObjComm.QITimingParameters.t_Response_min && Tres <= ObjComm.QITimingParameters.t_Response_max)
                                        Tresp.UpdateTestResult(TestResult.PASS);
                                    else
                                        Tresp.UpdateTestResult(TestResult.FAIL);
                                    // Index and timing are mapped before the description is set.
                                    // Both are set in each case, so the result carries both either
                                    // way.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Tresp, rpsrespond.GlobalPktIndex, rpsrespond.dStartTime, rpsrespond.dStopTime);

                                    Tresp.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(Tres, Units.mS) + " at " + StaticHelpers.FormatTime(rpsrespond.dStartTime, Units.mS));
                                }
                                else
                                {
                                    Tresp.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    Tresp.UpdateTestDesc("No Response is observed for ADT/3o packet at " + StaticHelpers.FormatTime(_temp2.Last().dStartTime, Units.mS));
                                }
                            }
                            else
                            {
                                IP.UpdateTestResult(TestResult.NOT_EXECUTED);
                                IP.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3o for " + (i + 1).ToString() + " time.");
                                Tresp.UpdateTestResult(TestResult.NOT_EXECUTED);
                            }

                            qITest.AddTest(IP);
                            qITest.AddTest(Tresp);
                        }


                        // Every SetParameter_1 packet in the phase is collected, and packets with
                        // no response are dropped.
                        List<QIMsg> ADT_3o_control_Packets = PowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.SetParameter_1);
                        List<QIMsg> ADT_3o_Response_Packets = new List<QIMsg>();
                        foreach (QIMsg qim in ADT_3o_control_Packets)
                        {
                            QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qim, MsgDecodedEnum.ADTcontrolPCTX_0);
                            if (response != null)
                                ADT_3o_Response_Packets.Add(response);
                        }

                        // With at least five responses, a fifth start less than 60 after the first
                        // adds no Tresp_resp entry. For example, starts at 5 and 50 differ by 45.
                        // Fewer responses, or a gap of 60 or more, adds Tresp_resp as
                        // NOT_EXECUTED.
                        if (ADT_3o_Response_Packets.Count >= 5)
                        {
                            if ((ADT_3o_Response_Packets[4].dStartTime - ADT_3o_Response_Packets[0].dStartTime) < 60)
                            { }
                            else
                            {
                                Tresp_resp.UpdateTestDesc("5 responses not received within 60 sec");
                                Tresp_resp.UpdateTestResult(TestResult.NOT_EXECUTED);
                                qITest.AddTest(Tresp_resp);
                            }
                        }
                        else
                        {
                            Tresp_resp.UpdateTestDesc("5 responses not received within 60 sec");
                            Tresp_resp.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest.AddTest(Tresp_resp);
                        }
                    }
                    else
                    {
                        ADT_3o_success.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ADT_3o_success.UpdateTestDesc("Tester unable to send ADT/3o data packet.");
                        qITest.AddTest(ADT_3o_success);
                    }
                }
                else
                {
                    Outer.UpdateTestResult(TestResult.NOT_EXECUTED);
                    Outer.UpdateTestDesc("Tester unable to send ADT/3o data packet.");
                    qITest.AddTest(Outer);
                }
                return bRetVal;
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id, and execution falls through to return
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Method to Add Status Messages to a list
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds two expected elements, ChargeStatus_3 and SetParameter_1, given 1 and 2 in
            // turn and text for the received and missing cases. Both are wrapped in a
            // StatusMessage with 2, which waitforvalidMsgs uses during capture.
            List<StatusMessageElement> lstmsgs = new List<StatusMessageElement>();

            StatusMessageElement tempmsg = new StatusMessageElement(MsgType.ChargeStatus_3, false, 1, MsgDecodedEnum.ADTcontrolPCTX_0);
            tempmsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            tempmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstmsgs.Add(tempmsg);

            StatusMessageElement tempmsg1 = new StatusMessageElement(MsgType.SetParameter_1, false, 2, MsgDecodedEnum.ADTcontrolPCTX_0);
            tempmsg1.strReceivedExpData = "Tester sent ADT/3o data packet.";
            tempmsg1.strNotreceivedExpData = "Tester yet to send ADT/3o data packet, please adjust the coil!";
            lstmsgs.Add(tempmsg1);

            return new StatusMessage(lstmsgs, 2);
        }

        #endregion Public Methods
    }
}
