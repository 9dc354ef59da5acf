/*
 * Runs a compliance test and then judges it. The run starts the service and the test with a
 * power-transfer-phase option list. It then goes through two user-interaction steps,
 * Insert_Valid_Tx with Coil_A11 and then Insert_Valid_Us with Sync_Pole_A2, and waits for traffic.
 * ExecuteTestcase stores the captured messages as a QIvalidationhelper in the inherited
 * qIvalidationhelpers list, and ValidateTest must run after it because it reads the first entry of
 * that list. ValidateSubTest walks the captured phases and checks for a Power_Carrier phase, a
 * preceding Negotiation phase with two SRQ packets, and RP/1 packets with their responses,
 * appending numbered sub-results to the test's result object. AddStatusMsgs supplies the
 * conditions reported while waiting.
 */
using AppFrameWork;
using QiDataModelTPR.Helpers;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Declares no fields of its own, so captured data reaches validation only through the
    /// inherited testCase and qIvalidationhelpers members.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_RP1_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool Stat = false;

            // Stop_Service at the end runs whether or not the case is selected, so the service is
            // started and stopped even when nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected case adds no helper, which makes ValidateTest report Invalid later.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> listofTestcases = new List<byte>();
                // The decoded option bytes come first and 3 then 8 are appended, so the list
                // handed to StartTestCase_V_1_3 ends with those two values in that order.
                listofTestcases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Sec_13p4_TXPowerSrcCap_NoAdditionalOption, expectedbytes: -1);
                listofTestcases.Add(3);
                listofTestcases.Add(8);
                // Sync_Pole_A2 is used here, in the second user interaction and in the stored
                // helper, so the captured data is tagged with the same coil type throughout.
                ObjComm.StartTestCase_V_1_3(29, CoilType.Sync_Pole_A2, SectionID.S13_Power_Transfer_Phase, true, true, listofTestcases, false, -1, true, 0);
                ObjComm.Pol_UserInteractions(TestAction.Insert_Valid_Tx, CoilType.Coil_A11, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Insert_Valid_Us, CoilType.Sync_Pole_A2, true, true, false);
                // Waits using the two-minute timing parameter and the two status conditions from
                // AddStatusMsgs; the messages are read by Getupdatedmsgs only after this call
                // returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Tags the capture with the RP1 no-additional-option subtest; this is the only
                // helper this class adds, and it is the one ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Sec_13p4_RP1_NoAdditionalOption, CoilType.Sync_Pole_A2));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return Stat;
        }

        public override bool ValidateTest()
        {
            bool Stat = false;
            if (qIvalidationhelpers.Count > 0)
            {
                Stat = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object already holds once ValidateSubTest has appended
                // its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list, as after an unselected run, gives Invalid with a rerun
                // hint rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return Stat;
        }

        /// <summary>
        /// Records each check as a QITestResult numbered 1 to 4 and appends it to qITest, which is
        /// where the outcome is reported. The returned flag keeps its initial false on every path.
        /// An exception is logged and stops the remaining checks, but sub-results already appended
        /// stay in qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;
            try
            {
                QITestResult PowerTransfer = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult RP1pktValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/1 packets", 2);
                // The RP/1 loop below creates a fresh result with this name and number 3 for each
                // packet it checks.
                QITestResult RPRespValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of RP/1 packets", 3);
                QITestResult InsertedpktValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet", 4);


                // A null phase fails sub-result 1 and skips every other check, so only that one
                // sub-result is appended.
                QIPhaseControl pwrtransphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Carrier, 0, 4, default(MsgType));
                if (pwrtransphase != null)
                {
                    PowerTransfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransfer);
                    // Searches backward from the power phase's index for a Negotiation phase. It
                    // reads the first stored helper rather than the parameter; both are the same
                    // object when called from ValidateTest.
                    QIPhaseControl NegPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, pwrtransphase.index);
                    if (NegPhase != null)
                    {
                        // An SRQ with PIN 2 must exist before the PIN 3 SRQ is looked up. A
                        // missing PIN 2 SRQ is reported with the SRQ/rpr text, and a missing PIN 3
                        // SRQ with the SRQ/fsk text.
                        QIMsg extsrq = ObjComm.objhelper.GetExpectedQIMessage(NegPhase.qIMsgs, MsgType.QIMsg32B2_V1_0_SRQ, MsgDecodedEnum.PIN, 2);
                        if (extsrq != null)
                        {
                            QIMsg SRQRPRrequest = ObjComm.objhelper.GetExpectedQIMessage(NegPhase.qIMsgs, MsgType.QIMsg32B2_V1_0_SRQ, MsgDecodedEnum.PIN, 3);
                            if (SRQRPRrequest != null)
                            {
                                // The shared request verifier writes into sub-result 4 with the
                                // value 3 before the response check below updates the same result.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(InsertedpktValid, SRQRPRrequest, 3);
                                // Only the Negotiation phase messages are searched for the reply,
                                // and only an ACK passes.
                                QIMsg SRQFSKresponse = ObjComm.objhelper.GetQImessageResponse(NegPhase.qIMsgs, SRQRPRrequest, MsgDecodedEnum.RequestedMsgType);
                                if (SRQFSKresponse != null)
                                {
                                    if (SRQFSKresponse.msgType == MsgType.QIMsg20B6_V1_0_ACK)
                                        InsertedpktValid.UpdateTestResult(TestResult.PASS);
                                    else
                                        InsertedpktValid.UpdateTestResult(TestResult.FAIL);
                                    InsertedpktValid.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", SRQFSKresponse.msgType, AppFrameWork.StaticHelpers.FormatTime(SRQFSKresponse.dStartTime)));
                                }
                                else
                                {
                                    InsertedpktValid.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    InsertedpktValid.UpdateTestResult(TestResult.FAIL);
                                }
                                // Sub-result 4 is appended exactly once on each path through the
                                // negotiation checks, including the paths for a missing phase or a
                                // missing SRQ.
                                qITest.AddTest(InsertedpktValid);
                            }
                            else
                            {
                                InsertedpktValid.UpdateTestResult(TestResult.FAIL);
                                InsertedpktValid.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(InsertedpktValid);
                            }
                        }
                        else
                        {
                            InsertedpktValid.UpdateTestResult(TestResult.FAIL);
                            InsertedpktValid.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(InsertedpktValid);
                        }
                    }
                    else
                    {
                        InsertedpktValid.UpdateTestResult(TestResult.FAIL);
                        InsertedpktValid.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(InsertedpktValid);
                    }

                    //Verify RP/1 packets
                    List<QIMsg> similarRP1Msgs = new List<QIMsg>();
                    // The RP/1 checks run whenever the power phase exists, whatever the
                    // negotiation checks found. Only packets whose decoded rp_kind is 1 are kept;
                    // for example, three RP/1 packets with rp_kind 1, 2 and 1 leave two.
                    List<QIMsg> rp1packets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(pwrtransphase.qIMsgs, MsgType.QIMsg32F1_V1_3_RP_1);
                    foreach (QIMsg httpmsg in rp1packets)
                    {
                        QIMsgElement elmkind = ObjComm.objhelper.GetQIdecodedElement(httpmsg.iMsgElements, MsgDecodedEnum.rp_kind);
                        if (elmkind.DecodedVal == 1)
                            similarRP1Msgs.Add(httpmsg);
                    }
                    if (similarRP1Msgs.Count > 0)
                        RP1pktValid.UpdateTestResult(TestResult.PASS);
                    else
                        RP1pktValid.UpdateTestResult(TestResult.FAIL);
                    RP1pktValid.UpdateTestDesc("Tester sent " + similarRP1Msgs.Count + " RP/1 packets");
                    // Links sub-result 2 to the index and timing of the first kept packet.
                    if (similarRP1Msgs.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(RP1pktValid, similarRP1Msgs.First().GlobalPktIndex, similarRP1Msgs.First().dStartTime, similarRP1Msgs.First().dStopTime);
                    qITest.AddTest(RP1pktValid);
                    // Responses are checked only when at least one rp_kind 1 packet was kept.
                    if (RP1pktValid.TestResult == TestResult.PASS)
                    {
                        foreach (QIMsg rp1 in similarRP1Msgs)
                        {
                            // The reply is looked up in the helper's full message list, not only
                            // in the power phase messages.
                            QIMsg qiresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rp1, MsgDecodedEnum.RequestedMsgType);
                            // Each kept packet adds its own entry numbered 3, so two kept packets
                            // give two response sub-results.
                            RPRespValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of RP/1 packets", 3);
                            if (qiresponse != null)
                            {
                                // The V1_0 reject-attach types pass; the V1_1 types get the
                                // default result; any other response type fails.
                                if (qiresponse.msgType == MsgType.QIMsg3F4E_V1_0_RejectAttachRP || qiresponse.msgType == MsgType.QIMsg281F_V1_0_RejectAttachRP)
                                    RPRespValid.UpdateTestResult(TestResult.PASS);
                                else if (qiresponse.msgType == MsgType.QIMsg3F51_V1_1_RejectAttachRP || qiresponse.msgType == MsgType.QIMsg287A_V1_1_RejectAttachRP)
                                    RPRespValid.UpdateTestResult(default(TestResult));
                                else
                                    RPRespValid.UpdateTestResult(TestResult.FAIL);
                                RPRespValid.UpdateTestDesc("Response observed for RP/1 packet at " + AppFrameWork.StaticHelpers.FormatTime(rp1.dStartTime) + " is " + qiresponse.msgType);
                                // Links the sub-result to the response packet, while the text
                                // shows the start time of the RP/1 packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RPRespValid, qiresponse.GlobalPktIndex, qiresponse.dStartTime, qiresponse.dStopTime);

                            }
                            else
                            {
                                RPRespValid.UpdateTestResult(TestResult.FAIL);
                                RPRespValid.UpdateTestDesc("No response observed for RP/1 packet at " + AppFrameWork.StaticHelpers.FormatTime(rp1.dStartTime));
                            }
                            qITest.AddTest(RPRespValid);
                        }
                    }
                }
                else
                {
                    PowerTransfer.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase");
                    PowerTransfer.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(PowerTransfer);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retvalue;
        }

        /// <summary>
        /// Builds the two conditions reported during the wait: decoded data for entry into the
        /// Negotiation phase as item 1, and an SRQ packet from the tester as item 2. Each has one
        /// text for the received state and one for the not-yet-received state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statElements = new List<StatusMessageElement>();

            StatusMessageElement statusmsgs = new StatusMessageElement(MsgType.DECODED_DATA, false, 1);
            statusmsgs.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            statusmsgs.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statElements.Add(statusmsgs);

            StatusMessageElement statusmsgs3 = new StatusMessageElement(MsgType.QIMsg32B2_V1_0_SRQ, false, 2);
            statusmsgs3.strReceivedExpData = "Tester sent SRQ data packet.";
            statusmsgs3.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statElements.Add(statusmsgs3);

            return new StatusMessage(statElements, 2);
        }

        /// <summary>
        /// No checks are done before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
