/*
 * Drives one negotiation-phase check in which the tester is set up to send a GRQ carrying the NULL
 * command, then judges the reply. ExecuteTestcase starts the service. For a selected test it sends
 * the extra data bytes, walks the user through a coil reset and the PRX test, waits for a
 * General_Request, and stores the captured messages in qIvalidationhelpers. ValidateTest must come
 * after it, since it judges only the first stored capture and fails the test when none exists.
 * ValidateSubTest finds the GRQ/null that follows an SRQ-rpr PowerClass query, and passes step two
 * only if the reply is a NACK.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_GRQ_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The service is started before the selection check, so it runs, and is stopped at the
            // end, even for an unselected test.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, MsgType.Specific_Request);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstExDataMags = new List<byte>();
                lstExDataMags = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TestingGRQdataheldinNULL, -1/*No multipleval of testdet*/);// GRQ data held in NUL
                // The last byte is the GRQ command under test. ValidateSubTest searches for a
                // General_Request whose decoded CMD equals this same NULL value, so both places
                // must change together.
                lstExDataMags.Add((byte)NegotiationPacketsGRQPacketsCmdEnum.NULL);
                ObjComm.StartTestCase_V_1_3(30, CoilType.PRX, SectionID.NEGOT_S09, false, true, lstExDataMags);
                // The user is first asked to reset with no coil, and only on the next call to run
                // the test on the PRX coil, so these two calls keep this order.
                ObjComm.Pol_UserInteractions(TestAction.ST_RESET_Coil, CoilType.NONE, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.TEST, CoilType.PRX, true, true, false);

                // Waits, bounded by the two-minute timing parameter, while the status message
                // built by AddStatusMsgs reports whether the General_Request has arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Messages are read only after the wait returns, so the helper holds whatever was
                // captured up to then; ValidateTest reads only this first helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA_NA_NA_NA, CoilType.PRX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bReturn;
        }

        public override bool ValidateTest()
        {
            bool bReturn = false;
            // An empty list means nothing was captured, as when the test was not selected.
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
                QITestResult qiSubStep1Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/null packet", (int)ValidationStep.One);
                QITestResult qiSubStep2Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/null packet", (int)ValidationStep.Two);
                

                QIMsg objQIMsg = null;
                // Candidates are taken in list order. The first General_Request whose CMD decodes
                // to NULL and whose preceding SRQ-rpr query decodes to PowerClass is kept, and the
                // search stops there.
                List<QIMsg> lstGRQMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);
                foreach (QIMsg msg in lstGRQMsgs)
                {
                    QIMsgElement qIdecodedMsgEle = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.CMD);
                    if (qIdecodedMsgEle.DecodedVal == (double)NegotiationPacketsGRQPacketsCmdEnum.NULL)
                    {
                        // The returned message's type is checked again, so a non-null result of
                        // another type counts as no match and the search moves on to the next GRQ.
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
                    
                    // Step one passes as soon as a candidate exists; the adjacency lines below
                    // only add text to its description and never change this result.
                    qiSubStep1Result.UpdateTestResult(TestResult.PASS);
                    qiSubStep1Result.UpdateTestDesc("Tester sent GRQ/null data packet at " + StaticHelpers.FormatTime(objQIMsg.dStartTime), (int)ValidationStep.NA);

                    QIMsg PrevQuery = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SRQ_RPR, MsgCategory.QUERY, 0, objQIMsg.iMsgInd);
                    if (PrevQuery.msgType == MsgType.SRQ_RPR)
                        qiSubStep1Result.UpdateTestDesc("GRQ/null data packet is sent next immediate to SRQ-rpr packet",(int)ValidationStep.NA);
                    else qiSubStep1Result.UpdateTestDesc("GRQ/null data packet is not sent next immediate to SRQ-rpr packet", (int)ValidationStep.NA);
                   


                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubStep1Result, objQIMsg.GlobalPktIndex, objQIMsg.dStartTime, objQIMsg.dStopTime);
                    qITest.AddTest(qiSubStep1Result, true);

                  

                    //Verify responses to GRQ null packet
                    if (objQIMsg != null)
                    {

                        // Looks up the reply to the chosen GRQ in the same capture; a null result
                        // means none was found, and step two then fails.
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, objQIMsg, MsgDecodedEnum.Data);
                        if (Response != null)
                        {
                            // Only a NACK passes here; any other reply type, such as DATA, fails,
                            // and its type name goes into the description either way.
                            if (Response.msgType == MsgType.NACK)
                                qiSubStep2Result.UpdateTestResult(TestResult.PASS);
                            else
                                qiSubStep2Result.UpdateTestResult(TestResult.FAIL);

                            qiSubStep2Result.UpdateTestDesc("Response for GRQ/null packet is " + Response.msgType, (int)ValidationStep.NA);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubStep2Result, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                        }
                        else
                        {
                            qiSubStep2Result.UpdateTestResult(TestResult.FAIL);
                            qiSubStep2Result.UpdateTestDesc("No response was generated for GRQ/null packet", (int)ValidationStep.NA);
                        }
                    }
                    else
                    {
                        qiSubStep2Result.UpdateTestDesc("Tester unable to send GRQ/null packet ,Verify the setup and rerun", (int)ValidationStep.NA);
                        qiSubStep2Result.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(qiSubStep2Result, true);

                }
                else
                {
                    // With no qualifying GRQ only a failed step one is added, and no step two
                    // result reaches qITest.
                    qiSubStep1Result.UpdateTestDesc("Tester unable to send GRQ/null data packet next immediate to SRQ-rpr packet, Verfy the setup and rerun.", (int)ValidationStep.NA);
                    qiSubStep1Result.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiSubStep1Result, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level and not rethrown; sub-steps already added to
                // qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return btestresult;
        }

   
        /// <summary>
        /// Builds the single status element that waitforvalidMsgs uses: a General_Request decoded
        /// as Data under step one, with one text for the received case and one for the
        /// not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusmsgs = new List<StatusMessageElement>();
            StatusMessageElement objSMele = new StatusMessageElement(MsgType.General_Request, false, (int)ValidationStep.One, MsgDecodedEnum.Data);
            objSMele.strReceivedExpData = $"Tester sent GRQ/null data packet.";
            objSMele.strNotreceivedExpData = "Tester yet to send GRQ/null data packet, please adjust the coil!";
            lstStatusmsgs.Add(objSMele);

            return new StatusMessage(lstStatusmsgs, (int)ValidationStep.One);
        }
    }
}
