/*
 * Runs a compliance test and then judges it. The service and the test are started with a
 * power-transfer-phase option list, followed by user-interaction steps for the Coil_A11
 * transmitter and the Sync_Pole_A2 coil, and then a wait for traffic. ExecuteTestcase keeps the
 * capture as a QIvalidationhelper in the inherited qIvalidationhelpers list, and ValidateTest
 * depends on that list's first entry, so it must be called afterwards. ValidateSubTest checks for
 * a Power_Carrier phase, the Negotiation phase before it with two SRQ packets and an ACK, and RP/1
 * packets of rp_kind 1 with their responses, appending numbered sub-results. AddStatusMsgs defines
 * what the wait reports.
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
    /// Has no fields of its own; testCase and the inherited helper list carry all data from
    /// execution to validation.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_RP1_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool Stat = false;

            // Stop_Service below runs on both paths, so the service is stopped even when the case
            // is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // If the case is not selected, nothing is captured, and ValidateTest then marks the
            // result Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> listofTestcases = new List<byte>();
                // The decoded option bytes are followed by the appended values 3 and 16, in that
                // order, before the list is passed to StartTestCase_V_1_3.
                listofTestcases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Sec_13p4_TXPowerSrcCap_NoAdditionalOption, expectedbytes: -1);
                listofTestcases.Add(3);
                listofTestcases.Add(16);
                // The same Sync_Pole_A2 coil type appears here, in the second interaction step and
                // in the stored helper.
                ObjComm.StartTestCase_V_1_3(29, CoilType.Sync_Pole_A2, SectionID.S13_Power_Transfer_Phase, true, true, listofTestcases, false, -1, true, 0);
                ObjComm.Pol_UserInteractions(TestAction.Insert_Valid_Tx, CoilType.Coil_A11, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Insert_Valid_Us, CoilType.Sync_Pole_A2, true, true, false);
                // Uses the two-minute timing parameter and the status list from AddStatusMsgs;
                // Getupdatedmsgs reads the messages only after this returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper carries the RP1 no-additional-option subtest tag and is the single
                // entry validation uses.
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
                // Passes the result object's current result back to it after the sub-results have
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no stored helper, the test becomes Invalid and asks for a rerun instead of
                // failing.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return Stat;
        }

        /// <summary>
        /// Appends sub-results numbered 1 to 4 to qITest as each check finishes. The returned flag
        /// stays false on every path, so callers learn the outcome only from qITest. An exception
        /// is written to the debug logger with the test id and ends the checks, while already
        /// appended sub-results remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;
            try
            {
                QITestResult PowerTransfer = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult RP1pktValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/1 packets", 2);
                // Each RP/1 packet checked below gets a newly created result with number 3 in
                // place of this one.
                QITestResult RPRespValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of RP/1 packets", 3);
                QITestResult InsertedpktValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet", 4);


                // Without a Power_Carrier phase, only a failed sub-result 1 is appended and all
                // later checks are skipped.
                QIPhaseControl pwrtransphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Carrier, 0, 4, default(MsgType));
                if (pwrtransphase != null)
                {
                    PowerTransfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransfer);
                    // Looks backward from the power phase's index; the lookup uses
                    // qIvalidationhelpers[0], the same object as the parameter when ValidateTest
                    // is the caller.
                    QIPhaseControl NegPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, pwrtransphase.index);
                    if (NegPhase != null)
                    {
                        // The PIN 3 SRQ is searched for only after a PIN 2 SRQ is found. Their
                        // absence is reported with the SRQ/rpr text for PIN 2 and the SRQ/fsk text
                        // for PIN 3.
                        QIMsg extsrq = ObjComm.objhelper.GetExpectedQIMessage(NegPhase.qIMsgs, MsgType.QIMsg32B2_V1_0_SRQ, MsgDecodedEnum.PIN, 2);
                        if (extsrq != null)
                        {
                            QIMsg SRQRPRrequest = ObjComm.objhelper.GetExpectedQIMessage(NegPhase.qIMsgs, MsgType.QIMsg32B2_V1_0_SRQ, MsgDecodedEnum.PIN, 3);
                            if (SRQRPRrequest != null)
                            {
                                // The shared request verifier updates sub-result 4 using the
                                // values 3 and 2 before the response check below updates it again.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(InsertedpktValid, SRQRPRrequest, 3, 2);
                                // The reply is searched for only among the Negotiation phase
                                // messages, and an ACK is the only passing type.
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
                                // Every path through the negotiation checks appends sub-result 4
                                // once.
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
                    // The RP/1 checks do not depend on the negotiation outcome. Packets are kept
                    // only when their decoded rp_kind equals 1; for example, four RP/1 packets
                    // with rp_kind 1, 1, 3 and 1 keep three.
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
                    // Sub-result 2 takes the index and timing of the first kept packet.
                    if (similarRP1Msgs.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(RP1pktValid, similarRP1Msgs.First().GlobalPktIndex, similarRP1Msgs.First().dStartTime, similarRP1Msgs.First().dStopTime);
                    qITest.AddTest(RP1pktValid);
                    // Skipped entirely when no rp_kind 1 packet was found, so no response
                    // sub-result is added.
                    if (RP1pktValid.TestResult == TestResult.PASS)
                    {
                        foreach (QIMsg rp1 in similarRP1Msgs)
                        {
                            // Searches the helper's complete message list for the reply, not just
                            // the power phase.
                            QIMsg qiresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rp1, MsgDecodedEnum.RequestedMsgType);
                            // A separate entry numbered 3 is appended for every kept packet; three
                            // kept packets add three.
                            RPRespValid = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Responses of RP/1 packets", 3);
                            // Only a response that was found is classified; the V1_1 reject-attach
                            // types are given default(TestResult) rather than an explicit PASS or
                            // FAIL.
                            if (qiresponse != null)
                            {
                                // V1_0 reject-attach passes; V1_1 reject-attach and other types
                                // fail.
                                if (qiresponse.msgType == MsgType.QIMsg3F4E_V1_0_RejectAttachRP || qiresponse.msgType == MsgType.QIMsg281F_V1_0_RejectAttachRP)
                                    RPRespValid.UpdateTestResult(TestResult.PASS);
                                else if (qiresponse.msgType == MsgType.QIMsg3F51_V1_1_RejectAttachRP || qiresponse.msgType == MsgType.QIMsg287A_V1_1_RejectAttachRP)
                                    RPRespValid.UpdateTestResult(default(TestResult));
                                else
                                    RPRespValid.UpdateTestResult(TestResult.FAIL);
                                RPRespValid.UpdateTestDesc("Response observed for RP/1 packet at " + AppFrameWork.StaticHelpers.FormatTime(rp1.dStartTime) + " is " + qiresponse.msgType);
                                // Maps the sub-result to the response packet's index and timing,
                                // while the text quotes the RP/1 packet's start time.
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
        /// Returns the two wait conditions: decoded data marking the Negotiation phase as item 1
        /// and an SRQ packet as item 2, each with received and not-yet-received texts.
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
        /// Performs no checks before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns false and checks nothing.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
