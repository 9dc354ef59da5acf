/*
 * Runs a test in which the tester repeatedly injects an ADT packet, with a payload that keeps
 * changing, into the power transfer phase, and then grades how the base station responds.
 * ExecuteTestcase drives the tester and stores the captured messages as a QIvalidationhelper.
 * ValidateTest later reads the first stored helper and adds up to three sub-results to the case's
 * result object. Those sub-results cover, in order, a Control Error packet in the exchange phase,
 * the timing and repetition of the ADT packets that follow it, and the termination that comes
 * after them. ExecuteTestcase must run first, or ValidateTest finds no data.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    // Scenario: Check response to illegal packet, ADT/1e, during power transfer phase
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_013 : iTestCase
    {
        /// <summary>
        /// ExecuteTestcase and ValidateTest both dereference this for the test id and result
        /// object, so it must be assigned before either one is called.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        /// <summary>
        /// Gets or sets ObjComm
        /// </summary>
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
        /// Backing field for ObjComm. The constructor fills it, and every tester call and helper
        /// lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends one captured message set each time it runs for a selected case,
        /// and ValidateTest reads only index 0.
        /// </summary>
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
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Creating the empty list here lets ValidateTest take its no-data branch, rather than
        /// dereferencing null, when the case was not selected.
        /// </summary>
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is started and stopped whether or not the case is selected. Only a selected
        /// case sends packets and captures messages.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> pkts = new List<QiPacket>();
                // Queues a single ADT packet for the power transfer operation. Its payload starts
                // from the helper's default bytes for ADT.
                QiPacket iPacket = new QiPacket((int)CmdPktOpType.PT_TX_CPX_POW, 0, (byte)MsgType.ADT, 0, false, false);
                iPacket.payload = new List<byte>();
                iPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.ADT));
                iPacket.PreambleCount = 0; //no need to implement any preamble symbols
                iPacket.enableRandomPayload = true; //To modify the bytes continuously
                pkts.Add(iPacket);

                // Clears the previous case's state before loading this case's packet list, and
                // loads that list before the case is started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.InvalidValue, pkts);
                ObjComm.StartTestCase_V_1_3((int)CmdPktOpType.PT_TX_CPX_POW, CoilType.LoadCoil, SectionID.QiSection_8, false, false);
                // Polling of the load coil is stopped and then restarted before the wait below.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL_STOP_POLLING_ACTION, CoilType.LoadCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL_START_POLLING_ACTION, CoilType.LoadCoil, true, true, false);
                // Waits up to the three-minute timing parameter for the status messages built by
                // AddStatusMsgs. Whatever has been captured is then stored as the active subtest
                // for the load coil.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Active_Subtest, CoilType.LoadCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        /// <summary>
        /// Only the first captured set is graded. The outer result is then re-applied with its own
        /// current TestResult. With no captured set, the whole case fails with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //no data captured
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }

        /// <summary>
        /// tr1 is added once a Control Error packet is found. tr2 is added only if an ADT packet is
        /// also found, and tr3 is added in every branch that gets past the Control Error check.
        /// Each failure stops the checks that come after it.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QITestResult tr1 = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult tr2 = new QITestResult("TD_8_4_5 : Verify ADT/1e packet", 2);
                QITestResult tr3 = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                //get qi basic phase message
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiPhase_PT_Exchange, 0, 20);
                if (phase != null)
                {
                    // Get first response
                    QIMsg iMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.Control_Error);
                    if (iMsg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tr1, iMsg.GlobalPktIndex, iMsg.dStartTime, iMsg.dStartTime);
                        tr1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(tr1);
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.ADT);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tr2, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // The first ADT packet must start strictly inside the open window from
                            // 2 to 8 after the Control Error start. For example, with Control
                            // Error at 10.0, an ADT at 13.5 lies inside (12, 18) and passes, while
                            // an ADT at 18.0 fails.
                            if (Illegal_pkt.dStartTime < iMsg.dStartTime + 8 && Illegal_pkt.dStartTime > iMsg.dStartTime + 2)
                                tr2.UpdateTestResult(TestResult.PASS);
                            else
                                tr2.UpdateTestResult(TestResult.FAIL);
                            //Mandatory to Support Consecutive Cmd packet from Tester, 
                            tr2.UpdateTestDesc("Tester sent ADT/1e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " +
                                StaticHelpers.FormatTime(iMsg.dStartTime + 2) + "~" + StaticHelpers.FormatTime(iMsg.dStartTime + 8) + " ]");
                            // Gathers every ADT packet in the phase and moves Illegal_pkt to the
                            // last one, so termination is timed from the final injected packet,
                            // not the first.
                            List<QIMsg> lt = phase.qIMsgs.FindAll(x => x.msgType == MsgType.ADT);
                            if (lt.Count > 0)
                                Illegal_pkt = lt.Last();
                            else
                                Illegal_pkt = null;
                            tr2.UpdateTestDesc("Tester sent " + lt.Count.ToString() + " consecutive ADT/1e packets.");

                            // The consecutive-packet check receives the whole ADT list with the
                            // limits 5000 and 3000 and writes its outcome into tr2.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(tr2, lt, 5 * 1000, 3 * 1000);
                            qITest.AddTest(tr2);
                            // Searches for a termination phase, starting from the exchange phase's
                            // index.
                            QIPhaseControl nqphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiPhase_PT_TerminationPhase, phase.index, 1);
                            //Check T_terminate
                            if (nqphase != null)
                            {
                                //check the qi msg
                                QIMsg nqmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(nqphase, MsgType.QMsg);
                                // Termination time is taken from the first coil-voltage assertion
                                // after the last ADT when one exists. Otherwise it comes from the
                                // QMsg of the termination phase.
                                AssersionMsg coilVol = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Coil_Voltage && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilVol != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(tr3, coilVol, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(tr3, nqmsg, Illegal_pkt, ObjComm.m_MeasurementObj);


                                // Finds the Fault_criteria_accept_KT message that comes before the
                                // termination QMsg, to test the one-minute limit.
                                QIMsg frcKT = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Fault_criteria_accept_KT, MsgCategory.QiMsg, 0, nqmsg.iMsgInd);
                                double dnqmsg = nqmsg.dStartTime;
                                double? dfrcKT = frcKT?.dStartTime;

                                // Subtraction binds tighter than ??, so a missing KT message makes
                                // the difference null and diff becomes 0, which never fails. For
                                // example, QMsg at 100 and KT at 30 give 70, which is over 60, so
                                // tr3 fails.
                                double diff = dnqmsg - dfrcKT ?? 0;
                                if (diff > 60)
                                {
                                    tr3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    tr3.UpdateTestResult(TestResult.FAIL);
                                    if (frcKT != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(tr3, nqmsg.GlobalPktIndex, nqmsg.dStartTime, frcKT.dStartTime);
                                }
                                qITest.AddTest(tr3);
                            }
                            else
                            {
                                tr3.UpdateTestDesc("BSUT didn't removed power signal");
                                tr3.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(tr3);


                            }
                        }
                        else
                        {
                            // No ADT was captured, so termination is measured from the phase's
                            // last message, using the ADT message length.
                            iMsg = phase.qIMsgs.Last();
                            QIPhaseControl nqphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiPhase_PT_TerminationPhase, phase.index, 1);
                            //Check T_terminate
                            if (nqphase != null)
                            {
                                //check the qi msg
                                QIMsg nqmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(nqphase, MsgType.QMsg);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(tr3, iMsg, nqmsg, EnumHelper.GetMsgLengthfromEnum(MsgType.ADT));

                            }
                            else
                            {
                                tr3.UpdateTestDesc("BSUT didn't removed power signal");
                                tr3.UpdateTestResult(TestResult.FAIL);

                            }
                            qITest.AddTest(tr3);
                        }

                    }
                    else
                    {
                        tr1.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        tr1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(tr1);
                    }
                }
                else
                {
                    tr1.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/1e,Verify the setup and re run");
                    tr1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(tr1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test id. Any sub-results added before the
                // throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Builds the two status entries the wait watches for: signal strength, numbered 1, and the
        /// ADT packet, numbered 2. Each entry carries its own operator prompts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lt = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.PackedHex);
            element.strReceivedExpData = "Tester establishes Communication with BSUT.";
            element.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lt.Add(element);
            element = new StatusMessageElement(MsgType.ADT, false, 2, MsgDecodedEnum.PackedHex);
            element.strReceivedExpData = "Tester sent ADT/1e data packet.";
            element.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            lt.Add(element);
            return new StatusMessage(lt, 2);
        }
    }
}
