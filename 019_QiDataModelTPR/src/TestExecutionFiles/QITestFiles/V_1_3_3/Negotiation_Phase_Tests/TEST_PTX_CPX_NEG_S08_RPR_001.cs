/*
 * Checks that the tester's SRQ/rpr data packet appears during the negotiation phase and that the
 * device answers it with a negotiation request packet. ExecuteTestcase starts the capture with no
 * extra packets, waits for a DataPacket_1_0 and stores the captured messages. ValidateTest then
 * passes the first capture to ValidateSubTest. That method grades three nested subtests: the
 * negotiation phase, the packet inside it and the reply. Each subtest is reached only when the
 * lookup before it found something.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_RPR_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // No packet list is passed here, unlike the tests in this folder that inject
                // packets.
                ObjComm.StartTestCase_V_1_3((int)PTxTestCaseListEnumTPR.TEST_PTX_CPX_NEG_S08_RPR_001, CoilType.PRIMARY_COIL, SectionID.V1_3_3, false, true);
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
            // The list is empty when the test was not selected, because the capture is only added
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
                QiDataResultsModel.QITestResult srlrpr = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/RPR packet", 2);
                QiDataResultsModel.QITestResult rprResponse = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/RPR packet", 3);
                // Matching QIPhase For negotatiation Control
                QIPhaseControl SRP_ObjecttoValidate = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Negotiation_phase, AppFrameWork.MsgType.DataPacket_1_0, (int)0x02, AppFrameWork.MsgDecodedEnum.Length);
                if (SRP_ObjecttoValidate != null)
                {
                    Negotiation_phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Negotiation_phase, true);
                    // Get Matching Expected SRQ/Rpr
                    QIMsg SRQ = ObjComm.objhelper.GetExpectedQIMessage(SRP_ObjecttoValidate.qIMsgs, AppFrameWork.MsgType.DataPacket_1_0, AppFrameWork.MsgDecodedEnum.Length, 0x02);
                    if (SRQ != null)
                    {
                        srlrpr.UpdateTestResult(TestResult.PASS);
                        srlrpr.UpdateTestDesc("Tester sent SRQ/rpr at " + AppFrameWork.StaticHelpers.FormatTime(SRQ.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(srlrpr, SRQ.GlobalPktIndex, SRQ.dStartTime, SRQ.dStopTime);
                        qITest.AddTest(srlrpr, true);
                        // The reply is searched in the whole capture, not just in the phase.
                        QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ, AppFrameWork.MsgDecodedEnum.TestName);
                        if (response != null)
                        {
                            // A pass needs a NegotiationRequestPacket_1_0 reply, which is the
                            // reverse of the proprietary test where this type fails. The three
                            // other listed types fail. Any other type keeps the result the subtest
                            // had when it was created, but still gets the description and timing.
                            if (response.msgType == AppFrameWork.MsgType.NegotiationRequestPacket_1_0)
                                rprResponse.UpdateTestResult(TestResult.PASS);
                            else if (response.msgType == AppFrameWork.MsgType.CommandResponsePacket_1_0 || response.msgType == AppFrameWork.MsgType.CommandRejectPacket_1_0 || response.msgType == AppFrameWork.MsgType.SpecificRequestPacket_1_0)
                                rprResponse.UpdateTestResult(TestResult.FAIL);
                            rprResponse.UpdateTestDesc("Response for SRQ/RPR packet is " + response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(rprResponse, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                        }
                        else
                        {
                            rprResponse.UpdateTestResult(TestResult.NOT_RUN);
                            rprResponse.UpdateTestDesc("No response was generated for SRQ/RPR packet, verify the setup and rerun");
                        }
                        // Added whether or not a reply was found, so the three subtests are
                        // recorded in the order they were created.
                        qITest.AddTest(rprResponse, true);
                    }
                    else
                    {
                        srlrpr.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        srlrpr.UpdateTestResult(TestResult.NOT_RUN);
                        qITest.AddTest(srlrpr, true);
                    }
                }
                else
                {
                    Negotiation_phase.UpdateTestDesc("Could not find SRQ/rpr packet");
                    Negotiation_phase.UpdateTestResult(TestResult.NOT_RUN);
                    qITest.AddTest(Negotiation_phase, true);
                }
            }
            catch (Exception ex)
            {
                // Only logs the error. Subtests added before the exception stay, and the overall
                // result is not changed here, unlike the proprietary test, which also marks it
                // FAIL.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + nameof(ValidateTest) + "()" + ex);
            }
            // The result travels through TestResultObject, and the returned value stays false.
            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusObj = new List<StatusMessageElement>();
            // Tester sent SRQ/rpr data packet
            StatusMessageElement S1 = new StatusMessageElement(AppFrameWork.MsgType.DataPacket_1_0, false);
            S1.strReceivedExpData = "Tester sent SRQ/rpr data packet.";
            S1.strNotreceivedExpData = "Tester yet to send SRQ/rpr data packet, please adjust the coil!";
            statusObj.Add(S1);

            return new StatusMessage(statusObj);
        }
    }
}
