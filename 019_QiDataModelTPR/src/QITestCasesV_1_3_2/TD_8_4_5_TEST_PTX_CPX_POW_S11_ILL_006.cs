/*
 * Runs one Qi test case in two stages. ExecuteTestcase loops a single fixed packet with a
 * five-byte payload through the tester, starts a session on the large primary coil in section 4,
 * and asks the operator to place the test device and the BSUT. It then waits for the
 * Signal_Strength and Configuration status messages from AddStatusMsgs and keeps the capture as a
 * QIvalidationhelper. ValidateTest uses that capture to find the control error phase and its CCD
 * packet, the Configuration packet in the IPP phase after it, the run of repeated Configuration
 * packets, and the power termination that follows the last of them. Results go into three numbered
 * sub-tests (control error, configuration, termination), and the case fails outright if validation
 * runs before any capture exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_006:iTestCase
    {
        #region variables
        /// <summary>
        /// Tester connection obtained in the constructor and used by both stages.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }  
        public QI_TesterCommCfg ObjComm {get { return m_ObjComm; } set {m_ObjComm = value;} }
        /// <summary>
        /// One captured run per ExecuteTestcase call; only index 0 is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Constructor
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region ExecuteTestCase()
        public bool ExecuteTestcase()
        {
            bool bretVal = false;
            // Start and stop both run outside the selection check, so they stay paired even when
            // the case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The transaction holds this one packet, sent with no preamble.
                List<QiPacket> transaction = new List<QiPacket>() { new QiPacket(5, 0x00, 0x51, 0x00, false, false) { payload = new List<byte>() { 0x0A, 0x00, 0x00, 0x24, 0x00 }, PreambleCount = 0 } };
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Configured before the session start and the operator prompts, so the loop is
                // active before the devices are placed.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false,ModeFieldValues.Normal,transaction);
                ObjComm.StartTestCase_V_1_3(5, CoilType.PrimaryCoil_Large, SectionID.Section_4, false, false, null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_TestDevice);
                ObjComm.Pol_UserInteractions(TestAction.Place_BSUT);
                // The return value of the wait is not checked; the capture below is taken once it
                // returns, whatever the outcome.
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
                // After the sub-tests are added, the result object's current TestResult is passed
                // back through UpdateTestResult.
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
        /// Runs a chain of lookups over the capture. A step that finds nothing records a failure
        /// and ends the chain, so the control error sub-result is added on every path that does not
        /// throw.
        /// </summary>
        public bool ValidateTest(QITestResult qITest,QIvalidationhelper qIvalidationhelper)
        {
            bool bretVal = false;
            QITestResult CE_Test, cfg_test, Transition_Test;
            QIPhaseControl phase = null;
            QIMsg lastmsg;
            QIPhaseControl ILLphase = null;
            List<QIMsg> QIMsgs;
            try
            {
                CE_Test = new QITestResult("TD_8_4_5 : Verify Control error packet", 1);
                cfg_test = new QITestResult("TD_8_4_5 : Verify Configuration packet", 2);
                Transition_Test = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                //Get QI phase containing the control error packet (CCD signal strength = 0) as per the Control Error Algorithm
                //Expected 1RT signal strength is 0 packet followed by 20 ODs
                //Get expected phase 0 times 20 ODs after the Phase ID == PT
                phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Control_Error, 0, 20, MsgType.OD);
                // Without a control error phase, only sub-result 1 is recorded, as a failure.
                if (phase != null)
                {
                    //Get expected packet. Last packet is considered expected packet.
                    lastmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.CCD, 1);
                    if (lastmsg != null)
                    {
                        // Start and end timing both come from the CCD packet's start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE_Test, lastmsg.GlobalPktIndex, lastmsg.dStartTime, lastmsg.dStartTime);
                        CE_Test.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(CE_Test);
                        //Get current IPP phase from previous phase
                        ILLphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.IPP, phase.index, 1, MsgType.OD);
                        if (ILLphase != null)
                        {
                            //Get configuration packet
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ILLphase, MsgType.Configuration, 1);
                            if (Illegal_pkt != null)
                            {
                                //Verify the required CFG packet sent within the limits
                                ModuleHelperTPR.Map_TestResult_Index_Timing(cfg_test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                // Strict window between 2 and 8 after the CCD packet. Example:
                                // with the CCD packet at 40, a Configuration packet at 45 passes,
                                // while one at 42 or 48 fails.
                                if ((Illegal_pkt.dStartTime > lastmsg.dStartTime + 2) && (Illegal_pkt.dStartTime < lastmsg.dStartTime + 8))
                                    cfg_test.UpdateTestResult(TestResult.PASS);
                                else
                                    cfg_test.UpdateTestResult(TestResult.FAIL);
                                cfg_test.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime,Units.MILLI) + " Limits[ " +
                                StaticHelpers.FormatTime(lastmsg.dStartTime + 2, Units.MILLI) + "~" + StaticHelpers.FormatTime(lastmsg.dStartTime + 8, Units.MILLI) + " ]");
                                //Validate consecutive Configuration packet
                                QIMsgs = new List<QIMsg>();
                                // Collects every message of the Configuration packet's type, from
                                // the first message after the CCD packet up to the first
                                // END_OF_DATA_TRANSACTION. It reads qIvalidationhelpers[0], which
                                // is the helper passed in when called from ValidateTest().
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
                                // The last CFG in the run becomes the reference for termination
                                // timing. If the list is empty the first CFG found stays the
                                // reference.
                                Illegal_pkt = QIMsgs.Count > 0 ? QIMsgs.Last() : Illegal_pkt;
                                // The count covers the whole collected run, including the first
                                // Configuration packet when it came after the CCD packet.
                                cfg_test.UpdateTestDesc("Tester sent " + QIMsgs.Count + " consecutive CFG packets.");
                                //verify packets gap
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(cfg_test, QIMsgs, 5000, 3000);
                                //Add complete test 1 object
                                qITest.AddTest(cfg_test);
                                //Verify Illegal packets termination
                                QIMsg EOT_msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.END_OF_DATA_TRANSACTION && x.dStartTime > Illegal_pkt.dStartTime);
                                // Both searches look only past the reference Configuration packet.
                                // A detach assertion, if found, takes precedence for T-terminate,
                                // but only inside the branch where an END_OF_DATA_TRANSACTION also
                                // exists.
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
                                    // A tester Configuration message more than 60 before the end
                                    // of transaction fails the sub-result; for example, 20 and 90
                                    // give 70. If no such message is found, the nullable
                                    // difference is null, the comparison is false, and the
                                    // T-terminate result is left as it was.
                                    if ((EOT_msg.dStartTime - DET_msg?.dStartTime) > 60)
                                    {
                                        Transition_Test.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        Transition_Test.UpdateTestResult(TestResult.FAIL);
                                        if (DET_msg != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Transition_Test, EOT_msg.GlobalPktIndex, EOT_msg.dStartTime, DET_msg.dStartTime);
                                    }
                                    qITest.AddTest(Transition_Test);
                                }
                                else
                                {
                                    // No end of transaction after the reference packet, so
                                    // sub-result 3 fails.
                                    Transition_Test.UpdateTestDesc("BSUT didn't removed power signal");
                                    Transition_Test.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Transition_Test);
                                }
                            }
                            else
                            {
                                // No Configuration packet in the IPP phase: termination is
                                // measured from the last message of the control error phase, and
                                // the end of transaction is taken from the next TP phase.
                                lastmsg = phase.qIMsgs.Last();
                                QIPhaseControl Tphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TP, phase.index, 1, MsgType.OD);
                                if (Tphase != null)
                                {
                                    QIMsg EOT_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(Tphase, MsgType.END_OF_DATA_TRANSACTION, 1);
                                    // The Specific_Request message length is what this termination
                                    // check receives.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Transition_Test, lastmsg, EOT_msg,EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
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
                            // Same fallback as above, used when no IPP phase follows the control
                            // error phase.
                            lastmsg = phase.qIMsgs.Last();
                            QIPhaseControl Tphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TP, phase.index, 1, MsgType.OD);
                            if (Tphase != null)
                            {
                                QIMsg EOT_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(Tphase, MsgType.END_OF_DATA_TRANSACTION, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Transition_Test, lastmsg, EOT_msg,EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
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
                    CE_Test.UpdateTestDesc("BSUT could not enter into power transfer with CFG packet,Verify the setup and re run");
                    CE_Test.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(CE_Test);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the test id and not rethrown; sub-results already added
                // remain, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bretVal;
        }
        #endregion

        /// <summary>
        /// Supplies the two expected status entries for waitforvalidMsgs: a Signal_Strength entry
        /// numbered 1 and a Configuration entry numbered 2, each with a received text and a
        /// not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Add Message to the Status Msg
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement expSignalStrengthMsg = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
            expSignalStrengthMsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            expSignalStrengthMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgs.Add(expSignalStrengthMsg);
            StatusMessageElement expPTmsg = new StatusMessageElement(MsgType.Configuration, false, 2);
            expPTmsg.strReceivedExpData = "Tester sent CFG data packet.";
            expPTmsg.strNotreceivedExpData = "Tester yet to send CFG data packet, please adjust the coil!";
            msgs.Add(expPTmsg);
            return new StatusMessage(msgs, 2);
        }
    }
}
