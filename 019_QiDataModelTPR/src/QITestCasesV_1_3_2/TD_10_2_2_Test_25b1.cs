/*
 * Runs a thermal test on the RFO_1 coil: the operator sets up the thermomux probes and a spacer,
 * and each pass then drives power transfer with a capped load while the tester records the peak
 * FOD temperature. RunFOD loops over single passes from RunFODtestCase and judges each one by the
 * stop flags, the Qi traffic, the power-transfer duration and the current at which power was cut.
 * A short transfer cut above 50 mA leads to a cool-down prompt and a new pass with a lower load.
 * Passes share icount, the run number, and itempvalues, which maps each run to its peak
 * temperature and feeds the final verdict. ValidateTest relies on icount still holding the last
 * run's number.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using WelriNo;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Linq.Expressions;

using PacketModuleLib;
#endregion

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Results are written into the QITestResult passed in, not into the returned booleans.
    /// </summary>
    public class TD_10_2_2_Test_25b1 : QiDataModelTPR.iTestCase
    {
        #region Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter, raised on every RunFODtestCase call and never reset, so run numbers keep
        /// growing if the instance is reused. It is also the key into itempvalues.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Passed to waitforvalidMsgsFOD; reset to 0 here and at the start of ExecuteTestcase.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Run number to peak temperature. It is never cleared, so the verdict uses the highest
        /// peak over every run so far. Unique keys come from icount, so Add does not hit a
        /// duplicate.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        #endregion

        #region Public Methods
        public QiDataResultsModel.TestCaseDetails testCase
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
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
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
        #endregion
        #region Constructor
        public TD_10_2_2_Test_25b1()
        {
            iFWmsgCount = 0;
            // Comes from a factory call rather than a new instance, so this test shares the tester
            // connection returned there.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Public Message Handlers

        public bool ExecuteTestcase()
        {
            bool bresult = false;
            iFWmsgCount = 0;
            DialogResult res;
            // Shown whether or not the test is selected, and its result is overwritten by the next
            // prompt.
            res = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // An unselected test does nothing more and leaves the result object untouched.
            if (testCase.TestResultObject.m_IsSelected==true)
            {
                res = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and RFO#1 off center and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (res == DialogResult.OK)
                {
                    // Cleared before the run because RunFODtestCase returns false at once while
                    // this flag is set.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C limit; RunFOD may lower the
                    // load on later passes.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    // Snapshots the messages collected over all passes for later validation
                    // against Subtest0 on RFO_1.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest0, CoilType.RFO_1));
                }
            }
            return bresult;
        }
        /// <summary>
        /// Loops until a pass produces a verdict. The checks run in a fixed order: forced stop,
        /// over-temperature stop, ping retries, no Qi traffic, then short transfer, then
        /// full-length transfer. Each terminal branch records a result and returns false, so
        /// callers must read qITestResult.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA,QITestResult qITestResult,int maxtemp)
        {
            bool bresult = false;
            try
            {

                while (true)
                {
                    // Reset on every pass so a later pass never sees the previous pass's duration
                    // or cut-off current.
                    double TestDuration = 0.0;
                    double detachCurrent = 0;
                    // False also when the stop or skip flag is already set, which lands in the
                    // thermomux branch below.
                    if (RunFODtestCase(dmaxcurrent_mA,out TestDuration, out  detachCurrent,maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // Shared flags are cleared here so the next test case does not inherit
                            // this stop reason.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)",FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);

                            return false;
                        }
                        else if(CommonHelper.DigitalPingMaxRetry)
                        {
                            // Cleared for the same reason before reporting.
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.ReAttention);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }
                        else if(!(ObjComm.GetupdatedQImsgs().Count>0))
                        {
                            // The description is blanked first so only this message remains.
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                            qITestResult.TestResult = TestResult.OutOfScope;
                            return false;
                        }
                        else if (TestDuration>0 && TestDuration < 550)
                        {
                            // A positive duration under 550 means the transmitter ended power
                            // transfer early, at detachCurrent. For example, a cut at 400 mA leads
                            // to a cool-down and a pass capped at 350 mA, while a cut at or below
                            // 50 mA, including the -1 marker, ends the test with a verdict.
                            DialogResult eRes = DialogResult.None;
                            // At or below 50 mA there is no next pass, so no cool-down is needed.
                            if (detachCurrent > 50)
                                eRes = CoolDownFOD(detachCurrent);
                            else
                                eRes = DialogResult.OK;
                            if (eRes == DialogResult.OK) {
                                if (detachCurrent <= 50)
                                {
                                    // Reached only when the charger cut power at or below 50 mA,
                                    // so no lower load is left to try; the peak temperature across
                                    // all runs decides the verdict. A peak equal to the limit
                                    // still counts as PASS, not Failed.
                                    var dmaxtemp = itempvalues.Values.Max();
                                    if(dmaxtemp<= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number quoted is one whose stored peak equals
                                        // the maximum; FirstOrDefault picks it from itempvalues.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + (dmaxtemp).ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()+", Spec Limit is [ <"+maxtemp.ToString()+" °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + (dmaxtemp).ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    return bresult;
                                }
                                else {
                                    //reduce the load current
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    // Keeps the cap at the 50 mA minimum load. For example, a cut
                                    // at 80 mA gives 30, which is raised to 50.
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                                
                            else
                            {
                                // Cancel in the cool-down prompt ends the test without a
                                // temperature verdict.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                return bresult;
                            }
                        }
                        else
                        {
                            // A zero or 550-plus duration means the transfer was not cut short, so
                            // the peak is judged now against a fixed 60. That equals the maxtemp
                            // passed by ExecuteTestcase.
                            var dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + (dmaxtemp).ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + (dmaxtemp).ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            return bresult;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.OutOfScope);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        // Leaves the loop; the method then returns false with the out-of-scope
                        // result already set.
                        break;
                    }
                }   
                
            }
            catch (Exception ex)
            {
                // Any exception ends the loop, leaving whatever result was set before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return bresult;
        }
        /// <summary>
        /// Runs one pass and returns true only when temperature streaming and temperature data are
        /// both enabled. TestDuration and detachCurrent are taken from the FW assert messages of
        /// this pass's stream.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bresult = false;
            TestDuration = 0.0;
            detachCurrent = 0.0;
            // Raised before the early returns, so a skipped or stopped call still uses up a run
            // number.
            icount += 1;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> selMeasurementChannels = new List<MeasurementChannels>
            {
                MeasurementChannels.VPros,MeasurementChannels.VRx, MeasurementChannels.IPros, MeasurementChannels.IRx,MeasurementChannels.Temperature,MeasurementChannels.TemperatureFOD
            };
            // Resets the data manager so MaxTemperatureValue reflects only this pass.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture includes both temperature channels so the peak can be read after the
            // pass.
            ObjComm.Start_Service(testCase.TestId, selMeasurementChannels, true, 495);

            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bresult = true;
                // The coil must be off the base station while the tester is reconfigured below.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName,  MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RFO_1, true);
                // Sets the load range for this pass to 50 mA up to dmaxcurrent_mA.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3(2, CoilType.RFO_1, SectionID.Section11, false, false, null, false, -1, false, 0, false, false, -1);
                // The operator puts the coil back only after the test case has started, so the
                // capture covers the whole attach.
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName,  MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // First wait, using the PT capability status message to tell the operator whether
                // communication is up.
                ObjComm.waitforvalidMsgsFOD(10,ObjComm.QITimingParameters._10_MinutesDelay,iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);

                // Still in power transfer: the last Qi message is a power transfer command,
                // neither end assert is present, and no over-temperature stop occurred. The wait
                // is then extended so that the last calibration phase plus the extra wait fills
                // the 10-minute delay parameter.
                if(ObjComm.m_StrmSrv.QiMsgList.Count>0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType== MsgType.ReceivedPowerTransferCommand && ObjComm.m_StrmSrv.FWAserMsgList.Find(x=>x.testStatus==TestStatus.END_PT_FO_ERROR_INVALID)==null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.END_POWER_TRANSFER) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // Messages of the last calibration phase; null when there is none, which makes
                    // TimeDur 0 and the extra wait the full delay.
                    List<QIMsg> ListSet1 = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Calibration_Phase).LastOrDefault()?.qIMsgs;
                    var TimeDur = ListSet1 == null ? 0 : ListSet1.Last().dStopTime - ListSet1.First().dStartTime;
                    int calcDelayTime = 0;
                    if(TimeDur <ObjComm.QITimingParameters._10_MinutesDelay)
                        calcDelayTime = ObjComm.QITimingParameters._10_MinutesDelay -(int)TimeDur;
                    ObjComm.waitforvalidMsgsFOD(10, calcDelayTime+10, iFWmsgCount, null, maxTemp, false);
                }
               

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var max_Temp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Recorded on every pass that got here, so RunFOD never calls Max on an empty
                // dictionary.
                itempvalues.Add(icount, max_Temp);
                var StopAssert = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.END_POWER_TRANSFER);
                var StartAssert = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.START_PWR_TRANSFER);
                if (StopAssert != null && StartAssert != null)
                {
                    // Measured from the end of the start assert to the start of the stop assert,
                    // in the stream's time units.
                    TestDuration = StopAssert.dStartTime - StartAssert.dStopTime;
                    // Walks back from the message just before the stop assert to the nearest
                    // msgType 4076 entry and takes its eload value. If none is found,
                    // detachCurrent stays 0, which RunFOD treats as a cut at or below 50 mA.
                    for (int i = StopAssert.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a stop assert, the pass is assumed to have run at its full cap
                    // unless the scan below finds a later value.
                    detachCurrent = dmaxcurrent_mA;
                    if (StartAssert != null)
                    {   //FOD reached max temp and Forcefully stopped PT
                        // No stop assert exists, so the duration runs to the last captured Qi
                        // message.
                        TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - StartAssert.dStartTime;
                        bool badd = false;
                        // Scans from the newest entry for the latest msgType 4076 entry.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Detach) //Initial I_detach value will be more
                                    badd = true;
                                else
                                    badd = false;
                                break;
                            }
                        }
                        if (badd) {
                            // A latest entry in Detach mode gives -1, so a short run ends in a
                            // verdict in RunFOD instead of a retry at lower load.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data the pass is not judged; RunFOD reports the setup
                // problem.
                detachCurrent = dmaxcurrent_mA;
                bresult = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // Each pass's capture gets a run-suffixed name; ValidateTest later renames the last
            // one.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null);
            return bresult;
        }
       
        /// <summary>
        /// Turns on the thermomux if temperature data is off, then waits for the operator. OK
        /// continues with a lower load in RunFOD, and Cancel aborts the test.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult userResult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            userResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n"
                        + "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return userResult;
        } 
        /// <summary>
        /// Renames the capture of the last pass, found through icount, to the plain test id. It
        /// returns false even when the rename succeeds.
        /// </summary>
        public bool ValidateTest()    
        {
            bool bresult = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);


            }
            catch (Exception exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + exception);
            }

            return bresult;
        }
        /// <summary>
        /// Builds the status expectation shown during the first wait: one PT capability element,
        /// with the text to show once communication is up and the text to show while it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        { 
            List<StatusMessageElement> eStatusMessageElementList = new List<StatusMessageElement>();
            StatusMessageElement eStatusMessageElement;
            eStatusMessageElement = new StatusMessageElement(MsgType.PTCapabilityMsg, false, 1, MsgDecodedEnum.PTType_MobilePhone);
            eStatusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            eStatusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            eStatusMessageElementList.Add(eStatusMessageElement);
            StatusMessage eStatusMessage = new StatusMessage(eStatusMessageElementList, 1);
           return eStatusMessage;

    } 
        #endregion
    }
}
