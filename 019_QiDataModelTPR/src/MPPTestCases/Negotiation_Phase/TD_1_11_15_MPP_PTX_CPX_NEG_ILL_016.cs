/*
 * Runs one negotiation-phase illegal-packet check against the device under test and grades the
 * captured traffic. ExecuteTestcase starts the shared tester service and sets up an MPP run with a
 * two-byte payload. It then prompts coil removal and placement, waits for messages, stores the
 * capture in a QIvalidationhelper and stops the service. ValidateTest must run afterwards: it
 * hands the first stored capture to ValidateSubtest. ValidateSubtest walks the capture phase by
 * phase, adds a QITestResult for each stage it reaches, and stops at the first phase or packet it
 * cannot find.
 */
using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_016 : iTestCase
    {
        #region Public Properites

        /// <summary>
        /// Tester communication object that every service call, user prompt and phase lookup in
        /// this class goes through; the constructor sets it and ObjComm can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase; it stays null until the framework assigns it, and
        /// ExecuteTestcase, ValidateTest and the catch in ValidateSubtest all dereference it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captures added by ExecuteTestcase, one per selected run; ValidateTest only ever reads
        /// element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The Global Test Case Object for accessing Test Information.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// The Qi Communication Handler for accessing The Tester Request Related Actions
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// Public view of the capture list; whatever list is assigned here is the one
        /// ExecuteTestcase appends to and ValidateTest grades.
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


        /// <summary>
        /// Starts with an empty capture list, so ValidateTest reports ERROR if no selected
        /// execution has stored a capture yet.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_016()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Tester Executes the Test Scenario.
        /// </summary>
        /// <returns>Returns if the Test Execution is Done.</returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;

            //This will start Sniffer and Start the Service.
            (m_ObjComm).Start_Service(testCase.TestId);

            // An unselected case still starts and stops the service but stores no capture, which
            // ValidateTest then reports as ERROR.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region NEG_ILL_016
                {
                    // The same coil type goes to the run setup, the placement prompt and the
                    // capture helper, so all three refer to one coil.
                    CoilType TypeOfCoil = CoilType.Coil_A11_solenoid;
                    // Payload bytes passed to startTestCase_MPP together with the
                    // Neg_SoP_Illegal_Phase target.
                    List<byte> dataBytes = new List<byte>() { 0x06, 0x10 };
                    m_ObjComm.startTestCase_MPP(11, TypeOfCoil, MPP_TestCase_Phase.Neg_SoP_Illegal_Phase,
                                                    true,
                                                    true,
                                                    dataBytes);

                    // Removal is prompted before placement, so the coil is placed only after
                    // startTestCase_MPP has configured the run.
                    m_ObjComm.Pol_UserInteractions(TestAction.CoilRemoved, CoilType.Coil_Tester_Empty_cradle);
                    m_ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, TypeOfCoil);

                    // Called after the placement prompt so that the wait begins once the coil is
                    // placed; it takes the tester's current iFWmsupdateCount and an empty
                    // StatusMessage.
                    m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // Snapshots the updated messages into a helper tagged as a VALIDATE subtest
                    // for this coil; ValidateTest later hands this object to ValidateSubtest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.IDEnm_SubTest_VALIDATE, TypeOfCoil));
                }
                #endregion
            }

            //This will stop Sniffer and Stop the Service.
            (m_ObjComm).Stop_Service(testCase.TestId);


            return ret;
        }


        /// <summary>
        /// Tester Validates the Test Scenario.
        /// </summary>
        /// <returns>Whether the Validation is Done.</returns>
        public bool ValidateTest()
        {
            bool ret = false;

            // With no capture, the case itself is marked ERROR and no subtest runs.
            if (_qivalidation.Count > 0)
            {
                // Only the first capture is graded; ValidateSubtest adds its subtest results to
                // the case's TestResultObject.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the object's current TestResult back through UpdateTestResult after the
                // subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This is the path taken when the case was not selected or ExecuteTestcase never
                // ran.
                testCase.TestResultObject.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }


        /// <summary>
        /// Nested lookups run in this order: the negotiation phase, the last SRQ/freq_sel request
        /// and its select field, a second negotiation lookup, the illegal phase and its CHK packet,
        /// the next XID_PingFreq message, and a Re_Ping_time message. Each failed lookup adds one
        /// ERROR result and ends the walk. An exception is logged and recorded as a single
        /// Validation ERROR.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            // validations
            try
            {
                // The four results are numbered 1 to 4, and each is added only on the branch that
                // uses it; illegalmsg covers three failures: no negotiation phase, no SRQ/freq_sel
                // packet, or a select value other than 1.
                QITestResult illegalmsg = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                QITestResult frequency360Check = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult IllegalPacketvaildation = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult Tterminate = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);

                // First Negotiation_phase in the capture; its message list feeds the SRQ search
                // and its index feeds the next phase lookup.
                QIPhaseControl NegPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);

                if (NegPhase != null)
                {
                    // Takes the last matching Specific_Request, so a later freq_sel request in the
                    // same phase takes precedence over an earlier one.
                    QIMsg SRQpkt = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Req_PwrCtrl_freq_sel, 240, -1);

                    if (SRQpkt != null)
                    {
                        // The element is read without a null check; if GetMsgElement yields null,
                        // the ParamValue access throws and the catch records a Validation ERROR.
                        QIMsgElement SRQfreqsel = SRQpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Req_PwrCtrl_select);

                        // Only a select value of 1 continues; the failure text below ties this
                        // value to the 360 request.
                        if (SRQfreqsel.ParamValue == 1)
                        {
                            // Second Negotiation_phase lookup, given NegPhase.index; its own index
                            // then anchors the search for the illegal phase.
                            QIPhaseControl SessionQiPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, NegPhase.index);
                            if (SessionQiPhase != null)
                            {
                                // Looks for a Neg_SoP_Illegal_Phase containing a CHK message,
                                // anchored at SessionQiPhase.index.
                                QIPhaseControl qiPhaseIllegal = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Neg_SoP_Illegal_Phase, SessionQiPhase.index, 0, MsgType.CHK);
                                if (qiPhaseIllegal != null)
                                {
                                    // The CHK packet's stop time and iMsgInd become the reference
                                    // points for the shutdown search and the timing measurement.
                                    QIMsg Illegal_Pkt = m_ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qiPhaseIllegal, MsgType.CHK, 1);

                                    // Finding the illegal phase alone passes result 3; the mapping
                                    // text gives the packet's start time formatted with
                                    // Units.TimeUsec.
                                    IllegalPacketvaildation.UpdateTestResult(TestResult.IDEnm_Result_PASS);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(IllegalPacketvaildation, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.TimeUsec));

                                    testobj.AddTest(IllegalPacketvaildation);

                                    // List.Find returns the first XID_PingFreq message after the
                                    // illegal packet by iMsgInd anywhere in the capture, or null
                                    // if none follows.
                                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.XID_PingFreq);
                                    if (MsgShutdown != null)
                                    {
                                        // Gap from the end of the illegal packet to the start of
                                        // the shutdown message; for example, a stop time of 1.000
                                        // and a start time of 1.020 give 0.020.
                                        double dTerminate_Start = MsgShutdown.dStartTime - (Illegal_Pkt.dStopTime);

                                        // The power-transfer search starts at index 0; finding
                                        // such a phase sends result 4 to ERROR instead of timing
                                        // it.
                                        QIPhaseControl qiPhasePowerTransfer = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Power_Transfer);
                                        if (qiPhasePowerTransfer == null)
                                        {
                                            // First Re_Ping_time message after the shutdown
                                            // message; it only decides between the PASS and FAIL
                                            // texts.
                                            QIMsg MsgOP = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Re_Ping_time);

                                            // The window is greater than 0 and at most 28 * 1e-3 =
                                            // 0.028. The 0.020 gap passes when a Re_Ping_time
                                            // message follows and fails with a reason when none
                                            // does. A gap of 0.030, or a negative gap, fails with
                                            // no description.
                                            if (dTerminate_Start > 0 && dTerminate_Start <= 28 * 1e-3 && MsgOP != null)
                                            {
                                                Tterminate.UpdateTestDesc("PTX reinitiated Re_Ping after Detach", -1);
                                                Tterminate.UpdateTestResult(TestResult.IDEnm_Result_PASS);
                                            }
                                            else if (dTerminate_Start > 0 && dTerminate_Start <= 28 * 1e-3 && MsgOP == null)
                                            {
                                                Tterminate.UpdateTestResult(TestResult.IDEnm_Result_FAIL);
                                                Tterminate.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach", -1);
                                            }
                                            else
                                                Tterminate.UpdateTestResult(TestResult.IDEnm_Result_FAIL);

                                            // Records the illegal packet's global index and both
                                            // timestamps, so the measured gap can be located in
                                            // the capture whatever the verdict.
                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tterminate, Illegal_Pkt.GlobalPktIndex,
                                                                                                    Illegal_Pkt.dStopTime,
                                                                                                    MsgShutdown.dStartTime,
                                                                                                    "Measured T_terminate is " + dTerminate_Start.FormatTime());
                                        }
                                        else
                                        {
                                            // The gap is still mapped on this ERROR path, so the
                                            // report shows the measured value even though no
                                            // timing verdict is given.
                                            Tterminate.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                            Tterminate.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tterminate, Illegal_Pkt.GlobalPktIndex,
                                                                                                    Illegal_Pkt.dStopTime,
                                                                                                    MsgShutdown.dStartTime,
                                                                                                    "Measured T_terminate is " + dTerminate_Start.FormatTime());
                                        }

                                        // Result 4 is added once, whichever power-transfer branch
                                        // ran.
                                        testobj.AddTest(Tterminate);
                                    }
                                    else
                                    {
                                        // Without a shutdown message there is no gap to measure,
                                        // so only the ERROR text is recorded.
                                        Tterminate.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                        Tterminate.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun", -1);
                                        testobj.AddTest(Tterminate);
                                    }

                                }
                                else
                                {
                                    // No illegal phase means result 3 is ERROR and no timing
                                    // result is added.
                                    IllegalPacketvaildation.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                    IllegalPacketvaildation.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                                    testobj.AddTest(IllegalPacketvaildation);
                                }
                            }
                            else
                            {
                                // Result 2 is only ever added here, and only as ERROR.
                                frequency360Check.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                frequency360Check.UpdateTestDesc("BSUT failed to enter 360KHZ Negotiation Phase", -1);
                                testobj.AddTest(frequency360Check);
                            }

                        }
                        else
                        {
                            illegalmsg.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                            illegalmsg.UpdateTestDesc("Preferred frequeency not set to 360 in  SRQ/Freq_sel packet", -1);
                            testobj.AddTest(illegalmsg);
                        }
                    }
                    else
                    {
                        illegalmsg.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                        illegalmsg.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun", -1);
                        testobj.AddTest(illegalmsg);
                    }
                }
                else
                {
                    illegalmsg.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                    illegalmsg.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun", -1);
                    testobj.AddTest(illegalmsg);
                }

            }
            catch (System.Exception e)
            {

                // Logs the exception with the test id and adds a new Validation result numbered 1;
                // results already added before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Prints, testCase.TestId + " --> ValidateSubtest()" + e);
                QITestResult validationError = new QITestResult("TD_1_11_15 : Validation", 1);
                validationError.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                validationError.UpdateTestDesc("Validation could not complete, verify & rerun", -1);
                testobj.AddTest(validationError);
            }

            return ret;
        }
    }

}
