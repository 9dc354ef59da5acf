/*
 * Runs an MPP negotiation-phase test in which the tester sends a nine-byte payload, then grades
 * the transmitter's response from the captured messages. ExecuteTestcase brackets the run with
 * Start_Service and Stop_Service, prompts the operator to tune coil A and confirm the power signal
 * on coil E, waits, and saves one QIvalidationhelper snapshot. ValidateTest grades the first
 * snapshot through ValidateSubtest, which locates a negotiation phase carrying a Parameter_Reset
 * packet after the ping phase. It then times the first End_Power_Transfer after that packet and
 * looks for a Digital_Ping after the shutdown.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_011 : iTestCase
    {
        /// <summary>
        /// Shared by ExecuteTestcase and ValidateSubtest; the helper lookups during grading go
        /// through its obj_MPPhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// ValidateTest checks its count first, so an unselected run ends as TestNotSupported
        /// rather than an index error.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool fTestResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the test is not selected, only the service start and stop run, which leaves the
            // snapshot list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType U0 = CoilType.E;
                List<byte> senddata = new List<byte>();
                senddata.Add(0x81);
                senddata.Add(0xfe);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);

                // Receives the payload built above together with coil E and the ExecutionNoControl
                // phase; the byte values are passed as listed.
                ObjComm.startTestCase_MPP((ushort)TDEnum.TD_1_13_5_AC_PTX_DUT_TERM_005, CoilType.E, MPP_TestCase_Phase.ExecutionNoControl, true, true, senddata);
                ObjComm.Pol_UserInteractions(TestAction.TuneInDUT, CoilType.A);
                ObjComm.Pol_UserInteractions(TestAction.ConfirmPowerSignal, U0);
                // Waits using the tester's current iFWmsupdateCount; the capture on the next line
                // is taken only after this returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return fTestResult;
        }
        /// <summary>
        /// Grades only the first snapshot. When the list is empty nothing is validated, and the
        /// parent result is set to TestNotSupported with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool fTestResult = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return fTestResult;
        }
        /// <summary>
        /// Each deeper stage runs only if the previous lookup returned non-null, and each of the
        /// three lookups that can fail adds one TestNotSupported sub-result. Sub1 is reported only
        /// when no ping phase is found, so a run that reaches timing shows Sub2 and Sub3 only.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool fTestResult = false;
            try
            {
                QITestResult TD_1_11_15_Sub1 = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 1);
                QITestResult TD_1_11_15_Sub2 = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult TD_1_11_15_Sub3 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);

                QIPhaseControl PingPhaseObject = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase);
                
                if (PingPhaseObject != null)
                {
                    // MsgType.Parameter_Reset is the packet this variant looks for, and the search
                    // is anchored at the ping phase's index.
                    QIPhaseControl Negoatiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PingPhaseObject.index, 0, MsgType.Parameter_Reset);
                    if (Negoatiation != null)
                    {
                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Negoatiation, MsgType.Parameter_Reset);
                        TD_1_11_15_Sub2.UpdateTestResult(TestResult.PASS);
                        // Records the illegal packet's start time in milliseconds on the PASS
                        // sub-result.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_11_15_Sub2, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.MILLI));
                        testobj.AddTest(TD_1_11_15_Sub2);
                        // Restricting the search to an iMsgInd greater than the illegal packet's
                        // makes Find return the first shutdown after it, or null when none
                        // follows.
                        QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.End_Power_Transfer);
                        if (MsgShutdown != null)
                        {
                            // Measured from the packet's stop time, not its start. Example: a
                            // packet ending at 2.500 and a shutdown starting at 2.520 give 0.020,
                            // which passes the 0.028 limit if a digital ping follows; a start of
                            // 2.530 gives 0.030 and fails.
                            double Ttermination_time = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                            // Any analog-ping phase in the capture diverts Sub3 to
                            // TestNotSupported, though the gap is still mapped.
                            QIPhaseControl Analogping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.AnalogPing);// We should not have Analog ping
                            if (Analogping == null)
                            {
                                if (MsgShutdown.msgType == MsgType.End_Power_Transfer)
                                {
                                    // Only messages after the shutdown count, so a digital ping
                                    // earlier in the capture does not satisfy the re-ping check.
                                    QIMsg MsgPowerReduction = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Digital_Ping);
                                    // The range is open at zero and closed at 0.028: a gap of
                                    // exactly 0.028 passes, and a gap of exactly zero fails.
                                    if ((Ttermination_time > 0) && (Ttermination_time <= 0.028) && MsgPowerReduction != null)
                                        TD_1_11_15_Sub3.UpdateTestResult(TestResult.PASS);
                                    
                                    else if ((Ttermination_time > 0) && (Ttermination_time <= 0.028) && MsgPowerReduction == null)
                                    {
                                        TD_1_11_15_Sub3.UpdateTestResult(TestResult.FAIL);
                                        TD_1_11_15_Sub3.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                    }
                                    else
                                        TD_1_11_15_Sub3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_11_15_Sub3, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + Ttermination_time.FormatTime());
                                }
                                else
                                {
                                    TD_1_11_15_Sub3.UpdateTestResult(TestResult.FAIL);
                                    TD_1_11_15_Sub3.UpdateTestDesc("BSUT failed to remove Power Signal");
                                }
                                testobj.AddTest(TD_1_11_15_Sub3);
                            }
                            else
                            {
                                TD_1_11_15_Sub3.UpdateTestResult(TestResult.TestNotSupported);
                                TD_1_11_15_Sub3.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                // Keeps the timing evidence on the unsupported result.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_11_15_Sub3, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + Ttermination_time.FormatTime());
                                testobj.AddTest(TD_1_11_15_Sub3);
                            }

                        }
                        else
                        {
                            TD_1_11_15_Sub3.UpdateTestResult(TestResult.TestNotSupported);
                            TD_1_11_15_Sub3.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                            testobj.AddTest(TD_1_11_15_Sub3);
                        }
                    }
                    else
                    {
                        TD_1_11_15_Sub2.UpdateTestResult(TestResult.TestNotSupported);
                        TD_1_11_15_Sub2.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                        testobj.AddTest(TD_1_11_15_Sub2);
                    }
                }
                else
                {
                    TD_1_11_15_Sub1.UpdateTestResult(TestResult.TestNotSupported);
                    TD_1_11_15_Sub1.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(TD_1_11_15_Sub1);
                }
            }

            catch (Exception ex)
            {
                // An exception ends grading at the failing stage. Anything added to testobj before
                // it remains, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " --> ValidateSubtest()" + ex));
            }
            return fTestResult;
        }
    }
}
