/*
 * Runs and scores a transmitter negotiation-phase test in which the tester inserts an extra
 * specific-request packet and the transmitter's reply is checked. ExecuteTestcase starts the
 * service and configures the test with the decoded SRQ capability bytes plus two appended bytes.
 * It then starts binary messaging, waits on the frames from AddStatusMsgs and stores the capture
 * in one validation helper. ValidateTest later passes the first stored helper to ValidateSubTest,
 * which adds phase, packet and response sub-results to the test result, so ExecuteTestcase must
 * run first.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Threading;
using AppFrameWork;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_FSK_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns false on every path; its real output is the helper added to qIvalidationhelpers.
        /// Stop_Service runs whether or not the test is selected, so start and stop stay paired.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool PTX_AddAnalysis = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The empty list is replaced on the next line, so the two added bytes land after
                // the decoded SRQ capability bytes.
                List<Byte> strAdditionalDecode = new List<byte>();
                strAdditionalDecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQCapability, -1);
                strAdditionalDecode.Add(3);
                strAdditionalDecode.Add(17);
                ObjComm.StartTestCase_V_1_3(16, CoilType.QiMagCoil1a, SectionID.Negotiation_Phase, false, true, strAdditionalDecode);
                // This runs before Start_Binary_Messages so the default binary message is cleared
                // first; it passes QiDual3CoilFlex while the rest of the test uses QiMagCoil1a.
                ObjComm.Pol_UserInteractions(TestAction.Check_if_PT,CoilType.QiDual3CoilFlex, true, true); //to remove binary default message
                ObjComm.Pol_UserInteractions(TestAction.Start_Binary_Messages, CoilType.QiMagCoil1a, true, true);               //to start Stimulate Binary messageings
                // Nothing here checks how the wait ended, so the capture is stored even if not
                // every frame was seen, and ValidateSubTest reports what is missing.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per run; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx1, CoilType.QiMagCoil1a));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return PTX_AddAnalysis;
        }

        /// <summary>
        /// With no captured helper the whole test becomes InconclusiveWithERR with a rerun hint
        /// instead of being validated.
        /// </summary>
        public override bool ValidateTest()
        {
            bool PTX_AddAnalysis = false;
            //----- Mapping----
            if (qIvalidationhelpers.Count > 0)
            {
                PTX_AddAnalysis = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current result after ValidateSubTest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.InconclusiveWithERR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return PTX_AddAnalysis;
        }

        /// <summary>
        /// Adds sub-results step by step: the negotiation phase, the packet that follows the SRQ
        /// anchor, and the transmitter's response to it. A missing step adds an InconclusiveWithERR
        /// entry and skips the deeper checks; any exception is logged, leaving only the entries
        /// already added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool PTX_AddAnalysis = false;
            try
            {
                QITestResult NegoPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult SRQ_FSK = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/FSK packet", 2);
                QITestResult VerifyResp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/FSK packet", 3);
                
                QIPhaseControl NGPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.Decoded_SpecificRequest);

                if (NGPhase != null)
                {
                    NegoPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegoPhase, true);
                    // Anchor packet: a Specific_Request whose decoded type request is 2, searched
                    // only within the found phase.
                    QIMsg SrqRev = ObjComm.objhelper.GetExpectedQIMessage(NGPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Decoded_Type_Request, 2);
                    if (SrqRev != null)
                    {
                        QIMsg SRQ = ObjComm.objhelper.GetImmediateQImsg(NGPhase.qIMsgs, SrqRev, true, MsgDecodedEnum.Decoded_Type_Request);
                        // If no packet follows the anchor, SRQ is null and SRQ?.msgType gives
                        // null, which joins the text below as empty.
                        if (SRQ != null && SRQ.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement SRQ_Element = ObjComm.objhelper.GetQIdecodedElement(SRQ.iMsgElements, MsgDecodedEnum.Decoded_Type_Request);
                            // The following packet's decoded request type must equal 3 before its
                            // fields are verified.
                            if (SRQ_Element.DecodedVal == 3)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQ_FSK, SRQ, 3, -1, 2, 0, 1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ_FSK, SRQ.GlobalPktIndex, SRQ.dStartTime, SRQ.dStopTime);
                            }
                            else
                            {
                                SRQ_FSK.UpdateTestResult(TestResult.InconclusiveWithERR);
                                SRQ_FSK.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            SRQ_FSK.UpdateTestResult(TestResult.InconclusiveWithERR);
                            SRQ_FSK.UpdateTestDesc("Tester sent " + SRQ?.msgType.ToString() + " as next immediate packet to SRQ/rpr packet");
                        }
                        // The response is looked up whenever a following packet exists, even if it
                        // failed the checks above, and the search covers the whole capture, not
                        // just the phase.
                        if (SRQ != null)
                        {
                            QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ);
                            if (Response != null)
                            {
                                // NAK passes and EPT_sr, EPT_id or BSUT_Entered_Calibration fail;
                                // any other type sets only the description and timing, leaving the
                                // result unchanged.
                                if (Response.msgType == MsgType.NAK)
                                    VerifyResp.UpdateTestResult(TestResult.PASS);
                                else if (Response.msgType == MsgType.EPT_sr || Response.msgType == MsgType.EPT_id || Response.msgType == MsgType.BSUT_Entered_Calibration)
                                    VerifyResp.UpdateTestResult(TestResult.FAIL);
                                VerifyResp.UpdateTestDesc("Response for SRQ/FSK packet is " + Response.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyResp, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                            }

                            else
                            {
                                VerifyResp.UpdateTestResult(TestResult.InconclusiveWithERR);
                                VerifyResp.UpdateTestDesc("No response was generated for SRQ/FSK packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            SRQ_FSK.UpdateTestDesc("Tester unable to send SRQ/FSK packet ,Verify the setup and rerun");
                            SRQ_FSK.UpdateTestResult(TestResult.InconclusiveWithERR);
                        }
                        // Both entries are added under a found anchor even when VerifyResp was
                        // never updated.
                        qITest.AddTest(SRQ_FSK, true);
                        qITest.AddTest(VerifyResp, true);
                    }
                    else
                    {
                        SRQ_FSK.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        SRQ_FSK.UpdateTestResult(TestResult.InconclusiveWithERR);
                        qITest.AddTest(SRQ_FSK, true);
                    }
                }
                else
                {
                    // Without the phase only NegoPhase is added; the other two entries are
                    // dropped.
                    NegoPhase.UpdateTestDesc("Tester unable to send SRQ/FSK data packet, Verify the setup and rerun");
                    NegoPhase.UpdateTestResult(TestResult.InconclusiveWithERR);
                    qITest.AddTest(NegoPhase, true);
                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return PTX_AddAnalysis;
        }
        /// <summary>
        /// Frames for waitforvalidMsgs: BPP_lr for entering negotiation, then Specific_Request for
        /// the tester's SRQ, each with text for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgLst = new List<StatusMessageElement>();
            StatusMessageElement Frame_1 = new StatusMessageElement(MsgType.BPP_lr, false, 1);
            Frame_1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            Frame_1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            StsMsgLst.Add(Frame_1);
            StatusMessageElement Frame_2 = new StatusMessageElement(MsgType.Specific_Request, false, 2);
            Frame_2.strReceivedExpData ="Tester sent SRQ data packet.";
            Frame_2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            StsMsgLst.Add(Frame_2);
            return new StatusMessage(StsMsgLst, 2);
        }

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
