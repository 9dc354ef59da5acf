/*
 * Has the tester insert an extra Specific_Request during negotiation, then grades where it sits in
 * the sequence and how it was answered. ExecuteTestcase builds a payload from the enum decode of
 * an additional test case plus the bytes 6 and 0. It starts test 20 with that payload on a fixed
 * WPC coil, walks the polarity prompts, waits for a Specific_Request and stores the capture in
 * qIvalidationhelpers. ValidateSubTest finds the negotiation phase that holds a Specific_Request
 * with request value 6 and requires a General_Request with value 49 and a Specific_Request with
 * value 4. It checks that the value 6 request comes right after the General_Request and the value
 * 4 request right after that, then grades the response to the value 6 request.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_RCS_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false,223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                 // This empty list is replaced at once by the enum decode result. The two bytes
                 // appended after it, 6 and 0, make up the rest of the payload, and 6 is the
                 // request value ValidateSubTest searches for.
                 List<byte> dic = new List<byte>();

                // Constrcuting packet for Additional Testcases .
                dic = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PC_TX_SRQ_S08_RCS_3_3_1, -1);
                    //Adding Request
                    dic.Add(6);
                    //Adding ClassInfo
                    dic.Add(00);

                // Choose WPC Coil as PTX Coil Type 
                    ObjComm.StartTestCase_V_1_3(20, CoilType.WPC_STANDARDCOIL_FIXED_3, SectionID.FC2COM_COM_GEN_NEG_8, false, true, dic, false, -1, true, 0,false,false,-1,QISpecVersion.QiVersion_1_3_3);
                    // Dummy polarity check which will not verify the Polarity 
                    ObjComm.Pol_UserInteractions(TestAction.FPT, CoilType.FIXED_COIL_INVALID_1, true, true);
                // Give an actualPolarity as same as Coil Polarity
                    ObjComm.Pol_UserInteractions(TestAction.BPT, CoilType.WPC_STANDARDCOIL_FIXED_3, true, true);
                // Minimum 180 seconds timeout 
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the messages captured during the up to 180 second wait; only the
                    // first helper is graded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_OTHER1, CoilType.WPC_STANDARDCOIL_FIXED_3));

            }

            // Runs for unselected cases too, so every Start_Service call is paired with a stop.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // Stays false; the capture outcome is carried only by qIvalidationhelpers.
            return retVal;
        }      

        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means nothing was captured or the case was not selected; any earlier
            // result is then replaced by invalid data and the rerun hint.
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
                     // Subresult 1 is for finding the phase, 2 for the request order and 3 for the
                     // response.
                     QITestResult test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                     QITestResult SRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/rcs packet", 2);
                     QITestResult SRQRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/rcs packet", 3);
                    // Matches the phase by a Specific_Request whose Request field decodes to 6,
                    // the byte appended in ExecuteTestcase.
                    QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 6, MsgDecodedEnum.Request,false);
                    if (phase != null)
                    {
                        // Finding the phase is the whole of subresult 1, which gets no
                        // description.
                        test.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                        qITest.AddTest(test);
                       

                        // Set only when the request right after the General_Request has value 6;
                        // it gates the response check below.
                        QIMsg  MathedSRQrsp = null;
                        // Locates the General_Request with Request value 49 inside the phase; the
                        // sequence check starts from it.
                        QIMsg rsp = ObjComm.objhelper.GetExpectedQIMessage(phase.qIMsgs, MsgType.General_Request,MsgDecodedEnum.Request, 49);
                        // The value 4 Specific_Request is checked here only for presence; its
                        // position is checked later through the message after the value 6 request.
                        QIMsg startSRP = ObjComm.objhelper.GetExpectedQIMessage(phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 4);
                        if (rsp != null)
                        {
                            if (startSRP != null)
                            {
                                // Takes the message the helper picks as next after the
                                // General_Request, using the Request decoding.
                                QIMsg Immediate = ObjComm.objhelper.GetImmediateQImsg(phase.qIMsgs, rsp, true, MsgDecodedEnum.Request);
                                // The null-conditional sends a missing next message to the else
                                // branch, where the type printed in the description is then empty.
                                if (Immediate?.msgType == MsgType.Specific_Request)
                                {
                                    QIMsgElement srqrsp = ObjComm.objhelper.GetQIdecodedElement(Immediate.iMsgElements, MsgDecodedEnum.Request);
                                    // Example: General_Request 49, then Specific_Request 6, then
                                    // Specific_Request 4 grades subresult 2 as partially passed
                                    // and maps the timing of the value 4 request.
                                    if (srqrsp.DecodedVal == 6)
                                    {
                                        //test Data
                                        MathedSRQrsp = Immediate;
                                        SRQ.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                                        SRQ.UpdateTestDesc("SRQ/rcs is sent next immediate to GRQ packet");
                                        QIMsg Immediate1 = ObjComm.objhelper.GetImmediateQImsg(phase.qIMsgs, MathedSRQrsp, true, MsgDecodedEnum.Request);

                                        // If the message after the value 6 request is not a
                                        // Specific_Request, subresult 2 keeps the partial pass set
                                        // above and no timing is mapped.
                                        if (Immediate1?.msgType == MsgType.Specific_Request)
                                        {
                                            QIMsgElement srqrp = ObjComm.objhelper.GetQIdecodedElement(Immediate1.iMsgElements, MsgDecodedEnum.Request);
                                            //Test data

                                            ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ,Immediate1.GlobalPktIndex,Immediate1.dStartTime,Immediate1.dStopTime);
                                            // Only a following value of 4 keeps the partial pass;
                                            // any other value turns it into invalid data.
                                            if (srqrp.DecodedVal == 4)
                                            {
                                                SRQ.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                                                SRQ.UpdateTestDesc("SRQ/rp is sent next immediate to SRQ/RCS packet");

                                            }
                                            else
                                            {
                                                SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                                SRQ.UpdateTestDesc("SRQ/rp is not sent next immediate to SRQ/RCS packet");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                        SRQ.UpdateTestDesc("SRQ/rcs is not sent next immediate to GRQ packet");
                                    }

                                }
                                else
                                {
                                    SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                    SRQ.UpdateTestDesc("Tester sent " + Immediate?.msgType.ToString() + " as next immediate to SRQ/en packet");
                                }
                                // Subresult 2 is added once here, whichever branch graded it.
                                qITest.AddTest(SRQ);
                                if(MathedSRQrsp!=null)
                                {
                                    // The response is looked up across the whole capture, not only
                                    // within the negotiation phase.
                                    var SRQResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, MathedSRQrsp, MsgDecodedEnum.COMPLIANCE_SUCCESS);
                                    // test data

                                    if (SRQResponse != null)
                                    {
                                        // ACK is partially passed, while NACK, BUSY or PRMNC fail.
                                        // Any other type leaves the result as constructed, though
                                        // the description and timing are still set.
                                        if (SRQResponse.msgType == MsgType.ACK)
                                            SRQRes.UpdateTestResult(TestResult.CPC_PARTIALLY_PASS);
                                        else if (SRQResponse.msgType == MsgType.NACK || SRQResponse.msgType == MsgType.BUSY || SRQResponse.msgType == MsgType.PRMNC)
                                            SRQRes.UpdateTestResult(TestResult.CPC_FAIL);
                                        SRQRes.UpdateTestDesc("Response for SRQ/rcs packet is " + SRQResponse.msgType);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(SRQRes,SRQResponse.GlobalPktIndex,SRQResponse.dStartTime,SRQResponse.dStopTime);
                                    }
                                    else
                                    {
                                        SRQRes.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                        SRQRes.UpdateTestDesc("No response was generated for SRQ/rcs packet, verify the setup and rerun");
                                    }

                                }
                                else
                                {
                                    // With no matched value 6 request, subresult 3 is graded
                                    // invalid data.
                                    SRQRes.UpdateTestDesc("Tester unable to send SRQ/rcs packet ,Verify the setup and rerun");
                                    SRQRes.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                }
                                qITest.AddTest(SRQRes);
                            }
                            else
                            {
                                // Without the value 4 request only subresult 2 is recorded, and
                                // subresult 3 is not added.
                                SRQ.UpdateTestDesc("Tester unable to send SRQ/RP packet, Verify the setup and rerun");
                                SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                                qITest.AddTest(SRQ);
                            }
                        }
                        else
                        {
                            // Without the General_Request neither the order nor the response is
                            // graded; only subresult 2 is recorded as invalid data.
                            SRQ.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                            SRQ.UpdateTestResult(TestResult.COMPLIANCE_INFO_INVALIDDATA);
                            qITest.AddTest(SRQ);
                        }
                       


                    }
                    else
                    {
                        // When the phase is not found, grading ends with subresult 1 as its only
                        // entry.
                        test.UpdateTestDesc("Could not find SRQ/rcs packet");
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
        /// with the prompts shown when it is or is not yet received. 1 is passed with the one-entry
        /// list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var Messages = new List<StatusMessageElement>();

            Messages.Add(new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.COMPLIANCE_SUCCESS,null));
            Messages.Last().strReceivedExpData = "Tester sent SRQ/RCS data packet.";
            Messages.Last().strNotreceivedExpData = "Tester yet to send SRQ/RCS data packet, please adjust the coil!";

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
