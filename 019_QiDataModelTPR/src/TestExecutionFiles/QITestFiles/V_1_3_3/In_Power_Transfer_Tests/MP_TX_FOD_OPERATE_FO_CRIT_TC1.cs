/*
 * Runs a foreign-object operating-temperature test on coil CT12, with temperature probes read
 * through a thermomux. The operator places a test receiver and an object at an offset, and the
 * tester waits for stable power transfer. The operator then moves the object toward the centre
 * while the maximum temperature is tracked. runTest grades the run against a 60 °C limit. When the
 * transmitter stops power transfer, runTest asks for a reset and calls itself again, up to ten
 * retries, writing into the same result object. The fields icount and RetryCount persist across
 * those recursive calls. icount names each signal capture TestId_RunN, and ValidateTest renames
 * the last capture to the plain TestId.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Host = AppFrameWork.Host;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_FOD_OPERATE_FO_CRIT_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Instance state shared by ExecuteTestcase, ValidateTest and every recursive runTest call.
        /// iFWmsgCount is the message count handed to both wait calls.
        /// </summary>
        int iFWmsgCount = 0, icount = 0, RetryCount=0;
        /// <summary>
        /// The thermomux prompt is shown even when the case is not selected; Stop_Service then runs
        /// with whatever icount currently holds.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isAbortTest = false;
            WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                       "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Clears the shared skip flag before this case runs.
                CommonHelper.IsSkip_testCase = false;
                CoilType CoilID = CoilType.CT12;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                // 60 is the temperature limit in °C, received by runTest as MaxTemp.
                isAbortTest = runTest(testCase.TestResultObject, CoilID, 60);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.PHMTest, CoilID));
            }
            // Uses the current icount, which each runTest call has incremented, so this stops the
            // service of the last run.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount);
            return isAbortTest;
        }

        public override bool ValidateTest()
        {
            bool isAbortTest = false;
            try
            {
                // Must build the same name as the last Stop_Service so the rename finds that
                // capture. A failure is only logged and never aborts the test.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount, testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return isAbortTest;
        }
        /// <summary>
        /// Builds a new status message each call. It has one element expecting a CDR_0 response,
        /// with texts for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgelements = new List<StatusMessageElement>();
            StatusMessageElement statusMsgElement = new StatusMessageElement(MsgType.CDR_0, false, 1, MsgDecodedEnum.Response);
            statusMsgElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgelements.Add(statusMsgElement);
            StatusMessage msg = new StatusMessage(msgelements, 1);
            return msg;
        }
        public bool runTest(QITestResult qITestResult, CoilType coiltype, int MaxTemp)
        {
            bool isAbortTest = false;
            // The list is local to each call, so after a retry it holds only that run's maximum,
            // and FOdgrnttemplist.Max() equals TotalTempValue.
            List<double> FOdgrnttemplist = new List<double>();
            try
            {
                // Incremented before Start_Service so each attempt, retries included, gets its own
                // capture name.
                icount++;
                string fomsg = ObjComm.objhelper.GetFONameFor230Popup();
                FWAppObj.FWHost.ShowMessage("Place the TPR#7 and " + fomsg + " on the Power Transmitter Product with the centre of the RFO at 50 mm from the center of the TPR#7 coil and click Ok.");
                List<MeasurementChannels> measurementChannels = new List<MeasurementChannels>() { MeasurementChannels.MeasurementChannelID_1, MeasurementChannels.MeasurementChannelID_2, MeasurementChannels.MeasurementChannelID_3,
                    MeasurementChannels.MeasurementChannelID_4, MeasurementChannels.MeasurementChannelID_12, MeasurementChannels.MeasurementChannelID_13 };
                ObjComm.Start_Service(testCase.TestId,measurementChannels, true,495);
                // Without temperature streaming and data enabled, the run ends at once as
                // INCOMPLETE with isAbortTest true.
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);  //Called to Configure Ref Q Factor
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);//Called to Configure ResonanceCapacitance FREQ
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);

                    // Max-temperature tracking is switched on before power transfer and off after
                    // the detach wait, so MaxTemperatureValue covers that window.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                    QIHelper.IsFODTestEnabled = false;
                    QIHelper.isFODWithNoLoadRamp = true;
                    ObjComm.StartTestCase_V_1_3(8, coiltype, SectionID.In_Power_Transfer, true);
                    // The two lists pair up by index: 335 with 0, 500 with -0.3 and 750 with -0.3.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0d, -0.3d, -0.3d });
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Waits for stable power transfer using the CDR_0 status message. A false
                    // return goes to the A3 diagnosis at the end.
                    if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, AddStatusMsgs(), false))
                    {
                        FWAppObj.FWHost.ShowMessage("Move " + fomsg + " towards centre at rate of 1mm/5sec to center until Power Transfer stops or RFO reaches center of the coil");
                        CommonHelper.IsTestcasesavin = false;
                        // The result of this wait, together with the attach-to-shutdown groups,
                        // decides which of the three outcomes below applies.
                        bool Isvalidation = ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);

                        var AttachToShutdownGroups = ObjComm.objhelper.GetAttachToShutdownGroups(ObjComm.m_StrmSrv.QiMsgList);
                        bool isNAKMessageExists = false;
                        double TotalTempValue = Convert.ToDouble(FWAppObj.FWHost.RTDataManager.MaxTemperatureValue);
                        FOdgrnttemplist.Add(TotalTempValue);
                        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                        // A group sets the flag only when it has more than two messages and its
                        // last message starts at least 600 time units after the first one stops.
                        // For example, a first stop of 10 and a last start of 615 gives 605, which
                        // sets the flag.
                        foreach (var AttachToShutdownGroup in AttachToShutdownGroups)
                        {
                            if (AttachToShutdownGroup.Count > 2)
                            {
                                if ((AttachToShutdownGroup.Last().dStartTime - AttachToShutdownGroup.First().dStopTime) >= 600)
                                    isNAKMessageExists = true;
                            }
                        }
                        // Over-temperature takes priority over the other outcomes. The run is
                        // stopped and graded FAIL, the static flag is reset so later runs start
                        // clear, and isAbortTest becomes true.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FOdgrnttemplist.Max()}°C)");

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaximumFOoperatingTemperatureatcentreposition,
                                ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.DegreeCelcius, Measurement_Unit_Prefix.None));
                            isAbortTest = true;
                        }
                        else if (Isvalidation && !isNAKMessageExists)
                        {
                            // This branch means power transfer stopped without a long NAK group.
                            // RetryCount is shared by all recursive calls, so the eleventh such
                            // stop makes it 11 and ends the chain as FAIL.
                            RetryCount++;
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                            if (RetryCount <= 10)
                            {
                                FWAppObj.FWHost.ShowMessage("Let X represent the position that is 1 mm further from the centre of the TPR#7 coil than the position at which the Power Transmitter stopped the power transfer");
                                FWAppObj.FWHost.ShowMessage("Remove the TPR and RFO from the Power Transmitter Product, Reset to default position and fault conditions and click okay");
                                // The abort flag of the recursive call is passed on; the
                                // results of that call are written to the same qITestResult.
                                isAbortTest = runTest(qITestResult, coiltype, MaxTemp);
                            }
                            else
                            {
                                qITestResult.UpdateTestDesc("Tester reached maximum retries.");
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                return isAbortTest;
                            }
                        }
                        else
                        {
                            // Reached when the detach wait returned false or a long NAK group was
                            // found. The check is strictly less-than, so 59.9 °C passes and 60.0
                            // °C fails against a limit of 60.
                            double MaxValueinFOG = TotalTempValue;
                            if (MaxValueinFOG < MaxTemp)
                                qITestResult.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                            // The "##.###" format prints up to three decimals and drops trailing
                            // zeros, so 58.250 shows as "58.25".
                            qITestResult.UpdateTestDesc("FO's Max temperature is :" + MaxValueinFOG.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp + " °C]");
                            // A measurement is stored only when at least one attach-to-shutdown
                            // group exists. It is timestamped with the first message of the first
                            // group.
                            if (AttachToShutdownGroups.Count > 0)
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaximumFOoperatingTemperatureatcentreposition, AttachToShutdownGroups.First().First().dStartTime.ToString(), MaxValueinFOG,
                                Measurement_Unit.DegreeCelcius, Measurement_Unit_Prefix.None));
                        }
                    }
                    else
                    {
                        // Uses the first A3 message and its immediate response to explain why
                        // stable power transfer was not reached. Every branch here is INCOMPLETE;
                        // they differ only in the description.
                        QIMsg a3packet = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.A3);
                        if (a3packet != null)
                        {
                            var Acknowledgementmsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, a3packet, false, MsgDecodedEnum.Response);
                            if (Acknowledgementmsg?.msgType == MsgType.NAK)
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
                    // Returns early. ExecuteTestcase still calls Stop_Service again for the same
                    // run name afterwards.
                    isAbortTest = true;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    return isAbortTest;
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged with the method name, and the method returns isAbortTest
                // as last set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + Ex);
            }
            return isAbortTest;
        }

        /// <summary>
        /// Returns true without inspecting either argument.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
