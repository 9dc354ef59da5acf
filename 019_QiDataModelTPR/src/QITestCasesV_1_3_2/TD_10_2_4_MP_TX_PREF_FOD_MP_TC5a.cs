/*
 * Runs a foreign-object heating check on extended-power-profile transmitters. The tester streams
 * measurements and thermomux temperatures while the transmitter powers a coil with a foreign
 * object on the base, then compares the object's highest temperature with a limit. ExecuteTestcase
 * sets a starting load from the potential power and calls RUN_Load repeatedly. A run whose wait
 * succeeds at 400 or more lowers the load by 50 after a cool-down prompt; any other outcome
 * records the result and ends the loop. MaxLoad and the icount run counter persist across runs,
 * and icount also names each signal capture that ValidateTest later renames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using TelroTraTPR;
using LordeLix;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_4_MP_TX_PREF_FOD_MP_TC5a : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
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

        List<QIvalidationhelper> _qivalidation = null;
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
        /// <summary>
        /// Load value, shown as mA in the cool-down prompt. ExecuteTestcase replaces it before the
        /// first run, and it drops by 50 after each confirmed cool-down. RUN_Load turns it into the
        /// FullLoadResistance argument 12000 / MaxLoad * 1000.
        /// </summary>
        double MaxLoad = 1250;
        /// <summary>
        /// Counts RUN_Load calls. Each run's capture is stopped as TestId_Run{icount}, so after the
        /// loop this holds the suffix of the last capture, which the one-argument ValidateTest
        /// renames.
        /// </summary>
        int icount = 0;
        public TD_10_2_4_MP_TX_PREF_FOD_MP_TC5a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRes = false;
            // Only EPP devices are exercised; any other profile is marked Untested with a note and
            // the tester is not touched.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // RUN_Load needs this flag and TemperatureDataEnabled both on before it applies
                // power; otherwise it blocks the case. The flag is switched off again after the
                // loop.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                int icount = 0;
                FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // For an unselected case the stream is turned on and off again without any run.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply wm=FWAppObj.FWHost.ShowMessage("Please place RFO#2 in between TPR#MP3 and Base Station and click Ok.", "", "");
                    if (wm.ResponseButton == ResponseButton.OK)
                    {
                        // The starting load comes from the potential power, scaled by 1000 / 12000
                        // * 1000; the same 12000 constant reappears when RUN_Load derives the load
                        // resistance.
                        MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;
                        QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                        // The loop ends only when RUN_Load returns true. It returns false only
                        // after the operator confirms cool-down with MaxLoad at or above 400,
                        // having first lowered MaxLoad by 50. From 1250 that path steps through
                        // 1250, 1200 … 400 and then 350, where the temperature verdict is written:
                        // at most 19 runs.
                        while (true)
                        {

                            if (RUN_Load(testCase.TestResultObject, CoilType.QC1, 60))
                                break;
                        }

                        // The SRQ MP/GP settings that each run switches on are switched off here.
                        // The captured messages become the first validation helper, which the
                        // two-argument ValidateTest reads.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP_TX_PREF_FOD_MP_TC5a, CoilType.Power_Coil));
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.Untested);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
                
            // Always false; the outcome is carried by testCase.TestResultObject.
            return bRes;
        }
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bres = false;  
            // The counter rises before the service starts, so the first capture is _Run1.
            icount += 1;
            List<MeasurementChannels> Mlst = new List<MeasurementChannels>() { MeasurementChannels.MaxCurrent, MeasurementChannels.Voltage, MeasurementChannels.Current, MeasurementChannels.LoadPower, MeasurementChannels.LX, MeasurementChannels.HX };
            // Every exit path below stops this service under the per-run name built from icount.
            ObjComm.Start_Service(testCase.TestId, Mlst, true, 495);
            // Without both temperature stream and data, no power is applied; the case is Blocked
            // and true is returned so the loop stops.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bres = true;
                // The coil stays off the base while the tester is reconfigured; the prompt further
                // down asks to put it back together with the FOD.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.QC1, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                // Max-temperature tracking runs from here until the wait returns;
                // MaxTemperatureValue is then read and tracking switched off.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.StartTestCase_V_1_3(4, CoilType.QC1, SectionID.Base, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0.0, -0.3, -0.3 });
                // Resistance follows the current load: 1250 gives (12000 / 1250) * 1000 = 9600,
                // and after one step 1200 gives 10000.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000 / MaxLoad) * 1000));
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Waits up to the ten-minute parameter while passing maxtemp and the status
                // message built by AddStatusMsgs. Its result is used only after the three flag and
                // message checks below.
                bool wres = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(),600,maxtemp);
                var MaxTemperature = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> lstTemp=new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                lstTemp.Add(MaxTemperature);
                QITestResult itest = new QITestResult("FOD Temperature check");      
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                // Checks run in priority order: forced over-temperature stop, digital ping retry
                // limit, no QI messages at all, then the wait result. Each static flag is cleared
                // before returning so a later run starts from false.
                if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    // This failure goes to the parent result directly rather than to the itest
                    // child.
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                    return true;
                }
                else if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                {
                    QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    qITestResult.TestResult = TestResult.Untested;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                    return true;
                }
                else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                {
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                    qITestResult.TestResult = TestResult.Blocked;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                    return true;
                }
                else if (wres)
                {

                    // Below 400 the load is not lowered again; this run's temperature gives the
                    // final verdict.
                    if (MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());                       
                        // lstTemp holds only this run's maximum, so Max returns it. With maxtemp
                        // 60, a reading of 58.2 is Untested and 61.5 is FAIL.
                        var max = lstTemp.Max();
                        if (max <= maxtemp)
                        {
                            itest.UpdateTestResult(TestResult.Untested);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                        }
                        qITestResult.AddTest(itest, true);
                        bres = true;
                        return bres;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                        DialogResult dr = DialogResult.None; 
                           // Between steps the operator lets the object cool. OK retries at a
                           // lower load; any other reply aborts the case.
                           dr = CoolDownFOD(MaxLoad);                      
                        if (dr == System.Windows.Forms.DialogResult.OK)
                        {
                            // The next run starts with 50 less, so FullLoadResistance rises; for
                            // example 1200 becomes 1150.
                            MaxLoad = MaxLoad - 50;
                            bres = false;
                            return bres;
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.Aborted);
                            itest.UpdateTestDesc("Test aborted !", -1);
                            qITestResult.AddTest(itest, true);
                            bres = true;
                            return bres;
                        }
                    }
                    
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());                                       
                    // When the wait fails, power counts as delivered if control packets appear in
                    // the power transfer phase, or if a NAK directly follows the first FOD
                    // response.
                    List<QIMsg> l = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.Control && x.phaseType == Phase_Type.Power_transfer_Phase);
                    QIMsg qimsg = ObjComm.m_StrmSrv.QiMsgList.Find(x=>x.msgType==MsgType.FOD_Response);
                    bool validatechp = false;
                    if (qimsg != null)
                    {
                        // Takes the message right after the FOD response; only a NAK there sets
                        // validatechp.
                        var chpmsg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, qimsg, false, MsgDecodedEnum.dlSignalStrength);
                        if (chpmsg != null)
                            if (chpmsg.msgType == MsgType.NAK)
                                validatechp = true;
                    }
                    if (l.Count > 0 || validatechp)
                    {
                        // Same verdict rule as the low-load branch: at or below maxtemp is
                        // Untested, above it is FAIL.
                        var max = lstTemp.Max();
                        if (max <= maxtemp)
                        {
                            itest.UpdateTestResult(TestResult.Untested);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]", -1);

                        }

                        else
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            itest.UpdateTestDesc("FO reached Max temperature of :" + max.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]", -1);
                        }
                    }
                    else
                    {
                        // No power transfer was seen: Blocked if a GOOD_VALIDATION assertion was
                        // recorded, otherwise Untested.
                        AssersionMsg m = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.GOOD_VALIDATION.ToString());
                        if (m != null)                        
                            itest.UpdateTestResult(TestResult.Blocked);
                        else
                            itest.UpdateTestResult(TestResult.Untested);
                        itest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase", -1);
                    }
                    qITestResult.AddTest(itest, true);
                    bres = true;
                    return bres;

                }
            }
            else
            {
                bres = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
                qITestResult.UpdateTestResult(TestResult.Blocked);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                return bres;
            }
        }

        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dr = DialogResult.Cancel;
           
            // Turns the thermomux on if temperature data isn't flowing, so the operator can watch
            // the object cool.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // cutOffCurrent is the current MaxLoad, formatted with "#0.###", so 1250 shows as
            // "1250". OK makes RUN_Load retry at a lower load; any other result aborts.
            dr = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return dr;
        }


        public StatusMessage AddStatusMsgs()
        {
            // A single element expecting a Control packet. The two strings are the texts shown
            // while waiting, depending on whether the packet has arrived.
            var iReceivedExpDataTE = new StatusMessageElement(MsgType.Control, false, 1, MsgDecodedEnum.dlSignalStrength);
            iReceivedExpDataTE.strReceivedExpData = "Tester established Communication with BSUT.";
            iReceivedExpDataTE.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            var msgTE = new StatusMessage(new List<StatusMessageElement> { iReceivedExpDataTE }, 1);
            return msgTE;
        }


        public bool ValidateTest()
        {
            bool bRes = false;
            try
            {
                // Renames the last run's capture from TestId_Run{icount} to the plain test id. A
                // failure is only logged, and the method returns false either way.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bRes;
        }

         public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QiDataResultsModel.QITestResult itest)
            {
                bool bRes = false;
            
                // Messages come from the first stored helper, so the list must hold at least one
                // entry. ExecuteTestcase adds it after the load loop. Phase data comes from the
                // parameter.
                List<QIMsg> lstObservedMsgs = qIvalidationhelpers[0].qIMsgs;
                QITestResult iTestchild = new QITestResult("TD_10_2_4 : Verify FOD data packets", 1);
            QIProtocolTimeParams protocoltimeParams = new QIProtocolTimeParams();
            if (lstObservedMsgs.Count > 0)
                {

                    double QFactor = ObjComm.objhelper.updateCoilQFactor(CoilType.QC1);
                    double Resonencefreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.QC1);
                    // The negotiation phase is taken from the parameter's phase control; if none
                    // is found the child is Blocked.
                    QIPhaseControl QInegphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                    if (QInegphase != null)
                    {

                        List<QIMsg> qi = new List<QIMsg>();
                        // Up to two FOD_Response packets are picked, and each one found is checked
                        // below.
                        QIMsg Qhi = ObjComm.objhelper.GetExpectedLastQIMessage(QInegphase.qIMsgs, MsgType.FOD_Response, MsgDecodedEnum.QI_ExtensionPacketType);
                        QIMsg Qlow = ObjComm.objhelper.GetExpectedLastQIMessage(QInegphase.qIMsgs, MsgType.FOD_Response, MsgDecodedEnum.QI_ExtensionPacketType, 1.0);
                        if (Qhi != null)
                            qi.Add(Qhi);                                                                                             
                        if (Qlow != null)
                            qi.Add(Qlow);

                        if (qi.Count > 0)
                        {
                            foreach (var qimsgs in qi)
                        {
                            QIMsgElement mSetting = ObjComm.objhelper.GetQIdecodedElement(qimsgs.iMsgElements, MsgDecodedEnum.QI_ExtensionPacketType);
                            // Extension type 0 checks the Q factor. The expected value is QFactor
                            // minus 10 percent, passed through nearestNumberToDouble, with ±1
                            // accepted: QFactor 50 expects 45 and accepts 44 to 46.
                            if (mSetting != null && mSetting.DecodedVal == 0)
                            {
                                int suboptimal = ObjComm.objhelper.nearestNumberToDouble(QFactor - ((QFactor * 10) / 100));
                                QIMsgElement valpro = ObjComm.objhelper.GetQIdecodedElement(qimsgs.iMsgElements, MsgDecodedEnum.sQFactor_RF);


                                if (valpro == null || valpro.DecodedVal < (suboptimal - 1) || valpro.DecodedVal > (suboptimal + 1))
                                    iTestchild.UpdateTestResult(TestResult.Blocked);
                                else
                                    iTestchild.UpdateTestResult(TestResult.Untested);
                                // If the value element is missing, the null-conditional leaves the
                                // value blank in the description.
                                iTestchild.UpdateTestDesc("Tester set FOD/QF value to " + valpro?.DecodedVal.ToString("#0.##"));
                            }
                            else if (mSetting != null && mSetting.DecodedVal == 1)
                            {
                                // Extension type 1 checks resonance frequency raised by 2 percent,
                                // with ±1 accepted: 100 expects 102 and accepts 101 to 103.
                                int suboptimal = ObjComm.objhelper.nearestNumberToDouble(Resonencefreq + ((Resonencefreq * 2) / 100));
                                QIMsgElement valpro = ObjComm.objhelper.GetQIdecodedElement(qimsgs.iMsgElements, MsgDecodedEnum.sQFactor_RF);

                                if (valpro == null || valpro.DecodedVal < (suboptimal - 1) || valpro.DecodedVal > (suboptimal + 1))
                                    iTestchild.UpdateTestResult(TestResult.Blocked);
                                else
                                    iTestchild.UpdateTestResult(TestResult.Untested);
                                iTestchild.UpdateTestDesc("Tester set FOD/RF value to " + valpro?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                        else
                        {
                            // Neither FOD packet was found in the negotiation phase.
                            iTestchild.UpdateTestResult(TestResult.Blocked);
                            iTestchild.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                        }
                    }
                    else
                    {
                        iTestchild.UpdateTestResult(TestResult.Blocked);
                        iTestchild.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                    }

                    // The child is attached in every branch, so itest always receives one entry.
                    itest.AddTest(iTestchild, true);
                }
                else
                {
                    iTestchild.UpdateTestResult(TestResult.Blocked);
                    iTestchild.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    itest.AddTest(iTestchild, true);
                }

                // Always false; the verdict is carried by the child added to itest.
                return bRes;
            }
        }
    }
