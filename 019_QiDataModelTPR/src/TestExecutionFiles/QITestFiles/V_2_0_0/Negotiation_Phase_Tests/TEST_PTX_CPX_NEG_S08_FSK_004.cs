/*
 * Drives and checks a negotiation-phase test where the tester follows its SRQ anchor with an extra
 * specific-request packet and the transmitter's answer is judged. ExecuteTestcase starts the
 * service and configures the run with the SRQ capability decode plus two appended bytes. It starts
 * binary messaging, waits on the status frames from AddStatusMsgs and saves the capture as a
 * validation helper. ValidateTest then gives the first saved helper to ValidateSubTest, which
 * records phase, packet and response sub-results on the test result object; without a prior
 * ExecuteTestcase the test is marked inconclusive.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Threading;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_FSK_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Always returns false; the capture saved into qIvalidationhelpers is what later
        /// validation uses. Stop_Service is called even when the test is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool PTX_AddAnalysis = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The decoder's list replaces this one, so the appended bytes follow the decoded
                // SRQ capability bytes.
                List<Byte> strAdditionalDecode = new List<byte>();
                strAdditionalDecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQCapability, -1);
                strAdditionalDecode.Add(3);
                strAdditionalDecode.Add(25);
                ObjComm.StartTestCase_V_1_3(16, CoilType.QiMagCoil1a, SectionID.Negotiation_Phase, false, true, strAdditionalDecode);

                // Must come before Start_Binary_Messages so the default binary message is removed
                // first; note the QiDual3CoilFlex coil type here against QiMagCoil1a elsewhere.
                ObjComm.Pol_UserInteractions(TestAction.Check_if_PT, CoilType.QiDual3CoilFlex, true, true); //to remove binary default message
                ObjComm.Pol_UserInteractions(TestAction.Start_Binary_Messages, CoilType.QiMagCoil1a, true, true);               //to start Stimulate Binary messageings

                // The outcome of the wait is not checked; the capture is saved regardless, and
                // gaps show up as inconclusive sub-results during validation.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx1, CoilType.QiMagCoil1a));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return PTX_AddAnalysis;
        }

        /// <summary>
        /// Only the first helper is validated; an empty list marks the whole test
        /// InconclusiveWithERR.
        /// </summary>
        public override bool ValidateTest()
        {
            bool PTX_AddAnalysis = false;
            //----- Mapping----
            if (qIvalidationhelpers.Count > 0)
            {
                PTX_AddAnalysis = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies the object's own current result again once the sub-results are in place.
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
        /// Records up to three sub-results in order: the negotiation phase, the packet right after
        /// the SRQ anchor, and the response to that packet. Each missing step records
        /// InconclusiveWithERR and stops deeper checks; exceptions are only logged, keeping
        /// whatever entries were already added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool PTX_AddAnalysis = false;
            try
            {
                QITestResult NegoPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult SRQ_FSK = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/FSK packet", 2);
                QITestResult VerifyResp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/FSK packet", 3);

                // Every later lookup searches this phase's messages, except the response lookup.
                QIPhaseControl NGPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.Decoded_SpecificRequest);

                if (NGPhase != null)
                {
                    NegoPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegoPhase, true);
                    // The anchor is a Specific_Request whose decoded type request is 2.
                    QIMsg SrqRev = ObjComm.objhelper.GetExpectedQIMessage(NGPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Decoded_Type_Request, 2);
                    if (SrqRev != null)
                    {
                        QIMsg SRQ = ObjComm.objhelper.GetImmediateQImsg(NGPhase.qIMsgs, SrqRev, true, MsgDecodedEnum.Decoded_Type_Request);
                        // A null SRQ reaches the else branch, where SRQ?.msgType adds empty text
                        // to the description.
                        if (SRQ != null && SRQ.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement SRQ_Element = ObjComm.objhelper.GetQIdecodedElement(SRQ.iMsgElements, MsgDecodedEnum.Decoded_Type_Request);
                            // Only a following packet whose decoded request type is 3 has its
                            // fields verified; other values mark SRQ_FSK inconclusive.
                            if (SRQ_Element.DecodedVal == 3)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQ_FSK, SRQ, 3, -1, 3, 0, 1);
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
                        if (SRQ != null)
                        {
                            // Searches the full capture for the reply, whether or not the
                            // following packet passed the checks above.
                            QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ);

                            if (Response != null)
                            {
                                // NAK passes; EPT_sr, EPT_id and BSUT_Entered_Calibration fail;
                                // other types only get a description and timing.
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
                        // Both entries are added even if VerifyResp was never updated.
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
                    // Only NegoPhase is recorded when the phase is missing.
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
        /// Frames for waitforvalidMsgs: BPP_lr signals negotiation entry, then Specific_Request
        /// signals the tester's SRQ, each with text for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgLst = new List<StatusMessageElement>();
            StatusMessageElement Frame_1 = new StatusMessageElement(MsgType.BPP_lr, false, 1);
            Frame_1.strReceivedExpData ="BSUT entered into Negotiation Phase.";
            Frame_1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            StsMsgLst.Add(Frame_1);
            StatusMessageElement Frame_2 = new StatusMessageElement(MsgType.Specific_Request, false, 2);
            Frame_2.strReceivedExpData = "Tester sent SRQ data packet.";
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
