/*
 * Runs one compliance test case in two stages that share the qIvalidationhelpers list.
 * ExecuteTestcase drives the tester on coil L1 through a signal apply and removal, and waits for a
 * Proprietary 0x28 header. It then stores the captured messages as a QIvalidationhelper.
 * ValidateTest later reads the first stored entry and passes it to ValidateSubtest1, which finds
 * phases and packets in the capture and appends sub-results to the test case's result object.
 * ExecuteTestcase has to run first, because an empty list makes ValidateTest report the whole case
 * as Undefined.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_2_4_Test6 : iTestCase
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
        /// Communication object for the tester; every hardware action and every phase or packet
        /// lookup in this class goes through it, either directly or through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one capture per selected execution; ValidateTest reads only index 0, so any
        /// later entries are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_2_4_Test6()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run: Start_Service is inside the try, while
        /// Stop_Service sits after the catch so it also runs when a step throws and the exception
        /// is only logged.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            try
            {

                ObjComm.Start_Service(testObj.TestId);
                //Instruction to the user
                string testInstructionMsg = "Monitor Picoscope application and measure Tpingterm1 Time interval from header byte of Proprietary packet 0x28 to 50% stable value of BSUT remove signal.," +
System.Environment.NewLine +
"Update Measured values." +
System.Environment.NewLine;
                string InstructionMsg1 = "Update Measured Tpingterm1 Time ";
                double Tping_term_1 = 0;
                // Only a selected case drives the hardware and stores a capture; an unselected
                // case leaves the list empty, and ValidateTest then marks it Undefined.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    #region test Execution
                    ObjComm.StartTestCase(9, 1, CoilType.Tx_Coil_L1, false, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.ApplySingnal, CoilType.Tx_Coil_L1, true);
                    // Half-second pause between applying and removing the signal on coil L1, so
                    // the subsystem can sync before the removal.
                    ObjComm.WaitFor(500);//wait for the subsytem to sync
                    ObjComm.Pol_UserInteractions(TestAction.RemovalSingnal, CoilType.Tx_Coil_L1, true);
                    // Blocks on the tester using the criteria built by AddStatusMsgs6, with the
                    // two-minute timing parameter and the firmware update count as the limits it
                    // is given.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs6());
                    // A skip marks the case SKIPPED, but the capture is still added below, so
                    // ValidateTest sees a non-empty list and turns SKIPPED into SkipPass without
                    // validating.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", (int)resultDescType.TestNotExecuted);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Tx_Coil_L1));
                    #endregion
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserDefined, testCase.TestId + " -> ExecuteTest()" + ex); }
            ObjComm.Stop_Service(testObj.TestId);
            return retval;
        }
        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Validation runs on the first capture only, and only when the case was not
                // skipped.
                QITestResult ptestobj = testCase.TestResultObject;
                //validate test case
                if (ptestobj.TestResult == TestResult.SKIPPED)
                    ptestobj.TestResult = TestResult.SkipPass;
                else
                    ValidateSubtest1(ptestobj, qIvalidationhelpers[0]);
            }
            else
            {
                // An empty list means ExecuteTestcase stored nothing: the case was not selected,
                // or an exception was thrown before the capture was added.
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)resultDescType.MessageNotReceived);

            }
            return retval;
        }
        /// <summary>
        /// Method to Validate 5.3.2.4 Proprietary packet 0x28 timing and Tpingterm1
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="ipacketdata"></param>
        /// <param name="dpingterm1"></param>
        /// <returns></returns>
        public bool ValidateSubtest1(QITestResult testObj, QIvalidationhelper ipacketdata, double dpingterm1 = -1)
        {
            bool retval = false;
            // Tolerance in seconds on the 40 ms target delay: the accepted window is 0.03975 s to
            // 0.04025 s inclusive.
            double errorband = 0.00025;

            try
            {

                // Created up front because three early-exit branches attach it with an Undefined
                // result before any timing is measured.
                QITestResult stest1 = new QITestResult("5.3.2.4(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping ", 1);
                #region Validation 

                // Searches the whole capture from index 0 for the first Selection phase; the
                // digital ping phase is then found relative to it.
                QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(ipacketdata.QIPhaseControl, Phase_Type.Selection_Phase, 0, 0);
                if (qIPhaseControl != null)
                {
                    //take next  phase as digital phase
                    qIPhaseControl = m_ObjComm.objhelper.GetPreviousQIPhase(ipacketdata.QIPhaseControl, Phase_Type.Digital_Ping, qIPhaseControl.index);//get the digital phase
                    if (qIPhaseControl == null)
                    {
                        stest1.UpdateTestResult(TestResult.Undefined);
                        stest1.UpdateTestDesc("BSUT could not initiate digital ping , verify setup and re-run again..", (int)resultDescType.MessageNotReceived);
                        testObj.AddTest(stest1);
                        return false;
                    }
                    // qIMsgP5 is checked here before it is used in the timing difference
                    // and in the Tpingterm1 report.
                    QIMsg qIMsgP5 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacketpingterm1Ext);//get the previous proprietery packet
                    if (qIMsgP5 == null)
                    {
                        stest1.UpdateTestResult(TestResult.Undefined);
                        stest1.UpdateTestDesc("Proprietary ping-term packet not found before Selection phase, verify capture and re-run if required.", (int)resultDescType.MessageNotReceived);
                        testObj.AddTest(stest1);
                        return false;
                    }

                    // Searches again for a Selection phase, this time starting at the digital ping
                    // phase's index, so the 0x28 packet is looked for after that ping.
                    qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(ipacketdata.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index, 0);
                    QITestResult stest3 = new QITestResult("5.3.2.4(1.c): Verify Proprietary Packet 0x28 ", 3);
                    if (qIPhaseControl != null)
                    {
                        //5.3.2.4_#6, (1(a) verify Time interval T1
                        //get the first proprietery packet header time
                        //Verify Proprietary Packet >40 ms before Digital ping as per spec S8.2.3.1 delay limit is <=400us , but for the test-case expected is 40ms
                        QIMsg qimsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ProprietaryPacket28);
                        // If the 0x28 packet is missing, only stest3 is attached and validation
                        // stops; stest1 is then left out of the results.
                        if (qimsg != null)
                        {
                            stest3.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(stest3, qimsg.GlobalPktIndex, qimsg.dStartTime, qimsg.dStopTime);
                        }
                        else
                        {
                            stest3.UpdateTestResult(TestResult.Undefined);
                            stest3.UpdateTestDesc("Tester could not send Proprietary packet 0x28.", (int)resultDescType.MessageNotReceived);
                            testObj.AddTest(stest3);
                            return false;
                        }
                        // Delay from the end of the ping-term packet to the start of the 0x28
                        // header. Example: a stop at 1.2000 s and a header at 1.2401 s give 0.0401
                        // s, which is inside the window, so the result is PASS.
                        double time = qimsg.dStartheaderTime - qIMsgP5.dStopTime;
                        double pktdelay = 40;
                        // A delay outside the window, for example 0.0396 s, marks 1.a Undefined
                        // rather than FAIL.
                        if (time < (pktdelay*0.001) - errorband || time > (pktdelay * 0.001) + errorband)
                        {
                            stest1.UpdateTestResult(TestResult.Undefined);
                            stest1.UpdateTestDesc("Tester failed to send proprietary packet with in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(time, Units.m) + " , Measured at: " + StaticHelpers.FormatTime(qimsg.dStartTime, Units.m) + "Expected is :" + pktdelay.ToString() + "ms.");
                        }
                        else
                        {
                            stest1.UpdateTestResult(TestResult.PASS); 
                            stest1.UpdateTestDesc("Tester sent proprietary packet in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(time, Units.m) + "Limit :" + pktdelay.ToString() + "ms.");

                        }
                        if(qimsg!=null) ModuleHelperTPR.Map_TestResult_Index_Timing(stest1, qimsg.GlobalPktIndex, qimsg.dStartTime, qimsg.dStopTime);
                        testObj.AddTest(stest1);

                        //Verify Preamble
                        QITestResult PTpibg1PreambleTest = new QITestResult("5.3.2.4(1.b): 11 bit Preamble checking", 2);
                        // Checks the 11-bit preamble on the Selection phase; stest3 is attached
                        // after it, so the results appear in the order 1.a, 1.b, 1.c.
                        m_ObjComm.objhelper.ValidatePreamble(PTpibg1PreambleTest, qIPhaseControl, 11);
                        testObj.AddTest(PTpibg1PreambleTest);
                        testObj.AddTest(stest3);

                        QITestResult stest4 = new QITestResult("5.3.2.4(3) : Measure  Time interval (Tpingterm1) of AC signal ", 1);

                        // Looks for an anti-collision detection phase after the Selection phase;
                        // the ping-term2 packet taken from it marks the end of the Tpingterm1
                        // interval.
                        QIPhaseControl qidigiPhase = m_ObjComm.objhelper.GetExpectedQIphase(ipacketdata.QIPhaseControl, Phase_Type.AntiCollision_Detection, qIPhaseControl.index, 0);

                        if (qidigiPhase != null)
                        {
                            QIMsg secondservQIMsgPktSrvFw = ObjComm.objhelper.GetExpectedPacketfromPhase(qidigiPhase, MsgType.ProprietaryPacketpingterm2Ext); //get the packet for phase verificatio
                                      
                            double Tping_term_1 = -1;
                            // Get50perStabletime receives the 0x28 packet and the ping-term2
                            // packet as found; its result is in seconds, as the 0.048 limit below
                            // shows.
                            Tping_term_1 = ObjComm.objhelper.Get50perStabletime(qimsg, secondservQIMsgPktSrvFw);

                            // Both bounds are strict: 0.030 passes, while 0.048, zero or a
                            // negative value fails.
                            if ((Tping_term_1 > 0) && (Tping_term_1 < 0.048))
                                stest4.UpdateTestResult(TestResult.PASS);
                            else
                                stest4.UpdateTestResult(TestResult.FAIL);

                            stest4.UpdateTestDesc(" Time interval (Tpingterm1) of AC signal is " + StaticHelpers.FormatTime(Tping_term_1, Units.m) + " , Measured at: " + StaticHelpers.FormatTime(qIMsgP5.dStartTime, Units.m) + "Limit : 48 ms.");
                            // The measurement is recorded whether the step passed or failed, keyed
                            // by the ping-term packet's start time.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tpingterm1", qIMsgP5.dStartTime.ToString(), Tping_term_1.ToString(), Measurement_Unit.Volt, "None"));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(stest4, qIMsgP5.GlobalPktIndex, qIMsgP5.dStartTime, qIMsgP5.dStopTime);

                            testObj.AddTest(stest4);
                        }
                        else
                        {
                            // With no anti-collision phase, only Tpingterm1 is reported as
                            // Undefined; the sub-results already attached stay as they are.
                            stest4.UpdateTestResult(TestResult.Undefined);
                            stest4.UpdateTestDesc("BSUT could not terminated, verify capture and re-run if required.", (int)resultDescType.MessageNotReceived);
                            testObj.AddTest(stest4);
                        }
                    }
                    else
                    {
                        // No Selection phase follows the digital ping, so only 1.a is attached, as
                        // Undefined, and validation ends.
                        stest1.UpdateTestResult(TestResult.Undefined);
                        stest1.UpdateTestDesc("Tester could not initiate Proprietary 0x28 packet, verify setup and re-run again.", (int)resultDescType.MessageNotReceived);
                        testObj.AddTest(stest1);
                        return false;

                    }
                }
                else
                {
                    // No Selection phase exists anywhere in the capture, so the digital ping
                    // lookup is never made.
                    stest1.UpdateTestResult(TestResult.Undefined);
                    stest1.UpdateTestDesc("BSUT could not initiate digital ping , verify setup and re-run again..", (int)resultDescType.MessageNotReceived);
                    testObj.AddTest(stest1);
                    return false;
                }

                #endregion

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserDefined, testCase.TestId + " -> ValidateSubtest1 () : " + ex); }
            // An exception is logged with the test id; sub-results attached before it stay in
            // testObj.
            return retval;
        }
        /// <summary>
        /// Builds the single criterion that waitforvalidMsgs waits on: a Proprietary 0x28 header
        /// from the tester. The two strings are the operator texts for the received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs6()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ProprietaryPacket28, false, 1, MsgDecodedEnum.header);
            statusMessageElement.strReceivedExpData = "Tester sent Proprietary 0x28 message.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send Proprietary 0x28 message, please adjust the coil !";
            statusMessageElements.Add(statusMessageElement);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 3);
            return statusMessage;
        }
    }
}
