/*
 * Runs a Qi power-transfer-control test against a PRx and checks that the RP/0 or RP/4 received
 * power packets after the last RP/2 packet arrive at intervals under 2050 ms. ExecuteTestcase
 * starts the service, runs and waits for the test case, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest then passes the first stored helper to ValidateSubtest, which
 * finds the last RP/2 and the RP/0 or RP/4 packets after it. VerifyRPPacketsTimings takes up to
 * twenty of those packets for a count subtest, and VerifyTreceivedimings times the gaps and passes
 * when at least 95% are within the limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WelvoTra;
using WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_TRP_003 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_TRP_003()
        {
            // Set at construction on the shared ModuleHelperTPT.testSpecificPhaseCheck object,
            // before ExecuteTestcase or validation runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            // Nothing assigns this, so the method returns false; the outcome lives in
            // qIvalidationhelpers and the result object.
            bool bResultUpdated = false;
            //Start the Service
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test still starts and stops the service but adds no helper, so
            // validation finds nothing new to judge.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Start Test Case
                ObjComm.startTestCase_V201(SectionID_V201.S1_3_2_Section11_3, (int)Sec11_3_2.Power_transfer_Control_Msg_Test_567_3, 1, CoilType.PRX);
                // The wait is bounded by QITimingParameters._10_MinutesDelay and receives the
                // condition built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Validation reads only the first helper, so this capture is the one judged.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubTest, testCase.TestResultObject.TestCoilType));
            }
            //Stop Service
            ObjComm.Stop_Service(testCase.TestId);
            return bResultUpdated;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            try
            {
                // An empty helper list means nothing was captured, which is reported as
                // NOT_EXECUTED with a hint to check the setup.
                if (qIvalidationhelpers.Count > 0)
                {
                    this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result the object already holds after the subtests have been
                    // attached.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged with the method name, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));
                return bResult;
            }
            return bResult;
        }

        /// <summary>
        /// Verify the received power packet -----Treceived ≤ 2050 ms
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            // tresult1 counts the RP/0 or RP/4 packets and tresult2 judges their timing; on the
            // main path tresult1 is attached inside VerifyRPPacketsTimings and tresult2 is
            // attached here once that call returns.
            QITestResult tresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the 20 RP0 or RP4 data packets", 0);
            QITestResult tresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the time interval treceived is less than 2050 ms", 1);
            try
            {
                // The interval limit is in milliseconds; twenty packets after the last RP/2 are
                // timed and at least 95% must pass, while the 5% appears only in the failure text.
                int iRequiredTimeInterval = 2050; //ms
                int iRequiredRPPkts = 20;
                int iReqPassPercent = 95;
                int iReqFailPercent = 5;

                // Reads QiPktData.qIMsgs, and the null-conditional lets messages without a
                // packet-type element drop out; the last RP/2 is the reference point for the RP/0
                // and RP/4 run.
                QIMsg RP2Last = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.RECEIVED_POWER && x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type)?.DecodedVal == 2);
                if (RP2Last != null)
                {
                    // Only packets starting after the last RP/2's start are kept, in list order,
                    // so the first one is the packet right after that RP/2.
                    List<QIMsg> RP0RP4Pkts = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.RECEIVED_POWER && (x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type)?.DecodedVal == 0 || x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type)?.DecodedVal == 4) && x.dStartTime > RP2Last.dStartTime);//Received RP/0 or RP/4 Pkts
                    if (RP0RP4Pkts?.Count > 0)
                    {
                        // At least one RP/0 or RP/4 packet is present here, so the timed list
                        // always holds the RP/2 plus at least one more packet.
                        VerifyRPPacketsTimings(RP2Last, RP0RP4Pkts, iRequiredRPPkts, iRequiredTimeInterval, iReqPassPercent, iReqFailPercent, tresult1, tresult2, testobj);
                        // tresult2 is attached whether or not VerifyTreceivedimings reached a
                        // verdict on it.
                        testobj.AddTest(tresult2);
                    }
                    else
                    {
                        tresult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        tresult1.UpdateTestDesc("TPT didn't logged any RP0 or RP4 packets");
                        testobj.AddTest(tresult1);
                    }
                }
                else
                {
                    // Without an RP/2 there is no reference point, so only tresult1 is attached,
                    // as NOT_EXECUTED.
                    tresult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    tresult1.UpdateTestDesc("TPT didn't logged RP2 packet");
                    testobj.AddTest(tresult1);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));
            }
            return bResult;
        }
        /// <summary>
        /// Verify the 20 RP0/RP4 Packets
        /// </summary>
        /// <param name="RP2Last">Last RP/2 packet</param>
        /// <param name="RP0RP4Pkts">RP0 and RP4 packets after last RP/2 packets</param>
        /// <param name="RequiredRPCount">Required RP0 and RP4 packet count to measure</param>
        /// <param name="ReqTimeInterval">Required time interval between Treceived = 3000-(TPT_RCP_TIME_DLY + TPT_PRX_RCP_DLY + 2 * TPT_RCP_TRX_MSG_DLY) max ≤2050 ms </param>
        /// <param name="ReqPassPercent">Pass percentage 95%</param>
        /// <param name="ReqFailPercent">Fail percentage 5%</param>
        /// <param name="itest1">QITestResult object 1</param>
        /// <param name="itest2">QITestResult object 2</param>
        /// <param name="testobj">Mapping to TestResult</param>
        void VerifyRPPacketsTimings(QIMsg RP2Last, List<QIMsg> RP0RP4Pkts, int RequiredRPCount, int ReqTimeInterval, int ReqPassPercent, int ReqFailPercent, QITestResult itest1, QITestResult itest2, QITestResult testobj)
        {
            try
            {
                //List of packets to update test result
                List<QIMsg> RequiredRPPkts = new List<QIMsg>();
                // The RP/2 goes first so that the first measured interval runs from it to the
                // first RP/0 or RP/4 packet.
                RequiredRPPkts.Add(RP2Last); //For mapping purpose to validate time of reception intervals of 20 RP's.

                // With twenty or more packets, only the first twenty are timed, giving twenty
                // intervals, though the mapped span for itest1 still runs to the last RP/0 or RP/4
                // captured; with fewer, all of them are timed and the count subtest is
                // NOT_EXECUTED instead of FAIL.
                if (RP0RP4Pkts?.Count >= RequiredRPCount)
                {
                    RequiredRPPkts.AddRange(RP0RP4Pkts.Take(RequiredRPCount).ToList()); // Last RP/2 + 20 RP0/RP4 packets should be considered to valiadte treceived
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP0RP4Pkts?.FirstOrDefault()?.GlobalPktIndex ?? 0, RP0RP4Pkts?.FirstOrDefault()?.dStartTime ?? 0, RP0RP4Pkts?.LastOrDefault()?.dStopTime ?? 0, "TPT logged 20 RP0 or RP4 data packets");
                }
                else
                {
                    RequiredRPPkts.AddRange(RP0RP4Pkts); //  RP0/RP4 packets should be considered to valiadte treceived
                    itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP0RP4Pkts?.FirstOrDefault()?.GlobalPktIndex ?? 0, RP0RP4Pkts?.FirstOrDefault()?.dStartTime ?? 0, RP0RP4Pkts?.LastOrDefault()?.dStopTime ?? 0, string.Format("TPT logged {0} RP0 or RP4 data packets", RequiredRPPkts.Count));
                }
                // Two packets give one interval, the least the timing needs; when called from
                // ValidateSubtest this always holds.
                if (RequiredRPPkts.Count >= 2)
                {
                    VerifyTreceivedimings(RequiredRPPkts, ReqTimeInterval, ReqPassPercent, ReqFailPercent, itest2);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest1.UpdateTestDesc("Insufficient Packets to measure tinterval");
                }
                // itest1 is attached here on every path that does not throw.
                testobj.AddTest(itest1);
            }

            catch (Exception Ex)
            {
                // Errors here are logged at DEBUG level through StaticHelpers rather than at Error
                // level.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
        }
        /// <summary>
        /// Verify the time interval between the last RP/2 message, and the 20 RP/0 and RP/4 messages ------Treceived ≤ 2050 ms
        /// </summary>
        /// <param name="RequiredRPPkts"></param>
        /// <param name="itest2"></param>
        void VerifyTreceivedimings(List<QIMsg> RequiredRPPkts, int ReqTimeInterval, int ReqPassPercent, int ReqFailPercent, QITestResult itest2)
        {
            try
            {
                //Assigning value to hold the time difference and to count pass and fail 
                double dTimeDiff = 0;
                double dPassTimeIntervals = 0;
                double dFailTimeIntervals = 0;
                //List of messages Treceived time interval
                List<double> TreceivedIntervallst = new List<double>();
                //Assigning intermediate value to mayalert the result for minimum difference and maximum difference between time intervals
                double dMinRPPktTimeDiff = 0;
                double dMaxRPPktTimeDiff = 0;
                List<QIMsg> MinRPPktTimeInterval = new List<QIMsg>();
                List<QIMsg> MAxRPPktTimeInterval = new List<QIMsg>();

                //Measuring Time Intervals between RP/2 and 20 RP's TIME Intervals
                for (int i = 0; i < RequiredRPPkts.Count - 1; i++)
                {
                    // The first interval is the gap from the RP/2's stop to the next packet's
                    // start, and later ones run start to start; an RP/2 stopping at 5.00 s with
                    // packets starting at 5.40, 6.90 and 8.50 s gives 0.40, 1.50 and 1.60 s.
                    if (i == 0)
                    {
                        // Measuring the Time Interval between Consecutive Pkts
                        var RPPktTimeIntervalCalc = (dStart: RequiredRPPkts[i].dStopTime, dStop: RequiredRPPkts[i + 1].dStartTime);
                        dTimeDiff = RPPktTimeIntervalCalc.dStop - RPPktTimeIntervalCalc.dStart;
                        TreceivedIntervallst.Add(dTimeDiff);
                        // Seeding min and max from the first interval makes both checks below
                        // true, so both pairs start as {RP/2, first RP/0 or RP/4}.
                        dMinRPPktTimeDiff = TreceivedIntervallst.First();
                        dMaxRPPktTimeDiff = TreceivedIntervallst.First();

                        if (dTimeDiff <= dMinRPPktTimeDiff)
                        {
                            dMinRPPktTimeDiff = Math.Min(dMinRPPktTimeDiff, dTimeDiff);
                            MinRPPktTimeInterval = new List<QIMsg> { RequiredRPPkts[i], RequiredRPPkts[i + 1] };
                        }
                        if (dTimeDiff >= dMaxRPPktTimeDiff)
                        {
                            dMaxRPPktTimeDiff = Math.Max(dMaxRPPktTimeDiff, dTimeDiff);
                            MAxRPPktTimeInterval = new List<QIMsg> { RequiredRPPkts[i], RequiredRPPkts[i + 1] };
                        }
                    }
                    else
                    {
                        //Measuring the Time Interval between Consecutive Pkts
                        dTimeDiff = RequiredRPPkts[i + 1].dStartTime - RequiredRPPkts[i].dStartTime;
                        TreceivedIntervallst.Add(dTimeDiff);
                        // With <= and >=, a tie moves the recorded pair to the later of the equal
                        // intervals.
                        if (dTimeDiff <= dMinRPPktTimeDiff)
                        {
                            dMinRPPktTimeDiff = Math.Min(dMinRPPktTimeDiff, dTimeDiff);
                            MinRPPktTimeInterval = new List<QIMsg> { RequiredRPPkts[i], RequiredRPPkts[i + 1] };
                        }
                        if (dTimeDiff >= dMaxRPPktTimeDiff)
                        {
                            dMaxRPPktTimeDiff = Math.Max(dMaxRPPktTimeDiff, dTimeDiff);
                            MAxRPPktTimeInterval = new List<QIMsg> { RequiredRPPkts[i], RequiredRPPkts[i + 1] };
                        }
                    }

                    //Get Pass and Fail Count
                    if ((dTimeDiff * 1000) < ReqTimeInterval)
                    {
                        // Intervals are in seconds and scaled to milliseconds, and the comparison
                        // is strict, so exactly 2.050 s goes to the fail tally.
                        dPassTimeIntervals = dPassTimeIntervals + 1;
                    }
                    else
                    {
                        dFailTimeIntervals = dFailTimeIntervals + 1;
                    }
                }
                // Update Results 
                double totalPkts = dPassTimeIntervals + dFailTimeIntervals;
                // totalPkts counts intervals, one fewer than RequiredRPPkts.
                double dPassTreceivedTime = (dPassTimeIntervals / totalPkts) * 100;
                double dFailTreceivedTime = (dFailTimeIntervals / totalPkts) * 100;
                double dPercentTime = 0;

                // With twenty intervals, 19 under the limit give 95% and PASS, while 18 give 90%,
                // FAIL, and dPercentTime then becomes the fail share, 10.
                if (dPassTreceivedTime >= ReqPassPercent) //Atleast 95%
                {
                    dPercentTime = dPassTreceivedTime;
                    itest2.UpdateTestResult(TestResult.PASS);
                    // The text quotes the required percentage rather than the measured one, and
                    // the mapping spans the first to the last timed packet with the last one's
                    // index.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, RequiredRPPkts.Last().GlobalPktIndex, RequiredRPPkts.First().dStartTime, RequiredRPPkts.Last().dStopTime, string.Format("{0}% of the measured time intervals satisfy treceived ≤ 2050 ms ", ReqPassPercent));

                }
                else
                {
                    dPercentTime = dFailTreceivedTime;
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, RequiredRPPkts.Last().GlobalPktIndex, RequiredRPPkts.First().dStartTime, RequiredRPPkts.Last().dStopTime, string.Format("{0}% of the measured time intervals not satisfy treceived ≤ 2050 ms ", ReqFailPercent));

                }
                // Treceived_MinMax always receives the pass share, while the stored measurement
                // below gets dPercentTime, which is the fail share when the test fails.
                ObjComm.objhelper.Treceived_MinMax(itest2, TreceivedIntervallst, dPassTreceivedTime, MinRPPktTimeInterval, MAxRPPktTimeInterval);
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PTX_POW_S11_TRP_002, 0, dPercentTime, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
        }
        /// <summary>
        /// Add G1 = (CMD==2)=>( MTYP==QPX.RP.RP/0; MTYP==QPX.RP.RP/4)
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The returned StatusMessage carries an empty element list and the integer 2, and it
            // is used as the wait condition in ExecuteTestcase.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            var TCStatusObj = new StatusMessage(lstStatusMsgs, 2);
            return TCStatusObj;
        }

        public override void PreExecutionCheck()
        {
            
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns true without checking; the timing checks run through ValidateSubtest, whose name
        /// differs only in the case of the T.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
           
        }
    }
}
