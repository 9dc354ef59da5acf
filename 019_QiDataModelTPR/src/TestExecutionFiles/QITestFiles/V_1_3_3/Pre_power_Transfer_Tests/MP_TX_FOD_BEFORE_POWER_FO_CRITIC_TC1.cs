/*
 * Runs a foreign-object heating test before power transfer. The operator places a test receiver
 * coil together with a foreign object on the transmitter, and the object's peak thermomux
 * temperature is checked against a limit. ExecuteTestcase first calls findCriticalPosition, which
 * reconfigures and restarts the tester and asks the operator to move the object outward, retrying
 * recursively until a position counts as critical. It then calls RUN_Load repeatedly; each pass
 * applies a load derived from MaxLoad, waits for messages and temperature, and asks for a
 * cool-down through CoolDownFOD before MaxLoad is lowered by 50. The fields icount, iFWmsgCount,
 * iQImsgCount, MaxLoad and IterateCount carry state across these calls, and ValidateTest later
 * renames the last signal capture using icount.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;


// Framework
using AppFrameWork;
using TelroTra;
using LordeLix;
using TelbeTix;
using QiDataResultsModel;
#endregion

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Counts RUN_Load calls. The service stop in ExecuteTestcase and the rename in
        /// ValidateTest both build the capture name from TestId plus this count, so they must see
        /// the same value.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Baseline list lengths that are passed into the message waits; iQImsgCount also skips
        /// older QI messages when capability packets are timed. CoolDownFOD resets both baselines
        /// before each further loaded run.
        /// </summary>
        int iFWmsgCount = 0;
        int iQImsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Starts at 800 and drops by 50 after each accepted cool-down. RUN_Load turns it into a
        /// resistance argument of (7000 / MaxLoad) * 1000, truncated: 800 gives 8750 and 750 gives
        /// 9333. The test concludes once it reaches 400.
        /// </summary>
        int MaxLoad = 800;
        /// <summary>
        /// Counts findCriticalPosition attempts, including recursive ones. It is not reset anywhere
        /// in this class, so the cap of 10 applies to the whole lifetime of this object.
        /// </summary>
        int IterateCount = 0;
        /// <summary>
        /// Nothing is prepared before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }

        /// <summary>
        /// No preconditions are checked, so this always returns true.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }


        /// <summary>
        /// Returns Bresult, which this method never changes from false, so the outcome is reported
        /// only through the test result object and the validation helpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool Bresult = false;
            
            System.Windows.Forms.DialogResult ret;
            iFWmsgCount = 0;
            // Streaming must be on before the thermal data check below; if the thermomux delivers
            // no data, the test ends as NA.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            ret = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                       FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                       System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);

            // Only a selected test case runs; otherwise nothing is started and false is returned.
            if (testCase.TestResultObject.m_IsSelected)
            { 
                
                string foName = ObjComm.objhelper.GetFONameFor230Popup();
                ret = FWAppObj.FWHost.ShowMessage("Place the TPR#1F simultaneously with the Foreign Object("+ foName + ") on the Power Transmitter then click Ok.",
                                            FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                                                System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);
                if (ret == System.Windows.Forms.DialogResult.OK)//----------------6.3.2.4
                {

                    // FOD testing is switched off here and again inside each helper before the
                    // tester is started.
                    QIHelper.IsFODTestEnabled = false;
                    List<MeasurementChannels> mesurementID = new List<MeasurementChannels>()
                {
                    MeasurementChannels.TX_InputPower, MeasurementChannels.TX_OutputPower, MeasurementChannels.TX_CoilVoltage,
                    MeasurementChannels.TX_CoilCurrent, MeasurementChannels.TX_ExchangedPower, MeasurementChannels.TX_Efficiency
                };
                    // The service starts under TestId + "0_Position", while the later stops use
                    // TestId + icount, the name that ValidateTest then renames to TestId.
                    ObjComm.Start_Service(testCase.TestId + "0_Position", mesurementID);
                    if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        // True means the operator has fixed the object at a position where ACK
                        // responses to FOD status packets were seen. False means
                        // findCriticalPosition has already written the reason into the result.
                        if (findCriticalPosition(testCase.TestResultObject))
                        {
                            
                            QIHelper.CurrentTestID = testCase.TestId;
                            
                            // Baseline for the first loaded run; later runs get a fresh baseline
                            // from CoolDownFOD.
                            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                            //Execute TC----------------------
                            CommonHelper.IsSkip_testCase = false;   
                            // RUN_Load returns false only when a cool-down was accepted and
                            // MaxLoad is still above 400, so the loop repeats at the next lower
                            // MaxLoad. Starting from 800, that gives eight loaded runs (800 down
                            // to 450) before the final temperature check.
                            while (true)
                            {
                                if (RUN_Load(testCase.TestResultObject, CoilType.TestPoint1F, 60))
                                    break;
                            }
                            //Execute TC----------------------
                            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                            // Validation data is attached under subtest1 whichever way the
                            // position search ended.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.subtest1, CoilType.TPR_1A));
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.subtest1, CoilType.TPR_1A));
                            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                        }
                    }
                    else
                    {
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.subtest1, CoilType.TPR_1A));
                        ObjComm.Stop_Service(testCase.TestId + "0_Position");
                        testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    }
                }
                
            }
                return Bresult;
        }


        /// <summary>
        /// Applies one load level, waits for the transmitter, then records the temperature check.
        /// Returns true when the test case is finished, and false when another run at a lower
        /// MaxLoad should follow.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {

            bool Bresult = false;
            // Incremented at the start of each run, so the stop in ExecuteTestcase uses the count
            // of the last run.
            icount++;
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((7000d / MaxLoad) * 1000d));
            
           
            // The first wait gets the full ten-minute timing parameter; a false result may trigger
            // the top-up wait below.
            bool ret = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(),600, maxtemp);
           
            // The second wait runs only when the first wait failed, the latest QI message is still
            // a capability packet, and neither the helper flag nor an assertion message reports
            // over-temperature.
            if(!ret && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.MsgID_CAPABILITY_PKT && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.MAX_TEMPRATURE) == null)
            {
                var msgIDI = ObjComm.m_StrmSrv.QiMsgList.Skip(iQImsgCount).Where(x => x.msgType == MsgType.MsgID_CAPABILITY_PKT).ToList();

                // Time spanned by the capability packets received since the baseline, from the
                // first packet's start to the last packet's stop; zero when none were found.
                double TimetoComplete = msgIDI.Count > 0 ? msgIDI.Last().dStopTime - msgIDI.First().dStartTime : 0; //less than 3min (normally)
                int delay = 0;
                if( TimetoComplete < ObjComm.QITimingParameters._10_MinutesDelay)
                {
                    // Tops the run up to the full parameter. For example, if the parameter were
                    // 600 and 150 had elapsed, delay would be 450 and the second wait would get
                    // 460. When the elapsed time already reaches the parameter, delay stays 0.
                    delay = ObjComm.QITimingParameters._10_MinutesDelay - (int)TimetoComplete;
                }
                ret = ObjComm.waitforvalidMsgsFOD_PrePower(10, delay + 10, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), delay, maxtemp);
            }

            // Peak reading tracked since EnableTempMaxValue was set. FO_Temp holds only this
            // value, so FO_Temp.Max() below equals refTemp.
            double refTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> FO_Temp = new List<double>();

            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            FO_Temp.Add(refTemp);

            QITestResult TempCheck = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;

            // The over-temperature flag takes priority over user stop and skip. It is cleared here
            // so it does not carry into a later test.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;               
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FO_Temp.Max()));
                return Bresult = true;
            }

            // Force stop and skip both end the loop in ExecuteTestcase with an NA result.
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NA);
                return Bresult = true;
            }
            if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NA);
                return Bresult = true;
            }
            // After a successful wait, the operator must cool the object before the next load
            // level is applied.
            if (ret)
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
                result=CoolDownFOD(MaxLoad);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // For example, each accepted cool-down from 800 subtracts 50; after the run at
                    // 450 this reaches 400 and the check below concludes. Higher values fall
                    // through to the final return false.
                    MaxLoad -= 50;
                    if (MaxLoad <= 400)
                    {
                        
                        // Only this run's reading is judged, because FO_Temp is rebuilt on every
                        // call.
                        double Maxtemp_1 = FO_Temp.Max();

                        // A reading equal to maxtemp passes.
                        if (Maxtemp_1 <= maxtemp)
                        {                           
                            TempCheck.UpdateTestResult(TestResult.PASS);
                            TempCheck.UpdateTestDesc("FO reached Max temperature of :" + Maxtemp_1.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {                          
                            TempCheck.UpdateTestResult(TestResult.FAIL);
                            TempCheck.UpdateTestDesc("FO reached Max temperature of :" + Maxtemp_1.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        // The measurement's time argument is the start time of the first QI
                        // message in the list.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MAXIMUM_TEMPERATURE_DETECTED, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), Maxtemp_1, Measurement_Unit.degC, Measurement_Unit_Prefix._UNIT_ONE));
                        qITestResult.AddTest(TempCheck);
                        Bresult = true;
                        return Bresult;
                    }
                }
                else
                {
                    
                    // Any answer other than OK at the cool-down prompt ends the test as NA.
                    TempCheck.UpdateTestResult(TestResult.NA);
                    TempCheck.UpdateTestDesc("Test aborted !");
                    qITestResult.AddTest(TempCheck);
                    Bresult = true;
                    return Bresult;
                }
            }
            else
            {
                // Searches the whole QI list, not only messages after the baseline, for capability
                // packets in the power transfer phase. When none are found, the temperature is not
                // judged.
                List<QIMsg> list = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.MsgID_CAPABILITY_PKT && x.phaseType == Phase_Type.Power_transfer_Phase);

                double Maxtemp_2 = FO_Temp.Max();
                if (list.Count > 0)
                {
                    if (Maxtemp_2 <= maxtemp)
                    {

                        TempCheck.UpdateTestResult(TestResult.PASS);
                        TempCheck.UpdateTestDesc("FO reached Max temperature of :" + Maxtemp_2.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                    }
                    else
                    {
                       
                        TempCheck.UpdateTestResult(TestResult.FAIL);
                        TempCheck.UpdateTestDesc("FO reached Max temperature of :" + Maxtemp_2.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                    }
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MAXIMUM_TEMPERATURE_DETECTED, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), Maxtemp_2, Measurement_Unit.degC, Measurement_Unit_Prefix._UNIT_ONE));
                }
                else
                {
                    TempCheck.UpdateTestResult(TestResult.NA);
                    TempCheck.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                }
                
                // As in the other finishing branches, the TempCheck child is attached and true
                // ends the loop.
                qITestResult.AddTest(TempCheck);
                Bresult = true;
                return Bresult;
            }
            // Reached only after an accepted cool-down with MaxLoad still above 400.
            return Bresult;
        }

        /// <summary>
        /// Resets both message baselines to the current list lengths, so the counts passed into the
        /// next RUN_Load start from this point. It also turns the thermomux back on if its data
        /// stopped, and asks the operator to cool the object. OK continues the loop, while Cancel
        /// makes RUN_Load end the test.
        /// </summary>
        public System.Windows.Forms.DialogResult CoolDownFOD(double cutOffCurrent)
        {
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName,
                        System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
            return result;
        }

        /// <summary>
        /// Decides whether the current object position is critical. True means the wait failed and
        /// the operator is told to hold the position. Every false path first writes the reason into
        /// qITestResult, including a false passed up from a recursive call.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool isAbort = false;
            
            // Incremented before the cap check, so the first call counts as 1 and retries are
            // allowed through the tenth call. An eleventh attempt that still needs a move fails
            // with "Maximum retries".
            IterateCount++;
            // Each attempt fully reconfigures and restarts the tester, so a recursive retry
            // repeats the same setup with the object moved.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TestPoint1F, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.StartTestCase_V_1_3(7, CoilType.TestPoint1F, SectionID.V_1_2_Test_Point_1F,true );
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 300);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool ret = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, 
                                                                        out bool FODRegulation, 
                                                                        MsgType.outgoing_TEST_COMMAND_PKT, MsgType.PROP_TEST_START_PKT,
                                                                        ObjComm.iFWmsupdateCount);

            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NA);
                return isAbort;
            }

            if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NA);
                return isAbort;
            }

            // With no QI messages the transmitter never pinged, so the description is cleared and
            // the result is set to NA.
            if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.NA;
                return false;
            }

            // Baseline for assertion messages that the first RUN_Load wait receives.
            iFWmsgCount= ObjComm.m_StrmSrv.FWAserMsgList.Count;

            if (ret)
            {
      

                // A MAX_TEMPRATURE assertion anywhere in the list ends the search as NA instead of
                // asking for another move.
                AssersionMsg max_Temp = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.MAX_TEMPRATURE.ToString());
                if (max_Temp == null)
                {
                    //Show message of changing the position
                    if (FODRegulation)
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    else
                    FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    // The recursive call's result becomes this call's result, so the deepest
                    // attempt decides the outcome.
                    if (IterateCount <= 10)
                        isAbort = findCriticalPosition(qITestResult);
                    else
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return isAbort;
                    }
                }
                else
                {
                    qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                    qITestResult.UpdateTestResult(TestResult.NA);
                } 
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                // A failed wait is the condition the search looks for. The operator is told to
                // keep the object in place, and true lets ExecuteTestcase start the loaded runs.
                isAbort = true;
            }
            return isAbort;

        }

        /// <summary>
        /// Builds the status expectation passed to both waits in RUN_Load: a single capability
        /// packet element with two texts, chosen by whether that packet was received. A new
        /// instance is built on each call.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement stmsg = new StatusMessageElement(MsgType.MsgID_CAPABILITY_PKT, false, 1, MsgDecodedEnum.Configuration_CAP, null)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",
                
            };
            list.Add(stmsg);
            return new StatusMessage(list);
        }

        /// <summary>
        /// Renames the capture stored under TestId + icount to TestId. Exceptions are logged as
        /// critical rather than thrown, and false is returned in every case.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Accepts every subtest, since the outcome is already recorded in the result object.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

    }
}
