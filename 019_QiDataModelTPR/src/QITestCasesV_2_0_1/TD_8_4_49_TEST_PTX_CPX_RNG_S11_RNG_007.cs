/*
 * Runs one tester capture for the TD_8_4_49 case in its no-response-except-RPP variant and grades
 * the result. ExecuteTestcase sends section S11 with option bytes ending in NoResponseExceptRPP,
 * prompts the operator, waits for the messages named by AddStatusMsgs and keeps the capture in
 * qIvalidationhelpers. ValidateTest takes the first capture, finds the power transfer phase and
 * the signal strength phase before it, groups the renegotiation traffic into sequences and adds up
 * to five sub-results to the case's result object. testCase has to be set first, and
 * ExecuteTestcase has to run before ValidateTest.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// TD_8_4_49 : Verify BSUT does not respond in Power Transfer Phase, if received the RPP which does not match with the expected configuration.
    /// </summary>
    class TD_8_4_49_TEST_PTX_CPX_RNG_S11_RNG_007 : iTestCase
    {
       

        #region Declarations

        /// <summary>
        /// Obtained in the constructor through GetTesterCommCfgObject(false); every tester call
        /// below uses this object, mostly through ObjComm, which can also swap it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null; // Communication object

        /// <summary>
        /// Backs testCase, which both ExecuteTestcase and ValidateTest read for TestId and
        /// TestResultObject, so it must be assigned before either runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null; // test case input

        /// <summary>
        /// ExecuteTestcase appends one capture per selected run; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return (QiDataResultsModel.TestCaseDetails)testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion


        /// <summary>
        /// Starting with an empty capture list lets ValidateTest report TEST_EXCEPTION on an
        /// instance that was never executed, instead of reading a null list.
        /// </summary>
        public TD_8_4_49_TEST_PTX_CPX_RNG_S11_RNG_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Starts the service, performs the capture only for a selected case, and stops the service
        /// in both paths.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retvalue = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected nothing is captured, and ValidateTest later finds an
            // empty list and reports TEST_EXCEPTION.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType cointype = CoilType.PTX_CPT;
                List<Byte> listofcomps = new List<byte>();

                // Option bytes are the decoded Force_FSK and BLE flags followed by the
                // reference-parameter byte and, last, NoResponseExceptRPP; this final byte is what
                // sets this case apart from its sibling.
                listofcomps = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.Force_FSK | AppFrameWork.AdditionalTestcasesEnum_V_1_3.BLE);
                listofcomps.Add((byte)QiDataResultsModel.ReferenceParameterEnum.PTx_Slave_Characteristics);
                listofcomps.Add((byte)QiDataResultsModel.AdditionalTestcasesEnum.NoResponseExceptRPP);

                ObjComm.StartTestCase_V_1_3(50, cointype, SectionID.S11, true, true, listofcomps);
                // The operator first places the Bluetooth load on the WPC10_2 coil and then places
                // the probe for the PTX_CPT coil used to start the test.
                ObjComm.Pol_UserInteractions(TestAction.Please_Connect_New_Bluetooth_Load_and_place_on_WPC, CoilType.WPC10_2);
                ObjComm.Pol_UserInteractions(TestAction.Please_Place_Test_Probe, cointype);

                // iFWmsupdateCount is taken at this point, after both prompts, and the FSK
                // configuration and signal strength entries to watch for come from AddStatusMsgs;
                // the messages are fetched only once this returns.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs()); //wait for the message to capture
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NonStated, cointype)); //Add the capturedmsgs to list
            }

            // Runs for unselected cases as well, so each Start_Service above is matched by a stop.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retvalue;
        }

        /// <summary>
        /// Grades the stored capture into testCase.TestResultObject; with nothing captured, the
        /// whole case becomes TEST_EXCEPTION with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The overload has added its sub-results by now, and the object's current
                // TestResult is applied again through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXCEPTION);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retValue;
        }

        /// <summary>
        /// Fills qITest with up to five sub-results numbered 1 to 5. They are added in the order
        /// phase (1), SRQ/fsk (5), first SRQ/en (2), NAK check (4) and sequence (3), and how many
        /// appear depends on how far the checks get. An exception ends the checks and is only
        /// logged, so entries already added stay.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                QiDataResultsModel.QITestResult eQIPhasing = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult eQIFSKSRQ = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify response for 1st inserted SRQ/en data packet", 2);
                QiDataResultsModel.QITestResult eQIDataPacketSequnce = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Sequence of packets", 3);
                QiDataResultsModel.QITestResult eQINSQ = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify the response of SRQ/en from sequences", 4);
                QiDataResultsModel.QITestResult eQIPacket = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify the response SRQ/fsk packet", 5);

                // Every later search is tied to this Active_Power_Transfer phase; if it is
                // missing, the only entry added is eQIPhasing as TEST_EXCEPTION.
                var activeQIDPTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Active_Power_Transfer);
                if (activeQIDPTPhase != null)
                {
                    // Searches backwards from the power transfer phase's index for a
                    // Signal_Strength phase; if there is none, eQIPhasing is added alone as
                    // TEST_EXCEPTION.
                    var activenegoqIDPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Signal_Strength, activeQIDPTPhase.index);
                    if (activenegoqIDPhase != null)
                    {
                        List<QIMsg> qIDPMsgs = null;
                        var activeqIDPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Active_Power_Transfer_Deactivated, activeQIDPTPhase.index);
                        if (activeqIDPhase != null)
                            qIDPMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= activenegoqIDPhase.qIMsgs.First().dStartTime && x.dStartTime <= activeqIDPhase.qIMsgs.First().dStartTime);
                        else
                            qIDPMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= activenegoqIDPhase.qIMsgs.First().dStartTime);

                        ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out qIDPMsgs);

                        // Both phases exist at this point, so the phase entry passes before the
                        // sequence checks begin.
                        eQIPhasing.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(eQIPhasing, true);

                        // check for sending Nego Phase sequence
                        var activeNego = ObjComm.objhelper.GetRenegotiateSequence(qIDPMsgs);
                        // Five or more renegotiation sequences unlock the detailed checks; four or
                        // fewer lead to the Negotiate_Request count in the else branch.
                        if (activeNego.Count > 4)
                        {
                            // Provisional only: the ACK count below replaces this PASS, or the
                            // TEST_EXCEPTION branch does when fewer than five End Negotiation
                            // sequences are found.
                            eQIDataPacketSequnce.UpdateTestResult(TestResult.PASS);
                            eQIDataPacketSequnce.UpdateTestDesc("Tester sent NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");
                            #region validate prop response from sequences


                            // The SRQ/fsk verdict is set from each sequence in turn and stops at the
                            // first FSK packet that is not acknowledged. If no sequence has one, the
                            // entry is added without a result being set.
                            foreach (var actQIMsgsInPh in activeNego)
                            {
                                // A message whose description contains "FSK configuration" is
                                // treated as the SRQ/fsk packet, and sequences without one do not
                                // touch the entry.
                                var qIMsg = actQIMsgsInPh.Find(x => x.MsgDesc.Contains("FSK configuration"));
                                if (qIMsg != null)
                                {
                                    var qimsgres = ObjComm.objhelper.GetQImessageResponse(qIDPMsgs, qIMsg, MsgDecodedEnum.Tester);
                                    if (qimsgres != null)
                                    {
                                        if (qimsgres.msgType == MsgType.Acknowledgement)
                                            eQIPacket.UpdateTestResult(TestResult.PASS);
                                        else
                                            eQIPacket.UpdateTestResult(TestResult.FAIL);

                                        // The text is rewritten on every pass, so if every FSK
                                        // packet gets an ACK, the time shown is the last one's.
                                        eQIPacket.UpdateTestDesc($"Received {qimsgres.msgType} response for SRQ/fsk packet at { StaticHelpers.FormatTime(qimsgres.dStartTime,Units.SECONDS) }");
                                    }
                                    else
                                    {
                                        eQIPacket.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                        eQIPacket.UpdateTestDesc("No response received for SRQ/fsk data packet");

                                    }
                                    if (eQIPacket.TestResult != TestResult.PASS)
                                        break;

                                }

                            }
                            // Added whatever the loop found: the first non-ACK verdict, or the
                            // last ACK when all were acknowledged.
                            qITest.AddTest(eQIPacket, true);


                            // Each inner list is [End Negotiation] plus the next tester message if
                            // it is a Response. For example, a NAK reply gives two entries and a
                            // missing reply gives one. Sequences lacking End Negotiation add
                            // nothing, so this list can be shorter than activeNego.
                            var activeNegotiateSequences = new List<List<QIMsg>>();

                            var actqimsgs = new List<QIMsg>();
                            for (int y = 0; y < activeNego.Count; y++)
                            {
                                var qIMsg = activeNego[y].Find(x => x.MsgDesc.Contains("End Negotiation"));
                                if (qIMsg != null)
                                {
                                    actqimsgs.Add(qIMsg);
                                    var qimsgres = m_ObjComm.objhelper.GetImmediateQImsg(activeNego[y], qIMsg, false, MsgDecodedEnum.Tester);
                                    if (qimsgres != null)
                                        if (qimsgres.msgCategory == MsgCategory.Response)
                                            actqimsgs.Add(qimsgres);
                                    activeNegotiateSequences.Add(actqimsgs);
                                    // A new list is started only after the previous one is stored,
                                    // keeping each stored list to one sequence.
                                    actqimsgs = new List<QIMsg>();
                                }
                            }
                            // When fewer than 5 End Negotiation sequences are found, eQIFSKSRQ,
                            // eQINSQ and the provisionally passed sequence check are TEST_EXCEPTION.
                            if (activeNegotiateSequences.Count > 4)
                            {
                                // A second element exists only when the first End Negotiation got
                                // a Response attached; otherwise the first-SRQ/en entry fails.
                                if (activeNegotiateSequences[0].Count > 1)
                                {
                                    // Either ACK or ATN counts as answering the first inserted
                                    // SRQ/en; any other response type, a NAK for example, is a
                                    // FAIL.
                                    if (activeNegotiateSequences[0][1].msgType == MsgType.Acknowledgement || activeNegotiateSequences[0][1].msgType == MsgType.Attention)
                                        eQIFSKSRQ.UpdateTestResult(TestResult.PASS);
                                    else
                                        eQIFSKSRQ.UpdateTestResult(TestResult.FAIL);

                                    eQIFSKSRQ.UpdateTestDesc($"Logged Response for 1st inserted SRQ/en is {activeNegotiateSequences[0][1].msgType}");
                                }
                                else
                                {
                                    eQIFSKSRQ.UpdateTestResult(TestResult.FAIL);
                                    eQIFSKSRQ.UpdateTestDesc("No response for 1st inserted SRQ/en data packet");
                                }

                                // Counts ACK and ATN across every sequence, the first included,
                                // and only a total of exactly one passes. For example, ACK first
                                // and NAKs after gives 1 and passes, while ACK first plus an ATN
                                // later gives 2 and fails.
                                int ackcount = 0;
                                for (int a = 0; a < activeNegotiateSequences.Count; a++)
                                {
                                    for (int g = 0; g < activeNegotiateSequences[a].Count; g++)
                                    {
                                        if (activeNegotiateSequences[a][g].msgType == MsgType.Acknowledgement || activeNegotiateSequences[a][g].msgType == MsgType.Attention)
                                            ackcount++;
                                    }
                                }

                                if (ackcount > 1)
                                {
                                    eQIDataPacketSequnce.UpdateTestResult(TestResult.FAIL);
                                    eQIDataPacketSequnce.UpdateTestDesc("Tester seen more then 1 ACK response");
                                }
                                else if (ackcount == 0)
                                {
                                    eQIDataPacketSequnce.UpdateTestResult(TestResult.FAIL);
                                    eQIDataPacketSequnce.UpdateTestDesc("No ACK Response is observed");
                                }
                                else
                                {
                                    eQIDataPacketSequnce.UpdateTestResult(TestResult.PASS);
                                    eQIDataPacketSequnce.UpdateTestDesc($"Tester seen {ackcount} ACK response");
                                }

                                // Starts at index 1, so the first sequence, which carries the
                                // expected ACK/ATN, is not searched for NAKs.
                                int nackcount = 0;
                                for (int h = 1; h < activeNegotiateSequences.Count; h++)
                                {
                                    for (int i = 0; i < activeNegotiateSequences[h].Count; i++)
                                    {
                                        if (activeNegotiateSequences[h][i].msgType == MsgType.Negotiate_NAK_Request)
                                            nackcount++;
                                    }
                                }

                                // Four NAKs are the minimum. With exactly five sequences this
                                // means all four later ones were answered with a NAK, so 4 passes
                                // and 3 fails.
                                if (nackcount < 4)
                                {
                                    eQINSQ.UpdateTestResult(TestResult.FAIL);
                                    eQINSQ.UpdateTestDesc("Tester seen less than 4 NAK responses");
                                }
                                else
                                {
                                    eQINSQ.UpdateTestResult(TestResult.PASS);
                                    eQINSQ.UpdateTestDesc($"Tester seen upto {nackcount} NAK responses");
                                }
                            }
                            else
                            {
                                // Too few End Negotiation sequences turn all three entries into
                                // TEST_EXCEPTION, overriding the provisional PASS on the sequence
                                // entry.
                                eQIFSKSRQ.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                eQIFSKSRQ.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                                eQIDataPacketSequnce.TestResult = TestResult.TEST_EXCEPTION;
                                eQIDataPacketSequnce.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                                eQINSQ.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                eQINSQ.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            }
                            // Added in both branches of the count check; the sequence entry
                            // follows later, once the outer if/else finishes.
                            qITest.AddTest(eQIFSKSRQ, true);
                            qITest.AddTest(eQINSQ, true);
                            #endregion
                        }
                        else
                        {
                            // With fewer than five sequences found, more than four
                            // Negotiate_Request messages give a FAIL for the missing
                            // ACK/ATN-then-NAK pattern, while four or fewer give TEST_EXCEPTION.
                            var qims = qIDPMsgs.FindAll(x => x.msgType == MsgType.Negotiate_Request);
                            if (qims.Count > 4)
                            {
                                eQIDataPacketSequnce.UpdateTestResult(TestResult.FAIL);
                                eQIDataPacketSequnce.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                            }
                            else
                            {
                                eQIDataPacketSequnce.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                eQIDataPacketSequnce.UpdateTestDesc("Tester failed to send NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");
                            }
                        }

                        // Added in every path that reaches here, after the SRQ/fsk, SRQ/en and NAK
                        // entries when those exist.
                        qITest.AddTest(eQIDataPacketSequnce, true);
                    }
                    else
                    {
                        eQIPhasing.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                        eQIPhasing.UpdateTestResult(TestResult.TEST_EXCEPTION);
                        qITest.AddTest(eQIPhasing, true);
                    }
                }
                else
                {
                    // This path means the capture had no Active_Power_Transfer phase at all.
                    eQIPhasing.UpdateTestDesc("Tester unable to send Sequence of data Packets, Verify the setup and re run.");
                    eQIPhasing.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    qITest.AddTest(eQIPhasing, true);
                }
            }
            catch (Exception err)
            {
                // Only the log entry records the failure; retValue remains false, and sub-results
                // already added to qITest are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QITestResult, testCase.TestId + " --> ValidateTest()" + err);
            }
            return retValue;
        }

        /// <summary>
        /// Supplies the expected messages for waitforvalidMsgs in ExecuteTestcase, each with the
        /// status text shown when it has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StusMsgList = new List<StatusMessageElement>();
            // The first entry expects an FSK_Configuration_Packet decoded on the tester side.
            StatusMessageElement testrequires = new StatusMessageElement(MsgType.FSK_Configuration_Packet, false, 1, MsgDecodedEnum.Tester);

            testrequires.strReceivedExpData = $"BSUT entered into Negotiation Phase.";
            testrequires.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";

            // The second entry expects a Signal_Strength message from the tester side.
            StatusMessageElement validateRPP = new StatusMessageElement(MsgType.Signal_Strength, false, 2, MsgDecodedEnum.Tester);

            validateRPP.strReceivedExpData = $"Tester sent SRQ data packet.";
            validateRPP.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";

            StusMsgList.Add(testrequires);
            StusMsgList.Add(validateRPP);

            // The two entries are wrapped, in the order added, in the StatusMessage that the
            // caller waits on.
            StatusMessage stusmsg = new StatusMessage(StusMsgList, 2);
            return stusmsg;

        }
    }
}
