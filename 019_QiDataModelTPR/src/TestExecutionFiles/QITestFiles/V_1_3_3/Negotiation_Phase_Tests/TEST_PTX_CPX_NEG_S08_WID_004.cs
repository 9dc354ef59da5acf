/*
 * Runs one negotiation-phase check on a power transmitter and grades the messages captured during
 * it. ExecuteTestcase first reads the WPID_SUPP flag from the eSDF configuration. When that flag
 * is false, the case is marked NOT_EXECUTED and nothing is captured. Otherwise it starts the
 * tester with a sequence that carries five extra bytes, waits for the operator to fit and centre a
 * new coil, waits for the expected message, and stores the captured messages in the inherited
 * qIvalidationhelpers list. ValidateTest then hands the first stored capture to ValidateSubTest,
 * which adds up to three numbered sub-results: the phase was found, the packet followed the ID
 * request with the expected values, and the transmitter's response.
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
    /// Test-case runner for this check. ExecuteTestcase must run before ValidateTest, because
    /// validation reads only what ExecuteTestcase put into qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_WID_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Set from the eSDF at the start of each ExecuteTestcase call. False skips the whole
        /// capture and leaves the case NOT_EXECUTED.
        /// </summary>
        bool isWPIDsupp = false;
        /// <summary>
        /// Returns false on every path. The outcome is reported only through
        /// testCase.TestResultObject and the stored capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool functionStatus = false;
            // To get the testcase status of eSDF
            isWPIDsupp = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.WPID_SUPP);
            // Without WPID support, the else branch records NOT_EXECUTED. ValidateTest checks for
            // that value, so an empty capture list is not then turned into FAIL.
            if (isWPIDsupp)
            {
                // Start_Service and Stop_Service bracket the run for this test id. Stop_Service is
                // reached whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId);
                // An unselected case starts and stops the service but captures nothing, so
                // qIvalidationhelpers stays empty for ValidateTest.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> sequence = new List<byte>();
                    // The list that EnumDecodeV_1_3 returns for the hi/lo request-ack entry is
                    // extended below with five fixed bytes. The whole list is then passed as the
                    // last argument to StartTestCase_V_1_3.
                    sequence = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Negotiation_WPID_hi_lo_Req_Ack);
                    sequence.Add(236);
                    sequence.Add(167);
                    sequence.Add(50);
                    sequence.Add(118);
                    sequence.Add(0xa4);

                    // Starts the listed generic tester command on the SPP coil, in the WPID test
                    // section, with the sequence built above.
                    ObjComm.StartTestCase_V_1_3((int)QI_Protocol_Default_Commands.P_1_3p4p5_Generic_Test.P_1_3p4p5_Start_Waiting_FSK_Wait_and_Accept_SRQ, CoilType.SPPCOIL, SectionID.PTX_CPX_NEG8_WPID_Tests, false, true, sequence);
                    // The two operator steps run in this order, new coil first and then centring,
                    // before any message wait begins.
                    ObjComm.Pol_UserInteractions(TestAction.WaitForNewCoil, CoilType.SPPCOIL);
                    ObjComm.Pol_UserInteractions(TestAction.WaitForCoilCentered, CoilType.SPPCOIL);
                    // Waits for the messages that AddStatusMsgs describes, starting from the
                    // current ObjComm.iFWmsupdateCount. The status texts guide the operator while
                    // waiting.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores the updated messages as one helper with no compliance subtest.
                    // ValidateTest reads only entry 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SPPCOIL));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Sets the description and the NOT_EXECUTED result together. ValidateTest later
                // keeps this result because its FAIL branch skips NOT_EXECUTED.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting WPID functionality");
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
            }
            return functionStatus;
        }

        /// <summary>
        /// Grades the first capture when there is one. If there is none, the case becomes FAIL
        /// unless it is already NOT_EXECUTED. The return value comes from ValidateSubTest, which
        /// never sets it to true.
        /// </summary>
        public override bool ValidateTest()
        {
            bool functionStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                functionStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the result the test object already holds, after ValidateSubTest has
                // added its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
            {
                // Reached when WPID was supported but nothing was captured. The case is failed
                // with a hint to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return functionStatus;
        }

        /// <summary>
        /// Builds three numbered sub-results and adds them to qITest in order. An earlier failure
        /// stops the later checks, so qITest receives one, two or three entries. Any exception is
        /// logged and swallowed, and the entries already added are kept.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionStatus = false;
            try
            {
                QITestResult negotiationphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult sentWPIDHI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted WPID/lo packet", 2);
                QITestResult responeWPIDHI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of WPID/lo packet", 3);
                // Finds the negotiation phase that holds a hi/lo request-ack message whose
                // ProprietaryID equals the given value. Null means the injected packet was never
                // seen in a negotiation phase.
                var Negphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(
                     qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Negotiation_WPID_hi_lo_Req_Ack, 0xeca732, MsgDecodedEnum.ProprietaryID, false);
                if (Negphase != null)
                {
                    negotiationphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negotiationphase);
                    QIMsg ExpectedSRQIDT, ExpectedWPIDHIMsg = null;
                    // The ID request for Power_TX_ID inside that phase is the anchor: the packet
                    // under test must be the very next message after it.
                    ExpectedSRQIDT = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.ID_Request, MsgDecodedEnum.Power_TX_ID, 2);
                    if (ExpectedSRQIDT != null)
                    {
                        QIMsg SRQIDT = ObjComm.objhelper.GetImmediateQImsg(Negphase.qIMsgs, ExpectedSRQIDT, true, MsgDecodedEnum.Power_TX_ID);
                        // Null-conditional: if no next message is found, this test is false and
                        // the else branch runs. That branch then records that no packet followed,
                        // and sentWPIDHI is still added as FAIL.
                        if (SRQIDT?.msgType == MsgType.Negotiation_WPID_hi_lo_Req_Ack)
                        {
                            // Only a next message of the expected type sets ExpectedWPIDHIMsg, and
                            // that value later decides whether a response is looked up at all.
                            ExpectedWPIDHIMsg = SRQIDT;
                            // Reads the ProprietaryID and CRC elements decoded from the packet so
                            // they can be compared with fixed values.
                            var TesterWPIDValue = ObjComm.objhelper.GetQIdecodedElement(ExpectedWPIDHIMsg.iMsgElements, MsgDecodedEnum.ProprietaryID);
                            var WPIDCRCValue = ObjComm.objhelper.GetQIdecodedElement(ExpectedWPIDHIMsg.iMsgElements, MsgDecodedEnum.CRC);
                            // Both the identifier and the CRC must equal their fixed values for
                            // PASS, and a mismatch in either gives FAIL. Both branches log the
                            // observed values in hex and the packet's start time in milliseconds.
                            if (TesterWPIDValue.ParamValue == 15509298 & WPIDCRCValue.ParamValue == 30372)//ECA732 76A4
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
                            // Added on both the PASS and the FAIL value paths, because the
                            // position check has already succeeded here. The packet's index and
                            // timing are then linked to this sub-result.
                            sentWPIDHI.UpdateTestDesc("WPID/lo is sent next immediate to SRQ/rpr packet");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(sentWPIDHI, ExpectedWPIDHIMsg.GlobalPktIndex, ExpectedWPIDHIMsg.dStartTime, ExpectedWPIDHIMsg.dStopTime);
                        }
                        else
                        {
                            sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                            sentWPIDHI.UpdateTestDesc("WPID/lo is not sent next immediate to SRQ/rpr packet");
                            sentWPIDHI.UpdateTestDesc("Tester sent " + (SRQIDT?.msgType.ToString() ?? "no packet") + " as next immediate to SRQ/rpr packet");
                        }
                        // sentWPIDHI is added whether it passed or failed, and always before the
                        // response sub-result.
                        qITest.AddTest(sentWPIDHI);
                        if (ExpectedWPIDHIMsg != null)
                        {
                            // Searches the whole capture, not only the phase's messages, for the
                            // response to the WPID packet.
                            QIMsg ResponseMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ExpectedWPIDHIMsg);
                            if (ResponseMsg != null)
                            {
                                // Only the user-select WPID/lo acknowledgement passes.
                                // Identification, capability or a WPID/hi acknowledgement gives
                                // INCOMPLETE. Any other type leaves the result as it was
                                // constructed, but its type and timing are still recorded.
                                switch (ResponseMsg.msgType)
                                {
                                    case MsgType.Negotiation_User_Select_Req_Chg_WPID_lo_WAck:
                                        responeWPIDHI.UpdateTestResult(TestResult.PASS);
                                        break;
                                    case MsgType.Power_Transmitter_Identification:
                                    case MsgType.Power_Transmitter_Capability:
                                    case MsgType.Negotiation_User_Select_Req_Chg_WPID_hi_WAck:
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
                            // Reached when the message after the ID request was missing or of
                            // another type, so there is no packet to take a response from.
                            responeWPIDHI.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                            responeWPIDHI.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(responeWPIDHI);
                    }
                    else
                    {
                        // Without the ID request anchor, neither the position nor the response can
                        // be judged. responeWPIDHI is not added on this path.
                        sentWPIDHI.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        sentWPIDHI.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(sentWPIDHI);
                    }
                }
                else
                {
                    // When the phase is missing, only the phase sub-result is added, marked FAIL.
                    negotiationphase.UpdateTestDesc("Could not find expected WPID/lo packet");
                    negotiationphase.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(negotiationphase);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception text under the test id. Sub-results added before the throw
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FAIL, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }

            return functionStatus;
        }
        /// <summary>
        /// Builds the StatusMessage that waitforvalidMsgs waits on: one expected element for the
        /// hi/lo request-ack message, with the texts shown before and after it arrives.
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
        /// Returns false and does nothing else.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
