/*
 * Runs a power transfer compliance case in which the tester injects an ADT/6o data packet and the
 * captured traffic is graded afterwards. ExecuteTestcase builds the packet, starts capture with
 * insertion enabled, guides coil placement, waits for the CE and ADT/6o prompts and appends the
 * captured data to qIvalidationhelpers. ValidateTest runs next and grades only the first stored
 * helper through ValidateSubTest. ValidateSubTest checks the power transfer phase, the first
 * ADT/6o, four RP, CE, ADT/6o sequences and the BSUT reply to each, adding every graded step to
 * the test case result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using StaticHelpers = AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Members rely on base-class state (ObjComm, testCase, qIvalidationhelpers), which
    /// ExecuteTestcase fills before ValidateTest reads it.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_020 : TCExecutionAbstract
    {
        /// <summary>
        /// Payload of the injected ADT/6o packet, replaced on each selected run and read nowhere
        /// else in this class.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// IsComplete is never changed, so this returns false on every path; the captured helper is
        /// the real output.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool IsComplete = false;
            // The service is opened and closed on both the selected and unselected paths.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // UpdatePayload gets the ADT/6o type as an int and returns the bytes placed after
                // the type byte.
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_6_Odd);

                // Type byte first, then the payload; for example a three-byte payload gives a
                // four-byte packet.
                List<byte> insertedPacket = new List<byte>() { (int)MsgType.Auxiliary_Data_Transport_6_Odd };
                insertedPacket.AddRange(payload);
                CoilType ct = CoilType.EPP5_Xin;
                // Capture runs for the EPP5_Xin coil in the data-stream-without-target section,
                // with the built bytes passed as notAllowedPackets and insertion, message mask and
                // timeout all enabled.
                ObjComm.StartTestCase_V_1_3(3, coilType: ct, ID: SectionID.DataStreamwithoutTarget, bTimeout: true, notAllowedPackets: insertedPacket, bInsertPackets: true, bSetMsgMask: true);
                // 3. User Interactions while Test case execution
                ObjComm.Pol_UserInteractions((TestAction)TestAction.MoveTesterCoilOnWPC, CoilType.WPC_WatchMode, true, true, false);
                // Watch-mode placement comes first, then placement as ct, the same coil type later
                // stored with the captured helper.
                ObjComm.Pol_UserInteractions((TestAction)TestAction.MoveTesterCoilOnWPC, ct, true, true, false);
                // 4. Update the Status messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //5. Get the updated messages.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultValue, ct));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return IsComplete;
        }

        /// <summary>
        /// Without a captured helper the case becomes Invalid with a re-run prompt; otherwise only
        /// the helper at index 0 is graded.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isvalidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isvalidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isvalidated;
        }
        /// <summary>
        /// Grades outer steps before inner ones: phase (sub-result 1), first ADT/6o (2), then per
        /// pass a sequence result (3) and a response result (4). An outer failure adds one Invalid
        /// result and stops there, so a complete run adds ten sub-results.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Stays false, so callers get the outcome through the added sub-results, not the
            // return value.
            bool add = false;
            try
            {
                QITestResult qITestPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestPktTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6o Packet", 2);
                // Reassigned in the loop before being added, so these first instances never reach
                // qITest.
                QITestResult qITestInsertedPacketSequence1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult qITestAdtConfigResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/6o Packet", 4);
                // Get phase from QIPhaseControls by checking the Power Transfer phase has ADT/6o message
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_6_Odd);
                // Null means no power transfer phase held ADT/6o; that case is graded Invalid in
                // the last else.
                if (qIPhaseControl != null)
                {
                    // Grading moves to the phase GetMaxPhaseMsgs returns for the same phase type
                    // and message; the earlier lookup only proved ADT/6o exists.
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_6_Odd);
                    qITestPT.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPT, true);
                    // When found, this packet's timing and index are attached to sub-result 2.
                    QIMsg availableMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Auxiliary_Data_Transport_6_Odd, 1);
                    if (availableMsg != null)
                    {
                        qITestPktTime.UpdateTestResult(TestResult.PASS);
                        qITestPktTime.UpdateTestDesc("Tester sent ADT/6o packet at " + StaticHelpers.FormatTime(availableMsg.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPktTime, availableMsg.GlobalPktIndex, availableMsg.dStartTime, availableMsg.dStopTime);
                        qITest.AddTest(qITestPktTime, true);
                        // One expected sequence in order: RP, CE, ADT/6o; a pass is complete only
                        // when three entries come back.
                        List<MsgType> listMsgtypes = new List<MsgType> { MsgType.iDigital_RP_Packet, MsgType.iChange_Encoding, MsgType.Auxiliary_Data_Transport_6_Odd };
                        List<MsgType> missedmsgtype = null;
                        // Passes i = 0 to 3 hand their index to GetQImsgSequencefromList to reach
                        // each further occurrence.
                        for (int i = 0; i < 4; i++)
                        {
                            // missedmsgtype comes back through the out parameter and is read only
                            // when three entries were returned.
                            List<QIMsg> qIMsgsList = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, listMsgtypes, out missedmsgtype, i, true);
                            // Titles use nthDescription(i + 1), so pass i = 0 passes 1; new
                            // objects keep each pass's grades separate.
                            qITestInsertedPacketSequence1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            qITestAdtConfigResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/6o Packet", 4);
                            // A null list compares unequal to the count and is graded like a short
                            // one.
                            if (qIMsgsList?.Count == listMsgtypes.Count)
                            {
                                // The RP value is graded here. The missed-type check below does
                                // not replace an Invalid RP grade with Passed.
                                bool rpValueOk = true;
                                // When the first entry is not RP, rpValueOk stays true and the
                                // grade depends on the missed-type count alone.
                                if (qIMsgsList[0].msgType == MsgType.iDigital_RP_Packet)
                                {
                                    QIMsgElement qiMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgsList[0].iMsgElements, MsgDecodedEnum.DigitalRPvalCode);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestInsertedPacketSequence1, qIMsgsList[0].GlobalPktIndex, qIMsgsList[0].dStartTime, qIMsgsList[0].dStopTime);
                                    // Only an RP value of 0 passes; any other value records
                                    // DecodedVal in the description.
                                    if (qiMsgElement.ParamValue == 0)
                                    {
                                        qITestInsertedPacketSequence1.UpdateTestResult(TestResult.PASS);
                                        qITestInsertedPacketSequence1.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qIMsgsList.First().dStartTime));
                                    }
                                    else
                                    {
                                        // Cleared so the PASS branch below cannot overwrite the
                                        // Invalid grade given for a non-zero RP value.
                                        rpValueOk = false;
                                        qITestInsertedPacketSequence1.UpdateTestResult(TestResult.Invalid);
                                        qITestInsertedPacketSequence1.UpdateTestDesc("Tester sent RP/" + qiMsgElement.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(qIMsgsList.First().dStartTime));
                                    }
                                }
                                // For example, one missed type with RP/0 ends as PASS, and two
                                // missed types end as Invalid even after RP/0.
                                if (missedmsgtype.Count > 1)
                                {
                                    qITestInsertedPacketSequence1.UpdateTestResult(TestResult.Invalid);
                                    qITestInsertedPacketSequence1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o");
                                }
                                else if (rpValueOk)
                                {
                                    // Restates PASS with the whole-sequence description and maps
                                    // timing to the first packet.
                                    qITestInsertedPacketSequence1.UpdateTestResult(TestResult.PASS);
                                    qITestInsertedPacketSequence1.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/6o at " + StaticHelpers.FormatTime(qIMsgsList.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestInsertedPacketSequence1, qIMsgsList[0].GlobalPktIndex, qIMsgsList[0].dStartTime, qIMsgsList[0].dStopTime);
                                }
                                // Reply checking runs even after an Invalid sequence grade, as
                                // long as an ADT/6o entry is present.
                                var msg = qIMsgsList.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_6_Odd);
                                if (msg != null)
                                {
                                    var resQiMsg = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, msg, MsgDecodedEnum.DEFAULT);
                                    if (resQiMsg != null)
                                    {
                                        // Call sign or vent pressure replies pass, ACK or a
                                        // proceed-connection error fails, and other reply types
                                        // keep their prior grade but still get description and
                                        // timing.
                                        if (resQiMsg.msgType == MsgType.iCall_Sign_Response || resQiMsg.msgType == MsgType.iVent_Pressure_Response)
                                            qITestAdtConfigResponse.UpdateTestResult(TestResult.PASS);
                                        else if (resQiMsg.msgType == MsgType.iACK || resQiMsg.msgType == MsgType.iProceed_Connection_Err_Response)
                                            qITestAdtConfigResponse.UpdateTestResult(TestResult.FAIL);
                                        qITestAdtConfigResponse.UpdateTestDesc("BSUT generated " + resQiMsg.msgType.ToString() + " response for ADT/6o packet at" + StaticHelpers.FormatTime(resQiMsg.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestAdtConfigResponse, resQiMsg.GlobalPktIndex, resQiMsg.dStartTime, resQiMsg.dStopTime);
                                    }
                                    else
                                    {
                                        // A missing reply is graded Invalid rather than FAIL.
                                        qITestAdtConfigResponse.UpdateTestResult(TestResult.Invalid);
                                        qITestAdtConfigResponse.UpdateTestDesc("No Response is observed for ADT/6o packet at " + StaticHelpers.FormatTime(msg.dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                // Both results become Invalid; only the sequence result gets a
                                // description.
                                qITestInsertedPacketSequence1.UpdateTestResult(TestResult.Invalid);
                                qITestInsertedPacketSequence1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                qITestAdtConfigResponse.UpdateTestResult(TestResult.Invalid);
                            }
                            // Two results are added each pass, eight in all unless an exception
                            // cuts the loop short.
                            qITest.AddTest(qITestInsertedPacketSequence1, true);
                            qITest.AddTest(qITestAdtConfigResponse, true);
                        }
                    }
                    else
                    {
                        // Only sub-result 2 is added here; sequence and reply checks are skipped.
                        qITestPktTime.UpdateTestResult(TestResult.Invalid);
                        qITestPktTime.UpdateTestDesc("Tester unable to send ADT/6o data packet.");
                        qITest.AddTest(qITestPktTime, true);
                    }
                }
                else
                {
                    // Only sub-result 1 is added on this path.
                    qITestPT.UpdateTestResult(TestResult.Invalid);
                    qITestPT.UpdateTestDesc("Tester unable to send ADT/6o data packet.");
                    qITest.AddTest(qITestPT, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test ID; sub-results already added stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return add;
        }
        #region "---Status Message---"
        /// <summary>
        /// Prompts for waitforvalidMsgs: CE for communication, then ADT/6o, with 1 and 2 as their
        /// third arguments and a StatusMessage count of 2 matching the two elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stausMessageList = new List<StatusMessageElement>();
            //Tester staml success message
            StatusMessageElement stmsElement2 = new StatusMessageElement(MsgType.iChange_Encoding, false, 1, MsgDecodedEnum.DEFAULT);
            stmsElement2.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stmsElement2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stausMessageList.Add(stmsElement2);

            //STml to validate MsgType: 0x67
            StatusMessageElement stmsElement6 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Odd, false, 2, MsgDecodedEnum.DEFAULT);
            // Received and not-received texts tell the user whether the injected packet was seen
            // yet.
            stmsElement6.strReceivedExpData = "Tester sent ADT/6o data packet.";
            stmsElement6.strNotreceivedExpData = "Tester yet to send ADT/6o, please adjust the coil!";
            stausMessageList.Add(stmsElement6);

            StatusMessage statusMessage = new StatusMessage(stausMessageList, 2);

            return statusMessage;
        }
        #endregion
        /// <summary>
        /// Calling it throws NotImplementedException.
        /// </summary>
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Calling it throws NotImplementedException.
        /// </summary>
        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
