/*
 * Runs a negotiation-phase check that injects a hi/lo request-ack packet, labelled WPID/lo in its
 * results, and grades the transmitter's response, with no eSDF support check first.
 * ExecuteTestcase starts the tester with a sequence built from the hi/lo request-ack entry plus
 * five extra bytes. It waits for a new, centred coil and for the expected message, then stores the
 * capture in the inherited qIvalidationhelpers list. ValidateTest passes the first capture to
 * ValidateSubTest, which adds up to three numbered sub-results: the phase holding the packet, its
 * position after the ID request with its values, and the response type. Validation depends on what
 * execution stored, so the order of calls matters.
 */
using AppFrameWork;
using PelvoTec;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using static AppFrameWork.Host;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Test-case runner; ExecuteTestcase must fill qIvalidationhelpers before ValidateTest can
    /// grade anything.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_WID_006 : TCExecutionAbstract
    {
        bool isWPIDsupp = false;
        /// <summary>
        /// Returns false on every path. Outcomes go to testCase.TestResultObject and the stored
        /// capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool functionStatus = false;
            // Start_Service runs before the selection check, and Stop_Service runs whether or not
            // the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case stores no capture, which leaves ValidateTest with an empty list.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> sequence = new List<byte>();
                // The hi/lo request-ack entry's bytes are extended with five fixed bytes, and the
                // result is sent to the tester as its sequence.
                sequence = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Negotiation_WPID_hi_lo_Req_Ack);
                sequence.Add(79);
                sequence.Add(114);
                sequence.Add(92);
                sequence.Add(213);
                sequence.Add(0xd2);

                // Starts the listed generic tester command on the SPP coil, in the WPID section,
                // with that sequence.
                ObjComm.StartTestCase_V_1_3((int)QI_Protocol_Default_Commands.P_1_3p4p5_Generic_Test.P_1_3p4p5_Start_Gen_Waiting_PwrTx_ID, CoilType.SPPCOIL, SectionID.PTX_CPX_NEG8_WPID_Tests, false, true, sequence);
                // Operator steps in order: a new coil, then centring, and only then the message
                // wait.
                ObjComm.Pol_UserInteractions(TestAction.WaitForNewCoil, CoilType.SPPCOIL);
                ObjComm.Pol_UserInteractions(TestAction.WaitForCoilCentered, CoilType.SPPCOIL);
                // Waits for the messages AddStatusMsgs lists, counting from
                // ObjComm.iFWmsupdateCount, while showing their status texts.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated messages as one helper. ValidateTest grades only entry 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SPPCOIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return functionStatus;
        }

        /// <summary>
        /// Grades the first capture if there is one. Otherwise the case becomes FAIL unless it is
        /// already NOT_EXECUTED. The return value stays false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool functionStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                functionStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the test object's current result after ValidateSubTest has added the
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
            {
                // Nothing was captured, so the case fails with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return functionStatus;
        }

        /// <summary>
        /// Adds sub-results 1 to 3 to qITest in order. An earlier failure stops the later checks,
        /// giving one, two or three entries. Exceptions are logged and swallowed, and earlier
        /// entries remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionStatus = false;
            try
            {
                QITestResult negotiationphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult sentWPIDHI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted WPID/lo packet", 2);
                QITestResult responeWPIDHI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of WPID/lo packet", 3);
                // Finds the negotiation phase holding a hi/lo request-ack message with the given
                // ProprietaryID. Null means the injected packet never appeared there.
                var Negphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(
                     qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Negotiation_WPID_hi_lo_Req_Ack, 0x4f725c, MsgDecodedEnum.ProprietaryID, false);
                if (Negphase != null)
                {
                    negotiationphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negotiationphase);
                    QIMsg ExpectedSRQIDT = null, ExpectedWPIDHIMsg = null;
                    // The Power_TX_ID ID request is the anchor, and the packet under test must be
                    // the message right after it.
                    ExpectedSRQIDT = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.ID_Request, MsgDecodedEnum.Power_TX_ID, 2);
                    if (ExpectedSRQIDT != null)
                    {
                        QIMsg SRQIDT = ObjComm.objhelper.GetImmediateQImsg(Negphase.qIMsgs, ExpectedSRQIDT, true, MsgDecodedEnum.Power_TX_ID);
                        // A missing next message makes this false, and the else branch then names
                        // no sent packet.
                        if (SRQIDT?.msgType == MsgType.Negotiation_WPID_hi_lo_Req_Ack)
                        {
                            // ExpectedWPIDHIMsg is set only on this path, and that gates the
                            // response lookup further down.
                            ExpectedWPIDHIMsg = SRQIDT;
                            var TesterWPIDValue = ObjComm.objhelper.GetQIdecodedElement(ExpectedWPIDHIMsg.iMsgElements, MsgDecodedEnum.ProprietaryID);
                            var WPIDCRCValue = ObjComm.objhelper.GetQIdecodedElement(ExpectedWPIDHIMsg.iMsgElements, MsgDecodedEnum.CRC);
                            // PASS needs the decoded identifier and CRC to equal both fixed
                            // values. Either branch logs the observed hex values and the start
                            // time in milliseconds.
                            if (TesterWPIDValue.ParamValue == 5206620 && WPIDCRCValue.ParamValue == 54738)//4F725CD5D2
                            {
                                sentWPIDHI.UpdateTestResult(TestResult.PASS);
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/lo data packet is " + "0x" + TesterWPIDValue.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(ExpectedWPIDHIMsg.dStartTime, Units.MiliSeconds));
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/lo packet With CRC value " + "0x" + WPIDCRCValue.ParamValue.ToString("X"));
                            }
                            else
                            {
                                sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/lo data packet is " + "0x" + TesterWPIDValue.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(ExpectedWPIDHIMsg.dStartTime, Units.MiliSeconds));
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/lo packet With CRC value " + "0x" + WPIDCRCValue.ParamValue.ToString("X"));
                            }
                            // Ties the packet's index and timing to this sub-result, then notes
                            // that the position check passed.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(sentWPIDHI, ExpectedWPIDHIMsg.GlobalPktIndex, ExpectedWPIDHIMsg.dStartTime, ExpectedWPIDHIMsg.dStopTime);
                            sentWPIDHI.UpdateTestDesc("WPID/lo is sent next immediate to SRQ/rpr packet");
                        }
                        else
                        {
                            sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                            sentWPIDHI.UpdateTestDesc("WPID/lo is not sent next immediate to SRQ/rpr packet");
                            if (SRQIDT != null)
                                sentWPIDHI.UpdateTestDesc("Tester sent " + SRQIDT.msgType.ToString() + " as next immediate to SRQ/rpr packet");
                        }
                        // The position and value sub-result is added regardless of its outcome.
                        qITest.AddTest(sentWPIDHI);
                        if (ExpectedWPIDHIMsg != null)
                        {
                            // Searches the whole capture, not just the phase, for the response to
                            // the injected packet.
                            QIMsg ResponseMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ExpectedWPIDHIMsg);
                            if (ResponseMsg != null)
                            {
                                // A user-select WPID/hi acknowledgement passes. Identification,
                                // capability or a WPID/lo acknowledgement gives INCOMPLETE. Any
                                // other type keeps the constructed result, but its type and timing
                                // are still logged.
                                switch (ResponseMsg.msgType)
                                {
                                    case MsgType.Negotiation_User_Select_Req_Chg_WPID_hi_WAck:
                                        responeWPIDHI.UpdateTestResult(TestResult.PASS);
                                        break;
                                    case MsgType.Power_Transmitter_Identification:
                                    case MsgType.Power_Transmitter_Capability:
                                    case MsgType.Negotiation_User_Select_Req_Chg_WPID_lo_WAck:
                                        responeWPIDHI.UpdateTestResult(TestResult.INCOMPLETE);
                                        break;
                                }
                                responeWPIDHI.UpdateTestDesc("Response for WPID/lo packet is " + ResponseMsg.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(responeWPIDHI, ResponseMsg.GlobalPktIndex, ResponseMsg.dStartTime, ResponseMsg.dStopTime);
                            }
                            else
                            {
                                // Getting no response at all is a FAIL.
                                responeWPIDHI.UpdateTestResult(TestResult.FAIL);
                                responeWPIDHI.UpdateTestDesc("No response was generated for WPID/lo packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // No packet of the right type followed the ID request, so the response
                            // check fails without a lookup.
                            responeWPIDHI.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                            responeWPIDHI.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(responeWPIDHI);
                    }
                    else
                    {
                        // Without the anchor, responeWPIDHI is never added and only this FAIL
                        // follows the phase result.
                        sentWPIDHI.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(sentWPIDHI);
                    }
                }
                else
                {
                    // When the phase is missing, only this FAIL sub-result is added.
                    negotiationphase.UpdateTestDesc("Could not find WPID/lo packet");
                    negotiationphase.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(negotiationphase);
                }
            }
            catch (Exception ex)
            {
                // Writes the exception text, prefixed by the test id, to the debug logger.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FAIL, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }

            return functionStatus;
        }
        /// <summary>
        /// Builds the StatusMessage for waitforvalidMsgs: one expected hi/lo request-ack element,
        /// with the operator texts for received and not yet received.
        /// </summary>
        public QiDataModelTPR.StatusMessage AddStatusMsgs()
        {
            // At present only for user reference
            List<StatusMessageElement> lststatus = new List<StatusMessageElement>();
            StatusMessageElement statusExpMsg1 = new StatusMessageElement(MsgType.Negotiation_WPID_hi_lo_Req_Ack, false, 1, MsgDecodedEnum.PowerTx_Message, null);
            statusExpMsg1.strReceivedExpData = "Tester sent WPID/lo data packet.";
            statusExpMsg1.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            lststatus.Add(statusExpMsg1);

            // Prepare status message with the above list status of expected messages
            StatusMessage statusMsgWPIDRcvd = new StatusMessage(lststatus, 1);
            return statusMsgWPIDRcvd;
        }

        /// <summary>
        /// No work before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without any checks.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
