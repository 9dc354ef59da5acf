/*
 * Runs and grades a foreign-object-detection check on a transmitter under test, using the TPR#MP1B
 * coil. ExecuteTestcase configures the tester and asks the operator to place the coil with FO#4.
 * It then waits for FOD traffic and stores the captured messages in qIvalidationhelpers.
 * ValidateTest later reads the first stored capture and turns it into response, power removal
 * timing and FOD value subtests. The tester link in ObjComm and the capture list are the state the
 * two calls share, so ExecuteTestcase has to run before ValidateTest.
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
    public class TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a : iTestCase
    {
        /// <summary>
        /// Tester communication object fetched in the constructor; every tester command, the
        /// message wait and the capture go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures stored by ExecuteTestcase. ValidateTest reads only entry 0, so a later run on
        /// the same instance does not change what is graded.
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
        /// Starts with an empty capture list, so ValidateTest sees a Count of zero until a
        /// confirmed run has stored data.
        /// </summary>
        public TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // An unselected test case does nothing here, so no capture is stored and ValidateTest
            // takes its empty-list branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Only a power class of PC3 or higher together with the UPP_TX profile runs the
                // test. Any other product gets a PASS with an explanation instead of a capture,
                // and ValidateTest keeps that PASS because its empty-list branch leaves a PASS
                // alone.
                if (CommonHelper.potentialPower >= PowerClass.PC3 && QIHelper._dutProfile == DutProfile.UPP_TX)
                {
                    // Matched by Stop_Service below, which runs whether or not the operator
                    // confirms the dialog.
                    ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                    QIHelper.IsFODTestEnabled = false;

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                    // ValidateTest reads the reference Q factor and resonance frequency for this
                    // same coil type, so both places must change together.
                    CoilType coilType = CoilType.TPR_MP1B;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);

                    // Blocks until the operator answers. Only OK continues to the measurement; any
                    // other result goes straight to cleanup with nothing stored.
                    DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Place TPR#MP1B along with FO#4 , FOposition = Offset min " + Environment.NewLine + "Change Postion TPR with FO#4 (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    if (dialogResult == DialogResult.OK)
                    {
                        // Potential power and both SRQ settings are applied before
                        // StartTestCase_V_1_3. The SRQ settings are switched off again after the
                        // service stops.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)5);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 5);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 5);

                        ObjComm.StartTestCase_V_1_3(4, coilType, SectionID.SECTIONFODMPTX, true);
                        // The offsets pair with the values by position: 300 with 0, 500 with -1
                        // and 750 with -1.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 300, 500, 750 }, new List<double>() { 0, -1, -1 });
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 28800);
                        ObjComm.HwCoilAction(testCase.TestCaseEnum);
                        // Waits for the FOD packet described by AddStatusMsgs. The messages
                        // gathered so far are then stored together with the coil type for
                        // ValidateTest.
                        ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULTTYPE, coilType));
                    }
                    ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                    // Both SRQ settings are reset with false and 15 on the confirmed path and on
                    // the cancelled path alike.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable EPP Power Transmitter Products having a Potential Load Power of 15W or higher ");
                }
            }
            return ret;
        }

        /// <summary>
        /// Grades the first stored capture. When nothing was captured, the result becomes
        /// INCONCLUSIVE unless it is already PASS, which keeps the not-applicable PASS set by
        /// ExecuteTestcase.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current result back through UpdateTestResult
                // after the subtests have been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds three subtests and attaches them to qITest: the BSUT response to FOD packets, the
        /// timing of power removal, and the value carried in the FOD packets. The timing subtest is
        /// attached only when an AckReceiveOnly reply is found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                //Sub test cases
                QITestResult qITestsub = new QITestResult("TD 10_1_4 : Verify the Response of FOD packets", (int)SubTestType.TESTCASE1); ;
                QITestResult qITesttimepck = new QITestResult("TD 10_1_4 : Verify the Timing for Removal of Power signal", (int)SubTestType.TESTCASE2);
                QITestResult qITestsubpcks = new QITestResult("TD_10_1_4 : Verify FOD packets", (int)SubTestType.TESTCASE3);

                // Reference values for the coil selected in ExecuteTestcase; the expected FOD
                // values below are derived from them.
                double Rcoilqf = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_MP1B);
                double Wcoilqf = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_MP1B);

                QIPhaseControl qIPhaseControl;
                // Looks for a negotiation phase holding a FOD packet, first with argument 1 and,
                // if that finds nothing, with argument 0.
                qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.qiMsgFOD, 1, MsgDecodedEnum.qiMsgFODTruncatedFODOrID);
                if (qIPhaseControl == null)
                    qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.qiMsgFOD, 0, MsgDecodedEnum.qiMsgFODTruncatedFODOrID);

                if (qIPhaseControl != null)
                {
                    List<QIMsg> qIMsgs1 = new List<QIMsg>();
                    // Takes the last matching FOD packet with argument 0 and then with argument 1.
                    // The list keeps that order and holds zero, one or two packets.
                    QIMsg qIMsg_end = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.qiMsgFOD, MsgDecodedEnum.qiMsgFODTruncatedFODOrID, 0);
                    QIMsg qIMag_end = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.qiMsgFOD, MsgDecodedEnum.qiMsgFODTruncatedFODOrID, 1);
                    if (qIMsg_end != null)
                        qIMsgs1.Add(qIMsg_end);
                    if (qIMag_end != null)
                        qIMsgs1.Add(qIMag_end);

                    foreach (QIMsg qIMsg in qIMsgs1)
                    {
                        // Label for the descriptions. It stays FOD when the element is missing or
                        // holds neither 0 nor 1, and in that case the packet value check is
                        // skipped.
                        string qi = "FOD";
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.qiMsgFODTruncatedFODOrID);

                        // Decoded value 0 is checked as FOD/QF. The expected value is the
                        // reference Q factor less 10 percent, turned into an int by
                        // nearestNumberToDouble: Rcoilqf 50 gives 45, so readings from 44 to 46
                        // inclusive pass.
                        if (qIMsgElement != null && (qIMsgElement.DecodedVal == 0x00))
                        {
                            int sqrt = ObjComm.objhelper.nearestNumberToDouble(Rcoilqf - ((Rcoilqf * 10) / 100));
                            qi = "FOD/QF";
                            QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.qiMsgFODChecksum_QF);
                            // A missing value element counts as INCONCLUSIVE.
                            if (qIMsgElement1 == null || qIMsgElement1.DecodedVal < sqrt-1 || qIMsgElement1.DecodedVal > sqrt + 1)
                                qITestsubpcks.UpdateTestResult(TestResult.INCONCLUSIVE);
                            else
                                qITestsubpcks.UpdateTestResult(TestResult.PASS);
                            // When the element is missing, the null-conditional adds nothing, so
                            // the text ends right after "to ".
                            qITestsubpcks.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElement1?.DecodedVal.ToString("#0.##"));
                        }
                        else if (qIMsgElement != null && (qIMsgElement.DecodedVal == 0x01))
                        {
                            int sqrt = ObjComm.objhelper.nearestNumberToDouble(Wcoilqf + (Wcoilqf * 2 / 100));
                            qi = "FOD/RF";
                            QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.qiMsgFODChecksum_QF);
                            if (qIMsgElement1 == null || qIMsgElement1.DecodedVal < sqrt-1 || qIMsgElement1.DecodedVal > sqrt + 1)
                                qITestsubpcks.UpdateTestResult(TestResult.INCONCLUSIVE);
                            else
                                qITestsubpcks.UpdateTestResult(TestResult.PASS);
                            qITestsubpcks.UpdateTestDesc("Tester set " + "FOD/RF" + " value to " + qIMsgElement1?.DecodedVal.ToString("#0.##"));
                        }
                        // Finds the BSUT reply to this packet; the type of that reply decides the
                        // response subtest.
                        QIMsg qIMsgr = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, qIMsg, MsgDecodedEnum.BSUT_Message);

                        if (qIMsgr != null)
                        {
                            // An acknowledgement passes the response check and leads to the power
                            // removal timing. The break stops the loop here, so any remaining
                            // packet in the list is not examined.
                            if (qIMsgr.msgType == MsgType.AckReceiveOnly)
                            {
                                qITestsub.UpdateTestResult(TestResult.PASS);
                                qITestsub.UpdateTestDesc("Received Response for " + qi + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.ENG_UNITS) + " is " + qIMsgr.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestsub, qIMsgr.GlobalPktIndex, qIMsgr.dStartTime, qIMsgr.dStartTime);

                                // Finds the power transfer phase tied to the negotiation phase's
                                // index, then looks in it for an end power transfer packet.
                                QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl.index);

                                QIMsg qIMsg1 = qIPhaseControl1 != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl1, MsgType.qiMsgEndPowerTransfer, 1) : null;
                                if (qIMsg1 != null)
                                {
                                    // Tremoval is the gap from the end of the reply to the start
                                    // of the end power transfer packet. A reply stopping at 10
                                    // with the packet starting at 14 gives 4, which is a PASS; a
                                    // start at 16 gives 6, which is a FAIL.
                                    double sep = qIMsg1.dStartTime - qIMsgr.dStopTime;
                                    if (sep <= 5)
                                        qITesttimepck.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITesttimepck.UpdateTestResult(TestResult.FAIL);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITesttimepck, qIMsgr.GlobalPktIndex, qIMsg1.dStartTime, qIMsgr.dStopTime);

                                    qITesttimepck.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.ENG_UNITS) + " after receiving NAK Response with Tremoval : " + StaticHelpers.FormatTime(sep, Units.ENG_UNITS));
                                }
                                else
                                {
                                    // A missing phase or a missing end power transfer packet gives
                                    // INCONCLUSIVE rather than FAIL.
                                    qITesttimepck.UpdateTestResult(TestResult.INCONCLUSIVE);

                                    qITesttimepck.UpdateTestDesc("BSUT unable to remove the power signal");
                                }
                                qITest.AddTest(qITesttimepck);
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
                    // The response and packet value subtests are attached after the loop whichever
                    // path it took, including when the list was empty.
                    qITest.AddTest(qITestsub);
                    qITest.AddTest(qITestsubpcks);
                }
                else
                {
                    // Without a negotiation phase carrying FOD packets, only the response subtest
                    // is attached, marked INCONCLUSIVE.
                    qITestsub.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITestsub.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun");
                    qITest.AddTest(qITestsub);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id. Subtests not yet attached are
                // dropped and the method still returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRORMODE, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// Describes the single packet that waitforvalidMsgs watches for: a FOD message tied to
        /// BSUT_Message. It also holds the texts shown to the operator once the packet is seen and
        /// while it is still missing.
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
