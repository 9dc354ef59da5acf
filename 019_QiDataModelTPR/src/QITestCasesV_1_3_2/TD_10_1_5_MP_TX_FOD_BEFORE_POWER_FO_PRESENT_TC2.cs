/*
 * Runs and grades the same FOD response check as TC1a, but with the TPR#1F coil and for products
 * with the UPP_TX or BPP_EPP_BASE_TX profile, without any power class test. ExecuteTestcase
 * configures the tester and, after the operator places the coil with FO#4, stores a capture in
 * qIvalidationhelpers. ValidateTest grades the first stored capture into response, power removal
 * timing and FOD packet value subtests. The capture list and the ObjComm tester link tie the two
 * calls together, so ExecuteTestcase has to run first.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    [Serializable]
    public class TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2 : iTestCase
    {
        /// <summary>
        /// Tester link set in the constructor; it is used for configuration, capture and the coil
        /// reference values.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds captures added by ExecuteTestcase; only index 0 is ever graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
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
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Begins with an empty capture list, so an unconfirmed or skipped run leaves ValidateTest
        /// with a Count of zero.
        /// </summary>
        public TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // This gate checks the profile only; other profiles get a PASS with an explanation and
            // no capture.
            if (QIHelper._dutProfile == DutProfile.UPP_TX || QIHelper._dutProfile == DutProfile.BPP_EPP_BASE_TX)
            {
                // The service starts before the selection check, so for an applicable profile
                // Stop_Service below runs for selected and unselected test cases alike.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    QIHelper.IsFODTestEnabled = false;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                    // TPR_1F must match the coil that ValidateTest uses for its reference values.
                    CoilType coilType = CoilType.TPR_1F;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);


                    // Only OK proceeds to capture; any other result skips to Stop_Service with
                    // nothing stored.
                    DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Place TPR#1F along with FO#4 , FOposition = Offset min " + Environment.NewLine + "Change Postion TPR with FO#4 (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    if (dialogResult == DialogResult.OK)
                    {
                        // The received power offset is set after StartTestCase_V_1_3 with false,
                        // 300, true and 0. No SRQ or potential power settings are made in this
                        // test.
                        ObjComm.StartTestCase_V_1_3(5, coilType, SectionID.SECTIONFODMPTX, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 300, true, 0);
                        ObjComm.HwCoilAction(testCase.TestCaseEnum);
                        // Waits for the FOD packet from AddStatusMsgs, then stores the messages
                        // and the coil type together.
                        ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULTTYPE, coilType));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP & EPP5 Power Transmitter Products");
            }
            return ret;
        }

        /// <summary>
        /// With no capture, the result is set to INCONCLUSIVE whatever it was before, including the
        /// PASS written for a non-applicable profile.
        /// </summary>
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
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Grades a capture into three subtests; the timing subtest is attached only after an
        /// AckReceiveOnly reply.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                //Sub test cases
                QITestResult qITestsub = new QITestResult("TD 10_1_5 : Verify the Response of FOD packets", (int)SubTestType.TESTCASE1); ;
                QITestResult qITesttimepck = new QITestResult("TD 10_1_5 : Verify the Timing for Removal of Power signal", (int)SubTestType.TESTCASE2);
                QITestResult qITestsubpcks = new QITestResult("TD_10_1_5 : Verify FOD packets", (int)SubTestType.TESTCASE3);

                // Expected FOD values come from the TPR_1F references: Q factor minus 10 percent
                // and resonance frequency plus 2 percent. Each is accepted within plus or minus 1
                // after nearestNumberToDouble.
                double Rcoilqf = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_1F);
                double Wcoilqf = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_1F);

                QIPhaseControl qIPhaseControl;
                // Prefers a negotiation phase matched with FOD argument 1 and falls back to
                // argument 0.
                qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.qiMsgFOD, 1, MsgDecodedEnum.qiMsgFODTruncatedFODOrID);
                if (qIPhaseControl == null)
                    qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.qiMsgFOD, 0, MsgDecodedEnum.qiMsgFODTruncatedFODOrID);

                if (qIPhaseControl != null)
                {
                    List<QIMsg> qIMsgs1 = new List<QIMsg>();
                    // At most two packets are graded, the one found with argument 0 first.
                    QIMsg qIMsg_end = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.qiMsgFOD, MsgDecodedEnum.qiMsgFODTruncatedFODOrID, 0);
                    QIMsg qIMag_end = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.qiMsgFOD, MsgDecodedEnum.qiMsgFODTruncatedFODOrID, 1);
                    if (qIMsg_end != null)
                        qIMsgs1.Add(qIMsg_end);
                    if (qIMag_end != null)
                        qIMsgs1.Add(qIMag_end);

                    foreach (QIMsg qIMsg in qIMsgs1)
                    {
                        string qi = "FOD";
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.qiMsgFODTruncatedFODOrID);

                        // For example, Rcoilqf 80 gives 72, so readings from 71 to 73 pass. Any
                        // other reading, or a missing element, is INCONCLUSIVE.
                        if (qIMsgElement != null && (qIMsgElement.DecodedVal == 0x00))
                        {
                            int sqrt = ObjComm.objhelper.nearestNumberToDouble(Rcoilqf - ((Rcoilqf * 10) / 100));
                            qi = "FOD/QF";
                            QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.qiMsgFODChecksum_QF);
                            if (qIMsgElement1 == null || qIMsgElement1.DecodedVal < sqrt-1 || qIMsgElement1.DecodedVal > sqrt + 1)
                                qITestsubpcks.UpdateTestResult(TestResult.INCONCLUSIVE);
                            else
                                qITestsubpcks.UpdateTestResult(TestResult.PASS);
                            qITestsubpcks.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElement1?.DecodedVal.ToString("#0.##"));
                        }
                        else if (qIMsgElement != null && (qIMsgElement.DecodedVal == 0x01))
                        {
                            // For example, Wcoilqf 150 gives 153, so readings from 152 to 154
                            // pass.
                            int sqrt = ObjComm.objhelper.nearestNumberToDouble(Wcoilqf + (Wcoilqf * 2 / 100));
                            qi = "FOD/RF";
                            QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.qiMsgFODChecksum_QF);
                            if (qIMsgElement1 == null || qIMsgElement1.DecodedVal < sqrt - 1 || qIMsgElement1.DecodedVal > sqrt + 1)
                                qITestsubpcks.UpdateTestResult(TestResult.INCONCLUSIVE);
                            else
                                qITestsubpcks.UpdateTestResult(TestResult.PASS);
                            qITestsubpcks.UpdateTestDesc("Tester set " + "FOD/RF" + " value to " + qIMsgElement1?.DecodedVal.ToString("#0.##"));
                        }
                        // The type of the BSUT reply to this packet picks one of three response
                        // outcomes, and no reply gives INCONCLUSIVE.
                        QIMsg qIMsgr = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, qIMsg, MsgDecodedEnum.BSUT_Message);

                        if (qIMsgr != null)
                        {
                            // An acknowledgement ends the loop after the timing check, so a later
                            // FOD packet in the list is left ungraded.
                            if (qIMsgr.msgType == MsgType.AckReceiveOnly)
                            {
                                qITestsub.UpdateTestResult(TestResult.PASS);
                                qITestsub.UpdateTestDesc("Received Response for " + qi + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.ENG_UNITS) + " is " + qIMsgr.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestsub, qIMsgr.GlobalPktIndex, qIMsgr.dStartTime, qIMsgr.dStartTime);

                                // The power transfer phase is found by the negotiation phase
                                // index. If it is absent, no end packet is found and the timing
                                // result is INCONCLUSIVE.
                                QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl.index);

                                QIMsg qIMsg1 = qIPhaseControl1 != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl1, MsgType.qiMsgEndPowerTransfer, 1) : null;
                                if (qIMsg1 != null)
                                {
                                    // Removal passes when the end power transfer packet starts no
                                    // more than 5 after the reply ends: a gap of 3.2 passes and
                                    // 5.1 fails.
                                    double sep = qIMsg1.dStartTime - qIMsgr.dStopTime;
                                    if (sep <= 5)
                                        qITesttimepck.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITesttimepck.UpdateTestResult(TestResult.FAIL);

                                    qITesttimepck.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.ENG_UNITS) + " after receiving NAK Response with Tremoval : " + StaticHelpers.FormatTime(sep, Units.ENG_UNITS));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITesttimepck, qIMsgr.GlobalPktIndex, qIMsg1.dStartTime, qIMsgr.dStopTime);
                                    qITest.AddTest(qITesttimepck);
                                }
                                else
                                {
                                    qITesttimepck.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    qITesttimepck.UpdateTestDesc("BSUT unable to remove the power signal");
                                    qITest.AddTest(qITesttimepck);
                                }
                                break;
                            }
                            else if (qIMsgr.msgType == MsgType.qiMsgNegotiationControl)
                            {
                                qITestsub.UpdateTestResult(TestResult.PASS);
                                qITestsub.UpdateTestDesc("Received Response for " + qi + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.ENG_UNITS) + " is " + qIMsgr.msgType.ToString());
                            }
                            else
                            {
                                qITestsub.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITestsub.UpdateTestDesc("Received Response for " + qi + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.ENG_UNITS) + " is " + qIMsgr.msgType.ToString());
                            }
                        }
                        else
                        {
                            qITestsub.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestsub.UpdateTestDesc("No response for " + qi + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.ENG_UNITS));
                        }
                    }
                    // Both subtests are attached even if the loop ran zero times.
                    qITest.AddTest(qITestsub);
                    qITest.AddTest(qITestsubpcks);
                }
                else
                {
                    // With no matching negotiation phase, only the response subtest is reported,
                    // as INCONCLUSIVE.
                    qITestsub.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITestsub.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun");
                    qITest.AddTest(qITestsub);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and swallowed; subtests not yet
                // attached are lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRORMODE, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// Builds the one-entry StatusMessage for the wait step. It names the FOD packet tied to
        /// BSUT_Message and the operator texts for when it is seen and when it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusSubtes = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement;

            statusMessageElement = new StatusMessageElement(MsgType.qiMsgFOD, false, 1, MsgDecodedEnum.BSUT_Message);
            statusMessageElement.strReceivedExpData = "Tester sent FOD data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";

            statusSubtes.Add(statusMessageElement);

            return new StatusMessage(statusSubtes, 1);
        }
    }
}
