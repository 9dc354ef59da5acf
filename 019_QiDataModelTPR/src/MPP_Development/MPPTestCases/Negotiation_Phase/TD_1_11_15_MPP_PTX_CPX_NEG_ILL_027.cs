/*
 * Runs one MPP negotiation test on the tester and grades the captured packet log into up to four
 * subtests. ExecuteTestcase must run first: it starts the service and, if the test is selected,
 * configures the tester with a two-byte message sequence, prompts to place and then remove the
 * coil, waits for messages and stores the capture as one QIvalidationhelper. ValidateTest then
 * hands that first capture to ValidateSubtest, which walks phases and packets through
 * obj_MPPhelper and adds subtest results to the test's TestResultObject. The outcome reaches
 * callers only through TestResultObject; each of the three methods returns false.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_027 : iTestCase
    {

        #region Member variable
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captures made by ExecuteTestcase; ValidateTest reads only index 0, so a second
        /// ExecuteTestcase run on the same instance appends an entry that is never graded.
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
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_027()
        {
            // Obtains the tester communication object that every execution and lookup step below
            // goes through.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion Constructor

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Started before the selection check, and Stop_Service runs after it, so selected and
            // unselected tests both start and stop the service.
            m_ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);

            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType Coiltype = CoilType.FunctionalRestingPosition;
                // Byte sequence passed unchanged to startTestCase_MPP; the sibling class
                // TD_1_11_15_MPP_PTX_CPX_NEG_ILL_028 passes a six-byte sequence here with
                // otherwise identical calls.
                List<Byte> msgSequence = new List<byte>();

                msgSequence.Add(3);
                msgSequence.Add(9);

                m_ObjComm.startTestCase_MPP(11, Coiltype, MPP_TestCase_Phase.Negotiation_Phase, true, true, msgSequence, 1, 0, false);
                // Place is prompted before Remove, so the messages waited for below cover one full
                // placement and removal of the coil.
                m_ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.FunctionalRestingPosition, true, true);
                m_ObjComm.Pol_UserInteractions(TestAction.Remove, Coiltype, true, true);
                // Waits for valid messages, passing the current iFWmsupdateCount and an empty
                // status message; the 10 and 180 arguments are passed as given.
                m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Only one capture is stored, tagged with subtest A1 and the coil type used above.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.A1, Coiltype));

            }

            m_ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public bool ValidateTest()
        {


            bool ret = false;
            // An empty list means nothing was captured, either because ExecuteTestcase was not run
            // or because the test was not selected, so the whole test becomes INCONCLUSIVE.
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
        /// Grades the capture as a chain of lookups in which each step runs only if the previous
        /// one found something; a failed lookup records INCONCLUSIVE on the subtest for that step
        /// and ends the chain.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            // Four subtests numbered 1 to 4; X and Y are added only when their step fails, Z once
            // the illegal packet phase is found or missing, and A when a later step decides its
            // result.
            var X = new QiDataResultsModel.QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
            var Y = new QiDataResultsModel.QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
            var Z = new QiDataResultsModel.QITestResult("TD_1_11_15 : Verify illegal packet", 3);
            var A = new QiDataResultsModel.QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);

            try
            {

                // Looks for a Power_transfer_Phase whose messages include the numeric message type
                // cast to MsgType; the Specific_Request search below runs over that phase's
                // messages.
                QIPhaseControl NegPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: (MsgType)16748305);
                if (NegPhase != null)
                {
                    // Takes the last matching Specific_Request in the phase, so an earlier request
                    // in the same phase is ignored.
                    QIMsg msgSRQ_FreqSel = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Message_FieldValue);
                    if (msgSRQ_FreqSel != null)
                    {

                        var parameter = msgSRQ_FreqSel.iMsgElements.GetMsgElement(MsgDecodedEnum.FrequencySelection);
                        // Only a FrequencySelection value of 1 continues; for example a value of 0
                        // or 2 ends at subtest X with INCONCLUSIVE.
                        if (parameter.ParamValue == 1)
                        {
                            // Repeats the phase search with expectedOccurence set to 1; the index
                            // of the phase it returns is passed to the Negotiation_phase search
                            // below.
                            QIPhaseControl ClearPingPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: (MsgType)16748305, expectedOccurence: 1);
                            if (ClearPingPhase != null)
                            {
                                QIPhaseControl NegPhase2 = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ClearPingPhase.index, ExpectedmsginPhase: MsgType.Data);
                                if (NegPhase2 != null)
                                {
                                    // The Data packet taken from that phase is treated as the
                                    // injected illegal packet, and Z is marked PASS as soon as the
                                    // phase is found, with no further check on the packet itself.
                                    QIMsg Illegal_Pkt = m_ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(NegPhase2, MsgType.Data);

                                    Z.UpdateTestResult(TestResult.PASS);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Z, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.MilliSec));
                                    testobj.AddTest(Z);

                                    // List.Find returns the first SetSignalShutdownCommand whose
                                    // iMsgInd is larger than the illegal packet's, i.e. the
                                    // earliest shutdown after it in list order.
                                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.SetSignalShutdownCommand);
                                    if (MsgShutdown != null)
                                    {
                                        // Gap from the end of the illegal packet to the start of
                                        // the shutdown; for example a stop time of 2.500 and a
                                        // start time of 2.520 give 0.020.
                                        double t_terminate = (MsgShutdown.dStartTime - Illegal_Pkt.dStopTime);
                                        // If a Renegotiation_phase holding an
                                        // Extended_Control_Error exists anywhere in the capture,
                                        // timing is not graded and A becomes INCONCLUSIVE, though
                                        // the measured gap is still mapped.
                                        QIPhaseControl clearPingtriggerednegophase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Renegotiation_phase, ExpectedmsginPhase: MsgType.Extended_Control_Error);
                                        if (clearPingtriggerednegophase == null)
                                        {
                                            if (MsgShutdown != null && MsgShutdown.msgType == MsgType.SetSignalShutdownCommand)
                                            {
                                                QIMsg MsgOffPing = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.OFF_Ping);
                                                // Worked through: 0.020 with an OFF_Ping after the
                                                // shutdown passes; 0.020 without one fails with the
                                                // re-ping description; 0.030, zero or a negative gap
                                                // fails with no description set.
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

                                                // Maps A to the illegal packet's index and the two
                                                // timestamps that bound t_terminate, whatever the
                                                // verdict above.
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
                                else //Illegal packet not found
                                {
                                    Z.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    Z.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                                    testobj.AddTest(Z);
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
                // Any exception in the lookups is logged with the test id and swallowed; subtests
                // added before it stay on testobj and later ones are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
