/*
 * Runs and grades a tester timing check around one digital ping. ExecuteTestcase starts the tester
 * service and, for a selected test, configures the run. It then places and pings, waits for a
 * captured Signal Strength (ReceivedPowerPacket) message, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest later reads the first stored capture and passes it to
 * ValidateSubtest2. ValidateSubtest2 adds sub-results for ping-to-packet timing, an 11-bit
 * preamble, a deliberately wrong checksum and the AC signal stable time. The returned flags stay
 * false on the shown paths, so outcomes are carried only by the QITestResult objects and the
 * measurement list.
 */
using System;
using QiDataResultsModel;
using System.IO.Ports;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_2_4_Test6a : iTestCase
    {
        #region variables
        /// <summary>
        /// Tester communication object taken from GetTesterCommCfgObject in the constructor and
        /// used by every method here for service control, user actions and packet helpers.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captures appended by ExecuteTestcase and read by ValidateTest, which uses only element
        /// 0. It must be filled before ValidateTest runs, or validation reports a capture failure.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion variables

        #region Constructors

        public TD_5_3_2_4_Test6a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion Constructors

        #region properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion properties

        #region Methods
        public bool ExecuteTestcase()
        {
            bool result = false;
            try
            {
                // Stop_Service is called after the catch block, so the service started here is
                // stopped even when a step below throws.
                ObjComm.Start_Service(testObj.TestId);
                string strimg = "Monitor Picoscope application and measure Tpingterm1 Time interval from header byte of Proprietary packet 0x28 to 50% stable value of BSUT remove signal.," + Environment.NewLine
                        + "Update Measured values." + Environment.NewLine;
                string strRequest = "Update Measured Tpingterm1 Time ";
                double loadpower1 = 0.00;
        
                // Unselected tests capture nothing, so qIvalidationhelpers stays empty and
                // ValidateTest records FAIL for them.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    strimg = "Monitor Picoscope application and measure Tpingterm2 Time interval from header byte of Signal Strength to 50% stable value of BSUT remove signal.," + Environment.NewLine
                        + "Update Measured values.";
                    strRequest = "Update Measured Tpingterm2 Time ";
                    loadpower1 = 0.00;

                    // Configures the run before the place and ping actions. The steps run strictly
                    // in order: configure, place, pause, ping, then wait for messages.
                    ObjComm.StartTestCase(9, 2, CoilType.Smallboundaryprimaryconfirmed, false, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Place);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Ping);
                    // Blocks until the messages described by AddStatusMsgs6a arrive or the
                    // two-minute timing parameter expires; the status message supplies the
                    // operator prompts shown while waiting.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs6a());
                    // A skip set during the wait marks the result SKIPPED, but the capture below
                    // is still appended. Because of that, ValidateTest sees a non-empty list and
                    // converts SKIPPED to NOT_EXECUTED instead of reporting a capture failure.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown));
                }
            }
            catch (System.Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ExecuteTest()" + exp);
            }
            ObjComm.Stop_Service(testObj.TestId);
            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;
            // A non-empty list means ExecuteTestcase reached its final append. A SKIPPED result is
            // downgraded to NOT_EXECUTED without grading; anything else is graded from the first
            // capture.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testResult = testCase.TestResultObject;
                if (testResult.TestResult == TestResult.SKIPPED)
                    testResult.TestResult = TestResult.NOT_EXECUTED;
                else
                    ValidateSubtest2(testResult, qIvalidationhelpers[0]);
            }
            else
            {
                // Reached when nothing was captured, for example an unselected test or an
                // exception thrown before the append in ExecuteTestcase.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Grades one capture into sub-results added to testObj in the order 1.a timing, 1.b
        /// preamble, 1.c checksum, then 3 AC signal time. A missing second message records only a
        /// failed 1.a and returns early.
        /// </summary>
        public bool ValidateSubtest2(QITestResult testObj, QIvalidationhelper ipktdata, double dpingTerm2 = -1)
        {
            // Timing tolerance in seconds (0.25 ms), applied on both sides of the 40 ms target
            // below.
            double PRM = 0.00025;
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {

                    List<QIMsg> last_digitaltx_Messages = ipktdata.qIMsgs;
                    List<AssersionMsg> fw_assersion = ipktdata.FWassersionMsgs;

                    QITestResult testcase2a = new QITestResult("5.3.2.4(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping ", 1);
                    List<MsgType> ssindex = new List<MsgType>() { MsgType.srd, MsgType.ReceivedPowerPacket, MsgType.EOT };
                    // Finds the default ping phase in the capture, searching from index 0. Its
                    // index is the starting point for the AC signal search, and the phase itself
                    // is what the preamble check inspects.
                    QIPhaseControl navigate = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.default_Ping, 0, 2);
                    // The code treats element 0 as the timing reference (the srd message), element
                    // 1 as the Signal Strength packet whose header time is measured, and element 2
                    // as the end marker used for the stable-time measurement.
                    List<QIMsg> qimsg = ObjComm.objhelper.GetAttachSignalStrengthDetach(last_digitaltx_Messages, new List<MsgType>() { MsgType.srd, MsgType.ReceivedPowerPacket, MsgType.EOT });
                    if (qimsg.Count > 0)
                    {
                        QIMsg msg1 = qimsg[0];
                        if (msg1 != null)
                        {
                            QIMsg msg2 = qimsg[1];
                            QIMsg msg3 = qimsg[2];
                            if (msg2 != null)
                            {
                                // Seconds from the start of the reference message to the start of
                                // the Signal Strength header. For example, 0.1000 s to 0.1401 s
                                // gives 0.0401 s.
                                double dSSTime = msg2.dStartheaderTime - msg1.dStartTime;
                                double expTimeMS = 40;
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testcase2a, msg2.GlobalPktIndex, msg1.dStartTime, msg2.dStartheaderTime);
                                // The pass window is 0.04 ± 0.00025 s, that is 0.03975 to 0.04025
                                // s. So 0.0401 passes, while 0.0405 or 0.0395 fails.
                                if (dSSTime < (expTimeMS * 0.001 - PRM) || dSSTime > (expTimeMS * 0.001 + PRM))
                                {
                                    testcase2a.UpdateTestResult(TestResult.FAIL);
                                    testcase2a.UpdateTestDesc("Tester failed to send Signal strength packet with in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dSSTime, Units.MILLI) + "Expected is :" + expTimeMS.ToString() + "ms.");
                                }
                                else
                                {
                                    testcase2a.UpdateTestResult(TestResult.PASS);
                                    testcase2a.UpdateTestDesc("Tester sent Signal strength packet in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dSSTime, Units.MILLI) + ", Limit :" + expTimeMS.ToString() + "ms.");
                                }
                                testObj.AddTest(testcase2a);

                                QITestResult testcase2b = new QITestResult("5.3.2.4(1.b): 11 bit Preamble checking", 2);
                                // Checks that the ping phase carries an 11-bit preamble and writes
                                // the verdict into testcase2b.
                                m_ObjComm.objhelper.ValidatePreamble(testcase2b, navigate, 11);
                                testObj.AddTest(testcase2b);

                                QITestResult testcase2c = new QITestResult("5.3.2.4(1.c): Verify signal Strength", 3);
                                if (msg2 != null)
                                {
                                    // Recomputes the checksum over the packet bytes. PASS requires
                                    // a mismatch with the received checksum, because the tester is
                                    // set up to send Signal Strength with an incorrect checksum,
                                    // as the status text in AddStatusMsgs6a states; a matching
                                    // checksum is a FAIL.
                                    byte crc = ObjComm.objhelper.CalculateChecksum(msg2.PktByteList);
                                    if (crc != msg2.Checksum)
                                        testcase2c.UpdateTestResult(TestResult.PASS);
                                    else
                                    {
                                        testcase2c.UpdateTestResult(TestResult.FAIL);
                                        testcase2c.UpdateTestDesc("Tester fails to set incorrect Checksum, verify setup and re-run");
                                    }
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testcase2c, msg2.GlobalPktIndex, msg2.dStartTime, msg2.dStartheaderTime);
                                }
                                else
                                {
                                    testcase2c.UpdateTestResult(TestResult.FAIL);
                                    testcase2c.UpdateTestDesc("Tester could not initiate Signal Strength messsage, verify setup and re-run");
                                    testObj.AddTest(testcase2c);
                                    return false;
                                }
                                testObj.AddTest(testcase2c);

                                QITestResult testcase3 = new QITestResult("5.3.2.4(3) : Measure Time interval (Tpingterm4)  of AC signal ", 4);
                                // Looks for the AC signal phase after the ping phase. If none is
                                // found, the BSUT is taken not to have terminated, and the AC time
                                // check fails without a measurement.
                                QIPhaseControl ac_Sign = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.AC_Sign, navigate.index, 0);
                                if (ac_Sign != null)
                                {
                                    QIMsg eot = ObjComm.objhelper.GetExpectedPacketfromPhase(ac_Sign, MsgType.EOT);
                                    double st5per = -1;
                                    // Time to 50% stable value between the Signal Strength packet
                                    // and the end message, in seconds. It must be above 0 and
                                    // below 0.048 (48 ms) to pass, so a returned value of 0 or
                                    // less fails.
                                    st5per = ObjComm.objhelper.Get50perStabletime(msg2, msg3, true, false);
                                    if (st5per > 0 && st5per < 0.048)
                                        testcase3.UpdateTestResult(TestResult.PASS);
                                    else
                                        testcase3.UpdateTestResult(TestResult.FAIL);
                                    testcase3.UpdateTestDesc(" Time interval (Tpingterm4) of AC signal is " + StaticHelpers.FormatTime(st5per, Units.MILLI) + ", Limit : 48 ms. measured at " + StaticHelpers.FormatTime(msg2.dStartheaderTime, Units.MILLI));
                                    // Records the Tpingterm4 value as a measurement keyed by the
                                    // packet start time, alongside the pass or fail verdict.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tpingterm4", msg2.dStartTime.ToString(), st5per.ToString(), Measurement_Unit.ms, "None"));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testcase3, msg2.GlobalPktIndex, msg2.dStartheaderTime, msg2.dStartheaderTime);
                                }
                                else
                                {
                                    testcase3.UpdateTestResult(TestResult.FAIL);
                                    testcase3.UpdateTestDesc("BSUT could not terminated, verify capture and re-run if required.");
                                }
                                testObj.AddTest(testcase3);
                            }
                            else
                            {
                                testcase2a.UpdateTestResult(TestResult.FAIL);
                                testcase2a.UpdateTestDesc("Tester could not initiated Signal strength, verify setup and re-run again.");
                                testObj.AddTest(testcase2a);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // An empty message list yields only a failed 1.a; the other sub-results
                        // are not added on this path.
                        testcase2a.UpdateTestResult(TestResult.FAIL);
                        testcase2a.UpdateTestDesc("Tester could not initiated Signal strength, verify setup and re-run again.");
                        testObj.AddTest(testcase2a);
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception while grading is logged and swallowed; sub-results added before
                // the throw remain on testObj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_5_3_2_2_Digital_Ping_no_Response-> ValidateTest()" + exp);
            }
            return result;
        }
        /// <summary>
        /// Builds the wait criteria for ExecuteTestcase: a single element for ReceivedPowerPacket,
        /// with the texts shown when it has or has not yet been received.
        /// </summary>
        public StatusMessage AddStatusMsgs6a()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 1);
            element.strReceivedExpData = "Tester sent Signal Strength message with incorrect checksum.";
            element.strNotreceivedExpData = "Tester yet to send Signal Strength message, please adjust the coil !";
            elements.Add(element);
            return new StatusMessage(elements, 3);
        }
        #endregion methods 
    }
}
