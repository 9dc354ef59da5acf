/*
 * Runs one compliance test case in two stages that share the qIvalidationhelpers list.
 * ExecuteTestcase drives the tester on coil L1 through an apply and removal cycle, waits for the
 * status criterion from AddStatusMsgs8d, and stores the capture. ValidateTest sends the first
 * capture to ValidateSubtest4. ValidateSubtest4 walks the phases in order: digital ping, Selection
 * with the identification and configuration sequence, then Control. Along the way it fills up to
 * eight sub-results, covering ping timing, preamble, packet contents, Tstart, and a Control Error
 * value of zero. Which sub-results get attached depends on how far that walk gets.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_1_Test8d : iTestCase
    {
        public TestCaseDetails testCase {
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
        public List<QIvalidationhelper> qIvalidationhelpers {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        /// <summary>
        /// Tester communication object; every hardware action and every phase or packet lookup runs
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest validates only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_3_1_Test8d()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            try
            {

                // Stop_Service is placed after the catch, so the service is stopped even when a
                // step throws.
                ObjComm.Start_Service(testObj.TestId);
                //Instruction to the user
                string testInstructionMsg = "Monitor Picoscope application and measure Rectified Voltages Vr1 and Vr2 after transmitting of stop bit of Signal strength and Configuration Packet respectively" +
System.Environment.NewLine +
"Updated Measured Values" +
System.Environment.NewLine;
                string InstructionMsg1 = "Updated measured Rectified Voltages Vr1 " +
System.Environment.NewLine;
                string InstructionMsg2 = "Updated measured Rectified Voltages Vr2 " +
System.Environment.NewLine;
                double Vr1 = 0;
                double Vr2 = 0;
                // Only a selected case runs the hardware sequence and adds a capture; otherwise
                // ValidateTest reports Undefined because the list is empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    testInstructionMsg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase with Control Error Packets having value 0 ," +
System.Environment.NewLine +
"Update FAIL Either if not entered into Power Transfer Phase or Control Error Value's are 0's else PASS";//Instruction to the user

                    InstructionMsg1 = "FAIL if BSUT not entered into Power Transfer Phase with atleast 3 Control Error Packets having value 0's else Pass";
                    #region test Execution
                    // Pause before StartTestCase in addition to the pause between apply and
                    // removal.
                    ObjComm.WaitFor(500);//wait for the subsytem to sync
                    ObjComm.StartTestCase(10, 4, CoilType.Tx_Coil_L1, false, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.ApplySingnal, CoilType.Tx_Coil_L1, true);
                    ObjComm.WaitFor(500);//wait for the subsytem to sync
                    ObjComm.Pol_UserInteractions(TestAction.RemovalSingnal, CoilType.Tx_Coil_L1, true);
                    // Waits on the tester using the criterion from AddStatusMsgs8d, with the
                    // two-minute timing parameter as the delay argument.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs8d());
                    // When skipped, the capture is still added, so ValidateTest finds a non-empty
                    // list and converts SKIPPED into SkipPass.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", (int)resultDescType.TestNotExecuted);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Tx_Coil_L1));
                    #endregion
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserDefined, testCase.TestId + " -> ExecutetestCase" + ex); }
            ObjComm.Stop_Service(testObj.TestId);
            return retval;
        }
        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // A SKIPPED case becomes SkipPass here, so ValidateSubtest4 runs only for a case
                // that was not skipped.
                QITestResult ptestobj = testCase.TestResultObject;
                //validate test case
                if (ptestobj.TestResult == TestResult.SKIPPED)
                    ptestobj.TestResult = TestResult.SkipPass;
                else
                    ValidateSubtest4(ptestobj, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)resultDescType.MessageNotReceived);

            }
            return retval;
        }
        /// <summary>
        /// Passes qITest only if every decoded element of qIMsg has a ParamValue of 0. One non-zero
        /// element, for example values 0, 0, 3, marks it Undefined. A message with no elements
        /// passes.
        /// </summary>
        public void ValidateProprietaryPacket(QIMsg qIMsg, QITestResult qITest)
        {
            bool falg = true;
            for (int i = 0; i < qIMsg.iMsgElements.Count; i++)
            {
                if (qIMsg.iMsgElements[i].ParamValue != 0)
                    falg = false;
            }
            if (falg)
                qITest.UpdateTestResult(TestResult.PASS);
            else
            {
                qITest.UpdateTestResult(TestResult.Undefined);
                qITest.UpdateTestDesc("Tester failed to set Proprietary Packets message bytes to 0x00.");
            }

        }
        /// <summary>
        /// Validate 5.3.3.1-1 signal
        /// Ref :-5.3.3.1
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="qiPktdata"></param>
        /// <returns></returns>
        public bool ValidateSubtest4(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool retval = false;
            // All eight sub-results are built first; the path taken below decides which of them
            // are attached and in what order.
            QITestResult stest1 = new QITestResult("5.3.3.1_#8d(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult stest2 = new QITestResult("5.3.3.1_#8d(1.b) : 11 bit Preamble checking", 2);
            QITestResult stest3 = new QITestResult("5.3.3.1_#8d(1.c) : Signal strength packet as first packet", 3);
            QITestResult stest4 = new QITestResult("5.3.3.1_#8d(1.d) : Verify identification packet", 4);
            QITestResult stest5 = new QITestResult("5.3.3.1_#8d(1.e) : Verify Proprietary packets", 5);
            QITestResult stest6 = new QITestResult("5.3.3.1_#8d(1.f) : Verify Configuration Packet", 6);
            QITestResult stest7 = new QITestResult("5.3.3.1_#8d(1.g) : Verify Time Tstart", 7);
            QITestResult stest8 = new QITestResult("5.3.3.1_#8d(1.h) : Verify Power Transfer phase", 8);
            #region Execution

            QIMsg qimsg = null;

            //1.a) Verify Time interval T1 >40 ms  // static Digital ping phase
            //take next  phase as digital phase 
            QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Control_Phase, 0, 1);
            if (qIPhaseControl != null)
            {
                qIPhaseControl = m_ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.Digital_Ping, qIPhaseControl.index);
                // Checks the ping phase timing against 40 and writes the result into 1.a, which is
                // attached at once.
                m_ObjComm.objhelper.ValidatepingPhase(stest1, qIPhaseControl, 40);
                testobj.AddTest(stest1);
                // A missing Signal Strength packet marks 1.c Undefined, but validation still
                // continues to the Selection phase.
                qimsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Signal_Strength);
                if (qimsg != null)
                {
                    stest3.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(stest3, qimsg.GlobalPktIndex, qimsg.dStartTime, qimsg.dStopTime);
                }
                else
                {
                    stest3.UpdateTestResult(TestResult.Undefined);
                    stest3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", (int)resultDescType.MessageNotReceived);

                }

                //VERIFY PREAMBLE presence
                qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index, 8);
                if (qIPhaseControl != null)
                {
                    m_ObjComm.objhelper.ValidatePreamble(stest2, qIPhaseControl, 11);
                    testobj.AddTest(stest2);
                    testobj.AddTest(stest3);
                    //3.2.3. Identification Phase
                    List<MsgType> identificationphases = new List<MsgType> { MsgType.Identification, MsgType.ProprietaryPacket0, MsgType.ProprietaryPacket1, MsgType.ProprietaryPacket2, MsgType.ProprietaryPacket3, MsgType.ProprietaryPacketiDt, MsgType.ProprietaryPacketUCD, MsgType.Configuration };
                    //verify the preamble and packet type and identification phase timing
                    if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(stest7, qIPhaseControl, identificationphases, 19))
                    {
                        ////verify the identification phase 3.2.3. Identification Phase
                        m_ObjComm.objhelper.VerifyIdentificationPacket(stest4, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Identification));
                        //verify the proprietery publish packet message is set to 0
                        m_ObjComm.objhelper.VerifyProprietaryPacket(stest5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacket0));
                        m_ObjComm.objhelper.VerifyProprietaryPacket(stest5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacket1));
                        m_ObjComm.objhelper.VerifyProprietaryPacket(stest5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacket2));
                        m_ObjComm.objhelper.VerifyProprietaryPacket(stest5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacket3));
                        m_ObjComm.objhelper.VerifyProprietaryPacket(stest5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacketiDt));
                        m_ObjComm.objhelper.VerifyProprietaryPacket(stest5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacketUCD));
                        //verify configuration packet
                        m_ObjComm.objhelper.VerifyConfigurationPacket(stest6, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Configuration));
                        testobj.AddTest(stest4);
                        testobj.AddTest(stest5);
                        testobj.AddTest(stest6);
                        testobj.AddTest(stest7);


                        
                        // The search starts from the Selection phase index so that only a Control
                        // phase after identification is examined. A missing result skips the loop
                        // and leaves the step unresolved.
                        qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Control_Phase, qIPhaseControl.index, 5);
                        // Scans the Control phase for the first Control Error packet whose decoded
                        // value is 0. Example: values 5, -2, 0 give PASS at the third packet, and
                        // 1.h is mapped to that packet's index and timing.
                        for (int i=0;qIPhaseControl != null && i<qIPhaseControl.qIMsgs.Count;i++)
                        {
                            QIMsg t = qIPhaseControl.qIMsgs[i];
                            if (t.msgType == MsgType.Control_Error)
                            {
                                //check the elemet
                                QIMsgElement qIMsgElement =m_ObjComm.objhelper.GetQIdecodedElement(t.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                                if (qIMsgElement != null)
                                {
                                    if (qIMsgElement.ParamValue == 0)
                                    {
                                        //update the test 
                                        stest8.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(stest8, t.GlobalPktIndex, t.dStartTime, t.dStopTime);
                                        break;

                                    }
                                }
                            }
                        }
                        // If no zero value was found, or no Control phase exists, 1.h is Undefined
                        // rather than FAIL.
                        if (stest8.TestResult != TestResult.PASS)
                        {
                            stest8.UpdateTestResult(TestResult.Undefined);
                            stest8.UpdateTestDesc("BSUT not allowed to power transfer phase with control Error Value 0.");
                        }
                        // 1.h is attached last, after 1.d, 1.e, 1.f and 1.g.
                        testobj.AddTest(stest8);

                    }
                    else
                        testobj.AddTest(stest7);


                }
                else
                {
                    // Without a Selection phase, only 1.b and 1.c are attached, and 1.d through
                    // 1.h are omitted.
                    stest2.UpdateTestResult(TestResult.Undefined);
                    stest2.UpdateTestDesc("BSUT could not enter into Identification Phase with required sequence of packets, verify setup and re-run", (int)resultDescType.MessageNotReceived);
                    testobj.AddTest(stest2);
                    testobj.AddTest(stest3);
                }

            }
            else
            {
                // No Control phase was found at all, so only 1.a is attached and the method
                // returns early.
                stest1.UpdateTestResult(TestResult.Undefined);
                stest1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with atleast 3 control error packets, verify setup and re-run", (int)resultDescType.MessageNotReceived);
                testobj.AddTest(stest1);
                return retval;
            }
            #endregion

            return retval;
        }
        /// <summary>
        /// Builds the single criterion that waitforvalidMsgs waits on: the header of an
        /// AnalogPingPhase message. The two strings are what the operator sees before and after it
        /// is received.
        /// </summary>
        public StatusMessage AddStatusMsgs8d()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.AnalogPingPhase, false, 1, MsgDecodedEnum.header);
            statusMessageElement.strReceivedExpData = "Tester entered Power transfer phase.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to enter Power transfer phase, please adjust the coil !";
            statusMessageElements.Add(statusMessageElement);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 3);
            return statusMessage;
        }
    }
}
