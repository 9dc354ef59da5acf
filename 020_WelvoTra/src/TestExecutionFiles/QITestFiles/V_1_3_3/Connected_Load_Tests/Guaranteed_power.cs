/*
 * Runs the guaranteed-power connected-load test and judges it from power transfer timing and
 * estimated transmitted power. ExecuteTestcase sets the tester's PRx parameters, starts the
 * Connected_Load section, and waits up to ten minutes for a Control Error packet. It then resets
 * the first parameter and stores the captured messages as one validation helper. ValidateTest
 * reads that helper and calls ValidateSubtest_Dma2rms, which checks how long the PRx stayed in
 * power transfer and looks through RMS-extracted PEST values for one above 7.5 W, recording a
 * milliwatt measurement. ValidateSubtest runs the same checks from logged messages and exports
 * QualA values to CSV, and generateDMAdata dumps coil and rectifier samples for a time window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using CalibLibrary;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// This file contains the implementation of TestCase PRX/L.GPWR.BPP.1.3
    /// </summary>
    public class Guaranteed_power : TCExecutionAbstract
    {
        /// <summary>
        /// Only the power transfer phase check is enabled for this test.
        /// </summary>
        public Guaranteed_power()
        {
            //Set Test Specific Phase Checks
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool bretval = false;

            // Start Service - send 223 debug packet
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            //EXECUTING TEST CASE
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The tester parameters are set to (0,0,0) for the run, and the first argument is
                // set back to 1 once the wait ends.
                ObjComm.objTester.ObjTesterAPI.PrxParametersConfig(0, 0, 0);

                // Subtest 1 of the Connected_Load section is started with the value 0x2.
                ObjComm.startTestCase_V201(SectionID_V201.Connected_Load, 0x2, 1, CoilType.PCTLTest);

                //Wait till all expected messages are received!
                StatusMessage statusMsg = AddStatusMsgs();
                // The wait ends once the single Control Error element built by AddStatusMsgs is
                // seen, or after the ten-minute delay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, statusMsg);

                ObjComm.objTester.ObjTesterAPI.PrxParametersConfig(1, 0, 0);

                // Exactly one helper is added per run, which is why ValidateTest reads only index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MAX_COIL, testCase.TestResultObject.TestCoilType));
            }

            // The service is stopped whether or not the case was selected.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bretval;
        }

        public override bool ValidateTest()
        {
            bool bretval = false;

            try
            {
                // An empty list means the case was not selected or nothing was captured, and both
                // cases are reported as FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    //Validate Test
                    bretval = ValidateSubtest_Dma2rms(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Once the subtests are added, the object's own TestResult is fed back through
                    // UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bretval;
        }

        /// <summary>
        /// This method validates subtest based on the Estimated Transmitted Power values logged in Power Transfer Phase
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bretval = false;

            // Both sub-results are named from the spec test id and numbered 1 and 2; number 2 is
            // only reached when a power transfer phase exists.
            QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", 1);
            QITestResult testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Estimated Transmitted Power values", 2);
            try
            {
                // A null phase skips both checks and adds only a failing subtest 1.
                QIPhaseControl PtPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase);
                if (PtPhase != null)
                {
                    #region Validate If PRx stays in Power Transfer Phase for atleast 2mins
                    // The span runs from the start time of the first message to the stop time of
                    // the last, and 120 matches the two-minute text. For example, a start of 10.0
                    // and a stop of 140.5 give 130.5 and PassWithNote; exactly 120 fails.
                    if (PtPhase.qIMsgs.Last().dStopTime - PtPhase.qIMsgs.First().dStartTime > 120)
                    {
                        testResult1.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 2mins");
                        testResult1.UpdateTestResult(TestResult.PassWithNote);
                    }
                    else
                    {
                        testResult1.UpdateTestDesc("PRx failed to stay in Power Transfer Phase for atleast 2mins");
                        testResult1.UpdateTestResult(TestResult.FAIL);
                    }
                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(testResult1, PtPhase.qIMsgs.First().dStartTime, PtPhase.qIMsgs.Last().dStopTime);
                    testobj.AddTest(testResult1);
                    #endregion

                    #region Check if atleast one Estimated TxPower value is more than 7.5W
                    // An empty list means no estimated power values were found in this phase,
                    // which fails subtest 2.
                    List<AssersionMsg> lstETPV = ObjComm.objhelper.getETPVFromPhase(QiPktData, PtPhase);
                    if (lstETPV.Count > 0)
                    {
                        // The first value strictly above 7.5 wins, so exactly 7.5 does not pass;
                        // its packet index and times are mapped onto the result.
                        AssersionMsg ett = lstETPV.Find(x => x.EstimatedPowerTxVal > 7.5);
                        if (ett != null)
                        {
                            testResult2.UpdateTestDesc("TPT logged Estimated Transmitted Power value > 7.5");
                            ObjComm.objhelper.UpdateTestResultswithMapping(testResult2, ett.GlobalPktIndex, ett.dStartTime, ett.dStopTime);
                            testResult2.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            // 7500 mW is the same 7.5 W threshold, so values at or below it end as
                            // PassWithNote rather than FAIL.
                            testResult2.UpdateTestDesc("All logged Estimated Transmitted Power values are below 7500mW");
                            testResult2.UpdateTestResult(TestResult.PassWithNote);
                        }
                        testobj.AddTest(testResult2);
                    }
                    else
                    {
                        testResult2.UpdateTestDesc("TPT unable to log Estimated Transmitted Power values");
                        testResult2.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(testResult2);
                    }
                    #endregion
                }
                else
                {
                    testResult1.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                    testResult1.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(testResult1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // This runs in finally, so the QualA export happens even when validation threw. It
                // draws on all QualA messages in the helper, not only those in the power transfer
                // phase.
                List<AssersionMsg> lstQualA = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.QualA);
                if (lstQualA.Count > 0)
                {
                    // The file goes under DirTempreport\ReferenceData, named with the test short
                    // name; StreamWriter replaces an existing file, and a write error is only
                    // logged.
                    string strfile = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + @"_TestResult.csv";
                    try
                    {
                        //Extract Estimated Transmitted Power Value
                        using (StreamWriter writer = new StreamWriter(strfile))
                        {
                            writer.WriteLine("Estimated Transmitted Power Value");
                            foreach (AssersionMsg msg in lstQualA)
                            {
                                string strData = string.Format("{0}", msg.EstimatedPowerTxVal);
                                writer.WriteLine(strData);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine_BPP_201 -> Estimated Transmitted Power Value Generation" + ex);
                    }
                }
            }
            return bretval;
        }

        /// <summary>
        /// This method validates subtest based on RMS data
        /// </summary>
        public bool ValidateSubtest_Dma2rms(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bretval = false;

            QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Estimated Transmitted Power values", 2);
            try
            {

                QIPhaseControl PtPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase);
                if (PtPhase != null)
                {
                    // The RMS data is extracted with false into a CSV at this path, beside the one
                    // ValidateSubtest writes.
                    string strpath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_Rms_TestResult.csv";
                    List<DMA2RMSInfo> _DMA2RMSInfo = FWAppObj.FWHost.RTDataManager.DMARMSDataExtraction(false, strpath);

                    #region Validate If PRx stays in Power Transfer Phase for atleast 2mins

                    // This is declared outside the block so the below-threshold branch can reuse
                    // it for time mapping. When no Configuration packet is found it stays null,
                    // and that later mapping call throws into its own try/catch.
                    QIMsg currPRx8 = null;
                    {
                        // The search is for the identification and configuration phase before the
                        // chosen power transfer phase, counted back from PtPhase.index.
                        QIPhaseControl ConfigPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PtPhase.index);
                        if (ConfigPhase != null)
                        {
                            currPRx8 = ConfigPhase.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                            if (currPRx8 != null)
                            {
                                // Timing starts at the Configuration packet's stop time rather
                                // than at the first power transfer message. For example, a config
                                // stop of 5.0 and a last stop of 130.0 give 125, which is over 120
                                // and passes with a note.
                                if (PtPhase.qIMsgs.Last().dStopTime - currPRx8.dStopTime > 120)
                                {
                                    testResult1.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 2mins");
                                    testResult1.UpdateTestResult(TestResult.PassWithNote);
                                }
                                else
                                {
                                    testResult1.UpdateTestDesc("PRx failed to stay in Power Transfer Phase for atleast 2mins");
                                    testResult1.UpdateTestResult(TestResult.FAIL);
                                }
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testResult1, currPRx8.dStopTime, PtPhase.qIMsgs.Last().dStopTime);
                            }
                            else
                            {
                                testResult1.UpdateTestDesc("TPT unable to log Configuration packet");
                                testResult1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            testResult1.UpdateTestDesc("PRx unable to enter Configuration phase");
                            testResult1.UpdateTestResult(TestResult.FAIL);
                        }
                        // Subtest 1 is always added here, whichever of the three outcomes set it.
                        testobj.AddTest(testResult1);
                    }
                    #endregion

                    #region Check if atleast one Estimated TxPower value is more than 7.5W

                    // At least one PEST value must be zero or above; a list of only negative
                    // values is treated like an empty one and fails.
                    if (_DMA2RMSInfo.Count > 0 && _DMA2RMSInfo.Any(x => x.PEST >= 0))
                    {
                        // The first sample strictly above 7.5 W is used, and the measurement
                        // stores it in milliwatts, so 8.2 W is recorded as 8200.
                        DMA2RMSInfo ett = _DMA2RMSInfo.Find(x => x.PEST > 7.5);
                        double measTime = 0;
                        double measValue = 0;

                        if (ett != null)
                        {
                            measTime = ett.TimeStamp;
                            measValue = ett.PEST * 1000;
                            testResult2.UpdateTestDesc("TPT logged Estimated Transmitted Power Value > 7.5W");
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(testResult2, ett.TimeStamp, ett.stopTimeStamp);
                            testResult2.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            testResult2.UpdateTestDesc("All logged Estimated Transmitted Power values are below 7500mW");

                            #region Verify max and min Estimated Power Transmited value
                            // Each one-element list flattens back to the PEST values, so this is
                            // the plain maximum. The Find that follows uses exact equality on that
                            // same value, so it returns the first sample holding it.
                            double maxVal = _DMA2RMSInfo.SelectMany(obj => new List<double> { obj.PEST }).Max();
                            DMA2RMSInfo maxObj = _DMA2RMSInfo.Find(x => x.PEST == maxVal);
                            testResult2.UpdateTestDesc(string.Format("Max Estimated Transmitted Power Value is {0} W", maxVal));

                            // The minimum is only written to the description and is not part of
                            // the measurement.
                            double minVal = _DMA2RMSInfo.SelectMany(obj => new List<double> { obj.PEST }).Min();
                            testResult2.UpdateTestDesc(string.Format("Min Estimated Transmitted Power Value is {0} W", minVal));
                            #endregion

                            // Below the threshold the measurement reports the maximum instead, so
                            // 6.9 W is recorded as 6900 at that sample's timestamp.
                            measTime = maxObj.TimeStamp;
                            measValue = maxVal * 1000;
                            try
                            {
                                // Here the mapping spans the Configuration packet's stop time to
                                // the end of power transfer rather than the sample's own times.
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testResult2, currPRx8.dStopTime, PtPhase.qIMsgs.Last().dStopTime);
                            }
                            catch (Exception exMap)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} 621 MAP {1}", MethodBase.GetCurrentMethod().Name, exMap));
                            }
                            testResult2.UpdateTestResult(TestResult.PassWithNote);
                        }

                        //measure
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.measurementtype_PRx_GPWR, measTime, measValue, Measurement_Unit.Watt, Measurement_Unit_Prefix.Milli));
                        // Both branches add the measurement just above before this subtest. The
                        // Milli prefix matches the ×1000 scaling of measValue.
                        testobj.AddTest(testResult2);
                    }
                    else
                    {
                        testResult2.UpdateTestDesc("TPT unable to log Estimated Transmitted Power values");
                        testResult2.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(testResult2);
                    }
                    #endregion
                }
                else
                {
                    // Without a power transfer phase, the RMS data is never extracted and only
                    // subtest 1 is added.
                    testResult1.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                    testResult1.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(testResult1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bretval;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> SME_LST = new List<StatusMessageElement>();

            // The two strings below are the texts shown while the wait is pending and once the
            // packet has arrived.
            StatusMessageElement SME = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ConstantPowerInterruption);
            SME.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            SME.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            SME_LST.Add(SME);

            // The count of 1 matches the single element in the list.
            return new StatusMessage(SME_LST, 1);
        }

        /// <summary>
        /// Writes the RP8 info and the coil / rectifier channel data captured between the given times
        /// </summary>
        public void generateDMAdata(QIMsg currRP8, double startTime, double stopTime, int iterator)
        {
            // The RP8_<iterator> folder is not created here, so it must already exist for any of
            // the files to open.
            string strDir = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" + string.Format("RP8_{0}", iterator);

            // This write is not inside a try, so an I/O error here leaves the method before any
            // channel file is written.
            using (StreamWriter writer = new StreamWriter(strDir + @"\RP8_Info.txt"))
            {
                // Only the first decoded element of the message is written, so the message must
                // have at least one element.
                writer.WriteLine(string.Format("RP8 = {0} at {1}", currRP8.iMsgElements[0].DecodedVal, currRP8.dStartTime));
            }

            //Coil voltage
            try
            {
                // Channel 0 of the coil store is written as rows of chunk time, ticks per sample,
                // raw value and decoded value, with no header.
                using (StreamWriter writer = new StreamWriter(strDir + @"\Vrms.csv"))
                {
                    foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                    {
                        // Chunks that lack the channel are skipped rather than treated as errors.
                        if (!chunk.ChannelInfo.ContainsKey(0))
                            continue;

                        double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                        int iTicks = chunk.TicksPerSample;
                        // The window is inclusive at both ends and is tested once per chunk, so
                        // every sample of a chunk shares the chunk's time.
                        if (dTime < startTime || dTime > stopTime)
                            continue;

                        foreach (var sample in chunk.ChannelInfo[0].Data)
                        {
                            int iRaw = sample;
                            double dValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, iRaw);
                            writer.WriteLine(string.Format("{0},{1},{2},{3}", dTime, iTicks, iRaw, dValue));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            //Coil current
            try
            {
                // Channel 1 of the coil store uses the same row layout as the voltage file,
                // decoded with index 1.
                using (StreamWriter writer = new StreamWriter(strDir + @"\Irms.csv"))
                {
                    foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                    {
                        if (!chunk.ChannelInfo.ContainsKey(1))
                            continue;

                        double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                        int iTicks = chunk.TicksPerSample;
                        if (dTime < startTime || dTime > stopTime)
                            continue;

                        foreach (var sample in chunk.ChannelInfo[1].Data)
                        {
                            int iRaw = sample;
                            double dValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(1, iRaw);
                            writer.WriteLine(string.Format("{0},{1},{2},{3}", dTime, iTicks, iRaw, dValue));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            //Actual and loss current
            try
            {
                // This is the only channel file with a header row.
                using (StreamWriter writer = new StreamWriter(strDir + @"\IActual_Loss.csv"))
                {
                    writer.WriteLine("Timestamp,Ticks,RawData,IAct,Iloss");
                    foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                    {
                        if (!chunk.ChannelInfo.ContainsKey(1))
                            continue;

                        double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                        int iTicks = chunk.TicksPerSample;
                        if (dTime < startTime || dTime > stopTime)
                            continue;

                        foreach (var sample in chunk.ChannelInfo[1].Data)
                        {
                            int iRaw = sample;
                            // The raw channel 1 value is decoded with index 20. That result is
                            // then decoded with index 19 after scaling by 1000 and truncating to
                            // an int, so 1.2345 becomes 1234.
                            double dIAct = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(20, iRaw);
                            double dILoss = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(19, (int)(dIAct * 1000));
                            writer.WriteLine(string.Format("{0},{1},{2},{3},{4}", dTime, iTicks, iRaw, dIAct, dILoss));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            //Rectifier voltage
            try
            {
                // The rectifier store is read here instead of the coil store, taking channel 2
                // with decode index 2.
                using (StreamWriter writer = new StreamWriter(strDir + @"\Vdc.csv"))
                {
                    foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Rect)
                    {
                        if (!chunk.ChannelInfo.ContainsKey(2))
                            continue;

                        double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                        int iTicks = chunk.TicksPerSample;
                        if (dTime < startTime || dTime > stopTime)
                            continue;

                        foreach (var sample in chunk.ChannelInfo[2].Data)
                        {
                            int iRaw = sample;
                            double dValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(2, iRaw);
                            writer.WriteLine(string.Format("{0},{1},{2},{3}", dTime, iTicks, iRaw, dValue));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            //Rectifier current
            try
            {
                // Channel 3 of the rectifier store uses decode index 3. As with each block, an
                // exception abandons only this file.
                using (StreamWriter writer = new StreamWriter(strDir + @"\Idc.csv"))
                {
                    foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Rect)
                    {
                        if (!chunk.ChannelInfo.ContainsKey(3))
                            continue;

                        double dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                        int iTicks = chunk.TicksPerSample;
                        if (dTime < startTime || dTime > stopTime)
                            continue;

                        foreach (var sample in chunk.ChannelInfo[3].Data)
                        {
                            int iRaw = sample;
                            double dValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(3, iRaw);
                            writer.WriteLine(string.Format("{0},{1},{2},{3}", dTime, iTicks, iRaw, dValue));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The unused framework hooks below do nothing, or report success without checking. The
        /// real subtest checks run through ValidateTest.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
