/*
 * Checks that the tester's SRQ/rp data packet, sent with a new reference power of 20, appears in
 * the negotiation phase and is answered by a negotiation request packet. ExecuteTestcase builds
 * the packet bytes from the RPP_SRQRP entry plus two extra bytes and passes them to the capture.
 * ValidateTest then grades the first capture through ValidateSubTest. Validation runs in three
 * nested steps: find the phase, find the packet inside it and confirm its decoded power, then
 * grade the reply taken from the whole capture.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_RPX_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Pkts = new List<byte>();
                // The empty list created just above is replaced, so the bytes sent are the ones
                // EnumDecodeV_1_3 returns for RPP_SRQRP followed by the two bytes added below.
                Pkts = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RPP_SRQRP, -1);
                Pkts.Add((byte)0x04); // To set 20 W as new reference power
                // 0x14 is 20 in decimal, which is the value ValidateSubTest expects to decode as
                // New_Reference_Power_0.
                Pkts.Add((byte)0x14);
                ObjComm.StartTestCase_V_1_3((int)PTxTestCaseListEnumTPR.TEST_PTX_CPX_NEG_S08_RPX_001, CoilType.PRIMARY_COIL, SectionID.V1_3_3, false, true,Pkts);
                ObjComm.Pol_UserInteractions(TestAction.Start_power_transfer, CoilType.tstBenchPTU);
                ObjComm.Pol_UserInteractions(TestAction.Place_DUT);
                // Waits for the DataPacket_1_0 named in AddStatusMsgs and prompts the user with
                // its status strings.
                ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, CoilType.PRIMARY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means the test was not selected, since the capture is only added
            // inside that branch.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QiDataResultsModel.QITestResult Negotiation_phase = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QiDataResultsModel.QITestResult srlrpr = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/RP packet", 2);
                QiDataResultsModel.QITestResult rprResponse = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/RP packet", 3);
                // Matching QIPhase For negotatiation Control
                QIPhaseControl SRP_ObjecttoValidate = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Negotiation_phase, AppFrameWork.MsgType.DataPacket_1_0, (int)0x28, AppFrameWork.MsgDecodedEnum.New_Reference_Power_0);
                if (SRP_ObjecttoValidate != null)
                {
                    Negotiation_phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Negotiation_phase, true);
                    // Get Matching Expected SRQ/Rpr
                    QIMsg SRQ = ObjComm.objhelper.GetExpectedQIMessage(SRP_ObjecttoValidate.qIMsgs, AppFrameWork.MsgType.DataPacket_1_0, AppFrameWork.MsgDecodedEnum.Length, 0x04);
                    if (SRQ != null)
                    {
                        srlrpr.UpdateTestResult(TestResult.PASS);
                        srlrpr.UpdateTestDesc("Tester sent SRQ/rp at " + AppFrameWork.StaticHelpers.FormatTime(SRQ.dStartTime));
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(SRQ.iMsgElements, AppFrameWork.MsgDecodedEnum.New_Reference_Power_0);
                        // The power check replaces the PASS set just above: a decoded value of 20
                        // keeps PASS, and any other value gives NOT_RUN. For example, a decoded
                        // 19.5 gives NOT_RUN and the description "Tester set New reference power
                        // value to 19.5". The "#0.##" format prints at most two decimals and drops
                        // trailing zeros, so 20 prints as "20".
                        if (element?.DecodedVal == 20)
                            srlrpr.UpdateTestResult(TestResult.PASS);
                        else
                            srlrpr.UpdateTestResult(TestResult.NOT_RUN);
                        srlrpr.UpdateTestDesc("Tester set New reference power value to " + element.DecodedVal.ToString("#0.##"));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(srlrpr, SRQ.GlobalPktIndex, SRQ.dStartTime, SRQ.dStopTime);
                        qITest.AddTest(srlrpr, true);
                        // The reply is searched in the whole capture, not only in the phase.
                        QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ, AppFrameWork.MsgDecodedEnum.TestName);
                        if (response != null)
                        {
                            // A NegotiationRequestPacket_1_0 reply passes, and the three other
                            // listed types fail. Any other type keeps the subtest's initial
                            // result, but still gets the description and timing.
                            if (response.msgType == AppFrameWork.MsgType.NegotiationRequestPacket_1_0)
                                rprResponse.UpdateTestResult(TestResult.PASS);
                            else if (response.msgType == AppFrameWork.MsgType.CommandResponsePacket_1_0 || response.msgType == AppFrameWork.MsgType.CommandRejectPacket_1_0 || response.msgType == AppFrameWork.MsgType.SpecificRequestPacket_1_0)
                                rprResponse.UpdateTestResult(TestResult.FAIL);
                            rprResponse.UpdateTestDesc("Response for SRQ/RP packet is " + response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(rprResponse, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                        }
                        else
                        {
                            rprResponse.UpdateTestResult(TestResult.NOT_RUN);
                            rprResponse.UpdateTestDesc("No response was generated for SRQ/RP packet, verify the setup and rerun");
                        }
                        qITest.AddTest(rprResponse, true);
                    }
                    else
                    {
                        // Reached when the phase exists but holds no Length-4 DataPacket_1_0. In
                        // that case the response subtest is never added.
                        srlrpr.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        srlrpr.UpdateTestResult(TestResult.NOT_RUN);
                        qITest.AddTest(srlrpr, true);
                    }
                }
                else
                {
                    // Without a matching phase, only the first subtest is added to the result.
                    Negotiation_phase.UpdateTestDesc("Could not find SRQ/rp with New Reference Power value set to 20W");
                    Negotiation_phase.UpdateTestResult(TestResult.NOT_RUN);
                    qITest.AddTest(Negotiation_phase, true);
                }
            }
            catch (Exception ex)
            {
                // Only logs the error. Subtests added before the exception stay, and the overall
                // result is left as it was.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + nameof(ValidateTest) + "()" + ex);
            }
            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusObj = new List<StatusMessageElement>();
            // Tester sent SRQ/Rp data packet from TX
            StatusMessageElement S1 = new StatusMessageElement(AppFrameWork.MsgType.DataPacket_1_0, false);
            S1.strReceivedExpData = "Tester sent SRQ/Rp data packet.";
            S1.strNotreceivedExpData = "Tester yet to send SRQ/Rp data packet, please adjust the coil!";
            statusObj.Add(S1);
            return new StatusMessage(statusObj);
        }
    }
}
