/*
 * Checks that the device under test handles an illegal packet sent during negotiation, then grades
 * the capture. ExecuteTestcase starts the tester service and configures an MPP run with a two-byte
 * payload. It then prompts coil removal and placement, waits for messages, stores one capture and
 * stops the service. ValidateTest must follow and passes the first stored capture to
 * ValidateSubtest. ValidateSubtest looks for the illegal packet as a SigStrength message in a
 * Neg_DoP_Illegal_Phase and starts its power-transfer search from that phase's index.
 */
using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_017 : iTestCase
    {
        #region Public Properites

        /// <summary>
        /// Shared tester communication object; the constructor fetches it and ObjComm may swap it,
        /// and all service calls, prompts and MPP helper lookups use it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the framework-supplied case details; it is null until testCase is set, and
        /// ExecuteTestcase dereferences it at once through testCase.TestId.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One capture helper is appended per selected execution; validation reads only the first
        /// entry.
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
        /// Exposes the capture list; assigning a different list changes both where ExecuteTestcase
        /// stores captures and what ValidateTest grades.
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
        /// An empty list at construction means validation before any selected run ends in the ERROR
        /// branch of ValidateTest.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_017()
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

            // When the case is not selected, the service is still started and stopped, but nothing
            // is captured.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region NEG_ILL_017
                {
                    // Coil type shared by the run setup, the placement prompt and the stored
                    // helper.
                    CoilType TypeOfCoil = CoilType.Coil_A11_solenoid;
                    // Payload bytes handed to startTestCase_MPP together with the
                    // Neg_SoP_Illegal_Phase target phase.
                    List<byte> dataBytes = new List<byte>() { 0x09, 0x10 };
                    m_ObjComm.startTestCase_MPP(11, TypeOfCoil, MPP_TestCase_Phase.Neg_SoP_Illegal_Phase,
                                                    true,
                                                    true,
                                                    dataBytes);

                    // The empty-cradle removal prompt comes first, so the coil is placed only
                    // after the run has been configured.
                    m_ObjComm.Pol_UserInteractions(TestAction.CoilRemoved, CoilType.Coil_Tester_Empty_cradle);
                    m_ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, TypeOfCoil);

                    // The wait starts from the tester's current iFWmsupdateCount and runs after
                    // the placement prompt, so the capture covers the traffic that follows
                    // placement.
                    m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // Wraps the updated messages in a VALIDATE helper for this coil; this is the
                    // object ValidateTest hands to ValidateSubtest.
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

            // An empty capture list makes the whole case ERROR without running any subtest.
            if (_qivalidation.Count > 0)
            {
                // Grades only element 0; its subtest results are added to the case's
                // TestResultObject.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the object's own TestResult once ValidateSubtest has added its
                // results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }


        /// <summary>
        /// Walks the capture one lookup at a time: the negotiation phase, the last SRQ/freq_sel
        /// request and its select value, a second negotiation phase, the DoP illegal phase and its
        /// SigStrength packet, the next XID_PingFreq message, and a later Re_Ping_time message. The
        /// first lookup that fails adds an ERROR result and ends the walk. Exceptions are logged
        /// and turned into one Validation ERROR.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            // validations
            try
            {
                // Results numbered 1 to 4 are built up front, but each is added only where its
                // branch runs; illegalmsg is reused for three separate failures.
                QITestResult illegalmsg = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                QITestResult frequency360Check = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult IllegalPacketvaildation = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult Tterminate = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);

                // First negotiation phase; it supplies the messages for the SRQ search and the
                // index for the next lookup.
                QIPhaseControl NegPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);

                if (NegPhase != null)
                {
                    // The last matching freq_sel request in the phase is the one checked, so a
                    // later request in the same phase takes precedence over an earlier one.
                    QIMsg SRQpkt = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request,
                                                                                    MsgDecodedEnum.Req_PwrCtrl_freq_sel,
                                                                                    240, -1);

                    if (SRQpkt != null)
                    {
                        // If GetMsgElement yields null, reading ParamValue throws and the catch
                        // records a Validation ERROR.
                        QIMsgElement SRQfreqsel = SRQpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Req_PwrCtrl_select);

                        // A select value other than 1 ends the walk with the "not set to 360"
                        // ERROR.
                        if (SRQfreqsel.ParamValue == 1)
                        {
                            // Second Negotiation_phase lookup, keyed by NegPhase.index; its index
                            // anchors the illegal-phase search.
                            QIPhaseControl PingFrequencyPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, NegPhase.index);
                            if (PingFrequencyPhase != null)
                            {
                                // Searches for a Neg_DoP_Illegal_Phase holding a SigStrength
                                // message, anchored at PingFrequencyPhase.index.
                                QIPhaseControl qiPhaseIllegal = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Neg_DoP_Illegal_Phase, PingFrequencyPhase.index, 0, MsgType.SigStrength);
                                if (qiPhaseIllegal != null)
                                {
                                    // This SigStrength packet's stop time and iMsgInd are the
                                    // reference points for the shutdown search and the gap.
                                    QIMsg Illegal_Pkt = m_ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qiPhaseIllegal, MsgType.SigStrength, 1);

                                    // Result 3 passes as soon as the illegal phase is found, and
                                    // the mapping text gives its start time in microsecond format.
                                    IllegalPacketvaildation.UpdateTestResult(TestResult.IDEnm_Result_PASS);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(IllegalPacketvaildation, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.TimeUsec));

                                    testobj.AddTest(IllegalPacketvaildation);

                                    // List.Find scans the whole capture for the first XID_PingFreq
                                    // message with a larger iMsgInd, or returns null.
                                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.XID_PingFreq);
                                    if (MsgShutdown != null)
                                    {
                                        // Shutdown start minus illegal-packet stop; for example,
                                        // 2.500 minus 2.480 gives 0.020.
                                        double dTerminate_Start = MsgShutdown.dStartTime - (Illegal_Pkt.dStopTime);
                                        // The power-transfer search is anchored at
                                        // qiPhaseIllegal.index; a match sends result 4 to ERROR.
                                        QIPhaseControl qiPhasePowerTransfer = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qiPhaseIllegal.index, 0, MsgType.Power_Transfer);
                                        if (qiPhasePowerTransfer == null)
                                        {
                                            if (MsgShutdown != null && MsgShutdown.msgType == MsgType.XID_PingFreq)
                                            {
                                                // First Re_Ping_time message after the shutdown
                                                // message; it only picks the PASS or FAIL text.
                                                QIMsg MsgOP = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Re_Ping_time);

                                                // The window is (0, 0.028], since 28 * 1e-3 = 0.028.
                                                // The 0.020 gap passes when a Re_Ping_time message
                                                // follows and fails with a reason when none does. A
                                                // gap of 0.035, or a negative gap, fails without a
                                                // description.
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

                                                // Maps the illegal packet's global index and both
                                                // times, so the gap can be traced in the capture
                                                // whatever the verdict.
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tterminate, Illegal_Pkt.GlobalPktIndex,
                                                                                                        Illegal_Pkt.dStopTime,
                                                                                                        MsgShutdown.dStartTime,
                                                                                                        "Measured T_terminate is " + dTerminate_Start.FormatTime());
                                            }
                                            else
                                            {
                                                Tterminate.UpdateTestResult(TestResult.IDEnm_Result_FAIL);
                                                Tterminate.UpdateTestDesc("BSUT failed to remove Power Signal", -1);
                                            }
                                            // Result 4 is added whichever of the inner branches
                                            // ran.
                                            testobj.AddTest(Tterminate);
                                        }
                                        else
                                        {
                                            // A power-transfer phase was found: result 4 is ERROR,
                                            // but the gap is still mapped and the result is still
                                            // added.
                                            Tterminate.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                            Tterminate.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tterminate, Illegal_Pkt.GlobalPktIndex,
                                                                                                    Illegal_Pkt.dStopTime,
                                                                                                    MsgShutdown.dStartTime,
                                                                                                    "Measured T_terminate is " + dTerminate_Start.FormatTime());
                                            testobj.AddTest(Tterminate);
                                        }
                                    }
                                    else
                                    {
                                        // With no XID_PingFreq message after the illegal packet,
                                        // no gap exists and only the ERROR text is recorded.
                                        Tterminate.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                        Tterminate.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun", -1);
                                        testobj.AddTest(Tterminate);
                                    }
                                }
                                else
                                {
                                    // A missing illegal phase gives result 3 ERROR and skips the
                                    // timing check.
                                    IllegalPacketvaildation.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                    IllegalPacketvaildation.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                                    testobj.AddTest(IllegalPacketvaildation);
                                }
                            }
                            else
                            {
                                // Result 2 is added only here, and only as ERROR.
                                frequency360Check.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                                frequency360Check.UpdateTestDesc("BSUT failed to enter 360KHZ Negotiation Phase", -1);
                                testobj.AddTest(frequency360Check);
                            }

                        }
                        else
                        {
                            // This covers an SRQ/freq_sel packet that was found but whose select
                            // value is not 1.
                            illegalmsg.UpdateTestResult(TestResult.IDEnm_Result_ERROR);
                            illegalmsg.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet", -1);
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

                // Logs the exception with the test id and adds a new Validation ERROR numbered 1;
                // results added before the throw remain.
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
