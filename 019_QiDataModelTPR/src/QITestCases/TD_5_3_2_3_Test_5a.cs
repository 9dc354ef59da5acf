/*
 * Runs one compliance test case for base-power-profile devices under test only, choosing the coil
 * from the configured potential power, and then judges the captured traffic. ExecuteTestcase
 * starts the tester service, places the coil, enters power transfer, waits for firmware messages,
 * and appends the capture to qIvalidationhelpers. Devices of any other profile are marked NA
 * without touching the hardware. ValidateTest then reads the first capture and steps from the
 * tester's CommandSSE phase back to the preceding base-station phase. It checks ping timing, the
 * preamble, the identification/configuration packets, the operating frequency and the rectified
 * voltage. Results go into the TestCaseDetails result object, and both methods return false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;


namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_2_3_Test_5a : iTestCase
    {
        #region DataMembers

        /// <summary>
        /// Holds the test id and the result object. It is used through both this property and
        /// testObj, so it must be set before any test method runs.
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
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
            
        /// <summary>
        /// Holds one capture per selected base-profile run. ValidateTest reads only index 0.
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
        public TD_5_3_2_3_Test_5a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Creating the list here keeps the later Add and Count calls off null unless the
            // setter assigns null.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region ExecuteTest
        /// <summary>
        /// Start_Service, Stop_Service and all hardware steps sit inside the profile check and the
        /// try block. Stop_Service is therefore reached only when the steps before it finish
        /// without throwing; a throw is only logged. The method always returns false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bTestPassed =false;
            try
            {
                // Enter into Power Transfer Phase with Rectified Power Potential >MaxPotentialProvided as per Base Power Profile, Table 5
                CoilType coilType = CoilType.K1_Coil;
                // Any other profile is marked NA right away. ValidateTest then finds no capture
                // and leaves the NA in place.
                if (QIHelper._dutProfile == DutProfile.BASE_DUT_PROFILE)
                {
                    m_ObjComm.Start_Service(testObj.TestId);

                    string msgSummary = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 10ms of Signal Strength Packet.," + Environment.NewLine
                                    + "Update Measured values." + Environment.NewLine;
                    string sDescription = "Update Measured Rectified Voltage values ";
                    double dMagicNumber = 0;
                    double Rvolt = 0;
                    double Freq = 0;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // A potential power of 8 or more selects K2_Coil, so 8 gives K2_Coil.
                        // Anything lower selects Demo_loadK1, so 7.5 gives Demo_loadK1.
                        if (CommonHelper.PotentialPowerValue >= 8)
                            coilType = CoilType.K2_Coil;
                        else
                            coilType = CoilType.Demo_loadK1;
                        if (testCase.TestResultObject.m_IsSelected)
                        {

                            // The coil chosen above is used here, in both interaction steps, and
                            // in the stored capture, so all of them refer to the same coil.
                            m_ObjComm.StartTestCase(8, 1, coilType, true,true,true);

                            // Power Transfer phase to be maintain for atm for 2-3 min.
                            m_ObjComm.Pol_UserInteractions(TestAction.MODIFY_COIL, coilType, true, true, false);  // Place Coil and wait for FW Messages till BSUT proceed to WPC-Ping Phase
                            m_ObjComm.WaitFor(500);
                            m_ObjComm.Pol_UserInteractions(TestAction.ENTER_POWER_TRANSFER_PHASE, coilType, true, true, false);
                            // Waits for firmware messages. It passes the two-minute delay, the
                            // current update count, and the ComBlock status element from
                            // AddStatusMsgs.
                            m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                            // A skip request leaves NOT_EXECUTED_YET_RESULT for ValidateTest to
                            // turn into SKIPPED. The capture is still stored so the list is not
                            // empty.
                            if (CommonHelper.IsSkip_testCase)
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED_YET_RESULT);
                                testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                            }
                            // Snapshots the messages gathered so far, with the chosen coil. This
                            // is the entry ValidateTest examines.
                            qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QINone,coilType));
                        }
                    }
                    m_ObjComm.Stop_Service(testObj.TestId);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ExecuteTestcase()" + ex);
            }
            return bTestPassed;
        }
        #endregion
        #region ValidateTest
        /// <summary>
        /// With a capture, NOT_EXECUTED_YET_RESULT becomes SKIPPED and any other result is
        /// validated against the first entry. With no capture, an NA result is kept and any other
        /// result becomes Error.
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
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bTestPassed;
        }

        /// <summary>
        /// Sub-results are built up front and added to qITest in order as each step is reached. An
        /// early lookup failure leaves the later ones out.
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
                // Searches from index 0 for the first tester phase carrying CommandSSE. Its index
                // anchors the backward step.
                QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TESTER_WPC,0, 0, MsgType.CommandSSE);
                if (qIPhaseControl != null)
                {
                    // Steps back to the base-station phase just before that tester phase. The
                    // DigitalPing, ping-timing and preamble checks read from it.
                    qIPhaseControl = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.BSUT_WPC, qIPhaseControl.index);
                    if (qIPhaseControl != null)
                    {
                        AssersionMsg assersionMsg = null;
                        // This DigitalPing packet is the reference for both the identification
                        // timing and the frequency search.
                        objQimsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.DigitalPing, 1);
                      
                        // Ping timing is checked with 40 and a 0.25 tolerance, and the preamble
                        // with 11 bits. Both results are added regardless of outcome.
                        m_ObjComm.objhelper.ValidatepingPhase(test1, qIPhaseControl,40, 0.25);
                        m_ObjComm.objhelper.ValidatePreamble(test2, qIPhaseControl, 11);
                        qITest.AddTest(test1, true);
                        qITest.AddTest(test2, true);
                        // Searches forward from the base-station phase's index for the tester
                        // phase holding the Identification packet.
                        qIPhaseControl = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TESTER_WPC, qIPhaseControl.index, 0, MsgType.Identification);
                        QIMsg objQimsg2 = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Identification, 1);
                        // Checks the DigitalPing-to-Identification gap against 0.014 with
                        // tolerance 0.00025. The same test3 is then passed to the
                        // identification/configuration check.
                        m_ObjComm.objhelper.validateTimingbetweenMsgs(test3, objQimsg, objQimsg2, 0.014, tol: 0.00025);

                        m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(test3, qIPhaseControl, new List<MsgType>() { MsgType.Identification, MsgType.Configuration }, 14, true, 0.25);
                        qITest.AddTest(test3, true);
                        double dOperatingfrequency = -1;
                        double fFrequency = -1;
                        // Searches the assertion messages for a Frequency entry, starting at the
                        // DigitalPing packet's message index. fFrequency is later handed to the
                        // voltage averaging.
                        assersionMsg = m_ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, objQimsg.iMsgInd, out fFrequency, MsgType.Frequency);
                        if (assersionMsg == null)
                        {
                            test4.UpdateTestResult(TestResult.Error);
                            test4.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(test4, true);
                            return false;
                        }
                        dOperatingfrequency = assersionMsg.F_operatingFreq_kHz;
                        // A value of -1 means the frequency was not measured. test4 becomes Error,
                        // the else branch is skipped so test5 is never added, and the method
                        // returns false.
                        if (dOperatingfrequency == -1)
                        {
                            test4.UpdateTestResult(TestResult.Error);
                            test4.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(test4, true);
                        }
                        else
                        {
                            // Both limits are exclusive, so a reading exactly at dMinvalue or
                            // dmaxvalue fails. The limits come from the table entry for the
                            // configured transmitter type.
                            if (dOperatingfrequency > m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue &&
                                dOperatingfrequency < m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                                test4.UpdateTestResult(TestResult.PASS);
                            else
                                test4.UpdateTestResult(TestResult.FAIL);

                            // The "###.##" format rounds to two decimals, so 127.456 is shown as
                            // 127.46.
                            test4.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperatingfrequency.ToString("###.##") + "kHz, Limit [" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue +
                                " kHz ~ " + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " kHz]. Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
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
                    }
                    else
                    {
                        // Reached when no base-station phase precedes the CommandSSE phase. Only
                        // test3 is added, with an Error.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest() " + ex);
            }
            return bTestPassed;
        }

        /// <summary>
        /// Describes the single message the wait watches for, a ComBlock packet. It supplies the
        /// texts shown when the packet has or has not arrived. Unlike the other variant, it passes
        /// no display range.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ComBlock, false, 1, MsgDecodedEnum.ControlError, null);
            statusMessageElement1.strReceivedExpData = "Tester enabled Digital ping Phase.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to be in Digital Ping Phase!";
            StatusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(StatusMessageElements);
        }

        #endregion

    }
}
