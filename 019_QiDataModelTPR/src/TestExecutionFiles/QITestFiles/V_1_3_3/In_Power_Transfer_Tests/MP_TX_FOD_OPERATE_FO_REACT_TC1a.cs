/*
 * Runs a foreign-object temperature test on a power transmitter. The operator connects the thermal
 * probes, and the tester is set up for the chosen coil with FOD and ping offsets. Once stable
 * power transfer is reached, the operator inserts the foreign object while the code waits and
 * records the peak temperature. ExecuteTestcase drives RUN_Test with an 80 °C limit, stores the
 * captured messages for validation and then switches the SRQ settings off again. RUN_Test writes
 * PASS, FAIL or Error into the result it is given, and AddStatusMsgs builds the status check used
 * while waiting.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_FOD_OPERATE_FO_REACT_TC1a : TCExecutionAbstract
    {
        /// <summary>
        /// Receives the peak temperature of each run that reaches the detach stage in RUN_Test.
        /// </summary>
        private List<double> itempvalues = new List<double>();
        /// <summary>
        /// Passed as the message-count argument to every wait call in RUN_Test; nothing in this
        /// class changes it from 0.
        /// </summary>
        private int iFWmsgCount = 0;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool isError = false;
            int iRetCnt = 0;

            // The probe prompt comes before the selection check, so the operator sees it even when
            // the case is not selected.
            WebUIMessageReply result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // The shared skip flag is cleared before the run so that the wait helpers start
                // from a non-skipped state.
                CommonHelper.IsSkip_testCase = false;
                // 80 is the temperature limit in °C; the check in RUN_Test is strict, so a peak of
                // 79.9 passes and 80.0 fails.
                RUN_Test(this.testCase.TestResultObject, CoilType.TPR__MP3_FOD, 80);
                // Messages are collected after RUN_Test returns, whatever its outcome, and
                // ValidateSubTest later checks whether any helper was stored.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NA, CoilType.TPR__MP3_FOD));
                // Turns off the SRQ settings that RUN_Test enabled; this also runs when the
                // thermomux check failed and they were never enabled.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
            }
            // Stays false; the real outcome is carried by the test result object that RUN_Test
            // updates.
            return isError;
        }

        public override bool ValidateTest()
        {
            bool isError = false;
            return isError;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isError = false;
            try
            {
                // The child result takes the test ID as a prefix and is attached to qITest whether
                // or not validation data exists.
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : ", 1);
                if (qIvalidationhelpers.Count > 0)
                {
                }
                else
                {
                    // With no stored validation helper, the parent result becomes Error and asks
                    // for a re-run.
                    qITest.UpdateTestResult(TestResult.Error);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
                qITest.AddTest(qITestResult, true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return isError;
        }

        /// <summary>
        /// Returns true when the temperature stream check fails and false otherwise; the verdict
        /// itself is written into qITestResult.
        /// </summary>
        public bool RUN_Test(QITestResult qITestResult, CoilType coil, int MaxTemp)
        {
            bool iscom_established = false;
            // Four T channels and two Ta channels are requested from the measurement service.
            List<MeasurementChannels> lstmeasurement = new List<MeasurementChannels>();
            lstmeasurement.Add(MeasurementChannels.T1);
            lstmeasurement.Add(MeasurementChannels.T2);
            lstmeasurement.Add(MeasurementChannels.T3);
            lstmeasurement.Add(MeasurementChannels.T4);
            lstmeasurement.Add(MeasurementChannels.Ta1);
            lstmeasurement.Add(MeasurementChannels.Ta2);

            // The data manager is reset before the service starts, so the stream flags and maximum
            // temperature belong to this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, lstmeasurement, true, 495);
            // Both streaming flags must be set after the service starts; otherwise the thermomux
            // error branch runs.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, enUartEnable: true, enHWCoilAction: true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(enConfigureRefQ_Factor: true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(enResonanse_Freq: false, 2);
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.ShowMessage("Place the TPR#MP3 coil along with RFO#3 such the Foreign Object is located at maximum offset position i.e FOpos= Offset_max, let it enter Power Transfer phase"
                    , FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // Max-temperature tracking starts before power transfer, so the recorded peak
                // covers placement, insertion and detach.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)(byte)QIHelper.PotentialPowerValue);
                // Communication phase
                ObjComm.StartTestCase_V_1_3(7, coil, SectionID.TestSetup, true, false);
                // X and Y positions pair by index, giving the ping offsets (335, 0), (500, -0.3)
                // and (750, -0.3).
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(
                                EnableFOD: true,
                                PingXposition: new List<int> { 335, 500, 750 },
                                PingYposition: new List<double> { 0, -0.3, -0.3 });
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Stable tx phase

                if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, AddStatusMsgs(), true))
                {
                    FWAppObj.FWHost.ShowMessage("Without lifting the TPR#MP3, quickly insert the Foreign Object[RFO#3] between the Power Transmitter Product such that the Foreign Object is centered with the coil of the TPR and click okay"
                    , FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    // Fo detach
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._2_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._30SecondsDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    // Tracking stops after both detach waits, so MaxTemperatureValue is read as
                    // the peak over the whole insertion period.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                    double maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    itempvalues.Add(maxtemp);
                    // fodReachedMaxTemp is a shared static flag; it is cleared here so that a
                    // later test does not inherit a forced stop.
                    if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                        // The timestamp comes from the first captured message; the
                        // null-conditional chain yields a null string when no messages exist.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FODTempreading, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.CELCIUS, Measurement_Unit_Prefix.n));
                    }
                    else
                    {

                        // With MaxTemp 80, a peak of 72.4 gives PASS and exactly 80 gives FAIL.
                        if (maxtemp < MaxTemp) qITestResult.UpdateTestResult(TestResult.PASS);
                        else qITestResult.UpdateTestResult(TestResult.FAIL);
                        // The "##.###" format drops leading and trailing zeros, so 45.1234 prints
                        // as 45.123 and 0.5 prints as .5.
                        qITestResult.UpdateTestDesc("FO's temperature is :" + maxtemp.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp.ToString() + " °C]", -1);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FODTempreading, ObjComm?.m_StrmSrv?.QiMsgList?.FirstOrDefault()?.dStartTime.ToString(), maxtemp, Measurement_Unit.CELCIUS, Measurement_Unit_Prefix.n));
                    }
                }
                else
                {
                    // Reached when stable power transfer is not confirmed; the first FOD status
                    // message in the capture is used to explain why.
                    QIMsg imsg1 = ObjComm.m_StrmSrv.QiMsgList.Find((QIMsg x) => x.msgType == MsgType.QI_FOD_STATUS);
                    if (imsg1 != null)
                    {
                        // Looks at the message right after the FOD status; an Unknown-type reply
                        // is reported as a NAK from the transmitter.
                        QIMsg imsg2 = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, imsg1, false, MsgDecodedEnum.BPP);
                        if (imsg2 != null && imsg2.msgType == MsgType.Unknown)
                        {
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Power Transmitter responded NAK for FOD status Message", -1);
                        }
                        else
                        {
                            // When the reply is recognised or missing, the failure is reported as
                            // not entering power transfer.
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                        }
                    }
                    else
                    {
                        // Without any FOD status message, the same power-transfer error text is
                        // used.
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                    }
                }
                // The service is stopped on both outcomes of the stable-phase wait.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                iscom_established = true;
                // The service is stopped here too, because Start_Service ran before the streaming
                // check.
                ObjComm.Stop_Service(testCase.TestId);
                qITestResult.UpdateTestResult(TestResult.Error);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
            }
            return iscom_established;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> item = new List<StatusMessageElement>();
            // The single expected element is a power transfer status message, decoded as BPP.
            StatusMessageElement QI_POWERTRANSFERMSG = new StatusMessageElement(MsgType.QI_POWER_TRANSFER_STATUS, false, 1, MsgDecodedEnum.BPP
                );
            // Operator texts shown while waiting, for when the status message is received and when
            // it is still missing.
            QI_POWERTRANSFERMSG.strReceivedExpData = "Tester established Communication with BSUT.";
            QI_POWERTRANSFERMSG.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            item.Add(QI_POWERTRANSFERMSG);
            // Wraps the one-element list in the StatusMessage that the wait helpers receive.
            return new StatusMessage(item, 1);
        }
    }
}
