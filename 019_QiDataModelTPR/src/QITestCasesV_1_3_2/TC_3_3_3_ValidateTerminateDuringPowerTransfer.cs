/*
 * Three test cases each put the tester into a power-transfer scenario that sends an EPT data
 * packet with a different control parameter (EPT_Control_oc, EPT_Control_bf or EPT_Control_nr),
 * then grade how the BSUT reacts. Each class works in two stages that must run in order:
 * ExecuteTestcase runs the tester, prompts the operator, waits for a DATA packet and stores the
 * captured messages in qIvalidationhelpers. ValidateTest then reads the first stored capture.
 * Validation picks the power-transfer phase and checks the first DATA packet's decoded
 * Tester_Subtests value. It also checks the spacing of the phase's DATA packets and times
 * T-terminate from the last DATA packet to a DEVTP_VALIDATE assertion or a TERM message. The
 * classes differ only in the control enum, the expected decoded value, the subtest labels and
 * where packet timing is mapped.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    #region TD_8_3_3_TEST_PTX_CPX_NEG_S07_006
    /// <summary>
    /// EPT/oc variant: the tester is started with EPT_Control_oc, and subtest 1 passes only when
    /// the first DATA packet of the chosen phase decodes to a Tester_Subtests value of 5.
    /// </summary>
    class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_006 : iTestCase
    {
        #region Public TestCaseDetails testCase

        /// <summary>
        /// Holds the test id and result object. It must be assigned before ExecuteTestcase or
        /// either ValidateTest runs, since both read TestId and TestResultObject from it without a
        /// null check.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion

        #region public QI_TesterCommCfg ObjComm

        /// <summary>
        /// Communication object behind every tester call, service start/stop and message lookup.
        /// The constructor fills it, and the setter lets a caller swap it before execution.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        #endregion

        #region QIvalidationhelper 

        /// <summary>
        /// Captured message sets, one appended for each selected execution. Validation only ever
        /// reads the element at index 0, so later captures are kept but not graded.
        /// </summary>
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
        #endregion
        #region private QI_TesterCommCfg m_ObjComm = null;

        private QI_TesterCommCfg m_ObjComm = null;

        #endregion

        #region private TestCaseDetails testObj = null;

        /// <summary>
        /// Remains null until testCase is assigned.
        /// </summary>
        private TestCaseDetails testObj = null;

        #endregion

        #region QIvalidationhelper 
        /// <summary>
        /// The constructor replaces this null with an empty list, so the Count check in
        /// ValidateTest works even if ExecuteTestcase never ran.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_006()

        /// <summary>
        /// Obtains the communication configuration through GetTesterCommCfgObject(false) and starts
        /// with no captures, so validating before executing reports NA.
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        //---------------------------------------------------------------------------
        #region execute testcase

        public bool ExecuteTestcase()
        {
            // bRet is not reassigned below, so the method returns false on every path.
            bool bRet = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes a session without sending tester commands.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // Only a selected test drives the tester and records messages. Otherwise
            // qIvalidationhelpers stays empty and ValidateTest marks the whole test NA.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> arrAddTestCmd = new List<Byte>();
                //control parameters
                arrAddTestCmd = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_Control_oc, -1);

                //Run the test case
                ObjComm.StartTestCase_V_1_3(3, CoilType.SecondaryTestCoil, SectionID.SEC_5_3_6, false, true, arrAddTestCmd);

                //Perform action
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.PrimaryBSUTCoil, true, true, false);
                // The operator prompts run in sequence: first place the primary BSUT coil, then
                // remove the secondary test coil. The message wait below starts only after both.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.SecondaryTestCoil, true, true, false);

                //wait for and get messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Wraps the messages gathered during the wait, tagged with an undefined compliance
                // subtest and the secondary test coil. This helper is the input the overloaded
                // ValidateTest inspects.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiCompSubTest_UNDEFINED, CoilType.SecondaryTestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRet;
        }

        #endregion

        #region By Default

        /// <summary>
        /// Grades only the first captured helper. After the subtests are added, it passes
        /// TestResultObject's own TestResult back through UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRet = false;
            //call overloaded validation method
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the subtests left on TestResultObject, so the final value
                // goes through UpdateTestResult once more after every subtest is attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured, whether because the test was unselected or execution
                // never ran, the test is NA with a rerun hint rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bRet;
        }

        #endregion

        #region Doing validation

        /// <summary>
        /// Adds up to three subtests to qITest and returns bretest, which stays false. The outcome
        /// is carried only by the subtests' results and descriptions.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bretest = false;
            try
            {
                // Subtests are numbered 1 to 3 but are added to qITest in the order 1, 3, 2.
                // Subtests 2 and 3 appear only when a DATA packet is found at the start of the
                // phase.
                QITestResult qiTest_subTest1 = new QITestResult("TD_8_3_3 : Verify EPT/oc packet", 1);
                QITestResult qiTest_subTest2 = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                QITestResult qiTest_subTest3 = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);
                // Phase choice: if an E phase exists, the X phase preceding its index is used.
                // With no E phase, GetExpectedQIphase is asked for an X phase with the extra
                // argument 1. Either lookup may yield null.
                QIPhaseControl qiphasePT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiEphase);
                if (qiphasePT == null)
                    qiphasePT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiXphase, 1);
                else
                    qiphasePT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiXphase, qiphasePT.index);

                // Without a usable phase, only subtest 1 is added, as NA, because the tester never
                // reached the window where the EPT packet is expected.
                if (qiphasePT != null)
                {
                    // The DATA packet at position 0 of the phase is the one checked for the EPT/oc
                    // content.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphasePT, MsgType.DATA, 0);
                    if (Illegal_pkt != null)
                    {
                        var storedDecodedElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Tester_Subtests);
                        // PASS requires a decoded Tester_Subtests element equal to 5. A missing
                        // element or any other value makes subtest 1 NA, not FAIL, matching the
                        // description that says the tester could not send the packet.
                        if (storedDecodedElement != null && storedDecodedElement.ParamValue == (long)5)
                        {
                            qiTest_subTest1.UpdateTestResult(TestResult.PASS);
                            qiTest_subTest1.UpdateTestDesc("Tester sent EPT/oc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds), -1);
                        }
                        else
                        {
                            qiTest_subTest1.UpdateTestResult(TestResult.NA);
                            qiTest_subTest1.UpdateTestDesc("Tester unable to send EPT/oc data packet.", -1);
                        }
                        // Ties subtest 1 to the graded packet's global index and start/stop times,
                        // whether the outcome was PASS or NA.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_subTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(qiTest_subTest1);
                        // Gathers every DATA packet in the phase, and the last one, not the graded
                        // first one, becomes the T-terminate reference. Example: DATA packets
                        // starting at 100, 160 and 220 make 220 the start point for the searches
                        // below.
                        List<QIMsg> dataPackets = qiphasePT.qIMsgs.FindAll(x => x.msgType == MsgType.DATA);
                        if (dataPackets.Count > 0)
                            Illegal_pkt = dataPackets.Last();
                        else
                            Illegal_pkt = null;
                        // Subtest 3 first gets a description of the packet series, then a timing
                        // check on the same DATA list with the arguments 60 and 20.
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qiTest_subTest3, dataPackets);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qiTest_subTest3, dataPackets, 60, 20);
                        qITest.AddTest(qiTest_subTest3);
                        // First T-terminate source: the earliest DEVTP_VALIDATE assertion starting
                        // after the last DATA packet, timed from coil voltage through
                        // GetT_terminatefromCoilVtg. Illegal_pkt is dereferenced inside the
                        // predicate, so a null here throws into the catch below.
                        AssersionMsg t_terminatemsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.DEVTP_VALIDATE && x.dStartTime > (Illegal_pkt.dStartTime));
                        if (t_terminatemsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest_subTest2, t_terminatemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Second source, consulted only when no such assertion exists: the
                            // earliest TERM message after the last DATA packet, timed by
                            // GetT_terminate.
                            QIMsg time_terminatemsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TERM && x.dStartTime > (Illegal_pkt.dStartTime));
                            if (time_terminatemsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest_subTest2, time_terminatemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither an assertion nor a TERM message after the last DATA
                                // packet means power transfer was not ended, so subtest 2 FAILs
                                // with a fixed text.
                                qiTest_subTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qiTest_subTest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qiTest_subTest2);
                    }
                    else
                    {
                        // The phase was found but had no DATA packet at position 0, so subtest 1
                        // is NA and validation stops there.
                        qiTest_subTest1.UpdateTestResult(TestResult.NA);
                        qiTest_subTest1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                        qITest.AddTest(qiTest_subTest1);
                    }
                }
                else
                {
                    qiTest_subTest1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                    qiTest_subTest1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qiTest_subTest1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged with the test id. Subtests added before the throw
                // stay on qITest, and false is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.A4WPCcompiance, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }
            return bretest;
        }


        #endregion

        #region Qi Status Message handling

        /// <summary>
        /// Describes what waitforvalidMsgs waits for: a single DATA element matched by message type
        /// only, with texts for the operator once the packet arrives or while it is missing. This
        /// class passes an extra trailing null to the element constructor, unlike the other two.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement _6MSduringPhase = new StatusMessageElement(MsgType.DATA, false, 1, MsgDecodedEnum.Only_Message_Type, null);
            _6MSduringPhase.strReceivedExpData = "Tester sent EPT data packet.";
            _6MSduringPhase.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            statusMessageElements.Add(_6MSduringPhase);
            return new StatusMessage(statusMessageElements, 1);
        }


        #endregion
    }
    #endregion
    #region TD_8_3_3_TEST_PTX_CPX_NEG_S07_007
    /// <summary>
    /// EPT/bf variant: same flow as the EPT/oc class, but it uses EPT_Control_bf and requires a
    /// Tester_Subtests value of 6, and it maps packet timing onto subtest 1 before grading.
    /// </summary>
    class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_007 : iTestCase
    {
        #region Public TestCaseDetails testCase

        /// <summary>
        /// Must be set before execution or validation, since its TestId and TestResultObject are
        /// read without a null check.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion

        #region public QI_TesterCommCfg ObjComm

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        #endregion

        #region QIvalidationhelper 

        /// <summary>
        /// Only index 0 is graded; each selected execution appends one more capture.
        /// </summary>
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
        #endregion
        #region private QI_TesterCommCfg m_ObjComm = null;

        private QI_TesterCommCfg m_ObjComm = null;

        #endregion

        #region private TestCaseDetails testObj = null;

        private TestCaseDetails testObj = null;

        #endregion

        #region QIvalidationhelper 
        /// <summary>
        /// Replaced by an empty list in the constructor so ValidateTest can test Count safely.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_007()

        /// <summary>
        /// Gets the communication configuration through GetTesterCommCfgObject(false) and starts
        /// with an empty capture list.
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        //---------------------------------------------------------------------------
        #region execute testcase

        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // Start and stop bracket the selection check, so the service session opens and closes
            // even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected test records nothing, which later makes ValidateTest report NA.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> arrAddTestCmd = new List<Byte>();
                //control parameters
                arrAddTestCmd = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_Control_bf, -1);

                //Run the test case
                ObjComm.StartTestCase_V_1_3(3, CoilType.SecondaryTestCoil, SectionID.SEC_5_3_6, false, true, arrAddTestCmd);

                //Perform action
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.PrimaryBSUTCoil, true, true, false);
                // Coil prompts in order: place the primary BSUT coil, then remove the secondary
                // test coil, before waiting for messages.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.SecondaryTestCoil, true, true, false);

                //wait for and get messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the captured messages for the overloaded ValidateTest, which reads this
                // first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiCompSubTest_UNDEFINED, CoilType.SecondaryTestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRet;
        }

        #endregion

        #region By Default

        /// <summary>
        /// Validates the first capture only and then re-applies TestResultObject's current
        /// TestResult through UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRet = false;
            //call overloaded validation method
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture available: NA with a rerun hint instead of a failure.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bRet;
        }

        #endregion

        #region Doing validation

        /// <summary>
        /// bRet stays false; results live only in the subtests added to qITest, in the order 1, 3,
        /// 2.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                QITestResult qiTest_subTest1 = new QITestResult("TD_8_3_3 : Verify EPT/bf packet", 1);
                QITestResult qiTest_subTest2 = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                QITestResult qiTest_subTest3 = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);
                // Uses the X phase before the E phase when an E phase exists, otherwise the X
                // phase returned for argument 1. A null result falls to the NA branch.
                QIPhaseControl qiphasePT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiEphase);
                if (qiphasePT == null)
                    qiphasePT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiXphase, 1);
                else
                    qiphasePT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiXphase, qiphasePT.index);

                if (qiphasePT != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphasePT, MsgType.DATA, 0);
                    if (Illegal_pkt != null)
                    {
                        var storedDecodedElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Tester_Subtests);
                        // Here the packet index and timing are mapped before the value check, so
                        // subtest 1 carries them on both the PASS and NA outcomes.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_subTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // PASS needs a decoded Tester_Subtests element equal to 6. Anything else,
                        // including a missing element, gives NA.
                        if (storedDecodedElement != null && storedDecodedElement.ParamValue == (long)6)
                        {
                            qiTest_subTest1.UpdateTestResult(TestResult.PASS);
                            qiTest_subTest1.UpdateTestDesc("Tester sent EPT/bf data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds), -1);
                        }
                        else
                        {
                            qiTest_subTest1.UpdateTestResult(TestResult.NA);
                            qiTest_subTest1.UpdateTestDesc("Tester unable to send EPT/bf data packet.", -1);
                        }
                        qITest.AddTest(qiTest_subTest1);
                        // The last DATA packet of the phase, not the graded first one, anchors the
                        // T-terminate searches.
                        List<QIMsg> dataPackets = qiphasePT.qIMsgs.FindAll(x => x.msgType == MsgType.DATA);
                        if (dataPackets.Count > 0)
                            Illegal_pkt = dataPackets.Last();
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qiTest_subTest3, dataPackets);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qiTest_subTest3, dataPackets, 60, 20);
                        qITest.AddTest(qiTest_subTest3);
                        // A DEVTP_VALIDATE assertion after the last DATA packet is preferred, and
                        // T-terminate is then derived from coil voltage.
                        AssersionMsg t_terminatemsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.DEVTP_VALIDATE && x.dStartTime > (Illegal_pkt.dStartTime));
                        if (t_terminatemsg != null)
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest_subTest2, t_terminatemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        else
                        {
                            // Without that assertion, the first TERM message after the last DATA
                            // packet is timed instead. With neither, subtest 2 FAILs.
                            QIMsg time_terminatemsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TERM && x.dStartTime > (Illegal_pkt.dStartTime));
                            if (time_terminatemsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest_subTest2, time_terminatemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qiTest_subTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qiTest_subTest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qiTest_subTest2);
                    }
                    else
                    {
                        qiTest_subTest1.UpdateTestResult(TestResult.NA);
                        qiTest_subTest1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                        qITest.AddTest(qiTest_subTest1);
                    }
                }
                else
                {
                    qiTest_subTest1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                    qiTest_subTest1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qiTest_subTest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, keeping any subtests
                // already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.A4WPCcompiance, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }
            return bRet;
        }


        #endregion

        #region Qi Status Message handling

        /// <summary>
        /// Builds the wait criteria: one DATA element matched by type alone, with operator texts
        /// for received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement _6MSduringPhase = new StatusMessageElement(MsgType.DATA, false, 1, MsgDecodedEnum.Only_Message_Type);
            _6MSduringPhase.strReceivedExpData = "Tester sent EPT data packet.";
            _6MSduringPhase.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            statusMessageElements.Add(_6MSduringPhase);
            return new StatusMessage(statusMessageElements, 1);
        }


        #endregion
    }
    #endregion
    #region TD_8_3_3_TEST_PTX_CPX_NEG_S07_008
    /// <summary>
    /// EPT/nr variant: same flow, using EPT_Control_nr, with subtest 1 passing only on a
    /// Tester_Subtests value of 8 and timing mapped after grading.
    /// </summary>
    class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_008 : iTestCase
    {
        #region Public TestCaseDetails testCase

        /// <summary>
        /// Read without a null check by ExecuteTestcase and both ValidateTest methods, so it must
        /// be assigned first.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion

        #region public QI_TesterCommCfg ObjComm

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        #endregion

        #region QIvalidationhelper 

        /// <summary>
        /// Each selected run appends one capture, and validation reads only the first.
        /// </summary>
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
        #endregion
        #region private QI_TesterCommCfg m_ObjComm = null;

        private QI_TesterCommCfg m_ObjComm = null;

        #endregion

        #region private TestCaseDetails testObj = null;

        private TestCaseDetails testObj = null;

        #endregion

        #region QIvalidationhelper 
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_008()

        /// <summary>
        /// Fetches the communication configuration with GetTesterCommCfgObject(false) and starts
        /// with an empty capture list, so early validation yields NA.
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        //---------------------------------------------------------------------------
        #region execute testcase

        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // The session is opened regardless of selection and closed at the end.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> arrAddTestCmd = new List<Byte>();
                //control parameters
                arrAddTestCmd = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_Control_nr, -1);

                //Run the test case
                ObjComm.StartTestCase_V_1_3(3, CoilType.SecondaryTestCoil, SectionID.SEC_5_3_6, false, true, arrAddTestCmd);

                //Perform action
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.PrimaryBSUTCoil, true, true, false);
                // The operator first places the primary BSUT coil and then removes the secondary
                // test coil. Only afterwards does the wait for a DATA packet begin.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.SecondaryTestCoil, true, true, false);

                //wait for and get messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // This capture is the one the overloaded ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiCompSubTest_UNDEFINED, CoilType.SecondaryTestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRet;
        }

        #endregion

        #region By Default

        /// <summary>
        /// Grades the first capture, then passes the accumulated TestResult through
        /// UpdateTestResult again.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRet = false;
            //call overloaded validation method
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bRet;
        }

        #endregion

        #region Doing validation

        /// <summary>
        /// Outcome is carried only by subtests 1, 3 and 2 on qITest, since bRet stays false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                QITestResult qiTest_subTest1 = new QITestResult("TD_8_3_3 : Verify EPT/nr packet", 1);
                QITestResult qiTest_subTest2 = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                QITestResult qiTest_subTest3 = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);
                // E phase found: use the X phase before it. No E phase: ask for an X phase with
                // argument 1. Null falls through to NA.
                QIPhaseControl qiphasePT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiEphase);
                if (qiphasePT == null)
                    qiphasePT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiXphase, 1);
                else
                    qiphasePT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiXphase, qiphasePT.index);
                if (qiphasePT != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphasePT, MsgType.DATA, 0);
                    if (Illegal_pkt != null)
                    {
                        var storedDecodedElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Tester_Subtests);
                        // PASS only when the decoded Tester_Subtests element equals 8. A missing
                        // element or any other value gives NA.
                        if (storedDecodedElement != null && storedDecodedElement.ParamValue == (long)8)
                        {
                            qiTest_subTest1.UpdateTestResult(TestResult.PASS);
                            qiTest_subTest1.UpdateTestDesc("Tester sent EPT/nr data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds), -1);
                        }
                        else
                        {
                            qiTest_subTest1.UpdateTestResult(TestResult.NA);
                            qiTest_subTest1.UpdateTestDesc("Tester unable to send EPT/nr data packet.", -1);
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_subTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(qiTest_subTest1);
                        // The last DATA packet becomes the reference for T-terminate, and the full
                        // list feeds the consecutive-packet checks with arguments 60 and 20.
                        List<QIMsg> dataPackets = qiphasePT.qIMsgs.FindAll(x => x.msgType == MsgType.DATA);
                        if (dataPackets.Count > 0)
                            Illegal_pkt = dataPackets.Last();
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qiTest_subTest3, dataPackets);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qiTest_subTest3, dataPackets, 60, 20);
                        qITest.AddTest(qiTest_subTest3);
                        // The earliest DEVTP_VALIDATE assertion after the last DATA packet gives a
                        // coil-voltage T-terminate. Otherwise the earliest later TERM message is
                        // timed.
                        AssersionMsg t_terminatemsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.DEVTP_VALIDATE && x.dStartTime > (Illegal_pkt.dStartTime));
                        if (t_terminatemsg != null)
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest_subTest2, t_terminatemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        else
                        {
                            QIMsg time_terminatemsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TERM && x.dStartTime > (Illegal_pkt.dStartTime));
                            if (time_terminatemsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest_subTest2, time_terminatemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // No terminating evidence after the last DATA packet, so subtest 2
                                // is FAIL.
                                qiTest_subTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qiTest_subTest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qiTest_subTest2);
                    }
                    else
                    {
                        qiTest_subTest1.UpdateTestResult(TestResult.NA);
                        qiTest_subTest1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                        qITest.AddTest(qiTest_subTest1);
                    }
                }
                else
                {
                    qiTest_subTest1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                    qiTest_subTest1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qiTest_subTest1);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Subtests already on qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.A4WPCcompiance, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }
            return bRet;
        }


        #endregion

        #region Qi Status Message handling

        /// <summary>
        /// Wait criteria: one DATA element matched by message type only, with the operator texts
        /// shown while waiting and on arrival.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement _6MSduringPhase = new StatusMessageElement(MsgType.DATA, false, 1, MsgDecodedEnum.Only_Message_Type);
            _6MSduringPhase.strReceivedExpData = "Tester sent EPT data packet.";
            _6MSduringPhase.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            statusMessageElements.Add(_6MSduringPhase);
            return new StatusMessage(statusMessageElements, 1);
        }


        #endregion
    }
    #endregion

}
