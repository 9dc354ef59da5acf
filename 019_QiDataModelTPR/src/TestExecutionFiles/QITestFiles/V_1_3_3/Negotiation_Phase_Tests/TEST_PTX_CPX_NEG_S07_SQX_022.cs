/*
 * Runs one negotiation-phase test that injects a Specific Request/proprietary data packet with
 * request byte 0xFD and checks how the device under test answers it. ExecuteTestcase starts the
 * service, builds and sends the packet, prompts the coil change and waits for a PropAppData
 * message. It then stores the capture in qIvalidationhelpers and stops the service. ValidateTest
 * depends on that list: when it is empty the test is NOT_RUN, otherwise ValidateSubTest grades the
 * packet and its reply as two subresults.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_022 : TCExecutionAbstract
    {
        /// <summary>
        /// Captures messages only; grading happens later in ValidateTest from the helper added
        /// here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ReturnVal = false;
            // Paired with Stop_Service below, which runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // Skipping this block leaves qIvalidationhelpers empty, which ValidateTest turns into
            // NOT_RUN.
            if (testCase.TestResultObject.m_IsSelected)
            {
                System.Collections.Generic.List<byte> lstPropDatapkt = new System.Collections.Generic.List<byte>();
                // Gives the base bytes of the packet; the request field and a data byte follow.
                lstPropDatapkt = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.D063TriggeringSdSRQData, -1);
                // The request field is 0xFD and a single random byte follows it, so a base of [a,
                // b] ends as [a, b, 0xFD, r]. The validation search looks for this same value.
                lstPropDatapkt.Add(0xFD);
                lstPropDatapkt.Add(ObjComm.objhelper.getrandomData(1)[0]);

                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestPhase.Negotiation, AppFrameWork.CoilType.Tx, AppFrameWork.SectionID.Negotiation_Phase
               , IsCompanionApp: false, true, lstPropDatapkt);

                // The user is asked to disconnect the Rx coil first and then connect the Tx coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Disconnect, AppFrameWork.CoilType.Rx, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Connect, AppFrameWork.CoilType.Tx, true, true, false);

                // Waits for the PropAppData message named in AddStatusMsgs, bounded by the
                // one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Filed under subtest AB, which ValidateTest uses as the index to retrieve it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.AB, CoilType.Tx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return ReturnVal;
        }
        public override bool ValidateTest()
        {
            bool ReturnVal = false;
            // No helper means nothing was captured, so a NOT_RUN result and a re-run hint are
            // recorded.
            if (qIvalidationhelpers.Count > 0)
            {
                ReturnVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[(int)ComplianceSubtestEnum.AB]);

                // Re-applies TestResultObject's own TestResult once ValidateSubTest has attached
                // its subresults.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ReturnVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Retval = false;
            // An exception here is only logged under the ValidateTest() label, and any subresult
            // added before it remains.
            try
            {
                QITestResult qITResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                QITestResult qITResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg qIMsg = null;
                // Narrows the capture to PropAppData messages, the type the injected packet is
                // expected to appear as.
                var qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.PropAppData);
                foreach (var item in qIMsgs)
                {
                    var decodedEle = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.packet);
                    if (decodedEle.DecodedVal == 0xFD)
                    {
                        // Accepts a 0xFD message only when the initiator message before it is
                        // LTPConfigOrEnableQI; the break keeps the first such match.
                        var prevQIMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.LTPConfigOrEnableQI, MsgCategory.INITIATORMsg, item.iMsgInd);
                        if (prevQIMsg != null && prevQIMsg.msgType == AppFrameWork.MsgType.LTPConfigOrEnableQI)
                        {
                            qIMsg = item; break;
                        }

                    }
                }
                // Without a match, subresult 1 alone is added as NOT_RUN and no reply is looked
                // for.
                if (qIMsg != null)
                {

                    var decodedEle1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.packet);
                    // A matched message already decoded to 0xFD in the search, so this reaches
                    // PASS and reports the field's ParamValue in hex with the start time.
                    if (decodedEle1.DecodedVal == 0xFD)
                    { qITResult1.UpdateTestResult(TestResult.PASS); qITResult1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + decodedEle1.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime)); }
                    else
                    { qITResult1.UpdateTestResult(TestResult.NOT_RUN); qITResult1.UpdateTestDesc("Tester unable to send SRQ/prop data packet"); }

                    // Attaches the packet's global index and timing to subresult 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITResult1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    // Repeats the search's previous-message lookup to add a note on whether the
                    // packet came straight after the CFG/ep packet.
                    var prevQIMs = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.LTPConfigOrEnableQI, MsgCategory.INITIATORMsg, qIMsg.iMsgInd);
                    if (prevQIMs.msgType == AppFrameWork.MsgType.LTPConfigOrEnableQI)
                        qITResult1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITResult1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(qITResult1);

                    if (qIMsg != null)
                    {
                        // Finds the reply to qIMsg using its ACK_Value element.
                        var qIMsgRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.ACK_Value);
                        if (qIMsgRes != null)
                        {
                            // PASS only for a proprietary ACK; Error, proprietary Error and NACK
                            // replies are FAIL; other types fall to NOT_RUN.
                            if (qIMsgRes.msgType == MsgType.SpecificRequestProprietaryACK)
                            { qITResult2.UpdateTestResult(TestResult.PASS); }

                            else if (qIMsgRes.msgType == MsgType.SpecificRequestError || qIMsgRes.msgType == MsgType.SpecificRequestProprietaryError || qIMsgRes.msgType == MsgType.SpecificRequestProprietaryNACK)
                            { qITResult2.UpdateTestResult(TestResult.FAIL); }
                            else
                            { qITResult2.UpdateTestResult(TestResult.NOT_RUN); }
                            // Names the reply type in the description in every case.
                            qITResult2.UpdateTestDesc("Response for SRQ/prop packet is " + qIMsgRes.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITResult2, qIMsgRes.GlobalPktIndex, qIMsgRes.dStartTime, qIMsgRes.dStopTime);
                        }
                        else
                        {
                            qITResult2.UpdateTestResult(TestResult.NOT_RUN);
                            qITResult2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else { qITResult2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun"); qITResult2.UpdateTestResult(TestResult.NOT_RUN); }
                    qITest.AddTest(qITResult2);
                }
                else
                { qITResult1.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun."); qITResult1.UpdateTestResult(TestResult.NOT_RUN); qITest.AddTest(qITResult1); }
            }
            catch (Exception exp) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWHost, testCase.TestId + "  --> ValidateTest()" + exp); }
            return Retval;
        }
        /// <summary>
        /// Describes the wait for waitforvalidMsgs: one PropAppData element plus the messages shown
        /// when it arrives or is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            System.Collections.Generic.List<StatusMessageElement> lstStatusEle = new System.Collections.Generic.List<StatusMessageElement>();
            StatusMessageElement statusEle = new StatusMessageElement(AppFrameWork.MsgType.PropAppData, false, 1);
            statusEle.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            statusEle.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            lstStatusEle.Add(statusEle);
            return new StatusMessage(lstStatusEle, 1);
        }
    }
}
