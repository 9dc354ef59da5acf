/*
 * Runs a power transmitter check in which the tester sends one proprietary data packet that the
 * device under test does not list as supported, then grades where that packet appeared and how it
 * was answered. ExecuteTestcase picks one packet header at random from the unsupported list and
 * starts the capture with that header plus its payload. It then stores the captured messages in
 * qIvalidationhelpers. ValidateTest hands the first capture to ValidateSubTest, which adds a
 * placement subtest and a response subtest to the test result. The chosen header is kept in
 * RandomProp, which AddStatusMsgs and ValidateSubTest both read, so ExecuteTestcase must fill it
 * first.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_RNP_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Header bytes of proprietary packets that are missing from QIHelper.supportedProps. An
        /// empty list means every proprietary packet is supported and the test is skipped.
        /// </summary>
        List<byte> unSupportedProp = new List<byte>();
        /// <summary>
        /// Holds the one header chosen from unSupportedProp. Only its first element is read, and
        /// First() throws InvalidOperationException while the list is empty.
        /// </summary>
        List<byte> RandomProp = new List<byte>();
        /// <summary>
        /// Set when no unsupported packet exists, so ValidateTest keeps the NOT_RUN result and
        /// description written here instead of replacing them.
        /// </summary>
        bool isprevalidationfail = false;
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // The matching Stop_Service at the end runs on every path, including when the test is
            // not selected or is skipped.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<string> supportedprops = QIHelper.supportedProps;
                unSupportedProp = ((QIHelperTPR)ObjComm.objhelper).getUnsupportedPropPacketLists(supportedprops);
                if (unSupportedProp.Count > 0)
                {
                    // Draws one header from the unsupported list. The packet sent is that header
                    // byte followed by the payload UpdatePayload builds for it.
                    RandomProp = ((QIHelperTPR)ObjComm.objhelper).getrandomFromListOfBytes(1, unSupportedProp);
                    List<byte> Modifypkts = new List<byte>();
                    Modifypkts.Add(RandomProp.First());
                    Modifypkts.AddRange(ObjComm.objhelper.UpdatePayload(RandomProp.First()));
                    ObjComm.StartTestCase_V_1_3((int)PTxTestCaseListEnumTPR.TEST_PTX_CPX_NEG_S08_RNP_006, CoilType.PRIMARY_COIL, SectionID.V1_3_3, false, true, Modifypkts);
                    ObjComm.Pol_UserInteractions(TestAction.Start_power_transfer, CoilType.tstBenchPTU);
                    ObjComm.Pol_UserInteractions(TestAction.Place_DUT);
                    // Blocks until the message named in AddStatusMsgs is seen or the wait ends,
                    // and shows its status strings to the user in the meantime.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // ValidateTest grades only the first helper added here.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, CoilType.PRIMARY_COIL));                    
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                    testCase.TestResultObject.UpdateTestDesc("BSUT Supports all Proprietary Packets");
                    isprevalidationfail = true;
                }
            }
                ObjComm.Stop_Service(testCase.TestId);
            // The outcome is carried by testCase.TestResultObject, and the returned value stays
            // false on every path.
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // A test that was skipped in ExecuteTestcase keeps its stored NOT_RUN. A test that was
            // not selected leaves qIvalidationhelpers empty and reaches the inner else branch.
            if (!isprevalidationfail)
            {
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
            }
            return retVal;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QiDataResultsModel.QITestResult Negotiation_phase = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary packet", 1);
                QiDataResultsModel.QITestResult dataPkt = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary packet", 2);
                QIMsg SRP = null;
                // Candidates are the messages whose type equals the chosen header byte cast to
                // MsgType.
                List<QIMsg> SRPs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == (AppFrameWork.MsgType)RandomProp.First());
                foreach (QIMsg item in SRPs)
                {
                    // For each candidate, the nearest DataPacket_1_0 before its index is fetched.
                    // The first candidate whose predecessor decodes a Length of 2 is taken and the
                    // loop stops, so later copies of the packet are ignored.
                    QIMsg prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, AppFrameWork.MsgType.DataPacket_1_0, AppFrameWork.MsgCategory.DataMessages_NON_IFW, 0, item.iMsgInd);
                    if (prevmsg?.msgType == AppFrameWork.MsgType.DataPacket_1_0)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(prevmsg.iMsgElements, AppFrameWork.MsgDecodedEnum.Length);
                        // A missing Length element yields null, which does not equal 2, so that
                        // candidate is skipped.
                        if (element?.DecodedVal == 2)
                        {
                            SRP = item;
                            break;
                        }
                    }
                }
                if (SRP != null)
                {
                    Negotiation_phase.UpdateTestResult(TestResult.PASS);
                    Negotiation_phase.UpdateTestDesc("Tester sent Proprietary data packet at " + AppFrameWork.StaticHelpers.FormatTime(SRP.dStartTime));
                    // Repeats the predecessor lookup from the search loop for the chosen packet
                    // and uses it to pick one of the two description texts.
                    QIMsg prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, AppFrameWork.MsgType.DataPacket_1_0, AppFrameWork.MsgCategory.DataMessages_NON_IFW, 0, SRP.iMsgInd);
                    if (prevmsg.msgType == AppFrameWork.MsgType.DataPacket_1_0)
                        Negotiation_phase.UpdateTestDesc("Proprietary data packet is sent next immediate to SRQ/rpr packet");
                    else
                        Negotiation_phase.UpdateTestDesc("Proprietary data packet is not sent next immediate to SRQ/rpr packet");
                    // Links the subtest to the packet's global index and its start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Negotiation_phase, SRP.GlobalPktIndex, SRP.dStartTime, SRP.dStopTime);
                    qITest.AddTest(Negotiation_phase, true);                    
                    if (SRP != null)
                    {
                        QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRP, AppFrameWork.MsgDecodedEnum.TestName);
                        if (response != null)
                        {
                            // The expected reply is a CommandResponsePacket_1_0. A reject, a
                            // specific request or a negotiation request counts as FAIL, and any
                            // other type counts as NOT_RUN. For example, a CommandRejectPacket_1_0
                            // reply gives FAIL with the description "Response for Proprietary
                            // packet is CommandRejectPacket_1_0", because an enum's ToString
                            // returns its member name.
                            if (response.msgType == AppFrameWork.MsgType.CommandResponsePacket_1_0)
                                dataPkt.UpdateTestResult(TestResult.PASS);
                            else if (response.msgType == AppFrameWork.MsgType.CommandRejectPacket_1_0 || response.msgType == AppFrameWork.MsgType.SpecificRequestPacket_1_0 || response.msgType == AppFrameWork.MsgType.NegotiationRequestPacket_1_0)
                                dataPkt.UpdateTestResult(TestResult.FAIL);
                            else dataPkt.UpdateTestResult(TestResult.NOT_RUN);
                            dataPkt.UpdateTestDesc("Response for Proprietary packet is " + response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(dataPkt, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                        }
                        else
                        {
                            dataPkt.UpdateTestResult(TestResult.NOT_RUN);
                            dataPkt.UpdateTestDesc("No response was generated for Proprietary packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        dataPkt.UpdateTestDesc("Tester unable to send Proprietary packet ,Verify the setup and rerun");
                        dataPkt.UpdateTestResult(TestResult.NOT_RUN);
                    }
                    qITest.AddTest(dataPkt, true);                  
                }
                else
                {
                    // When no packet is found, only the first subtest is recorded and no response
                    // subtest is added.
                    Negotiation_phase.UpdateTestDesc("Could not find Proprietary data packet next immediate to SRQ/rpr packet");
                    Negotiation_phase.UpdateTestResult(TestResult.NOT_RUN);
                    qITest.AddTest(Negotiation_phase, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation with the subtests added so far, is logged and
                // fails the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + nameof(ValidateTest) + "()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Validation could not be completed, verify the setup and rerun");
            }
            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusObj = new List<StatusMessageElement>();
            // Tester sent proprietary data packet
            StatusMessageElement S1 = new StatusMessageElement((AppFrameWork.MsgType)RandomProp.First(), false);
            S1.strReceivedExpData = string.Format("Tester sent {0} data packet.", (AppFrameWork.MsgType)RandomProp.First());
            S1.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", (AppFrameWork.MsgType)RandomProp.First());
            statusObj.Add(S1);

            return new StatusMessage(statusObj);
        }
    }
}
