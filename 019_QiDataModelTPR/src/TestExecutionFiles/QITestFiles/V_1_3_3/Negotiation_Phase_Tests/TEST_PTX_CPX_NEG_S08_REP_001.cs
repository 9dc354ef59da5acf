/*
 * Has the tester insert a Specific_Request carrying a retry period during negotiation and grades
 * the request and its response. ExecuteTestcase builds a payload from the enum decode of an
 * additional test case plus the bytes 5 and 62. It starts test 21 with that payload on a fixed WPC
 * coil, walks the polarity prompts, waits for a Specific_Request and stores the capture in
 * qIvalidationhelpers for ValidateTest. ValidateSubTest finds the negotiation phase holding a
 * retry period of 62 and takes the Specific_Request with value 2. It requires the next request to
 * be a Specific_Request with value 5 and grades its retry period and its response, where NACK
 * passes and ACK, BUSY or PRMNC fail.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_REP_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false,223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                    // This list is replaced by the enum decode result before use.
                    List<byte> dic = new List<byte>();

                // Constrcuting packet for Additional Testcases .
                dic = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PC_TX_SRQ_S08_RCS_3_3_1, -1);
                // 5 is the Request value ValidateSubTest expects in the message right after the
                // value 2 Specific_Request.
                dic.Add(5);
                // 62 is the retry period that both the phase search and the retry-period check
                // look for.
                dic.Add(62);

                    // The payload built above is passed as the sixth argument.
                    ObjComm.StartTestCase_V_1_3(21, CoilType.WPC_STANDARDCOIL_FIXED_3, SectionID.FC2COM_COM_GEN_NEG_8, false, true, dic, false, -1,true,0,false,false,-1,QISpecVersion.QiVersion_1_3_3);
                    // Dummy polarity check which will not verify the Polarity 
                    ObjComm.Pol_UserInteractions(TestAction.FPT, CoilType.FIXED_COIL_INVALID_1, true, true);
                    // Give an actualPolarity as same as Coil Polarity
                    ObjComm.Pol_UserInteractions(TestAction.BPT, CoilType.WPC_STANDARDCOIL_FIXED_3, true, true);

                    // Waits with the same count and timeout as the SRQ/rcs test, watching for the
                    // single Specific_Request expectation from AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the capture; only the first helper in the list is graded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_OTHER1, CoilType.WPC_STANDARDCOIL_FIXED_3));

            }

            // Runs for unselected cases too, pairing every Start_Service call with a stop.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }      

        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means nothing was captured or the case was not selected; any earlier
            // result is then replaced by invalid data.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                     // Subresult 1 covers the phase, 2 the inserted request and its retry period,
                     // and 3 the response.
                     QITestResult test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                     QITestResult SRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/rep packet", 2);
                     QITestResult SRQRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/rep packet", 3);
                     // Matches the phase by a Specific_Request whose SRQ_RETRY_PERIOD field
                     // decodes to 62, the second appended byte.
                     QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 62, MsgDecodedEnum.SRQ_RETRY_PERIOD,false);
                    if (phase != null)
                    {
                        test.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                        qITest.AddTest(test);
                        QIMsg MathedSRQrq = null;
                        // The Specific_Request with Request value 2 anchors the check; the
                        // inserted request must come right after it.
                        QIMsg rsp = ObjComm.objhelper.GetExpectedQIMessage(phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 2);

                        if (rsp != null)
                        {
                            QIMsg Immediate = ObjComm.objhelper.GetImmediateQImsg(phase.qIMsgs, rsp, true, MsgDecodedEnum.Request);
                            // The null-conditional sends a missing next message to the else
                            // branch, which describes it with an empty type.
                            if (Immediate?.msgType == MsgType.Specific_Request)
                            {
                                QIMsgElement srqrp = ObjComm.objhelper.GetQIdecodedElement(Immediate.iMsgElements, MsgDecodedEnum.Request);
                                // Example: Specific_Request 2 followed by Specific_Request 5 with
                                // retry period 62 sets MathedSRQrq, and the response to that value
                                // 5 request is graded later.
                                if (srqrp.DecodedVal == 5)
                                {
                                    //Test Data
                                    MathedSRQrq = Immediate;
                                    QIMsgElement retryperiod = ObjComm.objhelper.GetQIdecodedElement(MathedSRQrq.iMsgElements, MsgDecodedEnum.SRQ_RETRY_PERIOD);
                                    // The retry period is read from the same value 5 message, and
                                    // its value is written into the description.
                                    if (retryperiod.DecodedVal == 62)
                                    {
                                        SRQ.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                                        SRQ.UpdateTestDesc("Tester sent SRQ/rep reping value is " + retryperiod.DecodedVal 
                                            +  " observed at " + StaticHelpers.FormatTime(MathedSRQrq.dStartTime, Units.SECONDS));

                                    }
                                    else
                                    {
                                        SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                        SRQ.UpdateTestDesc("Tester unable to set SRQ/rep reping value as 62 ,at " + StaticHelpers.FormatTime(MathedSRQrq.dStartTime, Units.SECONDS));
                                    }
                                    // Timing is mapped for any value 5 request, whatever its retry
                                    // period.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ,MathedSRQrq.GlobalPktIndex, MathedSRQrq.dStartTime, MathedSRQrq.dStopTime);
                                    SRQ.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                                    SRQ.UpdateTestDesc("SRQ/rep is sent next immediate to SRQ/rpr packet");
                                }
                                else
                                {
                                    SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                    SRQ.UpdateTestDesc("SRQ/rep is not sent next immediate to SRQ/rpr packet");
                                }

                            }
                            else
                            {
                                SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                SRQ.UpdateTestDesc("Tester sent " + Immediate?.msgType.ToString() + " as next immediate to SRQ/rpr packet");
                            }
                            // Subresult 2 is added once here, whichever branch graded it.
                            qITest.AddTest(SRQ);

                            if (MathedSRQrq != null)
                            {
                                // The response is looked up across the whole capture, not only
                                // within the negotiation phase.
                                var SRQResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, MathedSRQrq, MsgDecodedEnum.COMPLIANCE_SUCCESS);
                                // test data

                                if (SRQResponse != null)
                                {
                                    // NACK is partially passed, while ACK, BUSY or PRMNC fail. Any
                                    // other type leaves the result as constructed, though the
                                    // description and timing are still set.
                                    if (SRQResponse.msgType == MsgType.NACK)
                                        SRQRes.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                                    else if (SRQResponse.msgType == MsgType.ACK || SRQResponse.msgType == MsgType.BUSY || SRQResponse.msgType == MsgType.PRMNC)
                                        SRQRes.UpdateTestResult(TestResult.CPC_FAIL);
                                    SRQRes.UpdateTestDesc("Response for SRQ/rep packet is " + SRQResponse.msgType);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(SRQRes,SRQResponse.GlobalPktIndex,SRQResponse.dStartTime,SRQResponse.dStopTime);
                                }
                                else
                                {
                                    SRQRes.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                    SRQRes.UpdateTestDesc("No response was generated for SRQ/rep packet, verify the setup and rerun");
                                }

                            }
                            else
                            {
                                // With no value 5 request after the value 2 one, subresult 3 is
                                // graded invalid data.
                                SRQRes.UpdateTestDesc("Tester unable to send SRQ/rep packet ,Verify the setup and rerun");
                                SRQRes.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                            }
                            qITest.AddTest(SRQRes);
                        }
                        else
                        {
                            // Without the value 2 request only subresults 1 and 2 are recorded.
                            SRQ.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                            SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                            qITest.AddTest(SRQ);
                        }

                    }
                    else
                    {
                        // When the phase is not found, grading ends with subresult 1 as its only
                        // entry.
                        test.UpdateTestDesc("Could not find SRQ/rep packet");
                        test.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                        qITest.AddTest(test);
                    }
            }
            catch (System.Exception ex)
            {
                // Exceptions are only logged; entries already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Builds the one expectation the wait in ExecuteTestcase watches for, a Specific_Request,
        /// with its received and not-yet-received prompts. 1 is passed with the one-entry list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var Messages = new List<StatusMessageElement>();

            Messages.Add(new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.COMPLIANCE_SUCCESS,null));
            Messages.Last().strReceivedExpData = "Tester sent SRQ/Rep data packet.";
            Messages.Last().strNotreceivedExpData = "Tester yet to send SRQ/Rep data packet, please adjust the coil!";

            return new StatusMessage(Messages, 1);
        }

        /// <summary>
        /// Nothing is prepared before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation is never held back by this pre-check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
