/*
 * Two test helpers judge a wireless-power receiver's rectifier voltage during cloak pings at 360
 * kHz, using captured packets and real-time signal data. Each helper's ValidateSubTest confirms
 * the 360 kHz power phase, finds the last Cloak assertion, and groups the packets after it into
 * GET_x80/GETM sequences. The first helper checks the average voltage before each of ten pings
 * against 4–19 V, then times each ramp to 95% of peak against 12 ms. The second checks each ping's
 * peak against 22 V. voltageMeasurmentInVrectPeak carries a time window, a voltage and the message
 * used to map a result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{


    /// <summary>
    /// ObjComm, QiPktData, _testCase and _testobj are dereferenced without null checks, so all four
    /// must be set before ValidateSubTest is called.
    /// </summary>
    public class MPP_PTX_POW_Cloak_Ping_360kHz_Helper
    {
        // <summary>Helper methods for Vrect_ping360</summary>

        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }
        /// <summary>
        /// Label that VerifyMeasuredVrect puts into its debug log line and its failure text.
        /// </summary>
        string vrectString = "VRECT";

        /// <summary>
        /// Runs the voltage check, then the ramp check, on the same sequence list; the method
        /// returns false whatever the results are.
        /// </summary>
        public bool ValidateSubTest()
        {
            bool flag = false;
            // Both results are created before the try block, so the finally block can add them
            // even when a step throws and leaves one unset.
            QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " :Measure Vrect_ping360", 1);
            QITestResult itest2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " :Calculate  t_ramp", 1);

            try
            {
                // When ValidateTR1 takes any NA branch, SequenceMsgs remains the empty list it was
                // given, so validate_TR_2_3 then reports NA for fewer than ten pings.
                ValidateTR1(itest1, QiPktData, out List<List<QIMsg>> SequenceMsgs);
                validate_TR_2_3(itest2, SequenceMsgs);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWToolkit, MethodBase.GetCurrentMethod().Name + e?.ToString());
            }
            finally
            {
                // Runs on success and on exception alike, so the test record always receives both
                // sub-results.
                _testobj.AddTest(new List<QITestResult>() { itest1, itest2 }, true);
            }
            return flag;
        }

        /// <summary>
        /// Sets itest1 to NA with a reason on the first failed precondition, in this order: no 360
        /// kHz phase, no Cloak entry, no packets after it. Only when all three pass does it build
        /// the sequences and measure.
        /// </summary>
        private void ValidateTR1(QITestResult itest1, QIvalidationhelper QiPktData, out List<List<QIMsg>> SequenceMsgs)
        {
            SequenceMsgs = new List<List<QIMsg>>();
            List<MsgType> msgToCompare = new List<MsgType>() { MsgType.GET_x80, MsgType.GETM };
            List<voltageMeasurmentInVrectPeak> voltageMeasurmentInVrectPeak = new List<voltageMeasurmentInVrectPeak>();
            List<QIMsg> packetAfterCloakEntry = new List<QIMsg>();

            //step1:Enter 360kHz
            QIPhaseControl phaseControl = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false);
            //step2: find the packets after Cloak entry
            AssersionMsg CloakEntry = QiPktData.FWassersionMsgs?.FindLast(x => x.msgType == MsgType.Cloak);
            // Only packets whose start is strictly later than the last Cloak assertion's start
            // count; a packet starting at the same instant is excluded.
            if (CloakEntry != null) packetAfterCloakEntry = QiPktData.qIMsgs?.FindAll(s => s.dStartTime > CloakEntry?.dStartTime);
            //step3: Measure Vrect_ping360 over 10 Cloak pings
            if (phaseControl == null)
            {
                itest1.UpdateTestDesc("TPR could not enter 360kHz Power transfer phase,unable to measure rectifier voltage", -1);
                itest1.UpdateTestResult(TestResult.NA);
            }
            else if (CloakEntry == null)
            {
                itest1.UpdateTestDesc("Cloak entry sequence not found, verify setup and rerun", -1);
                itest1.UpdateTestResult(TestResult.NA);
            }
            else if (packetAfterCloakEntry.Count <= 0)
            {
                itest1.UpdateTestDesc("TPR did not receive packet after cloak entry", -1);
                itest1.UpdateTestResult(TestResult.NA);
            }
            else
            {
                // Each inner list is read later for one GET_x80 and one GETM message, so the
                // pattern list names those two types.
                SequenceMsgs = ObjComm.obj_MPPhelper.GetListOfQImsgSequencefromList(packetAfterCloakEntry, msgToCompare);
                MeasureVrect(itest1, voltageMeasurmentInVrectPeak, SequenceMsgs);
            }
        }
        /// <summary>
        /// Needs at least ten sequences and uses only the first ten. It fills CalculatedVrect,
        /// which the caller passed in, one record per ping.
        /// </summary>
        private void MeasureVrect(QITestResult itest1, List<voltageMeasurmentInVrectPeak> CalculatedVrect, List<List<QIMsg>> SequenceMsgs)
        {
            try
            {
                if (SequenceMsgs?.Count >= 10)
                {
                    SequenceMsgs = SequenceMsgs.Take(10).ToList();
                    foreach (List<QIMsg> sequenceList in SequenceMsgs)
                    {
                        QIMsg QImsg = sequenceList.LastOrDefault();
                        // Averages source 2 over a 2 ms window that starts 10 ms before the
                        // sequence's last message. For a message at 1.250 s the window is 1.240 s
                        // to 1.242 s, the same bounds stored in the record below.
                        double avgvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QImsg.dStartTime - 0.01, 0.002, "");
                        voltageMeasurmentInVrectPeak vrectInPk = new voltageMeasurmentInVrectPeak(QImsg.dStartTime - 0.01, QImsg.dStartTime - 0.01 + 0.002, avgvoltage, QImsg);
                        CalculatedVrect.Add(vrectInPk);
                        // Each ping's average is also stored on the test case as a voltage
                        // measurement keyed by the window start time.
                        _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Voltage, vrectInPk.startTime.ToString(), avgvoltage, Measurement_Unit.Volt, Measurement_Unit_Prefix.Prefix_x10const_Negative3));
                    }
                    VerifyMeasuredVrect(itest1, CalculatedVrect, SequenceMsgs, vrectString);
                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NA, "TPR did not received 10 cloak pings");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWToolkit, MethodBase.GetCurrentMethod().Name + e?.ToString());
            }
        }
        /// <summary>
        /// A value passes only when it is strictly between 4 V and 19 V, because 4 V and 19 V
        /// themselves fall into the out-of-range list.
        /// </summary>
        private void VerifyMeasuredVrect(QITestResult itest1, List<voltageMeasurmentInVrectPeak> CalculatedVrect, List<List<QIMsg>> SequenceMsgs, string vrectString)
        {
            if (CalculatedVrect?.Count >= 10)
            {
                List<voltageMeasurmentInVrectPeak> rectsInLast10Pings = new List<voltageMeasurmentInVrectPeak>();
                List<voltageMeasurmentInVrectPeak> rectsbeynod4to19V = new List<voltageMeasurmentInVrectPeak>();
                // Takes the first ten records in capture order.
                rectsInLast10Pings = CalculatedVrect.Take(10).ToList();
                rectsbeynod4to19V = rectsInLast10Pings.FindAll(x => x.Vrectpeak <= 4 || x.Vrectpeak >= 19);
                string Vrect = string.Join(", ", rectsInLast10Pings.Select(x => x.Vrectpeak.ToString()));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWToolkit, "Checked " + vrectString + " values: " + Vrect);

                string testDesc = "";
                if (rectsbeynod4to19V.Count == 0)
                {
                    // When values tie, this comparison keeps the later record, and so does the
                    // maximum search below.
                    voltageMeasurmentInVrectPeak vrectminEntry = rectsInLast10Pings.Aggregate((l, r) => l.Vrectpeak < r.Vrectpeak ? l : r);
                    string vrectmin = StaticHelpers.FormatVolt(vrectminEntry.Vrectpeak, Units.MILLI, 3);
                    voltageMeasurmentInVrectPeak vectmaxEntry = rectsInLast10Pings.Aggregate((l, r) => l.Vrectpeak > r.Vrectpeak ? l : r);
                    string vrectmax = StaticHelpers.FormatVolt(vectmaxEntry.Vrectpeak, Units.MILLI, 3);
                    string desc_1 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(vrectminEntry.startTime, vrectminEntry.stopTime);
                    string desc_2 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(vectmaxEntry.startTime, vectmaxEntry.stopTime);
                    testDesc = "Vrect_ping360 value for 10 cloak pings followed 4V < Vrect_ping360 < 19V limits. Vrect_ping360 min value: " + vrectmin + desc_1 +
                        ", Vrect_ping360 max value: " + vrectmax + desc_2;
                    // The PASS mapping spans from the first message of the first sequence to the
                    // stop time of the last message of the last sequence.
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.PASS, testDesc,
                        SequenceMsgs.First().First(), SequenceMsgs.First().First().dStartTime, SequenceMsgs.Last().Last().dStopTime);
                }
                else
                {
                    // Only the first out-of-range record is reported and mapped; its voltage is
                    // formatted with at most two decimals.
                    testDesc = "Vrect_ping360 value for 10 cloak pings does not follow 4V < Vrect_ping360 < 19V limits. Received " + vrectString + " is " + rectsbeynod4to19V.FirstOrDefault().Vrectpeak.ToString("###.##") + "V";
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, testDesc,
                                      rectsbeynod4to19V.FirstOrDefault().mssgForMapping, rectsbeynod4to19V.FirstOrDefault().startTime, rectsbeynod4to19V.FirstOrDefault().stopTime);
                }
            }
            else
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NA, "TPR did not received 10 cloak pings");
            }
        }
        /// <summary>
        /// Guards calculateTRampAndVrectPeak, which indexes into each sequence, and maps an NA with
        /// no message and times of -1.
        /// </summary>
        private void validate_TR_2_3(QITestResult itestA, List<List<QIMsg>> SequenceMsgs)
        {
            if (SequenceMsgs.Count < 10)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.NA, "TPR did not received 10 cloak pings", null, -1, -1);
                {
                    return;
                }
            }
            calculateTRampAndVrectPeak(itestA, SequenceMsgs);
        }
        /// <summary>
        /// Uses the first ten sequences. For each it measures the peak between GET_x80 and GETM,
        /// finds when the signal reaches 95% of it, and takes the ramp time. It stops at the first
        /// ramp over 12 ms.
        /// </summary>
        private void calculateTRampAndVrectPeak(QITestResult itestA, List<List<QIMsg>> SequenceMsgs)
        {
            string desc = ", Limit[t_ramp ≤ 12ms]";
            List<voltageMeasurmentInVrectPeak>VrectInpk= new List<voltageMeasurmentInVrectPeak>();
            bool isTrampPassed = false;
            SequenceMsgs = SequenceMsgs.Take(10).ToList();
            for (int i = 0; i < SequenceMsgs.Count; i++)
            {
                QIMsg askForGetPT = SequenceMsgs[i].Find(x => x.msgType == MsgType.GET_x80);

                QIMsg packetAfterAsk = SequenceMsgs[i].Find(x => x.msgType == MsgType.GETM);

                // The window runs from the GET_x80 start to the GETM start; only the peak output
                // avgVrectInPk is used afterwards.
                double avgVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, askForGetPT.dStartTime, packetAfterAsk.dStartTime - askForGetPT.dStartTime, out double VrectPeak, out double avgVrectInPk, out _, out double maxTime);
                string testDesc = "";
                // Crossing time of source 2 at 95% of the peak, searched from the GET_x80 start.
                // With a 10 V peak the threshold is 9.5 V; a crossing 10.5 ms after the start
                // gives t_ramp = 10.5 ms.
                double tvrect95Nominal = FWAppObj.FWHost.RTDataManager.GetCrossOverTime(2, askForGetPT.dStartTime, avgVrectInPk * 0.95);
                // The record runs from the GET_x80 start to the crossing time, so getTramp yields
                // the ramp duration in milliseconds.
                voltageMeasurmentInVrectPeak VrectPeak95 = new voltageMeasurmentInVrectPeak(askForGetPT.dStartTime, tvrect95Nominal, avgVrectInPk, askForGetPT);
                VrectInpk.Add(VrectPeak95);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWToolkit, string.Format("Vrect_peak: {0}, maxTime={1}, 95% of Vrect_peak: {2}, startTime: {3}, StopTime: {4}, t_ramp={5}",
                                                        avgVrectInPk, maxTime, avgVrectInPk * 0.95, askForGetPT.dStartTime, tvrect95Nominal, VrectPeak95.getTramp()));

                double Trampmsec = VrectPeak95.getTramp();
                // The measurement is added before the limit check, so the ping that fails is
                // recorded too.
                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Duration, VrectPeak95.startTime.ToString(), Trampmsec, Measurement_Unit.Second, Measurement_Unit_Prefix.Prefix_x10const_0));
                // A ramp of exactly 12 ms passes; the flag set here means a limit failure was
                // already reported, which suppresses the PASS below.
                if (VrectPeak95.getTramp() > 12)
                {
                    isTrampPassed = true;
                    testDesc = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(VrectPeak95.startTime, VrectPeak95.stopTime);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, "t_ramp: " + VrectPeak95.getTramp() + "ms" + desc + testDesc, askForGetPT, VrectPeak95.startTime, VrectPeak95.stopTime);
                    break;
                }
             }
            if (!isTrampPassed)
            {
                // Runs only when no ramp exceeded the limit, so VrectInpk then holds one record
                // for each of the ten sequences.
                updateTrampFailCriteria(VrectInpk, out voltageMeasurmentInVrectPeak minEntry, out string desc_1, out voltageMeasurmentInVrectPeak maxEntry, out string desc_2);

                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA,
                                                                   TestResult.PASS, "t_ramp value for 10 cloak pings followed t_ramp ≤ 12ms limits, " +
                                                                   "t_ramp min value: " + minEntry.getTramp() + "ms" + desc_1 + ", t_ramp max value: " + maxEntry.getTramp() + "ms" + desc_2,
                                                                   SequenceMsgs.FirstOrDefault().FirstOrDefault(), SequenceMsgs.FirstOrDefault().FirstOrDefault().dStartTime, SequenceMsgs.LastOrDefault().LastOrDefault().dStopTime);
            }
        }
        /// <summary>
        /// Picks the records with the smallest and largest ramp time, keeping the later record on
        /// ties, and builds their time-window descriptions for the PASS text.
        /// </summary>
        private void updateTrampFailCriteria(List<voltageMeasurmentInVrectPeak> t_rampInList, out voltageMeasurmentInVrectPeak minEntry, out string desc_1, out voltageMeasurmentInVrectPeak maxEntry, out string desc_2)
        {
            minEntry = t_rampInList.Aggregate((l, r) => l.getTramp() < r.getTramp() ? l : r);
            desc_1 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(minEntry.startTime, minEntry.stopTime);
            string Vrectmin = StaticHelpers.FormatVolt(minEntry.Vrectpeak, Units.MILLI, 3);
            maxEntry = t_rampInList.Aggregate((l, r) => l.getTramp() > r.getTramp() ? l : r);
            desc_2 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(maxEntry.startTime, maxEntry.stopTime);
            string Vrectmax = StaticHelpers.FormatVolt(maxEntry.Vrectpeak, Units.MILLI, 3);
        }
    }
   
    /// <summary>
    /// Measures only the peak rectifier voltage per ping against a 22 V limit, using the same
    /// cloak-entry preconditions as the first helper.
    /// </summary>
    public class MPP_PTX_POW_Cloak_Ping_360_OV_Helper
    {
        // <summary>Helper methods for Vrect_peak</summary>
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }

        /// <summary>
        /// Adds its single result in the finally block whatever happens, and returns false.
        /// </summary>
        public bool ValidateSubTest()
        {
            QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " :Measure Vrect_peak", 1);
            try
            {
                // A false result means ValidateTR1 has already set itest1 to NA, so no measurement
                // is attempted.
                bool phaseControl = ValidateTR1(itest1, QiPktData,out List<List<QIMsg>>SequenceMsgs);
                if (phaseControl)
                {
                    measureVrectPeak(itest1, SequenceMsgs);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWToolkit, MethodBase.GetCurrentMethod().Name + e?.ToString());
            }
            finally
            {
                _testobj.AddTest(new List<QITestResult>() { itest1 }, true);
            }
            return false;
        }
        /// <summary>
        /// Same precondition order as the first helper's ValidateTR1, but it writes the NA through
        /// the helper call and returns true only when sequences were built.
        /// </summary>
        bool ValidateTR1(QITestResult itest1, QIvalidationhelper QiPktData, out List<List<QIMsg>> SequenceMsgs)
        {
            bool IsvalidatePass = false;
            SequenceMsgs = new List<List<QIMsg>>();
            List<MsgType> msgToCompare = new List<MsgType>() { MsgType.GET_x80, MsgType.GETM };
            List<double>voltageMeasurmentInVrectPeak = new List<double>();
            List<QIMsg> packetAfterCloakEntry = new List<QIMsg>();

            //step1:Enter 360kHz
            QIPhaseControl phaseControl = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData,false);
            //step2: find the packets after Cloak entry
            AssersionMsg CloakEntry = QiPktData.FWassersionMsgs?.FindLast(x => x.msgType == MsgType.Cloak);
            // Packets must start strictly after the last Cloak assertion.
            if (CloakEntry != null) packetAfterCloakEntry = QiPktData.qIMsgs?.FindAll(s => s.dStartTime > CloakEntry?.dStartTime);
            if (phaseControl == null) ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NA, "TPR could not enter 360kHz Power transfer phase,unable to measure rectifier voltage");
            else if (CloakEntry == null) ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NA, "Cloak entry sequence not found, verify setup and rerun");
            else if (packetAfterCloakEntry.Count <= 0) ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NA, "TPR did not received packet after cloak entry");
            else
            {
                IsvalidatePass = true;
                SequenceMsgs = ObjComm.obj_MPPhelper.GetListOfQImsgSequencefromList(packetAfterCloakEntry, msgToCompare);
            }
            return IsvalidatePass;
        }
        /// <summary>
        /// After the ten-sequence guard it walks every sequence, not only the first ten, and stops
        /// at the first peak over 22 V.
        /// </summary>
        public void measureVrectPeak(QITestResult itestA, List<List<QIMsg>> SequenceMsgs)
        {
            if (SequenceMsgs.Count < 10)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.NA, "TPR did not received 10 cloak pings", null, -1, -1);
                return;
            }
            double VrectPeak = 0, avgVrectInPk,route, maxTime = 0;
            List<voltageMeasurmentInVrectPeak> VrectInpk = new List<voltageMeasurmentInVrectPeak>();


            string desc = ", Limit[Vrect_peak ≤ 22V]";
            bool isVrectfailed = false;
            for (int i = 0; i < SequenceMsgs.Count; i++)
            {
                QIMsg askForGetPT = SequenceMsgs[i].Find(x => x.msgType == MsgType.GET_x80);

                QIMsg packetAfterAsk = SequenceMsgs[i].Find(x => x.msgType == MsgType.GETM);

                // Averages source 2 from the GET_x80 start to the GETM start; avgVrectInPk is what
                // gets compared, logged and stored.
                double avgVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, askForGetPT.dStartTime, packetAfterAsk.dStartTime - askForGetPT.dStartTime, out VrectPeak, out avgVrectInPk, out route, out maxTime);
                voltageMeasurmentInVrectPeak VrectPeak1 = new voltageMeasurmentInVrectPeak(askForGetPT.dStartTime, packetAfterAsk.dStartTime, avgVrectInPk, askForGetPT);
                VrectInpk.Add(VrectPeak1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWToolkit, string.Format("Vrect_ping_1={0}, Vrect_peak={1}, maxTime={2}", avgVrect, avgVrectInPk, maxTime));

                // The comparison is strict: 22.0 V passes and 22.4 V fails.
                if (avgVrectInPk > 22)
                {
                    isVrectfailed = true;
                    string _Vrect = StaticHelpers.FormatVolt(avgVrectInPk, Units.MILLI, 3);
                    string testDesc = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(VrectPeak1.startTime, VrectPeak1.stopTime);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, "Vrect_peak: " + _Vrect + desc + " " + testDesc,
                        askForGetPT, askForGetPT.dStartTime, packetAfterAsk.dStartTime);
                    break;
                }
                // Added only after the limit check, so the failing ping's peak is not stored as a
                // measurement.
                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.PeakVoltage, askForGetPT.dStartTime.ToString(), avgVrectInPk, Measurement_Unit.Volt, Measurement_Unit_Prefix.Prefix_x10const_Negative3));
            }
            // The count check keeps Aggregate from throwing on an empty list.
            if (!isVrectfailed && VrectInpk.Count > 0)
            {
                var minEntry = VrectInpk.Aggregate((l, r) => l.Vrectpeak < r.Vrectpeak ? l : r);
                string vrectMin = StaticHelpers.FormatVolt(minEntry.Vrectpeak, Units.MILLI, 3);

                var maxEntry = VrectInpk.Aggregate((l, r) => l.Vrectpeak > r.Vrectpeak ? l : r);
                string vrectmax = StaticHelpers.FormatVolt(maxEntry.Vrectpeak, Units.MILLI, 3);
                string desc_1 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(minEntry.startTime, minEntry.stopTime);
                string desc_2 = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(maxEntry.startTime, maxEntry.stopTime);
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.PASS, "Vrect_peak value for 10 cloak pings followed" + desc + ",\nminimum Vrect_peak from 10 cloak pings:" + vrectMin + desc_1 + ",\nmaximum Vrect_peak from 10 cloak pings:" + vrectmax + desc_2,
                    SequenceMsgs.FirstOrDefault().FirstOrDefault(), SequenceMsgs.FirstOrDefault().FirstOrDefault().dStartTime, SequenceMsgs.LastOrDefault().LastOrDefault().dStopTime);
            }
        }
    }

    /// <summary>
    /// Holds a measured voltage, its time window in seconds and the message used to map the result.
    /// </summary>
    public class voltageMeasurmentInVrectPeak
    {
        public double startTime { get; set; }
        public double stopTime { get; set; }
        public double Vrectpeak { get; set; }
        public QIMsg mssgForMapping { get; set; }

        public voltageMeasurmentInVrectPeak(double start, double stop, double value, QIMsg MssgForMapping)
        {
            startTime = start;
            stopTime = stop;
            Vrectpeak = value;
            mssgForMapping = MssgForMapping;
        }

        /// <summary>
        /// Converts the window length from seconds to milliseconds: start 2.000 s and stop 2.008 s
        /// give 8 ms.
        /// </summary>
        public double getTramp()
        {
            return (stopTime - startTime) * 1000;
        }
    }
}
