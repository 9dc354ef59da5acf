/*
 * Runs a Qi MPP transmitter test in which a PRC coil is placed and the TPC coil is removed, then
 * finds the three digital-ping windows the capture contains. For each window it measures the peak
 * rectifier voltage on channel 2 and publishes the index of the strongest window in
 * QIHelper.MaximumGainPosition. ExecuteTestcase must run first: it records one QIvalidationhelper
 * snapshot, and ValidateTest reads only the first snapshot. sortPingPhase cuts the message stream
 * into windows, and Validate_Vrect measures each window. Validate_Vrect_fromPing is a separate
 * average-over-ten-pings check that the other methods here do not call.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_8_3_MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE : iTestCase
    {
        /// <summary>
        /// Set in the constructor from the static QI_TesterCommCfg.GetTesterCommCfgObject accessor;
        /// every tester command and message query in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        private TestCaseDetails testObj = null;


        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// ExecuteTestcase appends one capture per run, but validation reads only index 0, so an
        /// earlier capture in the list wins over later ones.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_8_3_MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _bResult = false;
            // Started before the selection check, so Stop_Service below is reached whether or not
            // the test body runs.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Tx = CoilType.TPC;
                // Arguments 3, TPC and PTx_phase4 choose the MPP case and phase on the tester; the
                // coil placement and removal prompts must follow in this order for the expected
                // assertions to appear in the capture.
                ObjComm.startTestCase_MPP(3, Tx, MPP_TestCase_Phase.PTx_phase4, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_Valid_COIL, CoilType.PRC, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_COIL, Tx);
                // Blocks until valid messages arrive or the wait ends, then the captured messages
                // are snapshotted into a helper tagged basic_ping for the TPC coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.basic_ping, Tx));                
            }
           
            ObjComm.Stop_Service(testCase.TestId, null);
            return _bResult;
        }
        public bool ValidateTest()
        {
            bool _bRes = false;
            if(qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the aggregate result, as already set by the subtests, back through
                // UpdateTestResult so that it is committed.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return _bRes;
        }
        /// <summary>
        /// Builds window boundaries from coil-removal, finished and PRC-placement assertions plus
        /// digital pings, and needs at least three of each. A cursor starts at the first
        /// assertion's index. Each assertion at or past the cursor moves the cursor to itself, and
        /// the first ping after it is added. Example: assertions 10, 50, 90 and pings 5, 12, 55,
        /// 95, 120 give 12, 55, 95, then the last ping 120. Otherwise the list is empty.
        /// </summary>
        public List<QIMsg> sortPingPhase(QIvalidationhelper qiData)
        {
            int QI_PingIndex;
            List<QIMsg> MsgList = new List<QIMsg>();
            List<AssersionMsg> msgassertions = qiData.FWassersionMsgs.FindAll(x => (x.testAction == TestAction.Remove_COIL || x.testStatus == TestStatus.Finished) || x.testAction == TestAction.Place_PRC_OnRPP);
            List<QIMsg> allpackets = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.Qi_Digital_Ping);
            if (msgassertions.Count >= 3 && allpackets.Count >= 3)
            {
                QI_PingIndex = msgassertions[0].iMsgInd;
                foreach (AssersionMsg assert in msgassertions)
                {
                    // Assertions that fall before a ping already taken are skipped, so each
                    // boundary ping is later than the one before it.
                    if(assert.iMsgInd >= QI_PingIndex)
                    {
                        QI_PingIndex = assert.iMsgInd;
                        QIMsg packet = allpackets.Find(x=> x.iMsgInd > QI_PingIndex);
                        if (packet != null)
                        {
                            MsgList.Add(packet);
                            QI_PingIndex = packet.iMsgInd;
                        }
                    }
                }
                // The final ping closes the last window, so three assertions normally yield four
                // boundaries.
                MsgList.Add(allpackets.Last());
            }
            return MsgList;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper qiData)
        {
            // Cleared at the start so that a run which cannot publish a position leaves -1 behind
            // rather than an earlier run's value; TD_1_8_4 reads this field before it runs.
            QIHelper.MaximumGainPosition = -1;
            bool _bRes = false;
            try
            {
                QITestResult sub1 = new QITestResult("TD_1_8_3 : Validate Vrect_ref_0", 1);
                QITestResult sub2 = new QITestResult("TD_1_8_3 : Validate Vrect_ref_1", 2);
                QITestResult sub3 = new QITestResult("TD_1_8_3 : Validate Vrect_ref_2", 3);
                List<QIMsg> PingPktList = sortPingPhase(qiData);
                // Four boundaries are needed to form the three windows [0,1], [1,2] and [2,3]; any
                // boundaries beyond the fourth are ignored.
                if (PingPktList.Count >= 4)
                {
                    double[] Vrect_ref = new double[3];
                    int MaxGainPosition = 0;

                    Vrect_ref[0] = Validate_Vrect(qiData, sub1, PingPktList[0].iMsgInd, PingPktList[1].iMsgInd);
                    testobj.AddTest(sub1);

                    Vrect_ref[1] = Validate_Vrect(qiData, sub2, PingPktList[1].iMsgInd, PingPktList[2].iMsgInd);
                    testobj.AddTest(sub2);

                    Vrect_ref[2] = Validate_Vrect(qiData, sub3, PingPktList[2].iMsgInd, PingPktList[3].iMsgInd);
                    testobj.AddTest(sub3);
                    // Strict comparison keeps the earliest index on ties. Example: {8.1, 9.3, 9.3}
                    // gives position 1.
                    for(int i=1;i<3;i++)
                    {
                        if (Vrect_ref[i] > Vrect_ref[MaxGainPosition])
                        {
                            MaxGainPosition = i;                            
                        }
                    }
                    // A window that failed with -1 loses the comparison; if all three failed,
                    // no position is published.
                    if (Vrect_ref[MaxGainPosition] > 0)
                        QIHelper.MaximumGainPosition = MaxGainPosition;
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                        testobj.UpdateTestDesc("Vrect value is not expected level , Verify setup and rerun");
                    }
                        
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                    testobj.UpdateTestDesc("Expected place coil assertion not found, verify & rerun");
                }                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return _bRes;
        }
        public double Validate_Vrect(QIvalidationhelper qiData, QITestResult testobj, int startIndex, int endIndex)
        {
            try
            {
                // Used only as a gate: the capture must contain a ping phase before any window is
                // measured.
                QIPhaseControl pingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(qiData.QIPhaseControl, Phase_Type.Ping_Phase, msgindex: QI_Msg_Index.BeforeStart, msgType:MsgType.Qi_Digital_Ping);
                if (pingPhase != null)
                {
                    double currentValue = -1;
                    double highValue = -1;
                    QIMsg MaxMsg = null;
                    // Bounds are exclusive, so the boundary pings themselves are not measured in
                    // either adjacent window.
                    List<QIMsg> pingmsglist = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.Qi_Digital_Ping && x.iMsgInd > startIndex && x.iMsgInd < endIndex);
                    foreach (QIMsg msg in pingmsglist)
                    {
                        // Averages channel 2 over a 0.002 span starting 0.041 after the ping's
                        // start time; -1 means no data, and such pings are ignored.
                        currentValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, msg.dStartTime + 0.041, 0.002);
                        if (currentValue != -1)
                        {
                            if (currentValue > highValue)
                            {
                                highValue = currentValue;
                                MaxMsg = msg;
                            }
                        }
                    }

                    // At least one ping in the window must have produced a sample; otherwise the
                    // subtest is not verified, and -1 is returned so the window loses the max-gain
                    // comparison.
                    if (highValue != -1 && MaxMsg != null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, MaxMsg, "Measured maximum VRECT is " + StaticHelpers.FormatVolt(highValue,Units.VOLTS, 3) + " at " + StaticHelpers.FormatTime(MaxMsg.dStartTime));
                        testobj.UpdateTestResult(TestResult.Passed_NR);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                        testobj.UpdateTestDesc("unable to measure Vrect, verify & rerun");
                    }                        
                    return highValue;
                }
                testobj.UpdateTestDesc("Ping phase is not found");
                testobj.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                return -1;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Takes the second ping sequence's detected messages, samples channel 2 over a 0.01 span
        /// starting 0.005 into each of the first ten, and passes if their mean is below 20.4.
        /// Example: ten samples summing 198.0 give 19.8, which passes. A single -1 sample stops the
        /// check as not verified.
        /// </summary>
        public double Validate_Vrect_fromPing(QIvalidationhelper qiData, QITestResult testObj)
        {
            try
            {
                QIPhaseControl pingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(qiData.QIPhaseControl, Phase_Type.Ping_Phase, msgindex: QI_Msg_Index.BeforeStart, msgType: MsgType.PTX_TPC_Ping);//01-07-2022, for MPP
                // The helper receives a separate list filled element by element from the captured
                // messages.
                List<QIMsg> PingPkt = new List<QIMsg>(qiData.qIMsgs.Count);
                for(int i=0;i<qiData.qIMsgs.Count;i++)
                {
                    PingPkt.Add(qiData.qIMsgs[i]);
                }
                if (pingPhase != null)
                {
                    List<QIMsg> pingMsgs = ObjComm.obj_MPPhelper.Get2ndPing_DetectedMsgs(PingPkt);
                    // Fewer than ten detected pings cannot be averaged, and the observed count is
                    // put into the description.
                    if (pingMsgs.Count >= 10)
                    {
                        double currentValue = 0;
                        double avgValue;
                        for (int p = 0; p < 10; p++)
                        {
                            double sample = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, pingMsgs[p].dStartTime + 0.005, 0.01);
                            if (sample == -1)
                            {
                                testObj.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                testObj.UpdateTestDesc("unable to measure Vrect, verify & rerun");
                                return -1;
                            }
                            currentValue += sample;
                        }
                        avgValue = currentValue / 10;
                        if (avgValue < 20.4)
                            testObj.UpdateTestResult(TestResult.Passed_NR);
                        else
                            testObj.UpdateTestResult(TestResult.FAIL);
                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testObj, pingMsgs.First().GlobalPktIndex, pingMsgs.First().dStartTime, pingMsgs.Last().dStopTime, "Average Vrect for 10 digital ping is: " + StaticHelpers.FormatVolt(avgValue, Units.VOLTS, 3));
                        return currentValue;
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                        testObj.UpdateTestDesc(string.Format("Ping messages are insufficent to validate Vrect, Expected count is: 10, Observed Ping message count: {0}",pingMsgs.Count));
                        return -1; 
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                    testObj.UpdateTestDesc("Ping messages are not found in protocol sequence, Verify setup and rerun");
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
                return -1;
            }
        }


    }

}
