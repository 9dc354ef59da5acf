/*
 * Runs a foreign-object heating test on an extended-profile base station and grades the peak
 * temperature of the foreign object. ExecuteTestcase prompts the operator, then calls RUN_Load in
 * a loop until it returns true. A false return means the operator confirmed cool-down, after which
 * MaxLoad is 50 lower and the load is rerun. The instance counter icount keeps each run's capture
 * name distinct, and ValidateTest() renames the last capture. After the loop, the captured
 * messages are stored as a validation helper. ValidateTest(helper, itest) then checks the FOD
 * quality-factor or resonance values the tester negotiated.
 */
using LordeLix;
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;
using QiDataResultsModel;
using TestResult = AppFrameWork.TestResult;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case driven through iTestCase: ExecuteTestcase first, then the ValidateTest overloads,
    /// which read state that the run leaves in icount and qIvalidationhelpers.
    /// </summary>
    public class TD_10_2_3_MP_TX_PREF_FOD_MP_TC5 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Load setting carried between runs. It sets the load resistance in RUN_Load, is shown to
        /// the operator as the cut-off current in mA, and drops by 50 after each confirmed
        /// cool-down.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Run counter; RUN_Load increments it before starting capture so each capture is named
        /// TestId_Run1, TestId_Run2 and so on.
        /// </summary>
        int icount = 0;

        public TD_10_2_3_MP_TX_PREF_FOD_MP_TC5()
        {
            // The validation list starts empty; ExecuteTestcase fills it, and ValidateTest(helper,
            // itest) reads element 0 of it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRunTest = false;
           
            // Only extended-profile devices run the test; base-profile devices are marked NA and
            // nothing is sent to the tester.
            if (QIHelper._dutProfile == DutProfile.ExtendedProfile)
            {
                // The temperature stream must be on before RUN_Load, which checks this flag and
                // otherwise ends with a Warning.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult dResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                // Unselected test cases skip the run but still turn the temperature stream off
                // below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply webUIMessageReply1 = FWAppObj.FWHost.ShowMessage("Please place RFO#2 in between TPR#7 and Base Station and click Ok.", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    // If the operator does not confirm with the first button, no run takes place
                    // and no validation helper is added.
                    if (webUIMessageReply1.ResponseButton == ResponseButton.Button1)
                    {
                        QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                        // RUN_Load returns false only after a confirmed cool-down at a load of 400
                        // or more, so this loop reruns at 50 lower each time until a final result
                        // or abort.
                        while (true)
                        {
                            if (RUN_Load(testCase.TestResultObject, CoilType.RLOAD1, 60)) break;
                        }
                        // Stores the messages gathered by the runs; ValidateTest(helper, itest)
                        // reads them as qIvalidationhelpers[0].
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_DATA, CoilType.RTX1));
                    }
                }
                // Disabled after the loop so the stream does not stay on for later test cases.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            
            return bRunTest;
        }


        /// <summary>
        /// Performs one heating run at the current MaxLoad and returns true when a result or abort
        /// is final, false when the caller should run again at a lower load. Every path stops the
        /// service started at its top, under the name TestId_Run plus icount.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool bRunTest = false;
            icount++;
            List<MeasurementChannels> listChannels = new List<MeasurementChannels>() { MeasurementChannels.Channel1_Ambient_Probe, MeasurementChannels.Channel1_Internal_Probe, MeasurementChannels.Channel2_FOD_Probe, MeasurementChannels.Channel1_Loadbox, MeasurementChannels.Channel1_AFG, MeasurementChannels.Channel1_SecondLoadBox };
            // Starts capture on the listed probe, load and generator channels before the checks
            // below, so even the no-temperature path has a service to stop.
            ObjComm.Start_Service(testCase.TestId, listChannels, true, 495);

            // Both the streaming request and actual thermomux data are needed; otherwise the run
            // ends with a Warning.
            if ((FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true) && (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true))
            {
                bRunTest = true;
                // The coil must be off the base station while the tester is reset and reconfigured
                // below.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                
                // Sets up the reference load coil with quality-factor and resonance settings that
                // ValidateTest later compares against.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.RLOAD1, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

                // Turns the FOD flag off for this phase and enables tracking of the maximum
                // temperature that is read after the wait.
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(3, CoilType.RLOAD1, SectionID.MP_TX_PREF_FOD, true, false);
                // The load value is 5000.0 / MaxLoad * 1000, truncated to int: 5000 at MaxLoad
                // 1000, 5263 at 950, 14285 at 350.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((5000.0 / MaxLoad) * 1000));
                // Placing the coil with the foreign object starts the heating phase.
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Waits up to the ten-minute delay for the status message built by AddStatusMsgs,
                // with maxtemp passed as the temperature limit; valaddr reports whether valid
                // messages arrived.
                var valaddr = ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, 0, AddStatusMsgs(), 600, maxtemp);
                // The peak is read before max-value tracking is disabled. listTemps holds this
                // single reading, so its Max() is that value.
                double temp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                List<double> listTemps = new List<double>();
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                listTemps.Add(temp);

                QITestResult innerqItest = new QITestResult("FOD Temperature check");
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;

                // Checks run in order: over-temperature stop, digital-ping retry limit, no
                // messages, valid messages, and otherwise an inspection of the message log.
                if(ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // The global flags are reset here so the next test case starts clear.
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                    return true;
                }

                else if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                {
                    QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    qITestResult.TestResult = TestResult.NA;
                    qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                    return true;
                }

                else if (ObjComm.GetupdatedQImsgs().Count == 0)
                {
                    // Clears the description before writing so only this message remains.
                    qITestResult.TestDesc = "";
                    qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                    qITestResult.TestResult = TestResult.Warning;
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    return true;
                }

                else if (valaddr == true)
                {
                    // MaxLoad starts at 1000 and drops by 50, so runs at 1000 down to 400 lead to
                    // a cool-down prompt; only the fourteenth run, at 350, is graded here.
                    if(MaxLoad < 400)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        double MaxTemp = listTemps.Max();
                      
                        // A peak at or below maxtemp is recorded as NA and a higher peak as FAIL;
                        // with maxtemp 60, a peak of 60.0 gives NA.
                        if (MaxTemp <= maxtemp)
                        {
                            innerqItest.UpdateTestResult(TestResult.NA);
                            innerqItest.UpdateTestDesc(String.Format("FO reached Max temperature of :{0} °C, Spec Limit is [ <{1} °C]", MaxTemp.ToString("##.###"), maxtemp));
                        }
                        else
                        {
                            innerqItest.UpdateTestResult(TestResult.FAIL);
                            innerqItest.UpdateTestDesc(String.Format("FO reached Max temperature of :{0} °C , Spec Limit is [ <{1} °C]", MaxTemp.ToString("##.###"), maxtemp));
                        }
                        qITestResult.AddTest(innerqItest, true);
                        bRunTest = true;
                        return bRunTest;
                    }
                    else
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                        DialogResult m_Dialog = DialogResult.None;
                        // MaxLoad is shown as the current at which power was removed.
                        m_Dialog = CoolDownFOD(MaxLoad);
                        if (m_Dialog == DialogResult.OK)
                        {
                            // Returning false makes ExecuteTestcase call RUN_Load again at the
                            // lower load.
                            MaxLoad = MaxLoad - 50;
                            bRunTest = false;
                            return bRunTest;
                        }
                        else
                        {
                            // Cancel ends the loop with a SKIPPED sub-result.
                            innerqItest.UpdateTestResult(TestResult.SKIPPED);
                            innerqItest.UpdateTestDesc("Test aborted !");
                            qITestResult.AddTest(innerqItest, true);
                            bRunTest = true;
                            return bRunTest;
                        }

                    }
                  
                }
                else
                {
                    ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                    // Without valid messages, power transfer is still taken as reached if any
                    // negotiation-phase message was received, or if the first digital ping is
                    // followed directly by a PP message.
                    List<QIMsg> qIMsgs = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => (int)x.msgType == (int)MsgType.ReceivedMessage && x.phaseType == (int)Phase_Type.Negotiation_phase);
                    QIMsg innerqIMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => (int)x.msgType == (int)MsgType.DigitalPing);
                    bool bchkres = false;
                    if (innerqIMsg != null)
                    {
                        QIMsg temp22 = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, innerqIMsg, false, tDB_ControlPacket.decodedMsgTypeID);
                        if (temp22 != null)
                        {
                            if ((int)temp22.msgType == (int)MsgType.PPMsg)
                                bchkres = true;
                        }
                    }
                        // On that evidence the peak temperature is graded as in the valid-message
                        // branch; otherwise the run is reported as a failed entry into power
                        // transfer.
                        if (qIMsgs.Count > 0 || bchkres)
                        {
                            double MaxTemp = listTemps.Max();
                            
                            if (MaxTemp <= maxtemp)
                            {
                                innerqItest.UpdateTestResult(TestResult.NA);
                                innerqItest.UpdateTestDesc(String.Format("FO reached Max temperature of :{0} °C, Spec Limit is [ <{1} °C]", MaxTemp.ToString("##.###"), maxtemp));
                            }
                            else
                            {
                                innerqItest.UpdateTestResult(TestResult.FAIL);
                                innerqItest.UpdateTestDesc(String.Format("FO reached Max temperature of :{0} °C , Spec Limit is [ <{1} °C]", MaxTemp.ToString("##.###"), maxtemp));
                            }
                        }
                        else
                        {
                            // A critical digital-ping assertion from the firmware makes the
                            // failure a Warning rather than NA.
                            AssersionMsg asmsg1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.CrititialErrorDigitalPing.ToString());
                            if (asmsg1 != null)
                                innerqItest.UpdateTestResult(TestResult.Warning);
                            else
                                innerqItest.UpdateTestResult(TestResult.NA);
                            innerqItest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                        }
                        qITestResult.AddTest(innerqItest, true);
                        bRunTest = true;
                        return bRunTest;
                    
                }
            }
            else
            {
                // Returns true so the ExecuteTestcase loop ends instead of retrying without
                // temperature data.
                bRunTest = true;
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
                qITestResult.UpdateTestResult(TestResult.Warning);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                return bRunTest;
            }
           
        }

        /// <summary>
        /// Asks the operator to let the foreign object cool, and re-enables the thermomux first if
        /// its data is off. OK continues with a lower load; Cancel or any other reply leads
        /// RUN_Load to record SKIPPED.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult m_Dialog = DialogResult.Cancel;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            m_Dialog = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information);
            return m_Dialog;
        }

        /// <summary>
        /// Builds the condition waitforvalidMsgsFOD_FOD_NAK_Skip waits on: one received control
        /// packet by decoded message type, with texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            StatusMessageElement element3 = new StatusMessageElement(MsgType.ReceivedMessage, false, 1,  tDB_ControlPacket.decodedMsgTypeID);
            element3.strReceivedExpData = "Tester established Communication with BSUT.";
            element3.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(element3);


            return new StatusMessage(elements, 1);
        }



        /// <summary>
        /// Renames the last run's capture, TestId_Run plus icount, to plain TestId. Failures are
        /// logged, not thrown, and the method returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool chkres = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount,testObj.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + e);
            }
            return chkres;
        }
        /// <summary>
        /// Grades the FOD packets the tester sent during renegotiation and adds one sub-result to
        /// itest. The capture check uses qIvalidationhelpers[0], so that list must be non-empty,
        /// while the phase is looked up from the passed helper.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool bIsTestResultTaken = false;
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs; 
            QITestResult validationReportItem = new QITestResult("TD_10_2_3 : Verify FOD data packets", 1);
            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();

            if (qIMsgs.Count > 0)
            {
                // The current Q factor and resonance frequency of the load coil give the expected
                // values used below.
                double currCoilQFactor = ObjComm.objhelper.updateCoilQFactor(CoilType.RLOAD1);
                double currResonanceFreq = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.RLOAD1);

                // The FOD packets are expected in the renegotiate phase; a null result is reported
                // as a failed negotiation.
                var expectedQiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiatephase,
                    0, 0, MsgType.NONE);

                if (expectedQiPhase != null)
                {
                    List<QIMsg> foundMsgs = new List<QIMsg>();
                    // Looks for the last FOD packet after a digital ping in two forms, index 0 and
                    // index 1; either one or both are checked.
                    QIMsg foundmsg2 = ObjComm.objhelper.GetExpectedLastQIMessage(expectedQiPhase.qIMsgs, MsgType.DigitalPing, (MsgDecodedEnum)tDB_NegotiationPacket.decodedFODFeature, 0);
                    QIMsg foundmsg3 = ObjComm.objhelper.GetExpectedLastQIMessage(expectedQiPhase.qIMsgs, MsgType.DigitalPing, (MsgDecodedEnum)tDB_NegotiationPacket.decodedFODFeature, 1);

                    if (foundmsg2 != null) foundMsgs.Add(foundmsg2);
                    if (foundmsg3 != null) foundMsgs.Add(foundmsg3);

                    if (foundMsgs.Count > 0)
                    {
                        foreach (var item in foundMsgs)
                        {
                            QIMsgElement innerElement = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, (MsgDecodedEnum)tDB_NegotiationPacket.decodedFODFeature);
                            // A FOD feature value of 0 marks a quality-factor packet; 1 marks a
                            // resonance-frequency packet.
                            if (innerElement != null && innerElement.DecodedVal == 0)
                            {
                                double minQF;
                                // The expected value is 90% of the coil's Q factor, rounded by
                                // nearestNumberToDouble. For Q 50 it is 45, and values from 44 to
                                // 46 give NA; others give Warning.
                                minQF = ObjComm.objhelper.nearestNumberToDouble((currCoilQFactor - (currCoilQFactor * 10d / 100)));
                                QIMsgElement innerElement1 = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, (MsgDecodedEnum)tDB_NegotiationPacket.decodedQualityFactor);
                                // A missing quality-factor element is graded like an
                                // out-of-range value.
                                if ((innerElement1 == null || innerElement1?.DecodedVal < (minQF - 1)) || (innerElement1?.DecodedVal > (minQF + 1)))
                                    validationReportItem.UpdateTestResult(TestResult.Warning);
                                else
                                    validationReportItem.UpdateTestResult(TestResult.NA);
                                validationReportItem.UpdateTestDesc("Tester set FOD/QF value to " + innerElement1?.DecodedVal.ToString("#0.##"));
                            }
                            else if (innerElement?.DecodedVal == 1)
                            {
                                // The expected value is 102% of the resonance frequency, rounded.
                                // For 100 it is 102, accepted from 101 to 103, compared with the
                                // decodedQualityFactor element's value.
                                int maxFreqRF = ObjComm.objhelper.nearestNumberToDouble(currResonanceFreq + (currResonanceFreq * 2d / 100d));
                                QIMsgElement innerElement1 = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, (MsgDecodedEnum)tDB_NegotiationPacket.decodedQualityFactor);

                                if ((innerElement1 == null || innerElement1?.DecodedVal < (maxFreqRF - 1)) || (innerElement1?.DecodedVal > (maxFreqRF + 1)))
                                    validationReportItem.UpdateTestResult(TestResult.Warning);
                                else
                                    validationReportItem.UpdateTestResult(TestResult.NA);
                                validationReportItem.UpdateTestDesc("Tester set FOD/RF value to " + innerElement1?.DecodedVal.ToString("#0.##"));
                            }
                        }
                    }
                    else
                    {
                        // Neither FOD packet form was found in the phase.
                        validationReportItem.UpdateTestResult(TestResult.Warning);
                        validationReportItem.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");
                    }
                }
                else
                {
                    validationReportItem.UpdateTestResult(TestResult.Warning);
                    validationReportItem.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");
                }
                itest.AddTest(validationReportItem, true);
            }
            else
            {
                // No messages were stored from the run, so nothing past the capture check is
                // graded.
                validationReportItem.UpdateTestResult(TestResult.Warning);
                validationReportItem.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(validationReportItem, true);
            }
           
            return bIsTestResultTaken;
        }
    }
}
