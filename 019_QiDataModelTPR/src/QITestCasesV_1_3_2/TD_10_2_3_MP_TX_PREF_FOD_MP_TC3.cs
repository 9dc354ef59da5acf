/*
 * Runs a foreign-object heating test against an Extender-profile base station with the TPR_7 test
 * coil. The test repeats measurement runs at stepwise changed load until one run returns a final
 * grade. ExecuteTestcase handles the operator prompts and loops on RUN_Load. Each run starts a
 * capture, configures the tester, waits for messages while tracking the maximum thermomux
 * temperature, and then either grades the result or asks the operator to let the foreign object
 * cool and retry. MaxLoad and icount are instance state shared across runs. The parameterless
 * ValidateTest renames the last run's capture, and the two-argument ValidateTest checks the FOD
 * packet values against the coil's expected Q factor and resonance frequency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_3_MP_TX_PREF_FOD_MP_TC3 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object, fetched in the constructor and replaceable through
        /// ObjComm; every tester call in this class goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase after the run loop; the two-argument ValidateTest reads its
        /// first entry.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TD_10_2_3_MP_TX_PREF_FOD_MP_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Interface variables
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
        /// <summary>
        /// Holds the data to helps in validation of test case
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        /// <summary>
        /// Starting value of the stepped load. It drops by 50 after each cooled-down retry and is
        /// never reset here, so a second ExecuteTestcase on the same instance starts from the
        /// reduced value.
        /// </summary>
        private int MaxLoad = 1000;

        /// <summary>
        /// Incremented at the start of every RUN_Load, so run n stops its capture as TestId +
        /// "_Run" + n.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Executes the Test Case logic and returns the result status
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Never set to true in this method, so both branches return false; the outcome is
            // carried by testCase.TestResultObject.
            var status = false;
            if (LordeLix.QIHelper._dutProfile == DutProfile.Extender)
            {
                // Must be on before RUN_Load, which reports NA and stops looping when
                // TemperatureStreamEnable is off.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult res = DialogResult.None;
                // The result is not inspected; the prompt only pauses until the operator has wired
                // the probes.
                res = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, (List<string>)null, false, -1, false);
                // When the test case is not selected, no run happens, but the stream is still
                // switched off below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    var msg = FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#7 coil and RFO#1 and click Ok.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1);
                    if (msg.ResponseButton == ResponseButton.OK)
                    {
                        QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only when the operator confirms a cool-down
                        // retry; every other path returns true. If the wait succeeds each time and
                        // OK is clicked each time, runs use MaxLoad 1000, 950, …, 400 (13 runs),
                        // and the 14th run at 350 is graded.
                        while (true)
                        {
                            if (RUN_Load(testCase.TestResultObject, CoilType.TPR_7, 60))
                                break;
                        }
                        // Snapshots the messages gathered after the loop for the two-argument
                        // ValidateTest, tagged pingphase and PTx1.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.pingphase, CoilType.PTx1));
                    }
                }
                // Switches the stream off on both the run and the not-selected paths.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                return status;
            }
            else
            {
                // Profiles other than Extender are recorded as PASS with a not-applicable
                // description, without contacting the tester.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.",-1);
                return status;
            }

            
        }


        /// <summary>
        /// Execute RUN, Stop, Last message iterations
        /// </summary>
        /// <param name="qITestResult"></param>
        /// <param name="coil"></param>
        /// <param name="maxtemp"></param>
        /// <returns></returns>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            var status = false;
            icount++;
            List<MeasurementChannels> fwchannels = new List<MeasurementChannels>() { MeasurementChannels.VoltageTx, MeasurementChannels.VoltageRx, MeasurementChannels.CurrentTx, MeasurementChannels.CurrentRx, MeasurementChannels.FrequencyTx, MeasurementChannels.FrequencyRx};
            // Opens the capture for this run; every branch below stops it under the run-specific
            // name.
            ObjComm.Start_Service(testCase.TestId, fwchannels, true, 495);
            // Streaming must be enabled and thermomux data present; otherwise the final branch
            // marks NA and returns true, ending the loop.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                status=true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // The previous setup is cleared first, then the coil is selected, and the Q-factor
                // and resonance settings are applied before the test case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_7, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                // Maximum-temperature tracking starts before the coil is placed, so
                // MaxTemperatureValue covers the whole wait; it is switched off right after being
                // read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(3, CoilType.TPR_7, SectionID.Section6, true, false, null, false, -1, false, 0, false, false, -1);

                // Converts MaxLoad to the load resistance argument: 5000 / 1000 * 1000 = 5000, and
                // 5000 / 950 * 1000 = 5263.157…, which the int cast truncates to 5263.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(5000d / MaxLoad * 1000d));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // maxtemp is passed to the wait. An over-temperature stop is detected afterwards
                // through ModuleHelperTPR.fodReachedMaxTemp rather than through res.
                bool res = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
                var currTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Holds a single reading, so Max() below equals currTemp.
                List<double> temperatures = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                temperatures.Add(currTemp);
                #region FOD Temperature check
                QITestResult itest = new QITestResult("FOD Temperature check");
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                // Outcomes are checked in order: over-temperature, ping retries exceeded, no
                // messages, wait success, wait failure. Global flags are reset once read so the
                // next run starts clean.
                if(ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue),-1);
                    return true;

                }
                else if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                {
                    QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded",-1);
                    return true;
                }
                else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping",-1);
                    qITestResult.TestResult = TestResult.NA;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    return true;
                }
                else if (res == true)
                {
                    // Only at a load below 400 is the temperature graded. The comparison is
                    // inclusive: with maxtemp 60, a reading of 60.0 passes.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                        var maxtemprature = temperatures.Max();
                        if (maxtemprature <= maxtemp)
                        {
                            itest.UpdateTestResult(TestResult.PASS);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + maxtemprature.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + maxtemprature.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                        qITestResult.AddTest(itest, true);
                        status = true;
                        return status;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                        DialogResult rest = DialogResult.None;
                        // MaxLoad is passed only as the value shown in the cool-down prompt.
                        rest = CoolDownFOD(MaxLoad);

                        if (rest == DialogResult.OK)
                        {
                            // Returning false makes ExecuteTestcase run again with a smaller
                            // MaxLoad, which gives a higher resistance (950 → 5263).
                            MaxLoad = MaxLoad - 50;
                            status = false;
                            return status;
                        }
                        else
                        {
                            // Cancel on the cool-down prompt ends the loop with an Aborted
                            // sub-result.
                            itest.UpdateTestResult(TestResult.Aborted);
                            itest.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(itest, true);
                            status = true;
                            return status;
                        }
                    }
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                    // When the wait fails, power transfer is still taken as reached if a
                    // sendTestSignal appears in the power transfer phase, or if a COMM_ERROR
                    // follows the last FOD/NAK.
                    var msg = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.sendTestSignal && x.phaseType == Phase_Type.Power_transfer_Phase);
                    var assrtmsg = ObjComm.m_StrmSrv.QiMsgList.FindLast(x => x.msgType == MsgType.sendFOD_NAK);
                    var liAssntmsgerrcount = false;
                    if (assrtmsg != null)
                    {
                        // Reads the message that immediately follows the last FOD/NAK to see
                        // whether it is a communication error.
                        var ASKDetails = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, assrtmsg, false, MsgDecodedEnum.AssertionCode_uint8);
                        if (ASKDetails != null && ASKDetails.msgType == MsgType.COMM_ERROR)
                            liAssntmsgerrcount = true;
                    }
                    // The non-short-circuit | evaluates both operands; neither has side effects,
                    // so the result matches ||.
                    if ((msg.Count > 0) | liAssntmsgerrcount)
                    {
                        var maxtemprature = temperatures.Max();
                        if (maxtemprature <= maxtemp)
                        {
                            itest.UpdateTestResult(TestResult.PASS);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + maxtemprature.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + maxtemprature.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                        }
                    }
                    else
                    {
                        // With no evidence of power transfer, a firmware SOFTERROR assertion makes
                        // the result NA; otherwise it is PASS.
                        var assertmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.SOFTERROR.ToString());
                        if (assertmsg != null)
                            itest.UpdateTestResult(TestResult.NA);
                        else
                            itest.UpdateTestResult(TestResult.PASS);
                        itest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");

                    }

                    qITestResult.AddTest(itest, true);
                    status = true;
                    return status;
                }
                #endregion
            }
            else
            {
                // Returns true so the loop in ExecuteTestcase stops instead of retrying without
                // temperature data.
                status = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);
                qITestResult.UpdateTestResult(TestResult.NA);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.",-1);
                return status;
            }
        }



        /// <summary>
        /// Turns the thermomux on if its data is off, so readings continue while the object cools.
        /// OK means retry and Cancel means skip; cutOffCurrent is only shown, formatted to at most
        /// three decimals.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            var Result = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            Result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return Result;
        }

        /// <summary>
        /// Builds the single expected-message element (sendTestSignal) passed to the wait in
        /// RUN_Load, along with the operator texts shown when it is or is not received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement msgToprint = new StatusMessageElement(MsgType.sendTestSignal, false, 1,MsgDecodedEnum.AssertionCode_uint8);
            msgToprint.strReceivedExpData = "Tester established Communication with BSUT.";
            msgToprint.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgs.Add(msgToprint);

            return new StatusMessage(msgs, (int)1);
        }

        /// <summary>
        /// Renames the last signal capture of the test case.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            var status = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(this.testObj.TestId + "_Run" + icount.ToString(), this.testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informational, (testCase.TestId + " -> ValidateTest()" + ex));
            }
            return status;
        }


        /// <summary>
        /// FOD/NAK validate logic
        /// </summary>
        /// <param name="qIvalidationhelper"></param>
        /// <param name="itest"></param>
        /// <returns></returns>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            var status = false;
            
            var msgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult QINegoChk = new QITestResult("TD_10_2_3 : Verify FOD data packets", 1);
            QIProtocolTimeParams timingParams = new QIProtocolTimeParams();
            if (msgs.Count > 0)
            {
                double QFexpVal = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_7);
                double RFexpVal = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_7);
                // Locates the communication phase starting at the identification packet; if none
                // is found, the result is NA.
                var CommunicationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Communication, 0, 0, MsgType.sendIdentification);
                if (CommunicationPhase != null)
                {
                    List<QIMsg> FODmesgs = new List<QIMsg>();
                    // Takes the last FOD/NAK of each object type, so at most two messages are
                    // checked.
                    QIMsg FODmesg = ObjComm.objhelper.GetExpectedLastQIMessage(CommunicationPhase.qIMsgs, MsgType.sendFOD_NAK, MsgDecodedEnum.ObjectType_uint8, (double)FOD_NAK_ObjectTypeEnum.FOreference, -1);
                    QIMsg NAKmesg = ObjComm.objhelper.GetExpectedLastQIMessage(CommunicationPhase.qIMsgs, MsgType.sendFOD_NAK, MsgDecodedEnum.ObjectType_uint8, (double)FOD_NAK_ObjectTypeEnum.RF, -1);
                    if (FODmesg != null)
                        FODmesgs.Add(FODmesg);
                    if (NAKmesg != null)
                        FODmesgs.Add(NAKmesg);
                    if (FODmesgs.Count > 0)
                    {
                        foreach (QIMsg compliancemsg in FODmesgs)
                        {
                            QIMsgElement Objtypemsg = ObjComm.objhelper.GetQIdecodedElement(compliancemsg.iMsgElements, MsgDecodedEnum.ObjectType_uint8);
                            if (Objtypemsg != null && Objtypemsg.DecodedVal == (int)FOD_NAK_ObjectTypeEnum.FOreference)
                            {
                                // The expected FO reference is the Q factor less 10%, passed
                                // through nearestNumberToDouble, with a ±1 window; a Q factor of
                                // 50 gives 45, which accepts 44 to 46.
                                var tollFOD = ObjComm.objhelper.nearestNumberToDouble(QFexpVal - ((QFexpVal * 10 / 100)));
                                var tollFODMsg = ObjComm.objhelper.GetQIdecodedElement(compliancemsg.iMsgElements, MsgDecodedEnum.FOD_NAK_ObjectValue);
                                // A missing value element is graded like an out-of-range value.
                                if (tollFODMsg == null || tollFODMsg?.DecodedVal < tollFOD - 1 || tollFODMsg?.DecodedVal > (tollFOD + 1))
                                    QINegoChk.UpdateTestResult(TestResult.NA);
                                else
                                    QINegoChk.UpdateTestResult(TestResult.PASS);
                                // The null-conditional leaves the value blank in the description
                                // when the element is missing.
                                QINegoChk.UpdateTestDesc("Tester set FOD/QF value to " + tollFODMsg?.DecodedVal.ToString("#0.##"));
                            }
                            else if (Objtypemsg != null && Objtypemsg.DecodedVal == (int)FOD_NAK_ObjectTypeEnum.RF)
                            {
                                // The expected RF value is the resonance frequency plus 2%, with a
                                // ±1 window; 100 gives 102, which accepts 101 to 103. Values
                                // outside the window give NA, not FAIL.
                                var toll = ObjComm.objhelper.nearestNumberToDouble(RFexpVal + (RFexpVal * 2 / 100));
                                var tollMsg = ObjComm.objhelper.GetQIdecodedElement(compliancemsg.iMsgElements, MsgDecodedEnum.FOD_NAK_ObjectValue);
                                if (tollMsg == null || tollMsg?.DecodedVal < toll - 1 || tollMsg?.DecodedVal > toll + 1)
                                    QINegoChk.UpdateTestResult(TestResult.NA);
                                else
                                    QINegoChk.UpdateTestResult(TestResult.PASS);
                                QINegoChk.UpdateTestDesc("Tester set FOD/RF value to " + tollMsg?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        // Neither object type was found among the communication-phase packets.
                        QINegoChk.UpdateTestResult(TestResult.NA);
                        QINegoChk.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    QINegoChk.UpdateTestResult(TestResult.NA);
                    QINegoChk.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(QINegoChk, true);
            }
            else
            {
                // An empty snapshot means the capture is unusable, so the check is NA.
                QINegoChk.UpdateTestResult(TestResult.NA);
                QINegoChk.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(QINegoChk, true);
            }

            return status;
        }

    }
}
