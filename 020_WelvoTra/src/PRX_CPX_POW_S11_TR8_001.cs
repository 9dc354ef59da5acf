/*
 * Checks that a power receiver sends RP8 packets, logged as ReceivedPowerLevel2, often enough
 * after configuration. ExecuteTestcase runs a section 11 capture on the Tx1 coil and stores the
 * messages in qIvalidationhelpers, which ValidateTest passes to ValidateSubtest. ValidateSubtest
 * takes the phase chosen by GetMaxPhaseMsgs and requires at least 50 RP8 packets. It then measures
 * treceived from the CFG packet of the preceding configuration phase to the first RP8, and between
 * consecutive RP8 header starts. If more than 5% of intervals exceed 4.05 s the rate sub-test is
 * aborted; the percentage, the min/max intervals and, when the host property requests it, a CSV of
 * the intervals are recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppFrameWork;
using System.IO;
using System.Reflection;
using QiDataResultsModel;
namespace WelvoTra
{
    namespace TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
    {
        /// <summary>
        /// ExecuteTestcase must run first so that qIvalidationhelpers holds the capture
        /// ValidateTest reads.
        /// </summary>
        public class PRX_CPX_POW_S11_TR8_001 : TCExecutionAbstract
        {

            #region CONSTRUCTOR
            public PRX_CPX_POW_S11_TR8_001() : base()
            {
                // Sets pTPhaseCheck on ModuleHelperTPT.testSpecificPhaseCheck at construction,
                // before any execution or validation step.
                ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            }
            #endregion

            #region EXECUTION MODULE

            public override bool ExecuteTestcase()
            {
                bool RetVal = false;
                // Paired with the Stop_Service call at the end, which runs whether or not the test
                // case is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                // Capturing packet from PRx

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the section 11 test on the Tx1 coil only.
                    ObjComm.startTestCase_V201(SectionID_V201.S_11, 6, 1,
                        CoilType.Tx1);

                    // Waits on the capture with the checker from AddStatusMsgs, using the timing
                    // parameter and update count from ObjComm.
                    base.ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount,
                            AddStatusMsgs());

                    // Only one helper is added per run, and validation reads it back at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                        ComplianceSubtestEnum.Normal, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
                return RetVal;
            }
            #endregion


            #region VALIDATION MODULE
            public override bool ValidateTest()
            {
                bool RetVal = false;
                try
                {
                    // If no capture was stored, the test is reported as FAIL with a setup hint;
                    // any exception below is logged at Trace level and swallowed.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
            /// Returns false on every path; results go into testobj as sub-tests. Four sub-test
            /// objects are prepared, but each is added only on the branch that grades it.
            /// </summary>
            public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
            {
                bool RetVal = false;
                // "Verify Power Transfer Phase"
                QITestResult itest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", (int)subTestIndex.Subtest_1);
                // "Verify that a Power Receiver sends RP8 data packets at a sufficiently high rate"
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify that a Power Receiver sends RP8 data packets at a sufficiently high rate", (int)subTestIndex.Subtest_2);
                // "Verify minimum RP8 packets"
                QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minimum RP8 packets", (int)subTestIndex.Subtest_3);
                QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Treceived for CFG packet", (int)subTestIndex.Subtest_4);

                bool FWHost_SaveToFile;

                try
                {
                    // Read once up front; it decides at the end whether the interval table is
                    // written to disk.
                    FWHost_SaveToFile = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FWHost_SaveToFile);

                    StringBuilder reportText = new StringBuilder();
                    Double m_dTreceived = 0;

                    List<Double> receivedDataPacketIntervals = new List<double>();

                    // Counts of intervals at or below 4.05 s and above it; together they give the
                    // percentages.
                    int seqIn_4050_count = 0, seqOut_4050_count = 0;

                    // Gets a phase message set from GetMaxPhaseMsgs for ReceivedPowerLevel2
                    // packets; null leads to the 'at least one RP8' failure at the bottom.
                    var MaxPhaseMsg = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Identification_And_Configuration_Phase, MsgType.ReceivedPowerLevel2);

                    if (MaxPhaseMsg != null)
                    {
                        List<QIMsg> OrderedList = new List<QIMsg>();

                        var data_reportedRP2s = MaxPhaseMsg.qIMsgs.FindAll(x => (x.msgType == MsgType.ReceivedPowerLevel2));

                        if (data_reportedRP2s == null)
                            data_reportedRP2s = new List<QIMsg>();

                        string FailureMessage = string.Empty;

                        // With 73 RP8 packets the first 50 are kept and the count sub-test passes;
                        // with 30, all 30 are kept and it fails with 'TPT logged 30 RP8 packets'.
                        if (data_reportedRP2s.Count >= 50)
                        {
                            itest4.UpdateTestResult(TestResult.PASS);

                            OrderedList = data_reportedRP2s.GetRange(0, 50);
                            FailureMessage = "TPT logged more than 50 RP8 packets";
                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);

                            OrderedList.AddRange(data_reportedRP2s);
                            FailureMessage = string.Format("TPT logged {0} RP8 packets", data_reportedRP2s.Count);
                        }

                        // Maps using the untrimmed list, so the span runs to the last RP8 logged
                        // even when only 50 are graded.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest4, data_reportedRP2s.First().GlobalPktIndex,
                                data_reportedRP2s.First().dStartTime, data_reportedRP2s.Last().dStopTime, FailureMessage);

                        testobj.AddTest(itest4, true);

                        // At least two packets are needed to form one interval between RP8s.
                        if (OrderedList.Count > 1)
                        {
                            // Uses the chosen phase's index to find the configuration phase before
                            // it, which is where the CFG packet is looked up.
                            var ConfigPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl,
                                     Phase_Type.Identification_And_Configuration_Phase, MaxPhaseMsg.index);

                            if (ConfigPhase != null)
                            {


                                var Qimsglowestmsgs = new List<QIMsg>();
                                var Qimsghighestmsgs = new List<QIMsg>();

                                double tmpMindifference = 0;
                                double tmpMaxdifference = 0;

                                var IdenPhaseMsg = ConfigPhase.qIMsgs.Find(x => x.msgType == MsgType.Configuration);   

                                if (IdenPhaseMsg != null)
                                {
                                    // The first interval runs from the end of the CFG packet to
                                    // the header start of the first RP8; for example, a CFG ending
                                    // at 10.20 s and an RP8 header at 10.95 s gives 0.75 s.
                                    m_dTreceived = OrderedList[0].dStartheaderTime - IdenPhaseMsg.dStopTime;

                                    receivedDataPacketIntervals.Add(m_dTreceived);

                                    // 4.05 s is the 4050 ms limit, and a value equal to it counts
                                    // as within the limit, matching the test in the loop below.
                                    if (m_dTreceived > 4.05)
                                        seqOut_4050_count++;
                                    else
                                        seqIn_4050_count++;

                                    // Seeding both trackers with the first interval makes both
                                    // checks below true, so both pairs start as the CFG packet
                                    // plus the first RP8.
                                    tmpMindifference = m_dTreceived;
                                    tmpMaxdifference = m_dTreceived;

                                    if (m_dTreceived <= tmpMindifference)
                                    {
                                        tmpMindifference = Math.Min(tmpMindifference, m_dTreceived);
                                        Qimsglowestmsgs = new List<QIMsg>() { IdenPhaseMsg, OrderedList[0] };
                                    }

                                    if (m_dTreceived >= tmpMaxdifference)
                                    {
                                        tmpMaxdifference = Math.Max(tmpMaxdifference, m_dTreceived);
                                        Qimsghighestmsgs = new List<QIMsg>() { IdenPhaseMsg, OrderedList[0] };
                                    }

                                }
                                else
                                {
                                    // Without a CFG packet the trackers stay at 0, so the minimum
                                    // pair changes only for a gap of 0 or less while the maximum
                                    // pair follows the largest gap; the RP8 loop still runs.
                                    itest5.UpdateTestDesc("TPT didn't logged CFG packet");
                                    itest5.UpdateTestResult(TestResult.FAIL);
                                    testobj.AddTest(itest5, true);
                                }

                                for (int j = 0; j < OrderedList.Count - 1; j++)
                                {
                                    QIMsg currRP2Msg = OrderedList[j];
                                    QIMsg nxtRP2Msg = OrderedList[j + 1];

                                    // Intervals between RP8s are measured from header start to
                                    // header start; for example, 12.00 s then 12.25 s gives 0.25
                                    // s.
                                    m_dTreceived = nxtRP2Msg.dStartheaderTime - currRP2Msg.dStartheaderTime;
                                    receivedDataPacketIntervals.Add(m_dTreceived);

                                    // Writes one CSV row per RP8 pair; the CFG interval is not
                                    // included in the report.
                                    reportText.Append(string.Format("{0},{1},{2} \n", currRP2Msg.dStartheaderTime, nxtRP2Msg.dStartheaderTime, m_dTreceived));

                                    if (m_dTreceived <= 4.05)
                                    {
                                        seqIn_4050_count++;
                                    }
                                    else
                                    {
                                        seqOut_4050_count++;
                                    }

                                    if (m_dTreceived <= tmpMindifference)
                                    {
                                        tmpMindifference = Math.Min(tmpMindifference, m_dTreceived);
                                        Qimsglowestmsgs = new List<QIMsg>() { currRP2Msg, nxtRP2Msg };
                                    }

                                    if (m_dTreceived >= tmpMaxdifference)
                                    {
                                        tmpMaxdifference = Math.Max(tmpMaxdifference, m_dTreceived);
                                        Qimsghighestmsgs = new List<QIMsg>() { currRP2Msg, nxtRP2Msg };
                                    }

                                }

                                // Never zero here, since OrderedList holds at least two packets
                                // and so yields at least one interval.
                                Double Totalcount = (double)(seqIn_4050_count + seqOut_4050_count);

                                // Percentages are truncated to whole numbers. With 50 intervals
                                // and 3 above the limit, resultOut is 6 and the test aborts. With
                                // 49 intervals and 2 above, 4.08 truncates to 4 and it passes,
                                // with resultin at 95.
                                int resultin = (int)((100 * seqIn_4050_count) / Totalcount);
                                int resultOut = (int)((100 * seqOut_4050_count) / Totalcount);

                                // Records the above-limit percentage on abort and the within-limit
                                // percentage on pass.
                                Double value = 0;
                                if (resultOut > 5)
                                {
                                    value = resultOut;
                                    itest3.UpdateTestResult(TestResult.Aborted);
                                    itest3.UpdateTestDesc(String.Format("More than 5% of the measured time intervals satisfy treceived > 4050 ms."));
                                }

                                else
                                {
                                    value = resultin;
                                    itest3.UpdateTestResult(TestResult.PASS);
                                    itest3.UpdateTestDesc(String.Format("More than 95% of the measured time intervals satisfy  treceived ≤ 4050 ms."));
                                }

                                // Time stamp 0 because the value covers the whole sequence rather
                                // than one packet.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.treceived_sequence,
                                    0, value, Measurement_Unit.percent, Measurement_Unit_Prefix.one));

                                // To add Treceived Min Value Max Value
                                ObjComm.objhelper.Treceived_MinMax(itest3, receivedDataPacketIntervals, resultin,
                                   Qimsglowestmsgs, Qimsghighestmsgs);

                                // Falls back to 0 if OrderedList has no first or last element;
                                // OrderedList is non-empty here.
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest3, OrderedList.FirstOrDefault()?.GlobalPktIndex ?? 0,
                                             OrderedList.FirstOrDefault()?.dStopTime ?? 0, OrderedList.LastOrDefault()?.dStopTime ?? 0);

                                testobj.AddTest(itest3, true);

                                if (FWHost_SaveToFile)
                                {
                                    // The file name is the test's short name plus '_treceived.csv'
                                    // under ReferenceData in the temp report directory, and
                                    // StreamWriter replaces any existing file.
                                    string cartcolmettsiledit_filePathtReceived = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" +
                                        EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_" + "treceived" + ".csv";
                                    using (StreamWriter outputFile = new StreamWriter(cartcolmettsiledit_filePathtReceived))
                                    {
                                        outputFile.WriteLine("Header start of RP8 (sec), Header start of next RP8 (sec), treceived (sec)");
                                        // WriteLine on the StringBuilder writes its text and adds
                                        // one more line break after the last row.
                                        outputFile.WriteLine(reportText);
                                    }
                                }

                            }

                            else
                            {
                                // No configuration phase before the chosen one means there is no
                                // CFG reference, so the rate sub-test fails without measuring any
                                // interval.
                                itest3.UpdateTestResult(TestResult.FAIL);
                                itest3.UpdateTestDesc(String.Format("TPT didn't logged any Configuration phase packets"));
                                testobj.AddTest(itest3, true);
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc(String.Format("TPT didn't logged atleast two RP8 data packet for measuring treceived"));
                            testobj.AddTest(itest3, true);
                        }
                    }
                    else
                    {
                        // Only this branch adds the 'Verify Power Transfer Phase' sub-test.
                        itest.UpdateTestResult(TestResult.FAIL);
                        itest.UpdateTestDesc(String.Format("TPT didn't logged atleast one RP8 data packet"));
                        testobj.AddTest(itest, true);
                    }

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("{0} {1}",
                        MethodBase.GetCurrentMethod().Name, ex));
                }

                return RetVal;

            }
            #endregion

            #region StatusMsgChecker
            /// <summary>
            /// Builds the same checker as in the timing test: Control_Error and ReceivedPowerLevel2
            /// entries keyed on SequenceNumber, passed to StatusMessage with the count 2.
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
