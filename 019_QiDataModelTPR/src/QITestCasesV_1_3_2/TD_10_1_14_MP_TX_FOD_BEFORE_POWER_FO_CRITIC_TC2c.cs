/*
 * Runs a foreign-object heating test on an MP2 transmitter and records whether the object stays
 * within a temperature limit. After the user is prompted for the probes and placement,
 * ExecuteTestcase starts a capture service and calls findCriticalPosition, which may ask the user
 * to move the object and retry itself. ExecuteTestcase then calls RUN_Load repeatedly, lowering
 * the load by 50 after each cool-down, until a verdict or an abort is reached. The message-count
 * fields snapshot the stream lists, so each wait looks only at newer messages, and the captured
 * messages are stored in qIvalidationhelpers for the ValidateTest overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using System.Windows.Forms;
using QiDataResultsModel;
using static QiDataModelTPR.ModuleHelperTPR;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase, so results are reported through the TestResultObject of the assigned
    /// TestCaseDetails and through the validation helpers, not through the boolean return values.
    /// </summary>
    public class TD_10_1_14_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2c : iTestCase
    {
        #region variable declarations

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Counts RUN_Load calls; the suffix TestId plus this count names the capture that
        /// ExecuteTestcase stops and ValidateTest renames.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Offset into FWAserMsgList; findCriticalPosition and CoolDownFOD set it to the current
        /// count so later waits skip older assertion messages.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Offset into QiMsgList, taken before the load loop and again at each cool-down, so
        /// RUN_Load only measures status packets received since then.
        /// </summary>
        private int iQimsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Filled once per run with the captured messages; the second ValidateTest overload reads
        /// element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Load figure that sets the full-load resistance as (int)(9000 / MaxLoad * 1000). It
        /// starts at 1666.666, which gives 5400, and drops by 50 after each accepted cool-down.
        /// </summary>
        private double MaxLoad = 1666.666;
        /// <summary>
        /// Attempt counter for findCriticalPosition. It is never reset here, so the retry limit
        /// applies across the life of the instance.
        /// </summary>
        private int IterateCount = 0;

        #endregion

        #region Properties

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }

            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region constructor(s)

        public TD_10_1_14_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2c()
        {
            iFWmsgCount = 0;
            // The comm object comes from a shared factory accessor rather than being built per
            // test case.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Simulates FO behaviour
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isPass = false;

          
            // The test only runs when the integer part of the potential power is at least 7 and
            // the DUT profile is MP2; every other case falls to the PASS-with-note branch.
            if ((int)QiDataResultsModel.CommonHelper.potentialPower >= 7 && QIHelper._dutProfile == DutProfile.MP2)
            {
                iFWmsgCount = 0;
                // Temperature streaming is enabled before the probe prompt, so the check after
                // Start_Service can see whether thermomux data is arriving.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                DialogResult dialog = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                                          FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    dialog = FWAppObj.FWHost.ShowMessage("Place the TPR#MP4 simultaneously with the Foreign Object(RFO#4) on the Power Transmitter then click Ok.",
                                          FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (dialog == DialogResult.OK)
                    {
                        // The built-in FOD test handling is switched off here and again in each
                        // helper before hardware is driven.
                        LordeLix.QIHelper.IsFODTestEnabled = false;
                        List<MeasurementChannels> mChn = new List<MeasurementChannels>() { MeasurementChannels.tpr_Q_Factor, MeasurementChannels.tpr_Resonance_Frequency, MeasurementChannels.FW_TPR_Temp, MeasurementChannels.RF_Loss, MeasurementChannels.thermoMux_Ch1, MeasurementChannels.thermoMux_Ch2};

                        // The capture is started under the "0_Position" suffix, and the same name
                        // is used to stop it when no temperature data arrives.
                        ObjComm.Start_Service(testCase.TestId + "0_Position", mChn, true, 495);

                        // Both the stream flag and the data flag must be true; otherwise the run
                        // is marked ToBeVerified without any load being applied.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            if (findCriticalPosition(testCase.TestResultObject))
                            {
                                LordeLix.QIHelper.CurrentTestID = testCase.TestId;
                                // Snapshot taken after positioning, so the first RUN_Load wait
                                // ignores messages exchanged while the position was being
                                // searched.
                                iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;

                                CommonHelper.IsSkip_testCase = false;
                                // RUN_Load returns false only after an accepted cool-down that
                                // leaves MaxLoad above 400, so the loop repeats at a lower load
                                // until a verdict, an abort or the final step.
                                while (true)
                                {
                                    if (RUN_Load(testCase.TestResultObject, CoilType.TPR_MP1, 60))
                                        break;
                                }
                                // Stopped under TestId plus icount, which matches the name that
                                // the parameterless ValidateTest later renames.
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._TCID_10_1_14, CoilType.W1_TX));

                            }
                            else
                            {
                                // The messages are still stored when positioning fails, so
                                // validation has the negotiation traffic to inspect.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._TCID_10_1_14, CoilType.W1_TX));
                                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                            }
                        }
                        else
                        {
                            // The helper is stored before stopping here as well, so the second
                            // ValidateTest can still run and report on the packets.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._TCID_10_1_14, CoilType.W1_TX));                           
                            ObjComm.Stop_Service(testCase.TestId + "0_Position");
                            testCase.TestResultObject.UpdateTestResult(TestResult.ToBeVerified);
                            testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);

                        }
                    }
                }
            }
            else
            {
                // Products below the power threshold, or with another profile, are marked PASS
                // with an explanatory description.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("This testcase is only applicable to EPP Power Transmitter Products having a Potential Load Power of 15 W or higher", -1);
            }
            // isPass is never reassigned here, so the return value is false on every path.
            return isPass;
        }
        /// <summary>
        /// Runs one load step: sets the load resistance, waits for the transmitter session to run
        /// its course, then reads the peak temperature. Returns true when the caller's loop must
        /// stop, with the verdict or abort reason written to qITestResult; returns false only to
        /// request another step at a load lowered by 50.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult,CoilType coil,int maxtemp)
        {
            bool isPass = false;
            icount++;

            LordeLix.QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // With MaxLoad at 1666.666, 9000 / 1666.666 * 1000 is about 5400.002 and is truncated
            // to 5400; after one step, at 1616.666, it gives 5567.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(9000 / MaxLoad * 1000));            
            // First wait, with the full delay and 600 as the limit argument, counting only
            // messages after the stored offsets and checking against the status-packet expectation
            // from AddStatusMsgs_A.
            bool msgCapture = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQimsgCount, AddStatusMsgs_A(),600, maxtemp);
            // A second wait is made only when the first returned false while the transmitter is
            // still sending status packets, no over-temperature was flagged and no firmware
            // assertion has failed.
            if (!msgCapture && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.QIPtkChrStatusTxMsg && !fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestFailed) == null)
            {
                // The time covered by status packets since the snapshot is measured from the first
                // packet's start to the last packet's stop; with no packets it is 0.
                List<QIMsg> qIMsgs = ObjComm.m_StrmSrv.QiMsgList.Skip(iQimsgCount).Where(x => x.msgType == MsgType.QIPtkChrStatusTxMsg).ToList();
                double tiemdiff = qIMsgs.Count > 0 ? qIMsgs.Last().dStopTime - qIMsgs.First().dStartTime : 0;
                int differce = 0;
                // Only the rest of the delay is waited for. With a delay of 600 and a span of
                // 450.7, differce is 600 − 450 = 150 and the timeout passed is 160. A span of the
                // full delay or more leaves differce at 0.
                if (tiemdiff < ObjComm.QITimingParameters._10_MinutesDelay)
                    differce = ObjComm.QITimingParameters._10_MinutesDelay - (int)tiemdiff;
                msgCapture = ObjComm.waitforvalidMsgsFOD_PrePower(10, (differce + 10), iFWmsgCount, iQimsgCount, AddStatusMsgs_A(), differce, maxtemp);

            }
            // The peak temperature recorded while EnableTempMaxValue was on is read here, before
            // capture is switched off, so it covers this whole step.
            double templevel = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            List<double> templist = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            templist.Add(templevel);
            QITestResult testResult = new QITestResult("FOD Temperature check");
            
            CommonHelper.IsTestcasesavin = false;
            // The shared over-temperature flag has priority over user stops and skips. It is
            // cleared so that a later run does not start already flagged.
            if (fodReachedMaxTemp)
            {
                fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", templist.Max()), -1);
                return true;//abort the load increamnet  
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.",-1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true; //abort the load increamnet
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return true; //abort the load increamnet
            }
            else
            {
                // A successful wait means the session ran for the full delay, so the object is
                // cooled and the step is repeated at a lower load. A failed wait means the session
                // ended early, and a verdict is given at once.
                if (msgCapture)
                {
                    DialogResult dialogResult = DialogResult.None;
                    // The user's answer decides whether the test goes on; Cancel records SKIPPED
                    // and ends the loop.
                    dialogResult = CoolDownFOD(MaxLoad);
                    if (dialogResult == DialogResult.OK)
                    {
                        // Lowers the load by 50 per accepted cool-down. From 1666.666 it takes 26
                        // steps to reach 366.666, the first value at or below 400.
                        MaxLoad = MaxLoad - 50;
                        // Above 400 this branch does nothing and the method returns false, so
                        // ExecuteTestcase calls RUN_Load again.
                        if (MaxLoad <= 400)
                        {
                            double temperature = templist.Max();
                            // A peak of 0 or below is taken as a failed thermomux read and gives
                            // ToBeVerified. Otherwise a peak equal to maxtemp still passes; for
                            // example, 60.0 passes and 60.001 fails when maxtemp is 60.
                            if (temperature > 0)
                            {
                                if (temperature <= maxtemp)
                                {
                                    testResult.UpdateTestResult(TestResult.PASS);
                                    testResult.UpdateTestDesc("FOD reached Max temperature of :" + temperature.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                                else
                                {
                                    testResult.UpdateTestResult(TestResult.FAIL);
                                    testResult.UpdateTestDesc("FOD reached Max temperature of :" + temperature.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                            }
                            else
                            {
                                testResult.UpdateTestResult(TestResult.ToBeVerified);
                                testResult.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                            }
                            qITestResult.AddTest(testResult,true);                          
                            isPass = true; //abort the load increamnet
                            return isPass;
                        }
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.SKIPPED);
                        testResult.UpdateTestDesc("Test aborted !", -1);
                        qITestResult.AddTest(testResult,true);
                        isPass = true; //abort the load increamnet
                        return isPass;
                    }
                }
                else
                {
                    // This search covers the whole QiMsgList, not just messages after the
                    // snapshot, and looks for status packets sent during the FSK-modulated power
                    // signal phase as evidence that power transfer started.
                    List<QIMsg> newQiMsg = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.QIPtkChrStatusTxMsg && x.phaseType == Phase_Type.FSK_Modulated_Power_Signal);
                    double temperature = templist.Max();
                    if (newQiMsg.Count > 0)
                    {
                        if (temperature > 0)
                        {
                            if (temperature <= maxtemp)
                            {
                                testResult.UpdateTestResult(TestResult.PASS);
                                testResult.UpdateTestDesc("FO reached Max temperature of :" + temperature.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            else
                            {
                                testResult.UpdateTestResult(TestResult.FAIL);
                                testResult.UpdateTestDesc("FO reached Max temperature of :" + temperature.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                        }
                        else
                        {
                            testResult.UpdateTestResult(TestResult.ToBeVerified);
                            testResult.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port", -1);
                        }
                    }
                    else
                    {
                        // With no status packets in power transfer there is no heating to judge,
                        // so the result needs manual checking.
                        testResult.UpdateTestResult(TestResult.ToBeVerified);
                        testResult.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                    }
                    qITestResult.AddTest(testResult,true);
                    isPass = true; //abort the load increamnet
                    return isPass;
                }
            }
            return isPass;
        }

        /// <summary>
        /// Asks the user to cool down the FO and place the coil again
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            // Cancel is the default, but it is always replaced by the user's answer before the
            // return.
            DialogResult dialog = DialogResult.Cancel;

            // Both counts are taken before the prompt, so the next RUN_Load wait starts from the
            // messages that arrive after the object is replaced.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQimsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            // The thermomux is configured again if its data stopped, so the next step has
            // temperature readings.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // The user must remove the coil, wait for the object to reach ambient temperature and
            // then place the coil again; OK resumes and Cancel skips.
            dialog = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil",
                                                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            
            return dialog;
        }
        #region Adjust Critical Coil Position

        /// <summary>
        /// Starts a transmitter session on the TPR_MP1 coil and decides whether the current object
        /// position is critical. The wait result set to true sends the user to move the object 5 mm
        /// outward and try again, recursively. The wait result set to false means an ACK was seen,
        /// so the position is kept and true is returned.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool res = false;
            // Incremented before the check at the retry step. The first call sees 1, and recursion
            // continues while the count is at most 10, so at most 11 attempts are made.
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_MP1, true);


            // The 10 and 2 here match the percentages that the second ValidateTest applies to the
            // reference Q factor and resonance frequency.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
            LordeLix.QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.StartTestCase_V_1_3(14, CoilType.TPR_MP1, SectionID.Section_12, true);

            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 300, 500, 750 }, new List<double>() { 0, -1, -1 });
            // The resistance is computed from the current MaxLoad, so positioning runs at the same
            // load as the first RUN_Load step.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(9000 / MaxLoad * 1000));
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            bool txTransmitsDigitalPing = false, isQF = false;
            // isQF is set by the wait and decides which move instruction is shown if the position
            // must change.
            txTransmitsDigitalPing = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out isQF, MsgType.QIIdTxMsg, MsgType.QIIdTxMsg_RP, ObjComm.iFWmsupdateCount);
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.",-1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return res;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.", -1);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                return res;
            }
            else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                qITestResult.TestResult = TestResult.ToBeVerified;
                return false;
            }
            else
            {
                // The FW offset moves past the messages from this attempt, so a later assertion
                // search in RUN_Load ignores them.
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                if (txTransmitsDigitalPing)
                {
                    //shift fo by 5mm from critical position in outwards direction
                    AssersionMsg assersionMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.TestFailed.ToString());
                    // A failed firmware assertion ends the search as ToBeVerified and leaves res
                    // false, so ExecuteTestcase does not start the load loop.
                    if (assersionMsg == null)
                    {
                        if (isQF)
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets",
                               "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        else
                            FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets",
                               "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        // A successful retry returns true through every level of recursion; the
                        // failure message is written only by the attempt that goes over the limit.
                        if(IterateCount <= 10)
                        res = findCriticalPosition(qITestResult);
                        else
                        {
                            qITestResult.UpdateTestDesc("Maximum retries are done.",-1);
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return res;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase", -1);
                        qITestResult.UpdateTestResult(TestResult.ToBeVerified);
                    }
                }
                else
                {
                    // An ACK means this is the position to test, so the user is told to keep the
                    // object and coil still for the load steps.
                    FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.",
                      "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    res = true;
                }

            }
            return res;
        }
        /// <summary>
        /// Builds a new expectation on each call: one QIPtkChrStatusTxMsg element with a decoded
        /// FOD_Qf field, with the texts shown when it is or is not received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
      {
            List<StatusMessageElement> mEle = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.QIPtkChrStatusTxMsg, false, 1, MsgDecodedEnum.FOD_Qf);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            mEle.Add(statusMessageElement);
            return new StatusMessage(mEle, 1);

        }

        #endregion

        #endregion

        #region Validation methods

        /// <summary>
        /// Renames the capture from TestId plus the final icount to TestId alone; any exception is
        /// only logged. It always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool res = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return res;
        }
        /// <summary>
        /// Checks the FOD packets the tester sent during negotiation against the coil's reference
        /// values and adds the sub-result to itest. The emptiness check reads the first stored
        /// helper, while the phase lookup uses the helper passed in. It always returns false.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper,QITestResult itest)
        {
            bool res = false;
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult qlogicTestResult = new QITestResult("TD_10_1_14 : Verify FOD data packets", 1);

            QIProtocolTimeParams objPTP = new QIProtocolTimeParams();
            if (qIMsgs.Count > 0)
            {

                double refQ_fac = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_MP1);
                double refResonenseFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_MP1);

                // Without a negotiation phase there are no FOD packets to inspect, so the result
                // is ToBeVerified.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0);
                if (qIPhaseControl != null)
                {
                    List<QIMsg> negMsgs = new List<QIMsg>();
                    // Looks up the last matching ID message for each of the two final arguments, 0
                    // and 1, and keeps only those found.
                    QIMsg Msg1 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.QIIdTxMsg, MsgDecodedEnum.FOD_FOD_check_Operation, 0);
                    QIMsg Msg2 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.QIIdTxMsg, MsgDecodedEnum.FOD_FOD_check_Operation, 1);
                    if (Msg1 != null)
                        negMsgs.Add(Msg1);
                    if (Msg2 != null)
                        negMsgs.Add(Msg2);

                    if (negMsgs.Count > 0)
                    {
                        foreach (QIMsg qIMsg in negMsgs)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_FOD_check_Operation);
                            // Check-operation value 0 is compared with the Q-factor target and
                            // value 1 with the resonance target; other values leave the result
                            // unchanged. Each packet writes to the same sub-result.
                            if (qIMsgElement != null && qIMsgElement.DecodedVal == 0)
                            {
                                // Target is the whole number nearest to 90% of the reference Q
                                // factor, and a value within ±1 passes. For example, a reference
                                // of 50 gives 45, so 44 to 46 pass.
                                int nearestValue = ObjComm.objhelper.nearestNumberToDouble(refQ_fac - (refQ_fac * 10 / 100));
                                QIMsgElement qIMsgElement2 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Rf);
                                if (qIMsgElement2 == null || qIMsgElement2.DecodedVal < nearestValue - 1 || qIMsgElement2.DecodedVal > nearestValue + 1)
                                    qlogicTestResult.UpdateTestResult(TestResult.ToBeVerified);
                                else qlogicTestResult.UpdateTestResult(TestResult.PASS);
                                qlogicTestResult.UpdateTestDesc("Tester set FOD/QF value to " + qIMsgElement2?.DecodedVal.ToString("#0.##"), -1);

                            }

                            else if (qIMsgElement != null && qIMsgElement.DecodedVal == 1)
                            {
                                // Target is the whole number nearest to 102% of the reference
                                // resonance frequency, ±1. For example, 100 gives 102, so 101 to
                                // 103 pass.
                                int nearestValue = ObjComm.objhelper.nearestNumberToDouble(refResonenseFreq + (refResonenseFreq * 2 / 100));
                                QIMsgElement qIMsgElement2 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Rf);
                                if (qIMsgElement2 == null || qIMsgElement2.DecodedVal < nearestValue - 1 || qIMsgElement2.DecodedVal > nearestValue + 1)
                                    qlogicTestResult.UpdateTestResult(TestResult.ToBeVerified);
                                else qlogicTestResult.UpdateTestResult(TestResult.PASS);
                                qlogicTestResult.UpdateTestDesc("Tester set FOD/RF value to " + qIMsgElement2?.DecodedVal.ToString("#0.##"), -1);

                            }
                        }
                    }
                    else
                    {
                        // Negotiation happened but no FOD check packet was found, so the tester's
                        // own sending is what needs checking.
                        qlogicTestResult.UpdateTestResult(TestResult.ToBeVerified);
                        qlogicTestResult.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run", -1);
                    }
                }
                else
                {
                    qlogicTestResult.UpdateTestResult(TestResult.ToBeVerified);
                    qlogicTestResult.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run", -1);
                }
                itest.AddTest(qlogicTestResult, true);
            }
            else
            {

                qlogicTestResult.UpdateTestResult(TestResult.ToBeVerified);
                qlogicTestResult.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                itest.AddTest(qlogicTestResult, true);
            }
            return res;
        }

        #endregion
    }
}
