/*
 * Runs an EPP foreign-object heating test on a bench tester in two phases, both driven by
 * ExecuteTestcase. RUN_Test first has the operator place the coil and foreign object. It
 * re-prompts and calls itself while the transmitter ACKs the FOD status packet, and returns true
 * once a NAK is seen. RUN_Load then runs in a loop: each pass opens a numbered capture service,
 * applies a load derived from MaxLoad and waits on the transmitter, then either records the
 * temperature verdict or, after an operator cool-down, lowers MaxLoad by 50 for another pass.
 * ValidateTest, run afterwards, renames the last capture or downgrades an incomplete result, using
 * the IterateCount, icount and MaxLoad state these calls share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{// This class implement the interface .....
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase, because every method reads TestId,
    /// TestResultObject or TestCaseEnum from it.
    /// </summary>
    public class TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_CRITIC_TC1 : iTestCase
    {
        /// <summary>
        /// Obtained from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; every tester
        /// call goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Gets an entry only when the load loop in ExecuteTestcase settles; ValidateTest treats a
        /// non-empty list as a completed run.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        bool BreakLoop = false;
        int iFWmsgCount = 0;
        /// <summary>
        /// Counts RUN_Test calls, recursive ones included, and is not reset here, so the retry
        /// limit covers the whole life of the instance.
        /// </summary>
        int IterateCount = 0;
        /// <summary>
        /// Load setting lowered by 50 after each accepted cool-down; RUN_Load turns it into 5000 /
        /// MaxLoad * 1000, so 1000 gives 5000 and 350 gives 14285 after the int cast.
        /// </summary>
        int MaxLoad = 1000;
        bool IsStramerStart = false;
        /// <summary>
        /// Number of RUN_Load passes; pass n names its capture service TestId + n, and ValidateTest
        /// rebuilds the same name to find the last one.
        /// </summary>
        int icount = 0;

        /// <summary>
        /// Construstor runs 1st 
        /// </summary>
        public TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_CRITIC_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region Property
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
        #endregion

        #region MyRegion

        #endregion

        #region Excute Testcases

        /// <summary>
        /// This function execute Testcase through this property
        /// Root method for the testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
           // Stays false on every path; the verdict is written into TestResultObject instead.
           bool CurrentTestResult = false;
            // Non-EPP profiles skip the test and are marked PASS with a note, which ValidateTest
            // then leaves as it is.
            if (LordeLix.QIHelper._dutProfile == DutProfile.EPP)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coil = CoilType.TPR_Coil_MP_pos_0_Ser_7_WA_038;

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(ExuctionCompleted: false);
                    List<MeasurementChannels> enabledMeasurement = new List<MeasurementChannels>() { MeasurementChannels.Input_Current, MeasurementChannels.Input_Voltage, MeasurementChannels.Output_Current, MeasurementChannels.Output_Voltage, MeasurementChannels.FOD_Temperature, MeasurementChannels.Ambient_Temperature };
                    // The positioning phase records under the fixed suffix 0_Step4, apart from the
                    // numbered load-phase captures.
                    ObjComm.Start_Service(testCase.TestId + "0_Step4", enabledMeasurement);

                    // True means a NAK position was found; false covers a non-matching coil and
                    // the retry limit, and in that case only the capture is stopped and no
                    // validation entry is added.
                    if (RUN_Test(testCase.TestResultObject, coil, 60))
                    {
                        ObjComm.Stop_Service(testCase.TestId + "0_Step4");
                        MaxLoad = 1000;

                        // Repeats until RUN_Load returns true, which it fails to do only after an
                        // OK cool-down and a 50 step. Starting from 1000, this gives at most 14
                        // passes (1000, 950 … 400, then 350).
                        while(true)
                        {

                            if (RUN_Load(testCase.TestResultObject, coil, 60))
                            {
                                
                                // The updated messages are taken once, after the final pass, as
                                // the only validation entry.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FODTest, CoilType._Generic_Coil));
                                break;
                            }
                        }

                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "0_Step4");
                    }

                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return CurrentTestResult;
        }

        public bool ValidateTest()
        {
             bool CurrentTestResult = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {

                    // Renames the capture of the last load pass, for example TestId + "3" after
                    // three passes, to the bare TestId.
                    ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(),testObj.TestId);
                }
                else
                {
                    // With no validation entry, anything but PASS becomes Questionable, so the
                    // PASS set for non-EPP profiles survives while a run stopped in positioning
                    // does not.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Questionable);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                   
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, leaving the result as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex.ToString());
            }
            return CurrentTestResult;
        }

        /// <summary>
        /// On ACK the operator is told to move the coil 1 mm toward center and the method calls
        /// itself; on NAK the operator is told to move it 1 mm outward and the method returns true.
        /// ACK on calls 1 to 50 recurses, while an ACK on call 51 sets Questionable and returns
        /// false. Any other coil returns false with no action.
        /// </summary>
        public bool RUN_Test(QITestResult qITestResult, CoilType coil, double maxtemp)
        {
            bool IsTestMoretoRun = false;

            IterateCount++;

            if (coil == CoilType.TPR_Coil_MP_pos_0_Ser_7_WA_038)
            {
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(ExuctionCompleted: false);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, flgCoilInserted: true, BaseWPCInit: true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                LordeLix.QIHelper.IsFODTestEnabled = false;
                LordeLix.QIHelper.isFODWithNoLoadRamp = true;
                // The temperature-max flag is raised before power-up and cleared once the load is
                // set.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase(31, 4, coil, true, false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true);
                // With MaxLoad at its starting 1000, 5000 / 1000 * 1000 gives 5000.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, ((5000/ MaxLoad)*1000));
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double TempBeforeLoad = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                ObjComm.WaitFor(500);
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#7 Coil with FO#4(FOpos = Offsetmax) from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                bool status = ObjComm.waitforexpectedMsgandResponse(60, ObjComm.QITimingParameters._10_MinutesDelay, MsgType.RemoveConn, MsgType.ACK, ObjComm.iFWmsupdateCount, null);
                if (status)
                {
                    FWAppObj.FWHost.ShowMessage("Move the coil 1mm towards center since ACK response is observed for FOD status packet.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (IterateCount <= 50)
                    {
                        // The recursive result becomes this call's result, so a NAK deep in the
                        // chain still returns true to ExecuteTestcase.
                        IsTestMoretoRun = RUN_Test(qITestResult, coil, maxtemp);
                    }
                    else 
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.Questionable);
                        return IsTestMoretoRun;
                    }
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Move the coil 1mm outwards from current (FO position) since NAK response is observed for FOD status packet.\nFix the FO position and make sure not to change the position of the coil", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    IsTestMoretoRun = true;
                }

               
            }
            return IsTestMoretoRun;

        }

        /// <summary>
        /// One load pass. Returns true once the test is settled (force stop, final verdict or
        /// abort) and false only to ask ExecuteTestcase for another pass at a MaxLoad 50 lower.
        /// Every path stops the capture it started.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool IsTestMoretoRun = false;
            icount++;
            List<MeasurementChannels> enabledMeasurement = new List<MeasurementChannels>() { MeasurementChannels.Input_Current, MeasurementChannels.Input_Voltage, MeasurementChannels.Output_Current, MeasurementChannels.Output_Voltage, MeasurementChannels.FOD_Temperature, MeasurementChannels.Ambient_Temperature };
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), enabledMeasurement);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(ExuctionCompleted: false);

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, flgCoilInserted: true, BaseWPCInit: true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            LordeLix.QIHelper.IsFODTestEnabled = false;
            LordeLix.QIHelper.isFODWithNoLoadRamp = true;

            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.StartTestCase(31, 4, coil, true, false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true);
            // Computed in double before the cast: 950 gives 5000 / 950 * 1000 = 5263.15, sent as
            // 5263.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((5000d / MaxLoad) * 1000d));
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            // A true result leads to a cool-down and a lower step while MaxLoad is 400 or more;
            // false ends the test with the temperature read next.
            bool Isstatus = ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
            double TempDuringLoad = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            // Holds a single reading, so each Max call below returns TempDuringLoad.
            List<double> MaxTempList = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            MaxTempList.Add(TempDuringLoad);
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            // The ModuleHelperTPR temperature flag takes precedence over Isstatus; it is cleared
            // before the run is failed so it does not carry into later passes.
            if (ModuleHelperTPR.fodReachedMaxTemp == true)
            {
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", MaxTempList.Max()));
                return true;
            }

            if (Isstatus)
            {
                // Below 400 the ramp is over; 350 is the first value below it that is reached from
                // 1000 in steps of 50.
                if (MaxLoad < 400)
                {

                    ObjComm.Stop_Service(testCase.TestId + icount.ToString());

                    double TempDeltaValue = MaxTempList.Max();

                    // Passes when the peak is at or under maxtemp: with 60, a peak of 60.0 passes
                    // and 60.001 fails. The ##.### format prints 45.6789 as 45.679.
                    if (TempDeltaValue <= maxtemp)
                    {
                        qITestResult.UpdateTestResult(TestResult.PASS);
                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + TempDeltaValue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + TempDeltaValue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                    }

                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", TempDeltaValue.ToString(), Measurement_Unit.Celsius));
                    IsTestMoretoRun = true;
                    return IsTestMoretoRun;
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                    // The figure shown to the operator is the MaxLoad just applied.
                    DialogResult result = CoolDownFOD(MaxLoad);
                    if (result == DialogResult.OK)
                    {
                        // The method then ends with false, so the loop runs again at the lower
                        // setting.
                        MaxLoad = MaxLoad - 50;
                    }
                    else
                    {
                        // Cancel ends the test as Aborted and records no temperature measurement.
                        qITestResult.UpdateTestResult(TestResult.Aborted);
                        qITestResult.UpdateTestDesc("Test aborted !");
                        IsTestMoretoRun = true;
                        return IsTestMoretoRun;
                    }
                }
            }
            else
            {
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());

                double TempDeltaValue = MaxTempList.Max();

                if (TempDeltaValue <= maxtemp)
                {
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + TempDeltaValue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + TempDeltaValue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                }

                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", TempDeltaValue.ToString(), Measurement_Unit.Celsius));
                IsTestMoretoRun = true;
                return IsTestMoretoRun;
            }
            return IsTestMoretoRun;
        }
        
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;

            // The thermo multiplexer is switched on only when temperature data is not already
            // enabled.
            if(!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            
            // OK lets the ramp continue and Cancel aborts it; a cutOffCurrent of 950 prints as 950
            // through #0.###.
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return result;
        }
        #endregion

        /// <summary>
        /// Status Messages to validate towards        
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            // Builds a new single-step expectation on each call for waitforvalidMsgsFOD_detach in
            // RUN_Load: a KeepAlive at step 1 decoded as ConnectionEstablished, with the texts
            // shown when it is received or not.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            // #1
            StatusMessageElement element1 = new StatusMessageElement(
            MsgType.KeepAlive, // Message to pass into
            false,
            1, // Step 1..n, will influence the way the Statusbox 
                // behaves (and is expected to be handled from App layer
            MsgDecodedEnum.ConnectionEstablished
            );
            element1.strReceivedExpData = "Tester established Communication with BSUT.";
            element1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgs.Add(element1);

            StatusMessage statusMsg = new StatusMessage(statusMsgs, 1); // Count must match (both msgs and response codes) 


            return statusMsg;
        }



    }

}
