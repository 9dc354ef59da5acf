/*
 * Checks a captured message log for a transmitter that leaves cloak after receiving out-of-place
 * packets, then goes back to ping. ExecuteTestcase drives the tester through the shared
 * QI_TesterCommCfg object, waits for traffic, and stores the capture as a QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubtest. ValidateSubtest walks the
 * capture in a fixed order: the 360 kHz init phase, the cloak phase, a 115 kHz phase holding
 * exactly two PT_115kHz_SS_1 packets, a detach assertion, and then a ping phase. It grades the gap
 * between the last packet and the ping against 28 ms, and any missing step records one Aborted or
 * FAIL subtest and stops the chain.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_001 : iTestCase
    {
        /// <summary>
        /// Comes from GetTesterCommCfgObject(false) in the constructor; all tester calls and phase
        /// lookups go through it via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backs testCase, which the caller must set before ExecuteTestcase, because TestId and
        /// TestResultObject are read from it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gains one helper per selected run; ValidateTest only ever reads entry 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// The service is started, the capture runs only if the case is selected, and the service
        /// is stopped either way. The returned bool is always false, and the real output is the
        /// helper appended to qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _result = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType GpcoilType = CoilType.GPP;
                ObjComm.startTestCase_MPP(3, GpcoilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                // The PTX power update comes before the GPP coil detach, so the capture taken next
                // covers the device's reaction to both.
                ObjComm.Pol_UserInteractions(TestAction.POWER_TX_UPDATE, CoilType.PTX, true, true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_DETACH, GpcoilType, true, true);
                // Blocks for valid messages so that Getupdatedmsgs on the next line returns
                // traffic produced by the steps above.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // ValidateSubtest later reads the QIPhaseControl and FWassersionMsgs of this
                // helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_Cloak_Exit_Illegal_Packet, GpcoilType));
            }
            // Runs whether or not the case was selected, balancing Start_Service.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return _result;
        }
        /// <summary>
        /// Requires a prior selected ExecuteTestcase, because with an empty list the [0] index
        /// throws here, outside any try. ValidateSubtest's result is ignored and false is returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool _result = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return _result;
        }
        /// <summary>
        /// Adds at most a few QITestResult entries to testobj, one for each branch reached.
        /// Exceptions are logged and swallowed, and the return value is always false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _result = false;
            try
            {
                // All four results are built up front, but each is added to testobj only on a
                // branch that sets its verdict.
                QITestResult tResult1 = new QITestResult("TD_1_12_2: Verify Power Transfer Phase", 1);
                //Assert tsubtest 1
                // tsubtest in power Transfer

                QITestResult tResult2 = new QITestResult("TD_1_12_2: Verify Cloak Phase", 2);
                //Assert tsubtest 2
                // tsubtest in Cloak


                QITestResult tResult3 = new QITestResult("TD_1_12_2: Verify Illegal Packet", 3);
                //Assert tsubtest 3
                // tsubtest in Illegal  


                QITestResult tResult4 = new QITestResult("TD_1_12_2: Verify tTerminate", 3);
                //Assert tsubtest 4
                // tsubtest in tTerminate 

                QIPhaseControl qi360PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_360KHz_Init_Phase, 0, 0, MsgType.MPP_PT_360KHz_SysConfig, 0);
                // If there is no phase with the 360 kHz SysConfig message, nothing else is checked
                // and subtest 1 is Aborted.
                if (qi360PTphase != null)
                {
                    QIPhaseControl qiCloakphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, 0, 0, MsgType.PRU_PT_CloakData, 0);
                    if (qiCloakphase != null)
                    {
                        // Cloak is marked PASS as soon as its phase is found, before any packet
                        // checks.
                        tResult2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(tResult2);


                        // Searches for a 115 kHz init phase with PT_115kHz_SS_1, passing the cloak
                        // phase's index where the earlier lookups pass 0.
                        QIPhaseControl qi_IllegalPacket = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_115KHz_Init_Phase, qiCloakphase.index, 2, MsgType.PT_115kHz_SS_1, 0);

                        // Find returns the first detach indication or null; null later sends the
                        // flow to the FAIL branch recorded on tResult2.
                        AssersionMsg assertionMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_PT_DetachInd);
                        if (qi_IllegalPacket != null)
                        {
                            var recv_pkt = qi_IllegalPacket.qIMsgs.FindAll(x => x.msgType == MsgType.PT_115kHz_SS_1);
                            // Exactly two SS_1 packets are required; a count of one or three falls
                            // to the Aborted branch.
                            if (recv_pkt.Count == 2)
                            {

                                if (assertionMsg != null)
                                {
                                    // Passing qi_IllegalPacket.index links the ping lookup to the
                                    // packet phase found above.
                                    QIPhaseControl qiphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, qi_IllegalPacket.index, 0, MsgType.ReceivedPowerOrSlowPingPhyInterfaceIndReceived, 0);

                                    if (qiphase != null)
                                    {

                                        // tTerminate is the first ping message's stop time minus
                                        // the last SS_1 packet's stop time. If the ping phase
                                        // lacks that message, Find yields null and the access
                                        // throws into the catch.
                                        double Actual_tTerminate = qiphase.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPowerOrSlowPingPhyInterfaceIndReceived).dStopTime - recv_pkt.Last().dStopTime;

                                        // tTerminate = 28 mSec (Based on Mix DownPkt [10 Pkts/Se  c] < 110mSec. measured time from One DownPkt to next Down Pkt)
                                        if (Actual_tTerminate <= 28.0 / 1000)
                                        {
                                            // The limit is inclusive and in seconds. For example,
                                            // a packet ending at 1.000 and a ping at 1.025 gives
                                            // 0.025, which passes; a ping at 1.030 gives 0.030,
                                            // which fails.
                                            tResult4.UpdateTestResult(TestResult.PASS);
                                            // The detail text reports the last packet's stop time
                                            // in milliseconds, not the measured gap.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tResult4, recv_pkt.Last(), "Measured tTerminate is within limit[<28ms], Measured at " + recv_pkt.Last().dStopTime.FormatTime(Units.MILLI));
                                            testobj.AddTest(tResult4);
                                        }

                                        else
                                        {
                                            tResult4.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tResult4, recv_pkt.Last(), "Measured tTerminate is not within limit[<28ms], Measured at " + recv_pkt.Last().dStopTime.FormatTime(Units.MILLI));
                                            testobj.AddTest(tResult4);
                                        }
                                    }

                                    else
                                    {
                                        // Without a ping phase there is no end point to measure,
                                        // so the tTerminate subtest itself is failed.
                                        tResult4.UpdateTestResult(TestResult.FAIL);
                                        tResult4.UpdateTestDesc("PTx failed to detach after sending Illegal packet", -1);
                                        testobj.AddTest(tResult4);
                                    }
                                }
                                else
                                {
                                    // A missing detach indication is recorded against the cloak
                                    // subtest.
                                    tResult2.UpdateTestResult(TestResult.FAIL);
                                    tResult2.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet", -1);
                                    testobj.AddTest(tResult2);
                                }
                            }
                            else
                            {
                                // The packet phase exists but has the wrong count, which is
                                // treated as a setup problem rather than a device failure.
                                tResult3.UpdateTestResult(TestResult.Aborted);
                                tResult3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun", -1);
                                testobj.AddTest(tResult3);
                            }
                        }
                        else
                        {
                            // No packet phase was found at all; the result and text are the same
                            // as in the wrong-count case.
                            tResult3.UpdateTestResult(TestResult.Aborted);
                            tResult3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun", -1);
                            testobj.AddTest(tResult3);
                        }
                    }
                    else
                    {
                        // Without a cloak phase, none of the packet or timing subtests are
                        // reported.
                        tResult2.UpdateTestResult(TestResult.Aborted);
                        tResult2.UpdateTestDesc("Cloak phase sequence was not found, Verify setup and rerun", -1);
                        testobj.AddTest(tResult2);
                    }
                }
                else
                {
                    tResult1.UpdateTestResult(TestResult.Aborted);
                    tResult1.UpdateTestDesc("360KHz sequence PTphase was not found, Verify setup and rerun", -1);
                    testobj.AddTest(tResult1);
                }
            }
            catch (Exception ex)
            {

                // The exception text is logged under a fixed tag; results already added to testobj
                // stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + ex);
            }
            return _result;
        }
    }
}
