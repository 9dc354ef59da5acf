/*
 * Runs an over-temperature check on a foreign object (FO) for EPP and EPP5 transmitters.
 * ExecuteTestcase prompts the operator to set up the thermomux, coil and FO, then starts a
 * capture. findCriticalPosition then calls itself, asking the operator to move the FO outward
 * until a position is accepted. After that, ExecuteTestcase calls RUN_Load repeatedly, cutting
 * MaxLoad by 50 after each confirmed cool-down until the FO's maximum temperature can be judged
 * against the limit. The message-count fields are shared offsets into the stream service's message
 * lists, so each wait only looks at messages that arrived after the latest snapshot.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_1_11_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2 : iTestCase
    {

        #region Private Variables
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Incremented once per RUN_Load call and used as the capture-name suffix in Stop_Service
        /// and ValidateTest(), so both name the same capture.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Offset into FWAserMsgList. It is reset in ExecuteTestcase and re-snapshotted by
        /// findCriticalPosition and CoolDownFOD, so later waits ignore older assertion messages.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Offset into QiMsgList, taken before each load phase. RUN_Load skips this many messages
        /// when it measures how long FOD status packets have already been flowing.
        /// </summary>
        int iQimsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Load value that sets the load resistance as (int)(9000 / MaxLoad * 1000). It drops by 50
        /// after each confirmed cool-down, giving loads of 555.555, 505.555, 455.555 and 405.555
        /// before it falls to 355.555, at or below the 400 cut-off.
        /// </summary>
        double MaxLoad = 555.555;
        /// <summary>
        /// Counts findCriticalPosition calls. The method calls itself again while this is at most
        /// 10, so at most 11 position attempts are made.
        /// </summary>
        int IterateCount = 0;
        #endregion
        #region Public Varaibles
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// Filled by ExecuteTestcase with the captured messages. ValidateTest(helper, itest) reads
        /// element 0 of this list, so at least one entry must exist before validation.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get 
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion

        #region Method
        public TD_10_1_11_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2()
        {
            iFWmsgCount = 0;
            // The tester communication object comes from QI_TesterCommCfg.GetTesterCommCfgObject,
            // not from a new instance, so its message lists and capture state are the ones used by
            // the rest of the tester.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region Execute Testcase

        /// <summary>
        /// The local result flag is never set, so this method always returns false. The outcome is
        /// reported only through testCase.TestResultObject and the helpers added to
        /// qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isresultobtained = false;
            if (QIHelper._dutProfile == DutProfile.EPP || QIHelper._dutProfile == DutProfile.EPP5)
            {
                iFWmsgCount = 0;
                // Temperature streaming is switched on before the setup prompt, so thermomux data
                // can be flowing by the time the checks below run.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                // Nothing is captured or run unless this test is selected. Even so, the SRQ
                // disable calls at the end still execute.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    dialogResult = FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(RFO#4) on the Power Transmitter then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    if (dialogResult == DialogResult.OK)
                    {


                        QIHelper.IsFODTestEnabled = false;
                        List<MeasurementChannels> lstMeasurementChannels = new List<MeasurementChannels>();
                        lstMeasurementChannels.Add(MeasurementChannels.VOut);
                        lstMeasurementChannels.Add(MeasurementChannels.IOut);
                        lstMeasurementChannels.Add(MeasurementChannels.Rectified_Voltage);
                        lstMeasurementChannels.Add(MeasurementChannels.VIN);
                        lstMeasurementChannels.Add(MeasurementChannels.EXTERNAL_1);
                        lstMeasurementChannels.Add(MeasurementChannels.EXTERNAL_2);
                        // The capture is named with TestId plus "0_Position". The no-thermomux
                        // branch stops the service under the same name. The load branches stop it
                        // under TestId plus icount instead.
                        ObjComm.Start_Service(testCase.TestId + "0_Position", lstMeasurementChannels, true, 495);
                        // Both the stream flag and the data-enabled flag must be true. If
                        // thermomux data is missing, no load is applied and the test is marked NA.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                QIHelper.CurrentTestID = testCase.TestId;
                                // Snapshot of the Qi message count after the position search, so
                                // RUN_Load's FOD-status timing only counts packets sent during the
                                // load phase.
                                iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                                // The skip flag is cleared here so that a skip raised during the
                                // position search does not end the first RUN_Load call at once.
                                CommonHelper.IsSkip_testCase = false;
                                // RUN_Load returns true on a high-temperature fail, a force stop,
                                // a skip, a cancelled cool-down, a failed wait, or a final verdict
                                // once MaxLoad is at or below 400. It returns false only after an
                                // OK cool-down while MaxLoad is still above 400, which repeats the
                                // loop at the lower load.
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.Critical, 60))
                                    {
                                        break;
                                    }
                                }
                                // icount now equals the number of RUN_Load calls, which matches
                                // the suffix that ValidateTest() uses to rename the capture.
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Criticle_Retest));
                            }
                            else
                            {
                                // Even when no critical position is found, the messages are still
                                // stored, so ValidateTest can report on whatever packets were
                                // captured.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Criticle_Retest));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                            }
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Criticle_Retest));
                            // No RUN_Load ran on this path, so the capture still carries its
                            // original "0_Position" name.
                            ObjComm.Stop_Service(testCase.TestId + "0_Position", null, false);
                            testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        }
                    }
                }

            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP & EPP5 Power Transmitter Products");
            }
            // Runs on every path, including non-EPP profiles. It turns off the SRQ MP/GP setting
            // that findCriticalPosition enables with value 5.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(EnableDisable.Disable, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(EnableDisable.Disable, 15);

            return isresultobtained;
        }

        /// <summary>
        /// Applies the load, waits for FOD status packets while watching the FO temperature, then
        /// chooses an outcome. Fail, abort and skip end the loop in ExecuteTestcase. A confirmed
        /// cool-down either lowers the load for another round or, once MaxLoad is at or below 400,
        /// records the final temperature verdict.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool isresultobtained = false;
            icount++;
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // Resistance follows from MaxLoad. For example, 9000 / 555.555 ≈ 16.2; times 1000 and
            // truncated, that gives 16200. At 505.555 it gives 17802.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(EnableDisable.Enable, (int)((9000.0 / MaxLoad) * 1000.0));
            bool isexpectedvalid = false;
            isexpectedvalid = ObjComm.waitforvalidMsgsFOD_PrePower(10,ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), 600, maxtemp);
            // A second wait happens only when four things hold: the first wait failed, the latest
            // Qi message is an FOD status packet, the FO has not hit its temperature limit, and no
            // Criticle_Error assertion exists. In that case packets are still flowing, so the wait
            // resumes instead of ending the test.
            if(!isexpectedvalid && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.FOD_Status && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Criticle_Error) == null)
            {
                List<QIMsg> lstqi = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.FOD_Status).ToList();
                // Elapsed time runs from the first to the last FOD status packet received since
                // iQimsgCount. It is 0 when there are none.
                double delay = lstqi.Count > 0 ? lstqi.Last().dStopTime - lstqi.First().dStartTime : 0;
                int totaldelay = 0;
                // Only the rest of the window is waited for. For example, with a window of 600 and
                // packets spanning 450, totaldelay becomes 150 and the timeout becomes 160. If the
                // packets already span the whole window, totaldelay stays 0.
                if (delay < ObjComm.QITimingParameters._10_MinutesDelay)
                {
                    totaldelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)delay;
                }
                isexpectedvalid = ObjComm.waitforvalidMsgsFOD_PrePower(10, totaldelay+10, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), totaldelay, maxtemp);
            }

            // The peak temperature is read before max tracking is turned off, so it covers the
            // whole load phase.
            double lastmaxvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> templist = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            templist.Add(lastmaxvalue);
            
            QITestResult FODTempUpdate = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            // These checks run in a set order: over-temperature first, then force stop, then skip.
            // Only the first that holds decides the outcome.
            if(ModuleHelperTPR.fodReachedMaxTemp)
            {
                // The static flag is cleared so that the next load round or test case does not
                // inherit the over-temperature stop.
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", templist.Max()));
                return true;
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return true;
            }
            else
            {
                if (isexpectedvalid)
                {
                    DialogResult dialogResultOnly = DialogResult.None;
                    // The message counts are re-snapshotted during the cool-down prompt, so the
                    // next RUN_Load round waits only on fresh messages.
                    dialogResultOnly = CoolDownFOD(MaxLoad);
                    if (dialogResultOnly == DialogResult.OK)
                    {
                        MaxLoad -= 50;
                        #region Criticle Load Iteration
                        // Above 400 the code falls through to the final return false, so
                        // ExecuteTestcase calls again at the reduced load. At or below 400 the
                        // peak from this last round is judged.
                        if (MaxLoad <= 400)
                        {
                            double final = templist.Max();
                            // A peak of 0 or below is treated as a thermomux read error and gives
                            // NA, not a temperature verdict.
                            if (final > 0)
                            {
                                // A peak equal to maxtemp counts as a pass.
                                if (final <= maxtemp)
                                {
                                    FODTempUpdate.UpdateTestResult(TestResult.PASS);
                                    FODTempUpdate.UpdateTestDesc("FO reached Max temperature of :" + final.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                                else
                                {
                                    FODTempUpdate.UpdateTestResult(TestResult.FAIL);
                                    FODTempUpdate.UpdateTestDesc("FO reached Max temperature of :" + final.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                            }
                            else
                            {
                                FODTempUpdate.UpdateTestResult(TestResult.NA);
                                FODTempUpdate.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");               
                            }
                            qITestResult.AddTest(FODTempUpdate);
                            isresultobtained = true;
                            return isresultobtained;
                        }
                        #endregion
                    }
                    else
                    {
                        // Cancel at the cool-down prompt ends the loop with an Aborted sub-result.
                        FODTempUpdate.UpdateTestResult(TestResult.Aborted);
                        FODTempUpdate.UpdateTestDesc("Test aborted !");
                        qITestResult.AddTest(FODTempUpdate);
                        isresultobtained = true;
                        return isresultobtained;
                    }
                }
                else
                {
                    #region No need to iterate Critical Coil Power Transmitter on Power Transmit Phase
                    // The whole QiMsgList is searched here, not only messages after iQimsgCount.
                    // Any FOD status packet seen in the power transfer phase lets the peak
                    // temperature be judged, even though the wait failed.
                    var ss = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.FOD_Status && x.phaseType == Phase_Type.Power_transfer_Phase);
                    double final = templist.Max();
                    if(ss.Count >0)
                    {
                        if (final > 0)
                        {
                            if (final <= maxtemp)
                            {
                                FODTempUpdate.UpdateTestResult(TestResult.PASS);
                                FODTempUpdate.UpdateTestDesc("FO reached Max temperature of :" + final.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                FODTempUpdate.UpdateTestResult(TestResult.FAIL);
                                FODTempUpdate.UpdateTestDesc("FO reached Max temperature of :" + final.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                        }
                        else
                        {
                            FODTempUpdate.UpdateTestResult(TestResult.NA);
                            FODTempUpdate.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                    }
                    else
                    {
                        FODTempUpdate.UpdateTestResult(TestResult.NA);
                        FODTempUpdate.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    
                    qITestResult.AddTest(FODTempUpdate);
                    isresultobtained = true;
                    return isresultobtained;
                    #endregion
                }
            }

            // Reached only after an OK cool-down while MaxLoad is still above 400. Returning false
            // keeps ExecuteTestcase looping.
            return isresultobtained;
        }

        /// <summary>
        /// Snapshots both message lists before prompting, so the following RUN_Load waits and delay
        /// calculation start after the cool-down. It re-enables the thermomux when temperature data
        /// is off. It returns the operator's OK or Cancel.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult returnDialogResult = DialogResult.Cancel;
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            if(!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(EnableDisable.Enable);
            returnDialogResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return returnDialogResult;
        }

        /// <summary>
        /// Configures the critical coil, starts test case TD_10_1_11_1 and waits for
        /// Power_Spec_Report and Extended_Identification. If the wait flag is true and no
        /// Criticle_Error assertion is present, it asks the operator to move the FO 5mm outward and
        /// calls itself. It returns true only when the wait flag comes back false, meaning the
        /// position is fixed.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool isresultobtained = false;
            IterateCount++;
            #region Testcase name
            // The previous case is cleared and the critical coil is selected before the Q factor
            // and resonance settings, so the new test starts from this configuration.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Critical);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(EnableDisable.Enable, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(EnableDisable.Disable, 2);
            #endregion
            #region Digital Ping and start capturing
            QIHelper.IsFODTestEnabled = false;
            // Max-temperature tracking is already on during the position search. RUN_Load turns it
            // on again and reads the peak at the end of its load phase.
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(QI14Power._005);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(EnableDisable.Enable, 5);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(EnableDisable.Enable, 5);
            
            ObjComm.StartTestCase_V_1_3((int)TDCaseEnum.TD_10_1_11_1,CoilType.Critical,SectionID.Reference_1_14,false);
            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(EnableDisable.Enable, new List<int> { 300, 300, 300 }, new List<double>() { 0D, 0D, 0D });
            // 16200 matches the resistance RUN_Load derives from the starting MaxLoad of 555.555,
            // so the position is found under the same load as the first load round.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(EnableDisable.Enable, 16200);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool ss,res;
            // Two results come back. ss chooses between moving the FO and fixing its position. res
            // only chooses which move-outward message is shown, the NAK wording or the non-NAK
            // wording.
            ss = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out res, MsgType.Power_Spec_Report, MsgType.Extended_Identification, ObjComm.iFWmsupdateCount);
            #endregion

            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return isresultobtained;
            }
            bool isskip = CommonHelper.IsSkip_testCase;
            if (isskip)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                return isresultobtained;
            }
            // No Qi messages at all means the transmitter never started a digital ping, so the
            // result is NA and no retry is attempted.
            if (ObjComm.GetupdatedQImsgs().Count == 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.NA;
                return false;
            }
            // Snapshot taken after the wait, so assertions raised during this attempt are still in
            // the list that the Criticle_Error search below inspects.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            if (ss)
            {
                // The assertion is matched on its description text against the enum name
                // Criticle_Error. A match means the power transfer phase was not reached, and the
                // result is NA with no retry.
                AssersionMsg assersionMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Criticle_Error.ToString());
                if (assersionMsg == null)
                {
                    if (res == true)
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    else
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    // Each retry runs the whole configuration and wait sequence again. The result
                    // of the deepest call is passed back up the recursion.
                    if (IterateCount <= 10)
                        isresultobtained = findCriticalPosition(qITestResult);
                    else
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return isresultobtained;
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
                #region Critical Coil position is obtained
                // The wait flag is false on this path, which the message treats as ACKed FOD
                // status packets. The operator is told to keep the FO and coil where they are for
                // the load phase.
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                isresultobtained = true;
                #endregion
            }
            return isresultobtained;
        }


        /// <summary>
        /// Builds the expectation passed to the FOD waits in RUN_Load. It holds one FOD_Status
        /// element with two operator texts, one for when packets are received and one for when they
        /// are not.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> lstmsgelements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.FOD_Status, false, 1);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstmsgelements.Add(statusMessageElement);
            StatusMessage statusmsgs = new StatusMessage(lstmsgelements, 1);
            return statusmsgs;
        }
        
        /// <summary>
        /// Renames the capture saved under TestId plus icount to plain TestId. Any exception is
        /// only written to the debug log. The method always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool isresult = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {             
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return isresult;
        }

        /// <summary>
        /// Checks the FOD fields of the negotiation-phase Power_Spec_Report packets and adds one
        /// sub-result to itest. The emptiness check reads qIvalidationhelpers[0], while the phase
        /// lookup uses the helper passed in. The method always returns false.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool isresult = false;
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult qITestResult = new QITestResult("TD_10_1_11 : Verify FOD data packets", 1);
            QIProtocolTimeParams iProtocolTimeParams = new QIProtocolTimeParams();
            
            if (qIMsgs.Count > 0)
            {
                // Reference values for the critical coil. Mode 0 packets are checked against the Q
                // factor and mode 1 packets against the resonance frequency.
                double getqfactor = ObjComm.objhelper.updateCoilQFactor(CoilType.Critical);
                double getrmFs = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.Critical);
                double minlimmit, maxlimit;

                QIPhaseControl qIPhaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (qIPhaseControl1 != default)
                {
                    List<QIMsg> qIMsg = new List<QIMsg>();
                    // Two lookups are made: one without and one with the extra argument 1. Each
                    // message found is checked, so up to two packets update the same sub-result.
                    QIMsg qIMsg1 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl1.qIMsgs, MsgType.Power_Spec_Report, MsgDecodedEnum.GPP_FOD_Mode_Indicator);
                    QIMsg qIMsg2 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl1.qIMsgs, MsgType.Power_Spec_Report, MsgDecodedEnum.GPP_FOD_Mode_Indicator, 1);
                    if (qIMsg1 != default)
                    {
                        qIMsg.Add(qIMsg1);
                    }
                    if (qIMsg2 != default)
                    {
                        qIMsg.Add(qIMsg2);
                    }
                    if (qIMsg.Count > 0)
                    {
                        foreach (QIMsg msg in qIMsg)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.GPP_FOD_Mode_Indicator);
                            // Mode 0 sets the expected value to Q factor minus 10% before
                            // nearestNumberToDouble. For example, a Q of 50 gives 45, so the
                            // decoded field must fall within 44 to 46.
                            if((qIMsgElement != default) && qIMsgElement.DecodedVal == 0)
                            {
                                minlimmit = ObjComm.objhelper.nearestNumberToDouble(getqfactor - getqfactor * 10 / 100);
                                qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Ping_Provisional_Q_Factor);
                                // An out-of-range or missing field yields NA, not FAIL.
                                if (qIMsgElement == null || qIMsgElement.DecodedVal < minlimmit - 1 || qIMsgElement.DecodedVal > minlimmit + 1)
                                {
                                    qITestResult.UpdateTestResult(TestResult.NA);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                }
                                // When the field is missing, the null-conditional call leaves the
                                // value blank in the description instead of throwing.
                                qITestResult.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElement?.DecodedVal.ToString("#0.##"));
                            }
                            else if ((qIMsgElement != default) && qIMsgElement.DecodedVal == 1)
                            {
                                // Mode 1 sets the expected value to the resonance frequency plus
                                // 2% before nearestNumberToDouble. For example, 100 gives 102,
                                // with a window of ±1. The decoded Ping_Provisional_Q_Factor field
                                // is compared with it.
                                maxlimit = ObjComm.objhelper.nearestNumberToDouble(getrmFs + getrmFs * 2 / 100);
                                qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Ping_Provisional_Q_Factor);
                                if (qIMsgElement == null || qIMsgElement.DecodedVal < maxlimit - 1 || qIMsgElement.DecodedVal > maxlimit + 1)
                                {
                                    qITestResult.UpdateTestResult(TestResult.NA);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                }
                                qITestResult.UpdateTestDesc("Tester set FOD/RF value to " + qIMsgElement?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        // Neither lookup found a Power_Spec_Report carrying the FOD mode
                        // indicator, so there is nothing to check.
                        qITestResult.UpdateTestResult(TestResult.NA);
                        qITestResult.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    qITestResult.UpdateTestResult(TestResult.NA);
                    qITestResult.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(qITestResult);
            }
            else
            {
                qITestResult.UpdateTestResult(TestResult.NA);
                qITestResult.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(qITestResult);
            }
            return isresult;
        }
        #endregion
        #endregion
    }
}
