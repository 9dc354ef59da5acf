/*
 * Runs and scores a wireless-power transmitter test in which the tester sends FOD status packets
 * during negotiation and checks the transmitter's answers to them. ExecuteTestcase runs only for
 * EPP or BPP profiles. It configures the tester's TPR_1B coil, reference Q factor and resonance
 * frequency, waits for the messages described by AddStatusMsgs, and stores the capture as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest reads the first stored capture and finds
 * the negotiation phase holding the FOD packets. It compares their decoded values with the
 * configured coil values and checks each response, adding numbered sub-results to the test case's
 * result object. Other profiles are marked PASS without running.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_1_1_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_10_1_1_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1()
        {
            // The tester communication object comes from GetTesterCommCfgObject rather than being
            // built here. The capture list starts empty, so ValidateTest can test Count without a
            // null check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The return value stays false on every path. Outcomes reach the caller through
        /// testCase.TestResultObject and the capture added to qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Only EPP and BPP profiles run the sequence. Any other profile goes to the else
            // branch and is recorded PASS with a not-applicable description.
            if (QIHelper._dutProfile == DutProfile.EPP || QIHelper._dutProfile == DutProfile.BPP)
            {
                // Start_Service is opened before the selection check, and Stop_Service at the end
                // of this branch runs whether or not the case was selected, so the two calls stay
                // paired.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_1B);
                    // The Q-factor value 10.0 here and the resonance value 2 on the next line
                    // match the 10 and 2 that ValidateTest applies as percentages to QFactor and
                    // ResFreq.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10.0);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(true, 2);
                    ObjComm.StartTestCase_V_1_3(1, CoilType.TPR_1B, SectionID.Section_15_5_1_1, true);
                    var dialog = FWAppObj.FWHost.ShowMessage("Place the TPR#1F coil on the BSUT and click Ok ", FWAppObj.FWHost.AppDisplayName);
                    // Capture only happens when the operator confirms coil placement. Any other
                    // dialog result leaves qIvalidationhelpers empty, which ValidateTest reports
                    // as NotTested.
                    if (dialog == DialogResult.OK)
                    {
                        ObjComm.HwCoilAction(testCase.TestCaseEnum);
                        // Waits for the messages listed by AddStatusMsgs. The captured messages
                        // are then taken with Getupdatedmsgs and wrapped with the coil type for
                        // validation.
                        ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.completecompliance, CoilType.TPR_1B));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP & EPP5 Power Transmitter Products");
            }
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;

            // Only the first capture is scored. A capture exists only if the operator pressed OK
            // in ExecuteTestcase.
            if (this.qIvalidationhelpers.Count > 0)
            {
                ret = this.ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Builds three numbered sub-results: negotiation, responses and FOD values. The
        /// negotiation sub-result is always added, while the other two are added only when both FOD
        /// packets were found. An exception is logged and leaves in place any sub-results already
        /// added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QITestResult negoTestResult = new QITestResult("TD_10_1_1 : Verify Negotiation Phase", 1);
                QITestResult qiTestResult = new QITestResult("TD_10_1_1 : Verify Response of both FOD status packets", 2);
                QITestResult FodTestCaseResult = new QITestResult("TD_10_1_1 : Verify FOD packets", 3);
                // QFactor and ResFreq are the tester coil's reference values, used below as the
                // base for the values expected inside the FOD packets.
                double QFactor = this.ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_1B);
                double ResFreq = this.ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_1B);
                QIPhaseControl requiredNegoPhase = null;
                // Looks for a negotiation phase with a Renegotiate message carrying a FOD element,
                // first with argument 1. If none is found, it searches again with 0, so either
                // variant satisfies the negotiation check.
                requiredNegoPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Renegotiate, 1, MsgDecodedEnum.FOD, true);
                if (requiredNegoPhase == null)
                    requiredNegoPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Renegotiate, 0, MsgDecodedEnum.FOD, true);

                if (requiredNegoPhase != null)
                {
                    negoTestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negoTestResult, true);
                    List<QIMsg> FodStatusPackets = new List<QIMsg>();

                    // Takes the last Renegotiate FOD message for each selector value, 0 and 1. The
                    // loop below treats a decoded FOD value of 0 as the Q-factor packet and 1 as
                    // the resonance-frequency packet.
                    QIMsg fodQmore = this.ObjComm.objhelper.GetExpectedLastQIMessage(requiredNegoPhase.qIMsgs, MsgType.Renegotiate, MsgDecodedEnum.FOD, 0);
                    QIMsg fodNormal = this.ObjComm.objhelper.GetExpectedLastQIMessage(requiredNegoPhase.qIMsgs, MsgType.Renegotiate, MsgDecodedEnum.FOD, 1);
                    if (fodQmore != null)
                        FodStatusPackets.Add(fodQmore);
                    if (fodNormal != null)
                        FodStatusPackets.Add(fodNormal);

                    // The list holds at most two entries, so this branch runs only when both
                    // packets were found. With one or none, the response sub-result is NotTested
                    // with the count and the FOD sub-result is not added.
                    if (FodStatusPackets.Count >= 2)
                    {
                        // Both packets write into the same qiTestResult and FodTestCaseResult
                        // objects, so each iteration adds its outcome and description to the
                        // shared sub-results.
                        foreach (QIMsg FodPacket in FodStatusPackets)
                        {
                            string focodStatus = "FOD";
                            QIProtocolTimeParams qiProtocolTimeParams = new QIProtocolTimeParams();
                            QIMsgElement fodDetected = this.ObjComm.objhelper.GetQIdecodedElement(FodPacket.iMsgElements, MsgDecodedEnum.FOD);
                            if (fodDetected != null && fodDetected.DecodedVal == 0)
                            {
                                // The expected value is the reference Q factor plus 10 %, passed
                                // through nearestNumberToDouble. For example, a QFactor of 50
                                // gives 55.0, and the decoded value passes if it lies within ±1 of
                                // the returned integer.
                                int expectqf = this.ObjComm.objhelper.nearestNumberToDouble(QFactor + (QFactor * Convert.ToDouble(10)) / 100);
                                focodStatus = "FOD/QF";
                                QIMsgElement directmeasureqFactorValue = this.ObjComm.objhelper.GetQIdecodedElement(FodPacket.iMsgElements, MsgDecodedEnum.Q_FACTOR);
                                // If the element is missing, the branch records NotTested.
                                if (directmeasureqFactorValue == null || directmeasureqFactorValue.DecodedVal < (expectqf - 1) || directmeasureqFactorValue.DecodedVal > (expectqf + 1))
                                    FodTestCaseResult.UpdateTestResult(TestResult.NotTested);
                                else
                                    FodTestCaseResult.UpdateTestResult(TestResult.PASS);
                                // The null-conditional keeps the description from throwing when
                                // the element is missing; the text then ends without a value.
                                FodTestCaseResult.UpdateTestDesc("Tester set FOD/QF value to " + directmeasureqFactorValue?.DecodedVal.ToString("#0.##"));
                            }
                            else if (fodDetected != null && fodDetected.DecodedVal == 1)
                            {
                                // The expected value is the reference resonance frequency minus 2
                                // %. For example, a ResFreq of 100 gives 98.0 before
                                // nearestNumberToDouble, with the same ±1 tolerance.
                                int expectresf = this.ObjComm.objhelper.nearestNumberToDouble(ResFreq - (ResFreq * Convert.ToDouble(2)) / 100);
                                focodStatus = "FOD/RF";
                                QIMsgElement directmeasureresFreqValue = this.ObjComm.objhelper.GetQIdecodedElement(FodPacket.iMsgElements, MsgDecodedEnum.Q_FACTOR);
                                if (directmeasureresFreqValue == null || directmeasureresFreqValue.DecodedVal < (expectresf - 1) || directmeasureresFreqValue.DecodedVal > (expectresf + 1))
                                    FodTestCaseResult.UpdateTestResult(TestResult.NotTested);
                                else
                                    FodTestCaseResult.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(FodTestCaseResult, FodPacket.GlobalPktIndex, FodPacket.dStartTime, FodPacket.dStartTime);
                                FodTestCaseResult.UpdateTestDesc("Tester set FOD/RF value to " + directmeasureresFreqValue?.DecodedVal.ToString("#0.##"));
                            }
                            // Searches the whole capture, not only the negotiation phase, for the
                            // transmitter message answering this FOD packet.
                            QIMsg responsemsg = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FodPacket, MsgDecodedEnum.noPET);
                            if (responsemsg != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult, responsemsg.GlobalPktIndex, responsemsg.dStartTime, responsemsg.dStartTime);
                                // The response is PASS only when its message type, cast to int,
                                // equals 43751. Any other type is FAIL, and a missing response is
                                // NotTested.
                                if ((int)responsemsg.msgType == 43751)
                                {
                                    qiTestResult.UpdateTestResult(TestResult.PASS);
                                    qiTestResult.UpdateTestDesc(focodStatus + " packet observed at " + FodPacket.dStartTime.FormatTime(Units.SECONDS) + ", Its response is " + responsemsg.msgType.ToString());
                                }
                                else
                                {
                                    qiTestResult.UpdateTestResult(TestResult.FAIL);
                                    qiTestResult.UpdateTestDesc(focodStatus + " packet observed at " + FodPacket.dStartTime.FormatTime(Units.SECONDS) + ", Its response is " + responsemsg.msgType.ToString());
                                }
                            }
                            else
                            {
                                qiTestResult.UpdateTestResult(TestResult.NotTested);
                                qiTestResult.UpdateTestDesc("No response observed for " + focodStatus + " packet at " + FodPacket.dStartTime.FormatTime(Units.SECONDS));
                            }
                        }
                        qITest.AddTest(qiTestResult, true);
                        qITest.AddTest(FodTestCaseResult, true);
                    }
                    else
                    {
                        qiTestResult.UpdateTestDesc("Number of FOD status packets observed " + FodStatusPackets.Count.ToString());
                        qiTestResult.UpdateTestResult(TestResult.NotTested);
                        qITest.AddTest(qiTestResult, true);
                    }
                }
                else
                {
                    // Without a negotiation phase holding a FOD Renegotiate message, the FOD
                    // exchange was never seen, and this is recorded as FAIL.
                    negoTestResult.UpdateTestDesc("Power transmitter does not give response to FOD packets");
                    negoTestResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(negoTestResult, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "-> ValidateTest()" + e);
            }
            return ret;
        }

        /// <summary>
        /// Describes the two messages that waitforvalidMsgs watches for: a Renegotiate message at
        /// index 1 and a CED message at index 2, each with operator texts for received and
        /// not-yet-received. The 2 passed to StatusMessage matches the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement msgdata = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.noPET);
            msgdata.strReceivedExpData = "Tester sent FOD data packet.";
            msgdata.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";
            statusMessageElements.Add(msgdata);
            StatusMessageElement msg = new StatusMessageElement(MsgType.CED, false, 2, MsgDecodedEnum.noPET);
            msg.strReceivedExpData = "Tester established Communication with BSUT.";
            msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(msg);
            return new StatusMessage(statusMessageElements, 2);
        }

    }
}
