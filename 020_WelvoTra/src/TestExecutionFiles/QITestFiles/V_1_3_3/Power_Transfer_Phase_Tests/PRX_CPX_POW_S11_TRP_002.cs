/*
 * Runs one Qi power-transfer-control compliance test against a PRx and judges the timing of its
 * received power packets. ExecuteTestcase starts the service and, for a selected test, starts the
 * test case, waits for messages and stores them in qIvalidationhelpers before stopping the
 * service. ValidateTest must run afterwards because it reads the first stored helper.
 * ValidateSubtest finds the RP/2 packets in the captured power transfer phase and, when there are
 * at least two, hands them to VerifyRPsequence. VerifyRPsequence measures the gap from the last
 * RP/1 to the next RP/2 and the gaps between successive RP/2 packets, and UpdateTestResult passes
 * or fails on the share of those gaps within 2050 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_TRP_002 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_TRP_002()
        {
            // Set at construction, before any other method runs, on the shared
            // ModuleHelperTPT.testSpecificPhaseCheck object, so the value is already in place when
            // ExecuteTestcase and ValidateSubtest call into ModuleHelperTPT.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            // Nothing assigns this, so the method returns false; the outcome of the run is carried
            // by qIvalidationhelpers and the test case's result object.
            bool bResultUpdated = false;
            //Start the Service
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test still starts and stops the service but adds nothing to
            // qIvalidationhelpers, so unless that list already holds an entry, ValidateTest
            // reports NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Start Test Case
                ObjComm.startTestCase_V201(SectionID_V201.S1_3_2_Section11_3, (int)Sec11_3_2.Power_transfer_Control_Msg_Test_567_2, 1, CoilType.PRX);
                // The wait is bounded by QITimingParameters._10_MinutesDelay and receives the
                // condition built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the first helper in the list is read during validation, so this capture is
                // the one that gets judged.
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
                // Validation works on qIvalidationhelpers[0] alone; an empty list means nothing
                // was captured, which is reported as NOT_EXECUTED with a hint to check the setup.
                if(qIvalidationhelpers.Count > 0)
                {
                    this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result the object already holds once ValidateSubtest has
                    // attached its subtest results.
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
                // Exceptions are only logged with the method name; the test result keeps whatever
                // state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));
                return bResult;
            }
            return bResult;
        }


        /// <summary>
        /// Verify atleast four RP/2 data packets and measure treceived between RP packets
        /// </summary>
        /// <param name="testobj">Test object to which Result to be added</param>
        /// <param name="QiPktData">List of Qi Messages</param>
        /// <returns></returns>
        bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            // tresult1 is attached to testobj on every branch that does not throw, and tresult2
            // only when at least two RP/2 packets exist.
            QITestResult tresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify atleast four RP/2 data packets", 0);
            QITestResult tresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure treceived between RP packets", 1);
            try
            {
                // An empty result from ModuleHelperTPT.GetAttachDetachPairMaxMsgs is reported as
                // the TPT never reaching the power transfer phase.
                var PowerTransferPhasemsg = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (PowerTransferPhasemsg.Count > 0)
                {
                    // Keeps only Qi messages and casts them so the filters below can read msgType
                    // and the decoded elements.
                    List<QIMsg> PowerTransferPhasemsgs = PowerTransferPhasemsg.FindAll(x => x.msgCategory == MsgCategory.QiMsg).Cast<QIMsg>().ToList();
                    // An RP/2 packet is a RECEIVED_POWER message whose decoded
                    // received_power_packet_type equals 2.
                    List<QIMsg> RP2Msgs = PowerTransferPhasemsgs.FindAll(x => x.msgType == MsgType.RECEIVED_POWER && x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type).DecodedVal == 2);//Collect all RP/2 packets

                    // Four RP/2 packets pass the first subtest, and the mapping spans from the
                    // first one's start to the last one's stop; fewer is reported as NOT_EXECUTED
                    // rather than FAIL.
                    if (RP2Msgs?.Count >= 4) //Verify atleast four  RP/2 packets
                    {
                        tresult1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(tresult1, RP2Msgs.First().GlobalPktIndex, RP2Msgs.First().dStartTime, RP2Msgs.Last().dStopTime, string.Format("TPT logged {0} RP/2 packets in 100 received data packet", RP2Msgs.Count));
                        testobj.AddTest(tresult1);
                    }
                    else
                    {
                        tresult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        tresult1.UpdateTestDesc("PRx failed to send atleast four RP/2 packets");
                        testobj.AddTest(tresult1);
                    }
                    // This check is independent of the four-packet one, so two or three RP/2
                    // packets give a NOT_EXECUTED first subtest and a timed second one, while zero
                    // or one leaves tresult2 unattached.
                    if (RP2Msgs?.Count >= 2)
                    {
                        VerifyRPsequence(tresult2, PowerTransferPhasemsgs, RP2Msgs);
                        testobj.AddTest(tresult2);
                    }
                }
                else
                {
                    tresult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    tresult1.UpdateTestDesc("TPT failed to enter Power Transfer Phase");
                    testobj.AddTest(tresult1);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));

            }
            return bResult;
        }
        /// <summary>
        /// Check Power transfer control timing RP1,RP0/4 and RP2 packets
        /// </summary>
        /// <param name="itest1"></param>
        /// <param name="askList"></param>
        /// <param name="RP2Msgs"></param>
        void VerifyRPsequence(QITestResult itest1, List<QIMsg> askList, List<QIMsg> RP2Msgs)
        {
            try
            {
                List<double> TreceivedIntervallst = new List<double>();

                // FindLast picks the latest RP/1 in the phase; the timing chain starts from its
                // stop time.
                QIMsg RP1Msg = askList.FindLast(x => x.msgType == MsgType.RECEIVED_POWER && x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type).DecodedVal == 1);//Last RP/1 packet should be followed by RP/2 packets type after atleast 250 ms.
                // Find returns the earliest RP/0 or RP/4 packet anywhere in the list, not only
                // after the RP/1, and its start time later bounds which RP/2 packets are timed;
                // the null-conditional lets messages without a packet-type element drop out.
                QIMsg RP0RP4Pkts = askList.Find(x => x.msgType == MsgType.RECEIVED_POWER && (x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type)?.DecodedVal == 0 || x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type)?.DecodedVal == 4));//Received RP/0 or RP/4 Pkts

                if (RP1Msg != null)
                {
                    // Picks the first RP/2 starting after the RP/1 ends: if RP/1 stops at 10.00 s
                    // and RP/2 packets start at 9.50 s and 10.30 s, the 10.30 s packet is chosen
                    // and the first interval is 0.30 s.
                    QIMsg RP2Pkts = askList.Find(x => x.dStartTime > RP1Msg.dStopTime && x.msgType == MsgType.RECEIVED_POWER && x.iMsgElements.GetMsgElement(MsgDecodedEnum.received_power_packet_type).DecodedVal == 2);// find the First received RP/2 packet should be followed by RP/1

                    if (RP2Pkts != null)
                    {
                        double dTimeDiff = -1;
                        // Measuring the Time Interval between Consecutive Pkts
                        var RPPktTimeIntervalCalc = (dStart: RP1Msg.dStopTime, dStop: RP2Pkts.dStartTime);
                        // This first interval is a gap from the RP/1's stop to the RP/2's start,
                        // while the RP/2 intervals below run start to start.
                        dTimeDiff = RPPktTimeIntervalCalc.dStop - RPPktTimeIntervalCalc.dStart;
                        TreceivedIntervallst.Add(dTimeDiff);

                        //Assigning intermediate value to mayalert the result for minimum difference and maximum difference between time intervals
                        double dMinRPPktTimeDiff = Double.MaxValue;
                        double dMaxRPPktTimeDiff = Double.MinValue;
                        List<QIMsg> MinTReceivedPair = new List<QIMsg>();
                        List<QIMsg> MaxTReceivedPair = new List<QIMsg>();
                        // Because the bounds start at the extreme doubles, this first interval
                        // sets both the minimum and the maximum, so both pairs begin as {RP1Msg,
                        // RP2Pkts}.
                        if (dTimeDiff <= dMinRPPktTimeDiff)
                        {
                            dMinRPPktTimeDiff = Math.Min(dMinRPPktTimeDiff, dTimeDiff);
                            MinTReceivedPair = new List<QIMsg> { RP1Msg, RP2Pkts };
                        }
                        if (dTimeDiff >= dMaxRPPktTimeDiff)
                        {
                            dMaxRPPktTimeDiff = Math.Max(dMaxRPPktTimeDiff, dTimeDiff);
                            MaxTReceivedPair = new List<QIMsg> { RP1Msg, RP2Pkts };
                        }
                        if (RP0RP4Pkts != null)
                        {
                            // Keeps only RP/2 packets that end before the first RP/0 or RP/4
                            // starts; the narrowed list replaces the parameter for the rest of the
                            // method and for UpdateTestResult.
                            RP2Msgs = RP2Msgs.FindAll(x => x.dStopTime < RP0RP4Pkts.dStartTime);
                            // Walks adjacent pairs, so n packets give n−1 start-to-start
                            // intervals, and with <= and >= a tie moves the recorded pair to the
                            // later one; starts at 10.30, 10.55 and 10.95 s give 0.25 and 0.40 s.
                            for (int i = 0; i < RP2Msgs.Count - 1; i++)
                            {
                                // Measuring the Time Interval between Consecutive Pkts
                                dTimeDiff = RP2Msgs[i + 1].dStartTime - RP2Msgs[i].dStartTime;
                                if (dTimeDiff <= dMinRPPktTimeDiff)
                                {
                                    dMinRPPktTimeDiff = Math.Min(dMinRPPktTimeDiff, dTimeDiff);
                                    MinTReceivedPair = new List<QIMsg> { RP2Msgs[i], RP2Msgs[i + 1] };
                                }
                                if (dTimeDiff >= dMaxRPPktTimeDiff)
                                {
                                    dMaxRPPktTimeDiff = Math.Max(dMaxRPPktTimeDiff, dTimeDiff);
                                    MaxTReceivedPair = new List<QIMsg> { RP2Msgs[i], RP2Msgs[i + 1] };
                                }
                                TreceivedIntervallst.Add(dTimeDiff);
                            }
                            // Update Result
                            UpdateTestResult(itest1, RP2Msgs, TreceivedIntervallst, MinTReceivedPair, MaxTReceivedPair);
                        }
                        else
                        {
                            // Without an RP/0 or RP/4 packet the RP/2 run has no end point, so no
                            // timing verdict is reached.
                            itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            itest1.UpdateTestDesc("PRx failed to log RP0 or RP4 data packet");

                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        itest1.UpdateTestDesc("PRx failed to log RP2 following by last RP1 data packet");
                        // The last RP/1 is still mapped so its place in the capture can be
                        // located.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP1Msg);

                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest1.UpdateTestDesc("PRx failed to log RP1 data packet");
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));
            }
        }
        /// <summary>
        /// Update the QI Test Result
        /// </summary>
        /// <param name="itest1">QITestresult</param>
        /// <param name="RP2Msgs">List of Consecutive RP2 Pkts</param>
        /// <param name="TreceivedIntervallst">List of Time intervals between RP1-RP2 and consecutive RP2 Pkts</param>
        /// <param name="MinTReceivedPair">Minimum Time Interval </param>
        /// <param name="MaxTReceivedPair">Maximum Time Interval </param>
        private void UpdateTestResult(QITestResult itest1, List<QIMsg> RP2Msgs, List<double> TreceivedIntervallst, List<QIMsg> MinTReceivedPair, List<QIMsg> MaxTReceivedPair)
        {
            try
            {
                // Intervals are in seconds and scaled to milliseconds for the 2050 ms limit, so
                // exactly 2.050 s counts as within it; the list always holds at least the
                // RP/1-to-RP/2 interval, so the division below never has a zero count.
                int iPercentTime = TreceivedIntervallst.Count(x => x * 1000 <= 2050);
                double dPercentTime = ((double)iPercentTime / (double)TreceivedIntervallst.Count) * 100;
                // If no RP/2 packet ended before the first RP/0 or RP/4, RP2Msgs is empty here and
                // Last() throws; the catch below logs it and no verdict is set by this method.
                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP2Msgs.Last().GlobalPktIndex, RP2Msgs.First().dStartTime, RP2Msgs.Last().dStopTime);

                // The share must be strictly above half: intervals of 0.30, 1.80, 2.10 and 1.90 s
                // give 3 of 4 within the limit, 75% and PASS, while 2 of 4 gives exactly 50% and
                // FAIL.
                if (dPercentTime > 50)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("More than 50% of the measured time intervals satisfy treceived ≤ 2050 ms");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("More than 50% of the measured time intervals satisfy treceived > 2050 ms");
                }
                ObjComm.objhelper.Treceived_MinMax(itest1, TreceivedIntervallst, dPercentTime, MinTReceivedPair, MaxTReceivedPair);
                // The stored measurement is the in-limit percentage, not an interval.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PTX_POW_S11_TRP_002, 0, dPercentTime, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, Ex));
            }
        }
        /// <summary>
        /// Add G1 = (CMD==2)=>(MTYP==QPX.RP.RP/0; MTYP==QPX.RP.RP/4)
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The returned StatusMessage carries an empty element list and the integer 1, and it
            // is passed to waitforvalidMsgs in ExecuteTestcase.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            var TCStatusObj = new StatusMessage(lstStatusMsgs, 1);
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
        /// This override returns true without checking anything; the checking is done by
        /// ValidateSubtest, whose name differs only in the case of the T.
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
