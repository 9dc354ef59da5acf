/*
 * Runs one guaranteed-power test against a power receiver and grades what was captured. The
 * constructor fetches the tester communication object and sets a static power-transfer phase check
 * flag. ExecuteTestcase starts the service, runs the manufacturer-section test, waits for status
 * messages and stores the captured messages in the validation helper list. ValidateTest must
 * follow on the same instance, because it reads that list's first entry and hands it to
 * ValidateSubtest_Dma2rms, which grades time spent in power transfer and estimated transmitted
 * power against 7.5. ValidateSubtest grades the same from decoded packets, and generateDMAdata
 * dumps channel samples to CSV files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection;
using System.IO;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConnectedLoad
{
    /// <summary>
    /// State passes from ExecuteTestcase to ValidateTest only through qIvalidationhelpers, so both
    /// must run on one instance in that order.
    /// </summary>
    public class TD_6_2_1_Guaranteed_power : iTestCase
    {

        #region Declarations
        /// <summary>
        /// Tester communication object set in the constructor; every tester, helper and messaging
        /// call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase, which reads testCase.TestId with no null check,
        /// so a null here throws out of ExecuteTestcase.
        /// </summary>
        private TestCaseDetails testObj = null;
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

        /// <summary>
        /// Gets one entry per ExecuteTestcase run with the test selected; ValidateTest reads only
        /// index 0, so a second run on the same instance appends without replacing the first
        /// capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }




        #endregion

        #region Constructor

        /// <summary>
        /// The static pTPhaseCheck flag is set to true here and never reset in this class, so it
        /// stays on for any later code that reads it.
        /// </summary>
        public TD_6_2_1_Guaranteed_power()
        {

            // The false argument is passed as is to the factory that supplies the shared
            // communication object.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;

        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Returns false on every path; the outcome reaches ValidateTest through the validation
        /// list, not through this value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Stop_Service below is reached whether or not the test is selected, as long as
            // nothing in between throws.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected nothing is added to the list, so ValidateTest takes
            // its empty-list branch and reports FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This call, with first argument 0, runs before the test; the matching call with 1
                // after the wait is the one marked as disabling pass-through.
                ObjComm.objTester.ObjTesterAPI.PrxParametersConfig(0, 0,0);
                //Guaranteed power functionality
                ObjComm.startTestCase_V201(SectionID_V201.MANUFACTURERSECTION, 2, 1, CoilType.A11_Upto);
                // Blocks on the wait with a ten-minute delay value; the status list from
                // AddStatusMsgs names a single control error packet and the texts to show before
                // and after it arrives.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Disable Pass through functionality
                ObjComm.objTester.ObjTesterAPI.PrxParametersConfig(1, 0, 0);
                // The snapshot is taken after the wait and the pass-through call, so it holds
                // everything logged during the wait, tagged with the power transfer subtest and
                // the coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.Power_transfer_phase, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return flag;

        }

        /// <summary>
        /// Returns false on every path; the verdict is written into testCase.TestResultObject
        /// instead.
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;

            try
            {
                // An empty list means ExecuteTestcase captured nothing, either because the test
                // was unselected or because it was never called.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest_Dma2rms(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // After the subtests are added through AddTest, the object's own current
                    // TestResult is passed back to UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and swallowed, so the result object
                // keeps whatever state it reached before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return flag;

        }

        #endregion

        #region Validation Methods

        /// <summary>
        /// Grades from decoded packets: result 1 checks time spent in power transfer, result 2
        /// checks the estimated power values, and each is added to testobj only in the branch that
        /// sets it.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            QITestResult result = new QITestResult("TD_6_2_1 : Verify Power Transfer Phase", 1);
            QITestResult result1 = new QITestResult("TD_6_2_1 : Validate Estimated Transmitted Power values", 2);

            try
            {
                // 0. Check for the presence of Power Transfer Phase Packets
                QIPhaseControl ptPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.Msg, false);
                if (ptPhase != null)
                {
                    //1. Expected to stay in the power transfer phase for at least 2 mins to ensure stable power delivery
                    bool flagstayinpt = false;
                    // Duration is the last packet's stop time minus the first packet's start time,
                    // with a strict limit: first start 10.0 and last stop 131.5 give 121.5 and
                    // PASS, while exactly 120 fails.
                    if (ptPhase.qIMsgs.Last().dStopTime - ptPhase.qIMsgs.First().dStartTime > 120)
                    {
                        result.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 2mins", -1);
                        result.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        result.UpdateTestDesc("PRx failed to stay in Power Transfer Phase for atleast 2mins", -1);
                        result.UpdateTestResult(TestResult.FAIL);
                    }
                    // Update test result with time mapping
                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(result, ptPhase.qIMsgs.First().dStartTime, ptPhase.qIMsgs.Last().dStopTime, "");
                    // Result 1 is added before the power check, so it is recorded even if the
                    // lookup below throws.
                    testobj.AddTest(result, true);

                  // 2.Validate Estimated Transmitted Power values lessthan 7.5W
                    List<AssersionMsg> tfv = ObjComm.objhelper.getETPVFromPhase(QiPktData, ptPhase);
                    if (tfv.Count > 0)
                    {
                        // Find returns only the first packet above 7.5, so a value of exactly 7.5
                        // passes, and the result is marked Error rather than FAIL.
                        AssersionMsg msg = tfv.Find(x => x.EstimatedPowerTxVal > 7.5);
                        if (msg != null)
                        {
                            result1.UpdateTestDesc("TPT logged Estimated Transmitted Power value > 7.5", -1);
                            // The mapping points the report at that packet's global index and time
                            // span.
                            ObjComm.objhelper.UpdateTestResultswithMapping(result1, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, "");
                            result1.UpdateTestResult(TestResult.Error);
                        }
                        else
                        {
                            result1.UpdateTestDesc("All logged Estimated Transmitted Power values are below 7500mW", -1);
                            result1.UpdateTestResult(TestResult.PASS);
                        }
                        testobj.AddTest(result1, true);
                    }
                    else
                    {
                        // An empty list means no estimated power value could be taken from the
                        // phase, which counts as FAIL.
                        result1.UpdateTestDesc("TPT unable to log Estimated Transmitted Power values", -1);
                        result1.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(result1, true);
                    }
                }
                else
                {
                    result.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets", -1);
                    result.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(result, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // Runs even after an exception above, and gathers every Msg packet in the whole
                // capture, not only those in the power transfer phase.
                var MSGs = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.Msg);
                if (MSGs.Count > 0)
                {
                    //Create a CSV Report with decoded ETPV Values
                    String resFile = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\"+EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum)+"_TestResult.csv";
                    try
                    {
                        // StreamWriter with a path replaces an existing file and does not create
                        // folders; a missing folder throws and is logged by the catch below.
                        using (StreamWriter sw = new StreamWriter(resFile))
                        {
                            // One header line, then one estimated power value per packet in
                            // capture order.
                            sw.WriteLine("Estimated Transmitted Power Value");

                            String strline = "";

                            foreach (var MSG in MSGs)
                            {
                                strline = String.Format("{0}", MSG.EstimatedPowerTxVal);
                                sw.WriteLine(strline);
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngine_BPP_201 -> Estimated Transmitted Power Value Generation" + ex);
                    }


                }
            }

            return flag;
        }

        /// <summary>
        /// Grades from RMS data: duration is measured from the ReceivedPower packet of the
        /// preceding configuration phase, and power comes from PEST values in the extracted
        /// samples.
        /// </summary>
        public bool ValidateSubtest_Dma2rms(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            QITestResult result = new QITestResult("TD_6_2_1 : Verify Power Transfer Phase", 1);
            QITestResult result1 = new QITestResult("TD_6_2_1 : Validate Estimated Transmitted Power values", 2);

            try
            {
                // 0. Check for the presence of Power Transfer Phase Packets
                QIPhaseControl ptPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.Msg, false);
                if (ptPhase != null)
                {
                    //1. Validate if PRx entered and stayed in the Power transfer phase for at least 2 mins to ensure stable power delivery
                    bool flagstayinpt = false;
                    // This path and false go to DMARMSDataExtraction, whose returned samples
                    // provide the PEST values checked below.
                    string datacsvFile = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\"+EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) +"_Rms_TestResult.csv";
                    //V-RMS and I-RMS for Power calculation
                    List<DMA2RMSInfo> datavalsetObj = FWAppObj.FWHost.RTDataManager.DMARMSDataExtraction(false,datacsvFile);
                    QIMsg RP8 = null;
                    // Searches backward from the power transfer phase's index for the
                    // identification and configuration phase.
                    QIPhaseControl configPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, ptPhase.index);
                    if (configPhase != null)
                    {
                        // Takes the first ReceivedPower packet; RP8 stays null if the phase or the
                        // packet is missing.
                        RP8 = configPhase.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPower );
                        if (RP8 != null)
                        {
                            // Measured from the end of RP8 to the end of the power transfer phase,
                            // with a strict limit: RP8 stop 5.0 and last stop 130.0 give 125 and
                            // PASS.
                            if (ptPhase.qIMsgs.Last().dStopTime - RP8.dStopTime > 120)
                            {
                                result.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 2mins", -1);
                                result.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                result.UpdateTestDesc("PRx failed to stay in Power Transfer Phase for atleast 2mins", -1);
                                result.UpdateTestResult(TestResult.FAIL);
                            }
                            // Update test result with time mapping
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(result,RP8.dStopTime, ptPhase.qIMsgs.Last().dStopTime, "");
                        }
                        else
                        {
                            result.UpdateTestDesc("TPT unable to log Configuration packet", -1);
                            result.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        result.UpdateTestDesc("PRx unable to enter Configuration phase", -1);
                        result.UpdateTestResult(TestResult.FAIL);
                    }
                    // Result 1 is added in every branch above, FAIL included.
                    testobj.AddTest(result, true);

                    // 2.Validate Estimated Transmitted Power values lessthan 7.5W
                    if (datavalsetObj.Count > 0 && datavalsetObj.Any(x => x.PEST >= 0))
                    {
                        // The first sample above 7.5 sets Error and maps its timestamps, so
                        // exactly 7.5 passes.
                        DMA2RMSInfo msg = datavalsetObj.Find(x => x.PEST > 7.5);
                        if (msg != null)
                        {
                            result1.UpdateTestDesc("TPT logged Estimated Transmitted Power Value > 7.5W", -1);
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(result1, msg.TimeStamp, msg.stopTimeStamp, "");
                            result1.UpdateTestResult(TestResult.Error);
                        }
                        else
                        {
                            result1.UpdateTestDesc("All logged Estimated Transmitted Power values are below 7500mW", -1);
                            var pest = datavalsetObj.SelectMany(obj => new List<double> { obj.PEST }).ToList();
                            // Max and Min cover all samples, including any negative PEST values.
                            var pestmaxVal = datavalsetObj.SelectMany(obj => new List<double> { obj.PEST }).Max();
                            var Maxobj = datavalsetObj.Find(x => x.PEST == pestmaxVal);
                            result1.UpdateTestDesc(string.Format("Max Estimated Transmitted Power Value is {0} W", pestmaxVal), -1);

                            var pestminVal = datavalsetObj.SelectMany(obj => new List<double> { obj.PEST }).Min();
                            var Minobj = datavalsetObj.Find(x => x.PEST == pestminVal);
                            result1.UpdateTestDesc(string.Format("Min Estimated Transmitted Power Value is {0} W", pestminVal), -1);
                            // RP8 is null when the configuration phase or its packet was not
                            // found; the mapping call then throws, the inner catch logs it, and
                            // PASS is still set below.
                            try
                            {
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(result1, RP8.dStopTime, ptPhase.qIMsgs.Last().dStopTime, "");
                            }
                            catch (Exception ex)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} 621 MAP {1}", MethodBase.GetCurrentMethod().Name, ex));
                            }

                            result1.UpdateTestResult(TestResult.PASS);
                        }

                        testobj.AddTest(result1, true);
                    }
                    else
                    {
                        result1.UpdateTestDesc("TPT unable to log Estimated Transmitted Power values", -1);
                        result1.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(result1, true);
                    }
                }
                else
                {
                    result.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets", -1);
                    result.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(result, true);
                }
            }
            catch (Exception ex)
            {
                // Logs and swallows, so results already added to testobj stay and any result not
                // yet added is lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                bool flagitr = false;
            }

            return flag;

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a one-element status list whose two strings are the texts shown once a control
        /// error packet is logged and while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstmsgtoDisplay = new List<StatusMessageElement>();
            StatusMessageElement msgtoDisplay3 = new StatusMessageElement(MsgType.Msg, false, 1, MsgDecodedEnum.ControlError, null) { strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase", strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!" };
            lstmsgtoDisplay.Add(msgtoDisplay3);
            StatusMessage msgf = new StatusMessage(lstmsgtoDisplay, 1);
            return msgf;
        }


        //calculate IRMS and VRMS for time stamp in PT phase
        public void generateDMAdata(QIMsg currRP8, double startTime, double stopTime, int iterator)
        {
            //storing parameters
            double curTimeinSec = 0;
            // These two hold the latest chunk's time and ticks per sample and are overwritten in
            // each pass.
            int ticksPerSample = 0;

            // The RP8 subfolder for this iterator must already exist, since StreamWriter does not
            // create folders; this first write has no try, so a failure here reaches the caller.
            string outputDirectory = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + String.Format("RP8_{0}", iterator);
            //Writing RP8 to a file
            using (StreamWriter sw = new StreamWriter(outputDirectory + "\\RP8_Info.txt"))
            {
                // Reads iMsgElements[0], so a packet with no elements throws here before any CSV
                // file is written.
                sw.WriteLine(string.Format("RP8 = {0} at {1}", currRP8.iMsgElements[0].DecodedVal, currRP8.dStartTime));
            }

            // These lists are reset before each channel pass and only feed Last() for the row just
            // written.
            List<Int32> vRMSlist = new List<int>();
            List<Double> dvRMSlist = new List<double>();

            try
            {


                // Vrms.csv takes coil channel 0, one row per sample with chunk time, ticks per
                // sample, raw value and decoded value.
                using (StreamWriter sw1 = new StreamWriter(outputDirectory + "\\Vrms.csv"))
                {

                    // Each of the five passes walks the whole store again and picks out one
                    // channel.
                    foreach (RTDataChunk rTData in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                    {
                        if (rTData.ChannelInfo.ContainsKey(0))
                        {
                            curTimeinSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rTData.TimeStamp);
                            ticksPerSample = rTData.TicksPerSample;

                            // The window is checked once per chunk with inclusive bounds, and
                            // every sample in a chunk shares the chunk's time: with a window of 10
                            // to 20, a chunk stamped 19.9 is written in full.
                            if (curTimeinSec >= startTime && curTimeinSec <= stopTime) //filter
                            {
                                for (int i = 0; i < rTData.ChannelInfo[0].Data.Count; i++) //0 - vRMS
                                {
                                    vRMSlist.Add(rTData.ChannelInfo[0].Data[i]); // byte to int
                                    dvRMSlist.Add(FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, rTData.ChannelInfo[0].Data[i]));

                                    sw1.WriteLine(String.Format("{0},{1},{2},{3}", curTimeinSec, ticksPerSample, vRMSlist.Last(), dvRMSlist.Last()));
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {


            }
            // An exception in one pass is swallowed, leaving that file partial, and the next pass
            // still runs.
            vRMSlist = new List<int>();
            dvRMSlist = new List<double>();
            try
            {

                // Irms.csv takes coil channel 1 in the same row format.
                using (StreamWriter sw2 = new StreamWriter(outputDirectory + "\\Irms.csv"))
                {
                    foreach (RTDataChunk rTData in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                    {
                        if (rTData.ChannelInfo.ContainsKey(1))
                        {
                            curTimeinSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rTData.TimeStamp);
                            ticksPerSample = rTData.TicksPerSample;

                            if (curTimeinSec >= startTime && curTimeinSec <= stopTime) //filter
                            {
                                for (int i = 0; i < rTData.ChannelInfo[1].Data.Count; i++) //1 - iRMS
                                {
                                    vRMSlist.Add(rTData.ChannelInfo[1].Data[i]); // byte to int
                                    dvRMSlist.Add(FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(1, rTData.ChannelInfo[1].Data[i]));

                                    sw2.WriteLine(String.Format("{0},{1},{2},{3}", curTimeinSec, ticksPerSample, vRMSlist.Last(), dvRMSlist.Last()));
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {


            }

            vRMSlist = new List<int>();
            dvRMSlist = new List<double>();
            try
            {
                double Iact = 0;
                double Iloss = 0;
                // This is the only file with a header row; it uses coil channel 1 again, but with
                // a different decoding.
                using (StreamWriter sw2 = new StreamWriter(outputDirectory + "\\IActual_Loss.csv"))
                {
                    sw2.WriteLine("Timestamp,Ticks,RawData,IAct,Iloss");
                    foreach (RTDataChunk rTData in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                    {
                        if (rTData.ChannelInfo.ContainsKey(1))
                        {
                            curTimeinSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rTData.TimeStamp);
                            ticksPerSample = rTData.TicksPerSample;

                            if (curTimeinSec >= startTime && curTimeinSec <= stopTime) //filter
                            {
                                for (int i = 0; i < rTData.ChannelInfo[1].Data.Count; i++)
                                {
                                    vRMSlist.Add(rTData.ChannelInfo[1].Data[i]); // byte to int
                                    // Selector 20 decodes the raw sample into Iact, where the
                                    // other passes use their channel number.
                                    Iact = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(20, rTData.ChannelInfo[1].Data[i]);
                                    // Iact is scaled by 1000 and cast to int, which truncates
                                    // toward zero (0.4567 becomes 456), and the result is decoded
                                    // again with selector 19.
                                    Iloss = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(19, (int)(Iact * 1000));

                                    sw2.WriteLine(String.Format("{0},{1},{2},{3},{4}", curTimeinSec, ticksPerSample, vRMSlist.Last(), Iact, Iloss));
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {


            }

            vRMSlist = new List<int>();
            dvRMSlist = new List<double>();
            try
            {


                // Vdc.csv takes channel 2 from the rectifier store instead of the coil store.
                using (StreamWriter sw1 = new StreamWriter(outputDirectory + "\\Vdc.csv"))
                {

                    foreach (RTDataChunk rTData in FWAppObj.FWHost.RTDataManager.RTDataStore_Rect)
                    {
                        if (rTData.ChannelInfo.ContainsKey(2))
                        {
                            curTimeinSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rTData.TimeStamp);

                            ticksPerSample = rTData.TicksPerSample;
                            if (curTimeinSec >= startTime && curTimeinSec <= stopTime) //filter
                            {
                                for (int i = 0; i < rTData.ChannelInfo[2].Data.Count; i++)
                                {
                                    vRMSlist.Add(rTData.ChannelInfo[2].Data[i]); // byte to int
                                    dvRMSlist.Add(FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(2, rTData.ChannelInfo[2].Data[i]));

                                    sw1.WriteLine(String.Format("{0},{1},{2},{3}", curTimeinSec, ticksPerSample, vRMSlist.Last(), dvRMSlist.Last()));
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }


            vRMSlist = new List<int>();
            dvRMSlist = new List<double>();
            try
            {


                // Idc.csv takes rectifier channel 3; its failures are swallowed like those of the
                // passes before it.
                using (StreamWriter sw1 = new StreamWriter(outputDirectory + "\\Idc.csv"))
                {

                    foreach (RTDataChunk rTData in FWAppObj.FWHost.RTDataManager.RTDataStore_Rect)
                    {
                        if (rTData.ChannelInfo.ContainsKey(3))
                        {
                            curTimeinSec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rTData.TimeStamp);

                            ticksPerSample = rTData.TicksPerSample;
                            if (curTimeinSec >= startTime && curTimeinSec <= stopTime) //filter
                            {
                                for (int i = 0; i < rTData.ChannelInfo[3].Data.Count; i++)
                                {
                                    vRMSlist.Add(rTData.ChannelInfo[3].Data[i]); // byte to int
                                    dvRMSlist.Add(FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(3, rTData.ChannelInfo[3].Data[i]));

                                    sw1.WriteLine(String.Format("{0},{1},{2},{3}", curTimeinSec, ticksPerSample, vRMSlist.Last(), dvRMSlist.Last()));
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

    }
}
