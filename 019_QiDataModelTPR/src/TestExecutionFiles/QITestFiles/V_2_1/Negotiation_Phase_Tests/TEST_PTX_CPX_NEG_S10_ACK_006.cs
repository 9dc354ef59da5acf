/*
 * Runs a negotiation-phase test on how the base station under test responds to the tester's SRQ/en
 * packet. ExecuteTestcase starts the service and, for a selected test case, runs the capture and
 * stores the messages as one QIvalidationhelper. ValidateTest passes that helper to
 * ValidateSubTest, which selects a negotiation phase, verifies the last SRQ/pch packet (packet
 * number 7) with the arguments 7 and 5, and checks that the last SRQ/en packet (packet number 0)
 * is answered with a NAK. Each step records a numbered QITestResult, and the first missing step
 * ends validation with an Indeterminate entry.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S10_ACK_006: TCExecutionAbstract
    {
        /// <summary>
        /// Performs no checks before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }

        /// <summary>
        /// Always returns true, so this check never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
           
                return true;
            
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            
            // Start and stop bracket the selection check, so the service runs and stops even when
            // nothing is captured.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(50, CoilType.PrimaryCoil, SectionID.S09);

                ObjComm.Pol_UserInteractions(TestAction.PowerUpBSUT, CoilType.NTC);
                ObjComm.Pol_UserInteractions(TestAction.Rest_BSUT, CoilType.PrimaryCoil);
                // Waits with the one-minute delay from QITimingParameters and the SRQ/en status
                // message. The wait's result is not checked before the messages are read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PrimaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            // Empty when the test case was not selected, since nothing is added in ExecuteTestcase
            // then.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own TestResult back in once ValidateSubTest has
                // filled in its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Indeterminate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                
                // Subtests are numbered 2 to 4 by the second constructor argument.
                QITestResult NEGOTIATION_PHASE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 2);
                QITestResult SRQ_packet_Verify = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/pch data packet", 3);
                QITestResult SRQ_PACKET_EN = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify SRQ/en data packet and its response", 4);

                QIPhaseControl lPhase = null;
                // When a power transfer phase is present, the negotiation phase preceding its
                // index is chosen. Otherwise it searches for a negotiation phase with a packet-0
                // specific request, flag true first and then flag false.
                QIPhaseControl NPhase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (NPhase1 != null)
                { lPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, NPhase1.index); }
                else
                {
                    QIPhaseControl NPhase2 = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase,
               MsgType.Specific_Request, 0, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD, true);
                    // When the flag-true search succeeds, it is run again with the same arguments
                    // to set lPhase.
                    if (NPhase2 != null)
                    {
                        lPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase,
               MsgType.Specific_Request, 0, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD, true);
                    }
                    else
                    {
                        lPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase,
               MsgType.Specific_Request, 0, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD, false);
                    }
                }
                if (lPhase != null)
                {
                    NEGOTIATION_PHASE.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NEGOTIATION_PHASE);
                    // Picks the last specific request with packet number 7, titled SRQ/pch in the
                    // results.
                    QIMsg msg = ObjComm.objhelper.GetExpectedLastQIMessage(lPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD, 7);
                    if (msg != null)
                    {
                        
                        // The arguments 7 and 5 go to VerifySpecificRequest_V2_1, which records
                        // its outcome in SRQ_packet_Verify.
                        ObjComm.objhelper.VerifySpecificRequest_V2_1(SRQ_packet_Verify, msg, 7, 5);
                        qITest.AddTest(SRQ_packet_Verify);
                        // The last packet-0 specific request stands for SRQ/en, and its response
                        // is looked for only inside lPhase.
                        QIMsg LastSRQ = ObjComm.objhelper.GetExpectedLastQIMessage(lPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MSG_PACKET_NUMBER_STANDARD, 0);
                        if (LastSRQ != null)
                        {
                            QIMsg ResponseBSUT = ObjComm.objhelper.GetQImessageResponse(lPhase.qIMsgs, LastSRQ, MsgDecodedEnum.MSG_PT_IDENTIFICATION_RESPONSE);
                            if (ResponseBSUT != null)
                            {
                                // A NAK is the only passing response; any other type fails and is
                                // named in the description.
                                if (ResponseBSUT.msgType==MsgType.NAK)
                                {
                                    SRQ_PACKET_EN.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                { SRQ_PACKET_EN.UpdateTestResult(TestResult.FAIL); }
                                // The result is linked to the response packet's index and timing
                                // only when a response was found.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ_PACKET_EN, ResponseBSUT.GlobalPktIndex, ResponseBSUT.dStartTime, ResponseBSUT.dStopTime);
                                SRQ_PACKET_EN.UpdateTestDesc(string.Format("Response obtained for SRQen data packet is {0}",ResponseBSUT.msgType));
                               

                            }
                            else
                            {
                                SRQ_PACKET_EN.UpdateTestResult(TestResult.Indeterminate);
                               SRQ_PACKET_EN.UpdateTestDesc("No response obtained for SRQ/en data packet");
                            }

                            qITest.AddTest(SRQ_PACKET_EN);
                        }

                        else
                        {
                           SRQ_PACKET_EN.UpdateTestResult(TestResult.Indeterminate);
                            SRQ_PACKET_EN.UpdateTestDesc("Tester failed to send SRQ/en data packet");
                            qITest.AddTest(SRQ_PACKET_EN);
                        }
                    }
                    else
                    {
                        SRQ_packet_Verify.UpdateTestResult(TestResult.Indeterminate);
                        SRQ_packet_Verify.UpdateTestDesc("Tester failed to send SRQ/pch data packet");
                        qITest.AddTest(SRQ_packet_Verify);
                    }

                }
                else
                {
                   // No negotiation phase was found, so only this Indeterminate entry is recorded.
                   NEGOTIATION_PHASE.UpdateTestResult(TestResult.Indeterminate);
                    NEGOTIATION_PHASE.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(NEGOTIATION_PHASE);
                }



            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID and nothing else is added. Entries
                // recorded before the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ex.ToString());

            }

            return result;
        }
        /// <summary>
        /// Creates the one-element status message for the wait in ExecuteTestcase. It names SRQ_EN
        /// with the PT identification response decode and gives the operator texts for sent and not
        /// yet sent.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement statusMessageIDENT = new StatusMessageElement(MsgType.SRQ_EN, false, 1, MsgDecodedEnum.MSG_PT_IDENTIFICATION_RESPONSE);
            statusMessageIDENT.strReceivedExpData = "Tester sent SRQ/en data packet.";
            statusMessageIDENT.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            msgs.Add(statusMessageIDENT);
            StatusMessage statusMessage = new StatusMessage(msgs, 1);
            return statusMessage;
        }
    }
}
