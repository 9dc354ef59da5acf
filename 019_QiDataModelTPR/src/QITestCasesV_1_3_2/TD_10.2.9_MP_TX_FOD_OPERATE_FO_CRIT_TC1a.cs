/*
 * Runs a test that checks whether a foreign object near a TPR_MP3 coil stays under a temperature
 * limit while an MP-profile transmitter powers it. ExecuteTestcase applies only to MP3_MP4 and
 * MP1_MP2 profiles and marks other profiles PASS as not applicable. For a selected case it calls
 * runTest with a limit of 60, stores the captured messages in a helper and stops the service.
 * runTest waits for stable power transfer, has the operator move the object inward, then grades
 * the run on over-temperature, a retry condition or the peak probe reading, calling itself again
 * for retries. The parameterless ValidateTest renames the last signal capture, and the
 * two-argument overload checks the FOD quality-factor and resonance values sent during
 * negotiation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a : iTestCase
    {

        public TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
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

        private QI_TesterCommCfg m_ObjComm = null;

        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Not assigned anywhere in this class, so every wait in runTest starts from message index
        /// 0.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Incremented at the start of every runTest call, including recursive retries. It numbers
        /// the run name TestId_Run{icount}, which Stop_Service and ChangeLastSignalCapturename use,
        /// so those calls refer to the most recent run.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Counts reruns and is never reset in this class, so it carries over across the recursive
        /// runTest calls.
        /// </summary>
        int RetryCount = 0;
        public TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // Only these two profiles run the test. Any other profile is reported PASS with a
            // not-applicable description, and the tester is never touched.
            if (QIHelper._dutProfile == DutProfile.MP3_MP4 || QIHelper._dutProfile == DutProfile.MP1_MP2)
            {

                var popoup = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CommonHelper.IsSkip_testCase = false;
                    CoilType coiltype = CoilType.TPR_MP3;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    // 60 is MaxTemp: it is passed to the detach wait and is also the strict upper
                    // bound on the peak foreign-object temperature.
                    runTest(testCase.TestResultObject, coiltype,60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Single, coiltype));
                }
                // For an applicable profile this runs even when the case is not selected, using
                // the current icount.
                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            return bRet;
        }


        public bool ValidateTest()
        {
            bool bRet = false;

            try
            {
                // Renames the capture saved under TestId_Run{icount} to the plain TestId. Because
                // icount holds the last run's number, this targets the final retry. Exceptions are
                // logged, not thrown, and the method returns false.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testObj.TestId + " -> ValidateTest()" + ex);
            }
         
            return bRet;
        }

        /// <summary>
        /// Builds a fresh one-entry status list on each call. It watches for a SupportedMsgs
        /// message decoded as CoilCurrentOffset and supplies operator text for both the received
        /// and the not-received case. Each wait in runTest gets its own instance.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msglist = new List<StatusMessageElement>();
            StatusMessageElement obj1 = new StatusMessageElement(MsgType.SupportedMsgs, false, 1, MsgDecodedEnum.CoilCurrentOffset);
            obj1.strReceivedExpData = "Tester established Communication with BSUT.";
            obj1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msglist.Add(obj1);
            StatusMessage statusMessage = new StatusMessage(msglist, 1);
            return statusMessage;
        }

        /// <summary>
        /// Performs one run: it prompts for placement, starts streaming, and then grades the run or
        /// reruns itself. The return value is true only when thermomux data is unavailable or the
        /// over-temperature flag stops the run.
        /// </summary>
        public bool runTest(QITestResult qITestResult, CoilType coiltype, int MaxTemp)
        {
            bool retval = false;
            icount++;
            // This list is local to each call, so the Max() in the over-temperature message is
            // this run's single reading, not a maximum across retries.
            List<double> Max_fodtemparraylist = new List<double>();
            List<MeasurementChannels> measList = new List<MeasurementChannels>() { MeasurementChannels.ChannelA_1, MeasurementChannels.ChannelA_2, MeasurementChannels.ChannelB_1, MeasurementChannels.ChannelB_2,MeasurementChannels.CC1TempProbe,MeasurementChannels.CC2TempProbe };
            FWAppObj.FWHost.ShowMessage("Place the TPR#MP3 and RFO#4 on the Power Transmitter Product with the center of the RFO at 50 mm from the center of the TPR#MP3 coil and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            ObjComm.Start_Service(testCase.TestId, measList, true, 495);
            // Unless both the temperature stream and temperature data are enabled, nothing is
            // configured, the service is stopped, and the run is INCOMPLETE with a return of true.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype);
                // The reference Q factor and resonance settings made here match the overload
                // ValidateTest, which expects FOD values 10% below the reference Q and 2% above
                // the resonance.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower();
                // Max tracking is switched on before the test starts, so MaxTemperatureValue
                // covers the whole run. It is switched off right after the value is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = false;
                QIHelper.isFODWithNoLoadRamp = true;
                ObjComm.StartTestCase_V_1_3(9, coiltype, SectionID.A, true);
                // The thresholds 335, 500 and 750 pair by position with the offsets 0, -0.3 and
                // -0.3.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 335, 500, 750 }, new List<double>() { 0, -0.3, -0.3 });
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Grading of the temperature only happens when a stable power transfer phase is
                // reached. Otherwise the StrengthParameter branch explains why the run is
                // incomplete.
                if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, AddStatusMsgs()))
                {
                    FWAppObj.FWHost.ShowMessage("Move RFO4 towards center at rate of 1mm/5sec to center until Power Transfer stops or RFO reaches center of the coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The result of this wait feeds the retry decision below, together with the
                    // 600 span check.
                    bool sucess = ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600,MaxTemp);
                    double fodmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                    Max_fodtemparraylist.Add(fodmaxtemp);
                    CommonHelper.IsTestcasesavin = false;

                    // A group of more than two messages counts when the time from its first
                    // message's stop to its last message's start is at least 600. For example, a
                    // first stop at 20 and a last start at 640 gives 620, which sets the flag and
                    // prevents a retry.
                    var attachshutdowngroups = ObjComm.objhelper.GetAttachToShutdownGroups(m_ObjComm.m_StrmSrv.QiMsgList);
                    bool istimegreaterthan600 = false;
                    foreach (var items in attachshutdowngroups)
                    {
                        if (items.Count > 2)
                        {
                            if (items.Last().dStartTime - items.First().dStopTime >= 600)
                                istimegreaterthan600 = true;
                        }
                    }
                    // The static over-temperature flag takes priority over every other outcome. It
                    // is cleared here so the next run starts false, and the method returns true at
                    // once.
                    if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount);
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", Max_fodtemparraylist.Max()), -1);
                        return true;
                    }
                    else if (sucess && !istimegreaterthan600)
                    {
                        RetryCount += 1;
                        ObjComm.Stop_Service(testCase.TestId + "_Run" + icount);
                        // RetryCount is incremented before the check, so at most ten nested reruns
                        // happen. Runs 1 to 10 raise it to 1 to 10 and rerun. A qualifying run 11
                        // raises it to 11 and records FAIL for maximum retries.
                        if (RetryCount <= 10)
                        {
                            FWAppObj.FWHost.ShowMessage("Let X represent the position that is 1 mm further from the center of the TPR#MP3 coil than the position at which the Power Transmitter stopped the power transfer", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            FWAppObj.FWHost.ShowMessage("Remove the TPR and RFO from the Power Transmitter Product, Reset to default position and fault conditions and click okay", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                            runTest(qITestResult, coiltype, MaxTemp);

                        }
                        else
                        {
                            qITestResult.UpdateTestDesc("Tester reached maximum retries.", -1);
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            return retval;
                        }

                    }
                    else
                    {
                        // The limit is strict. With MaxTemp 60, a reading of 59.9 passes and 60.0
                        // fails. The description prints up to three decimals.
                        if (fodmaxtemp < MaxTemp)
                            qITestResult.UpdateTestResult(TestResult.PASS);
                        else
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc("FO's Max temperature is :" + fodmaxtemp.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp + " °C]");

                    }
                }
                else
                {

                    // Uses the first StrengthParameter in QiMsgList and the message right after
                    // it. An NA reply gives the NAK description, and every other case gives the
                    // same power-transfer text. All of these outcomes are INCOMPLETE.
                    QIMsg StrengthParameter = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.StrengthParameter);
                    if (StrengthParameter != null)
                    {
                        QIMsg ls = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, StrengthParameter);
                        if (ls != null && ls.msgType == MsgType.NA)
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Power Transmitter responded NAK for FOD status Message");
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values");
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values");
                    }

                }
            }
            else
            {
                // Returning true marks that the run never started because thermomux data was
                // missing.
                retval = true;




                ObjComm.Stop_Service(testCase.TestId + "_Run" + icount);
                qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");

            }
            return retval;
        }

        /// <summary>
        /// Reads messages from the first stored helper, qIvalidationhelpers[0], but takes the
        /// negotiation phase from the parameter's QIPhaseControl. It therefore needs at least one
        /// stored helper, or the index throws. Its verdict goes into a new child result added to
        /// itest, and it returns false.
        /// </summary>
        public bool ValidateTest(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool retval = false;
            List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
            QITestResult logresult = new QITestResult("TD_10_2_9 : Verify FOD data packets", 1);
            QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
            if (qIMsgs.Count > 0)
            {
                // Reference values are for TPR_MP3, the same coil that ExecuteTestcase runs.
                double refq = ObjComm.objhelper.updateCoilQFactor(CoilType.TPR_MP3);
                double resonanse = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.TPR_MP3);

                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);

                if (qIPhaseControl != null)
                {
                    List<QIMsg> fodValues = new List<QIMsg>();
                    // Takes the last StrengthParameter of each FOD type in the negotiation phase:
                    // type 0 is the quality factor and type 1 is the resonance. A missing one is
                    // skipped.
                    QIMsg fodmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.StrengthParameter, MsgDecodedEnum.FODQF_RFEF_Type, 0);
                    QIMsg fodRf = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.StrengthParameter, MsgDecodedEnum.FODQF_RFEF_Type, 1);
                    if (fodmsg != null)
                        fodValues.Add(fodmsg);
                    if (fodRf != null)
                        fodValues.Add(fodRf);
                    if (fodValues.Count > 0)
                    {

                        foreach (var fod in fodValues)
                        {
                            QIMsgElement type = ObjComm.objhelper.GetQIdecodedElement(fod.iMsgElements, MsgDecodedEnum.FODQF_RFEF_Type);
                            if (type?.DecodedVal == 0)
                            {
                                // The expected value is the reference Q reduced by 10%, converted
                                // through nearestNumberToDouble, with a tolerance of ±1. For
                                // example, a refq of 50 gives 45, so 44 to 46 passes. Values
                                // outside that range are INCOMPLETE, not FAIL.
                                int expectedQfVal = ObjComm.objhelper.nearestNumberToDouble(refq - refq * 10 / 100);
                                QIMsgElement qFVal = ObjComm.objhelper.GetQIdecodedElement(fod.iMsgElements, MsgDecodedEnum.FODQF_RFEF_Val);
                                if (qFVal?.DecodedVal >= expectedQfVal - 1 && qFVal?.DecodedVal <= expectedQfVal + 1)
                                    logresult.UpdateTestResult(TestResult.PASS);
                                else
                                    logresult.UpdateTestResult(TestResult.INCOMPLETE);
                                logresult.UpdateTestDesc("Tester set FOD/QF value to " + qFVal.DecodedVal.ToString("#0.##"));
                            }
                            else if (type?.DecodedVal == 1)
                            {
                                // The expected value is the resonance raised by 2%, with a
                                // tolerance of ±1. For example, a resonance of 100 gives 102, so
                                // 101 to 103 passes.
                                int expectedRfeVal = ObjComm.objhelper.nearestNumberToDouble(resonanse + resonanse * 2 / 100);
                                QIMsgElement rfeVal = ObjComm.objhelper.GetQIdecodedElement(fod.iMsgElements, MsgDecodedEnum.FODQF_RFEF_Val);
                                if (rfeVal?.DecodedVal >= expectedRfeVal - 1 && rfeVal?.DecodedVal <= expectedRfeVal + 1)
                                    logresult.UpdateTestResult(TestResult.PASS);
                                else
                                    logresult.UpdateTestResult(TestResult.INCOMPLETE);
                                logresult.UpdateTestDesc("Tester set FOD/RF value to " + rfeVal.DecodedVal.ToString("#0.##"));

                            }



                        }
                    }
                    else
                    {
                        // Neither FOD packet type was found in the negotiation phase.
                        logresult.UpdateTestResult(TestResult.INCOMPLETE);
                        logresult.UpdateTestDesc("Tester failed to send FOD packets, verify setup and re-run");

                    }
                }
                else
                {
                    logresult.UpdateTestResult(TestResult.INCOMPLETE);
                    logresult.UpdateTestDesc("BSUT couldnot enter into Negotiation Phase, verify setup and re-run");


                }
                // The child result is added in both the found and the not-found cases once
                // messages exist.
                itest.AddTest(logresult, true);
            }
            else
            {
                logresult.UpdateTestResult(TestResult.INCOMPLETE);
                logresult.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                itest.AddTest(logresult, true);

            }
            return retval;
        }
    }
}
