/*
 * Runs one MPP negotiation-phase compliance case in which the tester sends an illegal packet
 * during phase 6, then grades how the transmitter shuts down and re-pings. ExecuteTestcase opens
 * the service, arms the tester through startTestCase_MPP with a byte list, runs the communication
 * and power checks, waits, and stores the captured messages as a QIvalidationhelper. ValidateTest
 * validates only the first stored capture through ValidateSubtest. ValidateSubtest follows a chain
 * of phase and message lookups ending at the IllegalPkt_81 packet and the END POWER TRANSFER
 * message. Each outcome is added to the case's result object as a numbered QITestResult.
 * ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using TelbeTix;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// 1.11.15 MPP PTx-CPx NEG ILLEGAL
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_024 : iTestCase
    {


        #region "Variables"
        /// <summary>
        /// Shared entry point for tester control and for the obj_MPPhelper searches; it is set in
        /// the constructor and replaceable through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before use. TestId and TestResultObject are read
        /// during both execution and validation.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended per selected execution. ValidateTest looks only at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region "Properties"


        public QiDataResultsModel.TestCaseDetails testCase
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


        #region "Constructor"
        /// <summary>
        /// The list exists from construction onward, so an unrun case shows up as Count 0 rather
        /// than a null reference.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_024()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion


        #region "Functions"

        /// <summary>
        /// Test Case execution
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Teststatus = false;

            // Start_Service comes before the selection check, and Stop_Service follows on both the
            // selected and unselected paths.
            ObjComm.Start_Service(this.testCase.TestId);

            // Skipping here leaves the helper list empty, which ValidateTest reports as a test
            // error.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType sCoilID = CoilType.MPP1;

                // Start of TD - 1.11.15 3
                // MOT initiates MPP Negotiation Phase {Phase 6} as per test condition.
                // Tester terminates power in packet followed by Illegal packet                           
                byte[] ByArray = { 0x81, 0xFE, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10 };

                // This list is handed to startTestCase_MPP as given; what its bytes mean is not
                // explained here.
                List<byte> List = new List<byte>();
                List = ByArray.ToList();

                // Sets up coil MPP1 at the negotiation phase. It must come before the operator
                // checks and the wait, so the later capture reflects this configuration.
                ObjComm.startTestCase_MPP(11, sCoilID, MPP_TestCase_Phase.Phase6_Negotiation, true, true, List);

                //Communication check
                ObjComm.Pol_UserInteractions(TestAction.Comm, CoilType.GlobalCoil, true, true);

                //Power Check
                ObjComm.Pol_UserInteractions(TestAction.PTx90IDTPwr, sCoilID, true, true);

                // Waits, from the current iFWmsupdateCount and within the numeric limits passed
                // in, for updated messages before the capture is read.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Reading after the wait means the transmitter's reaction is in the capture. It is
                // tagged compliance on coil MPP1.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.compliance, sCoilID));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            // The return value stays false on every path, so callers cannot use it to tell whether
            // a capture was stored.
            return Teststatus;
        }

        /// <summary>
        /// Test Case verification
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool TestStatus = false;
            // No capture means there is nothing to validate, and the case is set to TUT_TESTERROR
            // with a rerun hint.
            if (_qivalidation.Count > 0)
            {
                // Results from ValidateSubtest reach the case through AddTest on TestResultObject;
                // its return value is ignored.
                this.ValidateSubtest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // Called after the subtests are added, so it re-applies whatever TestResult the
                // object holds at that point.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.TUT_TESTERROR);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return TestStatus;
        }


        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            //TD - 1.11.15
            //Send  a negative ping
            //Observe that the MOT initiates a Negotiation Phase (Phase 6) as described in Section 9.1.4.1.1 
            //Start to observe illegal packet and observe PTX response
            //Send illegal packet in place of power control during phase 6


            bool TestStatus = false;
            try
            {
                // Numbered checks 1 to 4. Each failing link adds one of them, while the full path
                // adds checks 3 and 4.
                QITestResult MSG1Check = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                QITestResult MSG2Check = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult MSG3Check = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult MSG4Check = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);


                // Start of the chain: a negotiation phase holding an SRQ frequency-select message,
                // searched from index 0.
                QIPhaseControl ObjNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.SRQ_FREQ_SEL_16);

                if (ObjNeg != null)
                {
                    // Finds the last SRQSelFreq-type Specific_Request in that phase, or null if
                    // there is none.
                    QIMsg Objpkt1 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(ObjNeg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQSelFreq, 240);
                    if (Objpkt1 != null)
                    {
                        QIMsgElement Objpkt1param = Objpkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQSel_Freq);

                        // The chain continues only when the field equals 1. Other values end it
                        // under check 1 with the "not set to 360" text.
                        if (Objpkt1param.ParamValue == 1)
                        {
                            // The same search with a trailing argument of 1. The index of the
                            // phase it returns is the starting point for the illegal-packet
                            // lookup.
                            QIPhaseControl ObjNegExt = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.SRQ_FREQ_SEL_16, 1);

                            if (ObjNegExt != null)
                            {
                                // Searches from that index for an Unknown-type phase containing an
                                // IllegalPkt_81 message.
                                QIPhaseControl Objpkt2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Unknown, ObjNegExt.index, 0, MsgType.IllegalPkt_81);

                                if (Objpkt2 != null)
                                {
                                    // This message's iMsgInd bounds the shutdown search, and its
                                    // stop time is the start of the timing measurement.
                                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Objpkt2, MsgType.IllegalPkt_81, 1);

                                    // Check 3 is recorded as passed right after the packet phase
                                    // is found, before shutdown is examined.
                                    MSG3Check.UpdateTestResult(TestResult.TUT_TESTPASSED);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MSG3Check, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime));
                                    testobj.AddTest(MSG3Check);

                                    // Earliest END POWER TRANSFER message, in list order, with an
                                    // index past the illegal packet. If none is found, check 4
                                    // becomes an error.
                                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.ENDPOWERTRANSFER_4066);
                                    if (MsgShutdown != null)
                                    {
                                        // Seconds from the illegal packet's stop to the shutdown's
                                        // start. For example, a stop at 0.500 and a start at 0.510
                                        // give 0.010.
                                        double Tshutdown = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                                        //Checking Valid RPT after shutdown
                                        QIPhaseControl ObjRPTnhCheck = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PHASE_TYPE_NEGOTIATION_CHECK, 0, 0, MsgType.NegoStart_FF19);

                                        // If any NegoStart_FF19 negotiation-check phase exists,
                                        // check 4 is reported as an error instead of being judged
                                        // on timing.
                                        if (ObjRPTnhCheck == null)
                                        {
                                            if ((MsgShutdown != null) && (MsgShutdown.msgType == MsgType.ENDPOWERTRANSFER_4066))
                                            {
                                                // The first REPING after the shutdown; it decides
                                                // between pass and fail when the timing is within
                                                // the window.
                                                QIMsg Msgrequest = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.REPING_4065);

                                                // Window (0, 0.028] s. For example, 0.010 with a
                                                // re-ping passes and 0.010 without one fails. Values
                                                // of 0 or less, or above 0.028, go to the last
                                                // branch.
                                                if ((Tshutdown > 0 && Tshutdown <= 0.028) && (Msgrequest != null))
                                                {
                                                    MSG4Check.UpdateTestDesc("PTX reinitiated Re_Ping after Detach");
                                                    MSG4Check.UpdateTestResult(TestResult.TUT_TESTPASSED);
                                                }
                                                else if ((Tshutdown > 0 && Tshutdown <= 0.028) && (Msgrequest == null))
                                                {
                                                    MSG4Check.UpdateTestResult(TestResult.TUT_TESTFAILED);
                                                    MSG4Check.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                                }
                                                else
                                                {
                                                    // Out-of-window timing sets only the failed result
                                                    // and leaves the description unchanged.
                                                    MSG4Check.UpdateTestResult(TestResult.TUT_TESTFAILED);
                                                }

                                                // Attaches check 4 to the illegal packet's global
                                                // index and to the measured span, formatted in
                                                // seconds.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MSG4Check, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(Tshutdown, Units.SECONDS));
                                            }
                                            else
                                            {
                                                MSG4Check.UpdateTestResult(TestResult.TUT_TESTFAILED);
                                                MSG4Check.UpdateTestDesc("BSUT failed to remove Power Signal");
                                            }
                                            testobj.AddTest(MSG4Check);
                                        }
                                        else
                                        {
                                            // The timing mapping is kept on this error path so the
                                            // report still shows T_terminate.
                                            MSG4Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                            MSG4Check.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MSG4Check, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(Tshutdown, Units.SECONDS));
                                            testobj.AddTest(MSG4Check);
                                        }
                                    }
                                    else
                                    {
                                        // Check 3 is already recorded as passed here; only check 4
                                        // carries the missing-detach error.
                                        MSG4Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                        MSG4Check.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                                        testobj.AddTest(MSG4Check);
                                    }
                                }
                                else
                                {
                                    // The illegal-packet phase is missing, so the chain stops with
                                    // check 3 as an error.
                                    MSG3Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                    MSG3Check.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                                    testobj.AddTest(MSG3Check);
                                }
                            }
                            else
                            {
                                // The second negotiation-phase lookup failed. Check 2 is added
                                // only on this path.
                                MSG2Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                MSG2Check.UpdateTestDesc("BSUT failed to enter 360KHZ Negotiation Phase");
                                testobj.AddTest(MSG2Check);
                            }
                        }
                        else
                        {
                            // The SRQ frequency field is not 1.
                            MSG1Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                            MSG1Check.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet");
                            testobj.AddTest(MSG1Check);
                        }
                    }
                    else
                    {
                        // The first negotiation phase holds no matching SRQ frequency-select
                        // message.
                        MSG1Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                        MSG1Check.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun");
                        testobj.AddTest(MSG1Check);
                    }
                }
                else
                {
                    // The first lookup failed, so nothing further is examined.
                    MSG1Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                    MSG1Check.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(MSG1Check);

                }
            }

            catch (System.Exception ex)
            {
                // Logs the exception with the test id and does not rethrow it. Results added
                // before the exception remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FAILURE, this.testCase.TestId + " --> ValidateSubtest()"
                                                 + ex);
            }
            // TestStatus is never set in this method; only the entries in testobj carry the
            // outcome.
            return TestStatus;
        }

        #endregion

    }
}
