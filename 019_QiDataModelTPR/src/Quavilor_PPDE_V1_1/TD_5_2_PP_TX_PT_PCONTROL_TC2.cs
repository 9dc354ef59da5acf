/*
 * Runs a longer variant of the TC1 power-control case: nearly the same capture sequence, graded as
 * ten subtests. After the 10V step it adds a drop to 200 mA, a PP_SET back to 5V and a measured 5V
 * check. ExecuteTestcase and ValidateTest must be called in that order on one instance, because
 * the capture travels only through the qIvalidationhelpers list. ValidateTest1 grades as a chain
 * anchored on found packets and load assertions. Unlike TC1, the 200 mA branch runs whenever
 * Request_PP_TX was found, even if the 10V PP_SET was not; the 10V step passes on the assertion
 * alone, and only the final 5V step is measured.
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
    /// The public properties wrap the private fields directly, so assigning one replaces the object
    /// the methods read.
    /// </summary>
    class TD_5_2_PP_TX_PT_PCONTROL_TC2 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Gets the comm configuration from GetTesterCommCfgObject and starts with an empty helper
        /// list. The caller must set testCase before either main method runs, since both
        /// dereference it.
        /// </summary>
        public TD_5_2_PP_TX_PT_PCONTROL_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run under the test id, and the tester
        /// sequence and capture run only for a selected case. The return value stays false on every
        /// path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            Boolean RetVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Same session start as TC1, except the first argument is 4 instead of 3; the load
                // interactions below follow it.
                ObjComm.startTestCaseQuavilorPpdeV110(4, CoilType.Reference_TPR, SectionID_PPDE_1_0.PCONTROL, true, true, true);

                // Applies the 10 ohm load through the maximum transmitter coil, then waits with
                // WaitFor(500) before the PP_SET and load interaction.
                ObjComm.Pol_UserInteractions(TestAction.Apply_10Ohm_load, CoilType.Maximum_TPT);
                ObjComm.WaitFor(500);

                //Assert PP_Set 5V & Switch load to 1A
                ObjComm.Pol_UserInteractions(TestAction.AssertPP_Set_and_SwitchLoad_to_1A, CoilType.Reference_TPR);

                //Wait for 60sec & Once the reported errors are processed, wait for 5 minutes
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Adds one helper per run. The list is never cleared, so a repeated run appends an
                // entry that ValidateTest, which reads only index 0, never looks at.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Reference_TPR));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return RetVal;
        }

        /// <summary>
        /// With no capture, the case gets a Warning and a re-run hint. Otherwise ValidateTest1
        /// fills the result object, and the object's own TestResult is then re-applied.
        /// </summary>
        public bool ValidateTest()
        {
            Boolean RetVal = false;

            if(qIvalidationhelpers.Count > 0)
            {
                RetVal = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// Grades steps a to g in order against one capture, adding each subtest as soon as it is
        /// decided. An exception is only logged, which leaves earlier subtests in place and later
        /// ones absent. The method returns false on every path.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean RetVal = false;

            try
            {
                // Ten subtests are created with fixed indexes 1 to 10. The two 5V checks share a
                // name but have different indexes.
                QITestResult TC1_Regulateto5V = new QITestResult("TD_5_2 : Regulate to 5V", (int)QITestResultIndex.TestIndex_1);
                QITestResult TC1_Switch_to_500mA = new QITestResult("TD_5_2 : Switch load current to 500mA", (int)QITestResultIndex.TestIndex_2);
                QITestResult TC1_Verify10ConsecutiveControlErrorPackets = new QITestResult("TD_5_2 : Verify 10 consequent control error packets", (int)QITestResultIndex.TestIndex_3);
                QITestResult TC1_Verify_Request_PP_TX = new QITestResult("TD_5_2 : Verify Request_PP_TX(0x28 0x0C 0x00)", (int)QITestResultIndex.TestIndex_4);
                QITestResult TC1_Verify40ConsecutiveControlErrorPackets = new QITestResult("TD_5_2 : Verify 40 consequent control error packets", (int)QITestResultIndex.TestIndex_5);
                QITestResult TC1_Verify_PP_SET = new QITestResult("TD_5_2 : Verify PP_SET(0x28 0x06 0x2C)", (int)QITestResultIndex.TestIndex_6);
                QITestResult TC1_Regulateto10V = new QITestResult("TD_5_2 : Regulate to 10V", (int)QITestResultIndex.TestIndex_7);
                QITestResult TC1_Switch_to_200mA = new QITestResult("TD_5_2 : Switch load current to 200mA", (int)QITestResultIndex.TestIndex_8);
                QITestResult TC1_Verify_PP_SET_5V = new QITestResult("TD_5_2 : Verify PP_SET(0x28 0x06 0x05)", (int)QITestResultIndex.TestIndex_9);
                QITestResult TC1_Regulateto5V_2 = new QITestResult("TD_5_2 : Regulate to 5V", (int)QITestResultIndex.TestIndex_10);

                // The power transfer phase with proprietary data is the search space for all
                // packet steps. Without it, only a Warning on the first 5V subtest is recorded.
                // The lookup argument here is 50, against 40 in TC1.
                QIPhaseControl qIPhase_CE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, CENegoCtrl.None, 50, MsgType.ProprietaryData);
                if (qIPhase_CE != null)
                {
                    //Step a
                    ObjComm.objhelper.validateVR(TC1_Regulateto5V, qIPhase_CE.qIMsgs, 5.0, 5, true);
                    qITest.AddTest(TC1_Regulateto5V);
                    // Steps b onward run only if the first 5V regulation passed.
                    if (TC1_Regulateto5V.TestResult == TestResult.PASS)
                    {
                        //Step b
                        AssersionMsg asrEloadMsg_500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.eResistance, -1, 0);
                        // Tries an exact 500 mA match first, then accepts any assertion in the 490
                        // to 510 mA band as a fallback.
                        if (asrEloadMsg_500mA == null)
                            asrEloadMsg_500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490.0, 510.0, EloadMode.eResistance, -1);
                        // The start time of this assertion opens the step c control error window.
                        if (asrEloadMsg_500mA != null)
                        {
                            TC1_Switch_to_500mA.UpdateTestResult(TestResult.PASS);
                            TC1_Switch_to_500mA.UpdateTestDesc(string.Format("Tester applied 500mA load current at {0}", StaticHelpers.FormatTime(asrEloadMsg_500mA.dStartTime, Units.MILLI)));
                            qITest.AddTest(TC1_Switch_to_500mA, true);

                            //Step c : 10 CE 
                            QIMsg Prop28 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.ProprietaryData, MsgDecodedEnum.PP_SET, 12);
                            // The Request_PP_TX packet ends the step c window and starts step d.
                            // If it is missing, only its Warning is recorded, and steps d to g are
                            // skipped, including the 200 mA branch.
                            if (Prop28 != null)
                            {
                                // Counts control error packets with start times from the 500 mA
                                // assertion to the request, both ends included. At least 10
                                // passes; fewer gives a Warning, and the chain goes on.
                                var ptrWindowPostCEMsgs = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= asrEloadMsg_500mA.dStartTime && x.dStartTime <= Prop28.dStartTime && x.msgType == MsgType.Control_Error);
                                if (ptrWindowPostCEMsgs.Count >= 10)
                                {
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.PASS);
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestDesc("Tester sent 10 consequent control error packets");
                                    qITest.AddTest(TC1_Verify10ConsecutiveControlErrorPackets, true);
                                }
                                else
                                {
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.Warning);
                                    TC1_Verify10ConsecutiveControlErrorPackets.UpdateTestDesc("Tester failed to send 10 consequent control error packets");
                                    qITest.AddTest(TC1_Verify10ConsecutiveControlErrorPackets, true);
                                }

                                // Finding the request packet is enough to pass this subtest.
                                TC1_Verify_Request_PP_TX.UpdateTestResult(TestResult.PASS);
                                TC1_Verify_Request_PP_TX.UpdateTestDesc(string.Format("Tester sent Request_PP_TX at {0}", StaticHelpers.FormatTime(Prop28.dStartTime, Units.MILLI)));
                                qITest.AddTest(TC1_Verify_Request_PP_TX, true);

                                //Step d : 40 CE
                                QIMsg Prop28062C = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CE.qIMsgs, MsgType.ProprietaryData, MsgDecodedEnum.PP_SET, 6);
                                // Without this PP_SET packet, the 40-packet and 10V subtests are
                                // skipped and PP_SET gets a Warning. Execution still falls through
                                // to the 200 mA step below.
                                if (Prop28062C != null)
                                {
                                    // Uses an inclusive window from the request's start time to
                                    // this PP_SET's start time and needs 40 control error packets:
                                    // for example, 45 means PASS and 30 means Warning.
                                    ptrWindowPostCEMsgs = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28.dStartTime && x.dStartTime <= Prop28062C.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (ptrWindowPostCEMsgs.Count >= 40)
                                    {
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.PASS);
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestDesc("Tester sent 40 consecutive control error packets");
                                        qITest.AddTest(TC1_Verify40ConsecutiveControlErrorPackets, true);
                                    }
                                    else
                                    {
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestResult(TestResult.Warning);
                                        TC1_Verify40ConsecutiveControlErrorPackets.UpdateTestDesc("Tester failed to send 40 consecutive control error packets");
                                        qITest.AddTest(TC1_Verify40ConsecutiveControlErrorPackets, true);
                                    }

                                    TC1_Verify_PP_SET.UpdateTestResult(TestResult.PASS);
                                    TC1_Verify_PP_SET.UpdateTestDesc(string.Format("Tester sent PP_SET(Prop 28 06 2C) at {0}", StaticHelpers.FormatTime(Prop28062C.dStartTime, Units.MILLI)));
                                    qITest.AddTest(TC1_Verify_PP_SET, true);

                                    //Step e
                                    int expectedVolt = 10000;
                                    // Takes the first timestamp status assertion whose description
                                    // contains "10000". Finding one means PASS without any voltage
                                    // reading; finding none means Warning.
                                    AssersionMsg asr10V = qIvalidationhelper.FWassersionMsgs.Find(x =>
                                    x.msgType == MsgType.TimestampStatus && x.MsgDesc.Contains(expectedVolt.ToString()));
                                    if (asr10V != null)
                                    {
                                        TC1_Regulateto10V.UpdateTestResult(TestResult.PASS);
                                        TC1_Regulateto10V.UpdateTestDesc(string.Format("TPR voltage is regulated to {0}V measured at: {1}", 10, 
                                            StaticHelpers.FormatTime(asr10V.dStartTime, Units.MILLI)));
                                    }
                                    else
                                    {
                                        TC1_Regulateto10V.UpdateTestResult(TestResult.Warning);
                                        TC1_Regulateto10V.UpdateTestDesc(string.Format("TPR voltage is not regulated to {0}V.", 10));
                                    }
                                    qITest.AddTest(TC1_Regulateto10V, true);
                                }
                                else
                                {
                                    TC1_Verify_PP_SET.UpdateTestResult(TestResult.Warning);
                                    TC1_Verify_PP_SET.UpdateTestDesc("Tester failed to send PP_SET(Prop 28 06 2C), verify the setup and rerun.");
                                    qITest.AddTest(TC1_Verify_PP_SET, true);
                                }

                                //Step e
                                AssersionMsg asrEloadMsg_200mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 200, EloadMode.eResistance, -1, 0);
                                // Tries an exact 200 mA match first, then any assertion in the 196
                                // to 204 mA band. This runs whether or not the 10V PP_SET was
                                // found.
                                if (asrEloadMsg_200mA == null)
                                    asrEloadMsg_200mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 196.0, 204.0, EloadMode.eResistance, -1);
                                // Without a 200 mA assertion, steps f and g are skipped and only a
                                // Warning for the load switch is recorded.
                                if (asrEloadMsg_200mA != null)
                                {
                                    TC1_Switch_to_200mA.UpdateTestResult(TestResult.PASS);
                                    TC1_Switch_to_200mA.UpdateTestDesc(string.Format("Tester applied 200mA load current at {0}", StaticHelpers.FormatTime(asrEloadMsg_200mA.dStartTime, Units.MILLI)));
                                    qITest.AddTest(TC1_Switch_to_200mA, true);

                                    //Step f
                                    var ptrWindow = qIPhase_CE.qIMsgs.FindAll(x => x.dStartTime > Prop28062C?.dStopTime && x.dStartTime <= qIPhase_CE.qIMsgs.Last().dStartTime);
                                    // Uses the same lookup arguments as the 10V PP_SET, restricted
                                    // to the later window.
                                    QIMsg Prop280605 = ObjComm.objhelper.GetExpectedQIMessage(ptrWindow, MsgType.ProprietaryData, MsgDecodedEnum.PP_SET, 6);
                                    if (Prop280605 != null)
                                    {
                                        TC1_Verify_PP_SET_5V.UpdateTestResult(TestResult.PASS);
                                        TC1_Verify_PP_SET_5V.UpdateTestDesc(string.Format("Tester sent PP_SET(Prop 28 06 05) at {0}", StaticHelpers.FormatTime(Prop280605.dStartTime, Units.MILLI)));
                                        qITest.AddTest(TC1_Verify_PP_SET_5V, true);

                                        //Step g
                                        int expectedVolt = 5000;
                                        // Requires the 5V status assertion to have a larger
                                        // iMsgInd than the second PP_SET packet, so an earlier
                                        // assertion containing "5000" is not picked. It matches by
                                        // substring, as in the 10V step.
                                        AssersionMsg asr5V = qIvalidationhelper.FWassersionMsgs.Find(x =>
                                        x.msgType == MsgType.TimestampStatus && x.MsgDesc.Contains(expectedVolt.ToString()) && x.iMsgInd > Prop280605.iMsgInd);
                                        if (asr5V != null)
                                        {
                                            double adVal = 0.0, mVal = 0.0, sVal = 0.0;
                                            // Averages the measured value through RTDataManager,
                                            // starting 0.1 after the assertion's start time; mVal
                                            // and sVal are not used.
                                            adVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr5V.dStartTime + 0.1, 2, out mVal, out sVal);
                                            // The limits are inclusive at 5V plus or minus 5
                                            // percent, so 5.2 passes and 5.3 fails.
                                            if (adVal >= 4.75 && adVal <= 5.25)
                                                TC1_Regulateto5V_2.UpdateTestResult(TestResult.PASS);
                                            else
                                                TC1_Regulateto5V_2.UpdateTestResult(TestResult.FAIL);
                                            TC1_Regulateto5V_2.UpdateTestDesc(string.Format("Measured TPR regulated voltage is: {0} Limit[4.75V ~ 5.25V], measured at: {1}", StaticHelpers.FormatVolt(adVal, Units.VOLTS, 3),
                                                StaticHelpers.FormatTime(asr5V.dStartTime, Units.MILLI)));
                                        }
                                        else
                                        {
                                            // When no matching assertion is found, the result is
                                            // Warning, since nothing was measured.
                                            TC1_Regulateto5V_2.UpdateTestResult(TestResult.Warning);
                                            TC1_Regulateto5V_2.UpdateTestDesc(string.Format("TPR voltage is not regulated to {0}V.", 5));
                                        }
                                        qITest.AddTest(TC1_Regulateto5V_2, true);
                                    }
                                    else
                                    {
                                        // A missing second PP_SET gives a Warning and ends the
                                        // chain.
                                        TC1_Verify_PP_SET_5V.UpdateTestResult(TestResult.Warning);
                                        TC1_Verify_PP_SET_5V.UpdateTestDesc("Tester failed to send PP_SET(Prop 28 06 05), verify the setup and rerun.");
                                        qITest.AddTest(TC1_Verify_PP_SET_5V, true);
                                    }
                                }
                                else
                                {
                                    TC1_Switch_to_200mA.UpdateTestResult(TestResult.Warning);
                                    TC1_Switch_to_200mA.UpdateTestDesc(string.Format("Tester failed to apply 200mA load current, Verify the setup and rerun."));
                                    qITest.AddTest(TC1_Switch_to_200mA, true);
                                }
                            }
                            else
                            {
                                TC1_Verify_Request_PP_TX.UpdateTestResult(TestResult.Warning);
                                TC1_Verify_Request_PP_TX.UpdateTestDesc(string.Format("Tester failed to send Request_PP_TX, verify the setup and rerun."));
                                qITest.AddTest(TC1_Verify_Request_PP_TX, true);
                            }
                        }
                        else
                        {
                            // A missing 500 mA assertion ends the chain with a Warning on this
                            // subtest.
                            TC1_Switch_to_500mA.UpdateTestResult(TestResult.Warning);
                            TC1_Switch_to_500mA.UpdateTestDesc(string.Format("Tester failed to apply 10 ohm load, Verify the setup and rerun."));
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
                // Logs the test id and the exception to both loggers; no subtest records the
                // failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BothLoggers, string.Format("{0} --> ValidateTest(){1}", testCase.TestId, ex.ToString()));
            }
            return RetVal;
        }

        /// <summary>
        /// Builds the same two waiting prompts as TC1: a control error element and a proprietary
        /// data element, each with received and not-yet-received texts. waitforvalidMsgs consumes
        /// them in ExecuteTestcase.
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
