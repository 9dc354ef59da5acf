/*
 * Runs a Qi pre-power-transfer foreign object test against a transmitter, with a thermomux reading
 * temperatures. ExecuteTestcase prompts the operator and starts a capture service, then calls
 * findCriticalPosition, which configures the tester and recursively asks the operator to move the
 * object until FOD status packets are acknowledged. After that, RUN_Load is called over and over:
 * each run applies a load and waits for FOD status exchanges, then either cools down and retries
 * with a smaller MaxLoad or records the peak object temperature against the limit. The fields
 * icount, MaxLoad, IterateCount and the two message-count baselines carry state between these
 * calls, and ValidateTest relies on icount to rename the last capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelbeTix;
using PelvoTec;
using SQLiteORM;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;
using TestResult = AppFrameWork.TestResult;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2a : TCExecutionAbstract
    {
        /// <summary>
        /// Counts RUN_Load runs. The Stop_Service capture name and ValidateTest both append this
        /// count to the test id, so they must agree on it.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Baseline of the assertion message list. Waits pass it so they look only at messages
        /// added after it; findCriticalPosition and CoolDownFOD reset it.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Baseline of the Qi message list, used the same way. It is taken before the first load
        /// run and again at each cooldown.
        /// </summary>
        int iQimsgCount = 0;
        /// <summary>
        /// Recreated in every RUN_Load and given one value, so its Max() is just that run's peak
        /// temperature.
        /// </summary>
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Load value that RUN_Load turns into a resistance. Each cooled-down retry lowers it by
        /// 50, and the retries stop once it reaches 400 or less.
        /// </summary>
        double MaxLoad = 888.888;
        /// <summary>
        /// Counts findCriticalPosition calls across recursion. Nothing shown resets it, so the
        /// retry limit covers the whole object's lifetime.
        /// </summary>
        int IterateCount = 0;
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;

        }
        public override bool ExecuteTestcase()
        {
            bool bRes = false;
            iFWmsgCount = 0;

            // The stream is switched on before the prompts, and the later check needs both this
            // flag and TemperatureDataEnabled to still be true.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult msgDialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // An unselected test case skips straight to switching off the SRQ settings at the end.
            if (testCase.TestResultObject.m_IsSelected)
            {
                string FONAme = ObjComm.objhelper.GetFONameFor230Popup();
                msgDialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(" + FONAme + ") on the Power Transmitter such that the Foreign Object is within 5 mm from the critical position then click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (msgDialogResult == DialogResult.OK)

                {
                    LordeLix.QIHelper.IsFODTestEnabled = false;
                    List<AppFrameWork.MeasurementChannels> objlstmc = new List<AppFrameWork.MeasurementChannels>() {
                MeasurementChannels.Rectified_Voltage,MeasurementChannels.Rectified_Current,
                MeasurementChannels.VCOILMAGNITUDE,
                MeasurementChannels.IPRI ,
                MeasurementChannels.VRMS,
                MeasurementChannels.IRMS};
                    // The capture started here is stopped under a different name depending on the
                    // path: TestId+icount after the position search, or TestId+"0_Position" when
                    // temperature data is missing.
                    ObjComm.Start_Service(testCase.TestId + "0_Position", objlstmc, true, 495);
                    // Without live thermomux data the case is marked Error and no position search
                    // or load run takes place.
                    if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    {
                        if (findCriticalPosition(testCase.TestResultObject))
                        {

                            LordeLix.QIHelper.CurrentTestID = testCase.TestId;
                            // Sets the baseline so the first RUN_Load counts only Qi messages
                            // received after the critical position was found.
                            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                            CommonHelper.IsSkip_testCase = false;

                            // RUN_Load returns false only after an accepted cooldown while MaxLoad
                            // is still above 400. The loop therefore repeats until a result, a
                            // stop, a skip or a cancel is recorded.
                            while (true)                                
                                if (RUN_Load(testCase.TestResultObject, CoilType.RXCOIL_APPLICATIONTEST_919x, 60))
                                    break;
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
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                        ObjComm.Stop_Service(testCase.TestId + "0_Position");
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    }
                }
            }
            // These run on every path, including unselected cases, and switch off the SRQ settings
            // that findCriticalPosition enabled with 8. The method itself returns false; outcomes
            // are kept in testCase.TestResultObject and qIvalidationhelpers.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return bRes;
        }
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bRes = false;
            // Incremented before anything else, so the first run is 1 and the count matches the
            // capture name used in Stop_Service.
            icount++;
            LordeLix.QIHelper.IsFODTestEnabled = false;
            // Enabled here and disabled once MaxTemperatureValue has been read, so the peak covers
            // only this run's wait.
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // Example: MaxLoad 888.888 gives 9000/888.888 = 10.12501, and times 1000 truncated
            // gives 10125, the same value findCriticalPosition uses. The next run at 838.888 gives
            // 10728.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(9000.000 / MaxLoad * 1000));
            bool FoPresent = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), 600, maxtemp);
            // A second wait happens only when the first wait found no object, the last Qi message
            // is an FOD status, the temperature limit was not hit and no Fail assertion exists.
            if (!FoPresent)
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.FOD_Status)
                    if (!ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail) == null)
                    {
                        List<QIMsg> FOStatusPackets = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.FOD_Status).ToList();
                        // This is the time already spent in FOD status exchanges in this run, from
                        // the first such packet's start to the last packet's stop. The follow-up wait
                        // below only covers what remains of the ten-minute window.
                        double ifodTime = FOStatusPackets.Count > 0 ? FOStatusPackets.Last().dStopTime - FOStatusPackets.First().dStartTime : 0;
                        int timeleft = 0;
                        if (ifodTime < ObjComm.QITimingParameters._10_MinutesDelay)
                            timeleft = ObjComm.QITimingParameters._10_MinutesDelay - (int)ifodTime;
                        FoPresent = ObjComm.waitforvalidMsgsFOD_PrePower(10, timeleft + 10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), timeleft, maxtemp);
                    }

            // This read happens after both waits, so the peak covers the whole run.
            double MaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            itempvalues = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            itempvalues.Add(MaxTemp);
            // Only the final PASS/FAIL/Error/SKIPPED branches attach this sub-result. The
            // max-temperature, force-stop and skip returns update only the parent result.
            QITestResult aa = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            // Checked first, before user stop or skip. The flag is cleared so the next run or test
            // does not see it again.
            if (ModuleHelperTPR.fodReachedMaxTemp == true)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                // itempvalues holds only MaxTemp here, so this reports this run's peak.
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", itempvalues.Max()));
                return true;
            }
            else if (CommonHelper.ForceStoptestCase == true)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase == true)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true;
            }
            else
            {
                // The object is still reported present: the operator cools it down and the load is
                // retried at a lower value.
                if (FoPresent)
                {
                    DialogResult cooldown = DialogResult.None;
                    cooldown = CoolDownFOD(MaxLoad);
                    if (cooldown == DialogResult.OK)
                    {
                        // Example: starting at 888.888, the tenth accepted cooldown brings MaxLoad
                        // to 388.888, which is the first value at or below 400. That run then
                        // records the result; earlier runs return false and the loop calls
                        // RUN_Load again.
                        MaxLoad = MaxLoad - 50;
                        if (MaxLoad <= 400)
                        {
                            double mxItmpvalue = itempvalues.Max();
                            // A peak of 0 or less is treated as a failed thermomux read, not as a
                            // measurement.
                            if (mxItmpvalue > 0)
                            {
                                if (mxItmpvalue <= maxtemp)
                                {
                                    aa.UpdateTestResult(TestResult.PASS);
                                    aa.UpdateTestDesc("FO reached Max temperature of :" + mxItmpvalue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                                else
                                {
                                    aa.UpdateTestResult(TestResult.FAIL);
                                    aa.UpdateTestDesc("FO reached Max temperature of :" + mxItmpvalue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }

                                // The measurement is stamped with the start time of the first Qi
                                // message. The null-conditional chain yields a null string if the
                                // stream service or its list is null.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_MAX_TEMP, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), mxItmpvalue, Measurement_Unit.C, Measurement_Unit_Prefix.None));

                            }
                            else
                            {
                                aa.UpdateTestResult(TestResult.Error);
                                aa.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                            }
                            qITestResult.AddTest(aa);
                            bRes = true;
                            return bRes;
                        }
                    }
                    else
                    {
                        // Cancel in the cooldown prompt ends the loop with a skipped sub-result.
                        aa.UpdateTestResult(TestResult.SKIPPED);
                        aa.UpdateTestDesc("Test aborted !");
                        qITestResult.AddTest(aa);
                        bRes = true;
                        return bRes;
                    }
                }

                else
                {
                    // Unlike the wait baselines, this searches the whole Qi list for FOD status
                    // packets sent during the power transfer phase. If there are none, the
                    // transmitter is reported as never reaching that phase.
                    List<QIMsg> FOStatusPackets = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.FOD_Status && x.phaseType == Phase_Type.Power_transfer_Phase);
                    double mxItmpvalue = itempvalues.Max();
                    if (FOStatusPackets.Count > 0)
                    {
                        if (mxItmpvalue > 0)
                        {
                            if (mxItmpvalue <= maxtemp)
                            {
                                aa.UpdateTestResult(TestResult.PASS);
                                aa.UpdateTestDesc("FO reached Max temperature of :" + mxItmpvalue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                aa.UpdateTestResult(TestResult.FAIL);
                                aa.UpdateTestDesc("FO reached Max temperature of :" + mxItmpvalue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_MAX_TEMP, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), mxItmpvalue, Measurement_Unit.C, Measurement_Unit_Prefix.None));

                        }
                        else
                        {
                            aa.UpdateTestResult(TestResult.Error);
                            aa.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                    }
                    else
                    {
                        aa.UpdateTestResult(TestResult.Error);
                        aa.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(aa);
                    bRes = true;
                    return bRes;
                }
            }
            return bRes;
        }
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult sdres = DialogResult.Cancel;

            // The baselines are rebased before the prompt, so the next RUN_Load ignores messages
            // received before the cooldown.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            // Turns the thermomux back on if temperature data has stopped, so the next run can
            // read a peak.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // OK means the object has cooled and the coil was placed again. Cancel makes RUN_Load
            // record the case as skipped.
            sdres = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return sdres;
        }
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool bRes = false;
            // Call n sets this to n and recurses only while it is at most 10, so there are at most
            // 11 placement attempts before "Maximum retries are done."
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RXCOIL_APPLICATIONTEST_919x, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            LordeLix.QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(8);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 8);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 8);
            ObjComm.StartTestCase_V_1_3(0X0C, CoilType.RXCOIL_APPLICATIONTEST_919x, SectionID.SID12,
                false, false, null);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            // Same value RUN_Load computes for the initial MaxLoad of 888.888.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 10125);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);

            bool FOnotfixed;
            // Waits for ReceivedPower or FOD_NAK after iFWmsupdateCount. FOnotfixed picks which
            // move-outward prompt is shown below.
            bool Sfres = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out FOnotfixed, MsgType.ReceivedPower, MsgType.FOD_NAK, ObjComm.iFWmsupdateCount, null);
            // User stop and skip take priority over the wait result and return false, which sends
            // ExecuteTestcase to its else branch.
            if (CommonHelper.ForceStoptestCase == true)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return bRes;
            }
            else if (CommonHelper.IsSkip_testCase == true)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return bRes;
            }
            else if (ObjComm.GetupdatedQImsgs().Count == 0)
            {
                // TestDesc is cleared first, then the ping message is written.
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.Error;
                return false;
            }
            else
            {
                // Rebased so later waits ignore assertions raised during this attempt.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                if (Sfres)
                {
                    // Any assertion whose description is "Fail" means power transfer did not
                    // start. The case becomes Error and returns false without retrying.
                    AssersionMsg stopchargingmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Fail.ToString());
                    if (stopchargingmsg == null)
                    {
                        if (FOnotfixed)
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        else
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // The recursive call's result becomes this call's result, so the outcome
                        // of the deepest attempt is passed back up.
                        if (IterateCount <= 10)
                            bRes = findCriticalPosition(qITestResult);
                        else
                        {
                            qITestResult.UpdateTestDesc("Maximum retries are done.");
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return bRes;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                        qITestResult.UpdateTestResult(TestResult.Error);
                    }

                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // This is the only path that returns true, and it lets ExecuteTestcase go on
                    // to the load runs.
                    bRes = true;

                }
                return bRes;
            }
        }
        public StatusMessage AddStatusMsgs_A()
        {

            List<QiDataModelTPR.StatusMessageElement> lstat = new List<QiDataModelTPR.StatusMessageElement>();

            // Builds one expected FOD status element. Its two strings are the messages shown
            // depending on whether such a packet has been received.
            QiDataModelTPR.StatusMessageElement sME = new QiDataModelTPR.StatusMessageElement(AppFrameWork.MsgType.FOD_Status,
                                                      false, 1, MsgDecodedEnum.FOD_Status, null);
            sME.strReceivedExpData = "Tester established Communication with BSUT.";
            sME.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstat.Add(sME);
            return new StatusMessage(lstat, 1);
        }

        public override bool ValidateTest()
        {
            bool bRes = false;
            try
            {
                // icount equals the number of RUN_Load runs, so this renames the capture of the
                // last run to the plain test id.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);
            }
            catch (Exception e)
            {
                // Rename failures are only logged. The method returns false in either case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, testCase.TestId + " -> ValidateTest()" + e?.ToString());
            }
            return bRes;

        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
