/*
 * Runs a negotiation-phase check that injects a WPID/hi request-ack packet and grades how the
 * transmitter responds, with no eSDF support check before starting. ExecuteTestcase starts the
 * tester with a sequence built from the WPID/hi request-ack entry plus five extra bytes. It then
 * waits for a new, centred coil and for the expected message, and stores the capture in the
 * inherited qIvalidationhelpers list. ValidateTest passes the first capture to ValidateSubTest,
 * which adds up to three numbered sub-results: the phase holding the packet, the packet's position
 * and values, and the type of the response. Validation reads only what execution stored, so the
 * calls must run in that order.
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
    /// Test-case runner whose ExecuteTestcase fills the inherited qIvalidationhelpers list that
    /// ValidateTest later reads.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_WID_005 : TCExecutionAbstract
    {
        bool isWPIDsupp = false;
        /// <summary>
        /// Returns false on every path. Results go through testCase.TestResultObject and the stored
        /// capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool functionStatus = false;
            // The service is started for the test id before the selection check, and Stop_Service
            // runs on both paths.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case captures nothing, so ValidateTest finds an empty list.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> sequence = new List<byte>();
                // The list returned for the WPID/hi request-ack entry is extended with five fixed
                // bytes and sent to the tester as its sequence.
                sequence = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Negotiation_WPID_hi_Req_Ack);
                sequence.Add(79);
                sequence.Add(114);
                sequence.Add(92);
                sequence.Add(213);
                sequence.Add(0xd2);

                // Starts the listed generic tester command on the SPP coil, in the WPID test
                // section, with the sequence above.
                ObjComm.StartTestCase_V_1_3((int)QI_Protocol_Default_Commands.P_1_3p4p5_Generic_Test.P_1_3p4p5_Start_Gen_Waiting_PwrTx_ID, CoilType.SPPCOIL, SectionID.PTX_CPX_NEG8_WPID_Tests, false, true, sequence);
                // The operator steps run in order, new coil and then centring, before the message
                // wait.
                ObjComm.Pol_UserInteractions(TestAction.WaitForNewCoil, CoilType.SPPCOIL);
                ObjComm.Pol_UserInteractions(TestAction.WaitForCoilCentered, CoilType.SPPCOIL);
                // Waits for the messages described by AddStatusMsgs, counting from
                // ObjComm.iFWmsupdateCount, while showing their status texts.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated messages as a single helper. Only entry 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SPPCOIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return functionStatus;
        }

        /// <summary>
        /// Grades the first capture when there is one. If there is none, the case becomes FAIL
        /// unless it is already NOT_EXECUTED. Returns what ValidateSubTest returns, which is false
        /// on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool functionStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                functionStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the test object's current result after the sub-results have been
                // added.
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
        /// so one, two or three entries appear. Exceptions are logged and swallowed, and the
        /// entries added before the throw remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionStatus = false;
            try
            {
                QITestResult negotiationphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult sentWPIDHI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted WPID/hi packet", 2);
                QITestResult responeWPIDHI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of WPID/hi packet", 3);
                // Finds the negotiation phase that contains a WPID/hi request-ack message with the
                // given ProprietaryID. Null means the injected packet never appeared in such a
                // phase.
                var Negphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(
                     qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Negotiation_WPID_hi_Req_Ack, 0x4f725c, MsgDecodedEnum.ProprietaryID, false);
                if (Negphase != null)
                {
                    negotiationphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negotiationphase);
                    QIMsg ExpectedSRQIDT = null, ExpectedWPIDHIMsg = null;
                    // The Power_TX_ID ID request in the phase is the anchor, and the packet under
                    // test must come immediately after it.
                    ExpectedSRQIDT = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.ID_Request, MsgDecodedEnum.Power_TX_ID, 2);
                    if (ExpectedSRQIDT != null)
                    {
                        QIMsg SRQIDT = ObjComm.objhelper.GetImmediateQImsg(Negphase.qIMsgs, ExpectedSRQIDT, true, MsgDecodedEnum.Power_TX_ID);
                        // When no next message exists, this is false, and the else branch then
                        // names no sent packet.
                        if (SRQIDT?.msgType == MsgType.Negotiation_WPID_hi_Req_Ack)
                        {
                            // Only here is ExpectedWPIDHIMsg set, and that gates the response
                            // lookup below.
                            ExpectedWPIDHIMsg = SRQIDT;
                            var TesterWPIDValue = ObjComm.objhelper.GetQIdecodedElement(ExpectedWPIDHIMsg.iMsgElements, MsgDecodedEnum.ProprietaryID);
                            var WPIDCRCValue = ObjComm.objhelper.GetQIdecodedElement(ExpectedWPIDHIMsg.iMsgElements, MsgDecodedEnum.CRC);
                            // PASS needs both the decoded identifier and the CRC to equal their
                            // fixed values. Either branch logs the observed hex values and the
                            // start time in milliseconds.
                            if (TesterWPIDValue.ParamValue == 5206620 && WPIDCRCValue.ParamValue == 54738)//4F 72 5C D5 D2
                            {
                                sentWPIDHI.UpdateTestResult(TestResult.PASS);
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/hi data packet is " + "0x" + TesterWPIDValue.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(ExpectedWPIDHIMsg.dStartTime, Units.MiliSeconds));
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/hi packet With CRC value " + "0x" + WPIDCRCValue.ParamValue.ToString("X"));
                            }
                            else
                            {
                                sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/hi data packet is " + "0x" + TesterWPIDValue.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(ExpectedWPIDHIMsg.dStartTime, Units.MiliSeconds));
                                sentWPIDHI.UpdateTestDesc("Tester sent WPID/hi packet With CRC value " + "0x" + WPIDCRCValue.ParamValue.ToString("X"));
                            }
                            // Logged on both value paths, since the position check has already
                            // passed. The packet's index and timing are then tied to this
                            // sub-result.
                            sentWPIDHI.UpdateTestDesc("WPID/hi is sent next immediate to SRQ/rpr packet");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(sentWPIDHI, ExpectedWPIDHIMsg.GlobalPktIndex, ExpectedWPIDHIMsg.dStartTime, ExpectedWPIDHIMsg.dStopTime);
                        }
                        else
                        {
                            sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                            sentWPIDHI.UpdateTestDesc("WPID/hi is not sent next immediate to SRQ/rpr packet");
                            if (SRQIDT != null)
                                sentWPIDHI.UpdateTestDesc("Tester sent " + SRQIDT.msgType.ToString() + " as next immediate to SRQ/rpr packet");
                        }
                        // The position and value sub-result is added whether it passed or failed.
                        qITest.AddTest(sentWPIDHI);
                        if (ExpectedWPIDHIMsg != null)
                        {
                            // The response is searched in the whole capture, relative to the
                            // WPID/hi packet.
                            QIMsg ResponseMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ExpectedWPIDHIMsg);
                            if (ResponseMsg != null)
                            {
                                // A user-select WPID/hi acknowledgement passes. Identification,
                                // capability or a WPID/lo acknowledgement gives INCOMPLETE. Other
                                // types keep the constructed result, but their type and timing are
                                // still recorded.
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
                                responeWPIDHI.UpdateTestDesc("Response for WPID/hi packet is " + ResponseMsg.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(responeWPIDHI, ResponseMsg.GlobalPktIndex, ResponseMsg.dStartTime, ResponseMsg.dStopTime);
                            }
                            else
                            {
                                // Getting no response is a FAIL.
                                responeWPIDHI.UpdateTestResult(TestResult.FAIL);
                                responeWPIDHI.UpdateTestDesc("No response was generated for WPID/hi packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // No packet of the right type followed the ID request, so the response
                            // check fails outright.
                            responeWPIDHI.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                            responeWPIDHI.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(responeWPIDHI);
                    }
                    else
                    {
                        // Without the anchor ID request, only the phase result and this FAIL are
                        // added, and responeWPIDHI is never added.
                        sentWPIDHI.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(sentWPIDHI);
                    }
                }
                else
                {
                    // When the phase is missing, only this FAIL sub-result reaches qITest.
                    negotiationphase.UpdateTestDesc("Could not find WPID/hi packet");
                    negotiationphase.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(negotiationphase);
                }
            }
            catch (Exception ex)
            {
                // Writes the exception text under the test id to the debug logger.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FAIL, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }

            return functionStatus;
        }
        /// <summary>
        /// Builds the StatusMessage that waitforvalidMsgs uses: one expected WPID/hi request-ack
        /// element, with the operator texts for received and not yet received.
        /// </summary>
        public QiDataModelTPR.StatusMessage AddStatusMsgs()
        {
            // At present only for user reference
            List<StatusMessageElement> lststatus = new List<StatusMessageElement>();
            StatusMessageElement statusExpMsg1 = new StatusMessageElement(MsgType.Negotiation_WPID_hi_Req_Ack, false, 1, MsgDecodedEnum.PowerTx_Message, null);
            statusExpMsg1.strReceivedExpData = "Tester sent WPID/hi data packet.";
            statusExpMsg1.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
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
