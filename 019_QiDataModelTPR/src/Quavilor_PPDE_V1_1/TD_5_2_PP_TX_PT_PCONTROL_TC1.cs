/*
 * Runs one power-control test case against a Qi receiver under test. ExecuteTestcase drives the
 * tester through a load and proprietary-packet sequence and stores the captured messages.
 * ValidateTest then passes that capture to ValidateTest1, which grades seven subtests. The two
 * calls must run in that order on the same instance, because the only state they share is the
 * qIvalidationhelpers list that ExecuteTestcase fills. ValidateTest1 grades as a chain: each later
 * subtest is reached only when the packet or load event it is anchored to was found, and a missing
 * anchor ends that branch with a Warning. AddStatusMsgs supplies the prompts used while waiting
 * for messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// The three public properties are plain wrappers over the private fields, so assigning one
    /// replaces the object that the methods read.
    /// </summary>
    class TD_5_2_PP_TX_PT_PCONTROL_TC1 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the comm configuration from QI_TesterCommCfg.GetTesterCommCfgObject and starts
        /// with an empty helper list, so ValidateTest sees no capture until ExecuteTestcase has
        /// added one. testCase stays null until the caller sets it, and both main methods
        /// dereference it.
        /// </summary>
        public TD_5_2_PP_TX_PT_PCONTROL_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Brackets the run with Start_Service and Stop_Service, both keyed by the test id. The
        /// tester sequence and the capture happen only when the case is marked selected; otherwise
        /// nothing is added to the helper list. RetVal is never changed here, so the method returns
        /// false on both paths.
        /// </summary>
        public bool ExecuteTestcase()
        {
            Boolean RetVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Opens the PCONTROL section with the reference receiver coil before any load
                // interaction is issued.
                ObjComm.startTestCaseQuavilorPpdeV110(3, CoilType.Reference_TPR, SectionID_PPDE_1_0.PCONTROL, true, true, true);

                // Applies the 10 ohm load through the maximum transmitter coil setting, then
                // pauses with WaitFor(500) before the PP_SET and load interaction is triggered.
                ObjComm.Pol_UserInteractions(TestAction.Apply_10Ohm_load, CoilType.Maximum_TPT);
                ObjComm.WaitFor(500);

                //Assert PP_Set 5V & Switch load to 1A
                ObjComm.Pol_UserInteractions(TestAction.AssertPP_Set_and_SwitchLoad_to_1A, CoilType.Reference_TPR);

                //Wait for 60sec & Once the reported errors are processed, wait for 5 minutes
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Wraps everything captured during the wait into one helper. ValidateTest reads
                // only index 0 and the list is never cleared, so a second run on the same instance
                // appends an entry that is never graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Reference_TPR));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return RetVal;
        }

        /// <summary>
        /// Grades the capture from ExecuteTestcase. When there is no capture, for example because
        /// the case was not selected, the whole case is marked Warning with a re-run hint and
        /// ValidateTest1 is not called.
        /// </summary>
        public bool ValidateTest()
        {
            Boolean RetVal = false;

            if(qIvalidationhelpers.Count > 0)
            {
                RetVal = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after ValidateTest1 has added its
                // subtests to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }   

              return RetVal;
        }

        /// <summary>
        /// Grades steps a to e in order against one capture, adding each subtest to qITest as soon
        /// as it is decided. If an exception is thrown midway, it is only logged: subtests added
        /// before it stay, and the later ones are absent. The return value is never set to true.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean RetVal = false;

            try
            {
                List<QIMsg> ptrWindowPostCEMsgs;

                // All seven subtest results are created up front with fixed indexes 1 to 7, but
                // each one is added to qITest only when the chain reaches it.
                QITestResult TC1_Regulateto5V = new QITestResult("TD_5_2 : Regulate to 5V", (int)QITestResultIndex.TestIndex_1);
                QITestResult TC1_Switch_to_500mA = new QITestResult("TD_5_2 : Switch load current to 500mA", (int)QITestResultIndex.TestIndex_2);
                QITestResult TC1_Verify10ConsecutiveControlErrorPackets = new QITestResult("TD_5_2 : Verify 10 consequent control error packets", (int)QITestResultIndex.TestIndex_3);
                QITestResult TC1_Verify_Request_PP_TX = new QITestResult("TD_5_2 : Verify Request_PP_TX(0x28 0x0C 0x00)", (int)QITestResultIndex.TestIndex_4);
                QITestResult TC1_Verify40ConsecutiveControlErrorPackets = new QITestResult("TD_5_2 : Verify 40 consequent control error packets", (int)QITestResultIndex.TestIndex_5);
                QITestResult TC1_Verify_PP_SET = new QITestResult("TD_5_2 : Verify PP_SET(0x28 0x06 0x2C)", (int)QITestResultIndex.TestIndex_6);
                QITestResult TC1_Regulateto10V = new QITestResult("TD_5_2 : Regulate to 10V", (int)QITestResultIndex.TestIndex_7);

                // Locates the power transfer phase that carries proprietary data; its message list
                // is the search space for every packet-based step below. If no such phase is
                // found, only the 5V subtest is recorded, as a Warning.
                QIPhaseControl qIPhase_CE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, CENegoCtrl.None, 40, MsgType.ProprietaryData);
                if (qIPhase_CE != null)
                {
                    //Step a
                    ObjComm.objhelper.validateVR(TC1_Regulateto5V, qIPhase_CE.qIMsgs, 5.0, 5, true);
                    qITest.AddTest(TC1_Regulateto5V);
                    // Only a passing 5V regulation lets the later steps run. A FAIL or Warning
                    // here leaves just this one subtest in the report.
                    if (TC1_Regulateto5V.TestResult == TestResult.PASS)
                    {
                        //Step b
                        AssersionMsg asrEloadMsg_500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.eResistance, -1, 0);
                        // Looks first for a load assertion of exactly 500 mA. Only if none matches
                        // does it accept any assertion in the 490 to 510 mA band, so a 497 mA
                        // assertion is found by the second search.
                        if (asrEloadMsg_500mA == null)
                            asrEloadMsg_500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490.0, 510.0, EloadMode.eResistance, -1);
                        // The start time of this load assertion opens the window used to count
                        // control error packets in step c.
                        if (asrEloadMsg_500mA != null)
                        {
                            TC1_Switch_to_500mA.UpdateTestResult(TestResult.PASS);
                            TC1_Switch_to_500mA.UpdateTestDesc(string.Format("Tester applied 500mA load current at {0}", StaticHelpers.FormatTime(asrEloadMsg_500mA.dStartTime, Units.MILLI)));
                            // Ties the subtest to the assertion's global packet index and its
                            // start and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TC1_Switch_to_500mA, asrEloadMsg_500mA.GlobalPktIndex, asrEloadMsg_500mA.dStartTime, asrEloadMsg_500mA.dStopTime);
                            qITest.AddTest(TC1_Switch_to_500mA, true);

                            //Step c : 10 CE 
                            QIMsg Prop28 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.ProprietaryData, MsgDecodedEnum.PP_SET, 12);
                            // The Request_PP_TX packet closes the step c window and opens the step
                            // d window. If it is missing, the later steps are skipped and only
                            // this packet's subtest is reported, as a Warning.
                            if (Prop28 != null)
                            {
                                // Counts control error packets whose start time lies between the
                                // 500 mA assertion and the Request_PP_TX packet, both ends
                                // included. For example, a load at 10.0 and a request at 12.0 give
                                // the window [10.0, 12.0]; 12 packets inside it mean PASS, while 9
                                // mean Warning.
                                ptrWindowPostCEMsgs = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= asrEloadMsg_500mA.dStartTime && x.dStartTime <= Prop28.dStartTime && x.msgType == MsgType.Control_Error);
                                // Falling short of the count yields Warning rather than FAIL, and
                                // the chain continues either way.
                                if (ptrWindowPostCEMsgs.Count >= 10)
                                {
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.PASS);
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestDesc("Tester sent 10 consequent control error packets");
                                    // The first and last packets in the window supply the start
                                    // index and the time span mapped to this subtest.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC1_Verify10ConsecutiveControlErrorPackets, ptrWindowPostCEMsgs.First().GlobalPktIndex, ptrWindowPostCEMsgs.First().dStartTime, ptrWindowPostCEMsgs.Last().dStopTime);
                                    qITest.AddTest(TC1_Verify10ConsecutiveControlErrorPackets, true);
                                }
                                else
                                {
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.Warning);
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestDesc("Tester failed to send 10 consequent control error packets");
                                    qITest.AddTest(TC1_Verify10ConsecutiveControlErrorPackets, true);
                                }

                                // Finding the Request_PP_TX packet is itself the pass condition
                                // for this subtest; nothing beyond the lookup is checked here.
                                TC1_Verify_Request_PP_TX.UpdateTestResult(TestResult.PASS);
                                TC1_Verify_Request_PP_TX.UpdateTestDesc(string.Format("Tester sent Request_PP_TX at {0}", StaticHelpers.FormatTime(Prop28.dStartTime, Units.MILLI)));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TC1_Verify_Request_PP_TX, Prop28.GlobalPktIndex, Prop28.dStartTime, Prop28.dStopTime);
                                qITest.AddTest(TC1_Verify_Request_PP_TX, true);

                                //Step d : 40 CE
                                QIMsg Prop28062C = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.ProprietaryData, MsgDecodedEnum.PP_SET, 6);
                                // This PP_SET packet closes the step d window. When it is absent,
                                // the 40-packet and 10V subtests are not graded, and only PP_SET
                                // is recorded, as a Warning.
                                if (Prop28062C != null)
                                {
                                    // Uses the same inclusive window rule as step c, now running
                                    // from the Request_PP_TX start time to the PP_SET start time,
                                    // and needs at least 40 control error packets.
                                    ptrWindowPostCEMsgs = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28.dStartTime && x.dStartTime <= Prop28062C.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (ptrWindowPostCEMsgs.Count >= 40)
                                    {
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.PASS);
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestDesc("Tester sent 40 consecutive control error packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TC1_Verify40ConsecutiveControlErrorPackets, ptrWindowPostCEMsgs.First().GlobalPktIndex, ptrWindowPostCEMsgs.First().dStartTime, ptrWindowPostCEMsgs.Last().dStopTime);
                                        qITest.AddTest(TC1_Verify40ConsecutiveControlErrorPackets, true);
                                    }
                                    else
                                    {
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.Warning);
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestDesc("Tester failed to send 40 consecutive control error packets");
                                        qITest.AddTest(TC1_Verify40ConsecutiveControlErrorPackets, true);
                                    }

                                    // As with Request_PP_TX, finding the packet is what passes
                                    // this subtest.
                                    TC1_Verify_PP_SET.UpdateTestResult(TestResult.PASS);
                                    TC1_Verify_PP_SET.UpdateTestDesc(string.Format("Tester sent PP_SET at {0}", StaticHelpers.FormatTime(Prop28062C.dStartTime, Units.MILLI)));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC1_Verify_PP_SET, Prop28062C.GlobalPktIndex, Prop28062C.dStartTime, Prop28062C.dStopTime);
                                    qITest.AddTest(TC1_Verify_PP_SET, true);

                                    //Step e
                                    int expectedVolt = 10000;
                                    // Takes the first timestamp status assertion whose description
                                    // contains the text "10000". It matches by substring and
                                    // searches the whole assertion list, not only entries after
                                    // the PP_SET packet.
                                    AssersionMsg asr10V = qIvalidationhelper.FWassersionMsgs.Find(x => 
                                    x.msgType == MsgType.TimestampStatus && x.MsgDesc.Contains(expectedVolt.ToString()));
                                    if (asr10V != null)
                                    {
                                        double adVal = 0.0, mVal = 0.0, sVal = 0.0;
                                         // Averages the measured value through RTDataManager,
                                         // starting 0.1 after the assertion's start time. mVal and
                                         // sVal are filled but not used here.
                                         adVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr10V.dStartTime + 0.1, 2, out mVal, out sVal);
                                        // Both limits are inclusive, so 10.42 passes and 10.6
                                        // fails. A found assertion always ends in PASS or FAIL.
                                        if (adVal >= 9.5 && adVal <= 10.5)
                                            TC1_Regulateto10V.UpdateTestResult(TestResult.PASS);
                                        else
                                            TC1_Regulateto10V.UpdateTestResult(TestResult.FAIL);
                                        TC1_Regulateto10V.UpdateTestDesc(string.Format("Measured TPR regulated voltage is: {0} Limit[9.5V ~ 10.5V], measured at: {1}", StaticHelpers.FormatVolt(adVal, Units.VOLTS, 3),
                                            StaticHelpers.FormatTime(asr10V.dStartTime, Units.MILLI)));
                                    }else
                                    {
                                        // When no 10V assertion is found, the result is Warning
                                        // rather than FAIL, since nothing was measured.
                                        TC1_Regulateto10V.UpdateTestResult(TestResult.Warning);
                                        TC1_Regulateto10V.UpdateTestDesc(string.Format("TPR voltage is not regulated to {0}V.", 10));
                                    }
                                    qITest.AddTest(TC1_Regulateto10V, true);
                                }
                                else
                                {
                                    TC1_Verify_PP_SET.UpdateTestResult(TestResult.Warning);
                                    TC1_Verify_PP_SET.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.");
                                    qITest.AddTest(TC1_Verify_PP_SET, true);
                                }
                            }
                            else
                            {
                                TC1_Verify_Request_PP_TX.UpdateTestResult(TestResult.Warning);
                                TC1_Verify_Request_PP_TX.UpdateTestDesc(string.Format("Tester failed to send Request_PP_TX packet, verify the setup and rerun."));
                                qITest.AddTest(TC1_Verify_Request_PP_TX, true);
                            }
                        }else
                        {
                            TC1_Switch_to_500mA.UpdateTestResult(TestResult.Warning);
                            TC1_Switch_to_500mA.UpdateTestDesc(string.Format("Tester failed to apply 500mA load current, Verify the setup and rerun."));
                            qITest.AddTest(TC1_Switch_to_500mA, true);

                        }
                    }
                }
                else
                {
                    TC1_Regulateto5V.UpdateTestDesc(string.Format("Tester failed to send PP_SET, Verify the setup and rerun."));
                    TC1_Regulateto5V.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(TC1_Regulateto5V);
                }
            }
            catch (Exception ex)
            {
                // Logs the test id and the full exception to both loggers; no subtest is marked
                // for the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BothLoggers, string.Format("{0} --> ValidateTest(){1}", testCase.TestId, ex.ToString()));
            }
            return RetVal;
        }

        /// <summary>
        /// Builds the two prompts that waitforvalidMsgs uses in ExecuteTestcase: one keyed to
        /// control error packets and one to proprietary data packets. Each carries a text for the
        /// received case and one for the not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> strelemetns = new List<StatusMessageElement>();

            //Add control error messages 
            StatusMessageElement startpmsg = new StatusMessageElement(MsgType.Control_Error,
                false,
                1, MsgDecodedEnum.TesterStartTimeStamp);

            startpmsg.strReceivedExpData = "Tester established communication with BSUT.";
            startpmsg.strNotreceivedExpData = "Tester yet to establish communication, please adjust the coil!";
            strelemetns.Add(startpmsg);

            StatusMessageElement proppmsg = new StatusMessageElement(MsgType.ProprietaryData,
                false,
                2, MsgDecodedEnum.TesterStartTimeStamp);

            proppmsg.strReceivedExpData = "Tester sent Proprietary 0x28 data packet.";
            proppmsg.strNotreceivedExpData = "Tester yet to send Proprietary 0x28 data packet, please adjust the coil!";
            strelemetns.Add(proppmsg);


            StatusMessage stmsg = new StatusMessage(strelemetns, 2); //Expected min msgs =2 (1 control error - established comm msg and 1 Prop 0x28 data packet)
            return stmsg;
        }
    }
}
