/*
 * Runs one Qi test case in two stages. ExecuteTestcase loops a single fixed packet through the
 * tester, starts a session on the large primary coil in section 4, and prompts the operator to
 * place the test device and the BSUT. It then waits for the status messages built by AddStatusMsgs
 * and stores the captured messages as a QIvalidationhelper. ValidateTest reads that capture: it
 * finds the control error phase and its CCD packet, the FOD_Status packet in the Activation phase
 * that follows, the run of repeated FOD packets and the power termination after them, recording
 * each check as a numbered sub-result (1 control error, 2 FOD, 3 termination). ExecuteTestcase has
 * to run first, because with no capture ValidateTest fails the case outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_005 : iTestCase
    {
        #region variables
        /// <summary>
        /// Tester connection fetched in the constructor; every tester call in both stages goes
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per run; validation reads only the entry at
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Constructor
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region ExecuteTestCase()
        public bool ExecuteTestcase()
        {
            bool bretVal = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes the service without capturing anything.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One packet with a two-byte payload and no preamble; it is the only entry in the
                // looped transaction.
                List<QiPacket> transaction = new List<QiPacket>() { new QiPacket(5, 0x00, 0x22, 0x00,false,false) { payload = new List<byte>() { 0x00,0x39 }, PreambleCount = 0 } };
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The loop is set up before the session starts and before the operator places the
                // devices, so it is in place for the whole capture.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Normal, transaction);
                ObjComm.StartTestCase_V_1_3(5, CoilType.PrimaryCoil_Large, SectionID.Section_4, false, false, null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_TestDevice);
                ObjComm.Pol_UserInteractions(TestAction.Place_BSUT);
                // The return value of the wait is ignored, so the capture below is taken whatever
                // the outcome of the wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bretVal;
        }
        #endregion
        #region ValidateTest()
        public bool ValidateTest()
        {
            bool bretVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bretVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's own TestResult back to UpdateTestResult after the
                // sub-tests have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bretVal;
        }
        /// <summary>
        /// Walks a fixed chain of lookups in the capture; each step that finds nothing records a
        /// failed sub-result and ends the chain, so the control error sub-result is added on every
        /// path that does not throw.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bretVal = false;
            QITestResult CE_Test, fod_test, Transition_Test;
            QIPhaseControl phase = null;
            QIMsg lastmsg;
            QIPhaseControl ILLphase = null;
            List<QIMsg> QIMsgs;
            QIMsgElement dataElement;
            try
            {
                CE_Test = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                fod_test = new QITestResult("TD_8_4_5 : Verify FOD packet", 2);
                Transition_Test = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                //Get QI phase containing the control error packet (CCD signal strength = 0) as per the Control Error Algorithm
                //Expected 1RT signal strength is 0 packet followed by 20 ODs
                //Get expected phase 0 times 20 ODs after the Phase ID == PT
                phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Control_Error, 0, 20, MsgType.OD);
                // With no control error phase the case fails on sub-result 1 and nothing else is
                // checked.
                if (phase != null)
                {
                    //Get expected packet. Last packet is considered expected packet.
                    lastmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.CCD, 1);
                    if (lastmsg != null)
                    {
                        // The CCD packet's start time is used as both timing bounds, marking a
                        // single point.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE_Test, lastmsg.GlobalPktIndex, lastmsg.dStartTime, lastmsg.dStartTime);
                        CE_Test.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(CE_Test);
                        //Get current IPP phase from previous phase
                        ILLphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Activation, phase.index, 1, MsgType.OD);
                        if (ILLphase != null)
                        {
                            //Get FOD packet
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ILLphase, MsgType.FOD_Status, 1);
                            if (Illegal_pkt != null)
                            {
                                //Verify the required FOD packet sent within the limits
                                ModuleHelperTPR.Map_TestResult_Index_Timing(fod_test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                // Both bounds are strict. Example: with the CCD packet at 100, a
                                // FOD packet at 105 passes, while one at 102 or 108 fails.
                                if ((Illegal_pkt.dStartTime > lastmsg.dStartTime + 2) && (Illegal_pkt.dStartTime < lastmsg.dStartTime + 8))
                                    fod_test.UpdateTestResult(TestResult.PASS);
                                else
                                    fod_test.UpdateTestResult(TestResult.FAIL);
                                // The description carries the packet time and both limits whatever
                                // the result.
                                fod_test.UpdateTestDesc("Tester sent FOD packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime,Units.MILLI) + " Limits[ " +
                                StaticHelpers.FormatTime(lastmsg.dStartTime + 2, Units.MILLI) + "~" + StaticHelpers.FormatTime(lastmsg.dStartTime + 8, Units.MILLI) + " ]");
                                //Validate consecutive FOD packet
                                QIMsgs = new List<QIMsg>();
                                // Scans the capture from the first message after the CCD packet up
                                // to the first END_OF_DATA_TRANSACTION, keeping every message of
                                // the FOD packet's type. It reads qIvalidationhelpers[0], which is
                                // the same helper as the parameter when called from
                                // ValidateTest().
                                foreach (QIMsg item in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (item.dStartTime > lastmsg.dStartTime)
                                    {
                                        if (item.msgType == MsgType.END_OF_DATA_TRANSACTION)
                                            break;
                                        if (item.msgType == Illegal_pkt.msgType)
                                            QIMsgs.Add(item);
                                    }
                                }
                                // The last FOD becomes the reference. With an empty list the
                                // first FOD found stays the reference.
                                Illegal_pkt = QIMsgs.Count > 0 ? QIMsgs.Last() : Illegal_pkt;
                                // The count comes from the collected list, so it includes the
                                // first FOD packet when that packet lies after the CCD packet.
                                fod_test.UpdateTestDesc("Tester sent " + QIMsgs.Count + " consecutive FOD/qf packets.");
                                //verify packets gap
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(fod_test, QIMsgs, 5000, 3000);
                                // Reads the PP_PACKET_HANDLING_CAPABILITIES element from the last
                                // collected FOD packet, or from the first FOD packet if none were
                                // collected.
                                dataElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.PP_PACKET_HANDLING_CAPABILITIES);
                                // The expected value 0x39 equals the second payload byte looped in
                                // ExecuteTestcase. This result call follows the timing-window call
                                // made above on the same sub-test, and a null element takes the
                                // FAIL branch.
                                if (dataElement?.ParamValue == 0x39) //Support Data
                                {
                                    fod_test.UpdateTestResult(TestResult.PASS);
                                    fod_test.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + dataElement.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    fod_test.UpdateTestResult(TestResult.FAIL);
                                    fod_test.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + dataElement?.ParamValue.ToString("X"));
                                }
                                //Add complete test 1 object
                                qITest.AddTest(fod_test);
                                //Verify Illegal packets termination
                                QIMsg EOT_msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.END_OF_DATA_TRANSACTION && x.dStartTime > Illegal_pkt.dStartTime);
                                // Both searches start after the reference FOD packet. The detach
                                // assertion, when present, is preferred for measuring T-terminate,
                                // but it is only used when an END_OF_DATA_TRANSACTION was also
                                // found.
                                AssersionMsg assertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BsutDetach && x.dStartTime > Illegal_pkt.dStartTime);
                                if (EOT_msg != null)
                                {
                                    if (assertionmsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(Transition_Test, assertionmsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        ObjComm.objhelper.GetT_terminate(Transition_Test, EOT_msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    //Validate Detach in 60s
                                    QIMsg DET_msg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.QTesterMsgs, 0, EOT_msg.iMsgInd);
                                    // Looks back from the END_OF_DATA_TRANSACTION for the last
                                    // tester Configuration message, and a gap above 60 fails the
                                    // sub-result. Example: Configuration at 10 and end at 75 give
                                    // 65, which fails. If no Configuration message is found, the
                                    // nullable subtraction yields null, the comparison is false,
                                    // and the T-terminate helper's result stands.
                                    if ((EOT_msg.dStartTime - DET_msg?.dStartTime) > 60)
                                    {
                                        Transition_Test.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        Transition_Test.UpdateTestResult(TestResult.FAIL);
                                        if(DET_msg!=null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Transition_Test, EOT_msg.GlobalPktIndex, EOT_msg.dStartTime, DET_msg.dStartTime);
                                    }
                                    qITest.AddTest(Transition_Test);
                                }
                                else
                                {
                                    // No end of transaction after the reference FOD packet, so
                                    // sub-result 3 fails.
                                    Transition_Test.UpdateTestDesc("BSUT didn't removed power signal");
                                    Transition_Test.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Transition_Test);
                                }
                            }
                            else
                            {
                                // No FOD packet in the Activation phase: termination is measured
                                // from the last message of the control error phase instead of the
                                // CCD packet, with the end of transaction taken from the TP phase
                                // that follows.
                                lastmsg = phase.qIMsgs.Last();
                                QIPhaseControl Tphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TP, phase.index, 1, MsgType.OD);
                                if (Tphase != null)
                                {
                                    QIMsg EOT_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(Tphase, MsgType.END_OF_DATA_TRANSACTION, 1);
                                    // The FOD_Status message length is what the termination check
                                    // receives here.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Transition_Test, lastmsg, EOT_msg,EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                                }
                                else
                                {
                                    Transition_Test.UpdateTestDesc("BSUT didn't removed power signal");
                                    Transition_Test.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(Transition_Test);
                            }
                        }
                        else
                        {
                            // Same fallback as above, used when no Activation phase follows the
                            // control error phase.
                            lastmsg = phase.qIMsgs.Last();
                            QIPhaseControl Tphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TP, phase.index, 1, MsgType.OD);
                            if (Tphase != null)
                            {
                                QIMsg EOT_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(Tphase, MsgType.END_OF_DATA_TRANSACTION, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Transition_Test, lastmsg, EOT_msg, EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                            }
                            else
                            {
                                Transition_Test.UpdateTestDesc("BSUT didn't removed power signal");
                                Transition_Test.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(Transition_Test);
                        }
                    }
                    else
                    {
                        CE_Test.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CE_Test.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(CE_Test);
                    }
                }
                else
                {
                    CE_Test.UpdateTestDesc("Tester unable to send FOD/qf packet,Verify the setup and re run");
                    CE_Test.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(CE_Test);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; sub-results added before
                // the throw stay in qITest, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bretVal;
        }
        #endregion

        /// <summary>
        /// Builds the two expected status entries that waitforvalidMsgs in ExecuteTestcase is
        /// given: a Signal_Strength entry numbered 1 and a FOD_Status entry numbered 2, each with a
        /// text for the received case and one for the not-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Add Message to the Status Msg
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement expSignalStrengthMsg = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
            expSignalStrengthMsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            expSignalStrengthMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgs.Add(expSignalStrengthMsg);
            StatusMessageElement expPTmsg = new StatusMessageElement(MsgType.FOD_Status, false, 2);
            expPTmsg.strReceivedExpData = "Tester sent FOD/qf data packet.";
            expPTmsg.strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!";
            msgs.Add(expPTmsg);
            return new StatusMessage(msgs, 2);
        }
    }
}
