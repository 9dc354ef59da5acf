/*
 * Runs a foreign object detection test on a multi-coil transmitter with no foreign object present,
 * then grades the captured packet log. ExecuteTestcase sets up the tester (coil, reference Q
 * factor, resonance frequency) and asks the operator to place the coil. It then waits for the
 * status messages built by AddStatusMsgs and stores the capture as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest reads the first entry of that list and, through its overload,
 * adds up to three sub-results to the test's result object. ExecuteTestcase has to run first;
 * otherwise the list is empty and the case keeps only the result it already had.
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
    public class TD_10_1_2_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        /// <summary>
        /// Captured logs. ExecuteTestcase appends one per run and never clears the list, while
        /// validation reads only index 0, so repeated runs keep grading the first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_10_1_2_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1a()
        {
            // Each instance takes its tester communication object at construction, and the ObjComm
            // setter can replace it later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // An unselected case does nothing here, and the test result stays as it was.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Both conditions must hold: potential power of at least 15 W and the multi-coil
                // profile. Any other product goes to the else branch and is marked PASS with a
                // not-applicable description.
                if (CommonHelper.potentialPower >= PotentialPower.Watts_15 && QIHelper._dutProfile == DutProfile.WPCMultiCoilTx)
                {
                    // The service is started before any tester configuration and is stopped below,
                    // whether or not the operator confirms the prompt.
                    ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MP_2, true);
                    // The 10 passed here and the 2 passed to the resonance call are the same
                    // percentages used to build the expected FOD values in the ValidateTest
                    // overload.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(true, 2);
                    // The test is started before the prompt, so the tester is already running when
                    // the operator places the coil.
                    ObjComm.StartTestCase_V_1_3(2, CoilType.MP_2, SectionID.SectionID_10_1_2, true);
                    // Blocking prompt. Only OK leads to a capture; with any other answer the list
                    // stays empty and ValidateTest cannot grade a log.
                    DialogResult res = FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B coil on the BSUT and click Ok ", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                    if (res == DialogResult.OK)
                    {
                        ObjComm.HwCoilAction(testCase.TestCaseEnum);
                        // Waits for the packets described by AddStatusMsgs before the messages are
                        // collected.
                        ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // A snapshot of the received messages is stored here, and ValidateTest
                        // grades this entry.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_v1_3_2, CoilType.Hpp_1));
                    }
                    ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable EPP Power Transmitter Products having a Potential Load Power of 15W or higher ", -1);
                }
            }
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            // Only the first capture is graded.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the result object's own aggregated result after the overload has
                // added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A PASS set earlier, such as the not-applicable PASS, is kept; any other state
                // becomes FAIL.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds three sub-results: the negotiation phase was found, the transmitter responded to
        /// the FOD packets, and the FOD values the tester sent are correct. If an exception is
        /// thrown, it is logged, and any sub-results already added stay on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QITestResult qit_1 = new QITestResult("TD_10_1_2 : Verify Negotiation Phase", 1);
                QITestResult qit_2 = new QITestResult("TD_10_1_2 : Verify Response of both FOD status packets", 2);
                QITestResult qit_3 = new QITestResult("TD_10_1_2 : Verify FOD packets", 3);
                //Reference Q Factor and Resonance Frequency of the coil
                double Q_FACT = ObjComm.objhelper.updateCoilQFactor(CoilType.MP_2);
                double Res_FREQ = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.MP_2);
                //Getting negotiation phase
                QIPhaseControl qip = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, MsgType.DataPkt_NegotiationPhase, 1, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, true);
                if (qip == null)
                    qip = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, MsgType.DataPkt_NegotiationPhase, 0, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, true);
                if (qip != null)
                {
                    // Sub-result 1 is placed at the first message of the phase and passes whenever
                    // the phase exists.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qit_1, qip.qIMsgs.First().GlobalPktIndex, qip.qIMsgs.First().dStartTime, qip.qIMsgs.First().dStartTime);
                    qit_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qit_1, true);

                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    //Getting Last Two Foreign object detection data packet from Negotiation phase
                    QIMsg qIMsg_Q = ObjComm.objhelper.GetExpectedLastQIMessage(qip.qIMsgs, MsgType.DataPkt_NegotiationPhase, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, 0, -1);
                    QIMsg qIMsg_F = ObjComm.objhelper.GetExpectedLastQIMessage(qip.qIMsgs, MsgType.DataPkt_NegotiationPhase, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic, 1, -1);
                    if (qIMsg_Q != null)
                        qIMsgs.Add(qIMsg_Q);
                    if (qIMsg_F != null)
                        qIMsgs.Add(qIMsg_F);
                    // With fewer than two packets, sub-result 2 fails with the observed count, and
                    // sub-result 3 is added without a result being set here.
                    if (qIMsgs.Count >= 2)
                    {
                        // Each packet updates the same qit_2 and qit_3, so both packets feed one
                        // pair of sub-results.
                        foreach (QIMsg qIMsg in qIMsgs)
                        {
                            string strFOD = "FOD";
                            QIProtocolTimeParams qIPTime = new QIProtocolTimeParams();
                            QIMsgElement qIMsgElement_CheckUnheard = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.en_TesterErrorRespCheckUnheardCommFrquPic);
                            if (qIMsgElement_CheckUnheard != null && qIMsgElement_CheckUnheard.DecodedVal == (double)FODpacketType.QF)
                            {
                                // Expected QF is the reference Q raised by 10%. Example: Q_FACT 50
                                // gives 50 + 5 = 55 before nearestNumberToDouble; if that returns
                                // 55, accepted values run from 54 to 56 inclusive.
                                int expQ = ObjComm.objhelper.nearestNumberToDouble(Q_FACT + (Q_FACT * 10) / 100);
                                strFOD = "FOD/QF";
                                QIMsgElement qIMsgElement_FODThresholdQ = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.en_FODQFactor);
                                // If the element is missing, the check fails and the description
                                // shows an empty value.
                                if (qIMsgElement_FODThresholdQ == null || qIMsgElement_FODThresholdQ.DecodedVal < (expQ - 1) || qIMsgElement_FODThresholdQ.DecodedVal > (expQ + 1))
                                    qit_3.UpdateTestResult(TestResult.FAIL);
                                else
                                    qit_3.UpdateTestResult(TestResult.PASS);
                                qit_3.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElement_FODThresholdQ?.DecodedVal.ToString("#0.##"), -1);
                            }
                            else if (qIMsgElement_CheckUnheard != null && qIMsgElement_CheckUnheard.DecodedVal == (double)FODpacketType.RF)
                            {
                                // Expected RF is the reference frequency lowered by 2%. Example:
                                // Res_FREQ 100 gives 98, so values from 97 to 99 inclusive pass.
                                int expR = ObjComm.objhelper.nearestNumberToDouble(Res_FREQ - (Res_FREQ * 2) / 100);
                                strFOD = "FOD/RF";
                                QIMsgElement qIMsgElement_FODResonanceF = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.en_FODQFactor);
                                if (qIMsgElement_FODResonanceF == null || qIMsgElement_FODResonanceF.DecodedVal < (expR - 1) || qIMsgElement_FODResonanceF.DecodedVal > (expR + 1))
                                    qit_3.UpdateTestResult(TestResult.FAIL);
                                else
                                    qit_3.UpdateTestResult(TestResult.PASS);
                                // Only the RF branch maps an index and timing onto sub-result 3.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qit_3, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStartTime);
                                qit_3.UpdateTestDesc("Tester set FOD/RF value to " + qIMsgElement_FODResonanceF?.DecodedVal.ToString("#0.##"), -1);
                            }

                            // The response is searched in the whole captured message list, not
                            // only in the negotiation phase.
                            QIMsg qIMsg_Res = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.en_Tester_ErrRespMask_ObjDetectDataPacket);
                            if (qIMsg_Res != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qit_2, qIMsg_Res.GlobalPktIndex, qIMsg_Res.dStartTime, qIMsg_Res.dStartTime);
                                // With no foreign object the expected response is ACK. Any other
                                // response is a Fail, and so is no response.
                                if (qIMsg_Res.msgType == MsgType.ACK)
                                {
                                    qit_2.UpdateTestResult(TestResult.PASS);
                                    qit_2.UpdateTestDesc(strFOD + " packet observed at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + ", Its response is " + qIMsg_Res.msgType.ToString(), -1);
                                }
                                else
                                {
                                    qit_2.UpdateTestResult(TestResult.FAIL);
                                    qit_2.UpdateTestDesc(strFOD + " packet observed at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI) + ", Its response is " + qIMsg_Res.msgType.ToString(), -1);
                                }
                            }
                            else
                            {
                                qit_2.UpdateTestResult(TestResult.FAIL);
                                qit_2.UpdateTestDesc("No response observed for " + strFOD + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI), -1);
                            }
                        }
                    }
                    else
                    {
                        // Example: if only the QF packet is found, the description reports 1.
                        qit_2.UpdateTestDesc("Number of FOD status packets observed " + qIMsgs.Count.ToString(), -1);
                        qit_2.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(qit_2, true);
                    qITest.AddTest(qit_3, true);
                }
                else
                {
                    qit_1.UpdateTestDesc("Power transmitter does not give response to FOD packets, Verify the setup and rerun.", -1);
                    qit_1.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(qit_1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. The method still returns ret, and the caller still
                // applies the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG, testCase.TestId + "-> ValidateTest()" + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Two expected packets: a FOD data packet in negotiation and a signal strength packet.
        /// Each has operator text for the received and the not-yet-received state, shown while
        /// waitforvalidMsgs runs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> src = new List<StatusMessageElement>();
            StatusMessageElement dStat = new StatusMessageElement(MsgType.DataPkt_NegotiationPhase, false, 1, MsgDecodedEnum.en_Tester_ErrRespMask_ObjDetectDataPacket, null);
            dStat.strReceivedExpData = "Tester sent FOD data packet.";
            dStat.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";
            src.Add(dStat);
            StatusMessageElement dStat2 = new StatusMessageElement(MsgType.SigStrength, false, 2, MsgDecodedEnum.en_Tester_ErrRespMask_ObjDetectDataPacket, null);
            dStat2.strReceivedExpData = "Tester established Communication with BSUT.";
            dStat2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            src.Add(dStat2);
            return new StatusMessage(src, 2);
        }
    }
}
