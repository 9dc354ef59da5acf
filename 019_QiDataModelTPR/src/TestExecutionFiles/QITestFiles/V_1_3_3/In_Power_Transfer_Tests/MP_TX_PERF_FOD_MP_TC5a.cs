/*
 * Runs a foreign-object heating test in which a receiver is held at a stepped-down load while the
 * transmitter's messages and the FOD temperature are logged for ten minutes per run.
 * ExecuteTestcase calls RUN_Load repeatedly until it returns true. Each pass starts a capture
 * service, runs a ten-minute session and reads the peak temperature. It then either records a
 * verdict or asks for a cool-down and lowers the shared MaxLoad field by 50 mA for the next pass.
 * ValidateTest later renames the last numbered capture to the plain test id, so it relies on
 * icount from the final run.
 */
using AppFrameWork;
using LordeLix;
using AppFrameWork;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_PERF_FOD_MP_TC5a : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        /// <summary>
        /// Target load current in mA. ExecuteTestcase overwrites it from the potential power before
        /// the first run, and RUN_Load lowers it after each cooled-down retry.
        /// </summary>
        double MaxLoad = 1250; //mA
        /// <summary>
        /// Run counter, increased at the start of each RUN_Load call. It suffixes the capture
        /// names, so each pass gets its own "_Run&lt;n&gt;" capture.
        /// </summary>
        int icount = 0;
        public override bool ExecuteTestcase()
        {
            bool IsTestComplete = false;
            // Streaming stays on for the whole loop. RUN_Load only proceeds when this flag and
            // TemperatureDataEnabled are both true, and it is switched off again after the loop.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;//thermomux enabled for temperature data streaming

            DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                           FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            if (testCase.TestResultObject.m_IsSelected == true)
            {

                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please place RFO#2 in between TPR#MP3 and Base Station and click Ok.", "",
                           "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);


                if (reply.ResponseButton == ResponseButton.OK)
                {
                    // Converts potential power into a current with the constant 12000. For
                    // example, a potential power of 15 gives 15 * 1000 / 12000 * 1000 = 1250 mA,
                    // the same as the field's initial value.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000d / 12000d * 1000d; //mA
                    CommonHelper.IsSkip_testCase = false;
                    // Repeats runs while RUN_Load returns false, which happens only after the
                    // operator confirms a cool-down at a load of 400 mA or more. Every other
                    // outcome returns true and ends the loop.
                    while(true)
                    {
                        if (RUN_Load(testCase.TestResultObject, CoilType.MPP_Power_Class__3_, 60) == true)
                            break;
                    }
                     // Reverses the SRQ configuration that RUN_Load switches on before each
                     // session.
                     ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
                     ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
                    // Queues validation data from the latest pre-power-transfer messages, tagged
                    // with the PMC MP subtest and the base coil.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.PMC__MP_TRUE_1, CoilType.BASE));


                }
                            
            }


            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return IsTestComplete;
        }

        /// <summary>
        /// Performs one ten-minute run at the current MaxLoad and records the outcome on
        /// qITestResult. It returns true when a final verdict, abort or incomplete state has been
        /// reached, and false only to request another run at a lower load. The coil argument is not
        /// read; the MPP power class 3 coil is selected directly. maxtemp is the temperature limit
        /// used both for the wait and for the pass/fail comparison.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool IsTestComplete = false;
            icount++;
            List<MeasurementChannels> check = new List<MeasurementChannels>() { MeasurementChannels.MU_Rx_current     ,
                                            MeasurementChannels.MU_Rx_Power       ,
                                            MeasurementChannels.MU_Rx_Voltage     ,
                                            MeasurementChannels.MU_Coil_to_coil_Efficiency,
                                            MeasurementChannels.MU_Temperature,
                                            MeasurementChannels.MU_Ripple};
                                        // Opens the capture for this run. Every exit path below
                                        // stops it under the name TestId + "_Run" + icount.
                                        ObjComm.Start_Service(testCase.TestId, check, true, 495);
            // Without live thermomux data no temperature verdict is possible, so the else branch
            // marks the test INCOMPLETE and ends the loop.
            if ((FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled))
            {
                IsTestComplete = true;
                //#generaldiscp Tx#1.17; FOD_FOD_NAK check for 10 mins, while doing it make load maximum of Approx 1.5A

                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true); //Remove actual power rx

                // Resets the tester and reconfigures the coil, reference Q factor and resonance
                // frequency while no receiver is on the base station. This is why the removal
                // prompt comes before these calls and the placement prompt after them.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MPP_Power_Class__3_);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq();
                QIHelper.IsFODTestEnabled = false;

                // Starts peak-temperature tracking, which is read and switched off right after the
                // ten-minute wait.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)(byte)QIHelper.PotentialPowerValue);

                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false); //Place actual power rx
                ObjComm.StartTestCase_V_1_3(4, CoilType.MPP_Power_Class__3_);
                //#generaldiscp Tx#1.19; It is recommended to have this at 40mohm to get 1.5 A used a relay with series inductor disconnected to have load~40 ohm.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0, -0.3, -0.3 });
                // Load resistance is the inverse of the MaxLoad formula. For example, 12000 / 1250
                // * 1000 = 9600, and after one 50 mA step 12000 / 1200 * 1000 = 10000. The result
                // is truncated to an int.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true,(int)((12000/MaxLoad)*1000));

                ObjComm.HwCoilAction(testCase.TestCaseEnum);


                // Blocks for up to ten minutes, expecting the identification message described by
                // AddStatusMsgs, with maxtemp passed as the temperature limit.
                bool IsValidMsgs = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);

                double MaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // The list only ever holds this one reading, so the Max() calls below return
                // MaxTemp.
                List<double> MaxTemperatures = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                MaxTemperatures.Add(MaxTemp);
                QITestResult qITestResult1 = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;


                // The checks run in order of precedence. An over-temperature stop fails the test,
                // too many digital ping retries passes it, and a run with no Qi messages at all is
                // marked incomplete. Only a run that produced messages falls through to the
                // IsValidMsgs evaluation.
                if (ModuleHelperTPR.fodReachedMaxTemp) //if in any case FOD reaches max temperature
                {
                    // Clears the shared flag so a later run or test does not see a stale
                    // over-temperature stop.
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)",FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                    testCase.m_MeasurementObj.Add((ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FO_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degC, Measurement_Unit_Prefix.n)));

                    return true; //to break out while loop

                }
                else if (CommonHelper.DigitalPingMaxRetry) //if in any case Inducing Digital ping exceed max retry point
                {
                    // Clears the shared flag before returning, for the same reason as the
                    // temperature flag above.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.PASS;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;  //Digital PIng retries exceeded
                }
                else if(ObjComm.GetupdatedQImsgs().Count >0)
                {

                }
                else
                {
                    // Clears any earlier description so only this reason is shown.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.INCOMPLETE;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }


                if (IsValidMsgs)
                {
                   

                    // The final verdict is taken only once the load has dropped below 400 mA.
                    // Starting from 1250 and stepping by 50, the load runs through 1250, 1200 …
                    // 400 and then 350, which gives at most 19 runs.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        double maxval = MaxTemperatures.Max();
                        // A reading equal to maxtemp still passes.
                        if (maxval <= maxtemp)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.FAIL);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }

                        testCase.m_MeasurementObj.Add((ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FO_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), maxval, Measurement_Unit.degC, Measurement_Unit_Prefix.n)));

                        qITestResult.AddTest(qITestResult1, true);
                        IsTestComplete = true;
                        return IsTestComplete;


                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());



                        DialogResult result = DialogResult.None;
                        // The operator waits for the FOD to return to ambient before the next run.
                        // OK lowers the load by 50 mA and returns false so the loop reruns, while
                        // Cancel records an aborted sub-result and ends the loop.
                        result = CoolDownFOD(MaxLoad);
                        if (result == DialogResult.OK)
                        {
                            MaxLoad = MaxLoad - 50;
                            IsTestComplete = false;
                            return IsTestComplete;

                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.Aborted);
                            qITestResult1.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(qITestResult1, true);
                            IsTestComplete = true;
                            return IsTestComplete;

                        }


                    }
                }
                else
                {
                    // The session did not end with the expected messages, so the outcome is
                    // decided from the captured message list.
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    // Identification messages seen during the power transfer phase show that power
                    // transfer was reached.
                    List<QIMsg> ActualTestMsgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.IdentificationMessage && x.phaseType == Phase_Type.Power_transfer_Phase);
                    QIMsg QIndt = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.HandoverRequest);
                    bool IsNAk = false;
                    if (QIndt != null)
                    {
                        // Looks at the received message that directly follows the first handover
                        // request and compares its type with a fixed value. A match is treated the
                        // same as reaching power transfer.
                        QIMsg QIbnak = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, QIndt, false, MsgDecodedEnum.Received);
                        if (QIbnak != null ? (int)QIbnak.msgType == 43752 : false)
                            IsNAk = true;
                    }
                    // In both cases a temperature verdict is recorded. Otherwise the transmitter
                    // never entered power transfer, which is marked INCOMPLETE if the firmware
                    // reported the data-bits status and PASS if it did not.
                    if (ActualTestMsgs.Count > 0 || IsNAk)
                    {
                        double maxval = MaxTemperatures.Max();
                        if (maxval <= maxtemp)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.FAIL);
                            qITestResult1.UpdateTestDesc("FO reached Max temperature of :" + maxval.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }


                        testCase.m_MeasurementObj.Add((ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FO_Temperature, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), maxval, Measurement_Unit.degC, Measurement_Unit_Prefix.n)));
                    }
                    else
                    {
                        var FWmsgs = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Data_bits_0_to_2_are_too_small_to_support_diget_ping.ToString());

                        if (FWmsgs != null) //test seq aborted
                        {
                            qITestResult1.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                        }

                        qITestResult1.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(qITestResult1, true);

                    IsTestComplete = true;
                    return IsTestComplete;

                }

            }
            else
            {
                IsTestComplete = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return IsTestComplete;

            }


        }


        /// <summary>
        /// Turns the thermomux streaming on if it is not already streaming, then shows an OK/Cancel
        /// prompt that includes the current in mA. Returns the operator's choice, which is Cancel
        /// unless the prompt returns something else.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
            "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return result;
        }

        /// <summary>
        /// Builds the single expected-status entry used during the ten-minute wait: one received
        /// identification message, with texts shown when it has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> QiMsgList2 = new List<StatusMessageElement>();
            //Desired status messages
            StatusMessageElement statuselement = new StatusMessageElement(MsgType.IdentificationMessage, false, 1, MsgDecodedEnum.Received);
            statuselement.strReceivedExpData = "Tester established Communication with BSUT."; //data is eg : "Message should reach tester, time interval = 1024 ms"
            statuselement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            QiMsgList2.Add(statuselement);
            return new StatusMessage(QiMsgList2, 1);
        }

        public override bool ValidateTest()
        {
            bool IsTestComplete = false;

            try
            {
                // Renames the capture from the last run (using the current icount) to the bare
                // test id. Any failure is only logged.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);


            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, this.testCase.TestId + " -> ValidateTest()" + Ex);
            }

            // Always returns false; verdicts are already written by RUN_Load.
            return IsTestComplete;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {


            // Accepts every subtest without checking it.
            return true;
        }
    }
}
