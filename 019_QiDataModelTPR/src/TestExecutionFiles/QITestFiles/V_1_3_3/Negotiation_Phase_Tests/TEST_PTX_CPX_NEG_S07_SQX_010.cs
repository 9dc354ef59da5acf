/*
 * Runs one negotiation-phase check in which the tester sends a Test-type packet whose request
 * field is 0xF1, then judges the captured traffic. ExecuteTestcase assembles the payload, starts
 * the run, walks the operator through a coil swap, waits for traffic and keeps the capture in
 * qIvalidationhelpers. ValidateTest depends on that capture and forwards the first entry to
 * ValidateSubTest, which attaches up to two numbered subtests to the case result. Subtest 1
 * confirms that a 0xF1 packet followed a PowerTransferContract packet, and subtest 2 grades the
 * reply to it.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// The class holds no fields itself; execution and validation communicate only through the
    /// inherited qIvalidationhelpers list, using ObjComm and testCase as well.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_SQX_010 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bProceed = false;
            // The service is started here and stopped at the end whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> fdata = new List<byte>();
                // The enum-derived bytes replace the freshly created empty list and lead the
                // payload. The request field and the length byte follow them.
                fdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RUN_TC_USING_SRQ_PROP, -1);
                fdata.Add(0xF1);//Request Field
                // Indexing [0] on getrandomData(1) appends exactly one random byte.
                fdata.Add(ObjComm.objhelper.getrandomData(1)[0]);//Data Length , random data
                // Launches the run using the assembled fdata as payload.
                ObjComm.StartTestCase_V_1_3(9, CoilType.EPP, SectionID.GROUP5_SEC8_NORMAL_COIL_PLACEMENT, false, true, fdata, false, -1, true, 0, false, false, -1);
                // The coil replacement prompt comes first, then the prompt to run on EPP.
                ObjComm.Pol_UserInteractions(TestAction.ReplaceCoil, CoilType.EPP_PRUA);
                ObjComm.Pol_UserInteractions(TestAction.RunTestOnEPP, CoilType.EPP);
                // Waits for traffic with the one-minute timing parameter and the expected-packet
                // status from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages returned by Getupdatedmsgs at this moment are what ValidateTest
                // checks. If the case was not selected, nothing is stored and validation yields
                // NOT_EXECUTED.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SrQValidation, CoilType.EPP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bProceed;
        }
        public override bool ValidateTest()
        {
            bool bProceed = false;
            // Only the first stored capture is checked. An empty list means ExecuteTestcase
            // produced nothing, so the case is marked NOT_EXECUTED.
            if (qIvalidationhelpers.Count > 0)
            {
                bProceed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult once ValidateSubTest has
                // attached its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bProceed;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bProceed = false;
            try
            {
                QITestResult qITest_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                QITestResult qITest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);
                QIMsg qim_0xF1 = null;
                // Test-type messages stay in capture order, so the loop stops at the first one
                // that qualifies. For example, if a 0xF1 packet lacking a preceding
                // PowerTransferContract comes before a 0xF1 packet that has one, the latter is
                // selected.
                List<QIMsg> srqs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Test);
                foreach (QIMsg srq in srqs)
                {
                    QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(srq.iMsgElements, MsgDecodedEnum.TestId);
                    if (element.DecodedVal == 0xF1)
                    {
                        // Searches back from the candidate's iMsgInd for a PowerTransferContract
                        // QiPacket. A null result fails the null-conditional comparison, so the
                        // candidate is passed over.
                        QIMsg prevpkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PowerTransferContract, MsgCategory.QiPacket, 0, srq.iMsgInd);
                        if (prevpkt?.msgType == MsgType.PowerTransferContract)
                        {
                            qim_0xF1 = srq;
                            break;
                        }
                    }
                }
                // A packet reaching this point already holds 0xF1 and follows a
                // PowerTransferContract packet, so subtest 1 goes down the PASS path.
                if (qim_0xF1 != null)
                {
                    QIMsgElement srqvalue = ObjComm.objhelper.GetQIdecodedElement(qim_0xF1.iMsgElements, MsgDecodedEnum.TestId);
                    if (srqvalue.DecodedVal == 0xF1)
                    {
                        qITest_1.UpdateTestResult(TestResult.PASS);
                        // With ToString("X"), a ParamValue of 241 is written as "F1" after the
                        // literal 0x.
                        qITest_1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + srqvalue.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qim_0xF1.dStartTime, Units.SECONDS));
                    }
                    else
                    {
                        qITest_1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest_1.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Ties subtest 1 to the packet's global index and timing.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_1, qim_0xF1.GlobalPktIndex, qim_0xF1.dStartTime, qim_0xF1.dStopTime);
                    // Performs the same look-back as the loop to record whether the packet
                    // directly followed the PowerTransferContract packet.
                    QIMsg prevpkt_0xF1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PowerTransferContract, MsgCategory.QiPacket, 0, qim_0xF1.iMsgInd);
                    if (prevpkt_0xF1.msgType == MsgType.PowerTransferContract)
                        qITest_1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITest_1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    // Subtest 1 is attached before any reply lookup, so it is reported whatever
                    // happens with subtest 2.
                    qITest.AddTest(qITest_1);
                    if (qim_0xF1 != null)
                    {
                        // Locates the reply to the selected packet through its
                        // ReceivedPacketCategory element.
                        QIMsg respQim = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qim_0xF1, MsgDecodedEnum.ReceivedPacketCategory);
                        if (respQim != null)
                        {
                            // Only Acknowledge passes. Nack, ChargerAbort, NegotiableNack and
                            // every other reply type all end as FAIL, and the type name is written
                            // to the description.
                            if (respQim.msgType == MsgType.Acknowledge)
                                qITest_2.UpdateTestResult(TestResult.PASS);
                            else if (respQim.msgType == MsgType.Nack || respQim.msgType == MsgType.ChargerAbort || respQim.msgType == MsgType.NegotiableNack)
                                qITest_2.UpdateTestResult(TestResult.FAIL);
                            else
                                qITest_2.UpdateTestResult(TestResult.FAIL);
                            qITest_2.UpdateTestDesc("Response for SRQ/prop packet is " + respQim.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_2, respQim.GlobalPktIndex, respQim.dStartTime, respQim.dStopTime);
                        }
                        else
                        {
                            // No reply at all is a FAIL rather than NOT_EXECUTED, since the
                            // request packet was present.
                            qITest_2.UpdateTestResult(TestResult.FAIL);
                            qITest_2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qITest_2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        qITest_2.UpdateTestResult(TestResult.NOT_EXECUTED);
                    }
                    qITest.AddTest(qITest_2);
                }
                else
                {
                    // When no packet qualifies, only subtest 1 is attached, as NOT_EXECUTED, and
                    // no reply subtest is reported.
                    qITest_1.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qITest_1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(qITest_1);
                }
            }
            catch (Exception ex)
            {
                // Records the exception with the test id in the debug log. Any subtests attached
                // before the exception remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWApp, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            // The returned flag does not hold the verdict; the subtests attached to qITest do.
            return bProceed;
        }

        /// <summary>
        /// Supplies the status for waitforvalidMsgs. A single element tracks a Test-type packet,
        /// with a message for when it is received and one telling the operator to adjust the coil
        /// while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> staList = new List<StatusMessageElement>();
            StatusMessageElement sta0 = null;
            sta0 = new StatusMessageElement(MsgType.Test, false, 1, MsgDecodedEnum.ReceivedPackethasACK);
            sta0.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            sta0.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            staList.Add(sta0);
            return new StatusMessage(staList, 1);

        }
    }
}
