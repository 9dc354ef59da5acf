/*
 * Runs a foreign object detection test on single- or multi-coil transmitters with a foreign object
 * placed next to the coil, then grades the captured log. ExecuteTestcase configures the tester for
 * the Hpp_1 coil and has the operator move the coil until negotiation starts. It stores one
 * capture in qIvalidationhelpers. The ValidateTest overload checks the FOD values the tester sent
 * and the transmitter's response to each FOD packet. After an ACK_ReceivedCommunication response,
 * it also checks how soon the transmitter reports itself unpowered. ExecuteTestcase must run
 * before ValidateTest; an empty list always ends in FAIL.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_1_3_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        /// <summary>
        /// One capture is appended per confirmed run; validation reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_10_1_3_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Single- and multi-coil profiles both qualify; any other profile is marked PASS as
            // not applicable.
            if (QIHelper._dutProfile == DutProfile.WPCMultiCoilTx || QIHelper._dutProfile == DutProfile.WPCSingleCoilTx)
            {
                // The service starts before the selection check, so it is started and stopped even
                // for an unselected case.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Static flag on QIHelper that other code can read; this class only ever sets
                    // it to true.
                    QIHelper.IsFODTestEnabled = true;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    CoilType profile = CoilType.Hpp_1;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(profile, true);
                    // The flags are the reverse of TD_10_1_2. Here the expected Q is lowered by
                    // 10% and the expected frequency raised by 2%.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);

                    DialogResult res = FWAppObj.FWHost.ShowMessage("Place TPR#1F along with FO#4 , FOposition = Offset min " + Environment.NewLine
                        + " Change Postion TPR with FO#4 (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                    if (res == DialogResult.OK)
                    {
                        // Here the test starts only after the operator confirms placement, with
                        // the section ID shared with TD_10_1_2.
                        ObjComm.StartTestCase_V_1_3(3, profile, SectionID.SectionID_10_1_2, true);
                        // The received power offset is configured after the test has started and
                        // before the coil action.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 300, true);
                        ObjComm.HwCoilAction(testCase.TestCaseEnum);
                        ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_v1_3_2, profile));
                    }
                }
                // Runs whether or not the case was selected or the operator confirmed.
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP & EPP5 Power Transmitter Products", -1);
            }
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture the case is always set to FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }

        /// <summary>
        /// Sub-result 1 grades the response to each FOD packet, sub-result 2 the time to remove
        /// power, and sub-result 3 the FOD values. If an exception is thrown, it is logged, and
        /// sub-results already added stay on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QITestResult qit_1 = new QITestResult("TD 10_1_3 : Verify the Response of FOD packets", 1);
                QITestResult qit_2 = new QITestResult("TD 10_1_3 : Verify the Timing for Removal of Power signal", 2);
                QITestResult qit_3 = new QITestResult("TD_10_1_3 : Verify FOD packets", 3);
                //Reference Q Factor and Resonance Frequency of the coil
                double Q_FACT = ObjComm.objhelper.updateCoilQFactor(CoilType.Hpp_1);
                double Res_FREQ = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.Hpp_1);
                //Getting negotiation phase
                QIPhaseControl qip = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, MsgType.DataPkt_NegotiationPhase, 1, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, false);
                if (qip == null)
                    qip = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, MsgType.DataPkt_NegotiationPhase, 0, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, false);
                if (qip != null)
                {
                    // No minimum packet count is enforced here. With no packets, qit_1 and qit_3
                    // are added with no result set in this method.
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    //Getting Last Two Foreign object detection data packet from Negotiation phase
                    QIMsg qIMsg_Q = ObjComm.objhelper.GetExpectedLastQIMessage(qip.qIMsgs, MsgType.DataPkt_NegotiationPhase, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, 0, -1);
                    QIMsg qIMsg_F = ObjComm.objhelper.GetExpectedLastQIMessage(qip.qIMsgs, MsgType.DataPkt_NegotiationPhase, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, 1, -1);
                    if (qIMsg_Q != null)
                        qIMsgs.Add(qIMsg_Q);
                    if (qIMsg_F != null)
                        qIMsgs.Add(qIMsg_F);
                    foreach (QIMsg qIMsg in qIMsgs)
                    {
                        string strFOD = "FOD";
                        QIProtocolTimeParams qIPTime = new QIProtocolTimeParams();
                        QIMsgElement qIMsgElement_CheckUnheard = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic);
                        if (qIMsgElement_CheckUnheard != null && qIMsgElement_CheckUnheard.DecodedVal == (double)FODpacketType.QF)
                        {
                            // Expected QF is the reference Q lowered by 10%. Example: Q_FACT 50
                            // gives 45, so values from 44 to 46 inclusive pass.
                            int expQ = ObjComm.objhelper.nearestNumberToDouble(Q_FACT - (Q_FACT * 10) / 100);
                            strFOD = "FOD/QF";
                            QIMsgElement qIMsgElement_FODThresholdQ = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.en_FODQFactor);
                            if (qIMsgElement_FODThresholdQ == null || qIMsgElement_FODThresholdQ.DecodedVal < (expQ - 1) || qIMsgElement_FODThresholdQ.DecodedVal > (expQ + 1))
                                qit_3.UpdateTestResult(TestResult.FAIL);
                            else
                                qit_3.UpdateTestResult(TestResult.PASS);
                            qit_3.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElement_FODThresholdQ?.DecodedVal.ToString("#0.##"), -1);
                        }
                        else if (qIMsgElement_CheckUnheard != null && qIMsgElement_CheckUnheard.DecodedVal == (double)FODpacketType.RF)
                        {
                            // Expected RF is the reference frequency raised by 2%. Example:
                            // Res_FREQ 100 gives 102, so values from 101 to 103 inclusive pass.
                            // Neither branch here maps timing onto sub-result 3.
                            int expR = ObjComm.objhelper.nearestNumberToDouble(Res_FREQ + (Res_FREQ * 2) / 100);
                            strFOD = "FOD/RF";
                            QIMsgElement qIMsgElement_FODResonanceF = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.en_FODQFactor);
                            if (qIMsgElement_FODResonanceF == null || qIMsgElement_FODResonanceF.DecodedVal < (expR - 1) || qIMsgElement_FODResonanceF.DecodedVal > (expR + 1))
                                qit_3.UpdateTestResult(TestResult.FAIL);
                            else
                                qit_3.UpdateTestResult(TestResult.PASS);
                            qit_3.UpdateTestDesc("Tester set FOD/RF value to " + qIMsgElement_FODResonanceF?.DecodedVal.ToString("#0.##"), -1);
                        }
                        // The response is searched only among the negotiation phase's messages.
                        QIMsg qIMsg_Res = ObjComm.objhelper.GetQImessageResponse(qip.qIMsgs, qIMsg, MsgDecodedEnum.en_Tester_ErrRespMask_ObjDetectDataPacket);
                        if (qIMsg_Res != null)
                        {
                            // An ACK_ReceivedCommunication response passes sub-result 1, triggers
                            // the power removal check and ends the loop. A NAK_CommunicationError
                            // also passes but lets the loop go on. Any other type fails.
                            if (qIMsg_Res.msgType == MsgType.ACK_ReceivedCommunication)
                            {
                                qit_1.UpdateTestResult(TestResult.PASS);
                                qit_1.UpdateTestDesc("Received Response for " + strFOD + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + qIMsg_Res.msgType.ToString(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qit_1, qIMsg_Res.GlobalPktIndex, qIMsg_Res.dStartTime, qIMsg_Res.dStartTime);
                                //Getting AlgorithmFODTask Phase
                                QIPhaseControl AFODTask = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.AlgorithmFODTask, qip.index, 0, MsgType.ACK);
                                // No phase, or no unpowered status packet in it, is graded as a
                                // failed power removal.
                                QIMsg TX_Unpwered = ObjComm.objhelper.GetExpectedPacketfromPhase(AFODTask, MsgType.StatusPkt_TX_Unpowered, 1);
                                if (TX_Unpwered != null)
                                {
                                    // Time from the end of the response to the start of the
                                    // unpowered status packet. Example: 120.0 - 117.5 = 2.5, which
                                    // is 5 or less, so PASS; a gap of 8 gives Warning.
                                    double tTremoval = TX_Unpwered.dStartTime - qIMsg_Res.dStopTime;
                                    if (tTremoval <= 5)
                                        qit_2.UpdateTestResult(TestResult.PASS);
                                    else
                                        qit_2.UpdateTestResult(TestResult.Warning);
                                    // Placed at the response packet's index and spans from the
                                    // response's stop time to the unpowered packet's start time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qit_2, qIMsg_Res.GlobalPktIndex, TX_Unpwered.dStartTime, qIMsg_Res.dStopTime);
                                    qit_2.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(TX_Unpwered.dStartTime, Units.MILLI) + " after receiving NAK Response with Tremoval : " + StaticHelpers.FormatTime(tTremoval, Units.MILLI), -1);
                                }
                                else
                                {
                                    qit_2.UpdateTestResult(TestResult.FAIL);
                                    qit_2.UpdateTestDesc("BSUT unable to remove the power signal", -1);
                                }
                                // Sub-result 2 is added only on this path; with no
                                // ACK_ReceivedCommunication response it never appears in the
                                // results.
                                qITest.AddTest(qit_2, true);
                                // Any remaining FOD packet is not examined once power removal has
                                // been graded.
                                break;
                            }
                            else if (qIMsg_Res.msgType == MsgType.NAK_CommunicationError)
                            {
                                qit_1.UpdateTestResult(TestResult.PASS);
                                qit_1.UpdateTestDesc("Received Response for " + strFOD + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + qIMsg_Res.msgType.ToString(), -1);
                            }
                            else
                            {
                                qit_1.UpdateTestResult(TestResult.FAIL);
                                qit_1.UpdateTestDesc("Received Response for " + strFOD + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + " is " + qIMsg_Res.msgType.ToString(), -1);
                            }
                        }
                        else
                        {
                            qit_1.UpdateTestResult(TestResult.FAIL);
                            qit_1.UpdateTestDesc("No response for " + strFOD + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI), -1);
                        }
                    }
                    qITest.AddTest(qit_1, true);
                    qITest.AddTest(qit_3, true);
                }
                else
                {
                    // Here a missing negotiation phase is a FAIL, where TD_10_1_2 gives a Warning.
                    qit_1.UpdateTestResult(TestResult.FAIL);
                    qit_1.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun", -1);
                    qITest.AddTest(qit_1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, testCase.TestId + "-> ValidateTest()" + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Only the FOD data packet is waited for; unlike TD_10_1_2 there is no signal strength
        /// element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> src = new List<StatusMessageElement>();
            StatusMessageElement dStat = new StatusMessageElement(MsgType.DataPkt_NegotiationPhase, false, 1, MsgDecodedEnum.en_Tester_ErrRespMask_ObjDetectDataPacket, null);
            dStat.strReceivedExpData = "Tester sent FOD data packet.";
            dStat.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";
            src.Add(dStat);
            return new StatusMessage(src, 1);
        }
    }
}
