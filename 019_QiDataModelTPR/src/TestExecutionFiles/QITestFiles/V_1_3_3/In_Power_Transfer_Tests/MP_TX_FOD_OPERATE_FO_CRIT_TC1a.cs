/*
 * Runs a foreign-object temperature test on a power transmitter. The operator places the test
 * receiver with the object offset from the coil, then moves the object toward the centre while the
 * tester streams temperature and tracks the peak. ExecuteTestcase calls runTest. runTest can call
 * itself for up to ten re-runs when the transmitter stops power and no gap of 600 or more is found
 * in any attach-to-shutdown group. Each runTest call raises icount, so capture services are named
 * TestId_RunN. ValidateTest later renames the last such capture to the plain TestId. Verdicts go
 * to the QITestResult and measurements to testCase.m_MeasurementObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_FOD_OPERATE_FO_CRIT_TC1a : TCExecutionAbstract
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
            bool bRetValue = false;
            // This prompt comes before the selection check, so the operator sees the wiring
            // request even when the test case is not selected.
            WebUIMessageReply dr1 = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "",
             MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CommonHelper.IsSkip_testCase = false;
                CoilType coiltype = CoilType.TPRTx_MP3_withDesenseMicah_DynamicChip_coil_C3;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The 60 passed here is the temperature limit in °C: the peak must be strictly
                // below it to pass, and the same value goes on to the detach wait.
                bRetValue = runTest(testCase.TestResultObject, coiltype, 60);
                // Stores the captured messages with the same coil for sub-test validation;
                // ValidateSubTest in this class returns true without reading them.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Negotiation, CoilType.TPRTx_MP3_withDesenseMicah_DynamicChip_coil_C3));
            }
            // icount holds the number of the last run, including any recursive re-runs, so this
            // stops the most recent capture.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return bRetValue;
        }


        public override bool ValidateTest()
        {

            bool bRetValue = false;
            try
            {
                // Renames the capture of the latest run (TestId_RunN) to the plain TestId. The
                // method returns false whether or not this succeeds.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Live, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bRetValue;
        }

        /// <summary>
        /// Returns a new expectation on each call, holding one Rx_Fod_Status element and the
        /// operator texts for the received and not-received cases; the two waits in runTest each
        /// get their own instance.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> l_StatusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement l_test4 = new StatusMessageElement(MsgType.Rx_Fod_Status, false, 1, MsgDecodedEnum.Rx_FOD_Status);
            l_test4.strReceivedExpData = "Tester established Communication with BSUT.";
            l_test4.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            l_StatusMessageElement.Add(l_test4);
            StatusMessage dictionary_Ack = new StatusMessage(l_StatusMessageElement, 1);
            return dictionary_Ack;
        }

        /// <summary>
        /// Stays 0 in this class and is passed as the message count to both wait calls.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// icount rises on every runTest entry, re-runs included. RetryCount counts power stops
        /// with no gap and is never reset here, so it carries over between runs of the same
        /// instance.
        /// </summary>
        int icount = 0; int RetryCount = 0;
        public bool runTest(QITestResult qITestResult, CoilType coiltype, int MaxTemp)
        {
            bool bRetValue = false;
            try
            {
                icount = icount + 1;
                // Local list, so it holds at most one value per call and its Max() is that one
                // reading.
                List<double> itempvalues = new List<double> { };
                List<MeasurementChannels> l_OptChList = new List<MeasurementChannels>() { MeasurementChannels.Temperature_Channel1, MeasurementChannels.Temperature_Channel2, MeasurementChannels.Temperature_Channel_3, MeasurementChannels.Temperature_Channel_4, MeasurementChannels.AmbientTemperature_Channel_1, MeasurementChannels.AmbientTemperature_Channel_3 };
                string fo = ObjComm.objhelper.GetFONameFor230Popup();
                FWAppObj.FWHost.ShowMessage("Place the TPR#MP3" + " and " + fo + " on the Power Transmitter Product with the centre of the RFO at 50 mm from the centre of the TPR#MP3 coil and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                ObjComm.Start_Service(testCase.TestId, l_OptChList);
                // Both flags are read after the service starts. If either is false, runTest skips
                // to the INCOMPLETE branch, which returns true.
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);

                    // Peak tracking is switched on before power transfer starts, so
                    // MaxTemperatureValue covers the whole transfer until it is switched off after
                    // the read below.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                    QIHelper.IsFODTestEnabled = false;
                    QIHelper.isFODWithNoLoadRamp = true;
                    ObjComm.StartTestCase_V_1_3(9, coiltype, AppFrameWork.SectionID.Section_5_1_SPP_Establishment_Tx, true);
                    // The two lists pair by index: 335 gets offset 0, 500 gets -0.3 and 750 gets
                    // -0.3.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 335, 500, 750 }, new List<double> { 0, -0.3, -0.3 });
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);


                    // If no stable power transfer phase is seen within the 5-minute timeout,
                    // control goes to the diagnosis branch and bRetValue stays false.
                    if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, AddStatusMsgs(), false))
                    {
                        FWAppObj.FWHost.ShowMessage("Move " + fo + " towards center at rate of 1mm/5sec to centre until Power Transfer stops or RFO reaches center of the coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        // The same AddStatusMsgs expectation and MaxTemp limit are used as in the
                        // stable-phase wait, with 600 as an extra argument.
                        bool isWPCStopsPowerSignalSent = ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);

                        double itemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                        itempvalues.Add(itemp);
                        CommonHelper.IsTestcasesavin = false;
                        var groups = ObjComm.objhelper.GetAttachToShutdownGroups(ObjComm.m_StrmSrv.QiMsgList);
                        // A group counts only if it has more than two messages. It is flagged when
                        // the last message's start minus the first message's stop is 600 or more.
                        // Example: first stop 1000, last start 1700 gives 700, so the flag is set.
                        bool iscnt600msmissed = false;
                        foreach (List<QIMsg> l_Qilst in groups)
                        {
                            if (l_Qilst.Count > 2)
                            {
                                if (l_Qilst.Last().dStartTime - l_Qilst.First().dStopTime >= 600)
                                    iscnt600msmissed = true;
                            }
                        }
                        // Over-temperature is checked first and wins over both other outcomes. The
                        // flag is cleared so the next run does not inherit it.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                            ModuleHelperTPR.fodReachedMaxTemp = false;

                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", itempvalues.Max()));
                            // The detection-time measurement carries the first captured message's
                            // start time as text, together with the current peak temperature.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_DetectionTime, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Celcius, Measurement_Unit_Prefix.U_Micro));

                            bRetValue = true;
                        }
                        else if (isWPCStopsPowerSignalSent && !iscnt600msmissed)
                        {
                            // When power stopped and no gap was flagged, the capture is stopped.
                            // The operator then resets the setup and runTest runs again, and its
                            // result becomes this call's result.
                            RetryCount++;
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                            if (RetryCount <= 10)
                            {
                                FWAppObj.FWHost.ShowMessage("Let X represent the position that is 1 mm further from the centre of the TPR#MP3 coil than the position at which the Power Transmitter stopped the power transfer", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                                FWAppObj.FWHost.ShowMessage("Remove the TPR and RFO from the Power Transmitter Product, Reset to default position and fault conditions and click okay", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                bRetValue = runTest(qITestResult, coiltype, MaxTemp);
                            }
                            else
                            {
                                // Reached on the eleventh such outcome, because RetryCount is
                                // raised before the comparison with 10.
                                qITestResult.UpdateTestDesc("Tester reached maximum retries.");
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                bRetValue = false;
                                return bRetValue;
                            }
                        }
                        else
                        {
                            // The comparison is strict, so 59.9 passes and 60.0 fails against a
                            // limit of 60.
                            if (itemp < MaxTemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                            }
                            else { qITestResult.UpdateTestResult(TestResult.FAIL); }
                            // "##.###" drops leading and trailing zeros, so 0.5 prints as ".5" and
                            // 45.25 as "45.25".
                            qITestResult.UpdateTestDesc("FO's Max temperature is :" + itemp.ToString("##.###") + " °C" + ", Spec Limit is [ <" + MaxTemp + " °C]");
                            // Runs only when at least one group exists, and uses the start time of
                            // that group's first message.
                            if (groups.Count > 0) testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_DetectionTime, groups.First().First().dStartTime.ToString(), itemp, Measurement_Unit.Celcius, Measurement_Unit_Prefix.U_Micro));
                        }
                    }
                    else
                    {
                        // Looks for the first Start_Power_Transfer_ACK and then the next message
                        // decoded as Rx_FOD_Status. Only a FOD_Status_NAK there gives the NAK
                        // text; every path here ends INCOMPLETE.
                        QIMsg qIMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.Start_Power_Transfer_ACK);
                        if (qIMsg != null)
                        {
                            QIMsg sPT_msg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, qIMsg, false, MsgDecodedEnum.Rx_FOD_Status);
                            if (sPT_msg != null && sPT_msg.msgType == MsgType.FOD_Status_NAK)
                            {
                                qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                                qITestResult.UpdateTestDesc("Power Transmitter responded NAK for FOD status Message");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                                qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values");
                            }
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values");
                        }
                    }

                }
                else
                {
                    // Missing thermomux data returns true even though the result is INCOMPLETE.
                    bRetValue = true;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name, and bRetValue keeps whatever value
                // it had when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Live, MethodBase.GetCurrentMethod().Name + ex);
            }

            return bRetValue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
