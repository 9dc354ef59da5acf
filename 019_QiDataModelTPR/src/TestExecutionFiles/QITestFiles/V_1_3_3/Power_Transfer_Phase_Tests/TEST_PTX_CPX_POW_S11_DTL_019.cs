/*
 * Runs one power transfer compliance case in which the tester injects an ADT/6e data packet into
 * the data stream, then grades what was captured. ExecuteTestcase sets up the injection, guides
 * the user through coil placement, waits for the status prompts and appends the captured phase
 * data to qIvalidationhelpers. ValidateTest must run after it, because it reads only the first
 * stored helper and hands it to ValidateSubTest. ValidateSubTest finds a power transfer phase
 * holding ADT/6e, checks the first ADT/6e, then up to four RP, CE, ADT/6e sequences and the BSUT
 * reply to each, adding every graded step to the test case result.
 */
using AppFrameWork;
using StaticHelpers = AppFrameWork.StaticHelpers;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ExecuteTestcase and ValidateTest share data only through base-class members (ObjComm,
    /// testCase, qIvalidationhelpers), so they must run in that order.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_019 : TCExecutionAbstract
    {
        /// <summary>
        /// Payload of the injected ADT/6e packet; each selected run replaces the list, and no other
        /// member of this class reads it.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Returns false on every path because IsComplete is never changed; the useful output of a
        /// run is the helper appended to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool IsComplete = false;
            // Start_Service and Stop_Service are both reached whether or not the case is selected,
            // so an unselected case only opens and closes the service.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // UpdatePayload gets the ADT/6e message type as an int and returns the bytes that
                // follow the type byte.
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_6_Even);
                // The injected packet is the type byte first and then the payload, so a two-byte
                // payload gives a three-byte list.
                List<byte> insertedPacket = new List<byte>() { (int)MsgType.Auxiliary_Data_Transport_6_Even };
                insertedPacket.AddRange(payload);
                CoilType ct = CoilType.EPP5_Xin;
                // Starts capture for the EPP5_Xin coil in the data-stream-without-target section;
                // the built bytes are passed as notAllowedPackets, with bInsertPackets,
                // bSetMsgMask and bTimeout all set.
                ObjComm.StartTestCase_V_1_3(3, coilType: ct, ID: SectionID.DataStreamwithoutTarget, bTimeout: true, notAllowedPackets: insertedPacket, bInsertPackets: true, bSetMsgMask: true);
                // 3. User Interactions while Test case execution
                ObjComm.Pol_UserInteractions((TestAction)TestAction.MoveTesterCoilOnWPC, CoilType.WPC_WatchMode, true, true, false);
                // The coil is placed in watch mode first and then as ct, so the placement matches
                // the coil type given to StartTestCase_V_1_3 and to the stored helper.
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
        /// With no captured helper the whole case is set Invalid and told to re-run; otherwise only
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
        /// Grades in nested steps: phase (sub-result 1), first ADT/6e (2), then for each of four
        /// passes a sequence result (3) and a response result (4). A failing outer step adds its
        /// own Invalid result and skips the inner ones, so a full run adds ten sub-results and the
        /// earliest exit adds one.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never set to true, so the method returns false whatever it grades.
            bool add = false;
            try
            {
                QITestResult qITestPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestPktTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6e Packet", 2);
                // Both of these are reassigned inside the loop before any AddTest, so the
                // instances created here are never added.
                QITestResult qITestInsertedPacketSequence1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult qITestAdtConfigResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/6e Packet", 4);
                // Get phase from QIPhaseControls by checking the Power Transfer phase has ADT/6e message
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_6_Even);
                // Null means no power transfer phase held ADT/6e, which is graded Invalid at the
                // end of the method.
                if (qIPhaseControl != null)
                {
                    // The phase found above serves only as a presence check; grading continues on
                    // the phase that GetMaxPhaseMsgs returns for the same phase type and message.
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_6_Even);
                    qITestPT.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPT, true);
                    // When ADT/6e is found here, its start time, stop time and packet index are
                    // attached to sub-result 2.
                    QIMsg availableMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Auxiliary_Data_Transport_6_Even, 1);
                    if (availableMsg != null)
                    {
                        qITestPktTime.UpdateTestResult(TestResult.PASS);
                        qITestPktTime.UpdateTestDesc("Tester sent ADT/6e packet at " + StaticHelpers.FormatTime(availableMsg.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPktTime, availableMsg.GlobalPktIndex, availableMsg.dStartTime, availableMsg.dStopTime);
                        qITest.AddTest(qITestPktTime, true);
                        // Expected order of one injected sequence: RP, CE, ADT/6e. A pass counts
                        // as complete only when the returned list holds three entries.
                        List<MsgType> listMsgtypes = new List<MsgType> { MsgType.iDigital_RP_Packet, MsgType.iChange_Encoding, MsgType.Auxiliary_Data_Transport_6_Even };
                        List<MsgType> missedmsgtype = null;
                        // Four passes, i = 0 to 3, each passing its index to
                        // GetQImsgSequencefromList to look up another occurrence of the sequence.
                        for (int i = 0; i < 4; i++)
                        {
                            List<QIMsg> qIMsgsList = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, listMsgtypes, out missedmsgtype, i, true);
                            // Fresh result objects for each pass, titled with nthDescription(i +
                            // 1), so pass i = 2 passes 3; both are added at the end of the pass
                            // whatever their grade.
                            qITestInsertedPacketSequence1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            qITestAdtConfigResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/6e Packet", 4);
                            // The null-conditional makes a null list compare unequal to 3, sending
                            // it to the Invalid branch like a short list.
                            if (qIMsgsList?.Count == listMsgtypes.Count)
                            {
                                // RP/0 is graded first. The check on missedmsgtype below may then
                                // mark the sequence Invalid, and a non-zero RP value keeps its
                                // Invalid result when no more than one type is missed.
                                if (qIMsgsList[0].msgType == MsgType.iDigital_RP_Packet)
                                {
                                    // ParamValue 0 is the only RP value graded PASS; the Invalid
                                    // description shows DecodedVal instead.
                                    QIMsgElement qiMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgsList[0].iMsgElements, MsgDecodedEnum.DigitalRPvalCode);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestInsertedPacketSequence1, qIMsgsList[0].GlobalPktIndex, qIMsgsList[0].dStartTime, qIMsgsList[0].dStopTime);
                                    if (qiMsgElement.ParamValue == 0)
                                    {
                                        qITestInsertedPacketSequence1.UpdateTestResult(TestResult.PASS);
                                        qITestInsertedPacketSequence1.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qIMsgsList.First().dStartTime));
                                    }
                                    else
                                    {
                                        qITestInsertedPacketSequence1.UpdateTestResult(TestResult.Invalid);
                                        qITestInsertedPacketSequence1.UpdateTestDesc("Tester sent RP/" + qiMsgElement.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(qIMsgsList.First().dStartTime));
                                    }
                                }
                                // Up to one missed type still counts as a pass unless the reset
                                // value was not 0, and two or more make the sequence Invalid.
                                if (missedmsgtype.Count > 1)
                                {
                                    // For example, a missed count of 2 overrides an RP/0 PASS
                                    // given above, while a count of 1 with RP/0 falls to the next
                                    // branch.
                                    qITestInsertedPacketSequence1.UpdateTestResult(TestResult.Invalid);
                                    qITestInsertedPacketSequence1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6e");
                                }
                                else if (qITestInsertedPacketSequence1.TestResult != TestResult.Invalid)
                                {
                                    // Also reached when the first entry is not RP; then the grade
                                    // rests only on the missed-type count and the result's
                                    // starting value, and timing is remapped to the first packet.
                                    qITestInsertedPacketSequence1.UpdateTestResult(TestResult.PASS);
                                    qITestInsertedPacketSequence1.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/6e at " + StaticHelpers.FormatTime(qIMsgsList.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestInsertedPacketSequence1, qIMsgsList.First().GlobalPktIndex, qIMsgsList.First().dStartTime, qIMsgsList.First().dStopTime);
                                }
                                // Response checking runs even when the sequence was graded
                                // Invalid, as long as an ADT/6e entry is in the list.
                                var msg = qIMsgsList.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_6_Even);
                                if (msg != null)
                                {
                                    var resQiMsg = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, msg, MsgDecodedEnum.DEFAULT);
                                    if (resQiMsg != null)
                                    {
                                        // Call sign or vent pressure replies pass, ACK or a
                                        // proceed-connection error fails, and any other reply type
                                        // keeps its prior grade while still getting a description
                                        // and timing.
                                        if (resQiMsg.msgType == MsgType.iCall_Sign_Response || resQiMsg.msgType == MsgType.iVent_Pressure_Response)
                                            qITestAdtConfigResponse.UpdateTestResult(TestResult.PASS);
                                        else if (resQiMsg.msgType == MsgType.iACK || resQiMsg.msgType == MsgType.iProceed_Connection_Err_Response)
                                            qITestAdtConfigResponse.UpdateTestResult(TestResult.FAIL);
                                        qITestAdtConfigResponse.UpdateTestDesc("BSUT generated " + resQiMsg.msgType.ToString() + " response for ADT/6e packet at" + StaticHelpers.FormatTime(resQiMsg.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestAdtConfigResponse, resQiMsg.GlobalPktIndex, resQiMsg.dStartTime, resQiMsg.dStopTime);
                                    }
                                    else
                                    {
                                        // No reply at all is graded Invalid, not FAIL.
                                        qITestAdtConfigResponse.UpdateTestResult(TestResult.Invalid);
                                        qITestAdtConfigResponse.UpdateTestDesc("No Response is observed for ADT/6e packet at " + StaticHelpers.FormatTime(msg.dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                // An incomplete sequence makes both results of this pass Invalid;
                                // only the sequence result gets a description.
                                qITestInsertedPacketSequence1.UpdateTestResult(TestResult.Invalid);
                                qITestInsertedPacketSequence1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6e for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                qITestAdtConfigResponse.UpdateTestResult(TestResult.Invalid);
                            }
                            // Both results are added on every pass, so the loop adds eight
                            // sub-results unless an exception stops it.
                            qITest.AddTest(qITestInsertedPacketSequence1, true);
                            qITest.AddTest(qITestAdtConfigResponse, true);
                        }
                    }
                    else
                    {
                        // When the chosen phase yields no ADT/6e, the sequence and response checks
                        // are skipped and only sub-result 2 is added.
                        qITestPktTime.UpdateTestResult(TestResult.Invalid);
                        qITestPktTime.UpdateTestDesc("Tester unable to send ADT/6e data packet.");
                        qITest.AddTest(qITestPktTime, true);
                    }
                }
                else
                {
                    // Only sub-result 1 is added on this path.
                    qITestPT.UpdateTestResult(TestResult.Invalid);
                    qITestPT.UpdateTestDesc("Tester unable to send ADT/6e data packet.");
                    qITest.AddTest(qITestPT, true);
                }
            }
            catch (Exception ex)
            {
                // An exception during grading is only logged with the test ID; sub-results added
                // before it stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return add;
        }
        #region "---Status Message---"
        /// <summary>
        /// Builds the two prompts that waitforvalidMsgs shows while waiting: CE for communication,
        /// then ADT/6e, given 1 and 2 as their third arguments; the StatusMessage count of 2
        /// matches the two elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stausMessageList = new List<StatusMessageElement>();
            //Tester staml success message
            StatusMessageElement stmsElement2 = new StatusMessageElement(MsgType.iChange_Encoding, false, 1, MsgDecodedEnum.DEFAULT);
            // Each element holds one text for when its message is received and one for when it is
            // still missing.
            stmsElement2.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stmsElement2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stausMessageList.Add(stmsElement2);

            //STml to validate MsgType: 0x66
            StatusMessageElement stmsElement6 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Even, false, 2, MsgDecodedEnum.DEFAULT);
            stmsElement6.strReceivedExpData = "Tester sent ADT/6e data packet.";
            stmsElement6.strNotreceivedExpData = "Tester yet to send ADT/6e, please adjust the coil!";
            stausMessageList.Add(stmsElement6);

            StatusMessage statusMessage = new StatusMessage(stausMessageList, 2);

            return statusMessage;
        }
        #endregion
        /// <summary>
        /// Calling it throws NotImplementedException; this case does its setup inside
        /// ExecuteTestcase.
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
