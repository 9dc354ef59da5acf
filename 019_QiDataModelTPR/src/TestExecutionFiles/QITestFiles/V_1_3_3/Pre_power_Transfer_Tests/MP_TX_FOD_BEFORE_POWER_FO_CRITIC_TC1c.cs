/*
 * Runs a foreign-object heating test before power transfer. The operator wires the thermomux
 * probes and places the test receiver together with a foreign object (FO). findCriticalPosition
 * has the operator move the FO until the wait for signal-strength and FOD-status messages lets the
 * test go on. RUN_Load then repeatedly applies a load, waits for phase-transition messages and
 * asks for a cool-down, stepping MaxLoad down by 50 each round. The last maximum FO temperature is
 * judged against 150 °C. The fields icount, iFWmsgCount, iQimsgCount and MaxLoad carry state
 * between these calls, and each wait only counts messages after the snapshots taken just before
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using FWINFWK = AppFrameWork;
using MODULECOMM = TelroTra; 

using QiDataResultsModel;

using QID = QiDataModelTPR;
using QISPECS = QiDataResultsModel;
using QIENUM = AppFrameWork;
using QIDOC = QiDataResultsModel;
using System.Linq;
using LordeLix;

using SQLiteORM;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1c : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// No precondition is checked here; execution always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Always returns false; the outcome is carried only in the test result object, its
        /// sub-results and the validation helpers added to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;

            iFWmsgCount = 0;

            // Turns on the temperature stream so that the TemperatureDataEnabled check further
            // down can see thermomux data after the service starts.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;


            DialogResult dr = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            // When the test case is not selected, only the prompt above is shown and the SRQ
            // reconfiguration at the end still runs.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                string Fo = ObjComm.objhelper.GetFONameFor230Popup();
                dr = AppFrameWork.FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B simultaneously with the Foreign Object(" + Fo + ") on the Power Transmitter then click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dr == DialogResult.OK)
                {
                    QIHelper.IsFODTestEnabled = false;
                    List<MeasurementChannels> channels = new List<MeasurementChannels>{ MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.VOUT, MeasurementChannels.IOUT, MeasurementChannels.VTS, MeasurementChannels.VCOM };
                    // The capture started here is named TestId + "0_Position"; the stop call in
                    // the no-thermomux branch uses the same name.
                    ObjComm.Start_Service((this.testCase.TestId ) + "0_Position", channels, true, 495);
                    // Both flags must be set, so a stream that was enabled but produced no data
                    // takes the INCONCLUSIVE branch below.
                    if ((AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled))
                    {
                        // findCriticalPosition records its own failure text on the result object,
                        // so the else branch only collects messages and stops the capture.
                        if (findCriticalPosition(this.testCase.TestResultObject))
                        {
                            (QIHelper.CurrentTestID) = testCase.TestId;
                            // Baseline index into QiMsgList; RUN_Load's waits and its elapsed-time
                            // calculation look only at messages after this point.
                            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                            (CommonHelper.IsSkip_testCase) = false;

                            // RUN_Load returns false only when the operator confirms cool-down and
                            // MaxLoad is still above 400. Starting from 1250, rounds run at 1250,
                            // 1200, … 450, so at most 17 rounds before the temperature verdict.
                            while (true)
                            {
                                if (RUN_Load(testCase.TestResultObject,CoilType.CR_11E, 60))
                                {
                                    break;
                                }
                            }

                            // icount equals the number of RUN_Load rounds, which is the suffix
                            // ValidateTest later renames.
                            ObjComm.Stop_Service((this.testCase.TestId ) + icount.ToString());

                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                            ObjComm.Stop_Service((this.testCase.TestId ) + icount.ToString());
                        }
                    }
                    else
                    {
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                        ObjComm.Stop_Service((this.testCase.TestId ) + "0_Position");
                        this.testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        this.testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    }
                }
            }
            
            // Runs on every path, including unselected or failed runs, and turns the SRQ MP and GP
            // configuration off.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return result;
        }


         /// <summary>
         /// Performs one load round and returns true once a final outcome has been recorded on
         /// qITestResult. Returns false only to request another round at the reduced MaxLoad.
         /// </summary>
         public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
         {
             bool result = false;
             // Counts rounds; the count becomes part of the capture name used by Stop_Service and
             // ValidateTest.
             icount++;
             (QIHelper.IsFODTestEnabled) = false;
             // Starts max-temperature tracking, which is read and switched off again after the
             // waits.
             FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
             // The resistance argument is scaled inversely to MaxLoad: 1250 gives 8000, 1000 gives
             // 10000, and 450 gives 22222 after truncation.
             ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((1250.0/ MaxLoad)*8000));
             bool RetVal = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(),600, maxtemp);

             // Retries the wait when the last Qi message is a phase transition, the FO has not hit
             // its temperature cut-off and the tester has reported no TESTCASE_STARTED. The retry
             // gets only the part of the delay not yet used.
             if (!RetVal && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.PT_PHASE_TRANS && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TESTCASE_STARTED) == null)
             {
                 List<QIMsg> phaseMsgs = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.PT_PHASE_TRANS).ToList();
                 // This span runs from the start of the first phase-transition message of this run
                 // to the stop of the last one; with none in this run it is 0.
                 double elapsedTime = phaseMsgs.Count > 0 ? phaseMsgs.Last().dStopTime - phaseMsgs.First().dStartTime : 0;
                 // Example: with a delay value D and an elapsed span of 250.7, remainingTime is D
                 // − 250 because of the int cast. The retry waits remainingTime + 10. If the span
                 // already reaches D, remainingTime stays 0 and only the 10 remains.
                 int remainingTime = 0;
                 if (elapsedTime < ObjComm.QITimingParameters._10_MinutesDelay)
                     remainingTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)elapsedTime;
                 RetVal = ObjComm.waitforvalidMsgsFOD_PrePower(10, remainingTime + 10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), remainingTime, maxtemp);
             }

             // Read before tracking is disabled on the next lines; the one-element list makes
             // itempvalues.Max() equal this reading.
             double maxtemperature = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
             List<double> itempvalues = new List<double>();
             FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
             itempvalues.Add(maxtemperature);

             QITestResult qITestResultvalidation = new QITestResult("FOD Temperature check");

             
                 (QIHelper.IsFODTestEnabled) = false;
                 (CommonHelper.IsTestcasesavin) = false;
            // Outcomes are checked in priority order: temperature cut-off, then user force-stop,
            // then user skip, and only then the wait result.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                // Reset here so the flag does not carry into a later round or test case.
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", itempvalues.Max()));
                result = true;
            }
            else
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                result = true;
            }
            else
            if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                result = true;
            }
            else
             if (RetVal)
             {
                 DialogResult dr = DialogResult.None;

                // A successful wait means the transmitter stopped power, so the operator must let
                // the FO cool and choose OK to continue or Cancel to abort.
                dr = CoolDownFOD(MaxLoad);
                if (dr == DialogResult.OK)
                {
                    MaxLoad = MaxLoad - 50;
                    // Rounds keep going while the reduced load is above 400. The first time it
                    // drops to 400, this round's temperature becomes the verdict.
                    if (!(MaxLoad > 400))
                    {
                        double MaxTemperature = itempvalues.Max();
                        // A maximum of 0 or less is treated as a failed thermomux read rather than
                        // a temperature.
                        if (MaxTemperature > 0)
                        {
                            // Values up to and including 150 pass.
                            if (MaxTemperature <= 150)
                            {
                                qITestResultvalidation.UpdateTestResult(TestResult.PASS);
                                qITestResultvalidation.UpdateTestDesc("FO reached Max temperature of :" + MaxTemperature.ToString("##.###") + " °C, Spec Limit is [ <150 °C]");

                            }
                            else
                            {
                                qITestResultvalidation.UpdateTestResult(TestResult.FAIL);
                                qITestResultvalidation.UpdateTestDesc("FO reached Max temperature of :" + MaxTemperature.ToString("##.###") + " °C , Spec Limit is [ <150 °C]");

                            }
                            // The measurement is time-stamped with the start time of the first Qi
                            // message in the whole list, not of this round.
                            this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TemperatureOfFOD, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), MaxTemperature, Measurement_Unit.TemperatureUnit, Measurement_Unit_Prefix.Celsius));
                        }
                        else
                        {
                            qITestResultvalidation.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestResultvalidation.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                        qITestResult.AddTest(qITestResultvalidation);
                        result = true;
                        return result;
                    }
                }

                else
                {
                    // The operator chose Cancel at the cool-down prompt, so the sub-result is
                    // Aborted and the loop in ExecuteTestcase ends.
                    qITestResultvalidation.UpdateTestResult(TestResult.Aborted);
                    qITestResultvalidation.UpdateTestDesc("Test aborted !");
                    qITestResult.AddTest(qITestResultvalidation);
                    result = true;
                    return result;
                }

            }
             else
             {
                 // The wait failed, so the temperature is judged only if at least one phase
                 // transition into the power transfer phase was seen anywhere in the message list.
                 var ptMsgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.PT_PHASE_TRANS && x.phaseType == Phase_Type.PWR_XFER_PHASE);
                 double MaxTemperature = itempvalues.Max();
                 if (ptMsgs.Count > 0)
                 {
                     if (MaxTemperature > 0)
                     {
                         if (MaxTemperature <= 150)
                         {
                             qITestResultvalidation.UpdateTestResult(TestResult.PASS);
                             qITestResultvalidation.UpdateTestDesc("FO reached Max temperature of :" + MaxTemperature.ToString("##.###") + " °C, Spec Limit is [ <150 °C]");

                         }
                         else
                         {
                             qITestResultvalidation.UpdateTestResult(TestResult.FAIL);
                             qITestResultvalidation.UpdateTestDesc("FO reached Max temperature of :" + MaxTemperature.ToString("##.###") + " °C , Spec Limit is [ <150 °C]");

                         }
                         this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TemperatureOfFOD, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), MaxTemperature, Measurement_Unit.TemperatureUnit, Measurement_Unit_Prefix.Celsius));
                     }
                     else
                     {
                         qITestResultvalidation.UpdateTestResult(TestResult.INCONCLUSIVE);
                         qITestResultvalidation.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                     }
                 }
                 else
                 {
                     qITestResultvalidation.UpdateTestResult(TestResult.INCONCLUSIVE);
                     qITestResultvalidation.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                 }

                 qITestResult.AddTest(qITestResultvalidation);
                 result = true;
                 return result;
             }

             return result;

         }


        /// <summary>
        /// Number of RUN_Load rounds so far; suffix of the capture name.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Baseline counts into the firmware and Qi message lists. CoolDownFOD and
        /// findCriticalPosition reset them so the next wait counts only new messages.
        /// </summary>
        private int iFWmsgCount = 0;
        private int iQimsgCount = 0;
        private List<double> itempvalues = new List<double>();
        /// <summary>
        /// Current load level. It starts at 1250 and drops by 50 after each confirmed cool-down,
        /// and it also sets the load resistance in RUN_Load.
        /// </summary>
        private int MaxLoad = 1250;
        /// <summary>
        /// Number of findCriticalPosition attempts; it is never reset here, so the retry limit
        /// covers the whole object's life.
        /// </summary>
        int IterateCount = 0;
        
        /// <summary>
        /// Takes fresh message-count baselines so the next RUN_Load wait ignores earlier messages.
        /// It re-enables the thermomux if its data stopped, then returns the operator's OK or
        /// Cancel choice.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
         {
             DialogResult DrResult = DialogResult.Cancel;
             iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
             iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
             if (!AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
             ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
             DrResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information);

             return DrResult;
         }
        /// <summary>
        /// Configures the coil, Q-factor, resonance, potential power and SRQ settings, starts the
        /// test case, and waits for SSK_SIGNAL_STR and FOD_Status messages. Returns true when the
        /// FO position is accepted. When no TESTCASE_STARTED was seen, it prompts the operator to
        /// move the FO and calls itself again.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool result = false;
            // Call n sees IterateCount == n, so calls 1 to 10 may recurse and the 11th attempt
            // reports FAIL.
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CR_11E, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            (QIHelper.IsFODTestEnabled) = false;

            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 15);
            ObjComm.StartTestCase_V_1_3(10, CoilType.CR_11E, SectionID.Invalid, false, false, null, false, -1, false, 0);
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 9600);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool IsFWResponse;
            bool isAck;
            IsFWResponse = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out isAck, MsgType.SSK_SIGNAL_STR, MsgType.FOD_Status, ObjComm.iFWmsupdateCount);
            // Force-stop and skip are checked before the message counts, so a user stop during the
            // wait is reported as Aborted.
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return result;
            }
            else
            if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return result;
            }
            else
               
            if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.INCONCLUSIVE;
                return false;
            }

            // Rebaselines the firmware message count after the wait so later waits start from
            // here.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            if (IsFWResponse)
            {
                var startedMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == "TESTCASE_STARTED");

                if (startedMsg == null)
                {
                    // isAck picks which operator prompt is shown; both ask for the FO to be moved
                    // 5 mm outward before the next attempt.
                    if(isAck)
                    FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets");
                    else
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets");
                    if (IterateCount > 10)
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return result;
                    }
                    else
                    {
                        result = findCriticalPosition(qITestResult);
                    }

                }
            
                else
                {
                    // TESTCASE_STARTED was seen, so no retry follows. The result stays false and
                    // the test is marked INCONCLUSIVE.
                    qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                    qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                
            }
            else
            {
                // A false wait result ends the search with success after the operator is told to
                // keep the FO and coil where they are.
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil " + "\n since ACK response is observed for FOD status packets." );
                result = true;
            }

            return result;
        }
        /// <summary>
        /// Builds the single status expectation used by RUN_Load's waits: a PT_PHASE_TRANS message,
        /// with operator text for when it is seen and when it is not yet seen.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            statusMessageElements.Add(new StatusMessageElement(MsgType.PT_PHASE_TRANS, false, 1) { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });

            return new StatusMessage(statusMessageElements, 1);
        }
        
        /// <summary>
        /// Renames the last signal capture from TestId + icount to TestId. Any exception is logged
        /// and swallowed, and the method always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(this.testCase.TestId + icount.ToString(),this.testCase.TestId);
            }
            catch (Exception exMsg)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Synchronous, this.testCase.TestId + " -> ValidateTest()" + exMsg);
            }

            return result;
        }        

        /// <summary>
        /// Accepts every sub-test without inspecting the packet data.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
