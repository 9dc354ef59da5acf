/*
 * Checks that the rectifier voltage peak stays at or below 22 V during 360 kHz cloak pings.
 * ExecuteTestcase starts the service, sets up the coils, waits for messages and stores one
 * captured validation helper, and ValidateTest then passes the first helper to ValidateSubTest.
 * ValidateTR1 finds the last cloak entry and groups the messages after it into ping sequences.
 * measureVrectPeak then reads the peak voltage of each group and sets the result. Both steps write
 * to the same result object, itest1, so a Blocked set by ValidateTR1 stays unless measuring
 * replaces it.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping
{
    public class MPP_PTX_POW_Cloak_Ping_360_OV : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool isexecuted = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The capture runs only for a selected test case. When it is skipped, no helper is
            // added and ValidateTest reports Blocked.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _pCoiltype = CoilType.MultiCoil;
                ObjComm.startTestCase_MPP_25W(14, _pCoiltype, MPP_TestCase_Phase_25W.TXPhase, true, true, SubTestID: testCase.TestCaseEnum.GetDBInfoFromEnum(TestCaseAttributes.DBLabel));
                ObjComm.Pol_UserInteractions(TestAction.ConfigureCoil, CoilType.TexasCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.UserInput, _pCoiltype, true, true, false);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement> { }, 0));
                // Each run adds one helper built from the messages gathered during the wait.
                // ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Tremin, _pCoiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isexecuted;
        }

        public override bool ValidateTest()
        {
            bool valStatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Applies the object's current result again, after ValidateSubTest has attached
                // the sub-test list to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return valStatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Measure Vrect_peak", 1);
            try
            {
                List<List<QIMsg>> sequenceMsgs;
                bool tr1result = ValidateTR1(itest1, QiPktData, out sequenceMsgs);

                if (tr1result)
                {
                   measureVrectPeak(itest1, sequenceMsgs);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // This runs in finally, so the sub-test result is attached even when validation
                // throws. The exception itself is only logged.
                testobj.AddTest(new List<QITestResult>() { itest1 }, true);
            }
            return false;
        }

        private bool ValidateTR1(QITestResult itest1, QIvalidationhelper QiPktData, out List<List<QIMsg>> SequenceMsgs)
        {
            bool res = false;
            SequenceMsgs = new List<List<QIMsg>>();

            List<MsgType> cloakMsgs = new List<MsgType>()
            {
                MsgType.comTRNSFR_ReqComPhaseEntryMSG,
                MsgType.comTRNSFR_VSetInCloakKFreqPingMSG
            };


            List<double> timeGap = new List<double>();
            List<QIMsg> qilist = new List<QIMsg>();

            // Only whether a phase is found matters here. The returned phase is not read any
            // further.
            QIPhaseControl phase = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false);
            // The last cloak entry assertion is the anchor. Only messages starting strictly after
            // it are kept, so pings before a later re-entry are ignored.
            AssersionMsg CloakEntry = QiPktData.FWassersionMsgs?.FindLast(x => (x.msgType == MsgType.CloakEntryPacket));
            if (CloakEntry != null)
            {
                qilist = QiPktData.qIMsgs?.FindAll(s => s.dStartTime > CloakEntry?.dStartTime);
            }

            // The checks run in this order, so a missing 360 kHz phase is reported even when the
            // cloak entry is also missing.
            if (phase == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Blocked, $"TPR could not enter 360kHz Power transfer phase,unable to measure rectifier voltage");
            else if (CloakEntry == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Blocked, $"Cloak entry sequence not found, verify setup and rerun");

            else if (!(qilist.Count > 0))
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Blocked, $"TPR did not received packet after cloak entry");
            else
            {
                res = true;
                // Groups the messages after the entry into sequences built around the two cloak
                // message types. measureVrectPeak later reads both types from each group.
                SequenceMsgs = ObjComm.obj_MPPhelper.GetListOfQImsgSequencefromList(qilist, cloakMsgs);
            }
            return res;
        }
        public void measureVrectPeak(QITestResult itestA, List<List<QIMsg>> SequenceMsgs)
        {

            // Fewer than 10 groups marks the test Blocked but does not return. Measuring goes on,
            // and a later Fail result can replace the Blocked one.
            if (SequenceMsgs.Count < 10)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.Blocked, $"TPR did not received 10 cloak pings");
            }
            double xValue, yValue, M;
            double maxTime = 0;
            List<voltageMeasurmentInVrectPeak> cloakpingVrect_Peak = new List<voltageMeasurmentInVrectPeak>();
            String limit = ", Limit[Vrect_peak ≤ 22V]";
            bool  exceedLimit = false;
            for (int i = 0; i < SequenceMsgs.Count; i++)
            {
                // Find returns the first match in the group. The window runs from this message's
                // start to the second message's start, so 5.000 s to 5.012 s gives a 12 ms
                // averaging window.
                QIMsg messageOdd = SequenceMsgs[i].Find(x => x.msgType == MsgType.comTRNSFR_ReqComPhaseEntryMSG);
                QIMsg messageEven = SequenceMsgs[i].Find(x => x.msgType == MsgType.comTRNSFR_VSetInCloakKFreqPingMSG);

                // The returned average is only logged. The out value yValue is what gets treated
                // as Vrect_peak and compared to the limit.
                double Vrect_ping1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, messageOdd.dStartTime, messageEven.dStartTime - messageOdd.dStartTime, out xValue, out yValue, out M, out maxTime);

                voltageMeasurmentInVrectPeak cloak = new voltageMeasurmentInVrectPeak(messageOdd.dStartTime, messageEven.dStartTime, yValue,messageOdd);
                cloakpingVrect_Peak.Add(cloak);
       
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"Vrect_ping_1={Vrect_ping1}, Vrect_peak={yValue}, maxTime={maxTime}");

                // The first ping above 22 V sets FAIL and stops the loop. Later groups are then
                // not measured, and this ping's value is not added to the measurement list.
                // Exactly 22 V passes.
                if (yValue > 22)
                {
                    exceedLimit = true;
                    string measuredVvalue = yValue.FormatVolt(Units.MILLI, 3);
                    string timinginfo= ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(cloak.startTime, cloak.stopTime);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, $"Vrect_peak: " + measuredVvalue + limit +" "+ timinginfo, messageOdd, messageOdd.dStartTime,messageEven.dStartTime);
                    break;
                }
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect_Peak, messageOdd.dStartTime.ToString(), yValue, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
            }

            // The Pass report needs ten cloak ping groups and at least one measured ping. It names
            // the pings with the lowest and highest peak together with their time windows.
            if (!exceedLimit && SequenceMsgs.Count >= 10 && cloakpingVrect_Peak.Count>0)
            {
                // On equal peaks the Aggregate keeps the right-hand item, so both min and max pick
                // the later ping of a tie. For example, peaks 18.2, 19.0 and 18.2 give the minimum
                // at the third ping.
                voltageMeasurmentInVrectPeak minVrect = cloakpingVrect_Peak.Aggregate((l, r) => l.Vrectpeak < r.Vrectpeak ? l : r);
                string minvVal = minVrect.Vrectpeak.FormatVolt(Units.MILLI, 3);

                voltageMeasurmentInVrectPeak maxVrect = cloakpingVrect_Peak.Aggregate((l, r) => l.Vrectpeak > r.Vrectpeak ? l : r);
                string maxVal = maxVrect.Vrectpeak.FormatVolt(Units.MILLI, 3);

                string reportstartime = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(minVrect.startTime, minVrect.stopTime);
                string reportstoptime = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(maxVrect.startTime, maxVrect.stopTime);
                // The mapped span runs from the first message of the first group to the stop time
                // of the last message of the last group.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.PASS,
                    $"Vrect_peak value for 10 cloak pings followed" + limit + ",\nminimum Vrect_peak from 10 cloak pings:" +
                    minvVal + reportstartime + ",\nmaximum Vrect_peak from 10 cloak pings:" +
                    maxVal + reportstoptime,
                   SequenceMsgs.FirstOrDefault()?.FirstOrDefault(), SequenceMsgs.FirstOrDefault().FirstOrDefault().dStartTime, SequenceMsgs.LastOrDefault().LastOrDefault().dStopTime);
            }
        }
    }

    /// <summary>
    /// Holds one cloak ping's measuring window in seconds, its peak voltage and the message used to
    /// map the result.
    /// </summary>
    public class voltageMeasurmentInVrectPeak
    {
        public double startTime { get; set; }
        public double stopTime { get; set; }
        public double Vrectpeak { get; set; }
        public QIMsg mssgForMapping { get; set; }
        public voltageMeasurmentInVrectPeak(double start, double stop, double value, QIMsg MssgForMapping)
        {
            this.startTime = start;
            this.stopTime = stop;
            Vrectpeak = value;
            mssgForMapping = MssgForMapping;
        }
        /// <summary>
        /// Gives the window length in milliseconds. For example, a start of 1.0000 s and a stop of
        /// 1.0045 s give 4.5.
        /// </summary>
        public double getTramp()
        {
            return (stopTime - startTime) * 1000;
        }
    }
}
