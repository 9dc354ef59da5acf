/*
 * Runs one MPP negotiation-phase test on the tester and grades how the transmitter reacts to an
 * injected packet. ExecuteTestcase starts the service, sends the byte payload through
 * startTestCase_MPP, prompts the operator, waits for messages and stores one QIvalidationhelper
 * snapshot. ValidateTest must follow on the same instance because it reads the first stored
 * snapshot. ValidateSubtest walks that snapshot from the ping phase to a negotiation phase holding
 * an Identification packet, then to the first End_Power_Transfer and Digital_Ping after it, adding
 * sub-results as each stage is reached.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_010 : iTestCase
    {
        /// <summary>
        /// Set in the constructor and replaceable through ObjComm; all tester calls and
        /// obj_MPPhelper lookups in this class go through it.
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
        /// Gets one entry for each selected run of ExecuteTestcase and stays empty otherwise, which
        /// ValidateTest reports as TestNotSupported.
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

        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool fTestResult = false;
            // The service is started before the selection check, so the Stop_Service call at the
            // end pairs with it whether or not the test body runs.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType U0 = CoilType.E;
                // Handed unchanged to startTestCase_MPP as the data the tester sends.
                List<byte> senddata = new List<byte>();
                senddata.Add(0x71);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);
                senddata.Add(0x10);

                ObjComm.startTestCase_MPP((ushort)TDEnum.TD_1_13_5_AC_PTX_DUT_TERM_005, CoilType.E, MPP_TestCase_Phase.ExecutionNoControl, true, true, senddata);
                ObjComm.Pol_UserInteractions(TestAction.TuneInDUT, CoilType.A);
                ObjComm.Pol_UserInteractions(TestAction.ConfirmPowerSignal, U0);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return fTestResult;
        }
        /// <summary>
        /// Only qIvalidationhelpers[0] is graded, so snapshots from repeated ExecuteTestcase calls
        /// are ignored. After ValidateSubtest adds its sub-results, the parent's own TestResult is
        /// passed back through UpdateTestResult.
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
        /// All three sub-results are built up front but added only when their stage is reached:
        /// Sub1 only when there is no ping phase, Sub2 once the negotiation lookup runs, and Sub3
        /// once the shutdown search runs. A capture with a ping phase but no matching negotiation
        /// phase yields just a TestNotSupported Sub2.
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
                    // Passes the ping phase's index and MsgType.Identification, which ties the
                    // negotiation phase to the ping phase already found and to the injected packet
                    // type.
                    QIPhaseControl Negoatiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PingPhaseObject.index, 0, MsgType.Identification);
                    if (Negoatiation != null)
                    {
                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Negoatiation, MsgType.Identification);
                        TD_1_11_15_Sub2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_11_15_Sub2, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.MILLI));
                        testobj.AddTest(TD_1_11_15_Sub2);
                        // List.Find returns the first match in list order, or null. The iMsgInd
                        // filter keeps only messages after the illegal packet, so an earlier
                        // End_Power_Transfer cannot be chosen.
                        QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.End_Power_Transfer);
                        if (MsgShutdown != null)
                        {
                            // Gap from the end of the illegal packet to the start of the shutdown
                            // message, in the capture's time units. Example: a stop of 1.200 and a
                            // start of 1.215 give 0.015, inside the window checked below; a start
                            // of 1.240 gives 0.040 and fails.
                            double Ttermination_time = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                            // Searched over the whole capture with no start index, so an analog
                            // ping anywhere sends Sub3 to TestNotSupported instead of being
                            // graded.
                            QIPhaseControl Analogping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.AnalogPing);// We should not have Analog ping
                            if (Analogping == null)
                            {
                                if (MsgShutdown.msgType == MsgType.End_Power_Transfer)
                                {
                                    QIMsg MsgPowerReduction = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Digital_Ping);
                                    // PASS needs a gap above zero and no more than 0.028, plus a
                                    // digital ping after the shutdown. An in-range gap without
                                    // that ping is a FAIL with a reason; a gap of zero or less, or
                                    // above 0.028, is a FAIL without one.
                                    if ((Ttermination_time > 0) && (Ttermination_time <= 0.028) && MsgPowerReduction != null)
                                        TD_1_11_15_Sub3.UpdateTestResult(TestResult.PASS);
                                    else if ((Ttermination_time > 0) && (Ttermination_time <= 0.028) && MsgPowerReduction == null)
                                    {
                                        TD_1_11_15_Sub3.UpdateTestResult(TestResult.FAIL);
                                        TD_1_11_15_Sub3.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                    }
                                    else
                                        TD_1_11_15_Sub3.UpdateTestResult(TestResult.FAIL);
                                    // Added for PASS and for both FAIL outcomes, linking Sub3 to
                                    // the illegal packet's global index and the two timestamps
                                    // that bound the gap.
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
                // Logs the test ID with the exception. Sub-results already added to testobj stay
                // there, and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " --> ValidateSubtest()" + ex));
            }
            return fTestResult;
        }
    }
}
