/*
 * Runs and judges one power-transfer test against the BSUT. ExecuteTestcase drives the tester
 * through setup, coil move, snapshot and a wait for control-error packets, then stores the
 * captured messages as one QIvalidationhelper in qIvalidationhelpers. ValidateTest reads back the
 * first stored capture and requires a PTX phase with CE -60 packets and a voltage adjustment after
 * an anchor message. It then records sub-results for the packet count and for output voltage
 * sampled just after each of the first five such packets and just before the packet that follows
 * it. AddStatusMsgs supplies the expectations the capture wait uses, so ExecuteTestcase must run
 * before ValidateTest.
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
    class TD_8_4_20_TEST_PTX_CPX_POW_S12_CTL_001 : iTestCase
    {
        /// <summary>
        /// Channel id handed to RTDataManager.GetAverageValue for every Uro and Vro sample; both
        /// voltages in a pair come from this same channel, so their difference compares like with
        /// like.
        /// </summary>
        private const int RTDataOutputVoltageId = 2;
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Holds the captures made by ExecuteTestcase; ValidateTest reads only the element at index
        /// 0, so extra entries from repeated runs are never validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Starting with an empty capture list means ValidateTest reports FAIL with a setup hint if
        /// it runs before any capture was stored.
        /// </summary>
        public TD_8_4_20_TEST_PTX_CPX_POW_S12_CTL_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // The service is started before the selection check, so the unconditional Stop_Service
            // at the end always has a matching start.
            ObjComm.Start_Service(testCase.TestId, null, false, 10);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType pol = CoilType.UUT;
                // The steps run in a fixed order: start the test case, switch the resistive load
                // in, prompt for the coil move and the snapshot, and only then wait for valid
                // messages.
                ObjComm.StartTestCase_V_1_3(20, pol, SectionID.NONE, false, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_MOVE, pol, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.TAKE_SNAPSHOT, pol, true, true, false);
                // The wait uses the expectations built by AddStatusMsgs; the messages are read
                // with Getupdatedmsgs only afterwards and are paired with the ITP_POV subtest and
                // the coil type used above.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ITP_POV, pol));
            }
            // Sits outside the selection check, so the resistive load is switched off both after a
            // capture and when the test was not selected.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(false);
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }
        /// <summary>
        /// With no capture, the test fails with a hint to check the setup and re-run; otherwise
        /// only the first capture is validated, and the aggregated result is then passed to
        /// UpdateTestResult once more.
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
        /// Adds sub-results to qITest in order: the phase check, the CE count, then up to five Uro,
        /// Vro and difference triples. When any precondition fails, only the phase check is added,
        /// as FAIL.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                // Labels default to TD_8_4_20 and switch to TD_8_4_21 in the QIN1_3_0_0 and QIN1_4
                // app modes; the second constructor argument stays the same in both cases, and the
                // per-packet labels further down follow the same switch.
                var qitestPTXPreambles = new QITestResult("TD_8_4_20 : Verify Power Transfer Phase", 1);
                var qitestVerifyCEmsg = new QITestResult("TD_8_4_20 : Verify CE/-60 Packets", 2);

                if (QIHelper.QIAppmode == QIAppMode.QIN1_3_0_0 || QIHelper.QIAppmode == QIAppMode.QIN1_4)
                {
                    qitestPTXPreambles = new QITestResult("TD_8_4_21 : Verify Power Transfer Phase", 1);
                    qitestVerifyCEmsg = new QITestResult("TD_8_4_21 : Verify CE/-60 Packets", 2);
                }

                // Looks for a PTX phase containing a Control_Error packet whose decoded value is
                // -60; null sends the method to the last else branch.
                var powerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX, MsgType.Control_Error, -60, MsgDecodedEnum.Control_Error_Value);

                if (powerTransferPhase != null)
                {
                    // The message getEloadValue returns for the 3.5 argument is the anchor; the
                    // first ASTID_VOLTAGE_ADJUSTMENT_BEGIN after it is the boundary after which
                    // packets are examined.
                    var PO_Initial_RegulationBegin = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 3.5);
                    var PO_Initial_RegulationEnd = powerTransferPhase.qIMsgs;
                    if (PO_Initial_RegulationBegin != null)
                    {
                        // List.Find returns the first match or null, so only the earliest
                        // adjustment that starts strictly later than the anchor counts.
                        var PO_VoltageRegulation = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASTID_VOLTAGE_ADJUSTMENT_BEGIN && x.dStartTime > PO_Initial_RegulationBegin.dStartTime);

                        if (PO_VoltageRegulation != null)
                        {
                            // FindAll keeps, in their original order, the phase packets that start
                            // strictly after the adjustment began; earlier -60 packets are neither
                            // counted nor measured, and the list may be empty.
                            PO_Initial_RegulationEnd = powerTransferPhase.qIMsgs.FindAll(x => x.dStartTime > PO_VoltageRegulation.dStartTime);

                            qitestPTXPreambles.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(qitestPTXPreambles, true);

                            // At least five CE -60 packets are needed for PASS. For example, four
                            // found gives FAIL with the text "Tester sent 4 CE packets with -60
                            // value", and the first packet found sets the linked index and timing.
                            // Reading qIMsgs[0] throws on an empty phase list, and the catch then
                            // logs it.
                            var controlErrors = ObjComm.objhelper.GetCEMsgswithExpectedValues(PO_Initial_RegulationEnd, powerTransferPhase.qIMsgs[0].iMsgInd, new List<int> { -60 }, 5);
                            if (controlErrors.Count >= 5)
                                qitestVerifyCEmsg.UpdateTestResult(TestResult.PASS);
                            else
                                qitestVerifyCEmsg.UpdateTestResult(TestResult.FAIL);
                            qitestVerifyCEmsg.UpdateTestDesc("Tester sent " + controlErrors.Count.ToString() + " CE packets with -60 value");
                            if (controlErrors.Count > 0)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qitestVerifyCEmsg, controlErrors.First().GlobalPktIndex, controlErrors.First().dStartTime, controlErrors.First().dStopTime);
                            qITest.AddTest(qitestVerifyCEmsg, true);


                            QITestResult qitestmeasureVoltageUro = null;
                            QITestResult qitestmeasureVoltageVro = null;
                            QITestResult qItestVerifyVoltageUro_Vro = null;
                            // packetCount counts matched -60 packets, while controlErrorcnt walks
                            // the filtered list.
                            int packetCount = 0, controlErrorcnt = 0;
                            // The bound stops one short of the end because Vro reads the start
                            // time of the next packet at controlErrorcnt + 1; with three packets,
                            // only indexes 0 and 1 are examined.
                            for (; controlErrorcnt < PO_Initial_RegulationEnd.Count-1; controlErrorcnt++)
                            {
                                // Caps the measurements at five triples: after the fifth match,
                                // the next pass breaks out before decoding anything.
                                if (packetCount == 5)
                                    break;
                                var decodedValue = ObjComm.objhelper.GetQIdecodedElement(PO_Initial_RegulationEnd[controlErrorcnt].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                                // The null-conditional turns a packet with no decoded
                                // Control_Error_Value into a non-match instead of an exception,
                                // because null never equals -60.
                                if (decodedValue?.DecodedVal == -60)
                                {
                                    packetCount++;
                                    qitestmeasureVoltageUro = new QITestResult($"TD_8_4_20 : Measure Voltage Uro{ packetCount }", 3);
                                    qitestmeasureVoltageVro = new QITestResult($"TD_8_4_20 : Measure Voltage Vro{ packetCount }", 5);
                                    qItestVerifyVoltageUro_Vro = new QITestResult($"TD_8_4_20 : Verify the Voltage difference Uro{ packetCount} - Vro{ packetCount}", 4);

                                    if (QIHelper.QIAppmode == QIAppMode.QIN1_3_0_0 || QIHelper.QIAppmode == QIAppMode.QIN1_4)
                                    {
                                        qitestmeasureVoltageUro = new QITestResult($"TD_8_4_21 : Measure Voltage Uro{ packetCount}", 3);
                                        qitestmeasureVoltageVro = new QITestResult($"TD_8_4_21 : Measure Voltage Vro{ packetCount}", 5);
                                        qItestVerifyVoltageUro_Vro = new QITestResult($"TD_8_4_21 : Verify the Voltage difference Uro{ packetCount} - Vro{ packetCount}", 4);
                                    }
                                    // Uro is averaged 0.0265 after this packet stops and Vro 0.01
                                    // before the next packet starts; for a packet stopping at
                                    // 12.000 and a next one starting at 12.250, the samples are
                                    // taken at 12.0265 and 12.240.
                                    double Uro = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataOutputVoltageId, PO_Initial_RegulationEnd[controlErrorcnt].dStopTime + 0.0265);
                                    double Vro = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataOutputVoltageId, PO_Initial_RegulationEnd[controlErrorcnt + 1].dStartTime - 0.01);

                                    qitestmeasureVoltageUro.UpdateTestResult(TestResult.PASS);
                                    qitestmeasureVoltageVro.UpdateTestResult(TestResult.PASS);
                                    qitestmeasureVoltageUro.UpdateTestDesc("Measured Uro" + packetCount + " is " + StaticHelpers.FormatVolt(Uro) + " at " + StaticHelpers.FormatTime(PO_Initial_RegulationEnd[controlErrorcnt].dStopTime + 0.0265));
                                    qitestmeasureVoltageVro.UpdateTestDesc("Measured Vro" + packetCount + " is " + StaticHelpers.FormatVolt(Vro) + " at " + StaticHelpers.FormatTime(PO_Initial_RegulationEnd[controlErrorcnt + 1].dStartTime - 0.01));
                                    // The Vro, Uro and difference results are all tied to the CE
                                    // packet's own index and times rather than to the sample
                                    // instants.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitestmeasureVoltageVro, PO_Initial_RegulationEnd[controlErrorcnt].GlobalPktIndex, PO_Initial_RegulationEnd[controlErrorcnt].dStartTime, PO_Initial_RegulationEnd[controlErrorcnt].dStopTime);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitestmeasureVoltageUro, PO_Initial_RegulationEnd[controlErrorcnt].GlobalPktIndex, PO_Initial_RegulationEnd[controlErrorcnt].dStartTime, PO_Initial_RegulationEnd[controlErrorcnt].dStopTime);

                                    // Each voltage is rounded to three decimals before
                                    // subtracting. For Uro 5.1234 and Vro 5.0004 the difference is
                                    // 0.123, which is above 0.1, so the result is Warning rather
                                    // than FAIL, and the description shows 123 after multiplying
                                    // by 1000 with Units.MILLI.
                                    double deltaValue = (Math.Abs(Math.Round(Uro, 3) - Math.Round(Vro, 3)));
                                    if (deltaValue > 0.1)
                                        qItestVerifyVoltageUro_Vro.UpdateTestResult(TestResult.Warning);
                                    else
                                        qItestVerifyVoltageUro_Vro.UpdateTestResult(TestResult.PASS);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qItestVerifyVoltageUro_Vro, PO_Initial_RegulationEnd[controlErrorcnt].GlobalPktIndex, PO_Initial_RegulationEnd[controlErrorcnt].dStartTime, PO_Initial_RegulationEnd[controlErrorcnt].dStopTime);
                                    qItestVerifyVoltageUro_Vro.UpdateTestDesc("Measured Voltage difference Uro" + packetCount + " - Vro" + packetCount + " is " + StaticHelpers.FormatVolt(deltaValue * 1000, Units.MILLI, 3));

                                    // Vro is added before Uro here, which sets their order in
                                    // qITest.
                                    qITest.AddTest(qitestmeasureVoltageVro, true);
                                    qITest.AddTest(qitestmeasureVoltageUro, true);
                                    qITest.AddTest(qItestVerifyVoltageUro_Vro, true);
                                }

                            }
                        }
                        else
                        {
                            // Reached when no voltage adjustment began after the anchor message;
                            // it reports the same text as the branch below.
                            qitestPTXPreambles.UpdateTestResult(TestResult.FAIL);
                            qitestPTXPreambles.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                            qITest.AddTest(qitestPTXPreambles, true);
                        }
                    }
                    else
                    {
                        // Reached when getEloadValue finds no anchor message for the 3.5 argument.
                        qitestPTXPreambles.UpdateTestResult(TestResult.FAIL);
                        qitestPTXPreambles.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                        qITest.AddTest(qitestPTXPreambles, true);
                    }
                }
                else
                {
                    // Reached when no PTX phase with a CE -60 packet was captured; only the phase
                    // sub-result is recorded.
                    qitestPTXPreambles.UpdateTestResult(TestResult.FAIL);
                    qitestPTXPreambles.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with CE -60.");
                    qITest.AddTest(qitestPTXPreambles, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex); }
            // Any exception inside the try is logged with the test id by the catch above and not
            // rethrown, so sub-results added before it stay in qITest.
            return retValue;
        }
        /// <summary>
        /// Builds two expectations for the capture wait: a Control_Error entry keyed on
        /// Configuration_FOD_Slope tagged 1, and a Control_Error entry expecting a decoded value of
        /// -60 tagged 2. Each carries the prompt shown when the packet has or has not yet been
        /// seen.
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
