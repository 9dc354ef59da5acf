/*
 * Defines two Qi power transfer phase test cases that differ only in the auxiliary data transport
 * message they drive and check: the first uses the even ADT/3 type, the second the odd one.
 * ExecuteTestcase loads one looping tester packet, starts the test, drives two user steps, waits
 * for status messages and stores the capture in qIvalidationhelpers. ValidateTest passes the first
 * stored helper to ValidateSubTest. That method grades, in turn, entry to the power transfer
 * phase, the timing of the first ADT/3 packet after extended sync, the responses to the first five
 * ADT/3 packets and the spread of those responses, appending each result to the test's result
 * object. ExecuteTestcase must run before ValidateTest, because only it fills qIvalidationhelpers.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using TelroTra;
using QiDataResultsModel;
using System.Windows.Forms.DataVisualization.Charting;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case for the even ADT/3 packet, relying on the inherited ObjComm, testCase and
    /// qIvalidationhelpers: execution fills the helper list and validation reads it.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_ADT_005 : TCExecutionAbstract
    {
        /// <summary>
        /// When the case is selected, loads one packet for the tester to loop, starts the test on
        /// coil type 6, drives two user steps and waits for status messages before storing the
        /// capture. Stop_Service runs whether or not the case was selected. The outcome is carried
        /// by the stored capture and later validation, not by the returned bResult.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;

            // The service is started before the selection check, so an unselected case still
            // starts and stops it but stores no helper, and ValidateTest then reports FAIL.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> ListofPackets = new List<QiPacket>();
                // The packet is built from constructor arguments 3, 0 and 0x36, and its payload
                // comes from UpdatePayload with the same 0x36 value; the odd-packet class below
                // differs here only in using 0x37.
                QiPacket CommPacket = new QiPacket(3, 0, 0x36);
                CommPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x36));//Setting the Payload 
                CommPacket.PreambleCount = 0; //Transmitter preamble for this protocol
                CommPacket.enableRandomPayload = true;
                ListofPackets.Add(CommPacket);
                CoilType coiltype = CoilType.Type_6;
                // Clears state left by an earlier test case before this case's packet list is
                // loaded and the test is started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, 0x00, ListofPackets);

                // The experiment ID is TEST_PTX5COMMON_MISC_SMOKE_001 cast to int, used with coil
                // type 6 and section SID_11; both classes pass the same values.
                ObjComm.StartTestCase_V_1_3((int)(TestParametersCoilType2AExperimentID.TEST_PTX5COMMON_MISC_SMOKE_001), coiltype, SectionID.SID_11);

                // The first user interaction passes CoilType.Type_1, while the handoff below
                // passes the case's coil type 6.
                ObjComm.Pol_UserInteractions(TestAction.SetTPPStarted, CoilType.Type_1);

                ObjComm.Pol_UserInteractions(TestAction.SetCommTPPHandoff, coiltype);

                #region "Wait for Valid messages"
                // Waits using the value 10, the two-minute delay and the framework update count,
                // reporting progress through the two status elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion

                // The capture is tagged as the main subtest with coil type 6; ValidateTest reads
                // only the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainTest, coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        /// <summary>
        /// Validates with the first stored helper. An empty list, as left when the case was not
        /// selected, sets the overall result to FAIL with a re-run hint. Pass or fail is read from
        /// TestResultObject rather than from the returned flag.
        /// </summary>
        public override bool ValidateTest()
        {
            bool validateResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                validateResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                #region "Subtest Result check and Update subtest 1"
                // After the subtests are added, the object's own current TestResult is passed back
                // into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                #endregion
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return validateResult;
        }

        /// <summary>
        /// Grades subtests in order, and each later check runs only if the earlier gate succeeded:
        /// phase entry (index 1), first ADT/3e timing (2), responses to five packets (3, repeated),
        /// and response spread (4). Every result is appended to qITest. An exception is logged, and
        /// results already appended stay.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validateResult = false;
            try
            {
                QITestResult ADT1_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult ADT2_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3e packet", 2);
                // Starts null because a fresh ADT3_Test is created for each checked packet, or
                // once in the too-few-packets branch.
                QITestResult ADT3_Test = null;
                // Subtest 4 is appended to qITest only when the response spread check fails.
                QITestResult ADT3_Test_timing = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3e response packets timing", 4);

                // Acts only as a gate: null means no power transfer phase with ADT/3e messages was
                // found, and subtest 1 fails in the final else branch.
                QIPhaseControl expected_qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_3_Even);
                //if received as expected, get metrics
                if (expected_qiphase != null)
                {
                    // The phase used from here on is replaced by GetMaxPhaseMsgs' result; a null
                    // here would make the later .qIMsgs access throw, which the catch below logs.
                    expected_qiphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Even);
                    ADT1_Test.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ADT1_Test);
                    // Finds the extended sync message within the phase; its start time anchors the
                    // window for the first ADT/3e packet, and its iMsgInd is passed to the search
                    // below.
                    QIMsg expDataPkt = ObjComm.objhelper.GetExpectedQIMessage(expected_qiphase.qIMsgs, MsgType.ExtSync, MsgDecodedEnum.ExtendedSync, 0);
                    if (expDataPkt != null)
                    {
                        //Get actual ADT/3e message
                        QIMsg actADT3 = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_3_Even, MsgCategory.DataPacketAnysource, 0, expDataPkt.iMsgInd);

                        // The ADT/3e packet above is searched across the whole capture, not only
                        // the phase, starting from the extended sync message's index.
                        if (actADT3 != null)
                        {
                            // Passing needs a start strictly between 1 and 5 time units after the
                            // extended sync start: with sync at 10.0, a packet at 12.3 passes,
                            // while 11.0 and 15.0 both fail.
                            if (actADT3.dStartTime < (expDataPkt.dStartTime + 5) && actADT3.dStartTime > (expDataPkt.dStartTime + 1))
                                ADT2_Test.UpdateTestResult(TestResult.PASS);
                            else
                                ADT2_Test.UpdateTestResult(TestResult.FAIL);
                            ADT2_Test.UpdateTestDesc("ADT/3e packet is sent at " + StaticHelpers.FormatTime(actADT3.dStartTime, Units.SECONDS) + " Limits[ "
                                    + StaticHelpers.FormatTime(expDataPkt.dStartTime + 1, Units.SECONDS) + "~" + StaticHelpers.FormatTime(expDataPkt.dStartTime + 5, Units.SECONDS) + " ]");
                            // Links the subtest to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADT2_Test, actADT3.GlobalPktIndex, actADT3.dStartTime, actADT3.dStopTime);
                            qITest.AddTest(ADT2_Test);
                        }
                        else
                        {
                            // A missing ADT/3e packet fails subtest 2, but validation still goes
                            // on to the response checks.
                            ADT2_Test.UpdateTestResult(TestResult.FAIL);
                            ADT2_Test.UpdateTestDesc("Tester failed to send ADT/3e data packet.");
                            qITest.AddTest(ADT2_Test);
                        }

                        // Collects the phase's ADT/3e packets; the per-packet checks need at least
                        // five and look only at the first five.
                        List<QIMsg> actSimilarPacketslist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(expected_qiphase.qIMsgs, MsgType.Auxiliary_Data_Transport_3_Even);
                        QIMsg actResPacket = null;
                        if (actSimilarPacketslist.Count >= 5)
                        {
                            // Runs i = 0 to 4. The i != 4 guard keeps i + 1 in range, giving four
                            // gap checks (0–1 through 3–4) whose results go to ADT2_Test, which
                            // was already appended above.
                            for (int i = 0; i < 5; i++)
                            {
                                if (i != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(ADT2_Test, actSimilarPacketslist[i], actSimilarPacketslist[i + 1], 3.0, false, 2.0, false);
                                // A new subtest with the same name and index 3 is made for each
                                // packet, so five index-3 entries are appended.
                                ADT3_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/3e packet", 3);
                                // The response is looked up in the phase messages here, while the
                                // spread check below searches the whole capture.
                                actResPacket = ObjComm.objhelper.GetQImessageResponse(expected_qiphase.qIMsgs, actSimilarPacketslist[i], MsgDecodedEnum.ResponsetoADT);
                                if (actResPacket != null)
                                {
                                    // AckOD or AckODa passes. Any other response type is recorded
                                    // as NONE rather than FAIL; only a missing response fails.
                                    if ((actResPacket != null && (actResPacket.msgType == MsgType.AckOD)) || (actResPacket != null && actResPacket.msgType == MsgType.AckODa))
                                        ADT3_Test.UpdateTestResult(TestResult.PASS);
                                    else
                                        ADT3_Test.UpdateTestResult(TestResult.NONE);
                                    ADT3_Test.UpdateTestDesc("Response generated for ADT/3e data packet is " + actResPacket.msgType + " at " +
                                        StaticHelpers.FormatTime(actResPacket.dStartTime, Units.SECONDS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(ADT3_Test, actResPacket.GlobalPktIndex, actResPacket.dStartTime, actResPacket.dStopTime);
                                }
                                else
                                {
                                    ADT3_Test.UpdateTestResult(TestResult.FAIL);
                                    ADT3_Test.UpdateTestDesc("No response is generated for ADT/3e data packet at " + StaticHelpers.FormatTime(actSimilarPacketslist[i].dStartTime, Units.SECONDS));
                                }
                                qITest.AddTest(ADT3_Test);
                            }
                            // Gathers responses for every ADT/3e packet in the phase, not just the
                            // first five, and skips packets without one. Actresponsepackets[4] is
                            // therefore the fifth response found, which need not belong to the
                            // fifth packet.
                            List<QIMsg> Actresponsepackets = new List<QIMsg>();
                            foreach (QIMsg adt3packets in actSimilarPacketslist)
                            {
                                QIMsg responsepkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adt3packets, MsgDecodedEnum.ResponsetoADT);
                                if (responsepkt != null)
                                    Actresponsepackets.Add(responsepkt);
                            }
                            // With five or more responses, the span from the first to the fifth
                            // must be under 60. A first response at 20.0 and a fifth at 78.5 give
                            // 58.5, and nothing is appended; a fifth at 80.0 gives 60.0, and
                            // subtest 4 fails.
                            if (Actresponsepackets.Count >= 5)
                            {
                                if ((Actresponsepackets[4].dStartTime - Actresponsepackets[0].dStartTime) >= 60)
                                {
                                    ADT3_Test_timing.UpdateTestDesc("5 responses not received within 60 sec");
                                    ADT3_Test_timing.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(ADT3_Test_timing);
                                }
                            }
                            else
                            {
                                // Fewer than five responses fails subtest 4 with the same text as
                                // a spread that is too wide.
                                ADT3_Test_timing.UpdateTestDesc("5 responses not received within 60 sec");
                                ADT3_Test_timing.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(ADT3_Test_timing);
                            }
                        }
                        else
                        {
                            // Fewer than five ADT/3e packets in the phase skips all response and
                            // spread checks and records a single index-3 failure.
                            ADT3_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/3e packet", 3);
                            ADT3_Test.UpdateTestResult(TestResult.FAIL);
                            ADT3_Test.UpdateTestDesc("Tester unable to send atleast 5 ADT/3e packets");
                            qITest.AddTest(ADT3_Test);
                        }
                    }
                    else
                    {
                        // No extended sync message in the phase fails subtest 2 and skips every
                        // check after it.
                        ADT2_Test.UpdateTestResult(TestResult.FAIL);
                        ADT2_Test.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(ADT2_Test);
                    }
                }
                else
                {
                    // Reached when GetExpectedQIphase returned null; only subtest 1 is recorded.
                    ADT1_Test.UpdateTestResult(TestResult.FAIL);
                    ADT1_Test.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/3e packets.");
                    qITest.AddTest(ADT1_Test);
                }
            }
            catch (Exception ex)
            {
                // Logging is the only handling: subtests appended before the exception stay in
                // qITest, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return validateResult;
        }

        /// <summary>
        /// Builds the status elements shown while waiting: RP0 as element 1 and the ADT/3e packet
        /// as element 2, each with a received text and a not-received text. The StatusMessage is
        /// built from this list and the value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessagesList = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.RP0, false, 1);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessagesList.Add(statusMessageElement);

            statusMessageElement = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Even, false, 2);
            statusMessageElement.strReceivedExpData = "Tester sent ADT/3e data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
            StatusMessagesList.Add(statusMessageElement);

            return new StatusMessage(StatusMessagesList, 2);
        }
    }

    /// <summary>
    /// Follows the same flow as the class above, but drives and checks the odd ADT/3 message type
    /// instead of the even one.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_ADT_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Same sequence as the even-packet execution: the service always starts and stops, and the
        /// capture is stored only when the case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;

            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> ListofPackets = new List<QiPacket>();
                // The constructor and payload use 0x37 where the even-packet class uses 0x36; the
                // rest of the setup is identical.
                QiPacket CommPacket = new QiPacket(3, 0, 0x37);
                CommPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x37));//Setting the Payload 
                CommPacket.PreambleCount = 0; //Transmitter preamble for this protocol
                CommPacket.enableRandomPayload = true;
                ListofPackets.Add(CommPacket);
                CoilType coiltype = CoilType.Type_6;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, 0x00, ListofPackets);

                // Same experiment ID, coil type 6 and section SID_11 as the even-packet case.
                ObjComm.StartTestCase_V_1_3((int)(TestParametersCoilType2AExperimentID.TEST_PTX5COMMON_MISC_SMOKE_001), coiltype, SectionID.SID_11);

                ObjComm.Pol_UserInteractions(TestAction.SetTPPStarted, CoilType.Type_1);

                ObjComm.Pol_UserInteractions(TestAction.SetCommTPPHandoff, coiltype);

                #region "Wait for Valid messages"
                // Waits as above, with status elements that name the ADT/3o packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion

                // Stored for ValidateTest, which reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainTest, coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        /// <summary>
        /// As in the even-packet class, an empty helper list sets FAIL with a re-run hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool validateResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                validateResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                #region "Subtest Result check and Update subtest 1"
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                #endregion
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return validateResult;
        }

        /// <summary>
        /// Uses the same grading sequence as the even-packet version, with
        /// Auxiliary_Data_Transport_3_Odd in every lookup; subtest names and texts say ADT/3o.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validateResult = false;
            try
            {
                QITestResult ADT1_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult ADT2_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3o packet", 2);
                QITestResult ADT3_Test = null;
                QITestResult ADT3_Test_timing = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3o response packets timing", 4);

                // Acts only as a gate for the odd ADT/3 phase; null leads to the subtest 1 failure
                // at the end.
                QIPhaseControl expected_qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_3_Odd);
                if (expected_qiphase != null)
                {
                    // The phase used from here on is replaced by GetMaxPhaseMsgs' result for the
                    // odd type.
                    expected_qiphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Odd);
                    ADT1_Test.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ADT1_Test);
                    QIMsg expDataPkt = ObjComm.objhelper.GetExpectedQIMessage(expected_qiphase.qIMsgs, MsgType.ExtSync, MsgDecodedEnum.ExtendedSync, 0);
                    if (expDataPkt != null)
                    {
                        //Get actual ADT/3o message
                        QIMsg actADT3 = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_3_Odd, MsgCategory.DataPacketAnysource, 0, expDataPkt.iMsgInd);

                        // The ADT/3o packet is searched across the whole capture, starting from
                        // the extended sync message's index.
                        if (actADT3 != null)
                        {
                            #region "SubTest" + i.ToString()
                            // Uses the same strict window as the even case: more than 1 and less
                            // than 5 after the extended sync start.
                            if (actADT3.dStartTime < (expDataPkt.dStartTime + 5) && actADT3.dStartTime > (expDataPkt.dStartTime + 1))
                                ADT2_Test.UpdateTestResult(TestResult.PASS);
                            else
                                ADT2_Test.UpdateTestResult(TestResult.FAIL);
                            ADT2_Test.UpdateTestDesc("ADT/3o packet is sent at " + StaticHelpers.FormatTime(actADT3.dStartTime, Units.SECONDS) + " Limits[ "
                                    + StaticHelpers.FormatTime(expDataPkt.dStartTime + 1, Units.SECONDS) + "~" + StaticHelpers.FormatTime(expDataPkt.dStartTime + 5, Units.SECONDS) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADT2_Test, actADT3.GlobalPktIndex, actADT3.dStartTime, actADT3.dStopTime);
                            qITest.AddTest(ADT2_Test);
                            #endregion
                        }
                        else
                        {
                            ADT2_Test.UpdateTestResult(TestResult.FAIL);
                            ADT2_Test.UpdateTestDesc("Tester failed to send ADT/3o data packet.");
                            qITest.AddTest(ADT2_Test);
                        }

                        // At least five ADT/3o packets in the phase are needed; only the first
                        // five are checked per packet.
                        List<QIMsg> actSimilarPacketslist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(expected_qiphase.qIMsgs, MsgType.Auxiliary_Data_Transport_3_Odd);
                        QIMsg actResPacket = null;
                        if (actSimilarPacketslist.Count >= 5)
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                // Four gap checks, from packets 0–1 through 3–4, are recorded
                                // against the already appended ADT2_Test.
                                if (i != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(ADT2_Test, actSimilarPacketslist[i], actSimilarPacketslist[i + 1], 3.0, false, 2.0, false);
                                ADT3_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/3o packet", 3);
                                actResPacket = ObjComm.objhelper.GetQImessageResponse(expected_qiphase.qIMsgs, actSimilarPacketslist[i], MsgDecodedEnum.ResponsetoADT);
                                if (actResPacket != null)
                                {

                                    // AckOD or AckODa passes; another response type gives NONE,
                                    // and no response gives FAIL.
                                    if ((actResPacket != null && (actResPacket.msgType == MsgType.AckOD)) || (actResPacket != null && actResPacket.msgType == MsgType.AckODa))
                                        ADT3_Test.UpdateTestResult(TestResult.PASS);
                                    else
                                        ADT3_Test.UpdateTestResult(TestResult.NONE);
                                    ADT3_Test.UpdateTestDesc("Response generated for ADT/3o data packet is " + actResPacket.msgType + " at " + 
                                        StaticHelpers.FormatTime(actResPacket.dStartTime, Units.SECONDS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(ADT3_Test, actResPacket.GlobalPktIndex, actResPacket.dStartTime, actResPacket.dStopTime);

                                }
                                else
                                {
                                    ADT3_Test.UpdateTestResult(TestResult.FAIL);
                                    ADT3_Test.UpdateTestDesc("No response is generated for ADT/3o data packet at " + StaticHelpers.FormatTime(actSimilarPacketslist[i].dStartTime, Units.SECONDS));
                                }
                                qITest.AddTest(ADT3_Test);
                            }
                            List<QIMsg> Actresponsepackets = new List<QIMsg>();
                            // Every ADT/3o packet's response is searched in the whole capture, and
                            // packets without a response are skipped before indexing.
                            foreach(QIMsg adt3packets in actSimilarPacketslist)
                            {
                                QIMsg responsepkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adt3packets, MsgDecodedEnum.ResponsetoADT);
                                if (responsepkt != null)
                                    Actresponsepackets.Add(responsepkt);
                            }
                            if (Actresponsepackets.Count >= 5)
                            {
                                // A first-to-fifth response span of 60 or more fails subtest 4; a
                                // shorter span appends nothing.
                                if ((Actresponsepackets[4].dStartTime - Actresponsepackets[0].dStartTime) >= 60)
                                {
                                    ADT3_Test_timing.UpdateTestDesc("5 responses not received within 60 sec");
                                    ADT3_Test_timing.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(ADT3_Test_timing);
                                }
                            }
                            else
                            {
                                // Fewer than five responses fails subtest 4 with the same text as
                                // a span that is too wide.
                                ADT3_Test_timing.UpdateTestDesc("5 responses not received within 60 sec");
                                ADT3_Test_timing.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(ADT3_Test_timing);
                            }
                        }
                        else
                        {
                            // Fewer than five ADT/3o packets skips the response and spread checks.
                            ADT3_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/3o packet", 3);
                            ADT3_Test.UpdateTestResult(TestResult.FAIL);
                            ADT3_Test.UpdateTestDesc("Tester unable to send atleast 5 ADT/3o packets");
                            qITest.AddTest(ADT3_Test);
                        }
                    }
                    else
                    {
                        #region "SubTest"
                        // No extended sync message in the phase fails subtest 2 and skips the
                        // rest.
                        ADT2_Test.UpdateTestResult(TestResult.FAIL);
                        ADT2_Test.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(ADT2_Test);
                        #endregion
                    }
                }
                else
                {
                    // Reached when no power transfer phase with ADT/3o messages was found.
                    ADT1_Test.UpdateTestResult(TestResult.FAIL);
                    ADT1_Test.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/3o packets.");
                    qITest.AddTest(ADT1_Test);
                }
            }
            catch (Exception ex)
            {
                // Subtests appended before the exception stay in qITest, and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return validateResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessagesList = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.RP0, false, 1);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessagesList.Add(statusMessageElement);

            // The second status element tracks the ADT/3o packet in place of ADT/3e.
            statusMessageElement = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Odd, false, 2);
            statusMessageElement.strReceivedExpData = "Tester sent ADT/3o data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/3o data packet, please adjust the coil!";
            StatusMessagesList.Add(statusMessageElement);

            return new StatusMessage(StatusMessagesList, 2);
        }
    }
}
