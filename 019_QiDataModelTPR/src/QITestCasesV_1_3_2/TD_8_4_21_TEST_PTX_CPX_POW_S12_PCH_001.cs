/*
 * Runs and judges a power-transfer test in which each CE -60 packet is bracketed by two
 * output-voltage samples: Uro just before the packet starts and Vro just after it stops.
 * ExecuteTestcase drives setup, coil move and snapshot, waits on the expectations from
 * AddStatusMsgs, and appends the capture to qIvalidationhelpers. ValidateTest later reads the
 * first capture and adds sub-results to the test's result object. These cover a PTX phase with CE
 * -60 packets after a voltage adjustment, a count of five such packets, and up to five Uro/Vro
 * comparisons.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_21_TEST_PTX_CPX_POW_S12_PCH_001 : iTestCase
    {
        /// <summary>
        /// Channel id used for both samples of every Uro and Vro pair, so each difference is taken
        /// on one signal.
        /// </summary>
        private const int RTDataOutputVoltageId = 2;
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Filled by ExecuteTestcase; only index 0 is ever validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// An empty list at construction means ValidateTest fails with a setup hint if no capture
        /// was stored.
        /// </summary>
        public TD_8_4_21_TEST_PTX_CPX_POW_S12_PCH_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Started before the selection check so that the unconditional Stop_Service at the end
            // always pairs with it.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType pol = CoilType.UUT;
                // Order matters: start the test case, switch the resistive load in, prompt for the
                // coil move and the snapshot, then wait; the capture is read only after the wait.
                ObjComm.StartTestCase_V_1_3(21, pol, SectionID.NONE, false, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_MOVE, pol, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.TAKE_SNAPSHOT, pol, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is paired with the ITP_POV subtest and the coil type used above.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ITP_POV, pol));
            }
            // Switching the load off sits outside the selection check, so it runs for selected and
            // deselected tests alike.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(false);
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }
        /// <summary>
        /// Validates only the first stored capture; with none, the result is FAIL with a hint to
        /// check the setup and re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }
        /// <summary>
        /// Every path adds the phase sub-result; the CE count and the voltage triples are added
        /// only when the phase, the anchor message and a later voltage adjustment are all found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                // Labels read TD_8_4_21 by default and TD_8_4_22 in the QIN1_3_0_0 and QIN1_4
                // modes; the per-packet voltage labels follow the same switch.
                var qitestPTXPreambles = new QITestResult("TD_8_4_21 : Verify Power Transfer Phase", 1);
                var qitestVerifyCEmsg = new QITestResult("TD_8_4_21 : Verify CE/-60 Packets", 2);

                if (QIHelper.QIAppmode == QIAppMode.QIN1_3_0_0 || QIHelper.QIAppmode == QIAppMode.QIN1_4)
                {
                    qitestPTXPreambles = new QITestResult("TD_8_4_22 : Verify Power Transfer Phase", 1);
                    qitestVerifyCEmsg = new QITestResult("TD_8_4_22 : Verify CE/-60 Packets", 2);
                }

                // Null when no PTX phase with a decoded -60 Control_Error packet was captured.
                var powerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX, MsgType.Control_Error, -60, MsgDecodedEnum.Control_Error_Value);

                if (powerTransferPhase != null)
                {
                    // The message found with the 3.5 argument anchors the search; without it, the
                    // phase check fails.
                    var PO_Initial_RegulationBegin = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 3.5);
                    var PO_Initial_RegulationEnd = powerTransferPhase.qIMsgs;
                    if (PO_Initial_RegulationBegin != null)
                    {
                        // This is the first ASTID_VOLTAGE_ADJUSTMENT_BEGIN starting strictly after
                        // the anchor, or null.
                        var PO_VoltageRegulation = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASTID_VOLTAGE_ADJUSTMENT_BEGIN && x.dStartTime > PO_Initial_RegulationBegin.dStartTime);

                        if (PO_VoltageRegulation != null)
                        {
                            // Replaces the whole-phase list with the packets starting after the
                            // adjustment, so earlier -60 packets are neither counted nor measured.
                            PO_Initial_RegulationEnd = powerTransferPhase.qIMsgs.FindAll(x => x.dStartTime > PO_VoltageRegulation.dStartTime);

                            qitestPTXPreambles.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(qitestPTXPreambles, true);

                            // Five or more CE -60 packets pass. For example, three found gives
                            // FAIL with "Tester sent 3 CE packets with -60 value", and the first
                            // packet found sets the linked index and timing. qIMsgs[0] throws on
                            // an empty phase list, which the catch logs.
                            var controlErrors = ObjComm.objhelper.GetCEMsgswithExpectedValues(PO_Initial_RegulationEnd, powerTransferPhase.qIMsgs[0].iMsgInd, new List<int> { -60 }, 5);
                            if (controlErrors.Count >= 5)
                                qitestVerifyCEmsg.UpdateTestResult(TestResult.PASS);
                            else
                                qitestVerifyCEmsg.UpdateTestResult(TestResult.FAIL);
                            if (controlErrors.Count > 0)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qitestVerifyCEmsg, controlErrors.First().GlobalPktIndex, controlErrors.First().dStartTime, controlErrors.First().dStopTime);
                            qitestVerifyCEmsg.UpdateTestDesc("Tester sent " + controlErrors.Count.ToString() + " CE packets with -60 value");
                            qITest.AddTest(qitestVerifyCEmsg, true);


                            QITestResult qitestmeasureVoltageUro = null;
                            QITestResult qitestmeasureVoltageVro = null;
                            QITestResult qItestVerifyVoltageUro_Vro = null;
                            int packetCount = 0, controlErrorcnt = 0;
                            // The loop may run to the last packet, because each measurement uses
                            // only the current packet's own times.
                            for (; controlErrorcnt < PO_Initial_RegulationEnd.Count; controlErrorcnt++)
                            {
                                // Stops after the fifth matched packet, so at most five triples
                                // are added.
                                if (packetCount == 5)
                                    break;
                                var decodedValue = ObjComm.objhelper.GetQIdecodedElement(PO_Initial_RegulationEnd[controlErrorcnt].iMsgElements, MsgDecodedEnum.Control_Error_Value);

                                // A missing decoded element gives null, which never equals -60, so
                                // that packet is skipped.
                                if (decodedValue?.DecodedVal == -60)
                                {
                                    packetCount++;
                                    qitestmeasureVoltageUro = new QITestResult($"TD_8_4_21 : Measure Voltage Uro{ packetCount }", 3);
                                    qitestmeasureVoltageVro = new QITestResult($"TD_8_4_21 : Measure Voltage Vro{ packetCount }", 5);
                                    qItestVerifyVoltageUro_Vro = new QITestResult($"TD_8_4_21 : Verify the Voltage difference Uro{ packetCount} - Vro{ packetCount}", 4);

                                    if (QIHelper.QIAppmode == QIAppMode.QIN1_3_0_0 || QIHelper.QIAppmode == QIAppMode.QIN1_4)
                                    {
                                        qitestmeasureVoltageUro = new QITestResult($"TD_8_4_22 : Measure Voltage Uro{ packetCount}", 3);
                                        qitestmeasureVoltageVro = new QITestResult($"TD_8_4_22 : Measure Voltage Vro{ packetCount}", 5);
                                        qItestVerifyVoltageUro_Vro = new QITestResult($"TD_8_4_22 : Verify the Voltage difference Uro{ packetCount} - Vro{ packetCount}", 4);
                                    }
                                    // Uro is averaged 0.01 before the packet starts and Vro 0.0045
                                    // after it stops; a packet running from 20.000 to 20.030 is
                                    // sampled at 19.990 and 20.0345.
                                    double Uro = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataOutputVoltageId, PO_Initial_RegulationEnd[controlErrorcnt].dStartTime - 0.01);
                                    double Vro = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataOutputVoltageId, PO_Initial_RegulationEnd[controlErrorcnt].dStopTime + 0.0045);

                                    qitestmeasureVoltageUro.UpdateTestResult(TestResult.PASS);
                                    qitestmeasureVoltageVro.UpdateTestResult(TestResult.PASS);
                                    qitestmeasureVoltageUro.UpdateTestDesc("Measured Uro" + packetCount + " is " + StaticHelpers.FormatVolt(Uro) + " at " + StaticHelpers.FormatTime(PO_Initial_RegulationEnd[controlErrorcnt].dStartTime - 0.01));
                                    qitestmeasureVoltageVro.UpdateTestDesc("Measured Vro" + packetCount + " is " + StaticHelpers.FormatVolt(Vro) + " at " + StaticHelpers.FormatTime(PO_Initial_RegulationEnd[controlErrorcnt].dStopTime + 0.0045));
                                    // Both measurements map to the CE packet's index and times
                                    // rather than to the sample instants.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitestmeasureVoltageVro, PO_Initial_RegulationEnd[controlErrorcnt].GlobalPktIndex, PO_Initial_RegulationEnd[controlErrorcnt].dStartTime, PO_Initial_RegulationEnd[controlErrorcnt].dStopTime);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitestmeasureVoltageUro, PO_Initial_RegulationEnd[controlErrorcnt].GlobalPktIndex, PO_Initial_RegulationEnd[controlErrorcnt].dStartTime, PO_Initial_RegulationEnd[controlErrorcnt].dStopTime);

                                    // Each voltage is rounded to three decimals first. Uro 4.9996
                                    // and Vro 5.0512 become 5.000 and 5.051, a difference of
                                    // 0.051, which is within 0.1 and passes. A difference above
                                    // 0.1 only raises Warning, and the description gives it in
                                    // millivolts by multiplying by 1000.
                                    double deltaValue = Math.Abs(Math.Round(Uro,3) - Math.Round(Vro,3));
                                    if (deltaValue >0.1)
                                        qItestVerifyVoltageUro_Vro.UpdateTestResult(TestResult.Warning);
                                    else
                                        qItestVerifyVoltageUro_Vro.UpdateTestResult(TestResult.PASS);
                                    qItestVerifyVoltageUro_Vro.UpdateTestDesc("Measured Voltage difference Uro" + packetCount + " - Vro" + packetCount + " is " + StaticHelpers.FormatVolt(deltaValue * 1000, Units.MILLI, 3));

                                    // For each packet, results are added in the order Uro, Vro,
                                    // difference.
                                    qITest.AddTest(qitestmeasureVoltageUro, true);
                                    qITest.AddTest(qitestmeasureVoltageVro, true);
                                    qITest.AddTest(qItestVerifyVoltageUro_Vro, true);
                                }
                            }
                        }
                        else
                        {
                            // Reached when no voltage adjustment began after the anchor message.
                            qitestPTXPreambles.UpdateTestResult(TestResult.FAIL);
                            qitestPTXPreambles.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                            qITest.AddTest(qitestPTXPreambles, true);
                        }
                    }
                    else
                    {
                        // Reached when the anchor message is absent; it uses the same failure text
                        // as the branch above.
                        qitestPTXPreambles.UpdateTestResult(TestResult.FAIL);
                        qitestPTXPreambles.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                        qITest.AddTest(qitestPTXPreambles, true);
                    }
                }
                else
                {
                    // Reached when no qualifying PTX phase exists; only the phase sub-result is
                    // recorded.
                    qitestPTXPreambles.UpdateTestResult(TestResult.FAIL);
                    qitestPTXPreambles.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with CE -60.");
                    qITest.AddTest(qitestPTXPreambles, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex); }
            // Exceptions are logged with the test id by the catch above and not rethrown, leaving
            // earlier sub-results in place.
            return retValue;
        }
        /// <summary>
        /// Expectations for the capture wait: a Control_Error entry keyed on
        /// Configuration_FOD_Slope tagged 1, then one expecting decoded value -60 tagged 2, each
        /// with the coil-adjustment prompts for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgList = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Configuration_FOD_Slope);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgList.Add(statusMessageElement);
            StatusMessageElement expData61 = new StatusMessageElement(MsgType.Control_Error, false, 2, MsgDecodedEnum.Control_Error_Value, -60);
            expData61.strReceivedExpData = "Tester sent CE/-60 data packet.";
            expData61.strNotreceivedExpData = "Tester yet to send CE/-60 data packet, please adjust the coil!";
            msgList.Add(expData61);
            return new StatusMessage(msgList);
        }
    }
}
