/*
 * Runs a foreign-object heating test before power transfer, with the operator placing the receiver
 * and foreign object by hand. ExecuteTestcase starts a capture on six channels and calls
 * findCriticalPosition. That method restarts the tester session and asks the operator to move the
 * object outward until the transmitter acknowledges FOD status packets. ExecuteTestcase then calls
 * RUN_Load until it returns true; each call applies a load derived from MaxLoad and reads the peak
 * temperature. After each confirmed cool-down MaxLoad drops by 50, and the peak temperature is
 * judged against the limit once MaxLoad is 400 or less. The message-count fields mark where new
 * messages start in the shared stream lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization;
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests

{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a : TCExecutionAbstract
    {
        /// <summary>
        /// Incremented once per RUN_Load call and appended to TestId to name the capture that is
        /// stopped and later renamed, so after six load runs the name ends in "6".
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Number of firmware messages already seen; waits and checks start counting after this
        /// offset.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Number of QI messages already seen; RUN_Load only inspects StopCharging messages after
        /// this offset.
        /// </summary>
        private int iQImsgCount = 0;
        private List<double> itempvalues = new List<double>();
        /// <summary>
        /// Starts at 666.666 and persists across RUN_Load calls; each accepted cool-down lowers it
        /// by 50, and the final verdict is reached once it is 400 or less.
        /// </summary>
        private double MaxLoad = 666.666;
        /// <summary>
        /// Counts findCriticalPosition entries, including recursive ones; retries are allowed while
        /// it is 10 or less, so the search makes at most 11 attempts.
        /// </summary>
        private int IterateCount = 0;

        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Pre validation Checks are done here for successful execution
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Execute Test Case
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // Never reassigned, so this method returns false; the verdict is carried by
            // testCase.TestResultObject.
            bool retVal = false;
            iFWmsgCount = 0;
            // Requested before the prompts so that the stream has time to become available for the
            // TemperatureDataEnabled check after the capture starts.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dr= FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                 FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            // Unselected test cases skip straight to the SRQ shutdown at the end.
            if (testCase.TestResultObject.m_IsSelected)
            {
                string FOMaterial = ObjComm.objhelper.GetFONameFor230Popup();
                dr = FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B simultaneously with the Foreign Object("+ FOMaterial + ") on the Power Transmitter then click Ok.",
                                FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                // Any answer other than OK leaves the result untouched but still runs the SRQ
                // shutdown below.
                if (dr == DialogResult.OK)
                {
                    QIHelper.IsFODTestEnabled = false;
                    // Channels recorded by the capture service for the whole test, covering both
                    // the position search and every load run.
                    List<MeasurementChannels> enList = new List<MeasurementChannels>()
                {
                    MeasurementChannels.C0,
                    MeasurementChannels.C1,
                    MeasurementChannels.C2,
                    MeasurementChannels.C3,
                    MeasurementChannels.C11,
                    MeasurementChannels.C12,
                };
                    ObjComm.Start_Service(testCase.TestId + "0_Position", enList, true, 495);
                    // Both the requested stream and the data actually arriving are required;
                    // otherwise the test ends with Error and no load is applied.
                    if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        if (findCriticalPosition(testCase.TestResultObject))
                        {
                            QIHelper.CurrentTestID = testCase.TestId;
                            // Snapshot taken after the position search so that RUN_Load's
                            // StopCharging timing ignores messages from the search.
                            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                            // Cleared so that only a skip requested during the load runs makes
                            // RUN_Load report USER_ABORT.
                            CommonHelper.IsSkip_testCase = false;
                            // Each false return means a cool-down was confirmed and MaxLoad was
                            // lowered; starting at 666.666 this takes six calls before MaxLoad
                            // reaches 366.666 and a verdict is written.
                            while (!RUN_Load(testCase.TestResultObject, CoilType.MP_A11_CC_M1L1, 60))
                            { }
                            // Stopped under the name built from the final icount, the same name
                            // ValidateTest later renames to TestId.
                            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                        }
                    }
                    else
                    {
                        // Messages are still collected so that validation has data even though the
                        // setup check failed.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                        ObjComm.Stop_Service(testCase.TestId + "0_Position");
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    }
                }
            }
            // Turns off both SRQ configurations that findCriticalPosition enabled with value 8, on
            // every path out of this method.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return retVal;
        }
        /// <summary>
        /// Fix the FOD position and run Load
        /// </summary>
        /// <returns></returns>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            // Stays false only when a cool-down was accepted and MaxLoad is still above 400, which
            // tells the caller to run another load step.
            bool retVal = false;
            icount++;
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // The resistance argument is (int)(12000 / MaxLoad * 1000); for 666.666 that is 18000,
            // and for 616.666, 566.666, 516.666, 466.666 and 416.666 it is 19459, 21176, 23225,
            // 25714 and 28800.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000 / MaxLoad) * 1000));
            // Waits for the configuration-change status built by AddStatusMsgs_A, counting only
            // messages after the stored offsets.
            bool flag1 = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQImsgCount, AddStatusMsgs_A());
            // A failed wait is retried when the transmitter ended with StopCharging, the FO did
            // not hit maximum temperature and no firmware message reports Fail.
            if (!flag1 && (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.StopCharging_12) && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail) == null)
            {
                var ch = ObjComm.m_StrmSrv.QiMsgList.Skip(iQImsgCount).Where(x => x.msgType == MsgType.StopCharging_12).ToList();
                // Elapsed time from the first to the last StopCharging message since the snapshot,
                // or 0 when there are none.
                double dd = ch.Count > 0 ? ch.Last().dStopTime - ch.First().dStartTime : 0;
                int offsetVal = 0;
                // Only the part of the delay not yet used is waited again; with a delay value of
                // 600 and dd of 450.4, offsetVal is 150 and the second wait gets 160 with offset
                // 150.
                if (dd < ObjComm.QITimingParameters._10_MinutesDelay)
                    offsetVal = ObjComm.QITimingParameters._10_MinutesDelay - (int)dd;

                flag1 = ObjComm.waitforvalidMsgsFOD_PrePower(10, offsetVal + 10, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), offsetVal);
            }
            // The peak value collected since EnableTempMaxValue was set at the start of this run.
            var maxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> iListMaxTemp = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            iListMaxTemp.Add(maxTemp);
            QITestResult testResult1 = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            // Over-temperature is checked before the user stop and skip flags, and the flag is
            // reset so that it does not carry into later runs.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", iListMaxTemp.Max()));
                return true;
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc(string.Format("User Force stopped the testcase."));
                qITestResult.UpdateTestResult(TestResult.USER_ABORT);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc(string.Format("User Skipped the testcase."));
                qITestResult.UpdateTestResult(TestResult.USER_ABORT);
                return true;
            }
            // flag1 true means the expected status arrived, so the operator must cool the FO
            // before the next, lower MaxLoad step.
            if (flag1)
            {
                DialogResult d = DialogResult.None;
                d = CoolDownFOD(MaxLoad);
                if (d == DialogResult.OK)
                {
                    // Starting at 666.666 this gives 616.666, 566.666, 516.666, 466.666, 416.666
                    // and then 366.666, which is the first value at or below 400.
                    MaxLoad = MaxLoad - 50;
                    if (MaxLoad <= 400)
                    {
                        // Only this run's peak is judged, because iListMaxTemp is rebuilt on each
                        // call and holds one value.
                        double DutTemp = iListMaxTemp.Max();
                        // A reading of zero or below is treated as a thermomux read failure, not a
                        // temperature.
                        if (DutTemp > 0)
                        {
                            // A reading equal to maxtemp still passes.
                            if (DutTemp <= maxtemp)
                            {
                                testResult1.UpdateTestResult(TestResult.PASS);
                                testResult1.UpdateTestDesc("FO reached Max temperature of :" + DutTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                testResult1.UpdateTestResult(TestResult.FAIL);
                                testResult1.UpdateTestDesc("FO reached Max temperature of :" + DutTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            // Records the peak temperature against the start time of the first
                            // captured QI message.
                            this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_Drop_Time, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), DutTemp, Measurement_Unit.Unit_DataNone, Measurement_Unit_Prefix.Unit_PrefixCenti));
                        }
                        else
                        {
                            testResult1.UpdateTestResult(TestResult.Error);
                            testResult1.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                        qITestResult.AddTest(testResult1, true);
                        retVal = true;
                        return retVal;
                    }
                }
                else
                {
                    // Cancel in the cool-down dialog ends the loop with USER_ABORT for this
                    // sub-result.
                    testResult1.UpdateTestResult(TestResult.USER_ABORT);
                    testResult1.UpdateTestDesc("Test aborted !");
                    qITestResult.AddTest(testResult1, true);
                    retVal = true;
                    return retVal;
                }
            }
            else
            {
                // Searches the whole message list, not just from the snapshot, for StopCharging
                // sent during power transfer.
                var Pt = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.StopCharging_12 && x.phaseType == Phase_Type.PowerTransfer_4);
                double maxtemperature = iListMaxTemp.Max();
                if (Pt.Count > 0)
                {
                    if (maxtemperature > 0)
                    {
                        if (maxtemperature <= maxtemp)
                        {
                            testResult1.UpdateTestResult(TestResult.PASS);
                            testResult1.UpdateTestDesc("FO reached Max temperature of :" + maxtemperature.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        else
                        {
                            testResult1.UpdateTestResult(TestResult.FAIL);
                            testResult1.UpdateTestDesc("FO reached Max temperature of :" + maxtemperature.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                        }
                        this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_Drop_Time, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxtemperature, Measurement_Unit.Unit_DataNone, Measurement_Unit_Prefix.Unit_PrefixCenti));
                    }
                    else
                    {
                        testResult1.UpdateTestResult(TestResult.Error);
                        testResult1.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                    }
                }
                else
                {
                    // Without any StopCharging in power transfer, the temperature is not judged at
                    // all.
                    testResult1.UpdateTestResult(TestResult.Error);
                    testResult1.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                }
                qITestResult.AddTest(testResult1, true);
                retVal = true;
                return retVal;
            }
            // Reached only after an accepted cool-down with MaxLoad still above 400.
            return retVal;
        }
        /// <summary>
        /// Coold Down FOD
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult d = DialogResult.Cancel;
            // Resets both offsets so that the next RUN_Load wait sees only messages sent after the
            // cool-down prompt.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            // Re-enables the thermomux when data stopped arriving, so the next peak reading is not
            // zero.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);


            // OK continues with the next load step; any other result aborts in RUN_Load.
            d = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return d;
        }

        /// <summary>
        /// Code is used for high loss and hot spot method of critical position for FO
        /// </summary>
        /// <param name="qITestResult"></param>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool retVal = false;
            // Incremented before the search is repeated, so recursive calls share the same count.
            IterateCount++;
            // Each attempt clears the tester and repeats the full coil, Q factor, frequency, power
            // and SRQ setup before restarting the session.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MP_A11_CC_M1L1, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)8);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 8);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 8);
            ObjComm.StartTestCase_V_1_3(8, CoilType.MP_A11_CC_M1L1);
            CommonHelper.IsTestcasesavin = false;
            // Matches the first RUN_Load resistance, which 12000 / 666.666 * 1000 also truncates
            // to 18000.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 18000);
            // Sets the three range points 300, 500 and 750 with offsets 0, -1 and -1.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool iExpectedmsgs, bisnegotiated;

            // bisnegotiated only changes which move prompt is shown when the expected messages
            // arrive.
            iExpectedmsgs = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out bisnegotiated, MsgType.PropCMD_22, MsgType.CFWTESTCASE, ObjComm.iFWmsupdateCount);
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc(string.Format("User Force stopped the testcase."));
                qITestResult.UpdateTestResult(TestResult.USER_ABORT);
                return retVal;
            }
            if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc(string.Format("User Skipped the testcase."));
                qITestResult.UpdateTestResult(TestResult.USER_ABORT);
                return retVal;
            }
            // No QI messages at all means the transmitter never pinged, reported as Error instead
            // of a retry.
            if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.Error;
                return false;
            }
            // Offset for firmware messages used by later waits.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            // Receiving the expected messages means the transmitter did not let the TPR send RP/0
            // packets, so the position is not yet critical.
            if (iExpectedmsgs)
            {
                var obj = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Fail.ToString());
                if (obj == null)
                {
                    if (bisnegotiated)
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    else
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // Recurses after the operator moves the FO, and the result of the deepest call
                    // is passed up.
                    if (IterateCount <= 10)
                        retVal = findCriticalPosition(qITestResult);
                    else
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return retVal;
                    }
                }
                else
                {
                    // A firmware Fail message ends the search with Error, and the method returns
                    // false.
                    qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                    qITestResult.UpdateTestResult(TestResult.Error);
                }
            }
            else
            {
                // Otherwise the FOD status packets were acknowledged, so the current position is
                // kept for the load runs.
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                retVal = true;
            }
            return retVal;
        }
        /// <summary>
        /// Builds a one-element status expectation for a configuration change packet; the two
        /// strings are the operator texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> mStatusMsgs_A = new List<StatusMessageElement>();
            StatusMessageElement CommEstablishement = new StatusMessageElement(MsgType.CfgChange_3, false, 1, MsgDecodedEnum.CHANGE_CONFIG_16);
            CommEstablishement.strReceivedExpData = "Tester established Communication with BSUT.";
            CommEstablishement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            mStatusMsgs_A.Add(CommEstablishement);
            StatusMessage StatusMsgListcomplianceCheck = new StatusMessage(mStatusMsgs_A, 1);
            return StatusMsgListcomplianceCheck;
        }
        public override bool ValidateTest()
        {
            bool flag9 = false;
            try
            {
                // Renames the capture stopped under TestId plus icount to TestId; a failure is
                // only logged.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }
            // Not reassigned, so this method returns false regardless of the rename.
            return flag9;
        }
        /// <summary>
        /// For Validation Purpose
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Every sub-test is accepted without inspecting the packet data.
            bool Isvalid = true;

            return Isvalid;
        }
    }
}
