/*
 * Captures the packets a power receiver sends in the power transfer phase and grades the quiet gap
 * that follows selected data packets. ExecuteTestcase starts the service, waits on the capture
 * using the expected-message checker from AddStatusMsgs, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest later hands the first stored entry to ValidateSubtest.
 * ValidateSubtest checks that at least 500 data packets were logged, then passes the first 500 to
 * ValidateSeq1 and ValidateSeq2. Each of those picks a packet family and calls Verifytsilent on
 * every gap, which tracks the shortest and longest gap and flags any gap under 6 ms before
 * UpdateTestDesc writes the sub-test description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppFrameWork;
using System.Reflection;
using QiDataResultsModel;
namespace WelvoTra
{
    namespace TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
    {
        /// <summary>
        /// Execution fills qIvalidationhelpers and validation reads it, so ExecuteTestcase must run
        /// before ValidateTest for anything other than the empty-capture FAIL path to be reached.
        /// </summary>
        public class PRX_CPX_POW_S11_TIM_004 : TCExecutionAbstract
        {
            #region CONSTRUCTOR
            public PRX_CPX_POW_S11_TIM_004()
                : base()
            {
                // Sets pTPhaseCheck on ModuleHelperTPT.testSpecificPhaseCheck as soon as the test
                // object is constructed, before any execution or validation step runs.
                ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            }
            #endregion

            #region EXECUTION MODULE

            /// <summary>
            /// Returns false on every path; the captured data reaches validation through
            /// qIvalidationhelpers, not through the return value.
            /// </summary>
            public override bool ExecuteTestcase()
            {
                bool RetVal = false;
                // Paired with the Stop_Service call at the end, which runs whether or not the test
                // case is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                // Capturing packet from PRx

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the section 11 test case on both coils.
                    ObjComm.startTestCase_V201(SectionID_V201.S_11, 30, 1,
                        CoilType.Both);

                    // Waits on the capture with the checker from AddStatusMsgs; the time limit
                    // comes from QITimingParameters and the update count from iFWmsupdateCount.
                    base.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount,
                            AddStatusMsgs());

                    // Only one helper is added per run, tagged Normal with the test's coil type,
                    // and ValidateTest reads it back at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                        ComplianceSubtestEnum.Normal, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
                return RetVal;
            }
            #endregion

            #region VALIDATION MODULE
            /// <summary>
            /// Any exception is logged at Trace level and swallowed, leaving whatever sub-test
            /// results were already recorded.
            /// </summary>
            public override bool ValidateTest()
            {
                bool RetVal = false;
                try
                {
                    // An empty list means execution was skipped or stored nothing, which is
                    // reported as FAIL with a setup hint.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // Re-applies the result object's current TestResult through
                        // UpdateTestResult after ValidateSubtest has added its sub-tests.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc(string.Format(
                            "Could not capture complete messages, Verify the setup and rerun"));
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} {1}",
                        MethodBase.GetCurrentMethod().Name, ex));
                }
                return RetVal;
            }

            /// <summary>
            /// This lower-case 't' ValidateSubtest does the actual work and is called from
            /// ValidateTest, while the ValidateSubTest override below only returns true. The
            /// packet-count sub-test is added before the two timing sequences, so it comes first in
            /// testobj.
            /// </summary>
            public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
            {
                bool RetVal = false;

                QITestResult itest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPT logged 500 data packets", (int)subTestIndex.Subtest_1);

                try
                {
                    // Only Data-category messages count toward the 500, and this list is also the
                    // pool the timing checks search for each next packet.
                    var MsgPktsList = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data);

                    string FailureMessage = string.Empty;

                    // With 600 data packets the list is cut to the first 500 and the sub-test
                    // passes; with 420 it fails with 'TPT logged 420 data packets' and all 420 are
                    // kept for the timing checks.
                    if (MsgPktsList.Count >= 500)
                    {
                        MsgPktsList = MsgPktsList.Take(500).ToList();
                        itest.UpdateTestResult(TestResult.PASS);
                        FailureMessage = "TPT logged more than 500 data packets";
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.FAIL);
                        FailureMessage = string.Format("TPT logged {0} data packets", MsgPktsList.Count);
                    }

                    // Maps the sub-test to the span from the first packet's start to the last
                    // packet's stop of the possibly trimmed list.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest, MsgPktsList.First().GlobalPktIndex,
                        MsgPktsList.First().dStartTime, MsgPktsList.Last().dStopTime, FailureMessage);
                    testobj.AddTest(itest, true);

                    // Both sequences receive the same trimmed list, so packets after the 500th are
                    // neither checked nor used as a next packet.
                    ValidateSeq1(QiPktData, testobj, MsgPktsList);

                    ValidateSeq2(QiPktData, testobj, MsgPktsList);

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} {1}",
                        MethodBase.GetCurrentMethod().Name, ex));
                }

                return RetVal;
            }

            // Verify the time interval for RP/4, CHS, and/or PROP data packet satisfy tsilent ≥ 6 ms
            private void ValidateSeq1(QIvalidationhelper QiPktData,
                QITestResult testObj, List<QIMsg> receivedDataPackets)
            {
                // Exceptions are logged at Error level; if one is thrown before AddTest, this
                // sub-test is not added to testObj.
                try
                {
                    // Verify the time interval for RP/4, CHS, and/or PROP data packet satisfy tsilent ≥ 6 ms
                    QITestResult itest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the time interval for RP/4, CHS, and/or PROP data packet satisfy tsilent ≥ 6 ms", (int)subTestIndex.Subtest_1);

                    bool seq1Failed = false;
                    StringBuilder seq1FailureCaseStrBuilder = new StringBuilder();

                    // Selects extended packets whose decoded Extended_ID_CodeS2F89 equals 4, with
                    // the element checked for null before DecodedVal is read, plus Charge_Status
                    // packets and any type listed in allPropMsgTypes.
                    var seq1datapkts = receivedDataPackets.FindAll(x => (x.msgType == MsgType.ExtendedS3F4 &&
                        ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Extended_ID_CodeS2F89) != null &&
                        ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Extended_ID_CodeS2F89).DecodedVal == 4) ||
                        x.msgType == MsgType.Charge_Status ||
                        CommonHelper.allPropMsgTypes.Contains(x.msgType));

                    // The min and max sentinels start at opposite extremes, so the first measured
                    // gap replaces both of them.
                    if (seq1datapkts?.Count > 0)
                    {
                        double MinInterval = Double.MaxValue;
                        double MaxInterval = Double.MinValue;

                        List<QIMsg> minPair = new List<QIMsg>();
                        List<QIMsg> maxPair = new List<QIMsg>();

                        for (int i = 0; i < seq1datapkts.Count; i++)
                        {
                            // Find returns the first packet in list order whose iMsgInd is
                            // greater, which is the immediate successor when the list is in
                            // capture order; the last packet of the list has no successor and is
                            // skipped.
                            var CurrentQimsg = seq1datapkts[i];
                            //get all data received after this data packet
                            var NextQimsg = receivedDataPackets.Find(x => x.iMsgInd > CurrentQimsg.iMsgInd);
                            if (NextQimsg != null)
                            {
                                Verifytsilent(itest, ref seq1Failed, seq1FailureCaseStrBuilder,
                                    ref MinInterval, ref MaxInterval, CurrentQimsg,
                                    NextQimsg, ref minPair, ref maxPair);
                            }
                        }

                        // Intervals are kept in seconds and multiplied by 1000 here to record
                        // milliseconds; the time stamp is the stop time of the first packet in the
                        // pair.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.minimum_tsilent,
                            minPair.FirstOrDefault().dStopTime,
                            MinInterval * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));

                        // The widest gap is converted to milliseconds in the same way and stamped
                        // with its own pair's first packet.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.maximum_tsilent,
                            maxPair.FirstOrDefault().dStopTime,
                            MaxInterval * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));

                        // If no gap was measured, the sentinels are passed unchanged, and
                        // UpdateTestDesc detects this before adding the min/max summary.
                        UpdateTestDesc(itest, seq1Failed, seq1FailureCaseStrBuilder, MinInterval, MaxInterval, minPair, maxPair);
                    }
                    else
                    {
                        // With no packet of these kinds there is nothing to time, so the sub-test
                        // passes with a note.
                        itest.UpdateTestResult(TestResult.PASS);
                        itest.UpdateTestDesc("No RP/4, CHS, and/or PROP data packet identified");
                    }

                    testObj.AddTest(itest, true);

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}",
                        MethodBase.GetCurrentMethod().Name, ex));
                }
            }

            /// <summary>
            /// Writes the final description for a timing sub-test. A timing failure takes priority.
            /// Otherwise responseCnt, which ValidateSeq2 sets when no selected packet had a
            /// response, turns the result to FAIL. Otherwise the all-pass text is used.
            /// </summary>
            private void UpdateTestDesc(QITestResult itest, bool isSeq1Fail,
                    StringBuilder seq1FailureCaseStrBuilder, double MinInterval, double MaxInterval,
                        List<QIMsg> minPair, List<QIMsg> maxPair, bool responseCnt = false)
            {
                if (isSeq1Fail)
                {
                    // Drops the trailing ', ' that Verifytsilent appends after each failing range;
                    // isSeq1Fail is set only together with an append, so at least two characters
                    // are present.
                    seq1FailureCaseStrBuilder.Remove(seq1FailureCaseStrBuilder.Length - 2, 2);
                    itest.UpdateTestDesc(String.Format("Measured time-intervals saftify " +
                        "tsilent < 6ms for all data packets logged at {0}", seq1FailureCaseStrBuilder));
                }
                else
                {
                    if (responseCnt)
                    {
                        itest.UpdateTestResult(TestResult.FAIL);
                        itest.UpdateTestDesc(string.Format("TPT failed to log response " +
                            "for all data packets logged"));
                    }
                    else
                        itest.UpdateTestDesc(string.Format("All measured time intervals satisfy tsilent >= 6ms"));

                }

                // If both sentinels still hold their start values, Verifytsilent never ran and
                // there is no pair to report.
                if (MinInterval != Double.MaxValue && MaxInterval != Double.MinValue)
                {
                    ObjComm.objhelper.Tsilent_MinMax(itest, MinInterval, MaxInterval,
                        minPair, maxPair);
                }
            }

            /// <summary>
            /// Measures one gap in seconds, from the end of CurrentQimsg to the start of NextQimsg,
            /// and updates the shared min/max and failure state through its ref parameters. Because
            /// the checks use &lt;= and &gt;=, a tie replaces the stored pair with the later one.
            /// </summary>
            private void Verifytsilent(QITestResult itest0, ref bool isSeq1Fail, StringBuilder seq1FailureCaseStrBuilder,
                ref double MinInterval, ref double MaxInterval, QIMsg CurrentQimsg,
                        QIMsg NextQimsg, ref List<QIMsg> minPair, ref List<QIMsg> maxPair)
            {
                //find the duration between these two data packaet
                var Timeduration = NextQimsg.dStartTime - CurrentQimsg.dStopTime;

                if (Timeduration <= MinInterval)
                {
                    MinInterval = Math.Min(MinInterval, Timeduration);
                    minPair = new List<QIMsg>() { CurrentQimsg, NextQimsg };
                }

                if (Timeduration >= MaxInterval)
                {
                    MaxInterval = Math.Max(MaxInterval, Timeduration);
                    maxPair = new List<QIMsg>() { CurrentQimsg, NextQimsg };
                }

                // 6 / 1000.0 is 0.006 s. For example, a packet ending at 1.000 s followed by one
                // starting at 1.004 s gives 0.004 s, which marks the sequence failed, sets Aborted
                // and records the range.
                if (Timeduration < 6 / 1000.0)
                {
                    isSeq1Fail = true;
                    itest0.UpdateTestResult(TestResult.Aborted);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest0,
                        CurrentQimsg.GlobalPktIndex, CurrentQimsg.dStopTime, NextQimsg.dStartTime);
                    // The logged range runs from the start of the current packet to the start of
                    // the next one, written as '[a ~ b], '.
                    seq1FailureCaseStrBuilder.Append("["
                        + StaticHelpers.FormatTime(CurrentQimsg.dStartTime, Units.SECONDS) +
                        " ~ " + StaticHelpers.FormatTime(NextQimsg.dStartTime, Units.SECONDS) + "], ");
                }
                else
                {
                    // A gap of 6 ms or more maps the sub-test to the current packet and sets PASS.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest0, CurrentQimsg);
                    itest0.UpdateTestResult(TestResult.PASS);
                }

            }

            // Verify the time interval for ADC, ADT, DSR, NEGO, RP/0, RP/1, or RP/2 data packet satisfy tsilent ≥ 6 ms
            private void ValidateSeq2(QIvalidationhelper QiPktData,
                QITestResult testObj, List<QIMsg> receivedDataPackets)
            {
                // Follows the same layout as ValidateSeq1, except that each gap is measured from
                // the packet's response instead of from the packet itself.
                try
                {
                    // Verify the time interval for ADC, ADT, DSR, NEGO, RP/0, RP/1, or RP/2  data packet satisfy tsilent ≥ 6 ms
                    QITestResult itest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                        " : Verify the time interval for ADC, ADT, DSR, NEGO, RP/0, RP/1, or RP/2  data packet satisfy tsilent ≥ 6 ms", (int)subTestIndex.Subtest_1);

                    bool seq1Failed = false;
                    StringBuilder seq1FailureCaseStrBuilder = new StringBuilder();

                    // Selects authentication data and digest, renegotiate, allPropMsgTypes and
                    // extended packets whose decoded Extended_ID_CodeS2F89 is 0, 1 or 2; the
                    // null-conditional makes a missing element compare as false.
                    var seq2Datapkts = receivedDataPackets.FindAll(
                        x => x.msgType == MsgType.AuthenticationData || CommonHelper.allPropMsgTypes.Contains(x.msgType) ||
                        x.msgType == MsgType.AuthenticationDigest || x.msgType == MsgType.Renegotiate ||
                        (x.msgType == MsgType.ExtendedS3F4 &&
                        (ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements,
                        MsgDecodedEnum.Extended_ID_CodeS2F89)?.DecodedVal == 0)) ||
                        (x.msgType == MsgType.ExtendedS3F4 &&
                        (ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements,
                        MsgDecodedEnum.Extended_ID_CodeS2F89)?.DecodedVal == 1)) ||
                        (x.msgType == MsgType.ExtendedS3F4 &&
                        (ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements,
                        MsgDecodedEnum.Extended_ID_CodeS2F89)?.DecodedVal == 2)));

                    // Unlike ValidateSeq1, finding none of these packets is a FAIL.
                    if (seq2Datapkts.Count > 0)
                    {
                        // Counts selected packets for which no response was found; the response
                        // failure applies only when every selected packet lacks one.
                        int TotalResponseCnt = 0;

                        double MinInterval = Double.MaxValue;
                        double MaxInterval = Double.MinValue;

                        List<QIMsg> minPair = new List<QIMsg>();
                        List<QIMsg> maxPair = new List<QIMsg>();

                        for (int i = 0; i < seq2Datapkts.Count; i++)
                        {
                            var CurrentQimsg = seq2Datapkts[i];

                            // Looks up the response in the full capture, not just the trimmed data
                            // list, matching on sequence number.
                            var Response = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, 
                                CurrentQimsg, MsgDecodedEnum.SequenceNumber);
                                
                            if (Response == null)
                            {
                                TotalResponseCnt++;
                                continue;
                            }

                            //get all data received after this data packet
                            var NextQimsg = receivedDataPackets.Find(x => x.iMsgInd > CurrentQimsg.iMsgInd);

                            // The next packet is found after the original data packet's index,
                            // while the gap starts at the response's stop time.
                            if (NextQimsg != null)
                            {
                                Verifytsilent(itest, ref seq1Failed, seq1FailureCaseStrBuilder,
                                    ref MinInterval, ref MaxInterval, Response,
                                    NextQimsg, ref minPair, ref maxPair);
                            }

                        }

                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.minimum_tsilent,
                            minPair.FirstOrDefault().dStopTime,
                            MinInterval * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));

                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.maximum_tsilent,
                            maxPair.FirstOrDefault().dStopTime,
                            MaxInterval * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));

                        // Example: 5 selected packets with 5 missing responses gives true; with 4
                        // missing, the single measured gap decides the result.
                        bool IsResponseFailed = (TotalResponseCnt == seq2Datapkts.Count);
                        UpdateTestDesc(itest, seq1Failed, seq1FailureCaseStrBuilder, MinInterval, MaxInterval,
                                        minPair, maxPair, IsResponseFailed);
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.FAIL);
                        itest.UpdateTestDesc("No ADC, ADT, DSR, NEGO, RP/0, RP/1, or RP/2 data packet identified");
                    }

                    testObj.AddTest(itest, true);

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}",
                        MethodBase.GetCurrentMethod().Name, ex));
                }
            }

            #endregion

            #region StatusMsgChecker
            /// <summary>
            /// Builds the checker that waitforvalidMsgs uses during capture. It holds one entry for
            /// Control_Error and one for ReceivedPowerLevel2, each keyed on SequenceNumber, with
            /// texts for the received and not-yet-received states.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {

                var ExpectedMessages = new List<StatusMessageElement>();

                StatusMessageElement statusMessageElement_P0_FOD =
                    new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.SequenceNumber);

                statusMessageElement_P0_FOD.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
                statusMessageElement_P0_FOD.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
                ExpectedMessages.Add(statusMessageElement_P0_FOD);

                StatusMessageElement statusMessageElement_P0 =
                    new StatusMessageElement(MsgType.ReceivedPowerLevel2, false, 2, MsgDecodedEnum.SequenceNumber);

                statusMessageElement_P0.strReceivedExpData = "TPT logged RP8 packet";
                statusMessageElement_P0.strNotreceivedExpData = "TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!";
                ExpectedMessages.Add(statusMessageElement_P0);



                // The two-entry list and the count 2 are passed together to StatusMessage.
                StatusMessage statusMessage = new StatusMessage(ExpectedMessages, 2);
                return statusMessage;
            }
            #endregion

            /// <summary>
            /// The remaining overrides do no work: there is no pre-execution step, pre-validation
            /// always succeeds, ValidateSubTest returns true without checking anything, and
            /// updateValidationHelper ignores its input.
            /// </summary>
            public override void PreExecutionCheck()
            {
            }
            public override bool PreValidationCheck()
            {
                return true;
            }
            public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
            {
                return true;
            }
            public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
            {
            }
        }
    }
}
