/*
 * Runs one power-transfer test in which the tester carries a payload with an ADC_RESERVED packet,
 * then grades the captured traffic. ExecuteTestcase must run first: it starts the service, builds
 * the payload, waits for the expected messages and stores one capture in qIvalidationhelpers.
 * ValidateTest reads only the first capture. It checks for a power transfer phase that holds
 * ADC_RESERVED, then checks four ordinal runs of the Control_Error, REQUEST_POWER, ADC_RESERVED
 * sequence and the reply that follows each ADC packet. Each check becomes a child QITestResult on
 * the case's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, because both read TestId and
        /// TestResultObject from it and the constructor leaves it null.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the captures appended by ExecuteTestcase; ValidateTest grades only index 0, so
        /// later entries from repeated runs on the same instance are not checked.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        //Local data members
        private List<byte> adcReservedHeader = new List<byte>();

        /// <summary>
        /// The capture list is created here so ExecuteTestcase can append to it without a null
        /// check.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Interface methods
        public bool ExecuteTestcase()
        {
            bool toReturn = false;
            // Start_Service and Stop_Service bracket the run and Stop_Service is reached even when
            // the case is unselected; an unselected case adds no capture, so ValidateTest later
            // reports FAIL.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                adcReservedHeader = ObjComm.objhelper.getrandomADCReserved(1);
                // Payload layout is a fixed first byte, then the shifted reserved byte, then the
                // bytes from getrandomData(1).
                var payload = new List<byte> { 0x25 };
                // Shifting left by 3 leaves the low three bits zero, and the byte cast keeps only
                // the low eight bits. For example, 0x05 gives 0x28, while 0x40 gives 0x200, which
                // truncates to 0x00.
                var tobyte = (byte)((adcReservedHeader.First() << 3) | 0);
                var data = ObjComm.objhelper.getrandomData(1);
                payload.Add(tobyte);
                payload.AddRange(data);
                var _coiltype = CoilType.A11WP_S4;
                // The coil type passed here is the same one stored with the capture below.
                ObjComm.StartTestCase_V_1_3((byte)MsgType.REQUEST_POWER, _coiltype, SectionID.ADC_Response, true, true, payload, false, -1, true, 0, false, false);
                // The operator prompts run in this order, placing then removing, before the wait
                // for messages starts.
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.A4WP_S5);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, _coiltype);
                // Waits for the messages listed by AddStatusMsgs, bounded by the two-minute delay
                // setting; the capture is taken from Getupdatedmsgs after the wait returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceSubtest_NotApplicable, _coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return toReturn;
        }

        public bool ValidateTest()
        {
            bool toReturn = false;
            // An empty list means no capture was made, and that is reported as FAIL with a setup
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                toReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //General logic to calculate the test
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return toReturn;
        }
        /// <summary>
        /// Adds up to ten child results to qITest: the phase check, the ADC packet check, then one
        /// sequence result and one response result for each of four passes. It adds one result if
        /// the phase is missing and two if the ADC packet is missing.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool toReturn = false;
            try
            {
                // The sequence and response results created here are replaced inside the loop
                // before any are added, so only the loop's instances reach qITest.
                QITestResult powertransferphase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", (int)ValidateTestCase_TestSteps.TS1);
                QITestResult adctestdata = new QITestResult("TD_8_4_3 : Verify ADC/reserved Packet", (int)ValidateTestCase_TestSteps.TS2);
                QITestResult adcsequencetestdata = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", (int)ValidateTestCase_TestSteps.TS3);
                QITestResult adcresponsetestdata = new QITestResult("TD_8_4_3 : Verify Response of ADC/reserved Packet", (int)ValidateTestCase_TestSteps.TS4);
                // First confirms that some power transfer phase contains ADC_RESERVED; the
                // GetMaxPhaseMsgs result then replaces qiphase and is the phase used by every
                // later check.
                var qiphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ADC_RESERVED);
                if (qiphase != null)
                {
                    qiphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ADC_RESERVED);
                    powertransferphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powertransferphase, true);
                    var adcmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.ADC_RESERVED);
                    if (adcmsg != null)
                    {
                        adctestdata.UpdateTestResult(TestResult.PASS);
                        adctestdata.UpdateTestDesc("Tester sent ADC/reserved packet at " + adcmsg.dStartTime.FormatTime(Units.MICRO));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(adctestdata, adcmsg.GlobalPktIndex, adcmsg.dStartTime, adcmsg.dStopTime);
                        qITest.AddTest(adctestdata, true);
                        // This list sets the expected order, and its Count of three is also the
                        // length a matched sequence must have.
                        List<MsgType> msgtypeseq = new List<MsgType> { MsgType.Control_Error, MsgType.REQUEST_POWER, MsgType.ADC_RESERVED };
                        List<MsgType> msgseq;
                        for (int i = 0; i < 4; i++)
                        {
                            // The loop index goes to the lookup and also names the results, so
                            // pass 0 is reported as the first sequence; msgseq comes back through
                            // the out parameter and is read below.
                            var msgadcseq = ObjComm.objhelper.GetQImsgSequencefromList(qiphase.qIMsgs, msgtypeseq, out msgseq, i);
                            adcsequencetestdata = new QITestResult($"TD_8_4_3 : Verify {(i + 1).nthDescription()} Inserted Packet sequence", (int)ValidateTestCase_TestSteps.TS3);
                            adcresponsetestdata = new QITestResult($"TD_8_4_3 : Verify Response of {(i + 1).nthDescription()} ADC Packet", (int)ValidateTestCase_TestSteps.TS4);
                            // A null result makes the ?. comparison false, as does a list of any
                            // other length; both go to the FAIL branch.
                            if (msgadcseq?.Count == msgtypeseq.Count)
                            {
                                if (msgadcseq[0].msgType == MsgType.Control_Error)
                                {
                                    var rpval = ObjComm.objhelper.GetQIdecodedElement(msgadcseq[0].iMsgElements, MsgDecodedEnum.Control_Error_Packet_RPm);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(adcsequencetestdata, msgadcseq[0].GlobalPktIndex, msgadcseq[0].dStartTime, msgadcseq[0].dStopTime);
                                    // ParamValue 0 passes, and any other value fails with
                                    // DecodedVal quoted in the description.
                                    if (rpval.ParamValue == 0)
                                    {
                                        adcsequencetestdata.UpdateTestResult(TestResult.PASS);
                                        adcsequencetestdata.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + msgadcseq.First().dStartTime.FormatTime(Units.MICRO));
                                    }
                                    else
                                    {
                                        adcsequencetestdata.UpdateTestResult(TestResult.FAIL);
                                        adcsequencetestdata.UpdateTestDesc("Tester sent RP/" + rpval.DecodedVal + " in the sequence, at " + msgadcseq.First().dStartTime.FormatTime(Units.MICRO));
                                    }
                                }
                                // msgseq then sets the result and description again: more than one
                                // entry fails, and otherwise the result passes with its timing
                                // mapped to the sequence's first packet.
                                if (msgseq.Count > 1)
                                {
                                    adcsequencetestdata.UpdateTestResult(TestResult.FAIL);
                                    adcsequencetestdata.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC");
                                }
                                else
                                {
                                    adcsequencetestdata.UpdateTestResult(TestResult.PASS);
                                    adcsequencetestdata.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC at " + msgadcseq.First().dStartTime.FormatTime(Units.MICRO));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(adcsequencetestdata, msgadcseq.First().GlobalPktIndex, msgadcseq.First().dStartTime, msgadcseq.First().dStopTime);
                                }

                                // Find returns null when the matched sequence has no ADC_RESERVED
                                // packet, and the response result then stays as constructed.
                                var msgresp = msgadcseq.Find(x => x.msgType == MsgType.ADC_RESERVED);
                                if (msgresp != null)
                                {
                                    // The reply is looked up among all messages of the chosen
                                    // phase, relative to this ADC packet.
                                    var adcstrength = ObjComm.objhelper.GetQImessageResponse(qiphase.qIMsgs, msgresp, MsgDecodedEnum.ADC);

                                    if (adcstrength != null)
                                    {
                                        // Only POWER_CONTROL or Configuration replies pass, and
                                        // any other reply type gets default(TestResult). Either
                                        // way, the description names the reply type and its start
                                        // time.
                                        if (adcstrength.msgType == MsgType.POWER_CONTROL || adcstrength.msgType == MsgType.Configuration)
                                        {
                                            adcresponsetestdata.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            adcresponsetestdata.UpdateTestResult(default(TestResult));
                                        }
                                        adcresponsetestdata.UpdateTestDesc($"BSUT generated {adcstrength.msgType.ToString()} response for ADC packet at " + adcstrength.dStartTime.FormatTime(Units.MICRO));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(adcresponsetestdata, adcstrength.GlobalPktIndex, adcstrength.dStartTime, adcstrength.dStopTime);
                                    }
                                    else
                                    {
                                        // With no reply, the time quoted is the ADC packet's own
                                        // start time.
                                        adcresponsetestdata.UpdateTestResult(TestResult.FAIL);
                                        adcresponsetestdata.UpdateTestDesc("No Response is observed for ADC packet at " + msgresp.dStartTime.FormatTime(Units.MICRO));
                                    }
                                }
                            }
                            else
                            {
                                adcsequencetestdata.UpdateTestResult(TestResult.FAIL);
                                adcsequencetestdata.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC for " + (i + 1).nthDescription() + " time.");
                                adcresponsetestdata.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results are added on every pass, so four pairs are recorded
                            // even when passes fail.
                            qITest.AddTest(adcsequencetestdata, true);
                            qITest.AddTest(adcresponsetestdata, true);
                        }
                    }
                    else
                    {
                        adctestdata.UpdateTestResult(TestResult.FAIL);
                        adctestdata.UpdateTestDesc("Tester unable to send ADC/reserved data packet.");
                        qITest.AddTest(adctestdata, true);
                    }
                }
                else
                {
                    powertransferphase.UpdateTestResult(TestResult.FAIL);
                    powertransferphase.UpdateTestDesc("Tester unable to send ADC/reserved data packet.");
                    qITest.AddTest(powertransferphase, true);
                }

            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id; results added before it stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return toReturn;
        }

        /// <summary>
        /// Builds two expected-message entries, REQUEST_POWER then ADC_RESERVED, each with text for
        /// the received and not-yet-received states. ExecuteTestcase passes them to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgs = new List<StatusMessageElement>();
            StatusMessageElement stsTester = new StatusMessageElement(MsgType.REQUEST_POWER, false, 1);
            stsTester.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stsTester.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stsMsgs.Add(stsTester);

            StatusMessageElement stsBSUT = new StatusMessageElement(MsgType.ADC_RESERVED, false, 2);
            stsBSUT.strReceivedExpData = "Tester sent ADC data packet.";
            stsBSUT.strNotreceivedExpData = "Tester yet to send ADC, please adjust the coil!";
            stsMsgs.Add(stsBSUT);
            return new StatusMessage(stsMsgs, 2);
        }
        #endregion
    }
}
