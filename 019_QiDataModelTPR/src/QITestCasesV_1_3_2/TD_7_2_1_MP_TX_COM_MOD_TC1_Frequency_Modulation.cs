/*
 * Runs a frequency-modulation compliance test case against a power transmitter and grades it from
 * a captured coil waveform. ExecuteTestcase drives the tester: it selects the coil, starts the
 * service, sets the packet trigger, starts the test through to power transfer, prompts the user to
 * insert and remove, waits for the configuration message listed by AddStatusMsgs, stores the
 * received messages in qIvalidationhelpers and records a capture path in outloaction. ValidateTest
 * must run afterwards on the same instance, because it relies on that path and on the first stored
 * message set. It finds the configuration packet that comes before the negotiation phase, measures
 * the signal and grades three results against fixed limits. In PICO scope mode, a non-passing
 * outcome is measured again from full-sample coil voltage data.
 */
#region PTx 1.3.2 TestCases
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.IO;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
/// <summary>
    /// TD_7_2_1_MP_TX_COM_MOD_TC1_Frequency_Modulation
    /// Type: TD
    /// FunctionName: Communication modulation
    /// </summary>
    public class TD_7_2_1_MP_TX_COM_MOD_TC1_Frequency_Modulation : iTestCase
    {
        /// <summary>
        /// Tester communication object created in the constructor; every tester, scope, trigger and
        /// message call in both methods goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one message set per run, but ValidateTest reads only index 0, so
        /// a repeated run on the same instance does not change what gets validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Capture path set by ExecuteTestcase in each scope branch and checked with File.Exists in
        /// ValidateTest; if execution never set it (not selected, or no scope connection),
        /// validation reports missing scope captures.
        /// </summary>
        private string outloaction="";
        /// <summary>
        /// Short test name used as the file name the user is told to save the manual .wfm under,
        /// and passed to the scope save call.
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC_TC1);
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        //constructor to initialize tester communication and validation helpers.
        public TD_7_2_1_MP_TX_COM_MOD_TC1_Frequency_Modulation()
        {
            m_ObjComm =  QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty, so the first execution's messages become the index 0 entry
            // that ValidateTest reads.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This Method runs the testcase on the tester and captures the scope signal for validation.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Applicability gate: the test runs only for a PTX5W profile with potential power
            // below 15, or for a PTX15WBPP profile. Example: PTX5W at exactly 15 fails the strict
            // check and goes to the NA branch.
            if ((QIHelper._dutProfile == DutProfile.PTX5W && CommonHelper.PotentialPowerValue < 15) || QIHelper._dutProfile == DutProfile.PTX15WBPP)  //  check whether tx potential power is less than 15 Watts / For BPP DUT
            {
                // An applicable but unselected test does nothing and leaves outloaction unset.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // External and PICO modes share a path where code never drives the scope
                    // object; any other mode uses ScopeObj directly and needs a live scope
                    // connection.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ExternalScope || ModuleHelperTPR.scopeModeOfRun ==ModeOfRunningScope.PICOScope)
                    {
                        // start test service
                        CoilType coilType = CoilType.PrimaryPlus;
                        // The coil is selected before the service starts, and the CFG_0x51 trigger
                        // is issued before StartTestCase_V_1_3, so both are in place before the
                        // tester begins the packet exchange.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType);
                        ObjComm.Start_Service(testObj.TestId, null, false);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.CFG_0x51, false, GeneralRequest.Tx_ServiceProfile, SpecificRequest.CV_Cfg_RPP);
                            // prepare tester messages
                        ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Enter_Power_Trans, true, true,null,false,-1,true,0,false,false,-1); // start tester

                        //  interactions while processing Testcase Phases and validating packets received from DUT (update testcase results)
                        // Wait for all packets to be received(all phases completed), we may provide all instance or specific instance of message as parameter
                        // Provide an instance number along with message if you require to wait for specific instance reception.
                        ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.Primary, true, true, false);
                        // The insert prompt passes CoilType.Primary while the remove prompt passes
                        // the selected coilType; the two calls run in this order.
                        ObjComm.Pol_UserInteractions(TestAction.Remove, coilType, true, false, false);

                        // Waits for the single CFG_0x51 element built by AddStatusMsgs, passing
                        // the five-minute delay parameter. Getupdatedmsgs is read only after this
                        // wait, so the stored set holds the messages exchanged up to that point.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                            //// /* Add Test Message to get Received and Sent data separately*/
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default_TestCase, coilType));
                       
                        // In PICO mode the user is not asked to save anything; the path is the
                        // DMA3 log name under the signal directory. ValidateTest only checks that
                        // this file exists, then takes its samples from the data stream service.
                        if(ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.PICOScope)
                        {
                            outloaction  = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        }
                        else
                        {
                            //Saves Signal
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok",
                                "", "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk,
                                MessageBoxDefaultButton.Button1);
                            // Assumes the user copied the waveform under exactly the prompted
                            // name; any other name makes File.Exists fail in validation.
                            outloaction =  FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        // The StopReq_Nego trigger call is made while the service is still
                        // running; Stop_Service comes last.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.StopReq_Nego, false, GeneralRequest.Tx_ServiceProfile, SpecificRequest.CV_Cfg_RPP);

                        //stop service
                        ObjComm.Stop_Service(testObj.TestId, null, false);
                    }
                    else
                    {
                        // Without a scope connection only an error message is shown; nothing is
                        // captured and validation later reports missing captures.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            // start test service
                            CoilType coilType = CoilType.PrimaryPlus;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType);
                            ObjComm.Start_Service(testObj.TestId, null, false);
                            // RunSingle and Wait set up a single acquisition before the trigger
                            // and the test start, so the packet exchange falls inside that
                            // acquisition.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.CFG_0x51, false, GeneralRequest.Tx_ServiceProfile, SpecificRequest.CV_Cfg_RPP);
                            // prepare tester messages
                            ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Enter_Power_Trans, true, true, null, false, -1, true, 0, false, false, -1); // start tester
                            //  interactions while processing Testcase Phases and validating packets received from DUT (update testcase results)

                            // interactions while processing Testcase Phases and validating packets received from DUT (update testcase results)
                            // Wait for all packets to be received(all phases completed), we may provide all instance or specific instance of message as parameter
                            // Provide an instance number along with message if you require to wait for specific instance reception.
                            ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.Primary, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.Remove, coilType, true, false, false);

                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                            /* Add Test Message to get Received and Sent data separately*/
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default_TestCase, coilType));
                            // Blocks on user confirmation, because the save that follows copies
                            // whatever the scope has acquired by then.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                            //Saves Signal
                           if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                // Fallback when the automatic save fails: the user copies the file
                                // manually and the path is rebuilt to the expected .wfm name.
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits on the scope after saving, before the stop trigger and service
                            // stop.
                            ObjComm.ScopeObj.Wait();

                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.StopReq_Nego, false, GeneralRequest.Tx_ServiceProfile, SpecificRequest.CV_Cfg_RPP);

                            // stop service
                            ObjComm.Stop_Service(testObj.TestId, null, false);
                        }
                        else
                        {
                            // Only informs the user; no result is set here, so the selected test
                            // stays unmeasured until validation.
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }

                }
            }
            else
            {
                // NA is the marker ValidateTest turns into SKIPPED without reading any capture.
                testObj.TestResultObject.TestResult = TestResult.NA;
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W or EPP5 BSUT's.");
            }
            // result is never set to true, so the method always returns false; the outcome lives
            // in testObj.TestResultObject.
            return result;
        }

        /// <summary>
        /// This Method Validates the packets sent/received from the tester and updates testcase results accordingly.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                // An NA test becomes SKIPPED and returns before any file, phase or message access.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.SKIPPED;
                    return false;
                }
                
                // Test should be executed, Tester should have sent/received atleast 1 packets
                if (testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    //Add Test results, if required.(Create New test results while reading various properties from testService)
                    QITestResult testResult1 = new QITestResult("TD_7_2_1 : Difference of the average cycle lengths", 1);
                    // The three result entries are added only after a full measurement; the
                    // failure branches instead add a separate Fluctuation entry or set the overall
                    // result and description.
                    QITestResult testResult2 = new QITestResult("TD_7_2_1 : standard deviation of f_op", 2);
                    QITestResult testResult3 = new QITestResult("TD_7_2_1 : standard deviation of f_mod", 3);
                    // Only a capture path that exists on disk leads to measurement; otherwise the
                    // result is Fluctuation with a setup message.
                    if (File.Exists(outloaction))
                    {
                        var dsSampledData = new FSKEyeData();
                        // Phases are searched only in the first stored message set; if none was
                        // stored, indexing throws, and the catch below logs the error and leaves
                        // results unchanged.
                        QIPhaseControl lastNegPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase);
                        if (lastNegPhase != null)
                        {
                            // Searches for the ID/configuration phase before the negotiation
                            // phase's index, so the CFG packet used is the one that precedes that
                            // negotiation.
                            QIPhaseControl lastReceivedIDCfgPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, lastNegPhase.index);
                            if (lastReceivedIDCfgPhase != null)
                            {
                                // Takes instance 1 of CFG_0x51 from that phase; in PICO mode its
                                // stop time starts the analysis window.
                                QIMsg msgCFG = ObjComm.objhelper.GetExpectedPacketfromPhase(lastReceivedIDCfgPhase, MsgType.CFG_0x51, 1);
                                if (msgCFG != null)
                                {
                                    List<FSKEyeData> lstEyeData = new List<FSKEyeData>();

                                    QISignalLane signalLane = new QISignalLane();
                                    double avgT1 = 0; double fopSDev = 0, fmodSDev = 0;
                                    // PICO mode takes samples from the data stream between the CFG
                                    // packet's stop time and the first negotiation message's start
                                    // time; the other modes read the saved waveform file.
                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.PICOScope)
                                    {
                                        DataStreamService objEyeServ = DataStreamService.getDatastreamerServiceObj();
                                        // First() throws if the negotiation phase holds no
                                        // messages; that exception is caught and logged by the
                                        // outer handler.
                                        objEyeServ.FormatFSKEyeData(msgCFG.dStopTime, lastNegPhase.qIMsgs.First().dStartTime, out dsSampledData);

                                        // An empty or missing sample set cannot be measured, so a
                                        // Fluctuation entry is added and the method returns before
                                        // any limit checks.
                                        if(dsSampledData != null && dsSampledData.Timeperiods.Count >0)
                                        {
                                            signalLane.GetFrequencyModulationDepth(-15, out avgT1, out fopSDev, out fmodSDev, ModuleHelperTPR.scopeModeOfRun, dsSampledData);
                                        }   
                                        else
                                        {
                                            QITestResult testResult4 = new QITestResult("Tester failed to calculate measurements");
                                            testResult4.UpdateTestResult(TestResult.Fluctuation);
                                            testObj.TestResultObject.AddTest(testResult4);
                                            return result;
                                        } 
                                    }
                                    else
                                    {
                                        // Tester reconstruct the complete signal and performs all measurements required by the test
                                        // For each DMA iteration, Tester appends data to signal and calculates parameters using existing functionalities.
                                        signalLane.ReadSignal(outloaction, 45);
                                        // Tester validates all the testcases for computed attributes(param) and update testcase results.
                                        signalLane.UpdateEdgeCrossings(signalLane.m_Signal.HighValue, signalLane.m_Signal.LowValue, 0, signalLane.m_Signal.DataChunkBuffer.Length);
                                        // Edge crossings are computed over the whole loaded
                                        // buffer, between the signal's high and low values, before
                                        // the modulation depth is measured from them.
                                        signalLane.GetFrequencyModulationDepth(-15, out avgT1, out fopSDev, out fmodSDev, ModuleHelperTPR.scopeModeOfRun);
                                    }

                                    // The measured value is negated before the limit check.
                                    // Example: 45 becomes -45 and passes within [-63.25, -30.25];
                                    // 70 becomes -70 and fails; a raw -45 becomes 45 and fails.
                                    avgT1 = avgT1 * -1;
                                    if (avgT1 >= -63.25 && avgT1 <= -30.25) testResult1.UpdateTestResult(TestResult.PASS);
                                    else testResult1.UpdateTestResult(TestResult.FAIL);
                                    testResult1.UpdateTestDesc("Difference of the average cycle lengths is :" + avgT1.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");


                                    // Inclusive limit: 8.0 passes, 8.01 fails. The same rule holds
                                    // for the f_mod deviation below.
                                    if (fopSDev <= 8) testResult2.UpdateTestResult(TestResult.PASS);
                                    else testResult2.UpdateTestResult(TestResult.FAIL);
                                    // The "#0.0#" format shows one or two decimals: 3.456 prints
                                    // as "3.46" and 3 as "3.0".
                                    testResult2.UpdateTestDesc("standard deviation of f_op is :" + fopSDev.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                    if (fmodSDev <= 8) testResult3.UpdateTestResult(TestResult.PASS);
                                    else testResult3.UpdateTestResult(TestResult.FAIL);
                                    testResult3.UpdateTestDesc("standard deviation of f_mod is :" + fmodSDev.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                    //Add valid testcase results to testcase
                                    testObj.TestResultObject.AddTest(testResult1);
                                    // The PICO check that follows reads the overall result only
                                    // after all three entries have been added here.
                                    testObj.TestResultObject.AddTest(testResult2);
                                    testObj.TestResultObject.AddTest(testResult3);

                                    // In PICO mode a non-passing outcome gets a second measurement
                                    // from full-sample coil data; other modes keep the first
                                    // outcome.
                                    if(ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.PICOScope)
                                    {
                                        if(testCase.TestResultObject.TestResult != TestResult.PASS)
                                        {
                                            // Clears the results before the same three result
                                            // objects are updated and added again, so the retry's
                                            // outcome takes the place of the first attempt.
                                            testObj.TestResultObject.ResetTestResults();
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                            if (qIvalidationhelpers.Count > 0)
                                            {
                                                if(dsSampledData.CoilVoltage.Count>0)
                                                {
                                                    // Raw coil voltage samples are cast to ushort and
                                                    // decoded as 12-bit ADC values before they replace
                                                    // the signal buffer.
                                                    List<double> coilVoltageValues = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, dsSampledData.CoilVoltage.ConvertAll(x => (ushort)x));
                                                
                                                    // Resets the signal object first; the fields below
                                                    // then overwrite its buffer and its limits.
                                                    signalLane.ReadSignal();
                                                    if (coilVoltageValues.Count > 0)
                                                    {
                                                        // High and low are set to the sample maximum and
                                                        // minimum, so the edge crossings below use the full
                                                        // range of the decoded data.
                                                        signalLane.m_Signal.DataChunkBuffer = coilVoltageValues.ToArray();
                                                        signalLane.m_Signal.MaxValue = coilVoltageValues.Max();
                                                        signalLane.m_Signal.MinValue = coilVoltageValues.Min();
                                                        signalLane.m_Signal.HighValue = coilVoltageValues.Max();
                                                        signalLane.m_Signal.LowValue = coilVoltageValues.Min();
                                                        signalLane.m_Signal.RecordLength = coilVoltageValues.Count();
                                                        signalLane.m_Signal.SampleRate = 0.00000024;

                                                        // Edge crossings are recomputed over the new buffer,
                                                        // and the chunk then spans every sample from 0 to
                                                        // Count.
                                                        signalLane.UpdateEdgeCrossings(signalLane.m_Signal.HighValue, signalLane.m_Signal.LowValue, 0, signalLane.m_Signal.DataChunkBuffer.Length);
                                                        signalLane.m_Signal.ChunkStartIndex = 0;
                                                        signalLane.m_Signal.ChunkEndIndex = coilVoltageValues.Count;
                                                    }
                                                    else
                                                    {
                                                        QITestResult testResult4 = new QITestResult("Tester failed to calculate measurements");
                                                        testResult4.UpdateTestResult(TestResult.Fluctuation);
                                                        testObj.TestResultObject.AddTest(testResult4);
                                                        return result;
                                                    }
                                                }
                                                else
                                                {
                                                    QITestResult testResult4 = new QITestResult("Tester failed to calculate measurements");
                                                    testResult4.UpdateTestResult(TestResult.Fluctuation);
                                                    testObj.TestResultObject.AddTest(testResult4);
                                                    return result;
                                                }                                
                                                // FullSampling mode gets no sample argument and
                                                // measures the buffer loaded above. The negation and
                                                // limits that follow match the first pass.
                                                signalLane.GetFrequencyModulationDepth(-15, out avgT1, out fopSDev, out fmodSDev, ModeOfRunningScope.FullSampling);
                                                // Same sign flip as the first pass: a raw 40 becomes
                                                // -40 and passes the range check.
                                                avgT1 = avgT1 * -1;
                                                if (avgT1 >= -63.25 && avgT1 <= -30.25) testResult1.UpdateTestResult(TestResult.PASS);
                                                else testResult1.UpdateTestResult(TestResult.FAIL);
                                                testResult1.UpdateTestDesc("Difference of the average cycle lengths is :" + avgT1.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");


                                                if (fopSDev <= 8) testResult2.UpdateTestResult(TestResult.PASS);
                                                else testResult2.UpdateTestResult(TestResult.FAIL);
                                                testResult2.UpdateTestDesc("standard deviation of f_op is :" + fopSDev.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                if (fmodSDev <= 8) testResult3.UpdateTestResult(TestResult.PASS);
                                                else testResult3.UpdateTestResult(TestResult.FAIL);
                                                testResult3.UpdateTestDesc("standard deviation of f_mod is :" + fmodSDev.ToString("#0.0#") + "ns Limit :[<=8ns]");


                                                //Add valid testcase results to testcase
                                                testObj.TestResultObject.AddTest(testResult1);
                                                testObj.TestResultObject.AddTest(testResult2);
                                                testObj.TestResultObject.AddTest(testResult3);
                                            }
                                            else
                                            {
                                                QITestResult testResult4 = new QITestResult("Tester failed to calculate measurements");
                                                testResult4.UpdateTestResult(TestResult.Fluctuation);
                                                testObj.TestResultObject.AddTest(testResult4);
                                                return result;
                                            }
                                        }
                                        
                                    }
                                }
                                else
                                {// Test should be executed, Tester should have sent/received atleast 1 packets
                                    // A missing CFG packet sets the overall result to Fluctuation
                                    // directly, with no per-measurement entries.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fluctuation);
                                    testObj.TestResultObject.UpdateTestDesc("Tester failed to calculate measurements");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fluctuation);
                                // No ID/configuration phase before negotiation means there is no
                                // CFG packet to anchor the analysis window.
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter ID/CFG phase.");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fluctuation);
                            // No negotiation phase means there is no end point for the sample
                            // window and no phase index to search back from.
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Neg phase.");
                        }
                        
                    }
                    else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        // Reached when no capture file exists; it reports a setup problem instead
                        // of a measurement failure.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fluctuation);
                        testObj.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                    }

                }

            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> " + "ValidateTest()" + e); }
            // Always false, as in ExecuteTestcase; callers read the outcome from the test result
            // object.
            return result;
        }

        /// <summary>
        /// This function will add status messages to wait for.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the wait condition used by ExecuteTestcase: a single element for instance 1
            // of the CFG_0x51 message.
            List<StatusMessageElement> statusMessageElementList = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement0 = new StatusMessageElement(MsgType.CFG_0x51, false, 1, MsgDecodedEnum.TsReceived_1_Override);
            // Status texts shown to the user while waiting; the not-received text asks for a coil
            // adjustment.
            statusMessageElement0.strReceivedExpData = "Tester Sent Configuration Message";
            statusMessageElement0.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMessageElementList.Add(statusMessageElement0);

            // The element list goes in together with the count 1.
            return new StatusMessage(statusMessageElementList, 1);
        }

    }
}
#endregion
