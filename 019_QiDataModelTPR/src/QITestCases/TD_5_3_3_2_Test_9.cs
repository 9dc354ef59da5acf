/*
 * Drives the tester on the Rx5W coil, captures the packets, and checks the ping timing, the
 * preamble, the Signal_Strength and Identification packets, Tstart, and Tpackettiming.
 * ExecuteTestcase stores one QIvalidationhelper, and ValidateTest hands it to ValidateSubtest1
 * unless the run was skipped. ValidateSubtest1 first tries a phase-based path:
 * Identification_And_Configuration, back to Ping_Phase, then forward to Power_transfer_Phase. If
 * no Identification_And_Configuration phase is found, it instead scans the raw message list for a
 * _FF0, Signal_Strength, _FF1 run and checks only the ping, the preamble and Tpackettiming from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_2_Test_9 : iTestCase
    {
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled only by ExecuteTestcase, and ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_5_3_3_2_Test_9()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testObj.TestId, null, false, 0x00DF);
            if (testCase.TestResultObject.m_IsSelected)
            {
                string Testinstuction = "Monitor Picoscope application and measure Tpackettiming to 50% stable value of BSUT .," + Environment.NewLine +
                                       "Update Measured values.";
                string rectfiedvoltage = "Updated Measured Tpackettiming Time";
                double Trc = 0.0;
                // Same drive sequence as the other test cases, but with 11 as the first
                // StartTestCase argument, and waiting on the Signal_Strength status message from
                // AddStatusMsgs.
                ObjComm.StartTestCase(11, 1, CoilType.Rx5W, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.Rx5W, true, true);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.STOP, CoilType.Rx5W, true, true);
                ObjComm.waitforvalidMsgs(10, (ObjComm.QITimingParameters._2_MinutesDelay), ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // NOT_EXECUTED is turned into SKIPPED by ValidateTest. The helper is still added
                // below.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_1, CoilType.Rx5W));
            }
            ObjComm.Stop_Service(testObj.TestId);
            return retValue;
        }

        public bool ValidateTest()
        {
            bool retValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testResult = testCase.TestResultObject;
                if (testResult.TestResult == TestResult.NOT_EXECUTED)
                    testResult.TestResult = TestResult.SKIPPED;
                else
                    ValidateSubtest1(testResult, qIvalidationhelpers[0], -1);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }

        /// <summary>
        /// Results are added as the checks complete, and the set added depends on the branch taken.
        /// The phase path can add all six results. The fallback path adds TPR_res1, UUT_66_67,
        /// TPR_res1b and TpackettimingResult, or only TPR_res1 when no suitable sequence is found.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper qiPktdata, double Tpackettiming = -1)
        {
            bool retValue = false;
            QITestResult TPR_res1 = new QITestResult("5.3.3.2_#9(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult UUT_66_67 = new QITestResult("5.3.3.2_#9(1.b): 11 bit Preamble checking", 2);
            QITestResult TPR_res1b = new QITestResult("5.3.3.2_#9(1.c): Signal strength packet as first packet", 3);
            QITestResult TPR_res2 = new QITestResult("5.3.3.2_#9(1.d) : Verifying Identification Packet", 4);
            QITestResult TPR_res3 = new QITestResult("5.3.3.2_#9(1.e) : Verify Time Tstart", 5);
            QITestResult TpackettimingResult = new QITestResult("5.3.3.2_#9(3) : Verify time T_Packettiming", 6);

            QIMsg PingPhaseMessage = null;
            QIMsg StrengthPhaseMessage = null;
            QIMsg IdenPhaseMessage = null;
            QIMsg NHPhaseMessage = null;
            QIPhaseControl phasecontrol = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl,
                                                    Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.Reserved);

            if (phasecontrol != null)
            {
                // Steps back to the Ping_Phase before the found phase. The _FF0 and
                // Signal_Strength packets are taken from that ping phase.
                phasecontrol = m_ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.Ping_Phase, phasecontrol.index);
                m_ObjComm.objhelper.ValidatepingPhase(TPR_res1, phasecontrol, 40.0);
                testobj.AddTest(TPR_res1, true);
                PingPhaseMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol, MsgType._FF0, 1);
                StrengthPhaseMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol, MsgType.Signal_Strength, 1);

                if (StrengthPhaseMessage != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TPR_res1b, StrengthPhaseMessage.GlobalPktIndex, StrengthPhaseMessage.dStartTime, StrengthPhaseMessage.dStopTime);
                    TPR_res1b.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    TPR_res1b.UpdateTestResult(TestResult.Error);
                    TPR_res1b.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                }
                // Searches forward from the ping phase for the Identification_And_Configuration
                // phase whose preamble and Identification packet are checked.
                phasecontrol = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, phasecontrol.index, 0, MsgType.Reserved);

                m_ObjComm.objhelper.ValidatePreamble(UUT_66_67, phasecontrol, 11);
                testobj.AddTest(UUT_66_67, true);
                testobj.AddTest(TPR_res1b, true);

                IdenPhaseMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol, MsgType.Identification, 1);
                m_ObjComm.objhelper.VerifyIdentificationPacket(TPR_res2, IdenPhaseMessage, -1, -1, -1, 0);
                testobj.AddTest(TPR_res2, true);
                // Tstart is added only when both packets exist. For example, a header start at
                // 1.2460 and a Signal_Strength stop at 1.2200 give 0.0260, which is inside
                // [0.02575, 0.02625] and passes. A value outside that range is reported as Error,
                // not FAIL.
                if ((IdenPhaseMessage != null) && (StrengthPhaseMessage != null))
                {
                    double avgVrect = IdenPhaseMessage.dStartheaderTime - StrengthPhaseMessage.dStopTime;
                    if (avgVrect < 0.02575 || avgVrect > 0.02625)
                        TPR_res3.UpdateTestResult(TestResult.Error);
                    else TPR_res3.UpdateTestResult(TestResult.PASS);
                    TPR_res3.UpdateTestDesc("Measured T_start between Signal Strength to Configuration packet is :" + StaticHelpers.FormatTime(avgVrect, Units.m_Second)
                        + " Limit [25.75ms ~ 26.25ms]" );
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TPR_res3, StrengthPhaseMessage.GlobalPktIndex,IdenPhaseMessage.dStartheaderTime, StrengthPhaseMessage.dStopTime);
                    testobj.AddTest(TPR_res3, true);
                }

                // Searches forward from the Identification_And_Configuration phase; a null result
                // means no power transfer phase followed, which is reported as FAIL.
                phasecontrol = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Power_transfer_Phase, phasecontrol.index, 0, MsgType.Reserved);
                if (phasecontrol != null)
                {
                    NHPhaseMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol, MsgType._FF1, 1);
                    double AvgTpkttiming = 0;
                    AvgTpkttiming = ObjComm.objhelper.Get50perStabletime(PingPhaseMessage, NHPhaseMessage);

                    // The lower bound is inclusive and the upper bound is exclusive: 0.077 passes,
                    // but 0.110 fails.
                    if (AvgTpkttiming >= 0.077 && AvgTpkttiming < 0.110)
                        TpackettimingResult.UpdateTestResult(TestResult.PASS);
                    else TpackettimingResult.UpdateTestResult(TestResult.FAIL);
                    TpackettimingResult.UpdateTestDesc(" Time interval (Tpackettiming) of AC signal is " + StaticHelpers.FormatTime(AvgTpkttiming, Units.m_Second) +
                         "Limit [77ms ~ 110ms]");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TpackettimingResult, PingPhaseMessage.GlobalPktIndex,PingPhaseMessage.dStartTime, NHPhaseMessage.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tpackettiming", PingPhaseMessage.dStartTime.ToString(), AvgTpkttiming.ToString(), Measurement_Unit.m_Second, "None"));
                    testobj.AddTest(TpackettimingResult, true);
                }
                else
                {
                    TpackettimingResult.UpdateTestResult(TestResult.FAIL);
                    TpackettimingResult.UpdateTestDesc("BSUT could not terminate power.");
                    testobj.AddTest(TpackettimingResult, true);
                }
            }
            else
            {
                // Fallback for when no Identification_And_Configuration phase was found: it looks
                // for consecutive _FF0, Signal_Strength, _FF1 messages in the raw list.
                List<QIMsg> qiMsgs = qiPktdata.qIMsgs;
                List<MsgType> expectedSequence = new List<MsgType>
                {
                    MsgType._FF0, MsgType.Signal_Strength, MsgType._FF1
                };
                List<List<QIMsg>> sequences = new List<List<QIMsg>>();
                int msgIndex = 0;
                // The index never passes Count minus 3, so the inner loop, which stops after three
                // matches, stays in range. For the types X, _FF0, SS, Y, _FF0, SS, _FF1, X is
                // skipped. _FF0 and SS match, then Y breaks the run: the partial sequence is
                // dropped and Y is tested again as a start. The last three messages then form the
                // one stored sequence.
                while (msgIndex <= qiMsgs.Count - expectedSequence.Count)
                {
                    List<QIMsg> sequence = new List<QIMsg>();
                    int remaining = expectedSequence.Count;
                    int sequenceIndex = 0;
                    bool matched = false;
                    while (qiMsgs[msgIndex].msgType == expectedSequence[sequenceIndex])
                    {
                        matched = true;
                        sequence.Add(qiMsgs[msgIndex]);
                        msgIndex++;
                        remaining--;
                        sequenceIndex++;
                        if (remaining <= 0)
                        {
                            sequences.Add(sequence);
                            break;
                        }
                    }
                    // After a partial match the index has already moved past the matched messages,
                    // so it is not advanced again; the message that broke the run can still start
                    // a new sequence.
                    if (!matched)
                        msgIndex++;
                }

                List<QIMsg> pingSequence = new List<QIMsg>();
                foreach (List<QIMsg> sequence in sequences)
                {
                    QIMsg signalStrengthMsg = sequence.Find(x => x.msgType == MsgType.Signal_Strength);
                    QIMsg endMsg = sequence.Find(x => x.msgType == MsgType._FF1);
                    double gap = endMsg.dStartTime - signalStrengthMsg.dStopTime;
                    // The first sequence whose _FF1 starts more than 0.014 after the
                    // Signal_Strength stop is used, and later ones are ignored.
                    if (gap > 0.014)
                    {
                        pingSequence.AddRange(sequence);
                        break;
                    }
                }

                // A count of 3 or more means a qualifying sequence was found.
                if (pingSequence.Count >= 3)
                {
                    QIMsgElement signalValue = ObjComm.objhelper.GetQIdecodedElement(pingSequence[1].iMsgElements, MsgDecodedEnum.SignalValue);
                    // The ping phase is found by matching the SignalValue decoded from the
                    // sequence's Signal_Strength message, not by walking back from an
                    // identification phase.
                    QIPhaseControl pingPhase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qiPktdata.QIPhaseControl, Phase_Type.Ping_Phase,
                                                    MsgType.Signal_Strength, signalValue.ParamValue, MsgDecodedEnum.SignalValue, false);
                    m_ObjComm.objhelper.ValidatepingPhase(TPR_res1, pingPhase, 40.0);
                    testobj.AddTest(TPR_res1, true);
                    PingPhaseMessage = pingSequence[0];
                    StrengthPhaseMessage = pingSequence[1];

                    if (StrengthPhaseMessage != null)
                        TPR_res1b.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        TPR_res1b.UpdateTestResult(TestResult.Error);
                        TPR_res1b.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                    }

                    m_ObjComm.objhelper.ValidatePreamble(UUT_66_67, pingPhase, 11);
                    testobj.AddTest(UUT_66_67, true);
                    testobj.AddTest(TPR_res1b, true);

                    // The _FF1 from the sequence is used as the end message, but only when a
                    // Power_transfer_Phase follows the ping phase. Unlike the phase path, this
                    // branch adds no measurement object.
                    QIPhaseControl powerPhase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Power_transfer_Phase, pingPhase.index, 0, MsgType.Reserved);
                    if (powerPhase != null)
                    {
                        NHPhaseMessage = pingSequence[2];
                        double AvgTpkttiming = 0;
                        AvgTpkttiming = ObjComm.objhelper.Get50perStabletime(PingPhaseMessage, NHPhaseMessage);

                        if (AvgTpkttiming >= 0.077 && AvgTpkttiming < 0.110)
                            TpackettimingResult.UpdateTestResult(TestResult.PASS);
                        else TpackettimingResult.UpdateTestResult(TestResult.FAIL);
                        TpackettimingResult.UpdateTestDesc(" Time interval (Tpackettiming) of AC signal is " + StaticHelpers.FormatTime(AvgTpkttiming, Units.m_Second) +
                             "Limit [77ms ~ 110ms],Measured at " + StaticHelpers.FormatTime(PingPhaseMessage.dStartTime, Units.m_Second));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TpackettimingResult, PingPhaseMessage.GlobalPktIndex, PingPhaseMessage.dStartTime, NHPhaseMessage.dStopTime);
                        testobj.AddTest(TpackettimingResult, true);
                    }
                    else
                    {
                        TpackettimingResult.UpdateTestResult(TestResult.FAIL);
                        TpackettimingResult.UpdateTestDesc("BSUT could not terminate power.");
                        testobj.AddTest(TpackettimingResult, true);
                    }
                }
                else
                {
                    TPR_res1.UpdateTestDesc("No Proper Digital ping from the BSUT,Verify the setup and re-run");
                    TPR_res1.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(TPR_res1, true);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Builds one status element that waits for the first Signal_Strength packet, with texts
        /// for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessageElements = new List<StatusMessageElement>();
            StatusMessageElement temp = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.iFBLibraryEnumsNone);
            temp.strReceivedExpData = "Tester sent Signal Strength message.";
            temp.strNotreceivedExpData = "Tester yet to send Signal Strength message, please adjust the coil !";
            statusmessageElements.Add(temp);
            return new StatusMessage(statusmessageElements, STATUS_UPDATE.FIRSTCOMINGPKT);
        }
    }
}
