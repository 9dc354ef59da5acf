/*
 * Runs a compliance check of the BSUT's FSK response to the Configuration packet in the
 * Identification and Configuration phase, then grades it from the captured messages and a waveform
 * or log file. ExecuteTestcase drives the tester and stores two things: the message capture,
 * appended to qIvalidationhelpers, and a file path, kept in outloaction. How it gets the file
 * depends on the scope run mode. ValidateTest must run afterward; it hands the first capture to
 * ValidateSubtest2, which adds the response, Tinbetween and power-cycle results. Profiles other
 * than BPPBSUT are marked PASS without running anything.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using System.Windows.Forms;
using LordeLix;
namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// testCase must be assigned before either ExecuteTestcase or ValidateTest runs, because both
    /// dereference it and the constructor leaves it null.
    /// </summary>
    public class TD_5_3_3_5_Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry per capture run. ValidateTest treats an empty list as a
        /// failed capture and grades only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
        /// <summary>
        /// ExecuteTestcase writes this path and ValidateSubtest2 checks it with File.Exists. It
        /// stays empty until a capture branch sets it.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Names the .wfm file the operator is told to save and is passed to SaveSignal, so the
        /// expected file is DirSignalPath plus this name plus .wfm.
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_5_3_3_5_Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC1);
        public TD_5_3_3_5_Test_MP_TX_SYSCTRL_IDCONFIG_ACK_1_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// Nothing runs unless the profile is BPPBSUT and the case is selected. An unselected
        /// BPPBSUT case stores no capture, so ValidateTest later marks it FAIL unless its result is
        /// already PASS.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRtn = false;
            if (QIHelper._dutProfile == DutProfile.BPPBSUT)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // In these two modes the scope is not driven remotely, so the waveform comes
                    // from a log file or a file the operator copies by hand. Every other mode
                    // needs a connected scope.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Runmode_Capture || //Added code to skip Tek Scope for Collecting ACDC file on LIO2.
                        ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Offline)
                    {
                        CoilType coil = CoilType.MP_A5;
                        // For example, a potential power of 5 or exactly 6 keeps MP_A5, while 7 is
                        // above 6 and selects MP_A7.
                        if ((int)CommonHelper.potentialPower > 6)
                            coil = CoilType.MP_A7;

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                        ObjComm.Start_Service(testObj.TestId, null, false, 223);
                        // The Pico trigger is set with MsgType.Configuration before the exchange
                        // starts and set again with MsgType.Unknown once the capture is stored, so
                        // the Configuration setting covers only this run.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration, false, GeneralRequest.All, SpecificRequest.PicoBNCPin1, 0, 0x00);
                        ObjComm.StartTestCase(14, 2, coil, true, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Official, true, true);
                        ObjComm.WaitFor(500,null, false);
                        ObjComm.Pol_UserInteractions(TestAction.Stop, coil, true, false);

                        // Waits on the status list from AddStatusMsgs, with the three-minute delay
                        // as the limit. The updated messages are collected only after this
                        // returns.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coil));
                        //Screen Captures
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Offline)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            // Capture mode cannot fetch the waveform itself. The operator must
                            // save it under exactly this name before pressing OK, or
                            // ValidateSubtest2 finds no file and fails the test.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as "+ shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.All, SpecificRequest.PicoBNCPin1, 0, 0x00);
                        ObjComm.Stop_Service(testObj.TestId, null, false);
                    }
                    else
                    {
                        // With no scope connection nothing runs and no capture is stored, so
                        // ValidateTest later reports the capture as failed.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType coil = CoilType.MP_A5;
                            if ((int)CommonHelper.potentialPower > 6)
                                coil = CoilType.MP_A7;

                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                            ObjComm.Start_Service(testObj.TestId, null, false, 223);
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration, false, GeneralRequest.All, SpecificRequest.PicoBNCPin1, 0, 0x00);
                            ObjComm.StartTestCase(14, 2, coil, true, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.Start, coil, true, true);
                            ObjComm.WaitFor(500, null, false);
                            ObjComm.Pol_UserInteractions(TestAction.Stop, coil, true, false);

                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // A skip flag raised during the wait sets the result to NotTested. The
                            // capture is still stored, but ValidateTest converts the result
                            // instead of grading it.
                            if (CommonHelper.IsSkip_testCase)
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                            }
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coil));
                            //Screen Captures
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                            // SaveSignal is given "1" and shortTestID and writes the saved path
                            // into outloaction. When it returns false, the operator copies the
                            // file by hand and the path is rebuilt with the same name.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Unknown, false, GeneralRequest.All, SpecificRequest.PicoBNCPin1, 0, 0x00);
                            ObjComm.Stop_Service(testObj.TestId, null, false);
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                        }
                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", DEFAULT_PARAMETERS.NONE);
            }
            return bRtn;
        }
        public bool ValidateTest()
        {
            bool bRtn = false;
            // For example, a selected run on a disconnected scope stores nothing, so the count is
            // 0 and any result other than PASS becomes FAIL.
            if (qIvalidationhelpers.Count > 0)
            {


                QITestResult testobj = testCase.TestResultObject;
                if (QIHelper._dutProfile == DutProfile.BPPBSUT)
                {
                    if (testobj.TestResult == TestResult.NotTested)
                        testobj.TestResult = TestResult.TEST_RESULT_NOT_TESTED_NOT_EXECUTED;//test is not blocking
                    else
                    {
                        // Only the first capture is graded. testobj is the same object as
                        // testCase.TestResultObject, so the subtests land there and its result is
                        // then passed back through UpdateTestResult.
                        ValidateSubtest2(testobj, qIvalidationhelpers[0]);
                        testCase.TestResultObject.UpdateTestResult(testobj.TestResult);
                    }
                }
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", DEFAULT_PARAMETERS.NONE);
                }
            }

            return bRtn;
        }
        /// <summary>
        /// Grades one capture with up to three subtests: the FSK response, the gap from the
        /// Configuration packet to that response, and the response length in power cycles read from
        /// the file at outloaction. An exception is only logged; subtests added before it stay in
        /// testobj.
        /// </summary>
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool bRtn = false;
            try
            {
                QITestResult Test1 = new QITestResult("5.3.3.5: Verify Configuration packet", 1);
                QITestResult Test2 = new QITestResult("5.3.3.5: Monitor AC signal for 60mS and Verify Tinbetween", 2);
                QITestResult Test3 = new QITestResult("5.3.3.5: Measure number of power cycles", 3);
                QIMsg idPkt = null;
                QIMsg holdPkt = null;
                QIMsg fskmsg = null;
                // When this phase is not found, only a failed Test1 is added, and no timing or
                // cycle check runs.
                QIPhaseControl IDConfigPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 3);
                if (IDConfigPhase != null)
                {

                    idPkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IDConfigPhase, MsgType.Identification);
                    // holdPkt is the packet of type Configuration. Its stop time starts both the
                    // Tinbetween gap and the FSK search window.
                    holdPkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IDConfigPhase, MsgType.Configuration);
                    fskmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IDConfigPhase, MsgType.FSK_RESPONSE);

                    if (fskmsg != null)
                    {
                        Test1.UpdateTestDesc("BSUT is responded with FSK message", DEFAULT_PARAMETERS.NONE);
                        Test1.UpdateTestResult(TestResult.PASS);
                        CommonHelper.Map_TestResult_Index_Timing(Test1, fskmsg.GlobalPktIndex, fskmsg.dStartTime, fskmsg.dStopTime);
                    }
                    else
                    {
                        Test1.UpdateTestDesc("BSUT is not responding", DEFAULT_PARAMETERS.NONE);
                        Test1.UpdateTestResult(TestResult.FAIL);
                    }
                    Test1.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(Test1);

                    if (fskmsg != null)
                    {
                        double measuredTime = 0;
                         
                        // The gap is in seconds. For example, a stop at 1.228 and a start at 1.235
                        // give 0.007, which is at most 0.010 and passes; 0.012 gives a Warning,
                        // not a FAIL.
                        measuredTime = fskmsg.dStartTime - holdPkt.dStopTime;
                        if(measuredTime<=0.010)
                            Test2.UpdateTestResult(TestResult.PASS);
                        else
                            Test2.UpdateTestResult(TestResult.Warning);
                        Test2.UpdateTestDesc("Measured Tinbetween is " + StaticHelpers.FormatTime(measuredTime, AppFrameWork.Units.MILLI) + " at " + StaticHelpers.FormatTime(holdPkt.dStopTime, AppFrameWork.Units.MILLI), DEFAULT_PARAMETERS.NONE);
                        CommonHelper.Map_TestResult_Index_Timing(Test2, holdPkt.GlobalPktIndex, holdPkt.dStopTime, fskmsg.dStartTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tinbetween ", holdPkt.dStopTime.ToString(), measuredTime.ToString(), Measurement_Unit.Second));
                    }
                    else
                    {
                        Test2.UpdateTestDesc("BSUT is not responding", DEFAULT_PARAMETERS.NONE);
                        Test2.UpdateTestResult(TestResult.FAIL);
                    }
                    testobj.AddTest(Test2);
                    // Without the file, the whole result is marked FAIL and Test3 is never added.
                    if (File.Exists(outloaction)) //capture verification
                    {                        
                        FSKEyeData eyedata = new FSKEyeData();
                                           
                        QISignalLane oQISignalLane = new QISignalLane();
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Offline)
                        {
                            if (qIvalidationhelpers.Count > 0)
                            {
                                // Finds the FSK detection message that follows holdPkt. Without
                                // it, or without eyedata below, a generic measurement failure
                                // replaces Test3 and grading stops.
                                QIMsg fskdata = m_ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelpers[0].qIMsgs, holdPkt, true, MsgDecodedEnum.FSK_DETECTION);
                                if (fskdata != null)
                                {
                                    DataStreamService DataStream = DataStreamService.getDatastreamerServiceObj();
                                    List<FSKEyeData> temp = DataStream.FormatFSKEyeData(holdPkt.dStopTime, fskdata.dStartTime, out eyedata);
                                    if (eyedata != null)
                                    {
                                        List<double> voltage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, eyedata.CoilVoltage.ConvertAll(x => (ushort)(x)));
                                        QISignalLane sig = new QISignalLane();
                                        oQISignalLane.ReadSignal();
                                        sig.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                                        // The signal is built from time periods rather than
                                        // voltages. Each period is one sample, the record length
                                        // is the period count, and edge crossings span the largest
                                        // to smallest period across the whole record before
                                        // decoding at a sample rate of 256.
                                        sig.m_Signal.DataChunkBuffer = eyedata.Timeperiods.ToArray();
                                        sig.m_Signal.MaxValue = eyedata.MaxTimeperiod;
                                        sig.m_Signal.MinValue = eyedata.MinTimeperiod; ;
                                        sig.m_Signal.RecordLength = eyedata.Timeperiods.Count;
                                        sig.UpdateEdgeCrossings(sig.m_Signal.MaxValue, sig.m_Signal.MinValue, 0, sig.m_Signal.RecordLength);
                                        sig.m_Signal.ChunkStartIndex = 0;
                                        sig.m_Signal.ChunkEndIndex = eyedata.Timeperiods.Count;
                                        int samplerate = 256;
                                        EyeSignalDataFSK eye = new EyeSignalDataFSK(sig, samplerate);

                                        Int32 cycles = -1;
                                        if (eye.BitList?.Count > 0)
                                        {
                                            // For example, indices 1044 and 1300 give 256 cycles,
                                            // inside the inclusive 253 to 259 window, so Test3
                                            // passes. A count of 252 or 260 gives a Warning. A
                                            // null or empty BitList fails Test3.
                                            cycles = (Int32)(eye.BitList[0].StopBitIndex - eye.BitList[0].StartBitIndex);  // Assuming only 1 element in the List logically.
                                            if (cycles >= 253 && cycles <= 259)
                                                Test3.UpdateTestResult(TestResult.PASS);
                                            else
                                                Test3.UpdateTestResult(TestResult.Warning);
                                            Test3.UpdateTestDesc("BSUT responds with an Acknowledge Response,where both frequencies are maintained for " + cycles.ToString() + "cycles, Limit[253 to 259 cycles]", DEFAULT_PARAMETERS.NONE);
                                        }
                                        else
                                        {
                                            Test3.UpdateTestResult(TestResult.FAIL);
                                            Test3.UpdateTestDesc("Tester unable to measure the Power cycles", DEFAULT_PARAMETERS.NONE);
                                        }
                                        testobj.AddTest(Test3);
                                    }
                                    else
                                    {
                                        QITestResult Test4 = new QITestResult("Tester failed to calculate measurements", 0);

                                        Test4.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.AddTest(Test4);
                                        return bRtn;
                                    }
                                }
                                else
                                {
                                    QITestResult Test4 = new QITestResult("Tester failed to calculate measurements", 0);

                                    Test4.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.AddTest(Test4);
                                    return bRtn;
                                }


                            }
                            else
                            {
                                Test3.UpdateTestResult(TestResult.FAIL);
                                Test3.UpdateTestDesc("Tester unable to measure the frequencies", DEFAULT_PARAMETERS.NONE);
                                testobj.AddTest(Test3);
                            }
                        }
                        else
                        {   
                            // Reads the saved waveform and computes edge crossings between its
                            // high and low values across the full buffer. The periods and
                            // operating frequency taken from those crossings feed the cycle count.
                            oQISignalLane.ReadSignal(outloaction, 45);
                            oQISignalLane.UpdateEdgeCrossings(oQISignalLane.m_Signal.HighValue ,oQISignalLane.m_Signal.LowValue, 0, oQISignalLane.m_Signal.DataChunkBuffer.Length);
                            List<PowerCycleTimeperiod> timeperiodlist = oQISignalLane.GetTimePeriods();
                            double cycles = oQISignalLane.GetCyclesPerBitCount(oQISignalLane.GetTimePeriods(), oQISignalLane.GetoperatingFreq(timeperiodlist), true, 0);
                            // A count of -1 means the cycles could not be measured and fails
                            // Test3. Otherwise the same inclusive window applies, so 259.0 passes
                            // and 259.5 gets a Warning.
                            if (cycles != -1)
                            {
                                if (cycles >= 253 && cycles <= 259)
                                    Test3.UpdateTestResult(TestResult.PASS);
                                else
                                    Test3.UpdateTestResult(TestResult.Warning);
                                Test3.UpdateTestDesc("BSUT responds with an Acknowledge Response,where both frequencies are maintained for " + cycles.ToString() + "cycles, Limit[253 to 259 cycles]", DEFAULT_PARAMETERS.NONE);
                            }
                            else
                            {
                                Test3.UpdateTestResult(TestResult.FAIL);
                                Test3.UpdateTestDesc("Tester unable to measure the frequencies", DEFAULT_PARAMETERS.NONE);
                            }                                  
                            testobj.AddTest(Test3);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                    }
                }
                else
                {
                    Test1.UpdateTestResult(TestResult.FAIL);
                    Test1.UpdateTestDesc("BSUT could not enter Identification and configuration phase with response, verify setup and re-run", DEFAULT_PARAMETERS.NONE);
                    testobj.AddTest(Test1);
                }
            }
            catch (Exception ex)
            {
                // The result is not changed here; the exception goes only to the debug log, with
                // the test id and the method name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_ERR, testCase.TestId + "-> ValidateSubtest2()" + ex?.ToString());
            }
            return bRtn;
        }
        /// <summary>
        /// Builds the status list given to waitforvalidMsgs in both capture branches. Its single
        /// Configuration element carries the text shown once the tester has sent that message and
        /// the text asking the operator to adjust the coil until then.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsStatus = new List<StatusMessageElement>();
            //0
            StatusMessageElement msg = new StatusMessageElement(MsgType.Configuration, false, 1);
            msg.strReceivedExpData = "Tester sent Configuration message.";
            msg.strNotreceivedExpData = "Tester yet to send Configuration message, please adjust the coil !";
            MsgsStatus.Add(msg);
            return new StatusMessage(MsgsStatus, 4);
        }
    }
}
