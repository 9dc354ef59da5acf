/*
 * Runs a power-transfer test whose request payload carries an ADT packet, then grades the capture
 * in the same steps as the ADC/reserved variant. ExecuteTestcase builds the payload from
 * UpdatePayload and stores one capture after waiting for REQUEST_POWER and ADT. ValidateTest then
 * checks the first capture for a power transfer phase with ADT. It also checks four ordinal
 * Control_Error, REQUEST_POWER, ADT runs, including the RP value in each Control_Error, and the
 * reply to each ADT packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Must be set before either entry method runs, since both read TestId and TestResultObject
        /// and the constructor leaves it null.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// ValidateTest grades only the first capture in this list; further captures from repeated
        /// runs are not checked.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        //Local data members
        private List<byte> payload = new List<byte>();

        /// <summary>
        /// Creates the capture list so that ExecuteTestcase can call Add on it directly.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Interface methods
        public bool ExecuteTestcase()
        {
            bool toReturn = false;
            // Stop_Service runs whether or not the case is selected; an unselected run stores no
            // capture, which ValidateTest reports as FAIL.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(0x16);
                // The request payload is the same leading byte passed to UpdatePayload, followed
                // by every byte UpdatePayload returned.
                var reqpktpayload = new List<byte> { 0x16 };
                reqpktpayload.AddRange(payload);
                var _coiltype = CoilType.A11WP_S4;
                // The coil type given here is also stored with the capture below.
                ObjComm.StartTestCase_V_1_3((byte)MsgType.REQUEST_POWER, _coiltype, SectionID.ADC_Response, true, true, reqpktpayload, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.A4WP_S5);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, _coiltype);
                // Waits on the two entries from AddStatusMsgs, bounded by the two-minute delay
                // setting, before the capture is read from Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceSubtest_NotApplicable, _coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return toReturn;
        }

        public bool ValidateTest()
        {
            bool toReturn = false;
            // When no capture exists, the case is failed with a hint to check the setup.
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
        /// Adds one result when no phase contains ADT, two when the ADT packet is not found, and
        /// otherwise ten: the phase and packet checks plus a sequence and response pair for each of
        /// four passes.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool toReturn = false;
            try
            {
                // The two loop results created here are replaced on each pass before any is added,
                // so only the per-pass instances are recorded.
                QITestResult powertransferphase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", (int)ValidateTestCase_TestSteps.TS1);
                QITestResult adctestdata = new QITestResult("TD_8_4_3 : Verify ADT/1e Packet", (int)ValidateTestCase_TestSteps.TS2);
                QITestResult adcsequencetestdata = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", (int)ValidateTestCase_TestSteps.TS3);
                QITestResult adcresponsetestdata = new QITestResult("TD_8_4_3 : Verify Response of ADT/1e Packet", (int)ValidateTestCase_TestSteps.TS4);

                // The existence check uses all phase control data; the GetMaxPhaseMsgs result then
                // replaces qiphase for every later lookup.
                var qiphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ADT);
                if (qiphase != null)
                {
                    qiphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ADT);

                    powertransferphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powertransferphase, true);
                    var adcmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.ADT);
                    if (adcmsg != null)
                    {
                        adctestdata.UpdateTestResult(TestResult.PASS);
                        adctestdata.UpdateTestDesc("Tester sent ADT/1e packet at " + adcmsg.dStartTime.FormatTime(Units.MICRO));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(adctestdata, adcmsg.GlobalPktIndex, adcmsg.dStartTime, adcmsg.dStopTime);
                        qITest.AddTest(adctestdata, true);
                        // A match must contain exactly these three types in this order, which is
                        // why msgtypeseq.Count is used as the required length.
                        List<MsgType> msgtypeseq = new List<MsgType> { MsgType.Control_Error, MsgType.REQUEST_POWER, MsgType.ADT };
                        List<MsgType> msgseq;
                        for (int i = 0; i < 4; i++)
                        {
                            // The pass index is given to the lookup and also used for the ordinal
                            // in the result names; msgseq is filled through the out parameter.
                            var msgadcseq = ObjComm.objhelper.GetQImsgSequencefromList(qiphase.qIMsgs, msgtypeseq, out msgseq, i);

                            adcsequencetestdata = new QITestResult($"TD_8_4_3 : Verify {(i + 1).nthDescription()} Inserted Packet sequence", (int)ValidateTestCase_TestSteps.TS3);
                            adcresponsetestdata = new QITestResult($"TD_8_4_3 : Verify Response of {(i + 1).nthDescription()} ADT/1e Packet", (int)ValidateTestCase_TestSteps.TS4);
                            // A null result or a list of another length makes this comparison
                            // false and fails both results of the pass.
                            if (msgadcseq?.Count == msgtypeseq.Count)
                            {
                                if (msgadcseq[0].msgType == MsgType.Control_Error)
                                {
                                    var rpval = ObjComm.objhelper.GetQIdecodedElement(msgadcseq[0].iMsgElements, MsgDecodedEnum.Control_Error_Packet_RPm);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(adcsequencetestdata, msgadcseq[0].GlobalPktIndex, msgadcseq[0].dStartTime, msgadcseq[0].dStopTime);
                                    // RP value 0 passes, and any other value fails with the
                                    // decoded value in the description.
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
                                // msgseq decides the final sequence result: more than one entry
                                // fails and otherwise it passes. Unlike the ADC variant, this path
                                // maps no extra timing.
                                if (msgseq.Count > 1)
                                {
                                    adcsequencetestdata.UpdateTestResult(TestResult.FAIL);
                                    adcsequencetestdata.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1e");
                                }
                                else
                                {
                                    adcsequencetestdata.UpdateTestResult(TestResult.PASS);
                                    adcsequencetestdata.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/1e at " + msgadcseq.First().dStartTime.FormatTime(Units.MICRO));
                                }

                                // If the matched sequence has no ADT packet, Find returns null and
                                // the response result keeps its constructed state.
                                var msgresp = msgadcseq.Find(x => x.msgType == MsgType.ADT);
                                if (msgresp != null)
                                {
                                    // Searches the chosen phase's messages for the reply to this
                                    // ADT packet.
                                    var adcstrength = ObjComm.objhelper.GetQImessageResponse(qiphase.qIMsgs, msgresp, MsgDecodedEnum.ADC);

                                    if (adcstrength != null)
                                    {
                                        // Configuration or POWER_CONTROL passes, and COMMID or
                                        // POWERPROFILE gets default(TestResult). Any other type
                                        // leaves the result unchanged, but the description and
                                        // timing are still set.
                                        if (adcstrength.msgType == MsgType.Configuration || adcstrength.msgType == MsgType.POWER_CONTROL)
                                        {
                                            adcresponsetestdata.UpdateTestResult(TestResult.PASS);
                                        }
                                        else if (adcstrength.msgType == MsgType.COMMID || adcstrength.msgType == MsgType.POWERPROFILE)
                                        {
                                            adcresponsetestdata.UpdateTestResult(default(TestResult));
                                        }
                                        adcresponsetestdata.UpdateTestDesc($"BSUT generated {adcstrength.msgType.ToString()} response for ADT/1e packet at" + msgadcseq.Last().dStartTime.FormatTime(Units.MICRO));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(adcresponsetestdata, adcstrength.GlobalPktIndex, adcstrength.dStartTime, adcstrength.dStopTime);
                                    }
                                    else
                                    {
                                        // With no reply, the description uses the ADT packet's
                                        // start time.
                                        adcresponsetestdata.UpdateTestResult(TestResult.FAIL);
                                        adcresponsetestdata.UpdateTestDesc("No Response is observed for ADT/1e packet at " + msgresp.dStartTime.FormatTime(Units.MICRO));
                                    }
                                }
                            }
                            else
                            {
                                adcsequencetestdata.UpdateTestResult(TestResult.FAIL);
                                adcsequencetestdata.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1e for " + (i + 1).nthDescription() + " time.");
                                adcresponsetestdata.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results are added on every pass, so four pairs appear even when
                            // passes fail.
                            qITest.AddTest(adcsequencetestdata, true);
                            qITest.AddTest(adcresponsetestdata, true);
                        }
                    }
                    else
                    {
                        adctestdata.UpdateTestResult(TestResult.FAIL);
                        adctestdata.UpdateTestDesc("Tester unable to send ADT/1e data packet.");
                        qITest.AddTest(adctestdata, true);
                    }
                }
                else
                {
                    powertransferphase.UpdateTestResult(TestResult.FAIL);
                    powertransferphase.UpdateTestDesc("Tester unable to send ADT/1e data packet.");
                    qITest.AddTest(powertransferphase, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id only; results added earlier remain in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return toReturn;
        }

        /// <summary>
        /// Builds the two entries ExecuteTestcase waits on, REQUEST_POWER then ADT, each with
        /// operator text for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgs = new List<StatusMessageElement>();
            StatusMessageElement stsTester = new StatusMessageElement(MsgType.REQUEST_POWER, false, 1);
            stsTester.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stsTester.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stsMsgs.Add(stsTester);

            StatusMessageElement stsBSUT = new StatusMessageElement(MsgType.ADT, false, 2);
            stsBSUT.strReceivedExpData = "Tester sent ADT/1e data packet.";
            stsBSUT.strNotreceivedExpData = "Tester yet to send ADT/1e, please adjust the coil!";
            stsMsgs.Add(stsBSUT);
            return new StatusMessage(stsMsgs, 2);
        }
        #endregion
    }

}
