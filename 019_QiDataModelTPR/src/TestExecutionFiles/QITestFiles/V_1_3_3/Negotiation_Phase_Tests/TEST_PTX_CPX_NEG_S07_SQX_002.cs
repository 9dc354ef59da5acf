/*
 * Runs a negotiation-phase case in which the tester sends a specific-request gp packet, then
 * checks in the capture that it followed the transmitter capability packet and drew an accepting
 * reply. ExecuteTestcase builds the payload from the enum-decoded prefix plus 0x01 and 0x0A and
 * starts the case. It then prompts FID placement and phone alignment, waits for a gp message and
 * stores the capture. ValidateTest must follow it and passes the first stored capture to
 * ValidateSubTest. That method picks the earliest gp packet with packet type 1 and qifam 5 that
 * has a CE Power_Transmitter_Capability message before it, then reports two sub-results: the
 * request and its response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturnStatus = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            #region Test Execution
            if (testCase.TestResultObject.m_IsSelected)
            {
                /* *********************************************************
                 * 9.4 --> 9.03:GC/cap packet from FIDsensitive phone
                 * NOTE: testUserInteractions passed as parameters for console app doubt..
                 * to be set as empty
                 */
                List<byte> SRQ = new List<byte>();
                // The enum-decoded bytes start the payload; the 0x01 appended next equals the
                // packet-type value that ValidateSubTest requires on the gp message.
                SRQ = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RPR_AdvancedFODPower_GC2_Alignment_As_2, -1);
                SRQ.Add(0x01);
                SRQ.Add(0x0A);//specific request enum value
                // Launched with the SRQ payload; the remaining arguments are passed unchanged.
                ObjComm.StartTestCase_V_1_3((int)TestCaseType.RPT_NEG_S07_SQX, CoilType.Primary, SectionID.RPT_NEG_S07_SQX, false, true, SRQ, false, -1, true, 0, false, false);
                // FID placement is prompted before phone alignment, and both come before the wait.
                ObjComm.Pol_UserInteractions(TestAction.FIDPlacement, CoilType.Secondary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Movephone_primaryalignment, CoilType.Auto, true, true, false);
                // Waits, bounded by the one-minute timing parameter, for the gp element from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture is stored per selected run, and only index 0 is read later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));//validation of the capture by passing the globaXpktsInfo
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            #endregion

            return bReturnStatus;
        }

        public override bool ValidateTest()
        {
            bool bReturnStatus = false;

            // When nothing was captured, the result is MANUAL with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {

                bReturnStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bReturnStatus;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturnStatus = false;
            try
            {
                QITestResult qlspcRqst = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/gp packet", 1);
                QITestResult qlspcRqstResp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/gp packet", 2);
                QIMsg spReq = null;
                // FindAll keeps capture order, so the earliest qualifying gp packet is chosen.
                List<QIMsg> get_satus = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.gp);
                foreach (QIMsg qi in get_satus)
                {
                    QIMsgElement ExpDataReq = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.pckt_type);
                    QIMsgElement qifam = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.qifam);
                    // The null checks skip gp packets that lack either decoded element instead of
                    // throwing; a candidate needs packet type 1 and qifam 5.
                    if (ExpDataReq != null && ExpDataReq.DecodedVal == 1 && qifam != null && qifam.DecodedVal == 5)
                    {
                        // A candidate is accepted only if a CE Power_Transmitter_Capability
                        // message comes before its index.
                        QIMsg CE_pckt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Power_Transmitter_Capability, MsgCategory.CE, 0, qi.iMsgInd);
                        if (CE_pckt?.msgType == MsgType.Power_Transmitter_Capability)
                        {
                            spReq = qi;
                            break;
                        }
                    }
                }

                /* Find cap and next packet to cap mgs*/
                if (spReq != null)
                {
                    QIMsgElement packettype = ObjComm.objhelper.GetQIdecodedElement(spReq.iMsgElements, MsgDecodedEnum.pckt_type);
                    QIMsgElement spqifam = ObjComm.objhelper.GetQIdecodedElement(spReq.iMsgElements, MsgDecodedEnum.qifam);
                    // Checks the same values again on the chosen packet; the description prints
                    // qifam's ParamValue in hex after "0x".
                    if (packettype.DecodedVal == 1 && spqifam != null && spqifam.DecodedVal == 5)
                    {
                        qlspcRqst.UpdateTestResult(TestResult.PASS);
                        qlspcRqst.UpdateTestDesc("Tester sent SRQ/gp data packet with payload as 0x" + spqifam.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(spReq.dStartTime, Units.TIMEINSECONDS));
                    }
                    else
                    {
                        qlspcRqst.UpdateTestResult(TestResult.MANUAL);
                        qlspcRqst.UpdateTestDesc("Tester unable to send SRQ/gp data packet.");
                    }
                    // Ties the request sub-result to the packet's global index and its start and
                    // stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qlspcRqst, spReq.GlobalPktIndex, spReq.dStartTime, spReq.dStopTime);
                    // Same lookup as in the loop, used here to word whether the request followed
                    // CFG/ep.
                    QIMsg tokenResp = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Power_Transmitter_Capability, MsgCategory.CE, 0, spReq.iMsgInd);
                    if (tokenResp.msgType == MsgType.Power_Transmitter_Capability)
                        qlspcRqst.UpdateTestDesc("SRQ/gp data packet is sent next immediate to CFG/ep packet");
                    else
                        qlspcRqst.UpdateTestDesc("SRQ/gp data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(qlspcRqst);

                    if (spReq != null)
                    {
                        // The reply is located across the whole capture and matched on qifam.
                        QIMsg RespMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, spReq, MsgDecodedEnum.qifam);
                        if (RespMsg != null)
                        {
                            // gd or rd pass, ND or cd fail, and any other type is MANUAL; the
                            // description names the type in every case.
                            if (RespMsg.msgType == MsgType.gd || RespMsg.msgType == MsgType.rd)
                            {
                                qlspcRqstResp.UpdateTestResult(TestResult.PASS);
                            }
                            else if (RespMsg.msgType == MsgType.ND || RespMsg.msgType == MsgType.cd)
                            {
                                qlspcRqstResp.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                                qlspcRqstResp.UpdateTestResult(TestResult.MANUAL);

                            qlspcRqstResp.UpdateTestDesc("Response for SRQ/gp packet is " + RespMsg.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qlspcRqstResp, RespMsg.GlobalPktIndex, RespMsg.dStartTime, RespMsg.dStopTime);
                        }
                        else
                        {
                            qlspcRqstResp.UpdateTestResult(TestResult.MANUAL);
                            qlspcRqstResp.UpdateTestDesc("No response was generated for SRQ/gp packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qlspcRqstResp.UpdateTestDesc("Tester unable to send SRQ/gp packet ,Verify the setup and rerun");
                        qlspcRqstResp.UpdateTestResult(TestResult.MANUAL);
                    }
                    // Once a request was found, the response sub-result is added on every path.
                    qITest.AddTest(qlspcRqstResp);
                }
                else
                {
                    // When no qualifying request exists, only the request sub-result is reported,
                    // as MANUAL, and the response sub-result is omitted.
                    qlspcRqst.UpdateTestDesc("Tester unable to send SRQ/gp data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qlspcRqst.UpdateTestResult(TestResult.MANUAL);
                    qITest.AddTest(qlspcRqst);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and swallowed, so sub-results already
                // added stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bReturnStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement stausElement;
            // The operator prompt waits on a gp message, checked on its qifam field.
            stausElement = new StatusMessageElement(MsgType.gp, false, 1, MsgDecodedEnum.qifam, null);
            stausElement.strReceivedExpData = "Tester sent SRQ/GP data packet.";
            stausElement.strNotreceivedExpData = "Tester yet to send SRQ/GP data packet, please adjust the coil!";
            statusMessageElements.Add(stausElement);
            return new StatusMessage(statusMessageElements, 1);
        }
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
