/*
 * Runs an MPP negotiation test variant on the tester and grades its packet log into up to four
 * subtests. ExecuteTestcase must run first: it starts the service and, for a selected test, sends
 * a six-byte message sequence to startTestCase_MPP, prompts coil placement and removal, waits for
 * messages and stores the capture. ValidateTest passes the first stored capture to
 * ValidateSubtest, which finds a Power_Loss_Accounting packet in a power transfer phase, treats it
 * as the illegal packet and times the shutdown that follows. Results go onto
 * testCase.TestResultObject; each of the three methods returns false.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_028 : iTestCase
    {
        #region Member variable
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase only when the test is selected; ValidateTest grades just the
        /// entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        #endregion Member variable
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #region Constructor
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_028()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Started before the selection check, and Stop_Service runs after it, so an unselected
            // test still starts and stops the service.
            m_ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Coiltype = CoilType.FunctionalRestingPosition;
                // Six bytes passed unchanged to startTestCase_MPP; apart from them, the execution
                // steps match those of TD_1_11_15_MPP_PTX_CPX_NEG_ILL_027.
                List<Byte> msgSequence = new List<byte>();

                msgSequence.Add(88);
                msgSequence.Add(32);
                msgSequence.Add(16);
                msgSequence.Add(16);
                msgSequence.Add(16);
                msgSequence.Add(16);

                m_ObjComm.startTestCase_MPP(11, Coiltype, MPP_TestCase_Phase.Negotiation_Phase, true, true, msgSequence, 1, 0, false);
                m_ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.FunctionalRestingPosition, true, true);
                m_ObjComm.Pol_UserInteractions(TestAction.Remove, Coiltype, true, true);
                // The Place and Remove prompts run before this wait, so the messages collected
                // span one coil placement and removal.
                m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // One capture, tagged with subtest A1 and the coil type above, is all ValidateTest
                // will read.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.A1, Coiltype));
            }
            m_ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // Zero entries means no capture exists, so the test is marked INCONCLUSIVE instead of
            // running the subtests.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;

        }
        /// <summary>
        /// Walks from the frequency request to the illegal packet and the following shutdown; a
        /// step is reached only if the previous lookup succeeded, and a failed lookup records
        /// INCONCLUSIVE on that step's subtest. Unlike the _027 case, no second phase occurrence or
        /// Negotiation_phase lookup is made.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            var X = new QiDataResultsModel.QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
            var Y = new QiDataResultsModel.QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
            var Z = new QiDataResultsModel.QITestResult("TD_1_11_15 : Verify illegal packet", 3);
            var A = new QiDataResultsModel.QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);

            try
            {
                QIPhaseControl NegPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: (MsgType)16748305);
                if (NegPhase != null)
                {
                    // Takes the last matching Specific_Request from the phase found above, so only
                    // the latest request's fields are checked.
                    QIMsg msgSRQ_FreqSel = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Message_FieldValue);
                    if (msgSRQ_FreqSel != null)
                    {

                        var parameter = msgSRQ_FreqSel.iMsgElements.GetMsgElement(MsgDecodedEnum.FrequencySelection);
                        // Any FrequencySelection other than 1 stops here with X recorded
                        // INCONCLUSIVE.
                        if (parameter.ParamValue == 1)
                        {
                            // The illegal-packet phase is a Power_transfer_Phase containing
                            // Power_Loss_Accounting; if none is found, Y is recorded INCONCLUSIVE.
                            QIPhaseControl NegPhase2 = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.Power_Loss_Accounting);
                            if (NegPhase2 != null)
                            {
                                // Z passes once this phase exists, and the packet's start time is
                                // written into its mapping text.
                                QIMsg Illegal_Pkt = m_ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(NegPhase2, MsgType.Power_Loss_Accounting);

                                Z.UpdateTestResult(TestResult.PASS);
                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Z, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.MilliSec));
                                testobj.AddTest(Z);

                                // Searches the whole capture for the first shutdown command whose
                                // iMsgInd exceeds the illegal packet's, so earlier shutdowns are
                                // skipped.
                                QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.SetSignalShutdownCommand);
                                if (MsgShutdown != null)
                                {
                                    // Example: illegal packet stop 5.100 and shutdown start 5.115
                                    // give t_terminate 0.015, inside the window above zero and up
                                    // to 0.028 tested below.
                                    double t_terminate = (MsgShutdown.dStartTime - Illegal_Pkt.dStopTime);
                                    // A Renegotiation_phase with Extended_Control_Error anywhere
                                    // in the capture makes A INCONCLUSIVE rather than graded.
                                    QIPhaseControl clearPingtriggerednegophase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Renegotiation_phase, ExpectedmsginPhase: MsgType.Extended_Control_Error);
                                    if (clearPingtriggerednegophase == null)
                                    {
                                        if (MsgShutdown != null && MsgShutdown.msgType == MsgType.SetSignalShutdownCommand)
                                        {
                                            // OFF_Ping is looked for only after the shutdown,
                                            // using the same iMsgInd ordering.
                                            QIMsg MsgOffPing = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.OFF_Ping);

                                            // PASS needs both the timing window and the OFF_Ping;
                                            // with 0.015 and no OFF_Ping the result is FAIL with
                                            // its description, and a gap of 0.040 or below zero is
                                            // FAIL with none.
                                            if (t_terminate > 0 && t_terminate <= 0.028 && MsgOffPing != null)
                                            {
                                                A.UpdateTestDesc("PTX reinitiated Re_Ping after Detach");
                                                A.UpdateTestResult(TestResult.PASS);
                                            }
                                            else if (t_terminate > 0 && t_terminate <= 0.028 && MsgOffPing == null)
                                            {
                                                A.UpdateTestResult(TestResult.FAIL);
                                                A.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                            }
                                            else A.UpdateTestResult(TestResult.FAIL);

                                            // Mapping uses the illegal packet's GlobalPktIndex
                                            // with its stop time and the shutdown start time, the
                                            // two ends of t_terminate.
                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(A, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + t_terminate.FormatTime(Units.MicroSecs));
                                        }
                                        else
                                        {
                                            A.UpdateTestResult(TestResult.FAIL);
                                            A.UpdateTestDesc("BSUT failed to remove Power Signal");
                                            testobj.AddTest(A);
                                        }
                                        testobj.AddTest(A);
                                    }
                                    else
                                    {
                                        A.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        A.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(A, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + t_terminate.FormatTime(Units.MicroSecs));
                                        testobj.AddTest(A);
                                    }
                                }
                                else
                                {
                                    A.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    A.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                                    testobj.AddTest(A);
                                }
                            }
                            else //PTX has not entered negotiation phase
                            {
                                Y.UpdateTestResult(TestResult.INCONCLUSIVE);
                                Y.UpdateTestDesc("BSUT failed to enter 360KHZ Negotiation Phase");
                                testobj.AddTest(Y);
                            }
                        }
                        else
                        {
                            X.UpdateTestResult(TestResult.INCONCLUSIVE);
                            X.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet");
                            testobj.AddTest(X);
                        }
                    }
                    else //PTX has not requested 360khz
                    {
                        X.UpdateTestResult(TestResult.INCONCLUSIVE);
                        X.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun");
                        testobj.AddTest(X);
                    }

                }
                else //PTX has not entered negotiation phase
                {
                    X.UpdateTestResult(TestResult.INCONCLUSIVE);
                    X.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(X);
                }

            }
            catch (Exception ex)
            {
                // Logs any exception with the test id and returns normally, leaving only the
                // subtests added before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
