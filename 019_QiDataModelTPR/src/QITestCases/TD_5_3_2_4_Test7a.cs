/*
 * Runs and grades a tester check in which a Proprietary 0x18 packet answers a digital ping.
 * ExecuteTestcase starts the service and, for a selected test, configures the run. It then places
 * and pings, waits for a captured 0x18 message, and stores the capture. ValidateTest passes the
 * first stored capture to ValidateSubtest3. ValidateSubtest3 locates the proprietary phase and the
 * ping phase before it. It then grades ping-to-packet timing, presence of the 0x18 packet, the
 * 11-bit preamble and the AC signal stable time.
 */
using System;
using QiDataResultsModel;
using System.IO.Ports;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_2_4_Test7a : iTestCase
    {
        #region variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read at element 0 by ValidateTest; an empty list makes
        /// validation report a capture failure.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion variables

        #region Constructors

        public TD_5_3_2_4_Test7a()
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
                ObjComm.Start_Service(testObj.TestId);

                string strimg = "Monitor Picoscope application and measure Tpingterm1 Time interval from header byte of Proprietary packet 0x28 to 50% stable value of BSUT remove signal.," + Environment.NewLine
                        + "Update Measured values." + Environment.NewLine;
                string strRequest = "Update Measured Tpingterm1 Time ";
                double loadpower1 = 0.00;
        
                if (testCase.TestResultObject.m_IsSelected)
                {
                    strimg = "Monitor Picoscope application and measure Tpingterm3 Time interval from header byte of Proprietary Packet to 50% stable value of BSUT remove signal.," + Environment.NewLine
                        + "Update Measured values.";
                    strRequest = "Update Measured Tpingterm3 Time ";
                    loadpower1 = 0.00;

                    // A pause runs before the run is configured; the rest of the sequence
                    // (configure, place, pause, ping, wait) matches the order that the capture
                    // depends on.
                    ObjComm.WaitFor(500);
                    ObjComm.StartTestCase(9, 3, CoilType.Smallboundaryprimaryconfirmed, false, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Place);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Ping);
                    // Waits for the 0x18 message described by AddStatusMsgs7a, up to the
                    // two-minute timing parameter.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs7a());
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    // Appended even after a skip, so ValidateTest can turn a SKIPPED result into
                    // NOT_EXECUTED.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown));
                }
            }
            catch (System.Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ExecuteTest()" + exp);
            }
            // Stop_Service sits after the catch block, so it runs whether or not the steps above
            // threw.
            ObjComm.Stop_Service(testObj.TestId);
            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;
            // Non-empty means a capture was stored. SKIPPED becomes NOT_EXECUTED without grading;
            // otherwise the first capture is graded.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testResult = testCase.TestResultObject;
                if (testResult.TestResult == TestResult.SKIPPED)
                    testResult.TestResult = TestResult.NOT_EXECUTED;
                else
                    ValidateSubtest3(testResult, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Grading starts from the first proprietary phase, steps back to the ping phase before it,
        /// then searches forward again from that ping. This pairs the packet with the ping that
        /// preceded it. Sub-results are added in the order 1.a timing, 1.b preamble, 1.c packet
        /// presence, then 3 AC signal time. Early exits add only the failed item.
        /// </summary>
        public bool ValidateSubtest3(QITestResult testObj, QIvalidationhelper ipktdata, double dpingTerm3 = -1)
        {
            bool result = false;
            // Tolerance in seconds (0.25 ms) around the 40 ms target.
            double PRM = 0.00025;
            try
            {
                QITestResult testcase2a = new QITestResult("5.3.2.4(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping ", 1);
                QIPhaseControl navigate = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.Proprietary, 0, 0);
                if (navigate != null)
                {
                    // Replaces navigate with the default ping phase just before the proprietary
                    // phase. Its srd packet gives the reference stop time for the timing check.
                    navigate = m_ObjComm.objhelper.GetPreviousQIPhase(ipktdata.QIPhaseControl, Phase_Type.default_Ping, navigate.index);
                    QIMsg reqstr = ObjComm.objhelper.GetExpectedPacketfromPhase(navigate, MsgType.srd);
                    // Searches forward from the ping phase index so that the proprietary phase
                    // used is the one following that ping.
                    navigate = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.Proprietary, navigate.index, 0);

                    QITestResult testcase2b = new QITestResult("5.3.2.4(1.c): Verify Proprietary packet 0x18", 3);
                    if (navigate != null)
                    {
                        // The 0x18 packet must be in the proprietary phase. Without it, only the
                        // failed 1.c result is added and grading stops, because the timing and AC
                        // checks all depend on this packet.
                        QIMsg prop = ObjComm.objhelper.GetExpectedPacketfromPhase(navigate, MsgType.Prop0x18);
                        if(prop!=null)
                        {
                            testcase2b.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testcase2b, prop.GlobalPktIndex, prop.dStartTime, prop.dStopTime);
                        }
                        else
                        {
                            testcase2b.UpdateTestResult(TestResult.FAIL);
                            testcase2b.UpdateTestDesc("Tester could not send Proprietary packet 0x18.");
                            testObj.AddTest(testcase2b);
                            return false;
                        }
                        // Unlike the Signal Strength variant, the gap is measured from the end of
                        // the srd packet to the start of the 0x18 header. For example, a stop at
                        // 0.2000 s and a header at 0.2402 s gives 0.0402 s, inside the 0.03975 to
                        // 0.04025 s window.
                        double dSSTime = prop.dStartheaderTime - reqstr.dStopTime;
                        double expTimeMS = 40;
                        if (dSSTime < (expTimeMS * 0.001 - PRM) || dSSTime > (expTimeMS * 0.001 + PRM))
                        {
                            testcase2a.UpdateTestResult(TestResult.FAIL);
                            testcase2a.UpdateTestDesc("Tester failed to send proprietary packet with in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dSSTime, Units.MILLI) + "Expected is :" + expTimeMS.ToString() + "ms.");
                        }
                        else
                        {
                            testcase2a.UpdateTestResult(TestResult.PASS);
                            testcase2a.UpdateTestDesc("Tester sent proprietary packet in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dSSTime, Units.MILLI) + ", Limit :" + expTimeMS.ToString() + "ms.");
                        }

                        ModuleHelperTPR.Map_TestResult_Index_Timing(testcase2a, prop.GlobalPktIndex, reqstr.dStopTime, prop.dStartheaderTime);
                        testObj.AddTest(testcase2a);

                        QITestResult testcase2c = new QITestResult("5.3.2.4(1.b): 11 bit Preamble checking", 2);
                        // Checks the 11-bit preamble on the proprietary phase rather than on the
                        // ping phase.
                        m_ObjComm.objhelper.ValidatePreamble(testcase2c, navigate, 11);
                        testObj.AddTest(testcase2c);

                        // The presence result is added only here, after the timing and preamble
                        // results, which fixes its position in the report.
                        testObj.AddTest(testcase2b);

                        QITestResult testcase3 = new QITestResult("5.3.2.4(3) : Measure Time interval (Tpingterm2) of AC signal ", 1);
                        // Searches for the AC signal phase after the proprietary phase. If none is
                        // found, the AC time check fails and no measurement is recorded.
                        QIPhaseControl ac_Sign = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.AC_Sign, navigate.index, 0);
                        if (ac_Sign != null)
                        {
                            QIMsg eot = ObjComm.objhelper.GetExpectedPacketfromPhase(ac_Sign, MsgType.EOT);
                            double st5per = -1;
                            // Time to 50% stable value between the 0x18 packet and the AC phase's
                            // end message, in seconds. It passes only when above 0 and below 0.029
                            // (29 ms), so 0.025 passes and 0.031 fails.
                            st5per = ObjComm.objhelper.Get50perStabletime(prop, eot,false, true);
                            if (st5per > 0 && st5per < 0.029)
                                testcase3.UpdateTestResult(TestResult.PASS);
                            else
                                testcase3.UpdateTestResult(TestResult.FAIL);
                            testcase3.UpdateTestDesc(" Time interval (Tpingterm2) of AC signal is " + StaticHelpers.FormatTime(st5per, Units.MILLI) + ", Limit : 29 ms.");
                            // Stores the measured value as Tpingterm2, keyed by the 0x18 packet
                            // start time.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tpingterm2", prop.dStartTime.ToString(), st5per.ToString(), Measurement_Unit.ms, "None"));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testcase3, prop.GlobalPktIndex, prop.dStartTime, eot.dStartheaderTime);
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
                        testcase2b.UpdateTestResult(TestResult.FAIL);
                        testcase2b.UpdateTestDesc("Tester could not initiated Proprietary 0x18 packet, verify setup and re-run again.");
                        testObj.AddTest(testcase2b);
                        return false;
                    }
                }
                else
                {
                    // No proprietary phase was found anywhere in the capture, so only a failed 1.a
                    // is added.
                    testcase2a.UpdateTestResult(TestResult.FAIL);
                    testcase2a.UpdateTestDesc("Tester could not initiated Digital Ping, verify setup and re-run again.");
                    testObj.AddTest(testcase2a);
                    return false;
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and swallowed; sub-results already added stay on testObj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "5.3.2.4-> ValidateSubtest3 () : " + exp);
            }
            return result;
        }
        /// <summary>
        /// Wait criteria for ExecuteTestcase: a single element for the Proprietary 0x18 message,
        /// with operator texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs7a()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Prop0x18, false, 1);
            element.strReceivedExpData = "Tester sent Proprietary 0x18 message.";
            element.strNotreceivedExpData = "Tester yet to send Proprietary 0x18 message, please adjust the coil !";
            elements.Add(element);
            return new StatusMessage(elements, 3);
        }
        #endregion methods 
    }
}
