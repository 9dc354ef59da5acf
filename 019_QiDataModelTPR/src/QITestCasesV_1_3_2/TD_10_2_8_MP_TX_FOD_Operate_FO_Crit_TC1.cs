/*
 * Runs a foreign-object test in which the operator slides RFO4 toward the TPR#7 coil center while
 * the tester records power-transfer messages and thermomux temperature, then grades the outcome.
 * ExecuteTestcase checks the DUT profile, prompts for probe setup and, for a selected test, calls
 * runTest. runTest starts the streaming service, configures the tester, waits for stable power
 * transfer, then grades by maximum temperature or re-runs itself after a termination. Messages
 * stored in qIvalidationhelpers after the run feed the two-argument ValidateTest, which checks the
 * Q-factor and resonance values in FOD packets. The parameterless ValidateTest renames the capture
 * of the latest run.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_8_MP_TX_FOD_OPERATE_FO_CRIT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Passed unchanged as the message-count argument to both wait calls in runTest; nothing in
        /// this class changes it.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Incremented at the start of every runTest call, retries included, so captures are named
        /// _Run1, _Run2 and so on; Stop_Service and ValidateTest use the current value, meaning the
        /// latest run.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Instance field that runTest never resets, so it counts terminations across all recursive
        /// retries. Terminations 1 to 10 each trigger a re-run, and the 11th fails the test with
        /// the maximum-retries message.
        /// </summary>
        int RetryCount = 0;
        public TD_10_2_8_MP_TX_FOD_OPERATE_FO_CRIT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // Only the Extended_Power and Basic_Power profiles run the procedure; any other
            // profile is recorded as PASS with a not-applicable description and no service is
            // started.
            if (LordeLix.QIHelper._dutProfile == DutProfile.Extended_Power || LordeLix.QIHelper._dutProfile == DutProfile.Basic_Power)
            {
                WebUIMessageReply r = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "",
                    "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                        // The previous tester state is cleared before runTest, and the messages
                        // are stored only after runTest returns, so the helper holds what
                        // Getupdatedmsgs reports once every retry has finished.
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            CommonHelper.IsSkip_testCase = false;
                            CoilType coilType = CoilType.MultiPP_Ind_tester_TPR7_RFO4;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                            // The value 60 becomes MaxTemp in runTest, the strict upper limit the
                            // measured FO temperature must stay below.
                            runTest(testCase.TestResultObject, coilType, 60);
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.N_A, coilType));
                        }
                // Runs whether or not the test is selected. When it is not selected, icount is
                // still 0 and the service name ends in _Run0.
                ObjComm.Stop_Service(testCase.TestId + "_Run" + (icount).ToString(), null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            // Returns false on every path; the verdict travels through testCase.TestResultObject
            // instead.
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;            
            try
            {               
                    // Renames the latest run's capture from its run-suffixed name to the plain
                    // test id. Any exception is only logged, and the method returns false either
                    // way.
                    ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
                                   
            }
            catch (System.Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + exp);
            }

            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single firmware status expectation passed to both wait calls; its two
            // texts describe whether the tester has established communication.
            List<StatusMessageElement> exp_status = new List<StatusMessageElement> { new StatusMessageElement(MsgType.GetFWStatusMessage,false,1,MsgDecodedEnum.NA)
            { strReceivedExpData = "Tester established Communication with BSUT.",
              strNotreceivedExpData ="Tester yet to establish Communication with BSUT, please adjust the coil!"
            }};
            StatusMessage fwstatus = new StatusMessage(exp_status, 1);

            return fwstatus;
        }
        public bool runTest(QITestResult qITestResult, CoilType coiltype, int MaxTemp)
        {
            bool isTerminate = false;
            List<double> TempList = new List<double>();
            // Incremented before anything else so that each call, including a recursive retry,
            // gets its own capture name.
            icount++;
            FWAppObj.FWHost.ShowMessage("Place the TPR#7 and RFO#4 on the Power Transmitter Product with the center of the RFO at 50 mm from the center of the TPR#7 coil and click Ok.",
                                                    FWAppObj.FWHost.AppDisplayName,
                                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                    System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            List<MeasurementChannels> lstCh = new List<MeasurementChannels>()
               { MeasurementChannels.GND, MeasurementChannels.Rectified_Voltage, MeasurementChannels.VOUT, MeasurementChannels.IOUT, MeasurementChannels.CIN, MeasurementChannels.CINX };
            ObjComm.Start_Service(testCase.TestId, lstCh, true, 495);
            // Both the temperature stream and temperature data must be enabled. Otherwise the
            // service is stopped, the result is Info and the method returns true, the only path
            // that sets isTerminate.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {

                // The coil selection and reference Q-factor, resonance and power settings are
                // applied before StartTestCase_V_1_3, so the test starts with them in place.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);
                // Turns on maximum-temperature tracking for the whole run; the value is read and
                // tracking is switched off right after the detach wait.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                LordeLix.QIHelper.IsFODTestEnabled = false;
                LordeLix.QIHelper.isFODWithNoLoadRamp = true;
                ObjComm.StartTestCase_V_1_3(8, coiltype, SectionID.Section_10_2_8, true, false, null, false, -1, false, 0, false,
                          false, -1);
                // Three breakpoints, 335, 500 and 750, are given together with three offsets, 0.0,
                // -0.3 and -0.3.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true,
                        new List<int> { 335, 500, 750 }, new List<double> { 0.0, -0.3, -0.3 }
                    );
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // A true result means stable power transfer was reached and the operator movement
                // step follows. A false result falls through to the negotiation diagnosis in the
                // else branch.
                if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(
                          10,
                          ObjComm.QITimingParameters._5_MinutesDelay,
                          iFWmsgCount, AddStatusMsgs(), false))
                {
                    FWAppObj.FWHost.ShowMessage("Move RFO4 towards center at rate of 1mm/5sec to center until Power Transfer stops or RFO reaches center of the coil",
                                                          FWAppObj.FWHost.AppDisplayName,
                                                          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                          System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
                    CommonHelper.IsTestcasesavin = false;
                    // Waits while the operator moves RFO4, bounded by the 10-minute delay
                    // parameter and given MaxTemp. A true return is treated as the transmitter
                    // terminating power transfer.
                    bool IsPTtermination = ObjComm.waitforvalidMsgsFOD_detach(
                                  10,
                                  ObjComm.QITimingParameters._10_MinutesDelay,
                                  iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);

                    // Splits the captured message list into attach-to-shutdown groups, so each
                    // group covers one period of power transfer.
                    List<List<QIMsg>> lstCist_groupQIMsgs = ObjComm.objhelper.GetAttachToShutdownGroups(m_ObjComm.m_StrmSrv.QiMsgList);
                    bool sequence120sec = false;
                    double dbltaMaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    TempList.Add(dbltaMaxTemp);
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                    foreach (List<QIMsg> item_QIMsgs in lstCist_groupQIMsgs)
                    {
                        // A group with more than two messages whose last start minus first stop is
                        // at least 600 sets sequence120sec. For example, a first stop of 100 and a
                        // last start of 750 give 650, which qualifies. When it is set, a
                        // termination is not retried and the temperature verdict applies instead.
                        if (item_QIMsgs.Count > 2 && item_QIMsgs.Last().dStartTime - item_QIMsgs.First().dStopTime >= 600)
                            sequence120sec = true;
                    }
                    // Checked before the termination branch, so an over-temperature flag always
                    // wins. The static flag is cleared here so the next run starts fresh. TempList
                    // is local, so its Max is this run's single reading.
                    if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + (icount).ToString(), null, false);
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({TempList.Max()}°C)", -1);
                        return true;
                    }
                    else if (IsPTtermination && !sequence120sec)
                    {
                        RetryCount += 1;
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + (icount).ToString(), null, false);
                        // Each retry prompts the operator to reposition and reset, then recurses
                        // into runTest with a fresh capture name. The recursive call's return
                        // value is not used, and this frame then returns false.
                        if (RetryCount <= 10)
                        {
                            FWAppObj.FWHost.ShowMessage("Let X represent the position that is 1 mm further from the center of the TPR#7 coil than the position at which the Power Transmitter stopped the power transfer",
                                                                  FWAppObj.FWHost.AppDisplayName,
                                                                  System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                                  System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
                            FWAppObj.FWHost.ShowMessage("Remove the TPR and RFO from the Power Transmitter Product, Reset to default position and fault conditions and click okay",
                                                                  FWAppObj.FWHost.AppDisplayName,
                                                                  System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                                  System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
                            runTest(qITestResult, coiltype, MaxTemp);
                        }
                        else
                        {
                            qITestResult.UpdateTestDesc($"Tester reached maximum retries.", -1);
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return isTerminate;
                        }
                    }
                    else
                    {
                        // The comparison is strict: with MaxTemp 60, a reading of 59.9 passes and
                        // 60.0 fails. The "##.###" format prints at most three decimals.
                        if (dbltaMaxTemp < MaxTemp)
                        {
                            qITestResult.UpdateTestResult(TestResult.PASS);
                        }
                        else qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc("FO's Max temperature is :" + dbltaMaxTemp.ToString("##.###")+" °C, Spec Limit is [ <" + MaxTemp+" °C]", -1);
                    }
                }
                else
                {
                    // Find returns the first FOD negotiation message in the whole capture.
                    // GetImmediateQImsg then fetches the message after it, so a NAK reply can be
                    // told apart from other failures. Each of the three outcomes is reported as
                    // Info, not FAIL.
                    QIMsg ngdQimsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.FOD_NegotiationDecodedFO_Specific);

                    if (ngdQimsg != null)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, ngdQimsg, false, MsgDecodedEnum.NA);
                        if (qIMsg != null && qIMsg.msgType == MsgType.NAK)
                        {
                            qITestResult.UpdateTestResult(TestResult.Info);
                            qITestResult.UpdateTestDesc("Power Transmitter responded NAK for FOD status Message", -1);
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.Info);
                            qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                        }

                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Info);
                        qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                    }


                }
            }
            else
            {
                isTerminate = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + (icount).ToString(), null, false);
                qITestResult.UpdateTestResult(TestResult.Info);
                qITestResult.UpdateTestDesc($"Unable to get Thermomux Data, Verify setup and re-run again.", -1);
            }

            return isTerminate;
        }


        #region ValidateTest

        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool ret = false;
            // The messages always come from the first stored helper, while the argument supplies
            // only the phase control. The list must therefore have at least one entry, or the
            // indexer throws.
            List<QIMsg> rx_qIMsgs = qIvalidationhelpers[0].qIMsgs;
            // Every finding goes into this sub-result, which is attached to itest on both the
            // captured and the not-captured paths.
            QITestResult Item_FOD_Resu = new QITestResult("TD_10_2_8 : Verify FOD data packets", 1);
            QIProtocolTimeParams  QIProtocolTimeParams = new QIProtocolTimeParams();

            if (rx_qIMsgs.Count > 0)
            {
                // Both reference values are computed for the TPR7_RFO4 coil type, which matches
                // the coil runTest selects.
                double updatedQft = ObjComm.objhelper.updateCoilQFactor(CoilType.MultiPP_Ind_tester_TPR7_RFO4);
                double updatedFo = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.MultiPP_Ind_tester_TPR7_RFO4);
                QIPhaseControl expPhase_control = ObjComm.objhelper.GetExpectedQIphase(
                      qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (expPhase_control != null)
                {
                    List<QIMsg> lst_FOD = new List<QIMsg>();
                    // The two lookups differ only in the 0 or 1 argument. Each can yield at most
                    // one message, and every message found is checked in the loop below.
                    QIMsg item_FODip1stCase = ObjComm.objhelper.GetExpectedLastQIMessage(expPhase_control.qIMsgs,
                                                                MsgType.FOD_NegotiationDecodedFO_Specific, MsgDecodedEnum.FOD_QFapplied, 0, -1);
                    QIMsg item_FODip2ndCase = ObjComm.objhelper.GetExpectedLastQIMessage(expPhase_control.qIMsgs,
                                                          MsgType.FOD_NegotiationDecodedFO_Specific, MsgDecodedEnum.FOD_QFapplied, 1, -1);
                    if (item_FODip1stCase != null)
                        lst_FOD.Add(item_FODip1stCase);
                    if (item_FODip2ndCase != null)
                        lst_FOD.Add(item_FODip2ndCase);
                    if (lst_FOD.Count > 0)
                    {
                        foreach (QIMsg item_Fod in lst_FOD)
                        {
                            QIMsgElement FOD_ffupdateFlag = ObjComm.objhelper.GetQIdecodedElement(item_Fod.iMsgElements, MsgDecodedEnum.FOD_QFapplied);
                            // When the applied flag is 0, the expected Q-factor is 90% of
                            // updatedQft rounded by nearestNumberToDouble, with a tolerance of ±1.
                            // For example, updatedQft 50 gives 45, so any value from 44 to 46
                            // passes and anything else is Info.
                            if (FOD_ffupdateFlag != null && FOD_ffupdateFlag.DecodedVal == 0)
                            {
                                int nearestNumber = ObjComm.objhelper.nearestNumberToDouble(updatedQft - (updatedQft * 10 / 100));
                                QIMsgElement Fod_1stqfactor = ObjComm.objhelper.GetQIdecodedElement(item_Fod.iMsgElements, MsgDecodedEnum.FOD_ExpQFreceived);
                                if (Fod_1stqfactor?.DecodedVal < nearestNumber - 1 || Fod_1stqfactor?.DecodedVal > nearestNumber + 1)
                                    Item_FOD_Resu.UpdateTestResult(TestResult.Info);
                                else
                                    Item_FOD_Resu.UpdateTestResult(TestResult.PASS);
                                Item_FOD_Resu.UpdateTestDesc("Tester set FOD/QF value to " + Fod_1stqfactor.DecodedVal.ToString("#0.##"), -1);
                            }
                            else if (FOD_ffupdateFlag != null && FOD_ffupdateFlag.DecodedVal == 1)
                            {
                                // When the flag is 1, the expected value is updatedFo plus 2%,
                                // also with a tolerance of ±1, read from the same
                                // FOD_ExpQFreceived element. For example, updatedFo 100 gives 102,
                                // so 101 to 103 passes.
                                int nearestNumber = ObjComm.objhelper.nearestNumberToDouble(updatedFo + (updatedFo * 2 / 100));
                                QIMsgElement FOD_1stqfactor = ObjComm.objhelper.GetQIdecodedElement(item_Fod.iMsgElements, MsgDecodedEnum.FOD_ExpQFreceived);
                                if (FOD_1stqfactor?.DecodedVal < nearestNumber - 1 || FOD_1stqfactor?.DecodedVal > nearestNumber + 1)
                                    Item_FOD_Resu.UpdateTestResult(TestResult.Info);
                                else
                                    Item_FOD_Resu.UpdateTestResult(TestResult.PASS);
                                Item_FOD_Resu.UpdateTestDesc("Tester set FOD/RF value to " + FOD_1stqfactor.DecodedVal.ToString("#0.##"), -1);
                            }
                        }
                    }
                    else
                    {
                        Item_FOD_Resu.UpdateTestResult(TestResult.Info);
                        Item_FOD_Resu.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run", -1);
                    }
                }
                else
                {
                    Item_FOD_Resu.UpdateTestResult(TestResult.Info);
                    Item_FOD_Resu.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run", -1);
                }
                itest.AddTest(Item_FOD_Resu, true);

            }
            else
            {
                Item_FOD_Resu.UpdateTestResult(TestResult.Info);
                Item_FOD_Resu.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                itest.AddTest(Item_FOD_Resu, true);
            }
            // Returns false on every path; the outcome is carried by the sub-result added to
            // itest.
            return ret;
        }
        #endregion


    }
}
