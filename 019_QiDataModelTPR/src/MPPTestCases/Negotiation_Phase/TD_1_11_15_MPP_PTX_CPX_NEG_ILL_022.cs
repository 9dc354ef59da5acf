/*
 * Runs one MPP negotiation-phase compliance case in which the tester sends an illegal packet
 * during phase 6, then judges the transmitter's reaction from the captured message log.
 * ExecuteTestcase opens the service and configures the tester through startTestCase_MPP with a
 * byte list. It then runs two operator checks, waits for messages and stores the capture as a
 * QIvalidationhelper. ValidateTest later takes the first stored helper and passes it to
 * ValidateSubtest. ValidateSubtest follows a chain of lookups and stops at the first missing step,
 * adding a numbered QITestResult to the case's result object. ExecuteTestcase must run first,
 * because only it fills the helper list.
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
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_022 : iTestCase
    {


        #region "Variables"
        /// <summary>
        /// Communication object used for every tester call and for the MPP helper lookups in
        /// validation. The constructor fills it, and the ObjComm setter can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Case details supplied from outside through the testCase property. Both ExecuteTestcase
        /// and ValidateTest read TestId and TestResultObject from it, so it must be set before
        /// either runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captures collected by ExecuteTestcase, one per selected run. ValidateTest only reads
        /// index 0, so a second run on the same instance appends a capture that is never validated.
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
        /// The helper list is created here rather than lazily, so ValidateTest can test its Count
        /// without a null check even if ExecuteTestcase never ran.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_022()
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

            // The service is opened before the selection check, and Stop_Service below is reached
            // whether or not the case is selected, so every start is paired with a stop on a
            // normal return.
            ObjComm.Start_Service(this.testCase.TestId);

            // An unselected case skips all tester work and adds no helper, so ValidateTest later
            // reports it as a test error.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType sCoilID = CoilType.MPP1;

                // Start of TD - 1.11.15 1
                // MOT initiates MPP Negotiation Phase {Phase 6} as per test condition.
                //Tester terminates power in packet followed by Illegal packet         
                byte[] ByArray = { 0x51, 0x10, 0x10, 0x10, 0x10, 0x10 };

                // The byte list is handed unchanged to startTestCase_MPP; how it is used happens
                // inside that call.
                List<byte> List = new List<byte>();
                List = ByArray.ToList();

                // Arms the tester for coil MPP1 at the negotiation phase with the byte list. It
                // must come before the user checks and the wait, because the capture read
                // afterwards depends on this setup.
                ObjComm.startTestCase_MPP(11, sCoilID, MPP_TestCase_Phase.Phase6_Negotiation, true, true, List);

                //Communication check
                ObjComm.Pol_UserInteractions(TestAction.Comm, CoilType.GlobalCoil, true, true);

                //Power Check
                ObjComm.Pol_UserInteractions(TestAction.PTx90IDTPwr, sCoilID, true, true);

                // Blocks until messages arrive or the wait limits run out, starting from the
                // current iFWmsupdateCount. The status message passed in is built empty.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The capture is read only after the wait so that it includes the transmitter's
                // response. It is tagged as a compliance subtest on the same coil used to start
                // the case.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.compliance, sCoilID));
            }
            // The Teststatus variable is never changed in this method, so the return value does
            // not report whether the capture succeeded; callers look at the helper list instead.
            ObjComm.Stop_Service(this.testCase.TestId);
            return Teststatus;
        }

        /// <summary>
        /// Test Case verification
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool TestStatus = false;
            // An empty list means ExecuteTestcase did not run, was not selected, or failed before
            // adding a capture. The whole case then becomes TUT_TESTERROR with a rerun hint.
            if (_qivalidation.Count > 0)
            {
                // Only the first capture is checked, and its outcome is written into
                // TestResultObject through AddTest rather than through the return value.
                this.ValidateSubtest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // This runs after ValidateSubtest, so the TestResult it reads is whatever the
                // result object holds once the subtests have been added.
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
                // The four checks are numbered 1 to 4. Each exit path of the chain below adds
                // exactly one of them, except the path that records both 3 and 4.
                QITestResult MSG1Check = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                QITestResult MSG2Check = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult MSG3Check = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult MSG4Check = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);


                // This is the first link in the chain: a negotiation phase containing an SRQ
                // frequency-select message, searched from index 0. If it is missing, check 1
                // records an error.
                QIPhaseControl ObjNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.SRQ_FREQ_SEL_16);

                if (ObjNeg != null)
                {
                    // Picks the last Specific_Request message of the SRQSelFreq kind within that
                    // phase. The fourth argument is a helper parameter whose meaning is not shown
                    // here.
                    QIMsg Objpkt1 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(ObjNeg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQSelFreq, 240);
                    if (Objpkt1 != null)
                    {
                        QIMsgElement Objpkt1param = Objpkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQSel_Freq);

                        // The frequency-select field must equal 1. Any other value is reported
                        // under check 1 with the "not set to 360" text.
                        if (Objpkt1param.ParamValue == 1)
                        {
                            // The same phase search as above, with an extra trailing argument of
                            // 1. The index of the phase it finds becomes the search start for the
                            // illegal-packet phase.
                            QIPhaseControl ObjNegExt = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.SRQ_FREQ_SEL_16, 1);

                            if (ObjNegExt != null)
                            {
                                // Looks for a phase of type Unknown that holds an IllegalPktX51
                                // message, searched from the extended negotiation phase's index.
                                QIPhaseControl Objpkt2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Unknown, ObjNegExt.index, 0, MsgType.IllegalPktX51);

                                if (Objpkt2 != null)
                                {
                                    // Takes the IllegalPktX51 message from that phase. Its
                                    // iMsgInd, start time and stop time anchor every later search
                                    // and timing in this method.
                                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Objpkt2, MsgType.IllegalPktX51, 1);

                                    // List.Find returns the earliest entry in list order whose
                                    // index is past the illegal packet and whose type is END POWER
                                    // TRANSFER. If none exists, check 4 records a detach-not-seen
                                    // error.
                                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.ENDPOWERTRANSFER_4066);
                                    if (MsgShutdown != null)
                                    {
                                        // Measured from the end of the illegal packet to the start
                                        // of the shutdown message. For example, a stop at 2.100 s
                                        // and a start at 2.120 s give 0.020.
                                        double Tshutdown = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                                        //Checking Valid RPT after shutdown
                                        QIPhaseControl ObjRPTnhCheck = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PHASE_TYPE_NEGOTIATION_CHECK, 0, 0, MsgType.NegoStart_FF19);

                                        // A negotiation-check phase with NegoStart_FF19 anywhere
                                        // in the capture counts against the case. When it is
                                        // found, only check 4 is recorded, as an error that still
                                        // carries the measured time.
                                        if (ObjRPTnhCheck == null)
                                        {
                                            // In this file check 3 is marked passed only on this
                                            // branch, after both the shutdown message has been
                                            // found and no negotiation-check phase has been seen.
                                            MSG3Check.UpdateTestResult(TestResult.TUT_TESTPASSED);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MSG3Check, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime));
                                            testobj.AddTest(MSG3Check);

                                            if ((MsgShutdown != null) && (MsgShutdown.msgType == MsgType.ENDPOWERTRANSFER_4066))
                                            {
                                                // Looks for the first REPING message after the
                                                // shutdown. Whether one exists decides between pass
                                                // and fail when the timing is inside the window.
                                                QIMsg Msgrequest = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.REPING_4065);

                                                // The window is greater than 0 and at most 0.028 s.
                                                // For example, 0.020 with a re-ping passes; 0.020
                                                // without one fails with its own text; 0.030, or a
                                                // negative value, falls to the last branch.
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
                                                    // Out-of-window timing changes only the result here
                                                    // and leaves the description as it was. The mapping
                                                    // call below still attaches the measured time.
                                                    MSG4Check.UpdateTestResult(TestResult.TUT_TESTFAILED);
                                                }

                                                // Links check 4 to the illegal packet's global index
                                                // and to the span from its stop to the shutdown
                                                // start, labelled with Tshutdown in seconds.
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
                                            // This error path reuses the timing mapping so the
                                            // report still shows T_terminate even though the case
                                            // is not judged on it.
                                            MSG4Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                            MSG4Check.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MSG4Check, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(Tshutdown, Units.SECONDS));
                                            testobj.AddTest(MSG4Check);
                                        }
                                    }
                                    else
                                    {
                                        // No shutdown message came after the illegal packet, so
                                        // neither check 3 nor check 4 can pass. Only check 4 is
                                        // recorded.
                                        MSG4Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                        MSG4Check.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                                        testobj.AddTest(MSG4Check);
                                    }
                                }
                                else
                                {
                                    // Without the illegal-packet phase there is nothing to time,
                                    // so the chain ends with check 3 as an error.
                                    MSG3Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                    MSG3Check.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                                    testobj.AddTest(MSG3Check);
                                }
                            }
                            else
                            {
                                // The second negotiation-phase lookup failed, so check 2 is
                                // recorded as an error. Check 2 is never recorded as passed
                                // anywhere in this method.
                                MSG2Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                                MSG2Check.UpdateTestDesc("BSUT failed to enter 360KHZ Negotiation Phase");
                                testobj.AddTest(MSG2Check);
                            }
                        }
                        else
                        {
                            // The SRQ message exists but carries the wrong frequency selection.
                            MSG1Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                            MSG1Check.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet");
                            testobj.AddTest(MSG1Check);
                        }
                    }
                    else
                    {
                        // The negotiation phase exists but holds no matching SRQ frequency-select
                        // message.
                        MSG1Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                        MSG1Check.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun");
                        testobj.AddTest(MSG1Check);
                    }
                }
                else
                {
                    // The chain fails at its first step, so no later check is recorded.
                    MSG1Check.UpdateTestResult(TestResult.TUT_TESTERROR);
                    MSG1Check.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(MSG1Check);

                }
            }

            catch (System.Exception ex)
            {
                // Any exception in the chain is logged with the test id and then swallowed. Checks
                // already added to testobj stay, and later ones are simply missing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FAILURE, this.testCase.TestId + " --> ValidateSubtest()"
                                                 + ex);
            }
            // The TestStatus variable is never changed in this method; the outcome exists only in
            // the results added to testobj.
            return TestStatus;
        }

        #endregion

    }
}
