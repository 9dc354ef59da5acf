/*
 * Runs a foreign-object heating test with the transmitter under test and adjusts the tester's load
 * for each run. ExecuteTestcase asks the operator to connect the temperature probes and place the
 * foreign object, then calls RUN_Load repeatedly until it returns true. Each run starts a capture,
 * reconfigures the tester, runs the sequence and sorts the outcome. When power is cut above the
 * floor, CoolDownFOD waits for the operator, MaxLoad drops by 50 and the run repeats. MaxLoad and
 * icount persist between runs; ValidateTest renames the last run's capture afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using static TelroTraTPR.C3APILib_TPR;
using static AppFrameWork.Host;
using AppFrameWork.DataBaseInfo;
using static System.Windows.Forms.DataVisualization.Charting.Axis;
using static System.Linq.Enumerable;
using static AppFrameWork.FWAppObj;
using System.Windows.Forms;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;
using System.Drawing.Imaging;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// The class carries MaxLoad and icount across the RUN_Load retry loop, so one instance serves
    /// one whole test.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC6a : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The temperature stream is enabled before any run because RUN_Load only proceeds when
            // this flag and TemperatureDataEnabled are both set.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult _result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // When the test case is not selected, the method skips all hardware work but still
            // clears the stream flag and returns.
            if (testCase.TestResultObject.m_IsSelected)
            {
                WebUIMessageReply _DialogReply = FWAppObj.FWHost.ShowMessage("Please place RFO#3 in between TPR#MP3 and Base Station and click Ok.", "", "");
                // Only a Yes reply starts the runs; any other reply skips to turning the stream
                // off.
                if (_DialogReply.ResponseButton == ResponseButton.Yes)
                {
                    // Converts the potential power value into the starting MaxLoad; for example, a
                    // value of 15 gives 15 * 1000 / 12000 * 1000 = 1250.
                    MaxLoad = (QIHelper.PotentialPowerValue * 1000d / 12000d) * 1000d;
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // The loop repeats until RUN_Load returns true; RUN_Load returns false only
                    // after a cool-down with OK, having lowered MaxLoad by 50.
                    while (true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.mp3, 80))
                        { 
                            break;
                        }
                    }

                    // With false as the first argument, these calls switch off the configuration
                    // that RUN_Load enabled with true.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);

                    // Stores the messages from before power transfer for the mpTC6 subtest so
                    // ValidateSubTest can process them later.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.mpTC6, CoilType.gp3));
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return bRetVal;
        }
        /// <summary>
        /// MaxLoad starts at 1250 but is overwritten in ExecuteTestcase before the first run; each
        /// retry lowers it by 50.
        /// </summary>
        double MaxLoad = 1250;
        /// <summary>
        /// icount is incremented at the start of every run and gives each capture a unique name
        /// through the "_Run" suffix.
        /// </summary>
        int icount=0;

        /// <summary>
        /// Performs one load run. It returns true when the test reaches a final result and false
        /// when the operator has cooled the foreign object and the run should repeat at a lower
        /// MaxLoad.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult,CoilType coil,int maxtemp)
        {
            bool ret = false;
            icount++;
            // Lists the four internal and two external temperature channels that the capture
            // service records.
            List<MeasurementChannels> lst = new List<MeasurementChannels> { MeasurementChannels.TEMP_CH1, MeasurementChannels.TEMP_CH2, MeasurementChannels.TEMP_CH3, MeasurementChannels.TEMP_CH4, MeasurementChannels.ExternalTempChan1, MeasurementChannels.ExternalTempChan2 };

            ObjComm.Start_Service(testCase.TestId, lst, true, 495);
            // If no temperature data is available, the run skips hardware setup and sets the
            // result to NA at the end of the method.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ret = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // The order matters: the previous test state is cleared, then the coil and
                // reference settings are configured, and only then is the operator asked to place
                // the coil.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.mp3, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                // Turns on peak-temperature tracking. It is turned off again right after the peak
                // is read, so the value belongs to this run only.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (int)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)QIHelper.PotentialPowerValue);
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.StartTestCase_V_1_3(4, CoilType.mp3, SectionID.In_Power_Transfer, true);
                // Sets range offsets for three breakpoints, 335, 500 and 750, with offsets of 0,
                // -0.3 and -0.3 in matching order; both lists must stay the same length.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 335, 500, 750 }, new List<double> { 0, -0.3, -0.3});
                // The load value is 12000 / MaxLoad * 1000, truncated to an int; a MaxLoad of 1250
                // gives 9600 and a MaxLoad of 1200 gives 10000.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true,(int) (12000/ MaxLoad * 1000));
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                
                // Waits for the expected status messages, with maxtemp passed as the temperature
                // limit. The boolean result is only used after the earlier outcome checks have
                // been passed.
                bool bretval = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
                // Reads the peak before tracking is turned off; the list then holds this single
                // value, so temperatures.Max() is this reading.
                double maxtempval = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> temperatures = new List<double> { };
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

               
                temperatures.Add(maxtempval);


                QITestResult _MpTestResult = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // The outcome checks run in a fixed order: over-temperature stop, too many digital
                // ping retries, no Qi messages, then a normal finish or abort.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // The shared flag is cleared before it is handled so that a later run does not
                    // see a stale value.
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                   
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + FWAppObj.FWHost.RTDataManager.MaxTemperatureValue + "°C)");
                       
                        // The measurement timestamp comes from the first captured Qi message, so
                        // this branch expects QiMsgList to be non-empty.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaxOperatingTemperatureOfFO, ObjComm.m_StrmSrv.QiMsgList.First().dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Celcius, Measurement_Unit_Prefix.Unit));

                        return true;

                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    // The retry flag is also cleared before it is handled, for the same reason as
                    // the over-temperature flag.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");

                    return true;
                }
                else if (ObjComm.GetupdatedQImsgs().Count == 0)
                {

                    // The description is emptied before the skip text is written, so earlier text
                    // does not remain.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.SKIPPED;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    return true;
                }
                else if (bretval==true)
                {
                    // When MaxLoad is at or below 400, the run is final and the peak temperature
                    // decides the result; a higher value leads to the cool-down retry path.
                    if(MaxLoad <= 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);

                        double Maxtemperature = temperatures.Max();
                        // The result is PASS when the peak is at most maxtemp; with the caller's
                        // limit of 80, a peak of 80.0 passes and 80.1 fails.
                        if (Maxtemperature <= maxtemp)
                        {
                            _MpTestResult.UpdateTestResult(TestResult.PASS);
                            _MpTestResult.UpdateTestDesc("FO reached Max temperature of :" + Maxtemperature.ToString("##.###") + " °C"+ ", Spec Limit is" + " [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            _MpTestResult.UpdateTestResult(TestResult.FAIL);
                            _MpTestResult.UpdateTestDesc("FO reached Max temperature of :" + Maxtemperature.ToString("##.###") + " °C" + ", Spec Limit is" + " [ <" + maxtemp + " °C]");
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaxOperatingTemperatureOfFO, ObjComm.m_StrmSrv.QiMsgList.First().dStartTime.ToString(), Maxtemperature, Measurement_Unit.Celcius, Measurement_Unit_Prefix.Unit));

                        qITestResult.AddTest(_MpTestResult, true);
                        ret = true;
                        return ret;
                    }
                    else
                    { 
                        // The capture is stopped before the cool-down prompt, so the next run
                        // starts a new capture under the next icount name.
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);

                        System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
                        result = CoolDownFOD(MaxLoad);
                         if (result == System.Windows.Forms.DialogResult.OK)
                         {
                            // Lowering MaxLoad by 50 makes the next run use a larger value in
                            // FullLoadResistance; for example, 1200 becomes 1150.
                            MaxLoad = MaxLoad - 50;
                            ret = false;
                            return ret;
                         }
                         else
                         {
                            // Cancel on the cool-down prompt ends the loop with an Aborted
                            // sub-result.
                            _MpTestResult.UpdateTestResult(TestResult.Aborted);
                            _MpTestResult.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(_MpTestResult, true);
                            ret = true;
                            return ret;
                         }
                    }

                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                   
                    // Collects AbortSequence messages from the power transfer phase; one or more
                    // of them means the transmitter cut power on its own.
                    var data = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.AbortSequence && x.phaseType == Phase_Type.InPowerTransfer);
                    // Takes the first manual-continue message; the message straight after it is
                    // checked for an FOD abort.
                    QIMsg FoData = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.EojSrqManualContinuePODMsg);
                    bool bfOD = false;
                    if(FoData!= null)
                    {
                       QIMsg ImmdiatePartOF_FODMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, FoData);
                  
                        // A missing neighbour counts as no FOD abort instead of being
                        // dereferenced.
                        if(ImmdiatePartOF_FODMsg is null ? false : ImmdiatePartOF_FODMsg.msgType == MsgType.AbortSequence_FOD)
                        bfOD = true;

                    }



                    // Either kind of abort is judged on temperature alone, with the same limit
                    // rule as the final-run branch.
                    if (data.Count > 0 | bfOD)
                        {
                        double Maxtemperature = temperatures.Max();
                        if (Maxtemperature <= maxtemp)
                        {
                            _MpTestResult.UpdateTestResult(TestResult.PASS);
                            _MpTestResult.UpdateTestDesc("FO reached Max temperature of :" + Maxtemperature.ToString("##.###") + " °C" + ", Spec Limit is" +" [ <" + maxtemp+ " °C]");
                        }
                        else
                        {
                            _MpTestResult.UpdateTestResult(TestResult.FAIL);
                            _MpTestResult.UpdateTestDesc("FO reached Max temperature of :" + Maxtemperature.ToString("##.###") + " °C"+ ", Spec Limit is" + " [ <" + maxtemp + " °C]");
                        }
                     
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaxOperatingTemperatureOfFO, ObjComm.m_StrmSrv.QiMsgList.First().dStartTime.ToString(), Maxtemperature, Measurement_Unit.Celcius, Measurement_Unit_Prefix.Unit));
                    }
                    else
                    {
                        // Without an abort, the result is NA if the framework logged an AbortTest
                        // assertion and FAIL otherwise.
                        AssersionMsg assersion = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.AbortTest.ToString());
                        if (assersion != null)
                            _MpTestResult.UpdateTestResult(TestResult.NA);
                        else
                            _MpTestResult.UpdateTestResult(TestResult.FAIL);

                        _MpTestResult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(_MpTestResult, true);
                    ret = true;
                    return ret;
                }
                
               
            }
            else
                {
                // A run without thermal data returns true, so the caller's loop stops instead of
                // retrying forever.
                ret = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                qITestResult.UpdateTestResult(TestResult.NA);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return ret;
                }
        }


        /// <summary>
        /// The caller passes MaxLoad as cutOffCurrent, so the prompt reports the value at which
        /// power was removed.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult Coolingdown_result = DialogResult.Cancel;
            // If thermal data is off, the thermo multiplexer is configured so the operator can
            // watch the object cool down.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // Returns the operator's OK or Cancel; RUN_Load retries only on OK.
            Coolingdown_result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
                "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel);
            return Coolingdown_result;
        }

        /// <summary>
        /// Builds the single status entry that the wait in RUN_Load watches for, with text for both
        /// the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusmsgList = new List<StatusMessageElement>();
            // The entry pairs the AbortSequence message type with the manual-continue decoded
            // type; the count passed to StatusMessage matches the one entry.
            StatusMessageElement Statusmsg8 = new StatusMessageElement(MsgType.AbortSequence, false, 1, MsgDecodedEnum.EojSrqManualContinuePODMsg,default);
            Statusmsg8.strReceivedExpData = "Tester established Communication with BSUT.";
            Statusmsg8.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusmsgList.Add(Statusmsg8);

            return new StatusMessage(StatusmsgList, 1);
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                // Renames the capture of the last run, which has the "_Run" + icount suffix, back
                // to the plain test ID; any exception is logged and not rethrown.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount, testCase.TestId);
              
            }
            catch (Exception qiexcep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + qiexcep);
            }
            return bRetVal;
        }


        /// <summary>
        /// This test sets no per-subtest check of its own and accepts every subtest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
