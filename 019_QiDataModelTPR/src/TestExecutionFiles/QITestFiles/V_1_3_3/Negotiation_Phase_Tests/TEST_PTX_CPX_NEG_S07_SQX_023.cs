/*
 * Runs one negotiation-phase test that sends a Specific Request/proprietary data packet whose
 * request byte is 0xFE, then checks the packet's placement and the reply to it. ExecuteTestcase
 * opens the service and sends the packet through StartTestCase_V_1_3. It then prompts the coil
 * change, waits for PropAppData traffic and stores the capture in qIvalidationhelpers before
 * stopping the service. ValidateTest reads that list. When the list is not empty, ValidateSubTest
 * finds the 0xFE packet that follows a CFG/ep message and grades it and its response separately.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_023 : TCExecutionAbstract
    {
        /// <summary>
        /// Sends and captures only; verdicts come from ValidateTest using the helper stored here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ReturnVal = false;
            // Every call is matched by the Stop_Service call at the end, selected or not.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected test captures nothing, which ValidateTest then reports as NOT_RUN.
            if (testCase.TestResultObject.m_IsSelected)
            {
                System.Collections.Generic.List<byte> lstPropDatapkt = new System.Collections.Generic.List<byte>();
                // Returns the base bytes that the request byte and a data byte are appended to.
                lstPropDatapkt = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.D063TriggeringSdSRQData, -1);
                // Adds request byte 0xFE and one random byte, so base [a, b] becomes [a, b, 0xFE,
                // r]; ValidateSubTest looks for 0xFE in the decoded packet element.
                lstPropDatapkt.Add(0xFE);
                lstPropDatapkt.Add(ObjComm.objhelper.getrandomData(1)[0]);

                ObjComm.StartTestCase_V_1_3((int)AppFrameWork.TestPhase.Negotiation, AppFrameWork.CoilType.Tx, AppFrameWork.SectionID.Negotiation_Phase
               , IsCompanionApp: false, true, lstPropDatapkt);

                // Prompts, in order, disconnecting the Rx coil and connecting the Tx coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Disconnect, AppFrameWork.CoilType.Rx, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Connect, AppFrameWork.CoilType.Tx, true, true, false);

                // Waits, up to the one-minute timing parameter, for the PropAppData message
                // described by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored under subtest AB so ValidateTest can index it back out.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.AB, CoilType.Tx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return ReturnVal;
        }
        public override bool ValidateTest()
        {
            bool ReturnVal = false;
            // When capture produced no helper, the test is NOT_RUN with a message asking to check
            // the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                ReturnVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[(int)ComplianceSubtestEnum.AB]);

                // Reapplies the current TestResult of TestResultObject after ValidateSubTest has
                // added subresults to it.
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
            // Exceptions are caught and logged; subresults added before the failure are kept.
            try
            {
                QITestResult qITResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                QITestResult qITResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg qIMsg = null;
                // Restricts the search to PropAppData messages.
                var qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.PropAppData);
                foreach (var item in qIMsgs)
                {
                    var decodedEle = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.packet);
                    if (decodedEle.DecodedVal == 0xFE)
                    {
                        // A 0xFE message qualifies only if the prior initiator message is
                        // LTPConfigOrEnableQI; the first qualifying one is taken.
                        var prevQIMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.LTPConfigOrEnableQI, MsgCategory.INITIATORMsg, item.iMsgInd);
                        if (prevQIMsg != null && prevQIMsg.msgType == AppFrameWork.MsgType.LTPConfigOrEnableQI)
                        {
                            qIMsg = item; break;
                        }

                    }
                }
                // With no qualifying message, only subresult 1 is recorded, as NOT_RUN, and the
                // reply check does not run.
                if (qIMsg != null)
                {

                    var decodedEle1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.packet);
                    // The chosen message passed the 0xFE test in the search, so this records PASS
                    // with the field's hex ParamValue and observed start time.
                    if (decodedEle1.DecodedVal == 0xFE)
                    { qITResult1.UpdateTestResult(TestResult.PASS); qITResult1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + decodedEle1.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(qIMsg.dStartTime)); }
                    else
                    { qITResult1.UpdateTestResult(TestResult.NOT_RUN); qITResult1.UpdateTestDesc("Tester unable to send SRQ/prop data packet."); }

                    // Records the packet's global index and start/stop time on subresult 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITResult1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    // Repeats the search's preceding-message lookup to add a note on whether the
                    // packet immediately followed the CFG/ep packet.
                    var prevQIMs = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.LTPConfigOrEnableQI, MsgCategory.INITIATORMsg, qIMsg.iMsgInd);
                    if (prevQIMs.msgType == AppFrameWork.MsgType.LTPConfigOrEnableQI)
                        qITResult1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITResult1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(qITResult1);

                    if (qIMsg != null)
                    {
                        // Retrieves the response to qIMsg by its ACK_Value element.
                        var qIMsgRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.ACK_Value);
                        if (qIMsgRes != null)
                        {
                            // Proprietary ACK gives PASS; SpecificRequestError, proprietary Error
                            // or NACK give FAIL; anything else gives NOT_RUN.
                            if (qIMsgRes.msgType == MsgType.SpecificRequestProprietaryACK)
                            { qITResult2.UpdateTestResult(TestResult.PASS); }
                            else if (qIMsgRes.msgType == MsgType.SpecificRequestError || qIMsgRes.msgType == MsgType.SpecificRequestProprietaryError || qIMsgRes.msgType == MsgType.SpecificRequestProprietaryNACK)
                            { qITResult2.UpdateTestResult(TestResult.FAIL); }
                            else
                            { qITResult2.UpdateTestResult(TestResult.NOT_RUN); }
                            // The reply type is added to the description regardless of outcome.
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
        /// Gives waitforvalidMsgs one expected PropAppData element, with operator texts for when it
        /// arrives and while it is still missing.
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
