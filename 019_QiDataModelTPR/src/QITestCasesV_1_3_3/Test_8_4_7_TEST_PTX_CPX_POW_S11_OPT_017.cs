/*
 * Runs and judges a group of section 11 power-transfer test cases on a tester. The first three
 * classes run the same capture session and differ only in the lead payload byte and the Reserved
 * message type they watch for. Each stores the captured messages in a QIvalidationhelper list.
 * Their ValidateTest finds the power transfer phase, then checks the RP/0 packet, the Reserved
 * packets in the earlier calibration phase and the ID packet in the earlier configuration phase.
 * The last three classes pass both calls on to classes in QITestCasesV_1_3_2. ExecuteTestcase must
 * run before ValidateTest, because validation reads the list it fills.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// Test case whose payload starts with 0xE5 and whose checks count Reserved229 packets. The 018
    /// and 019 classes below repeat this logic with 0xE6/Reserved230 and 0xE7/Reserved231.
    /// </summary>
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_017:iTestCase
    {
        public  TestCaseDetails testCase
        {
            get { return testObj; } set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; } set { _qivalidation = value; }
        }
        /// <summary>
        /// Tester communication object obtained in the constructor; every tester call in this class
        /// goes through it via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Assigned from outside through testCase; ExecuteTestcase and ValidateTest dereference it
        /// without a null check, so it must be set before either runs.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends one entry per selected run; ValidateTest reads only the entry at
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_017()
        {
            // Gets the tester configuration object from its static factory; the false argument is
            // passed through as it stands.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Starts the tester service, captures messages only when the test is selected, then stops
        /// the service. The returned flag is never changed from false; the verdict comes from
        /// ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            // Called even for an unselected test; the matching Stop_Service below is reached on
            // both branches of the selection check.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the test is not selected no helper is added, so ValidateTest later finds an
            // empty list and reports E_TestFailNotDeterminded.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is this test's lead byte 0xE5, followed by the bytes UpdatePayload
                // derives from that same byte.
                List<byte> payload = new List<byte>();
                payload.Add(0xE5);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(0xE5));
                // Clears tester state from the previous test case before StartTestCase_V_1_3
                // configures this one.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Configures the tester for this case with the MPP coil, section SEC_11 and the
                // payload built above; the other arguments are fixed and the same in all three
                // sibling classes.
                ObjComm.StartTestCase_V_1_3(53, CoilType.MPP, SectionID.SEC_11, false, false, payload, false, -1, true, 0, true, false, -1);
                // The get-ready interaction is given CoilType.LPP1; the start interaction two
                // lines below uses CoilType.MPP, with a 500 wait between them.
                ObjComm.Pol_UserInteractions(TestAction.GetReadyForTest, CoilType.LPP1, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.MPP, true, true, false);
                // Waits for the message types listed by AddStatusMsgs and passes the framework's
                // current iFWmsupdateCount along with them; the numeric limits are passed as they
                // stand.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes the captured messages into a helper tagged ComplianceSubtestEnum.NONE and
                // MPP; this is the entry ValidateTest later reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MPP));
            }
            // Reached whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return success;
        }

        /// <summary>
        /// Judges the run. With at least one captured helper it hands the first one to the
        /// overload; otherwise it marks the whole test not determined and tells the operator to
        /// check the setup.
        /// </summary>
        public bool ValidateTest()
        {
            bool pass = false;
            if (qIvalidationhelpers.Count>0)
            {
                pass = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back into UpdateTestResult,
                // after the overload has added its sub-results to that object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase skipped capture because the test was not selected,
                // or when it was never called.
                testCase.TestResultObject.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return pass;
        }

        /// <summary>
        /// Adds up to three sub-results to qITest (RP/0, Reserved packets, ID packet) with indexes
        /// 0 to 2. The return value stays false on every path, so the outcome is held in qITest
        /// only.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {

                // All three sub-results are created here, but each is added to qITest only on the
                // branches that reach it; when no RP/0 packet is found, only verifyRP is added.
                QITestResult verifyRP = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult verifyReservedpkts = new QITestResult("TD_8_4_7 : Verify Reserved Packet", 1);
                QITestResult verifyIDPkt = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);

                //1.Verify RP/0 packet is received
                QIPhaseControl powtransphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType._24_bit_Received_Power);
                // Finds the power transfer phase by its 24-bit Received Power message; that
                // phase's index is later the anchor for searching earlier phases.
                if (powtransphase != null)
                {
                    // Preset so that, once the phase exists, a found RP/0 packet leaves verifyRP
                    // at E_Fail_; only the not-found branch below changes it to e_Pass.
                    verifyRP.UpdateTestResult(TestResult.E_Fail_);
                    // Looks for the 24-bit Received Power message inside that phase; the trailing
                    // 1 is passed as given.
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(powtransphase, MsgType._24_bit_Received_Power, 1);
                    if (qIMsg != null)
                    {
                        // The format keeps at most two decimals, so a start time of 1234.5678 is
                        // shown as "1234.57".
                        verifyRP.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg.dStartTime.ToString("0.##"));
                        qITest.AddTest(verifyRP, true);

                        // Searches for the calibration phase that comes before the power transfer
                        // phase, starting from powtransphase.index.
                        QIPhaseControl calphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, powtransphase.index);
                        // get "Reserved 229" packets sent in the calibration phase.
                        if (calphase != null)
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calphase.qIMsgs, MsgType.Reserved229);
                            // Three or more Reserved229 packets record E_Fail_, with timing tied
                            // to the first packet; fewer record E_TestFailNotDeterminded. For
                            // example, 2 packets give not determined and the text "Tester sent 2
                            // Reserved packets".
                            if (qIMsgs.Count >= 3)
                            {
                                verifyReservedpkts.UpdateTestResult(TestResult.E_Fail_);
                                // Uses the first Reserved packet's global index, and passes its
                                // start time for both timing arguments.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verifyReservedpkts, qIMsgs.First().GlobalPktIndex,qIMsgs.First().dStartTime, qIMsgs.First().dStartTime);
                            }
                            else
                                verifyReservedpkts.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                            // Runs on both count branches, so the description always states how
                            // many packets were found, including 0.
                            verifyReservedpkts.UpdateTestDesc("Tester sent " + qIMsgs.Count.ToString() + " Reserved packets");
                        }
                        else
                        {
                            verifyReservedpkts.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            verifyReservedpkts.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                        }
                        qITest.AddTest(verifyReservedpkts, true);

                        // Same backward search from powtransphase.index, this time for the
                        // identification and configuration phase.
                        QIPhaseControl confiPhare = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, powtransphase.index);
                        if (confiPhare != null)
                        {
                            // List.Find returns the first IDp message, or null when none was
                            // captured; that value goes straight to VerifyIdentificationPacket
                            // along with verifyIDPkt, -1 and 0x02.
                            ObjComm.objhelper.VerifyIdentificationPacket(verifyIDPkt, confiPhare.qIMsgs.Find(x => x.msgType == MsgType.IDp), -1, 0x02);

                        }
                        else
                        {
                            verifyIDPkt.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            verifyIDPkt.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                        }
                       
                        qITest.AddTest(verifyIDPkt, true);
                    }
                    else
                    {
                        // A power transfer phase without the RP/0 packet records e_Pass; the
                        // calibration and ID checks are skipped on this branch.
                        verifyRP.UpdateTestResult(TestResult.e_Pass);
                        verifyRP.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(verifyRP, true);
                    }

                }
                else
                {
                    // When no matching power transfer phase is found, e_Pass is also recorded, and
                    // again only verifyRP is added.
                    verifyRP.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    verifyRP.UpdateTestResult(TestResult.e_Pass);
                    qITest.AddTest(verifyRP, true);
                }



            }
            catch (System.Exception ex)
            {
                // Any exception ends validation and is written to the debug log with the test id;
                // sub-results already added to qITest remain, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Builds the list of message types ExecuteTestcase waits for: Communications first, then
        /// this class's Reserved type. Each entry carries operator text for when the message has
        /// been seen and when it has not yet been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststmsgs = new List<StatusMessageElement>();
            StatusMessageElement stelenet = new StatusMessageElement(MsgType.Communications, false, 1);
            stelenet.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stelenet.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststmsgs.Add(stelenet);

            // Uses the same Reserved229 type that ValidateTest counts in the calibration phase.
            StatusMessageElement stelereservedpkt = new StatusMessageElement(MsgType.Reserved229, false, 2);
            stelereservedpkt.strReceivedExpData = "Tester sent Reserved data packet.";
            stelereservedpkt.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            lststmsgs.Add(stelereservedpkt);

            

            // Wraps both elements; the 2 passed here equals the number of elements built in this
            // method.
            StatusMessage stat = new StatusMessage(lststmsgs, 2);
            return stat;
        }
    }

    /// <summary>
    /// Same flow as the 017 class, but the payload starts with 0xE6 and the checks count
    /// Reserved230 packets.
    /// </summary>
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_018 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase; only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_018()
        {
            // Gets the tester configuration object from the same static factory as the sibling
            // classes.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Same session as the 017 class except for the 0xE6 lead byte and the Reserved230 entry in
        /// AddStatusMsgs; the returned flag stays false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // If the test is unselected, capture is skipped and the list stays empty, which
            // ValidateTest reports as not determined.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // Lead byte 0xE6, followed by the bytes UpdatePayload derives from it.
                payload.Add(0xE6);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(0xE6));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.MPP, SectionID.SEC_11, false, false, payload, false, -1, true, 0, true, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.GetReadyForTest, CoilType.LPP1, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.MPP, true, true, false);
                // Waits on the Communications and Reserved230 list built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MPP));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return success;
        }

        /// <summary>
        /// Same judging rule as the 017 class: an empty helper list means not determined; otherwise
        /// the first helper is checked.
        /// </summary>
        public bool ValidateTest()
        {
            bool pass = false;
            if (qIvalidationhelpers.Count > 0)
            {
                pass = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return pass;
        }

        /// <summary>
        /// Runs the same three checks as the 017 class, differing only in counting Reserved230
        /// packets in the calibration phase.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult verifyRP = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult verifyReservedpkts = new QITestResult("TD_8_4_7 : Verify Reserved Packet", 1);
                QITestResult verifyIDPkt = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);


                //1.Verify RP/0 packet is received
                QIPhaseControl powtransphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType._24_bit_Received_Power);
                if (powtransphase != null)
                {
                    // Preset so that a found RP/0 packet records E_Fail_, and only its absence
                    // records e_Pass.
                    verifyRP.UpdateTestResult(TestResult.E_Fail_);
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(powtransphase, MsgType._24_bit_Received_Power, 1);
                    if (qIMsg != null)
                    {
                        verifyRP.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg.dStartTime.ToString("0.##"));
                        qITest.AddTest(verifyRP, true);

                        QIPhaseControl calphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, powtransphase.index);
                        // get "Reserved 230" packets sent in the calibration phase.
                        if (calphase != null)
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calphase.qIMsgs, MsgType.Reserved230);
                            // Threshold of three: 3 Reserved230 packets give E_Fail_, while 0 give
                            // not determined with the text "Tester sent 0 Reserved packets".
                            if (qIMsgs.Count >= 3)
                            {
                                verifyReservedpkts.UpdateTestResult(TestResult.E_Fail_);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verifyReservedpkts,qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStartTime);
                            }
                            else
                                verifyReservedpkts.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                            verifyReservedpkts.UpdateTestDesc("Tester sent " + qIMsgs.Count.ToString() + " Reserved packets");
                        }
                        else
                        {
                            verifyReservedpkts.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            verifyReservedpkts.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                        }
                        qITest.AddTest(verifyReservedpkts, true);



                        // Searches backward from the power transfer phase index for the
                        // identification and configuration phase.
                        QIPhaseControl confiPhare = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, powtransphase.index);
                        if (confiPhare != null)
                        {
                            // Passes the first IDp message in that phase, or null when there is
                            // none, with the same -1 and 0x02 arguments as the sibling classes.
                            ObjComm.objhelper.VerifyIdentificationPacket(verifyIDPkt, confiPhare.qIMsgs.Find(x => x.msgType == MsgType.IDp), -1, 0x02);

                        }
                        else
                        {
                            verifyIDPkt.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            verifyIDPkt.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                        }
                        qITest.AddTest(verifyIDPkt, true);
                    }
                    else
                    {
                        // No RP/0 packet inside the power transfer phase records e_Pass and skips
                        // the later checks.
                        verifyRP.UpdateTestResult(TestResult.e_Pass);
                        verifyRP.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(verifyRP, true);
                    }

                }
                else
                {
                    verifyRP.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    verifyRP.UpdateTestResult(TestResult.e_Pass);
                    qITest.AddTest(verifyRP, true);
                }


            }
            catch (System.Exception ex)
            {
                // Logs and falls through to return false; sub-results added before the exception
                // remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
      

        /// <summary>
        /// Waits for Communications, then Reserved230, which is the same type counted in
        /// ValidateTest.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststmsgs = new List<StatusMessageElement>();
            StatusMessageElement stelenet = new StatusMessageElement(MsgType.Communications, false, 1);
            stelenet.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stelenet.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststmsgs.Add(stelenet);

            StatusMessageElement stelereservedpkt = new StatusMessageElement(MsgType.Reserved230, false, 2);
            stelereservedpkt.strReceivedExpData = "Tester sent Reserved data packet.";
            stelereservedpkt.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            lststmsgs.Add(stelereservedpkt);

           

            StatusMessage stat = new StatusMessage(lststmsgs, 2);
            return stat;
        }
    }

    /// <summary>
    /// Third variant: the payload starts with 0xE7 and the checks count Reserved231 packets;
    /// everything else matches the 017 class.
    /// </summary>
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_019 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_019()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Same session as the sibling classes, using the 0xE7 lead byte.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // Lead byte 0xE7, followed by the bytes UpdatePayload derives from it.
                payload.Add(0xE7);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(0xE7));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.MPP, SectionID.SEC_11, false, false, payload, false, -1, true, 0, true, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.GetReadyForTest, CoilType.LPP1, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.MPP, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Each selected run appends a new entry, so calling ExecuteTestcase twice on one
                // instance leaves two helpers, and ValidateTest checks only the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MPP));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return success;
        }

        public bool ValidateTest()
        {
            bool pass = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the helper at index 0 is validated; later entries are ignored.
                pass = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return pass;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {

                QITestResult verifyRP = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult verifyReservedpkts = new QITestResult("TD_8_4_7 : Verify Reserved Packet", 1);
                QITestResult verifyIDPkt = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);


                //1.Verify RP/0 packet is received
                QIPhaseControl powtransphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType._24_bit_Received_Power);
                if (powtransphase != null)
                {
                    verifyRP.UpdateTestResult(TestResult.E_Fail_);
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(powtransphase, MsgType._24_bit_Received_Power, 1);
                    if (qIMsg != null)
                    {
                        verifyRP.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg.dStartTime.ToString("0.##"));
                        qITest.AddTest(verifyRP, true);

                        QIPhaseControl calphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, powtransphase.index);
                        // get "Reserved 231" packets sent in the calibration phase.
                        if (calphase != null)
                        {
                            // Counts Reserved231 packets in the calibration phase that comes
                            // before power transfer.
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calphase.qIMsgs, MsgType.Reserved231);
                            // Three or more packets record E_Fail_ with timing taken from the
                            // first packet; 0 to 2 packets record not determined.
                            if (qIMsgs.Count >= 3)
                            {
                                verifyReservedpkts.UpdateTestResult(TestResult.E_Fail_);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verifyReservedpkts,qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStartTime);
                            }
                            else
                                verifyReservedpkts.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                            verifyReservedpkts.UpdateTestDesc("Tester sent " + qIMsgs.Count.ToString() + " Reserved packets");
                        }
                        else
                        {
                            verifyReservedpkts.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            verifyReservedpkts.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                        }
                        qITest.AddTest(verifyReservedpkts, true);


                        QIPhaseControl confiPhare = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, powtransphase.index);
                        if (confiPhare != null)
                        {
                            // The first IDp message, or null when absent, is checked with the same
                            // -1 and 0x02 arguments as the other classes.
                            ObjComm.objhelper.VerifyIdentificationPacket(verifyIDPkt, confiPhare.qIMsgs.Find(x => x.msgType == MsgType.IDp), -1, 0x02);

                        }
                        else
                        {
                            verifyIDPkt.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            verifyIDPkt.UpdateTestResult(TestResult.E_TestFailNotDeterminded);
                        }
                       
                        qITest.AddTest(verifyIDPkt, true);
                    }
                    else
                    {
                        // RP/0 missing from the power transfer phase records e_Pass; the
                        // calibration and ID checks are not run.
                        verifyRP.UpdateTestResult(TestResult.e_Pass);
                        verifyRP.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(verifyRP, true);
                    }

                }
                else
                {
                    verifyRP.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    verifyRP.UpdateTestResult(TestResult.e_Pass);
                    qITest.AddTest(verifyRP, true);
                }


            }
            catch (System.Exception ex)
            {
                // Logged with the test id; the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
       

        /// <summary>
        /// Waits for Communications, then Reserved231, matching the type counted in ValidateTest.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststmsgs = new List<StatusMessageElement>();
            StatusMessageElement stelenet = new StatusMessageElement(MsgType.Communications, false, 1);
            stelenet.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stelenet.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststmsgs.Add(stelenet);

            StatusMessageElement stelereservedpkt = new StatusMessageElement(MsgType.Reserved231, false, 2);
            stelereservedpkt.strReceivedExpData = "Tester sent Reserved data packet.";
            stelereservedpkt.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            lststmsgs.Add(stelereservedpkt);

            
            // The 2 equals the number of elements in lststmsgs.
            StatusMessage stat = new StatusMessage(lststmsgs, 2);
            return stat;
        }
    }
    #region RP0

    /// <summary>
    /// Test logic handler class of module based Test : TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_002
    /// </summary>
    public class TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_002 : iTestCase
    {
        /// <summary>
        /// Inner V_1_3_2 object that does all the work; despite this class's TD_8_4_8 name, it is
        /// the V_1_3_2 TD_8_4_7 REP_002 class.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_4_7_TEST_PTX_CPX_POW_S11_REP_002 reflectionTestObj;
        /// <summary>
        /// Returns the instance of the Test object 
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// constructor to initialize the qi module object associated with this test logic
        /// </summary>
        public TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_002()
        {
            // Creates the inner test object. The tester object and list made next back the
            // iTestCase properties, but ExecuteTestcase replaces the list with the inner one.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_7_TEST_PTX_CPX_POW_S11_REP_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Test procedure as to be defined within this method
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            // Hands the current testCase to the inner object before running it, so both the inner
            // run and the inner ValidateTest work on the same test details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Shares the inner object's list by reference, so qIvalidationhelpers here shows what
            // the inner run captured.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return success;
        }
        /// <summary>
        /// Validation logic to be placed under this method. ValidateTest is called after ExecuteTestCase() is completed.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool pass = false;
            // Relies on ExecuteTestcase having already copied testCase into the inner object. The
            // inner result is written into the shared TestCaseDetails, its return value is
            // discarded, and this method returns false.
            reflectionTestObj.ValidateTest();
            return pass;
        }


    }

    /// <summary>
    /// Test logic handler class of module based Test : TD_8_4_9_TEST_PTX_CPX_POW_S11_REP_003
    /// </summary>
    public class TD_8_4_9_TEST_PTX_CPX_POW_S11_REP_003 : iTestCase
    {
        /// <summary>
        /// Inner V_1_3_2 object whose name is numbered TD_8_4_8, while this class is TD_8_4_9.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_003 reflectionTestObj;
        /// <summary>
        /// Returns the instance of the Test object 
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// constructor to initialize the qi module object associated with this test logic
        /// </summary>
        public TD_8_4_9_TEST_PTX_CPX_POW_S11_REP_003()
        {
            // Builds the inner object first; the local list made next is replaced once
            // ExecuteTestcase runs.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Test procedure as to be defined within this method
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            // The test details must reach the inner object before it executes and before its
            // ValidateTest is called.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Points this wrapper's list at the inner object's captured helpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return success;
        }
        /// <summary>
        /// Validation logic to be placed under this method. ValidateTest is called after ExecuteTestCase() is completed.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool pass = false;
            // The inner object records the verdict in the shared test details; this method always
            // returns false.
            reflectionTestObj.ValidateTest();
            return pass;
        }


    }
    /// <summary>
    /// Wrapper whose work is all done by the V_1_3_2 TD_8_4_9 RP0_001 class.
    /// </summary>
    public class TD_8_4_10_TEST_PTX_CPX_POW_S11_RP0_001 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_9_TEST_PTX_CPX_POW_S11_RP0_001 reflectionTestObj;
        /// <summary>
        /// Returns the instance of the Test object 
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// constructor to initialize the qi module object associated with this test logic
        /// </summary>
        public TD_8_4_10_TEST_PTX_CPX_POW_S11_RP0_001()
        {
            // Creates the inner object that both iTestCase calls are passed on to.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_9_TEST_PTX_CPX_POW_S11_RP0_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Test procedure as to be defined within this method
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            // Shares the test details with the inner object; its ValidateTest reads them later.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this assignment, qIvalidationhelpers returns the inner object's list instead
            // of the empty one made in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return success;
        }
        /// <summary>
        /// Validation logic to be placed under this method. ValidateTest is called after ExecuteTestCase() is completed.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool pass = false;
            // Must follow ExecuteTestcase so the inner object has its testCase; the inner return
            // value is ignored and false is returned.
            reflectionTestObj.ValidateTest();
            return pass;
        }


    }
    #endregion RP0
}
