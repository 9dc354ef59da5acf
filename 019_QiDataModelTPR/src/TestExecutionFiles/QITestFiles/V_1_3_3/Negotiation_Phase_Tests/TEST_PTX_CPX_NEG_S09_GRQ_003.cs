/*
 * Performs one negotiation-phase check in which the tester is set up to send a GRQ carrying the
 * cap command, then judges the reply. ExecuteTestcase starts the service. When the test is
 * selected it sends the extra data bytes, guides the user through a reset and a PRX coil test,
 * waits for a General_Request, and keeps the capture in qIvalidationhelpers. ValidateTest must run
 * afterwards, because it judges only that first capture and fails the test when there is none.
 * ValidateSubTest selects the GRQ/cap that follows an SRQ-rpr PowerClass query, and step two
 * passes only for a Power_Transmitter_Capability reply.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_GRQ_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // Because the service starts before the selection check, it runs and is stopped for
            // every test, selected or not.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, MsgType.Specific_Request);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstExDataMags = new List<byte>();
                lstExDataMags = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TestingGRQdataheldinNULL, -1/*No multipleval of testdet*/);// GRQ data held in NUL
                // The cap command byte goes last in the list; ValidateSubTest looks for a
                // General_Request whose decoded CMD matches this same value, so change both
                // together.
                lstExDataMags.Add((byte)NegotiationPacketsGRQPacketsCmdEnum.cap);
                ObjComm.StartTestCase_V_1_3(30, CoilType.PRX, SectionID.NEGOT_S09, false, true, lstExDataMags);
                // The coil reset with no coil is requested before the TEST action on the PRX coil,
                // and these two calls must stay in this order.
                ObjComm.Pol_UserInteractions(TestAction.ST_RESET_Coil, CoilType.NONE, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.TEST, CoilType.PRX, true, true, false);

                // Waits at most the two-minute timing parameter; the status message from
                // AddStatusMsgs tells the user whether the General_Request has arrived yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Whatever was captured when the wait ended is stored here; ValidateTest reads
                // only this first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA_NA_NA_NA, CoilType.PRX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bReturn;
        }

        public override bool ValidateTest()
        {
            bool bReturn = false;
            // No entry here means nothing was captured, as happens when the test is not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", (int)ValidationStep.NA);
            }

            return bReturn;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool btestresult = false;
            try
            {
                QITestResult qiSubStep1Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/cap packet", (int)ValidationStep.One);
                QITestResult qiSubStep2Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/cap packet", (int)ValidationStep.Two);
                

                QIMsg objQIMsg = null;
                // Each General_Request is checked in list order; the first whose CMD decodes to
                // cap and whose preceding SRQ-rpr query decodes to PowerClass is chosen, ending
                // the search.
                List<QIMsg> lstGRQMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);
                foreach (QIMsg msg in lstGRQMsgs)
                {
                    QIMsgElement qIdecodedMsgEle = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.CMD);
                    if (qIdecodedMsgEle.DecodedVal == (double)NegotiationPacketsGRQPacketsCmdEnum.cap)
                    {
                        // Since the type of the returned message is checked again, a result that
                        // isn't SRQ_RPR is treated as a miss, and the next GRQ is tried.
                        QIMsg objQIMsgPrevSRQrpr = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SRQ_RPR, MsgCategory.QUERY, 0, msg.iMsgInd);
                        if (objQIMsgPrevSRQrpr != null && objQIMsgPrevSRQrpr.msgType == MsgType.SRQ_RPR)
                        {
                            QIMsgElement DecodedPowerClassSRQrpr = ObjComm.objhelper.GetQIdecodedElement(objQIMsgPrevSRQrpr.iMsgElements, MsgDecodedEnum.CMD);
                            if (DecodedPowerClassSRQrpr != null && DecodedPowerClassSRQrpr.DecodedVal == (double)SRQrprCmdEnum.PowerClass)
                            {
                                objQIMsg = msg;
                                break;
                            }
                        }

                    }
                }
                if (objQIMsg != null)
                {
                    
                    // Step one passes once a candidate is found; the adjacency test below only
                    // changes the wording added to the description.
                    qiSubStep1Result.UpdateTestResult(TestResult.PASS);
                    qiSubStep1Result.UpdateTestDesc("Tester sent GRQ/cap data packet at " + StaticHelpers.FormatTime(objQIMsg.dStartTime), (int)ValidationStep.NA);

                    QIMsg PrevQuery = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SRQ_RPR, MsgCategory.QUERY, 0, objQIMsg.iMsgInd);
                    if (PrevQuery.msgType == MsgType.SRQ_RPR)
                        qiSubStep1Result.UpdateTestDesc("GRQ/cap data packet is sent next immediate to SRQ-rpr packet",(int)ValidationStep.NA);
                    else qiSubStep1Result.UpdateTestDesc("GRQ/cap data packet is not sent next immediate to SRQ-rpr packet", (int)ValidationStep.NA);
                   


                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubStep1Result, objQIMsg.GlobalPktIndex, objQIMsg.dStartTime, objQIMsg.dStopTime);
                    qITest.AddTest(qiSubStep1Result, true);

                  

                    //Verify responses to GRQ cap packet
                    if (objQIMsg != null)
                    {

                        // Looks up the reply to the chosen GRQ in the same capture; if none is
                        // found, step two fails with a message saying so.
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, objQIMsg, MsgDecodedEnum.Data);
                        if (Response != null)
                        {
                            // Only a Power_Transmitter_Capability reply passes; anything else,
                            // such as DATA, fails, and the reply type is named in the description
                            // either way.
                            if (Response.msgType == MsgType.Power_Transmitter_Capability)
                                qiSubStep2Result.UpdateTestResult(TestResult.PASS);
                            else
                                qiSubStep2Result.UpdateTestResult(TestResult.FAIL);

                            qiSubStep2Result.UpdateTestDesc("Response for GRQ/cap packet is " + Response.msgType, (int)ValidationStep.NA);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubStep2Result, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                        }
                        else
                        {
                            qiSubStep2Result.UpdateTestResult(TestResult.FAIL);
                            qiSubStep2Result.UpdateTestDesc("No response was generated for GRQ/cap packet", (int)ValidationStep.NA);
                        }
                    }
                    else
                    {
                        qiSubStep2Result.UpdateTestDesc("Tester unable to send GRQ/cap packet ,Verify the setup and rerun", (int)ValidationStep.NA);
                        qiSubStep2Result.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(qiSubStep2Result, true);

                }
                else
                {
                    // When no qualifying GRQ/cap exists, only a failed step one is added, and no
                    // step two result appears on qITest.
                    qiSubStep1Result.UpdateTestDesc("Tester unable to send GRQ/cap data packet next immediate to SRQ-rpr packet, Verfy the setup and rerun.", (int)ValidationStep.NA);
                    qiSubStep1Result.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiSubStep1Result, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions go to the debug log at Info level without being rethrown, so
                // sub-steps added earlier stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return btestresult;
        }

   
        /// <summary>
        /// Supplies waitforvalidMsgs with a single status element: a General_Request decoded as
        /// Data under step one, holding one text for when it is received and one for while it is
        /// still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusmsgs = new List<StatusMessageElement>();
            StatusMessageElement objSMele = new StatusMessageElement(MsgType.General_Request, false, (int)ValidationStep.One, MsgDecodedEnum.Data);
            objSMele.strReceivedExpData = $"Tester sent GRQ/CAP data packet.";
            objSMele.strNotreceivedExpData = "Tester yet to send GRQ/CAP data packet, please adjust the coil!";
            lstStatusmsgs.Add(objSMele);

            return new StatusMessage(lstStatusmsgs, (int)ValidationStep.One);
        }
    }
}
