/*
 * Runs a pre-power-transfer foreign-object heating test on a power transmitter, using thermomux
 * probes for ambient and foreign-object temperature. ExecuteTestcase prompts the operator and
 * starts a capture service, then findCriticalPosition restarts a test session and has the operator
 * move the object until the transmitter's responses settle the position. After that, RUN_Load is
 * called in a loop: each pass applies a load resistance derived from MaxLoad, waits for RP/3
 * packets while the temperature is tracked, and records a result or steps MaxLoad down after an
 * operator cool-down. The fields icount, iFWmsgCount and iQimsgCount are shared between calls, and
 * the two counts are message-list snapshots so each wait looks only at messages that arrived
 * later.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using TelroTra;
using System.Windows.Forms;
using System.Linq;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2c : TCExecutionAbstract
    {
        /// <summary>
        /// Incremented once per RUN_Load call and used to build the capture name in Stop_Service
        /// and ValidateTest, so both must see the same final value.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Count of assertion messages at the last snapshot; it is reset to 0 per run and re-taken
        /// in findCriticalPosition and CoolDownFOD.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Count of QI messages at the last snapshot; RUN_Load skips this many when measuring
        /// elapsed RP/3 time.
        /// </summary>
        int iQimsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Divisor for the load resistance 9000 / MaxLoad * 1000, truncated to int. At the start it
        /// is 1666.666, giving 5400; after one 50 step (1616.666) it gives 5567. Each confirmed
        /// cool-down lowers it by 50 until it reaches 400 or less.
        /// </summary>
        private double MaxLoad=1666.666;
        /// <summary>
        /// Counts findCriticalPosition calls across recursion and is not reset here. It is checked
        /// after incrementing, so at most 11 sessions run before "Maximum retries" is reported.
        /// </summary>
        int IterateCount = 0;
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Results are written to testCase.TestResultObject and qIvalidationhelpers; the returned
        /// bRet is never set to true in this method.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRet = false;

            iFWmsgCount = 0;
            // Temperature streaming is switched on before the prompts so that the
            // TemperatureDataEnabled check below can see thermomux data.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

            // When the test case is not selected, nothing further runs and no result is recorded.
            if (testCase.TestResultObject.m_IsSelected)
            {
                string strFOname = ObjComm.objhelper.GetFONameFor230Popup();
                dialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(" + strFOname + ") on the Power Transmitter then click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
    
                    // Any dialog result other than OK skips the whole test without updating the
                    // result.
                    if (dialogResult == DialogResult.OK)
                    {
                        QIHelper.IsFODTestEnabled = false;
                        List<MeasurementChannels> channels = new List<MeasurementChannels> {
                        MeasurementChannels.ANALOGPINGFREQ_AVG ,
                        MeasurementChannels.ANALOGPINGFREQ_MAX ,
                        MeasurementChannels.ANALOGPINGFREQ_MIN ,
                        MeasurementChannels.ANALOGPINGFREQ_STD ,
                        MeasurementChannels.CLAMPEDVOUT_BSUT_AVG,
                        MeasurementChannels.CLAMPEDVOUT_BSUT_MAX,
                    };
                        // The capture starts under the name TestId + "0_Position". Only the
                        // no-thermomux branch stops it under that name; the other branches stop it
                        // under TestId + icount.
                        ObjComm.Start_Service(testCase.TestId + "0_Position", channels,true,495);
                        // Both streaming and actual thermomux data are required; otherwise the
                        // test ends as UNABLE_TO_EXECUTE.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Snapshot taken after positioning, so the RP/3 elapsed-time
                                // calculation in RUN_Load ignores packets from the positioning
                                // session.
                                iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                                // RUN_Load returns false only after a confirmed cool-down with
                                // MaxLoad still above 400. Each extra iteration therefore reruns
                                // at a 50-lower MaxLoad, and any recorded outcome ends the loop.
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.NIST_TX, 60))
                                    {
                                        break;
                                    }
                                }
                                // icount now holds the number of RUN_Load passes, matching the
                                // name ValidateTest later renames.
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Default, CoilType.HTBL_A11));

                            }
                            else
                            {
                                   // findCriticalPosition has already written the result here; the
                                   // messages are still collected for validation.
                                   qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Default, CoilType.HTBL_A11));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                             
                            }
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Default, CoilType.HTBL_A11));
                            ObjComm.Stop_Service(testCase.TestId + "0_Position", null, false);
                            testCase.TestResultObject.UpdateTestResult(TestResult.UNABLE_TO_EXECUTE);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        }
                    
                }
            }

            return bRet;
        }
        /// <summary>
        /// One load run. It returns true when a result was recorded (over-temperature, force stop,
        /// skip, abort, or the final temperature verdict) and false when the caller should repeat
        /// at the reduced MaxLoad.
        /// </summary>
        public bool RUN_Load(QiDataResultsModel.QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bRet = false;
            // Counting happens before any work, so an early stop still leaves icount pointing at
            // this pass's capture name.
            ++icount;
            QIHelper.IsFODTestEnabled = false;
              // Max-temperature tracking is active only during the waits and is switched off right
              // after MaxTemperatureValue is read below.
              AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(9000 /MaxLoad* 1000));
            // First wait starts from the snapshot counts, uses the RP/3 expectation from
            // AddStatusMsgs_A, and takes maxtemp as the temperature limit.
            bool bpass = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A( ), 600, maxtemp);

            // A second wait is attempted only when the first failed, the newest QI packet is still
            // RP/3, and the object did not hit its temperature limit.
            if (bpass==false&& ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.RP_TYPE_3 && ModuleHelperTPR.fodReachedMaxTemp==false)
            {

                // The extra wait is skipped entirely if any assertion message already reports
                // Failed.
                if (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Failed)==null)
                {
                    var specificMsgs = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.RP_TYPE_3).ToList();
                    // Elapsed time runs from the first RP/3 start to the last RP/3 stop after the
                    // snapshot, or 0 when there are none, in which case waitTime becomes the full
                    // delay.
                    var elapsedTime = specificMsgs.Count > 0 ? specificMsgs.Last().dStopTime - specificMsgs.First().dStartTime : 0;
                    int waitTime = 0;
                    // Example: if the delay were 600 and RP/3 packets spanned 420.7, the cast
                    // gives 420 and waitTime 180. The second wait then gets a timeout of 190 and a
                    // wait of 180, and already-elapsed time is not repeated.
                    if (elapsedTime < ObjComm.QITimingParameters._10_MinutesDelay)
                        waitTime = (ObjComm.QITimingParameters._10_MinutesDelay - (int)elapsedTime);

                    bpass = ObjComm.waitforvalidMsgsFOD_PrePower(10, waitTime + 10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), waitTime, maxtemp);
                }
                    
                

            }

            // Read before EnableTempMaxValue is cleared, so the peak covers both waits.
            double Maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // The list only ever holds this one reading, so Templist.Max() below is simply
                // Maxtemp.
                List<double> Templist = new List<double>();
            AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            Templist.Add(Maxtemp);
                QiDataResultsModel.QITestResult qITestResultFOD = new QITestResult("FOD Temperature check");
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                // Checks run in priority order: over-temperature stop, user force stop, user skip,
                // passing wait, then the failed-wait branch.
                if (ModuleHelperTPR.fodReachedMaxTemp == true)
                {
                    // The static flag is cleared here so the next run or test case does not
                    // inherit the over-temperature stop.
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    qITestResult.UpdateTestResult( TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", Templist.Max()));
                    return true;
                }
                else if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                {
                    qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                    qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                    return true;
                }
                else if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                {
                    qITestResult.UpdateTestDesc("User Skipped the testcase.");
                   qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                    return true;
                }
                else if (bpass)
                {
                    DialogResult result1 = DialogResult.None;
                    // OK means the operator cooled the object and replaced the coil; CoolDownFOD
                    // also re-snapshots the message counts for the next pass.
                    result1 = CoolDownFOD(MaxLoad);
                    if (result1 == DialogResult.OK)
                    {
                        // Example: 1666.666 reaches 416.666 after 25 steps, which is still above
                        // 400 and so returns false for another pass. The 26th step gives 366.666,
                        // which records the verdict.
                        MaxLoad -= 50;
                        if (MaxLoad <= 400)
                        {

                            double maxvalue =Templist.Max();
                            // A peak of 0 or below is treated as a failed thermomux read rather
                            // than a temperature.
                            if (maxvalue > 0)
                            {
                                // The verdict uses <= maxtemp even though the text shows "<";
                                // exactly maxtemp counts as PASS.
                                if (maxvalue <= maxtemp)
                                {
                                    qITestResultFOD.UpdateTestResult(TestResult.PASS);
                                    qITestResultFOD.UpdateTestDesc("FOD reached Max temperature of :" + maxvalue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp+" °C]");
                                }
                                else
                                {
                                    qITestResultFOD.UpdateTestResult(TestResult.FAIL);
                                    qITestResultFOD.UpdateTestDesc("FOD reached Max temperature of :" + maxvalue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                                }
                                // The measurement is timestamped with the start time of the first
                                // QI message in the whole list.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.COIL_TEMPERATURE_MAX, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxvalue, Measurement_Unit.DegrC, Measurement_Unit_Prefix.None));
                            }
                            else
                            {
                                qITestResultFOD.UpdateTestResult(TestResult.UNABLE_TO_EXECUTE);
                                qITestResultFOD.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                            }

                            qITestResult.AddTest(qITestResultFOD);
                            bRet = true;
                           
                            return bRet;
                        }
                    }
                    else
                    {
                        // Cancel in the cool-down prompt ends the test as NOT_EXECUTED and stops
                        // the caller's loop.
                        qITestResultFOD.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITestResultFOD.UpdateTestDesc("Test aborted !");
                      
                            qITestResult.AddTest(qITestResultFOD);
                        bRet = true;

                        return bRet;
                    }
                }
                else
                {
                    // Searches the entire QI list, not just messages after the snapshot, for RP/3
                    // packets sent in the power transfer phase.
                    var specificMsgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.RP_TYPE_3 && x.phaseType==Phase_Type.Power_transfer_Phase);

                    double maxvalue = Templist.Max();
                    
                    if (specificMsgs.Count > 0)
                    {
                        if (maxvalue > 0)
                        {
                            if (maxvalue <= maxtemp)
                            {
                                qITestResultFOD.UpdateTestResult(TestResult.PASS);
                                qITestResultFOD.UpdateTestDesc("FO reached Max temperature of :" + maxvalue.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResultFOD.UpdateTestResult(TestResult.FAIL);
                                qITestResultFOD.UpdateTestDesc("FO reached Max temperature of :" + maxvalue.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.COIL_TEMPERATURE_MAX, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), maxvalue, Measurement_Unit.DegrC, Measurement_Unit_Prefix.None));
                        }
                        else
                        {
                            qITestResultFOD.UpdateTestResult(TestResult.UNABLE_TO_EXECUTE);
                            qITestResultFOD.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                    }
                    else
                    {
                        // Without any power-transfer RP/3 packet, the temperature reading is not
                        // judged at all.
                        qITestResultFOD.UpdateTestResult(TestResult.UNABLE_TO_EXECUTE);
                        qITestResultFOD.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                  
                        qITestResult.AddTest(qITestResultFOD);

                    bRet = true;
                    return bRet;
                }

            // Reached only after a confirmed cool-down with MaxLoad still above 400; the false
            // value makes ExecuteTestcase run another pass.
            return bRet;
        }
        /// <summary>
        /// Refreshes both message snapshots before prompting, so the next RUN_Load wait ignores
        /// everything from the previous load step. The thermomux is reconfigured only when no data
        /// is currently flowing. The cutOffCurrent argument is not read.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dialogResult1 = DialogResult.Cancel;
            {
               
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                dialogResult1 = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            }
          
            return dialogResult1;
        }
        /// <summary>
        /// Each call clears the previous session, reselects the NIST_TX coil, sets reference Q and
        /// resonance, starts a new session, and waits for RP/0 and digital ping. It returns true
        /// only when the wait result is false, which the operator prompt reports as ACK responses
        /// to FOD status packets.
        /// </summary>
        public bool findCriticalPosition(QiDataResultsModel.QITestResult qITestResult)
        {
            bool bRet = false;
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.NIST_TX, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            // Same flag setup as in RUN_Load, so each recursive session starts with FOD testing
            // off and temperature peak tracking on.
            QIHelper.IsFODTestEnabled = false;
            AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.StartTestCase_V_1_3(14, CoilType.NIST_TX, SectionID.C, true, false, null, false, -1, false, 0,false,false,-1,QISpecVersion.v1_3_3);
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            // Uses the current MaxLoad, so on first entry the load is 5400.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(9000 / MaxLoad * 1000));
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool enterDemodulationPhase;
            bool isPingActive;
            // isPingActive only changes which operator message is shown below.
            enterDemodulationPhase = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out isPingActive, MsgType.RP_TYPE_0, MsgType.TPR_DIGITAL_PING, ObjComm.iFWmsupdateCount);
            // User stop and skip are checked before the message count, so they win even when no
            // packets arrived.
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                return bRet;
            }
            else if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                return bRet;
            }

            else if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc ="";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult= TestResult.UNABLE_TO_EXECUTE;
                return false;
            }
            // Snapshot taken before inspecting assertions, so RUN_Load's later waits start after
            // this session's messages.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            if (enterDemodulationPhase)
            {
                // The match is against the string form of TestStatus.Failed in MsgDesc, not
                // against the testStatus field that RUN_Load checks.
                AssersionMsg failedMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Failed.ToString());
                if (failedMsg== null)
                {
                    if (isPingActive)
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets");
                    else
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets");
              
                    // Recursion carries the same qITestResult, and the deepest call's outcome
                    // becomes this call's return value.
                    if (IterateCount <= 10)
                        bRet = findCriticalPosition(qITestResult);
                    else
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return bRet;
                    }
                }
                else
                {
                    // bRet stays false, so ExecuteTestcase takes the positioning-failed branch.
                    qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                    qITestResult.UpdateTestResult(TestResult.UNABLE_TO_EXECUTE);

                }
            }
            else
            {
                // A false wait result fixes the position; the operator is told to keep both object
                // and coil in place for the load runs.
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.");
                bRet = true;
            }
            return bRet;
        }
        /// <summary>
        /// A new single-element expectation is built on every call: tester-received RP/3 packets.
        /// The two strings are the status texts shown for received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();

            StatusMessageElement msg2_1 = new StatusMessageElement(MsgType.RP_TYPE_3, false, 1, MsgDecodedEnum.TesterRecvdPacket, null);
            msg2_1.strReceivedExpData = "Tester established Communication with BSUT.";
          msg2_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(msg2_1);

            return new StatusMessage(statusMsg, 1);
        }

        /// <summary>
        /// Renames the last capture from TestId + icount to TestId; any exception is only logged,
        /// and the method returns false in every case.
        /// </summary>
        public override bool ValidateTest()
        {

            bool bretvalue = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessages, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bretvalue;
        }

        /// <summary>
        /// Sub-test validation accepts every packet set unconditionally.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }


    }
}
