/*
 * Runs one negotiation-phase check in which the tester is set up to send a GRQ carrying the id
 * command, then judges the reply. ExecuteTestcase starts the service. For a selected test it sends
 * the extra data bytes, asks the user to reset and then test with the PRX coil, waits for a
 * General_Request, and stores the capture in qIvalidationhelpers. ValidateTest relies on that
 * capture, so it must run afterwards; without one it fails the test with a setup hint.
 * ValidateSubTest picks the GRQ/id that follows an SRQ-rpr PowerClass query and passes step two
 * only when the reply is a DATA packet.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_GRQ_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // Started ahead of the selection check, so the Stop_Service call at the end always has
            // a running service to stop.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, MsgType.Specific_Request);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstExDataMags = new List<byte>();
                lstExDataMags = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TestingGRQdataheldinNULL, -1/*No multipleval of testdet*/);// GRQ data held in NUL
                // The appended byte is the id command value; the search in ValidateSubTest
                // compares decoded CMD values against this same value, so the two must stay in
                // step.
                lstExDataMags.Add((byte)NegotiationPacketsGRQPacketsCmdEnum.id);
                ObjComm.StartTestCase_V_1_3(30, CoilType.PRX, SectionID.NEGOT_S09, false, true, lstExDataMags);
                // Reset with no coil comes first; the TEST action with the PRX coil follows on the
                // next call, and that order is kept.
                ObjComm.Pol_UserInteractions(TestAction.ST_RESET_Coil, CoilType.NONE, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.TEST, CoilType.PRX, true, true, false);

                // Blocks until the capture is done or the two-minute timing parameter runs out,
                // using AddStatusMsgs to report whether the General_Request was seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The message list is taken once the wait is over, and ValidateTest later uses
                // only this first helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA_NA_NA_NA, CoilType.PRX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bReturn;
        }

        public override bool ValidateTest()
        {
            bool bReturn = false;
            // A count of zero means ExecuteTestcase stored no capture, for example for an
            // unselected test.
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
                QITestResult qiSubStep1Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/id packet", (int)ValidationStep.One);
                QITestResult qiSubStep2Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", (int)ValidationStep.Two);
                

                QIMsg objQIMsg = null;
                // Walks all General_Request messages in list order and keeps the first one whose
                // CMD decodes to id and whose preceding SRQ-rpr query carries the PowerClass
                // command.
                List<QIMsg> lstGRQMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);
                foreach (QIMsg msg in lstGRQMsgs)
                {
                    QIMsgElement qIdecodedMsgEle = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.CMD);
                    if (qIdecodedMsgEle.DecodedVal == (double)NegotiationPacketsGRQPacketsCmdEnum.id)
                    {
                        // A non-null result of a type other than SRQ_RPR is treated like no
                        // result, and the loop goes on to the next candidate.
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
                    
                    // Finding a candidate is enough to pass step one; the following adjacency
                    // check only chooses which sentence to add to the description.
                    qiSubStep1Result.UpdateTestResult(TestResult.PASS);
                    qiSubStep1Result.UpdateTestDesc("Tester sent GRQ/id data packet at " + StaticHelpers.FormatTime(objQIMsg.dStartTime), (int)ValidationStep.NA);

                    QIMsg PrevQuery = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SRQ_RPR, MsgCategory.QUERY, 0, objQIMsg.iMsgInd);
                    if (PrevQuery.msgType == MsgType.SRQ_RPR)
                        qiSubStep1Result.UpdateTestDesc("GRQ/id data packet is sent next immediate to SRQ-rpr packet",(int)ValidationStep.NA);
                    else qiSubStep1Result.UpdateTestDesc("GRQ/id data packet is not sent next immediate to SRQ-rpr packet", (int)ValidationStep.NA);
                   


                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubStep1Result, objQIMsg.GlobalPktIndex, objQIMsg.dStartTime, objQIMsg.dStopTime);
                    qITest.AddTest(qiSubStep1Result, true);

                  

                    //Verify responses to GRQ id packet
                    if (objQIMsg != null)
                    {

                        // Fetches the reply to the chosen GRQ from the same capture; without one,
                        // step two is failed with its own message.
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, objQIMsg, MsgDecodedEnum.Data);
                        if (Response != null)
                        {
                            // Only a DATA reply passes; any other type, such as a NACK, fails, and
                            // the reply type is written into the description in both cases.
                            if (Response.msgType == MsgType.DATA)
                                qiSubStep2Result.UpdateTestResult(TestResult.PASS);
                            else
                                qiSubStep2Result.UpdateTestResult(TestResult.FAIL);

                            qiSubStep2Result.UpdateTestDesc("Response for GRQ/id packet is " + Response.msgType, (int)ValidationStep.NA);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubStep2Result, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                        }
                        else
                        {
                            qiSubStep2Result.UpdateTestResult(TestResult.FAIL);
                            qiSubStep2Result.UpdateTestDesc("No response was generated for GRQ/id packet", (int)ValidationStep.NA);
                        }
                    }
                    else
                    {
                        qiSubStep2Result.UpdateTestDesc("Tester unable to send GRQ/id packet ,Verify the setup and rerun", (int)ValidationStep.NA);
                        qiSubStep2Result.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(qiSubStep2Result, true);

                }
                else
                {
                    // When no qualifying GRQ/id was found, step one alone is added as failed and
                    // step two is never recorded.
                    qiSubStep1Result.UpdateTestDesc("Tester unable to send GRQ/id data packet next immediate to SRQ-rpr packet, Verfy the setup and rerun.", (int)ValidationStep.NA);
                    qiSubStep1Result.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiSubStep1Result, true);
                }

            }
            catch (Exception ex)
            {
                // An exception is written to the debug log at Info level and swallowed, leaving
                // any sub-steps already added on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return btestresult;
        }

   
        /// <summary>
        /// Creates the single status element used while waiting: a General_Request decoded as Data
        /// under step one, carrying a text for the received case and another for the
        /// not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusmsgs = new List<StatusMessageElement>();
            StatusMessageElement objSMele = new StatusMessageElement(MsgType.General_Request, false, (int)ValidationStep.One, MsgDecodedEnum.Data);
            objSMele.strReceivedExpData = $"Tester sent GRQ/ID data packet.";
            objSMele.strNotreceivedExpData = "Tester yet to send GRQ/ID data packet, please adjust the coil!";
            lstStatusmsgs.Add(objSMele);

            return new StatusMessage(lstStatusmsgs, (int)ValidationStep.One);
        }
    }
}
