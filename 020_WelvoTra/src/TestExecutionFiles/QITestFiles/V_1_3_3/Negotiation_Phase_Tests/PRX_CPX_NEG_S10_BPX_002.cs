/*
 * Runs a negotiation-phase compliance check on a BPP coil that tests how SRQ/en requests are
 * answered. ExecuteTestcase starts the service, triggers negotiation section 20, waits for
 * messages and stores the capture as one validation helper. ValidateTest passes the first helper
 * to ValidateSubtest, which looks up the expected response for the test case and calls
 * Verify_SRQresponse. That method works on the attach-detach pair with the most messages and
 * checks that each SRQ with decoded value 0 got the expected response. It then checks that at
 * least 64 Qi packets follow the last answered request and that they belong to the allowed set.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S10_BPX_002 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S10_BPX_002()
        {
            // Besides the MPP flag, the constructor turns on the negotiation phase check in
            // ModuleHelperTPT's test-specific settings, before any step runs.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;

        }
        public override bool ExecuteTestcase()
        {
            bool retval = false;

            // The service is started and stopped whether or not the test is selected; messages are
            // captured only for a selected test.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Starts section 20 of the negotiation phase. The wait below allows five minutes
                // per selected test case, so 2 selected cases give up to 10 minutes.
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 20, MPP_Helper.subTestId, CoilType.BPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, this.testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return retval;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            try
            {
                // An empty helper list means nothing was captured, and the test fails with a hint
                // to check the setup.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the result the sub-checks left on the result object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }

            return retval;
        }
        /// <summary>
        /// Gets the tuple for the current test case and passes only the expected response to
        /// Verify_SRQresponse; it returns false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool retval = false;

            var requestFielRespond = GetRespectiveRequestField(this.testCase.TestCaseEnum);
            string FODField = requestFielRespond.Item1;
            MsgType ExpectedResponse = requestFielRespond.Item2;
            int FODValue = requestFielRespond.Item3;

            Verify_SRQresponse(testobj, QiPktData, ExpectedResponse);
            return retval;
        }

        private void Verify_SRQresponse(QITestResult testobj, QIvalidationhelper QiPktData, MsgType ExpectedResponse)
        {
            var T2_0 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Respond with {ExpectedResponse} for all SRQ/en data packets", (int)eTestClassifier.Negotiation);
            var T2_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx sent 64 data packets after last sent {ExpectedResponse} response pattern", (int)eTestClassifier.Validation);
            var T2_2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify data packets are in the set ( CE, CHS, EPT, PROP, RP8 ) ", 3);

            try
            {
                // These are the packet types accepted after the answered request, including
                // whatever GetNullPkt returns. Proprietary types are accepted through
                // CommonHelper.allPropMsgTypes.
                List<MsgType> ExpPktTypes = new List<MsgType>() { MsgType.Charge_Status, MsgType.Control_Error, MsgType.End_Power_Transfer, MsgType._8_bit_Received_Power, ObjComm.objhelper.GetNullPkt() };

                // Uses the attach-detach pair with the most messages from the whole capture; an
                // empty result is reported as a missing Digital Ping.
                var AttachDetachPair_maxmsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (AttachDetachPair_maxmsgs.Count > 0)
                {
                    var SRQs = AttachDetachPair_maxmsgs.FindAll(x => x.msgType == MsgType.Specific_Request).Cast<QIMsg>().ToList();
                    if (SRQs?.Count > 0)
                    {
                        // SRQ/en is taken as a Specific Request whose decoded value is 0.
                        var SRQenpkts = SRQs.FindAll(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.DecodedVal).DecodedVal == 0);
                        if (SRQenpkts?.Count > 0)
                        {
                            QIMsg atnedSrq = null;
                            // atnedSrq ends as the last request that got the expected response
                            // before any mismatch. A mismatch fails T2_0, adds it and stops the
                            // loop. A missing response fails the whole test but lets the loop go
                            // on.
                            foreach (var srqpkt in SRQenpkts)
                            {
                                var response = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, srqpkt);
                                if (response is null == false)
                                {
                                    if (response.msgType == ExpectedResponse)
                                    {
                                        atnedSrq = srqpkt;
                                        T2_0.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T2_0, response, "TPT logged " + EnumHelper.GetEnumDescription(response.msgType) + " response to SRQ/en data packet");
                                        T2_0.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(T2_0);
                                        break;
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.FAIL);
                                    testobj.UpdateTestDesc("TPT failed to transmit response for SRQ/en data packet");
                                }
                            }
                            // T2_0 is PASS here only when the last response that was checked
                            // matched. The mapping then spans the first to the last SRQ/en packet.
                            if (T2_0.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(T2_0, SRQenpkts.First().GlobalPktIndex, SRQenpkts.First().dStartTime, SRQenpkts.Last().dStopTime, $"TPT responded with {ExpectedResponse} for all SRQ/en packets");
                                testobj.AddTest(T2_0);
                            }
                            if (atnedSrq is null == false)
                            {
                                // Takes each Qi packet in the pair that starts strictly after the
                                // last matching request, so the request itself is left out.
                                var data = AttachDetachPair_maxmsgs.FindAll(x => x.dStartTime > atnedSrq.dStartTime && x.msgCategory == MsgCategory.QI_Packet).Cast<QIMsg>().ToList();
                                if (data?.Count > 0)
                                {
                                    // With 64 or more packets, the list is trimmed to the first 64
                                    // and T2_1 passes. With fewer, say 40, T2_1 fails, but those
                                    // 40 are still type-checked below.
                                    if (data.Count >= 64)
                                    {
                                        data = data.GetRange(0, 64);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T2_1, data.First().GlobalPktIndex, data.First().dStartTime, data.Last().dStopTime, $"TPT logged 64 data packets after last sent {ExpectedResponse} response pattern");
                                        T2_1.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        T2_1.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T2_1, data.First().GlobalPktIndex, data.First().dStartTime, data.Last().dStopTime, $"{"TPT failed to log"} {64} data packets after last sent {ExpectedResponse} response pattern");
                                    }
                                    testobj.AddTest(T2_1);

                                    foreach (var msg in data)
                                    {
                                        // The first packet outside the allowed or proprietary set
                                        // gives a Warning, not a FAIL, and ends the scan.
                                        if (ExpPktTypes.Contains(msg.msgType) || CommonHelper.allPropMsgTypes.Contains(msg.msgType))
                                        {
                                            T2_2.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            T2_2.UpdateTestResult(TestResult.Warning);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(T2_2, msg, "TPT logged packet " + EnumHelper.GetEnumDescription(msg.msgType) + " is not in set of (CE, CHS, EPT, PROP, RP8)");
                                            testobj.AddTest(T2_2);
                                            break;
                                        }
                                    }
                                    // T2_2 gets a pass mapping over the checked packets only when
                                    // the scan ran to the end.
                                    if (T2_2.TestResult == TestResult.PASS)
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T2_2, data.First().GlobalPktIndex, data.First().dStartTime, data.Last().dStopTime, $"All logged packets are in set of (CE, CHS, EPT, PROP, RP8)");
                                        testobj.AddTest(T2_2);
                                    }
                                }
                                else
                                {
                                    // No Qi packet after the answered request fails T2_1 and skips
                                    // the type check.
                                    T2_1.UpdateTestResult(TestResult.FAIL);
                                    T2_1.UpdateTestDesc($"{"TPT failed to log"} data packets after last sent {ExpectedResponse} response pattern");
                                    testobj.AddTest(T2_1);
                                }
                            }
                        }
                        else
                        {
                            // SRQ packets exist but none has decoded value 0.
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("TPT failed to log SRQ/en data packet");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("TPT failed to log SRQ data packet");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT failed to transmit the Digital Ping");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
        }

        /// <summary>
        /// Maps s10_1 to SK and s10_2 to ACK, both for SRQ/en with value 0. Any other enum gives an
        /// empty name, response 0 and value -1.
        /// </summary>
        private ValueTuple<string, MsgType, int> GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string FODField = string.Empty;
            MsgType ExpectedResponse = 0;
            int FODValue = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.PRx_CPx_NEG_s10_1:
                    {
                        FODField = "SRQ/en";
                        ExpectedResponse = MsgType.SK;
                        FODValue = 0;
                    }
                    break;
                case ComplianceTestEnum.PRx_CPx_NEG_s10_2:
                    {
                        FODField = "SRQ/en";
                        ExpectedResponse = MsgType.ACK;
                        FODValue = 0;
                    }
                    break;
            }
            return new ValueTuple<string, MsgType, int>(FODField, ExpectedResponse, FODValue);
        }

        /// <summary>
        /// Builds a status message with no elements and no text, used by waitforvalidMsgs in
        /// ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessage objStatusMessage = new StatusMessage(statusMessageElements, EnterTextClassIfier.notext);
            return objStatusMessage;
        }

        /// <summary>
        /// These base-class hooks do nothing here, or just return true.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
