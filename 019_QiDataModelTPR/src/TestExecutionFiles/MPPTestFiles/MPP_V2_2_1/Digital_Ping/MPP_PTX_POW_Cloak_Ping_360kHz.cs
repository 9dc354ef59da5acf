/*
 * Runs a cloak-ping check at 360kHz and grades it in two parts. ExecuteTestcase starts the MPP
 * test case in the power mode that PreExecutionCheck read from the database, so PreExecutionCheck
 * must run first. It then prompts the operator to detect and remove, and stores the captured
 * messages in one validation helper. ValidateTest passes that helper to ValidateSubTest, which
 * builds two subtests: Vrect_ping360 checks a voltage average taken before the end of each of the
 * first 10 cloak-ping sequences, and t_ramp times each ping until Vrect reaches 95% of its peak.
 * ValidateTR1 hands the sequences it extracts to validate_TR_2_3 through an out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping
{
    public class MPP_PTX_POW_Cloak_Ping_360kHz : TCExecutionAbstract
    {
        /// <summary>
        /// Stays empty until PreExecutionCheck sets it; an empty or unrecognised value maps to
        /// power mode byte 0 in powerModeAPISupportBasedOnTestcaseEnum.
        /// </summary>
        private string powerMode = string.Empty;
        /// <summary>
        /// Label that VerifyMeasuredVrect puts in its debug log line and in its failure text.
        /// </summary>
        private String vrectString = "VRECT";

        public override void PreExecutionCheck()
        {
            this.powerMode = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.MPP_PowerMode);
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                int iSubTestID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                CoilType coilType = CoilType.TRX_Testing;
                byte powerModeValue = powerModeAPISupportBasedOnTestcaseEnum(powerMode);
                // Runs the test case in the FSK_Packet phase on the TRX_Testing coil, with the
                // power mode byte mapped from the database string.
                ObjComm.startTestCase_MPP_25W(powerModeValue, coilType, MPP_TestCase_Phase_25W.FSK_Packet, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true);
                // Detection is prompted on the PRU_Base coil, but removal on the TRX_Testing coil.
                ObjComm.Pol_UserInteractions(TestAction.DetectPing, CoilType.PRU_Base);
                ObjComm.Pol_UserInteractions(TestAction.RemovePing, coilType);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only one helper is added per run, and ValidateTest reads index 0 alone.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            
            }
            // Stop_Service is reached whether or not the test case was selected, so each
            // Start_Service is paired with a stop on normal return.
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetval = false;

            // ExecuteTestcase adds a helper only when the test case is selected, so an unselected
            // run with no prior helpers ends in the Aborted branch.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object already holds after ValidateSubTest has
                // attached the two subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
                          
            return bRetval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Measure Vrect_ping360", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Calculate  t_ramp", 1);
            try
            {
                List<List<QIMsg>> SequenceMsgs;
                // SequenceMsgs is always assigned, at worst an empty list when TR1 aborts early,
                // so validate_TR_2_3 then aborts on its count check instead of failing on null.
                ValidateTR1(itest1, QiPktData, out SequenceMsgs);
                validate_TR_2_3(itest2, SequenceMsgs);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the finally block still attaches both
                // subtests in whatever state they reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodInfo.GetCurrentMethod().Name + ex);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { itest1, itest2 });
            }
            return bRetVal;
        }



        //Validation Parameters
        private void ValidateTR1(QITestResult itest1, QIvalidationhelper QiPktData, out List<List<QIMsg>> SequenceMsgs)
        {
            // An out parameter must be assigned on every path, and this empty default is what the
            // caller sees when any precondition below fails.
            SequenceMsgs = new List<List<QIMsg>>();
            // Sequences are grouped from sync-ping and cloak-ack messages, the same two types
            // calculateTRampAndVrectPeak later looks up in each sequence.
            List<MsgType> MsgTypelist = new List<MsgType>() { MsgType.FSK_SYNC_PING_MESSAGE, MsgType.MSG_ASK_PING_CLOAK_ACK };
            List<voltageMeasurmentInVrectPeak> CalculatedVrect = new List<voltageMeasurmentInVrectPeak>();
            List<QIMsg> afterCloakEntryPacketsList = new List<QIMsg>();


            QIPhaseControl Phase360;
            // A null result means the 360kHz power transfer phase was not found, which the first
            // branch below reports.
            Phase360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData);

            // FindLast takes the latest cloak entry, so only pings after the last entry count; a
            // null assertion list also yields null here.
            AssersionMsg CloakEntry = QiPktData.FWassersionMsgs?.FindLast(x => x.msgType == MsgType.MSG_ASK_PING_CLOAK);
            if (CloakEntry != null)
            {
                // The comparison is strict, so a message starting at the same instant as the cloak
                // entry is excluded.
                afterCloakEntryPacketsList = QiPktData.qIMsgs?.FindAll(s => s.dStartTime > CloakEntry.dStartTime);
            }
            // Checks run in order (phase, then cloak entry, then packets), and only the first
            // failing condition is reported.
            if (Phase360 == null)
            {
                itest1.UpdateTestDesc("TPR could not enter 360kHz Power transfer phase,unable to measure rectifier voltage");
                itest1.UpdateTestResult(TestResult.Aborted);
            }
            else if (CloakEntry == null)
            {
                itest1.UpdateTestDesc("Cloak entry sequence not found, verify setup and rerun");
                itest1.UpdateTestResult(TestResult.Aborted);
            }
            else if (afterCloakEntryPacketsList.Count <= 0)
            {
                itest1.UpdateTestDesc("TPR did not receive packet after cloak entry");
                itest1.UpdateTestResult(TestResult.Aborted);
            }
            else
            {
                SequenceMsgs = ObjComm.obj_MPPhelper.GetListOfQImsgSequencefromList(afterCloakEntryPacketsList, MsgTypelist);
                MeasureVrect(itest1, CalculatedVrect, SequenceMsgs);
            }
        }

        private void MeasureVrect(QITestResult itest1, List<voltageMeasurmentInVrectPeak> CalculatedVrect, List<List<QIMsg>> SequenceMsgs)
        {
            try
            {
                // A null list makes the comparison false, so it aborts the same way as having
                // fewer than 10 sequences.
                if (SequenceMsgs?.Count >= 10)
                {
                    // Reassigning the parameter truncates only this method's copy of the
                    // reference; the caller's list keeps every sequence, so
                    // calculateTRampAndVrectPeak truncates again.
                    SequenceMsgs = SequenceMsgs.Take(10).ToList();
                    foreach (List<QIMsg> e1 in SequenceMsgs)
                    {
                        QIMsg e2 = e1.LastOrDefault();
                        // Averages data stream 2 over a 2ms window that starts 10ms before the
                        // last message of the sequence; for a last message at 5.000s the window is
                        // 4.990s to 4.992s.
                        double avgValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, e2.dStartTime - 0.01, 0.002);
                        voltageMeasurmentInVrectPeak voltageMeasRow = new voltageMeasurmentInVrectPeak(e2.dStartTime - 0.01, e2.dStartTime - 0.01 + 0.002, avgValue, e2);
                        CalculatedVrect.Add(voltageMeasRow);
                        // The window start time, as a string, identifies each of the 10 recorded
                        // measurements.
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect_Peak, voltageMeasRow.startTime.ToString(), avgValue, Measurement_Unit.Voltage, Measurement_Unit_Prefix.None));
                    }
                    VerifyMeasuredVrect(itest1, CalculatedVrect, SequenceMsgs,vrectString);

                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Aborted, "TPR did not received 10 cloak pings");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodInfo.GetCurrentMethod().Name + ex);
            }
        }
        private void VerifyMeasuredVrect(QITestResult itest1, List<voltageMeasurmentInVrectPeak> CalculatedVrect, List<List<QIMsg>> SequenceMsgs, String vrectString)
        {
            if (CalculatedVrect?.Count >= 10)
            {
                List<voltageMeasurmentInVrectPeak> voltageMeasurmentInVrectList = new List<voltageMeasurmentInVrectPeak>();
                List<voltageMeasurmentInVrectPeak> voltageMeasurementFailList = new List<voltageMeasurmentInVrectPeak>();
                voltageMeasurmentInVrectList = CalculatedVrect.Take(10).ToList();
                // Limits are exclusive: 4.00V and 19.00V both fail, while 4.01V and 18.99V pass.
                voltageMeasurementFailList = voltageMeasurmentInVrectList.FindAll(x => (x.Vrectpeak <= 4) || (x.Vrectpeak >= 19));
                string vrectPeakRow = string.Join(", ", voltageMeasurmentInVrectList.Select(x => x.Vrectpeak.ToString()));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, $"Checked {vrectString} values: {vrectPeakRow}");
                string desc = "";
                if (voltageMeasurementFailList.Count == 0)
                {
                    // With equal values the comparison returns the right-hand row, so the later
                    // entry wins ties; the max aggregate below behaves the same way.
                    voltageMeasurmentInVrectPeak vrectRowMin = voltageMeasurmentInVrectList.Aggregate((l, r) => l.Vrectpeak < r.Vrectpeak ? l : r);
                    string VrectMinInString = StaticHelpers.FormatVolt(vrectRowMin.Vrectpeak);
                    voltageMeasurmentInVrectPeak vrectRowMax = voltageMeasurmentInVrectList.Aggregate((l, r) => l.Vrectpeak > r.Vrectpeak ? l : r);
                    string VrectMaxInString = StaticHelpers.FormatVolt(vrectRowMax.Vrectpeak);
                    string vrectMinDesc = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(vrectRowMin.startTime, vrectRowMin.stopTime);
                    string vrectMaxDesc = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(vrectRowMax.startTime, vrectRowMax.stopTime);
                    desc = $"Vrect_ping360 value for 10 cloak pings followed 4V < Vrect_ping360 < 19V limits. Vrect_ping360 min value: {VrectMinInString}{vrectMinDesc}, Vrect_ping360 max value: {VrectMaxInString}{vrectMaxDesc}";
                    // A pass is mapped to the span from the first message of the first sequence to
                    // the stop time of the last message of the last sequence.
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.PASS, desc, SequenceMsgs.First().First(), SequenceMsgs.First().First().dStartTime, SequenceMsgs.Last().Last().dStopTime);
                }
                else
                {
                    // Only the first out-of-range value is reported, formatted with "###.##".
                    desc = $"Vrect_ping360 value for 10 cloak pings does not follow 4V < Vrect_ping360 < 19V limits. Received {vrectString} is {voltageMeasurementFailList.FirstOrDefault().Vrectpeak.ToString("###.##")}V";
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, desc, voltageMeasurementFailList.FirstOrDefault().mssgForMapping, voltageMeasurementFailList.FirstOrDefault().startTime, voltageMeasurementFailList.FirstOrDefault().stopTime);
                }
            }
            else
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Aborted, "TPR did not received 10 cloak pings");
            }
        }

        private void validate_TR_2_3(QITestResult itestA, List<List<QIMsg>> SequenceMsgs)
        {
            if (SequenceMsgs.Count < 10)
            {
                // A null message and times of -1 record the abort without a mapped message or time
                // span.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.Aborted, "TPR did not received 10 cloak pings", null,-1,-1);
                return;
            }
            calculateTRampAndVrectPeak(itestA, SequenceMsgs);
            
        }



        private void calculateTRampAndVrectPeak(QITestResult itestA, List<List<QIMsg>> SequenceMsgs)
        {
            string desc1 = ", Limit[t_ramp ≤ 12ms]";
            List<voltageMeasurmentInVrectPeak> t_ramp = new List<voltageMeasurmentInVrectPeak>();
            bool isTrampFail = false;

            // Needed because the list from ValidateTR1 may hold more than 10 sequences; the
            // truncation in MeasureVrect did not reach this reference.
            SequenceMsgs = SequenceMsgs.Take(10).ToList();
            for (int i = 0; i < SequenceMsgs.Count; i++)
            {
                // Find returns the first matching message of each type within the sequence.
                QIMsg packetInMessage = SequenceMsgs[i].Find(x => x.msgType == MsgType.FSK_SYNC_PING_MESSAGE);
                QIMsg ackMessage = SequenceMsgs[i].Find(x => x.msgType == MsgType.MSG_ASK_PING_CLOAK_ACK);
                double avgValue, avgVrectPeak, minValue, maxValue, crossOverPointForVrectPeak, maxPtVrectTime;
                // The window runs from the ping start to the ack start; the peak out-value, not
                // the returned average, becomes the row's Vrectpeak.
                avgValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataStreamType.Vrect, packetInMessage.dStartTime, ackMessage.dStartTime - packetInMessage.dStartTime, out minValue, out avgVrectPeak, out maxValue, out maxPtVrectTime);
                string errorDesc = "";

                // Finds when Vrect first reaches 95% of that peak after the ping starts; a 10V
                // peak gives a 9.5V threshold.
                crossOverPointForVrectPeak = FWAppObj.FWHost.RTDataManager.GetCrossOverTime((int)DataStreamType.Vrect, packetInMessage.dStartTime, (avgVrectPeak * 0.95), 0);
                // The row spans from the ping start to the crossover time, and getTramp reads the
                // ramp from this row.
                voltageMeasurmentInVrectPeak voltageMeasureMentRow = new voltageMeasurmentInVrectPeak(packetInMessage.dStartTime, crossOverPointForVrectPeak, avgVrectPeak, packetInMessage);
                t_ramp.Add(voltageMeasureMentRow);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace,String.Format("Vrect_peak: {0}, maxTime={1}, 95% of Vrect_peak: {2}, startTime: {3}, StopTime: {4}, t_ramp={5}", avgVrectPeak, maxPtVrectTime, (avgVrectPeak * 0.95), packetInMessage.dStartTime, crossOverPointForVrectPeak, voltageMeasureMentRow.getTramp()));
                double m_tRamp = voltageMeasureMentRow.getTramp();
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.t_ramp, voltageMeasureMentRow.startTime.ToString(), m_tRamp, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                // The first ping whose ramp exceeds 12ms fails the subtest and ends the loop, so
                // later pings are neither checked nor recorded as measurements.
                if (voltageMeasureMentRow.getTramp() > 12)
                {
                    errorDesc = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(voltageMeasureMentRow.startTime, voltageMeasureMentRow.stopTime);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, $"t_ramp: {voltageMeasureMentRow.getTramp()}ms{desc1}{errorDesc}", packetInMessage, voltageMeasureMentRow.startTime, voltageMeasureMentRow.stopTime);
                    isTrampFail = true;
                    break;
                }
            }

            if (!isTrampFail)
            {
                voltageMeasurmentInVrectPeak voltageMeasureMentRow0, voltageMeasureMentRow1;
                string desc0, desc2;
                updateTrampFailCriteria(t_ramp, out voltageMeasureMentRow0, out desc0, out voltageMeasureMentRow1, out desc2);
                // Reached only when all 10 ramps are at most 12ms; the mapped span runs from the
                // first sequence's first message to the last sequence's last message.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.PASS, $"t_ramp value for 10 cloak pings followed t_ramp ≤ 12ms limits, t_ramp min value: {voltageMeasureMentRow0.getTramp()}ms{desc0}, t_ramp max value: {voltageMeasureMentRow1.getTramp()}ms{desc2}", SequenceMsgs.FirstOrDefault()?.FirstOrDefault(), SequenceMsgs.FirstOrDefault().FirstOrDefault().dStartTime, SequenceMsgs.LastOrDefault().LastOrDefault().dStopTime);
            }
        }


      
        private void updateTrampFailCriteria(List<voltageMeasurmentInVrectPeak> t_rampInList , out voltageMeasurmentInVrectPeak minEntry, out string desc_1, out voltageMeasurmentInVrectPeak maxEntry, out string desc_2)
        {
            // As with the Vrect aggregates, ties resolve to the later row for both the minimum and
            // the maximum.
            minEntry = t_rampInList.Aggregate((l, r) => l.getTramp() < r.getTramp() ? l : r);
            desc_1 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(minEntry.startTime, minEntry.stopTime);
            string VrectMinInString = StaticHelpers.FormatVolt(minEntry.Vrectpeak);
            maxEntry = t_rampInList.Aggregate((l, r) => l.getTramp() > r.getTramp() ? l : r);
            desc_2 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(maxEntry.startTime, maxEntry.stopTime);
            string VrectMaxInString = StaticHelpers.FormatVolt(maxEntry.Vrectpeak);
        }

        public byte powerModeAPISupportBasedOnTestcaseEnum(string powerMode)
        {
            // Matching is exact and case-sensitive; any other string, including the empty default,
            // returns 0.
            switch (powerMode)
            {
                case "LPM":
                    return (byte)MPP_PowerMode_25W.LPM;
                case "NPM":
                    return (byte)MPP_PowerMode_25W.NPM;
                case "HPM":
                    return (byte)MPP_PowerMode_25W.HPM;
                case "CPM":
                    return (byte)MPP_PowerMode_25W.CPM;
                default:
                    return (byte)0;
            }
        }

    }
}
