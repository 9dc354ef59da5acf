/*
 * Checks a captured log for a transmitter that, after cloaking, receives a second pair of 360 kHz
 * SysConfig packets, leaves cloak, and returns to ping. ExecuteTestcase drives the tester through
 * the shared QI_TesterCommCfg: power transfer with the GPP coil, a PTX power update prompt, a coil
 * detach prompt, then a wait. The resulting capture is stored as a QIvalidationhelper.
 * ValidateTest hands the first stored helper to ValidateSubtest, which chains phase searches: a
 * 360 kHz SysConfig phase, a cloak phase, then another 360 kHz SysConfig phase tied to the cloak
 * index, a detach assertion, and ping. It grades the SysConfig-to-ping gap against 28 ms, and any
 * broken link records a single Aborted or FAIL result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET : iTestCase
    {
        /// <summary>
        /// Filled by GetTesterCommCfgObject(false); every tester action and phase lookup uses it
        /// via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// The caller must set this through testCase before ExecuteTestcase, which reads TestId and
        /// TestResultObject.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected run appends one helper, and validation uses only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Brackets the run with Start_Service and Stop_Service; an unselected case stores no
        /// capture. The return value is always false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _result = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType GpcoilType = CoilType.GPP;
                ObjComm.startTestCase_MPP(3, GpcoilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                // The power update prompt precedes the coil detach, and the capture must hold the
                // device's response to both.
                ObjComm.Pol_UserInteractions(TestAction.POWER_TX_UPDATE, CoilType.PTX, true, true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_DETACH, GpcoilType, true, true);
                // Waiting here ensures Getupdatedmsgs below returns messages caused by the prompts
                // rather than an earlier snapshot.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Its QIPhaseControl and FWassersionMsgs are what ValidateSubtest searches.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_Cloak_Exit_Illegal_Packet, GpcoilType));
            }
            // Also runs when the case is not selected.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return _result;
        }
        /// <summary>
        /// Depends on ExecuteTestcase having stored a helper; an empty list makes [0] throw without
        /// a catch. Always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool _result = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return _result;
        }
        /// <summary>
        /// Each reached branch adds one verdict to testobj, while unreached results are never
        /// added. Exceptions are logged and swallowed, and the return stays false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _result = false;
            try
            {
                // The results are constructed up front; only those whose branch runs are added to
                // testobj.
                QITestResult tResult1 = new QITestResult("Verify Power Transfer Phase", 1);
                //Assert tsubtest 1
                // tsubtest in power Transfer

                QITestResult tResult2 = new QITestResult("Verify Cloak Phase", 2);
                //Assert tsubtest 2
                // tsubtest in Cloak


                QITestResult tResult3 = new QITestResult("Verify Illegal Packet", 3);
                //Assert tsubtest 3
                // tsubtest in Illegal  


                QITestResult tResult4 = new QITestResult("Verify tTerminate", 3);
                //Assert tsubtest 4
                // tsubtest in tTerminate 

                QIPhaseControl qi360PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_360KHz_Init_Phase, 0, 0, MsgType.MPP_PT_360KHz_SysConfig, 0);
                // The first SysConfig phase anchors the run; if it is missing, subtest 1 is
                // Aborted and nothing further is checked.
                if (qi360PTphase != null)
                {
                    QIPhaseControl qiCloakphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, 0, 0, MsgType.PRU_PT_CloakData, 0);
                    if (qiCloakphase != null)
                    {

                        // The cloak subtest is marked PASS on finding the cloak phase, before the
                        // later checks.
                        tResult2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(tResult2);

                        // Uses the same phase type and message as the first lookup, but passes
                        // qiCloakphase.index instead of 0 and 2 instead of 0, so it is tied to the
                        // cloak phase.
                        QIPhaseControl qi_IllegalPacket = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_360KHz_Init_Phase, qiCloakphase.index, 2, MsgType.MPP_PT_360KHz_SysConfig, 0);

                        // Assert[Assn] Validate if SysConfig1 with illegal packet received after cloak
                        AssersionMsg assertionMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_PT_DetachInd);
                        if (qi_IllegalPacket != null)
                        {
                            // The SysConfig messages inside the phase found above; their count
                            // decides the next branch.
                            var PTxSysConfig = qi_IllegalPacket.qIMsgs.FindAll(x => x.msgType == MsgType.MPP_PT_360KHz_SysConfig);
                            // Exactly two SysConfig messages are required; any other count is
                            // Aborted as a setup problem.
                            if (PTxSysConfig.Count == 2)
                            {

                                // If no detach indication was asserted, the flow goes to the FAIL
                                // branch recorded on tResult2.
                                if (assertionMsg != null)
                                {
                                    // Assert[Assn] Validate if PTx detached after 28mSec illegal cloak packet (Regardless tTerminate or tSilentSns)
                                    QIPhaseControl qiphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, qi_IllegalPacket.index, 0, MsgType.ReceivedPowerOrSlowPingPhyInterfaceIndReceived, 0);

                                    if (qiphase != null)
                                    {

                                        // The gap runs from the last SysConfig stop time to the
                                        // ping message's stop time. If the ping phase lacks that
                                        // message, Find returns null and the throw lands in the
                                        // catch.
                                        double Actual_tTerminate = qiphase.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPowerOrSlowPingPhyInterfaceIndReceived).dStopTime - PTxSysConfig.Last().dStopTime;

                                        // tTerminate = 28 mSec (Based on Mix DownPkt [10 Pkts/Se  c] < 110mSec. measured time from One DownPkt to next Down Pkt)
                                        if (Actual_tTerminate <= 28.0 / 1000)
                                        {
                                            // The limit is inclusive, in seconds. For example,
                                            // SysConfig ending at 0.500 and ping at 0.520 give
                                            // 0.020 and pass; ping at 0.530 gives 0.030 and fails.
                                            tResult4.UpdateTestResult(TestResult.PASS);
                                            // The detail shows the last SysConfig stop time in
                                            // milliseconds, not the gap.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tResult4, PTxSysConfig.Last(), "Measured tTerminate is within limit[<28ms], Measured at " + PTxSysConfig.Last().dStopTime.FormatTime(Units.MILLI));
                                            testobj.AddTest(tResult4);
                                        }

                                        else
                                        {
                                            // Same mapping call as the PASS branch, with only the
                                            // verdict and text changed.
                                            tResult4.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tResult4, PTxSysConfig.Last(), "Measured tTerminate is not within limit[<28ms], Measured at " + PTxSysConfig.Last().dStopTime.FormatTime(Units.MILLI));
                                            testobj.AddTest(tResult4);

                                        }
                                    }

                                    else
                                    {
                                        // If there is no ping phase, no end time exists, so
                                        // tTerminate is failed directly.
                                        tResult4.UpdateTestResult(TestResult.FAIL);
                                        tResult4.UpdateTestDesc("PTx failed to detach after sending Illegal packet", -1);
                                        testobj.AddTest(tResult4);
                                    }
                                }
                                else
                                {
                                    // A missing detach indication is charged to the cloak subtest,
                                    // not to tTerminate.
                                    tResult2.UpdateTestResult(TestResult.FAIL);
                                    tResult2.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet", -1);
                                    testobj.AddTest(tResult2);
                                }
                            }
                            else
                            {
                                // The SysConfig phase after cloak exists but holds the wrong
                                // number of packets.
                                tResult3.UpdateTestResult(TestResult.Aborted);
                                tResult3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun", -1);
                                testobj.AddTest(tResult3);
                            }
                        }
                        else
                        {
                            // No SysConfig phase tied to the cloak phase was found; this gives the
                            // same Aborted text as the wrong-count case.
                            tResult3.UpdateTestResult(TestResult.Aborted);
                            tResult3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun", -1);
                            testobj.AddTest(tResult3);
                        }
                    }
                    else
                    {
                        // A missing cloak phase aborts subtest 2 and skips everything after it.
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

                // The exception is logged with a fixed tag, then false is returned; verdicts added
                // before the throw remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + ex);
            }
            return _result;
        }
    }
}
