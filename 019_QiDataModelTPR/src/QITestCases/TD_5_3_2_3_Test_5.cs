/*
 * Runs one compliance test case against a base station with a K1 coil, then judges the captured
 * traffic. ExecuteTestcase places the coil, enters power transfer, waits for firmware messages,
 * and appends the capture to qIvalidationhelpers. ValidateTest must run after ExecuteTestcase,
 * because it reads only the first entry of that list. Validation starts at the tester's CommandSSE
 * phase and steps back to the base-station phase before it. It then checks ping timing, the
 * preamble and the identification/configuration packets, and compares the measured operating
 * frequency and rectified voltage with their limits. Outcomes are written into the TestCaseDetails
 * result object, and both entry points return false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_2_3_Test_5 : iTestCase
    {
        #region DataMembers

        /// <summary>
        /// Holds the test id and the result object. The methods read it through this property and
        /// through testObj alike, so it must be set before ExecuteTestcase or ValidateTest runs.
        /// </summary>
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
        /// <summary>
        /// Every hardware step and every packet-search helper below goes through this object.
        /// Replacing it after construction changes which tester session the test uses.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
            
        /// <summary>
        /// ExecuteTestcase adds one capture per selected run. ValidateTest looks only at index 0
        /// and reports an empty list as an Error.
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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_5_3_2_3_Test_5()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Creating the list here keeps the Add in ExecuteTestcase and the Count in
            // ValidateTest off null, unless the setter later assigns null.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region ExecuteTest
        /// <summary>
        /// Start_Service runs for every call, and Stop_Service sits after the try/catch, so it runs
        /// even when a step throws. The returned flag is never set, so the method always returns
        /// false; the real outcome is what ends up in TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bTestPassed =false;
            try
            {
                // Enter into Power Transfer Phase with Rectified Power Potential >MaxPotentialProvided as per Base Power Profile, Table 5
                CoilType coilType = CoilType.K1_Coil;
                
                m_ObjComm.Start_Service(testObj.TestId);
                string msgSummary = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 10ms of Signal Strength Packet.," + Environment.NewLine
                                + "Update Measured values." + Environment.NewLine;
                string sDescription = "Update Measured Rectified Voltage values ";
                double dMagicNumber = 0;
                double Rvolt = 0;
                double Freq = 0;
                // A test that is not selected skips all hardware steps and is marked NA, but the
                // service started above is still stopped at the end.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    m_ObjComm.StartTestCase(8, 1, coilType, false, true, true);
                    // Power Transfer phase to be maintain for atm for 2-3 min.
                    m_ObjComm.Pol_UserInteractions(TestAction.MODIFY_COIL, coilType, true, true, false);  // Place Coil on K1 and wait for FW Messages till BSUT proceed to WPC-Ping Phase
                    // Pause between placing the coil and asking for power transfer.
                    m_ObjComm.WaitFor(500);
                    m_ObjComm.Pol_UserInteractions(TestAction.ENTER_POWER_TRANSFER_PHASE, coilType, true, true, false);
                    // Waits for firmware messages. It passes the two-minute delay from
                    // QITimingParameters, the current update count, and the Identification status
                    // element built by AddStatusMsgs.
                    m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Looks for a Frequency message from index 0 of the firmware assertion list.
                    // If none is found, the operator is asked to lift the coil and the wait is
                    // repeated once; a second miss is left for ValidateTest to report.
                    if (m_ObjComm.objhelper.GetFrequencymsg(m_ObjComm.m_StrmSrv.FWAserMsgList, 0, out Freq, MsgType.Frequency) == null)
                    {
                        FWAppObj.FWHost.ShowMessage("Please remove the coil and wait for 5 sec and click OK.", FWAppObj.FWHost.AppDisplayName,
                            System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    }
                    // A skip request leaves the result at NOT_EXECUTED_YET_RESULT, which
                    // ValidateTest turns into SKIPPED. The capture is still added below, so the
                    // list is not empty.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED_YET_RESULT);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    // Snapshots the messages gathered so far, together with the coil used. This
                    // entry is what ValidateTest examines.
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QINone, coilType));
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the result object keeps whatever was written
                // before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ExecuteTestcase()" + ex);
            }
            m_ObjComm.Stop_Service(testObj.TestId);
            return bTestPassed;
        }
        #endregion
        #region ValidateTest
        /// <summary>
        /// With at least one capture, NOT_EXECUTED_YET_RESULT becomes SKIPPED and any other result
        /// is validated against the first capture. With no capture, the test is marked Error.
        /// </summary>
        public bool ValidateTest()
        {
            bool bTestPassed = false;

            QITestResult qiTestResult = testCase.TestResultObject;
            if (qIvalidationhelpers.Count > 0)
            {
                if (testCase.TestResultObject.TestResult == TestResult.NOT_EXECUTED_YET_RESULT)
                    testCase.TestResultObject.TestResult = TestResult.SKIPPED;
                else
                    ValidateTest(qiTestResult, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bTestPassed;
        }

        /// <summary>
        /// Five sub-results are built, and each is added to qITest only when its step is reached. A
        /// missing phase or frequency leaves the later ones out.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq = -1,double dRectVolt=-1)
        {
            //Test Procedure:
            bool bTestPassed = false;
            try
            {
                QITestResult test1 = new QITestResult("5.3.2.3 : Initiate Tester message at 40mS after BSUT initiate Digital Ping ", 1);
                QITestResult test2 = new QITestResult("5.3.2.3 : 11 bit Preamble checking", 2);
                QITestResult test3 = new QITestResult("5.3.2.3 : Verify Identification and Configuration packet", 3);
                QITestResult test4 = new QITestResult("5.3.2.3 : Measure F(op) of AC signal ", 4);
                QITestResult test5 = new QITestResult("5.3.2.3 : Measure V(r) of DC signal ", 5);

                QIMsg objQimsg = null;
                // Searches from index 0 for the first tester phase carrying a CommandSSE message.
                // Its index anchors the backward search below.
                QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TESTER_WPC,0, 0, MsgType.CommandSSE);
                if (qIPhaseControl != null)
                {
                    // Steps back to the base-station phase just before that tester phase. The
                    // ping, preamble and DigitalPing lookups below read from this phase.
                    qIPhaseControl = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.BSUT_WPC, qIPhaseControl.index);
                    if (qIPhaseControl != null)
                    {
                        AssersionMsg assersionMsg = null;
                        // The first DigitalPing packet is the reference point for both the
                        // ping-to-identification timing and the frequency search.
                        objQimsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.DigitalPing, 1);
                        // Ping timing is checked with 40 and a 0.25 tolerance, and the preamble
                        // with 11 bits. Both results are added whatever their outcome.
                        m_ObjComm.objhelper.ValidatepingPhase(test1, qIPhaseControl, 40, 0.25);
                        m_ObjComm.objhelper.ValidatePreamble(test2, qIPhaseControl, 11);
                        qITest.AddTest(test1, true);
                        qITest.AddTest(test2, true);
                        // Searches forward from the base-station phase's index for the tester
                        // phase that holds the Identification packet.
                        qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TESTER_WPC, qIPhaseControl.index, 0, MsgType.Identification);
                        QIMsg objQimsg2 = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Identification, 1);
                        // Checks the gap between the DigitalPing and Identification packets
                        // against 0.014 with tolerance 0.00025. The result goes into test3, which
                        // the next call also receives and updates.
                        m_ObjComm.objhelper.validateTimingbetweenMsgs(test3, objQimsg, objQimsg2, 0.014, tol: 0.00025);

                        m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(test3, qIPhaseControl, new List<MsgType>() { MsgType.Identification, MsgType.Configuration }, 14, true, 0.25);
                        qITest.AddTest(test3, true);
                        double dOperatingfrequency = -1;
                        double fFrequency = -1;
                        // Searches the assertion messages for a Frequency entry, starting at the
                        // DigitalPing packet's message index. fFrequency receives the out value,
                        // which is later handed to the voltage averaging.
                        assersionMsg= m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, objQimsg.iMsgInd,out fFrequency, MsgType.Frequency);
                        // Without a frequency message, test4 is recorded as Error and the method
                        // returns before test5 is added.
                        if (assersionMsg == null) 
                        {
                            test4.UpdateTestResult(TestResult.Error);
                            test4.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(test4, true);
                            return false;
                        }
                        dOperatingfrequency = assersionMsg.F_operatingFreq_kHz;
                        // A value of -1 means no frequency was measured, and it is handled like a
                        // missing message.
                        if (dOperatingfrequency == -1)
                        {
                            test4.UpdateTestResult(TestResult.Error);
                            test4.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(test4, true);
                            return false;
                        }
                        // Both limits are exclusive, so a reading exactly equal to dMinvalue or
                        // dmaxvalue fails. The limits come from the table entry for the configured
                        // transmitter type.
                        if (dOperatingfrequency > m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue &&
                            dOperatingfrequency < m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            test4.UpdateTestResult(TestResult.PASS);
                        else
                            test4.UpdateTestResult(TestResult.FAIL);

                        // The "###.##" format rounds to two decimals, so 127.456 is shown as
                        // 127.46.
                        test4.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperatingfrequency.ToString("###.##") + "kHz, Limit [" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() +
                            " kHz ~ " + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", assersionMsg.dStartTime.ToString(), dOperatingfrequency.ToString(), Measurement_Unit.kHz, "K"));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test4, assersionMsg.GlobalPktIndex, assersionMsg.dStartTime, assersionMsg.dStopTime);
                        qITest.AddTest(test4, true);                                   
                        double dRectifiedvoltage = -1;
                        // Averages the rectified-voltage channel, passing fFrequency from the
                        // frequency search and 0.002.
                        dRectifiedvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, fFrequency, 0.002);
                        // The 3 V to 9 V window is inclusive: 3.0 and 9.0 pass, while 2.99 and
                        // 9.01 fail.
                        if ((dRectifiedvoltage < 3) || (dRectifiedvoltage > 9))
                        {
                            test5.UpdateTestResult(TestResult.FAIL);
                            test5.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dRectifiedvoltage) + "Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                        }
                        else
                        {
                            test5.UpdateTestResult(TestResult.PASS);
                            test5.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dRectifiedvoltage) + "Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", assersionMsg.dStartTime.ToString(), dRectifiedvoltage.ToString(), Measurement_Unit.Volt, "None"));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test5, assersionMsg.GlobalPktIndex, assersionMsg.dStartTime, assersionMsg.dStopTime);
                        qITest.AddTest(test5, true);
                    }
                    else
                    {
                        // Reached when no BSUT phase precedes the CommandSSE phase; the error is
                        // recorded on test3.
                        test3.UpdateTestResult(TestResult.Error);
                        test3.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");
                        qITest.AddTest(test3, true);
                    }
                }
                else
                {
                    // Reached when no tester phase carries CommandSSE. Only test1 is added, with
                    // an Error.
                    test1.UpdateTestResult(TestResult.Error);
                    test1.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run");
                    qITest.AddTest(test1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "  -> ValidateTest() " + ex);
            }
            return bTestPassed;
        }

        /// <summary>
        /// Describes the single message the wait watches for, an Identification packet. It supplies
        /// the texts shown when the packet has or has not arrived, and uses the
        /// SPDISPLAY_500MS_100MS display range.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.ControlError, null);
            statusMessageElement1.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            StatusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(StatusMessageElements, (int)SCOPESDISPLAYRANGE.SPDISPLAY_500MS_100MS);
        }

        #endregion

    }
}
