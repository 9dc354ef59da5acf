/*
 * Runs one compliance case in which the tester loops a Power Control Hold-off packet with value 10
 * after power transfer starts, then judges the BSUT's response from the captured messages.
 * ExecuteTestcase brackets the run with Start_Service and Stop_Service, queues the packet, prompts
 * the operator, waits for messages and appends the capture to qIvalidationhelpers. ValidateTest
 * reads the first capture and builds up to three sub-results: the Control Error packet; the PCH
 * packets' timing window, spacing and decoded value; and the BSUT's T-terminate. The
 * ping/negotiation phase that follows power transfer is where the PCH packet is looked for.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase, keeping the captures from ExecuteTestcase for ValidateTest on the same
    /// instance.
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_002 : iTestCase
    {
        #region Properties

        /// <summary>
        /// Tester object from GetTesterCommCfgObject; all tester calls, phase searches and
        /// measurements go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before either run method, which read TestId and TestResultObject
        /// without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled one capture per selected run; only index 0 is ever validated, so later runs on
        /// this instance are appended and ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        #endregion

        #region Constructor
        /// <summary>
        /// An empty capture list at construction means ValidateTest without a prior run reports
        /// FAIL.
        /// </summary>
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        /// <summary>
        /// This function is to execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Stop_Service below runs even when the case is not selected, so every Start_Service
            // is paired.
            ObjComm.Start_Service(testCase.TestId);
            {
                // When not selected, nothing is sent or captured, and ValidateTest will take its
                // no-capture FAIL branch.
                if (testCase.TestResultObject.m_IsSelected) 
                {
                    List<QiPacket> SendPackets = new List<QiPacket>();
                    {
                        // The payload value 10 sent here is the value ValidateTest expects to
                        // decode from the PCH packet, so the two must change together.
                        QiPacket qPkt = new QiPacket(5, 0, (byte)MsgType.Power_Control_Hold_off, 0);
                        qPkt.payload = new List<byte>() { 10 };
                        qPkt.PreambleCount = 0;
                        SendPackets.Add(qPkt);
                    }
                    // Clears the previous case, sets the looped packet list, then starts the case;
                    // the packet list has to be set before StartTestCase_V_1_3.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.CrossOverModeDisabled, SendPackets);
                    ObjComm.StartTestCase_V_1_3(5, CoilType.PTx_9W_MP_BPP, SectionID.NotApplicable);
                    
                    {
                        // The operator prompts run in this order, then waitforvalidMsgs waits
                        // using the three-minute delay parameter while showing the AddStatusMsgs
                        // texts.
                        ObjComm.Pol_UserInteractions(TestAction.Yellow_StrongPing);
                        ObjComm.Pol_UserInteractions(TestAction.Blue_CollectResult);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Stores whatever was captured; incomplete captures are only detected
                        // during validation.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTx_9W_MP_BPP));
                    }
                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// Validates the first capture into the case's TestResultObject and feeds its resulting
        /// TestResult back through UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without any capture, the case fails with a hint to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// Adds sub-results to qITest in the order they are reached and stops early on a missing
        /// power transfer phase or CE packet. Exceptions are logged under the test id, and
        /// sub-results not yet added are lost.
        /// </summary>
        public bool ValidateTest(QITestResult qITest,QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // Sub-results 1 to 3: CE packet, PCH packet, and T-terminate.
                QITestResult qITest1 = new QITestResult("TD_8_4_5 : Verify Control error packet", 1);
                QITestResult qITest2 = new QITestResult("TD_8_4_5 : Verify Power Control Hold off packet", 2);
                QITestResult qITest3 = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);

                double dCEPktTime = 0;
                {
                    // Verify CE Packet from the Power transfer phase
                    QIPhaseControl qIphasecontrol = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                    // The power transfer phase is searched from index 0; if it is missing, only
                    // sub-result 1 is reported, as FAIL.
                    if (qIphasecontrol != null)
                    {
                        // The first Control Error packet of the power transfer phase is the time
                        // origin for the PCH window.
                        QIMsg CE_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol, MsgType.Control_Error, 1);
                        if (CE_pkt != null)
                        {
                            // Maps the CE packet's index and time onto sub-result 1 before it is
                            // marked PASS.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, CE_pkt.GlobalPktIndex, CE_pkt.dStartTime, CE_pkt.dStartTime);
                            qITest1.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(qITest1);

                            // The phase that should hold the PCH packet is looked up relative to
                            // the power transfer phase's index. If it is missing, the fallback at
                            // the end judges termination from the last power transfer message.
                            QIPhaseControl qIphasecontrol2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Neg_Phase, qIphasecontrol.index, 0);
                            if (qIphasecontrol2 != null)
                            {
                                //Power control hold-off data packet is expected to be observed between 2ms and 8ms of CE packet time
                                QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol2, MsgType.Power_Control_Hold_off, 1);
                                if (Illegal_pkt != null)
                                {
                                    // Maps the first PCH packet's index and time onto sub-result
                                    // 2; the reference used for later checks may change below.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                    // Both bounds are exclusive and in dStartTime units. With CE
                                    // at 1.5, a PCH packet passes only if it starts after 3.5 and
                                    // before 9.5.
                                    if (Illegal_pkt.dStartTime < CE_pkt.dStartTime + 8 && Illegal_pkt.dStartTime > CE_pkt.dStartTime + 2)
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                    qITest2.UpdateTestDesc("Power Control Hold off packet is observed at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(CE_pkt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(CE_pkt.dStartTime + 8) + " ]");

                                    List<QIMsg> qIMsgPCH = new List<QIMsg>();
                                    // Collects every PCH packet after the CE packet up to the
                                    // first End_Power_Transfer, reading the first stored capture,
                                    // which is the helper the no-argument ValidateTest passes in.
                                    foreach (QIMsg qIMsg in qIvalidationhelpers[0].qIMsgs)
                                    {
                                        if (qIMsg.dStartTime > CE_pkt.dStartTime)
                                        {
                                            if (qIMsg.msgType == MsgType.End_Power_Transfer)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                if (qIMsg.msgType == Illegal_pkt.msgType)
                                                    qIMsgPCH.Add(qIMsg);
                                            }
                                        }
                                    }
                                    // From here on, the last collected PCH packet replaces the
                                    // first one as the reference for the value and termination
                                    // checks; with none collected the first one stays.
                                    if (qIMsgPCH.Count>0)
                                        Illegal_pkt = qIMsgPCH.Last();
                                    else
                                        Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol2, MsgType.Power_Control_Hold_off, 1);

                                    // Reports how many PCH packets were collected, 0 when none
                                    // were, before the spacing check on the same list.
                                    qITest2.UpdateTestDesc("Tester sent " + qIMsgPCH.Count.ToString() + " consecutive PCH packets.");
                                    ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest2, qIMsgPCH, 5000, 3000);

                                    // Reads the decoded iPCH_Value of the reference packet, which
                                    // is the last collected PCH packet when any were collected.
                                    QIMsgElement PCHValue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.iPCH_Value);
                                    // Passes only when the decoded value equals 10, the payload
                                    // ExecuteTestcase sends. Both branches record the received
                                    // value in the description.
                                    if (PCHValue.ParamValue == 10)
                                    {
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                        qITest2.UpdateTestDesc("Received Power Control Hold off data packet is " + PCHValue.ParamValue);
                                    }
                                    else
                                    {
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                        qITest2.UpdateTestDesc("Received Power Control Hold off data packet is " + PCHValue.ParamValue);
                                    }
                                    // Sub-result 2 is added only after the window, spacing and
                                    // value checks have all written to it.
                                    qITest.AddTest(qITest2);

                                    // Illegal packet did not remove the Power signal
                                    QIMsg EPT_Msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                                    // Both searches take the first match in capture order after
                                    // the reference PCH packet, so earlier power ends or
                                    // assertions are ignored.
                                    AssersionMsg coilVtgAssertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_VTG_STATUS_UPDATE && x.dStartTime > Illegal_pkt.dStartTime);
                                    // With an End_Power_Transfer present, T-terminate comes from a
                                    // following coil voltage assertion if one exists, and
                                    // otherwise from the End_Power_Transfer message.
                                    if (EPT_Msg != null)
                                    {
                                        if (coilVtgAssertMsg != null)
                                        {
                                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest3, coilVtgAssertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                        }
                                        else
                                            ObjComm.objhelper.GetT_terminate(qITest3, EPT_Msg, Illegal_pkt, ObjComm.m_MeasurementObj);

                                        //Power off within 1 min from the start of CFG data packet
                                        QIMsg Prev_CFG_Msg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Config, 0, EPT_Msg.iMsgInd);
                                        // t_termin is null when no earlier Configuration message
                                        // exists, and the comparison with the limit is then false.
                                        // For example, CFG at 20.0 and EPT at 95.0 give 75.0,
                                        // which is over 60 and fails.
                                        double? t_termin = EPT_Msg.dStartTime - Prev_CFG_Msg?.dStartTime;
                                        double dTimeLimit = 60;
                                        if (t_termin > dTimeLimit)
                                        {
                                            qITest3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                            qITest3.UpdateTestResult(TestResult.FAIL);
                                            // Index and timing are mapped only when a
                                            // Configuration message was found.
                                            if (Prev_CFG_Msg != null)
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, EPT_Msg.GlobalPktIndex, EPT_Msg.dStartTime, Prev_CFG_Msg.dStartTime);
                                        }
                                        // Sub-result 3 is added whether or not the one-minute
                                        // check failed.
                                        qITest.AddTest(qITest3);
                                    }
                                    else
                                    {
                                        // No End_Power_Transfer after the reference packet means
                                        // power removal was not seen.
                                        qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                        qITest3.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(qITest3);
                                    }
                                }
                                else
                                {
                                    // The PCH phase was found but held no PCH packet: the last
                                    // message of the power transfer phase becomes the reference.
                                    // The collect-result phase's End_Power_Transfer is judged
                                    // against it using the PCH message length. Last() throws on an
                                    // empty phase, and the catch logs that.
                                    CE_pkt = qIphasecontrol.qIMsgs.Last();
                                    QIPhaseControl qIphasecontrol3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CollectResult_Phase, qIphasecontrol.index, 1);
                                    if (qIphasecontrol3 != null)
                                    {
                                        QIMsg prop_fail_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol3, MsgType.End_Power_Transfer, 1);
                                        ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest3, CE_pkt, prop_fail_msg, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off));
                                    }
                                    else
                                    {
                                        // A missing collect-result phase is treated as power not
                                        // removed.
                                        qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                        qITest3.UpdateTestResult(TestResult.FAIL);
                                    }
                                    qITest.AddTest(qITest3);
                                }
                            }
                            else
                            {
                                // Same fallback, taken when the phase after power transfer was not
                                // found at all.
                                CE_pkt = qIphasecontrol.qIMsgs.Last();
                                QIPhaseControl qIphasecontrol3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CollectResult_Phase, qIphasecontrol.index, 1);
                                if (qIphasecontrol3 != null)
                                {
                                    QIMsg prop_fail_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol3, MsgType.End_Power_Transfer, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest3, CE_pkt, prop_fail_msg, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off));
                                }
                                else
                                {
                                    qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITest3.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(qITest3);
                            }
                        }
                        else
                        {
                            // With no CE packet, the failure is recorded on sub-result 2 and added
                            // to qITest.
                            qITest2.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                            qITest2.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(qITest2);
                        }
                    }
                    else
                    {
                        // The power transfer phase is missing, so only sub-result 1 is reported.
                        qITest1.UpdateTestDesc("BSUT could not enter into power transfer with PCH packet,Verify the setup and re run");
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITest1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception under the test id; sub-results already added stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Supplies the progress texts for waitforvalidMsgs: one element for Control_Error and one
        /// for Power_Control_Hold_off, each with a received text and a not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            {
                StatusMessageElement dd = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.iComSigStr);
                dd.strReceivedExpData = "Tester establishes Communication with BSUT.";
                dd.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                statusMessageElements.Add(dd);

                StatusMessageElement cc = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 2, MsgDecodedEnum.iComSigStr);
                cc.strReceivedExpData = "Tester sent PCH data packet.";
                cc.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
                statusMessageElements.Add(cc);
            }
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
