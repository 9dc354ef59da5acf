/*
 * Runs a pre-power-transfer heating check on a foreign object with the TPR#MP4 coil. The operator
 * places the object beside the coil and moves it outward until the transmitter acknowledges FOD
 * status packets. After that, loaded charging runs are timed while the thermomux tracks the peak
 * temperature. ExecuteTestcase starts the capture, calls findCriticalPosition (which calls itself
 * once per repositioning), then loops RUN_Load until it reports a verdict. Between runs,
 * CoolDownFOD waits for the operator and moves the message-list offsets iFWmsgCount and
 * iQimsgCount that the next RUN_Load waits from. Each completed run lowers MaxLoad by 50, and the
 * final peak temperature is compared with the 60 °C limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using AppFrameWork;
using TelbeTix;
using PelvoTec;
using TelroTra;
using LordeLix;
using JSONMapperEngine;
using QiDataResultsModel;
using System.Windows.Forms.DataVisualization.Charting;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2 : TCExecutionAbstract
    {
        #region global_variables

        /// <summary>
        /// Number of RUN_Load calls so far; it is the suffix of the capture name passed to
        /// Stop_Service and later to ChangeLastSignalCapturename.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Count of framework assertion messages already seen; the waits in RUN_Load only consider
        /// messages after this offset.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Count of Qi messages already seen; RUN_Load measures charge time only from messages
        /// after this offset, and CoolDownFOD moves it forward before each new run.
        /// </summary>
        int iQimsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Drives the load resistance in RUN_Load as 9000000 / MaxLoad. It starts at 555.555 and
        /// drops by 50 after each completed, confirmed run.
        /// </summary>
        double MaxLoad = 555.555;
        /// <summary>
        /// Counts findCriticalPosition attempts. It is never reset here, so the retry limit covers
        /// every call made on this instance.
        /// </summary>
        int IterateCount = 0;
        #endregion


        /// <summary>
        /// Nothing is needed before execution for this test case.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Accepts every setup without checking it.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns the local flag, which is not changed in this method; the verdict is written into
        /// testCase.TestResultObject instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bcurrentTestRes = false;
            iFWmsgCount = 0;
            // Temperature streaming is switched on before the probe prompt so thermomux data can
            // arrive by the time it is checked further down.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dp = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring " +
                "probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            if (testCase.TestResultObject.m_IsSelected)
            {


                string foName = ObjComm.objhelper.GetFONameFor230Popup();
                dp = AppFrameWork.FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(" + foName + ") on the Power Transmitter then click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (dp == DialogResult.OK)
                {
                    // FOD checking is switched off so the transmitter's response to the foreign
                    // object can be observed rather than acted on by the tester.
                    QIHelper.IsFODTestEnabled = false;
                    List<MeasurementChannels> lstChanls = new List<MeasurementChannels>()
                        {
                            MeasurementChannels.I_Avg,
                            MeasurementChannels.V_Avg,
                            MeasurementChannels.Q_factor,
                            MeasurementChannels.Frequency,
                            MeasurementChannels.T1,
                            MeasurementChannels.T2,
                        };

                    // Starts a capture named TestId + "0_Position" on the listed channels. Only
                    // the thermomux-failure branch stops it under that name; the other branches
                    // stop it with TestId + icount.
                    ObjComm.Start_Service(testCase.TestId + "0_Position", lstChanls, true, 495);
                    // Continues only if streaming is on and temperature data is actually arriving;
                    // otherwise the test ends INCONCLUSIVE.
                    if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        bool b = findCriticalPosition(testCase.TestResultObject);
                        if (b)
                        {
                            QIHelper.CurrentTestID = testCase.TestId;
                            // Snapshots the Qi message count so the first RUN_Load measures charge
                            // time only from messages that arrive after positioning.
                            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                            CommonHelper.IsSkip_testCase = false;
                            // RUN_Load returns false only when a loaded run finished, the operator
                            // confirmed cool-down and MaxLoad is still above 400. Each loop
                            // therefore repeats the run at a load 50 lower.
                            while (!RUN_Load(testCase.TestResultObject, CoilType.TPR_MP4, 60))
                                ;

                            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);

                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.TPR_1A));
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.TPR_1A));
                            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);
                        }
                    }
                    else
                    {
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.TPR_1A));
                        ObjComm.Stop_Service(testCase.TestId + "0_Position", null);
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                    }



                }


            }
            // Turns off the MP and GP SRQ settings that findCriticalPosition enabled; this runs
            // whether or not the test case was selected.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return bcurrentTestRes;
        }

        /// <summary>
        /// Performs one loaded charging run and returns true once a final result has been written
        /// to qITestResult. Returning false asks ExecuteTestcase to run again at the next lower
        /// MaxLoad.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bcurrentTestRes = false;
            icount++;
            QIHelper.IsFODTestEnabled = false;
            AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // The resistance is 9000 / MaxLoad * 1000, rounded by Convert.ToInt32. At 555.555 this
            // gives 16200, the same value findCriticalPosition uses. Later runs give 17802, 19756
            // and 22192.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, Convert.ToInt32(((9000.00 / (MaxLoad)) * 1000.00)));


            // First wait: it watches the Qi and assertion messages after the stored offsets for
            // charge status, and also watches the temperature against maxtemp.
            bool b = ObjComm.waitforvalidMsgsFOD_PrePower(10 /*in Seconds*/, ObjComm.QITimingParameters._10_MinutesDelay /*in seconds*/, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), 600 /*in seconds*/, maxtemp/*in deg.C*/);


            // Retries only when the wait failed while charging was still in progress (the last Qi
            // message is Charge_Status), with no over-temperature and no failed assertion.
            if (!b && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Charge_Status && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Failed) == null)
            {
                // Charge-status messages after the offset give the elapsed charging time, from the
                // first start time to the last stop time; with none, the elapsed time is 0.
                var chgResponses = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.Charge_Status).ToList();
                var chrgTestTime = chgResponses.Count > 0 ? chgResponses.Last().dStopTime - chgResponses.First().dStartTime : 0;
                int time = 0;
                // The second wait covers only what is left of the charge window. For example, a
                // delay of 600 with 450 already charged leaves 150, so the timeout passed is 160.
                // If the elapsed time already exceeds the delay, time stays 0.
                if (chrgTestTime < ObjComm.QITimingParameters._10_MinutesDelay)
                    time = ObjComm.QITimingParameters._10_MinutesDelay - (int)chrgTestTime;
                b = ObjComm.waitforvalidMsgsFOD_PrePower(10 /*in Seconds*/, time + 10 /*in seconds*/, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), time /*in seconds*/, maxtemp/*in deg.C*/);



            }
            // Reads the peak temperature before max tracking is switched off. The list holds only
            // this call's value, so the verdict reflects the latest run alone.
            double maxtempvalue = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> maxtemperatures = new List<double>();

            AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

            maxtemperatures.Add(maxtempvalue);
            QITestResult tmpcontainer = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;


            // An over-temperature stop takes priority over every other outcome. The flag is
            // cleared here so the next test starts without it.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", maxtemperatures.Max()), -1);
                return true;
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.NOT_RUN);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.NOT_RUN);
                return true;
            }
            else
            {

                // A successful wait means the transmitter kept charging for the whole window, so
                // the run is repeated at lower load after a cool-down, until MaxLoad reaches 400
                // or below.
                if (b)
                {
                    DialogResult dialogResult = DialogResult.None;
                    dialogResult = CoolDownFOD(MaxLoad);
                    if (dialogResult == DialogResult.OK)
                    {
                        // Runs occur at 555.555, 505.555, 455.555 and 405.555; after the fourth,
                        // MaxLoad becomes 355.555, which triggers the final verdict.
                        MaxLoad -= 50;
                        if (MaxLoad <= 400)
                        {
                            var maxtemp1 = maxtemperatures.Max();
                            // A peak of zero or below is treated as missing thermomux data, not as
                            // a temperature.
                            if (maxtemp1 > 0)
                            {
                                // A peak equal to the limit still passes: 60.0 passes and 60.5
                                // fails. "##.###" prints 58.1234 as "58.123".
                                if (maxtemp1 <= maxtemp)
                                {
                                    tmpcontainer.UpdateTestResult(TestResult.PASS);
                                    tmpcontainer.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                                else
                                {
                                    tmpcontainer.UpdateTestResult(TestResult.FAIL);
                                    tmpcontainer.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                                // The measurement is stamped with the start time of the first Qi
                                // message in the whole list.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Measurement_Temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxtemp1, Measurement_Unit.degC, Measurement_Unit_Prefix.None));

                            }
                            else
                            {
                                tmpcontainer.UpdateTestResult(TestResult.INCONCLUSIVE);
                                tmpcontainer.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                            }
                            qITestResult.AddTest(tmpcontainer, true);
                            bcurrentTestRes = true;
                            return bcurrentTestRes;
                        }

                    }
                    else
                    {
                        tmpcontainer.UpdateTestResult(TestResult.NOT_RUN);
                        tmpcontainer.UpdateTestDesc("Test aborted !", -1);
                        qITestResult.AddTest(tmpcontainer, true);
                        bcurrentTestRes = true;

                        return bcurrentTestRes;
                    }
                }
                else
                {
                    // Searches the whole Qi message list rather than only the part after the
                    // offset, so any earlier power-transfer charge status counts.
                    var chargestatuses = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Charge_Status && x.phaseType == Phase_Type.Power_transfer_Phase);

                    var maxtemp1 = maxtemperatures.Max();
                    if (chargestatuses.Count > 0)
                    {
                        if (maxtemp1 > 0)
                        {
                            if (maxtemp1 <= maxtemp)
                            {
                                tmpcontainer.UpdateTestResult(TestResult.PASS);
                                tmpcontainer.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            else
                            {
                                tmpcontainer.UpdateTestResult(TestResult.FAIL);
                                tmpcontainer.UpdateTestDesc("FO reached Max temperature of :" + maxtemp1.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Measurement_Temp, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxtemp1, Measurement_Unit.degC, Measurement_Unit_Prefix.None));

                        }
                        else
                        {
                            tmpcontainer.UpdateTestResult(TestResult.INCONCLUSIVE);
                            tmpcontainer.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                        }
                    }
                    else
                    {
                        tmpcontainer.UpdateTestResult(TestResult.INCONCLUSIVE);
                        tmpcontainer.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                    }
                    qITestResult.AddTest(tmpcontainer, true);
                    bcurrentTestRes = true;
                    return bcurrentTestRes;
                }

            }

            return bcurrentTestRes;
        }






        /// <summary>
        /// Prompts the operator to remove the coil and wait until the object has cooled to ambient
        /// before placing the coil again. The message offsets are reset first so the next RUN_Load
        /// ignores everything received before this point.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult res = DialogResult.Cancel;

            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            // Turns the thermomux back on if temperature data has stopped, so the next run can
            // read the peak again.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            res = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal " +
                "\nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once" +
                " FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return res;
        }



        /// <summary>
        /// Brings the transmitter to the FOD status stage with the object in place. It calls itself
        /// after each outward move of the object until the transmitter ACKs FOD status. It returns
        /// true only when that ACK is seen at a position.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool bcurrentTestRes = false;
            IterateCount++;
            // Resets the tester and configures coil, reference Q factor, potential power, SRQ and
            // load before each attempt, so every recursive call starts from the same setup.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_MP4, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;
            AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)5);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 5);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 5);
            ObjComm.StartTestCase_V_1_3(11, CoilType.TPR_MP4, SectionID.Pre_Power_Transfer, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.v1_2_20_Candidate_3);
            CommonHelper.IsTestcasesavin = false;

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 300, 300, 300 }, new List<double>() { 0, 0, 0 });
            // 16200 matches the first load RUN_Load applies at the initial MaxLoad.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 16200);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);

            // isBreak set means the expected Signal_Strength and FOD_Status exchange did not end
            // in an ACK; checksumFailure records whether FOD data packets were NAKed.
            bool isBreak = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out bool checksumFailure, MsgType.Signal_Strength, MsgType.FOD_Status, ObjComm.iFWmsupdateCount);

            // Force stop and skip are checked before the messages, so the user's choice wins over
            // any result.
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.NOT_RUN);
                return bcurrentTestRes;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.NOT_RUN);
                return bcurrentTestRes;
            }
            else if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc(string.Format("BSUT doesnot initiate Digital Ping"), -1);
                qITestResult.TestResult = TestResult.INCONCLUSIVE;
                return false;

            }
            else
            {
                // Later waits start from the assertion messages present after positioning.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                if (isBreak)
                {
                    AssersionMsg ASermsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Failed.ToString());
                    if (ASermsg == null)
                    {
                    if(checksumFailure)
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                       
                        // Attempt n carries IterateCount n, so attempts 1 to 10 may retry and the
                        // 11th fails. That gives at most eleven positions per instance.
                        if (IterateCount <= 10)
                            bcurrentTestRes = findCriticalPosition(qITestResult);
                        else
                        {
                            qITestResult.UpdateTestDesc("Maximum retries are done.", -1);
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return bcurrentTestRes;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase", -1);
                        qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                }
                else
                {
                    // An ACK for FOD status marks the critical position, so the operator is told
                    // to keep the object and coil where they are.
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    bcurrentTestRes = true;

                }

                return bcurrentTestRes;
            }
        }



        #region QITestMethods
        /// <summary>
        /// Builds the status expectation passed to both waits in RUN_Load: a single Charge_Status
        /// element with the texts shown for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement e1 = new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.Communications_Establised, null);
            e1.strReceivedExpData = "Tester established Communication with BSUT.";
            e1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(e1);
            return new StatusMessage(list, 1);
        }

        /// <summary>
        /// Renames the last capture from TestId + icount, the name used when the service was
        /// stopped, to plain TestId. A failure is only logged, and the method returns false.
        /// </summary>
        public override bool ValidateTest()
        {

            bool bcurrentTestRes = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }

            return bcurrentTestRes;
        }
        /// <summary>
        /// Packet-level sub-validation is not used by this test and always succeeds.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        #endregion
    }
}
