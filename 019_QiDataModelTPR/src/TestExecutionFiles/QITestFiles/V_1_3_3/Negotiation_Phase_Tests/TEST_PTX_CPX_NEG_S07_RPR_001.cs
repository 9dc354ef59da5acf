/*
 * Drives one negotiation-phase run in which the tester sends a request whose payload ends in 0x02,
 * 0x39, then checks in the capture that this request came right after the general request and drew
 * an accepting reply. ExecuteTestcase starts the service, launches the case with the SRQ payload,
 * prompts the operator to place the FID and align the phone, and waits for the status message
 * built by AddStatusMsgs. It then stores the captured messages as a QIvalidationhelper.
 * ValidateTest must run after it, because it reads the first stored helper and hands it to
 * ValidateSubTest. ValidateSubTest adds up to three sub-results (phase, request packet, response)
 * to the test result, and it logs exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_RPR_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturnStatus = false;

            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes the service but stores no capture.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            #region Test Execution
            if (testCase.TestResultObject.m_IsSelected)
            {

                /* *********************************************************
                 * 9.2.7.3: TEST_PTX_CPX_NEG_S07_RPR_001
                 * NOTE: testUserInteractions passed as parameters for console app doubt..
                 * to be set as empty
                 */
                List<byte> SRQ = new List<byte>();

                // The enum-decoded bytes start the request payload, and the two bytes appended
                // next complete it; the 0x02 equals the packet-type value that ValidateSubTest
                // requires on the gp message.
                SRQ = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RPR_AdvancedFODPower_GC2_Alignment_As_2, -1);
                SRQ.Add(0x02);
                SRQ.Add(0x39);//rpr enum value
                // SRQ is passed as the tester's payload; the remaining flags and numbers go to
                // StartTestCase_V_1_3 unchanged.
                ObjComm.StartTestCase_V_1_3((int)TestCaseType.NEG_S07_RPR, CoilType.Primary, SectionID.NEG_S07_RPR, false, true, SRQ, false, -1, true, 0, false, false);
                // The prompts run in this order: FID placement on the secondary side, then phone
                // alignment, and both come before the capture wait.
                ObjComm.Pol_UserInteractions(TestAction.FIDPlacement, CoilType.Secondary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Movephone_primaryalignment, CoilType.Auto, true, true, false);
                // Blocks until the element from AddStatusMsgs is seen or the wait limit passes;
                // the messages captured up to then are what validation reads.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added per selected run, which is why ValidateTest reads
                // only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));//validation of the capture by passing the globaXpktsInfo
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            #endregion

            return bReturnStatus;
        }

        public override bool ValidateTest()
        {
            bool bReturnStatus = false;

            // An empty list means ExecuteTestcase stored nothing, as when the case was not
            // selected, so the result becomes MANUAL with a rerun hint instead of FAIL.
            if (qIvalidationhelpers.Count > 0)
            {

                bReturnStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the verdict that ValidateSubTest built up through AddTest, so the
                // parent entry reflects its sub-results.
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
                // The sub-results are numbered 1 to 3 in report order: phase, request packet,
                // response.
                QITestResult qINegotiationPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult qlRprtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ packet", 2);
                QITestResult qlstdrpr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ packet", 3);
                //Finding the Negotiation Phase
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 2);
                if (qiphase != null)
                {
                    // The negotiation check passes when a calibration phase is found before the
                    // negotiation phase's index; the messages of that earlier phase are then
                    // searched for the general request.
                    QIPhaseControl qiPhonetype = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qiphase.index);
                    if (qiPhonetype != null)
                    {//Status1:
                        qINegotiationPhase.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qINegotiationPhase);
                        //Finding the rpr packet irrespective of GRQ packet
                        QIMsg GCmsg = ObjComm.objhelper.GetExpectedQIMessage(qiPhonetype.qIMsgs, MsgType.gc, MsgDecodedEnum.pckt_type, (double)MsgDecodedEnum.general_request);
                        // rprmsg stays null unless the message straight after the GC general
                        // request is a gp whose packet type decodes to 2, and the response check
                        // below depends on that.
                        QIMsg rprmsg = null;
                        if (GCmsg != null)
                        {
                            // Takes only the message immediately after GCmsg, so any other packet
                            // in between counts as the request not being sent next.
                            QIMsg GenReqMsg = ObjComm.objhelper.GetImmediateQImsg(qiPhonetype.qIMsgs, GCmsg, true, MsgDecodedEnum.pckt_type);
                            // The null-conditional sends a missing follow-up message to the MANUAL
                            // branch instead of throwing.
                            if (GenReqMsg?.msgType == MsgType.gp)
                            {
                                QIMsgElement mine1 = ObjComm.objhelper.GetQIdecodedElement(GenReqMsg.iMsgElements, MsgDecodedEnum.pckt_type);
                                if (mine1.DecodedVal == 2)
                                {
                                    rprmsg = GenReqMsg;//Status2: Generate the pass messages
                                    qlRprtest.UpdateTestResult(TestResult.PASS);
                                    qlRprtest.UpdateTestDesc("Tester sent SRQ/rpr data packet at " + StaticHelpers.FormatTime(rprmsg.dStartTime, Units.TIMEINSECONDS));
                                    qlRprtest.UpdateTestDesc("SRQ/rpr is sent next immediate to GRQ/cap packet");
                                    // Links the sub-result to the packet's global index and its
                                    // start and stop times in the report.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qlRprtest, rprmsg.GlobalPktIndex, rprmsg.dStartTime, rprmsg.dStopTime);
                                }
                                else
                                {
                                    qlRprtest.UpdateTestResult(TestResult.MANUAL);
                                    qlRprtest.UpdateTestDesc("SRQ/rpr is not sent next immediate to GRQ/cap packet");
                                }
                            }
                            //Token2
                            else
                            {
                                qlRprtest.UpdateTestResult(TestResult.MANUAL);
                                qlRprtest.UpdateTestDesc("SRQ/rpr is not sent next immediate to GRQ/cap packet");
                            }
                            qITest.AddTest(qlRprtest);
                            // The response is judged only when the request was identified;
                            // otherwise it is MANUAL with a setup hint.
                            if (rprmsg != null)
                            {
                                // The reply is searched across the whole capture, not only the
                                // phase, and is matched on the qifam element.
                                QIMsg SpecReqMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rprmsg, MsgDecodedEnum.qifam);
                                if (SpecReqMsg != null)
                                {
                                    // gd passes, and ND, cd or rd fail; any other reply type
                                    // leaves the sub-result's verdict unchanged, but the
                                    // description still names the type.
                                    if (SpecReqMsg.msgType == MsgType.gd)// Status4: response pass
                                        qlstdrpr.UpdateTestResult(TestResult.PASS);
                                    else if (SpecReqMsg.msgType == MsgType.ND || SpecReqMsg.msgType == MsgType.cd || SpecReqMsg.msgType == MsgType.rd)
                                        qlstdrpr.UpdateTestResult(TestResult.FAIL);
                                    qlstdrpr.UpdateTestDesc("Response for SRQ/rpr packet is " + SpecReqMsg.msgType);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qlstdrpr, SpecReqMsg.GlobalPktIndex, SpecReqMsg.dStartTime, SpecReqMsg.dStopTime);
                                }
                                else
                                {
                                    qlstdrpr.UpdateTestResult(TestResult.MANUAL);
                                    qlstdrpr.UpdateTestDesc("No response was generated for SRQ/rpr packet, verify the setup and rerun");
                                }
                            }//Token3
                            else
                            {
                                qlstdrpr.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                                qlstdrpr.UpdateTestResult(TestResult.MANUAL);
                            }

                            // When the GC request was found, the report lists the phase, request
                            // and response sub-results.
                            qITest.AddTest(qlstdrpr);
                        }//Token1
                        else
                        {
                            // Without a GC general request, only the request sub-result is
                            // reported, as MANUAL, and the response sub-result is not added.
                            qlRprtest.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                            qlRprtest.UpdateTestResult(TestResult.MANUAL);
                            qITest.AddTest(qlRprtest);
                        }
                    }//Token4
                    else
                    {
                        // A negotiation phase with no calibration phase before it gives MANUAL,
                        // not FAIL.
                        qINegotiationPhase.UpdateTestDesc("BSUT could not enter into negotiation Phase,Verify the setup and rerun");
                        qINegotiationPhase.UpdateTestResult(TestResult.MANUAL);
                        qITest.AddTest(qINegotiationPhase);
                    }
                }//Token5
                else
                {
                    // Unlike the other branches for missing data, a negotiation phase that cannot
                    // be found is reported as FAIL.
                    qINegotiationPhase.UpdateTestDesc("Tester failed to send atleat 2 CE packets,Verify the setup and rerun");
                    qINegotiationPhase.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qINegotiationPhase);
                }

            }
            catch (Exception ex)
            {
                // An exception is logged with the case name and swallowed, so any sub-results
                // already added stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return bReturnStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement stausElement;
            // One expected element: a gp message checked on its addl_reqs field, with the two
            // strings shown to the operator once it is seen or while it is still missing.
            stausElement = new StatusMessageElement(MsgType.gp, false, 1, MsgDecodedEnum.addl_reqs, null);
            stausElement.strReceivedExpData = "Tester sent SRQ/RPR data packet.";
            stausElement.strNotreceivedExpData = "Tester yet to send SRQ/RPR data packet, please adjust the coil!";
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
