/*
 * Runs a foreign-object heating test for primary-profile transmitters. It prompts the operator to
 * set up the probes and the object, calls RUN_Load repeatedly until that method reports the run
 * finished, and then stores the captured messages for later validation. Each RUN_Load run starts a
 * capture, configures the TPR_7 coil and a load derived from MaxLoad, waits for the FOD sequence,
 * reads the peak temperature and writes a verdict into the supplied result. When the wait returns
 * true and MaxLoad is still 400 or more, the operator cools the object down, MaxLoad drops by 50
 * and RUN_Load returns false, so another run starts with a larger FullLoadResistance argument.
 * ValidateTest() renames the last run's capture, and the two-argument ValidateTest checks the ping
 * frequency values from the negotiation phase against the saved coil values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_3_MP_TX_PREF_FOD_MP_TC4 : iTestCase //QI Testcase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Starting load value for RUN_Load; it is lowered by 50 after each cool-down retry and is
        /// never reset inside this class, so it carries over between ExecuteTestcase calls on the
        /// same instance.
        /// </summary>
        private int MaxLoad = 1000;
        #region ITestCase Members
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
        /// <summary>
        /// Run counter, incremented once per RUN_Load call; it builds the "_Run" capture names used
        /// by Stop_Service and ValidateTest().
        /// </summary>
        int icount = 0;
        public TD_10_2_3_MP_TX_PREF_FOD_MP_TC4()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on both branches; the outcome of the test is reported only through
        /// testCase.TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bresult = false;
            // Any other profile is not run and is marked PASS with a not-applicable description.
            if (QIHelper._dutProfile == DutProfile.QiPowerTransmitterPrimaryProfile)
            {
                // Temperature streaming must be on before RUN_Load, because RUN_Load skips the
                // test unless both TemperatureStreamEnable and TemperatureDataEnabled are true.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux." , FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // Unselected test cases only get the temperature stream switched on and back off.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply messageReply = FWAppObj.FWHost.ShowMessage("Please place RFO#1 off center in between TPR#7 and Base Station and click Ok.", "", "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // The load run starts only when the reply's ResponseButton equals
                    // ResponseButton.Yes; any other reply leaves the result untouched.
                    if (messageReply.ResponseButton == ResponseButton.Yes)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only on the cool-down OK path, which lowers
                        // MaxLoad by 50. Starting at 1000, MaxLoad can take 13 values of 400 or
                        // more (1000, 950 … 400) before it reaches 350, which is below 400, so
                        // that path can repeat at most 13 times.
                        while (true)
                        {
                            if (RUN_Load(testCase.TestResultObject, CoilType.TPR_7, 60)) break;
                        }
                        // Stores the captured messages so the two-argument ValidateTest can read
                        // them later through qIvalidationhelpers[0].
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_10_2_3_MP_TX_PREF_FOD_MP_TC3, CoilType.RFO1));
                    }
                }
                // Turned off after the run so temperature streaming does not continue into later
                // test cases.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            return bresult;
        }
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bresult = false;
            // Incremented before the capture starts, so the first run is named TestId + "_Run1".
            icount++;
            List<MeasurementChannels> lstMeas = new List<MeasurementChannels>()
            {
                MeasurementChannels.AcPin,
                MeasurementChannels.ACVin,
                MeasurementChannels.vChannel,
                MeasurementChannels.Iccm,
                MeasurementChannels.LoadVoltage,
                MeasurementChannels.LoadCurrent,
            };
            // Every exit path below calls Stop_Service with the "_Run" name for this run, so each
            // started capture gets stopped.
            ObjComm.Start_Service(testCase.TestId, lstMeas, true, 495);
            // Without live thermomux data no temperature verdict is possible, so the else branch
            // skips the test and returns true to end the retry loop.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bresult = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);  //Remove the coil from base Station
                // Clears the previous test, then selects the coil and sets the reference Q factor
                // and resonance frequency that the two-argument ValidateTest later compares
                // against.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_7, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10); // Control Reference Q-Factor  
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                // Cleared here after ExecuteTestcase set it to true.
                QIHelper.IsFODTestEnabled = false;
                // Peak-temperature tracking is enabled before the test starts and disabled after
                // MaxTemperatureValue is read, so the peak covers only this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(3, CoilType.TPR_7, SectionID.FOD, true);
                // The argument is inversely proportional to MaxLoad: 1000 gives 5000/1000*1000 =
                // 5000, 950 gives 5263.16, which is truncated to 5263, and 350 gives 14285.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000 / (double)MaxLoad * 1000));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // maxtemp is passed to the wait as well; its return value picks between the
                // cool-down/final branch and the power-transfer check below.
                bool fodtimeOut = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
                double temperature = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> listtemperature = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                // The list only ever holds this one reading, so the Max() calls below return the
                // same temperature.
                listtemperature.Add(temperature);
                QITestResult itest1 = new QITestResult("FOD Temperature check");
                CommonHelper.IsTestcasesavin = false;
                // Each flag is a static set elsewhere and is reset here before returning, so it
                // does not leak into the next run or test case.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                    return true;
                }
                else if (CommonHelper.DigitalPingMaxRetry)
                {
                    // Reaching the digital ping retry limit ends the loop with an NA result
                    // instead of a pass or fail.
                    CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }
                else if (ObjComm.GetupdatedQImsgs().Count > 0)
                {
                    // Reached only when at least one QI message was captured.
                    if (fodtimeOut)
                    {
                        // The final verdict is given once MaxLoad has dropped below 400, which is
                        // 350 when starting from 1000 in steps of 50. A peak of exactly maxtemp
                        // still counts as PASS because the check is <=.
                        if (MaxLoad < 400)
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                            double highest = listtemperature.Max();
                            if (highest <= maxtemp)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc("FO reached Max temperature of :" + highest.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                itest1.UpdateTestDesc("FO reached Max temperature of :" + highest.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            qITestResult.AddTest(itest1, true);
                            bresult = true;
                            return bresult;
                        }
                        else
                        {
                            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                            DialogResult iswanttocontinue = System.Windows.Forms.DialogResult.None;
                            // MaxLoad is passed as the value shown in the prompt. OK requests
                            // another run at 50 less, and Cancel records Aborted and ends the
                            // loop.
                            iswanttocontinue = CoolDownFOD(MaxLoad);
                            if (iswanttocontinue == DialogResult.OK)
                            {
                                MaxLoad = MaxLoad - 50;
                                bresult = false;
                                return bresult;
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.Aborted);
                                itest1.UpdateTestDesc("Test aborted !");
                                qITestResult.AddTest(itest1, true);
                                bresult = true;
                                return bresult;
                            }
                        }
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        // Power control hold-off messages seen during the power transfer phase
                        // count as evidence that power transfer was reached.
                        List<QIMsg> lstqimsgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.QIPowerControlHoldoff && x.phaseType == Phase_Type.Power_transfer_Phase);
                        // Find returns the first matching digital ping in the list. The message
                        // right after it is checked for a digital ping exception, which also
                        // enables the temperature verdict.
                        QIMsg lastmsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.QIdigitalPing);
                        bool is4320count = false;
                        if (lastmsg != null)
                        {
                            QIMsg lastexmsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, lastmsg, false, MsgDecodedEnum.Ping_Count);
                            if (lastexmsg != null && lastexmsg.msgType == MsgType.QIdigitalPingException)
                                is4320count = true;
                        }
                        // The single | evaluates both operands; with booleans the result is the
                        // same as ||.
                        if (lstqimsgs.Count > 0 | is4320count)
                        {
                            double highest = listtemperature.Max();
                            if (highest <= maxtemp)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc("FO reached Max temperature of :" + highest.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                itest1.UpdateTestDesc("FO reached Max temperature of :" + highest.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                        }
                        else
                        {
                            // With no power transfer evidence, the result is SKIPPED if the FWA
                            // message list contains a Fail entry and PASS otherwise, and both get
                            // the same description.
                            var add = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.Fail.ToString());
                            if (add != null) itest1.UpdateTestResult(TestResult.SKIPPED);
                            else itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                        }
                        qITestResult.AddTest(itest1, true);
                        bresult = true;
                        return bresult;
                    }
                }
                else
                {
                    // TestDesc is cleared first so the update leaves only this message.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.SKIPPED;
                    return true;
                }
            }
            else
            {
                bresult = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return bresult;
            }
        }
        /// <summary>
        /// Turns on the thermomux if no temperature data is arriving, so the operator can watch the
        /// object cool. It returns the dialog choice, e.g. 950 is shown as "950 mA" by the "#0.###"
        /// format.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return result;
        }
        /// <summary>
        /// Builds a one-element status set that watches for a QIPowerControlHoldoff message decoded
        /// with Ping_Count. The two strings are the texts for the received and not-yet-received
        /// states during the wait in RUN_Load.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> SMg_list = new List<StatusMessageElement>();
            StatusMessageElement SMg_1 = new StatusMessageElement(MsgType.QIPowerControlHoldoff, false, 1, MsgDecodedEnum.Ping_Count, null);
            SMg_1.strReceivedExpData = "Tester established Communication with BSUT.";
            SMg_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            SMg_list.Add(SMg_1);
            StatusMessage qimsgList = new StatusMessage(SMg_list, 1);
            return qimsgList;
        }

        /// <summary>
        /// Renames the capture of the last run (TestId + "_Run" + icount) to the plain TestId;
        /// failures are only logged, and the method always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool bresult = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bresult;
        }
        /// <summary>
        /// Message data comes from the first stored helper, while the phase list comes from the
        /// qIvalidationhelper argument. The method always returns false, and the verdict goes into
        /// itest.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool ress = false;
            List<QIMsg> FODdata = qIvalidationhelpers[0].qIMsgs;
            QITestResult itest1 = new QITestResult("TD_10_2_3 : Verify FOD data packets", 1);
            QIProtocolTimeParams QTimeParams = new QIProtocolTimeParams();
            // An empty capture skips validation with a SKIPPED sub-result.
            if (FODdata.Count > 0)
            {
                CoilType Selectedcoil = CoilType.TPR_7;
                double savedQvalue = ObjComm.objhelper.updateCoilQFactor(Selectedcoil);
                double savedFreqvalue = ObjComm.objhelper.updateCoilResonenseFreq(Selectedcoil);
                // Looks for the negotiation phase, and everything below depends on it being found.
                QIPhaseControl processphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.QIchargeStatus);
                if (processphase != null)
                {
                    List<QIMsg> lstObj1 = new List<QIMsg>();
                    // Takes the last digital ping with PingMode 0 and the last with PingMode 1.
                    // Each one found is validated separately against the same itest1.
                    QIMsg qImsg = ObjComm.objhelper.GetExpectedLastQIMessage(processphase.qIMsgs, MsgType.QIdigitalPing, MsgDecodedEnum.PingMode, 0);//Value==0 Analog Ping , 1. Digital Ping
                    QIMsg qImsgdigitalping = ObjComm.objhelper.GetExpectedLastQIMessage(processphase.qIMsgs, MsgType.QIdigitalPing, MsgDecodedEnum.PingMode, 1);//Value==0 Analog Ping , 1. Digital Ping
                    if (qImsg != null)
                        lstObj1.Add(qImsg);
                    if (qImsgdigitalping != null)
                        lstObj1.Add(qImsgdigitalping);
                    if (lstObj1.Count > 0)
                    {
                        foreach (QIMsg obj in lstObj1)
                        {
                            QIMsgElement decobj1 = ObjComm.objhelper.GetQIdecodedElement(obj.iMsgElements, MsgDecodedEnum.PingMode);
                            if (decobj1 != null && decobj1.DecodedVal == 0)
                            {
                                // The expected value is the saved Q value less 10%, converted by
                                // nearestNumberToDouble. A saved value of 50 gives 45, so a
                                // decoded TxPingFreq from 44 to 46 passes.
                                int txpingfreqCal = ObjComm.objhelper.nearestNumberToDouble(savedQvalue - (savedQvalue * 10 / 100));
                                QIMsgElement QFactDev = ObjComm.objhelper.GetQIdecodedElement(obj.iMsgElements, MsgDecodedEnum.TxPingFreq);
                                // A missing element or a value more than 1 away from the expected
                                // value gives SKIPPED, not FAIL.
                                if (QFactDev == null || QFactDev?.DecodedVal < (txpingfreqCal - 1) || QFactDev?.DecodedVal > (txpingfreqCal + 1))
                                    itest1.UpdateTestResult(TestResult.SKIPPED);
                                else
                                    itest1.UpdateTestResult(TestResult.PASS);
                                // If the element is missing, the null-conditional chain yields
                                // null, and the description ends after "to ".
                                itest1.UpdateTestDesc("Tester set FOD/QF value to " + QFactDev?.DecodedVal.ToString("#0.##"));
                            }
                            else if (decobj1 != null && decobj1.DecodedVal == 1)
                            {
                                // The expected value is the saved resonance frequency plus 2%. A
                                // saved value of 100 gives 102, so 101 to 103 passes.
                                int InitialPingFO = ObjComm.objhelper.nearestNumberToDouble(savedFreqvalue + (savedFreqvalue * 2 / 100));
                                QIMsgElement InitialPingFrquency = ObjComm.objhelper.GetQIdecodedElement(obj.iMsgElements, MsgDecodedEnum.TxPingFreq);
                                if (InitialPingFrquency == null || InitialPingFrquency?.DecodedVal < (InitialPingFO - 1) || InitialPingFrquency?.DecodedVal > (InitialPingFO + 1))
                                    itest1.UpdateTestResult(TestResult.SKIPPED);
                                else
                                    itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc("Tester set FOD/RF value to " + InitialPingFrquency?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.SKIPPED);
                        itest1.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.SKIPPED);
                    itest1.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                // itest1 is added to itest in every branch, whether the capture was complete or
                // skipped.
                itest.AddTest(itest1, true);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.SKIPPED);
                itest1.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(itest1, true);
            }
            // Always false; callers must read the outcome from itest.
            return ress;
        }
    }
}
