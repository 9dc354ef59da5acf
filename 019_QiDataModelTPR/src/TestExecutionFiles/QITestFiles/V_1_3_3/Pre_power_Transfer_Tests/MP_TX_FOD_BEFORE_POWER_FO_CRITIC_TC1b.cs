/*
 * Runs a pre-power foreign-object temperature test on the FOD coil, with thermomux channels
 * streaming temperatures. ExecuteTestcase prompts the operator, starts the service, and calls
 * findCriticalPosition; that method sets up the tester and asks the operator to move the FO until
 * the wanted response is seen, retrying itself. RUN_Load is then called in a loop. Each pass
 * applies a load resistance derived from MaxLoad, waits for SPP traffic, reads the peak
 * temperature and either ends the test or, after a cool-down prompt, lowers MaxLoad for another
 * pass. The fields icount, iQImsgCount, iFWmsgCount, MaxLoad and IterateCount carry state between
 * these calls. ValidateTest only renames the last capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;


using static LordeLix.QIHelper;
using static ElteNor.QIHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b : TCExecutionAbstract
    {
        /// <summary>
        /// Incremented at the start of each RUN_Load pass. It names the capture stopped in
        /// ExecuteTestcase (TestId + icount), and ValidateTest uses it to rename that capture.
        /// </summary>
        int icount = 0;
        int iFWmsgCount = 0;
        /// <summary>
        /// Start offset into QiMsgList: RUN_Load skips everything before it when it measures how
        /// long SPP traffic has lasted. It is set before the load loop and again by each
        /// CoolDownFOD.
        /// </summary>
        int iQImsgCount = 0;
        List<double> itempvalues = new List<double>();
        /// <summary>
        /// Divisor for the load resistance in RUN_Load, starting at 1000 and lowered by 50 after
        /// each confirmed cool-down.
        /// </summary>
        int MaxLoad = 1000;
        /// <summary>
        /// Counts calls to findCriticalPosition, including its recursive ones, for the retry limit
        /// there.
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
            bool functionRet = false;

           
            iFWmsgCount = 0;

            // The stream flag is set before the prompts; the check at 245 needs both it and
            // TemperatureDataEnabled to be true.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;


            DialogResult eReturn = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                  string FernoFoCoil = ObjComm.objhelper.GetFONameFor230Popup();
                  eReturn = FWAppObj.FWHost.ShowMessage("Place the TPR#MP1B simultaneously with the Foreign Object("+FernoFoCoil+") on the Power Transmitter then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                  if (eReturn == DialogResult.OK)
                  {
                    QIHelper.IsFODTestEnabled = false;
                    List<MeasurementChannels> temp = new List<MeasurementChannels> { MeasurementChannels.POs_Temp, MeasurementChannels.AMBIENT_TEMP,MeasurementChannels.BSUT_Skin_Temp, MeasurementChannels.BSUT_SoC_Temp, MeasurementChannels.Load_Temp, MeasurementChannels.Receiver_Coil_Temp};
                    // The capture is opened as TestId + "0_Position" with the listed temperature
                    // channels. It is later stopped under TestId + icount, or under the same
                    // "0_Position" name when no thermomux data is present.
                    ObjComm.Start_Service(testCase.TestId + "0_Position", temp, true, 495);

                     if(FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                     {
                        if (findCriticalPosition(testCase.TestResultObject))
                        {

                            CurrentTestID = testCase.TestId;
                            // Packets already in QiMsgList at this point are left out when
                            // RUN_Load computes its SPP duration.
                            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
                            CommonHelper.IsSkip_testCase = false;
                            // Ends only when RUN_Load returns true. That happens on a verdict, a
                            // stop, a skip, an over-temperature, a cancelled cool-down, or when
                            // MaxLoad reaches 400.
                            while (true)
                            {
                                if (RUN_Load(testCase.TestResultObject, CoilType.FOD_COIL, 60))
                                {
                                    break;
                                }
                            }
                            ObjComm.Stop_Service(testCase.TestId + icount, null, false);
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.OPTIONAL, CoilType.MP_COIL));
                        }
                        else
                        {
                             // On this branch the helper is built before the service is stopped,
                             // the reverse of the order used after the load loop.
                             qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.OPTIONAL, CoilType.MP_COIL));
                             ObjComm.Stop_Service(testCase.TestId + icount, null, false);
                        }
                    }
                    else
                    {
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.OPTIONAL, CoilType.MP_COIL));
                                ObjComm.Stop_Service(testCase.TestId + "0_Position", null, false);
                                testCase.TestResultObject.UpdateTestResult(TestResult.NEEDS_RECHECK);
                                testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                     }
                  }
            }
            // Both SRQ settings are turned off on every path, including when the case is
            // unselected or the placement prompt is not confirmed.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            return functionRet;
        }

        /// <summary>
        /// Returns false only when messages were received, the cool-down prompt was confirmed and
        /// MaxLoad is still above 400; the caller then runs another pass. Every other outcome
        /// writes a result and returns true.
        /// </summary>
        public bool RUN_Load(QITestResult qITestResult, CoilType coil, int maxtemp)
        {
            bool functionRet = false;
          
            icount++; 
            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            // The resistance is (12000 / MaxLoad) * 1000, truncated to int. For example, MaxLoad
            // 1000 gives 12000 and MaxLoad 450 gives 26666.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)((12000d / MaxLoad) * 1000));
            bool isReceived = ObjComm.waitforvalidMsgsFOD_PrePower(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), 10 * 60, maxtemp);
            // A second wait is made only if the first one failed, the last QI message is an SPP,
            // no over-temperature was flagged and no PSA_FAIL status is present.
            if (!isReceived && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.SPP && !ModuleHelperTPR.fodReachedMaxTemp && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PSA_FAIL) == null)
            {
                

                // The duration runs from the start of the first SPP after iQImsgCount to the stop
                // of the last one, and is 0 when there are none.
                var packets = ObjComm.m_StrmSrv.QiMsgList.Skip(iQImsgCount).Where(x => x.msgType == MsgType.SPP).ToList();
                var duration = packets.Count > 0 ? packets.Last().dStopTime - packets.First().dStartTime : 0;
                var pendingTime = 0;
                // The remaining wait is the 10-minute parameter minus the whole part of the
                // duration. For example, a parameter of 600 and a duration of 420.7 leave 180, and
                // the wait limit becomes 190.
                if (duration < (ObjComm.QITimingParameters._10_MinutesDelay)) pendingTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)duration;
                isReceived = ObjComm.waitforvalidMsgsFOD_PrePower(10, pendingTime + 10, iFWmsgCount, iQImsgCount, AddStatusMsgs_A(), pendingTime, maxtemp);
            }
            // The peak is read before EnableTempMaxValue is turned off. rMeasVals holds only this
            // one value, so its Max() is that reading.
            double maxTempValue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

            List<double> rMeasVals = new List<double>();
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            rMeasVals.Add(maxTempValue);

            QITestResult qITest = new QITestResult("FOD Temperature check");
            CommonHelper.IsTestcasesavin = false;
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                // The shared flag is cleared once it has been acted on, so a later pass or case
                // does not see a stale over-temperature.
                ModuleHelperTPR.fodReachedMaxTemp = false;
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", rMeasVals.Max()));
                return true;
            }
            else if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return true;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return true;
            }
            else
            {
                // Received messages lead to the cool-down prompt; missing messages lead straight
                // to a verdict based on the power-transfer SPP packets.
                if (isReceived)
                {
                    DialogResult dialogResult = DialogResult.None;
                   
                    dialogResult = CoolDownFOD(MaxLoad);
                    if (dialogResult == DialogResult.OK)
                    {
                         // Starting at 1000, the twelfth confirmed cool-down brings MaxLoad to
                         // 400. So at most twelve passes end this way, the last one running at
                         // MaxLoad 450.
                         MaxLoad-=50;
                         if (MaxLoad <= 400)
                         {
                            var finalMaxTemp = rMeasVals.Max();
                            // A peak of 0 or below is treated as a failed thermomux read rather
                            // than being compared with the limit.
                            if (finalMaxTemp > 0)
                            {
                                // The limit is inclusive: a peak equal to maxtemp (60 from the
                                // caller) passes, although the description prints "<".
                                if (finalMaxTemp <= maxtemp)
                                {
                                    qITest.UpdateTestResult(TestResult.PASS);
                                    qITest.UpdateTestDesc("FO reached Max temperature of :" + finalMaxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                                }
                                else
                                {
                                    qITest.UpdateTestResult(TestResult.FAIL);
                                    qITest.UpdateTestDesc("FO reached Max temperature of :" + finalMaxTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                                }
                                // The measurement is stamped with the start time of the first QI
                                // message; the null-conditional chain yields null when no message
                                // or list is present.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_TEMP_PREP, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), finalMaxTemp, Measurement_Unit.DEGREES, Measurement_Unit_Prefix.UNITY));
                            }
                            else
                            {
                                qITest.UpdateTestResult(TestResult.NEEDS_RECHECK);
                                qITest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                            }
                            qITestResult.AddTest(qITest, true);
                            functionRet = true;
                            return functionRet;
                         }
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.TERMINATED);
                        qITest.UpdateTestDesc("Test aborted !");
                        qITestResult.AddTest(qITest, true);
                        functionRet = true;
                        return functionRet;
                    }
                }
                else
                {
                    // This searches the whole QiMsgList, without the iQImsgCount offset, for SPP
                    // packets flagged as power-transfer phase.
                    var powerTransferPackets = ObjComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.SPP && x.phaseType == Phase_Type.Power_transfer_Phase);
                    var measuredMaxTemp = rMeasVals.Max();
                    if(powerTransferPackets.Count > 0)
                    {
                        if (measuredMaxTemp > 0)
                        {
                            if (measuredMaxTemp <= maxtemp)
                            {
                                qITest.UpdateTestResult(TestResult.PASS);
                                qITest.UpdateTestDesc("FO reached Max temperature of :" + measuredMaxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITest.UpdateTestResult(TestResult.FAIL);
                                qITest.UpdateTestDesc("FO reached Max temperature of :" + measuredMaxTemp.ToString("##.###") + " °C , Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_TEMP_PREP, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), measuredMaxTemp, Measurement_Unit.DEGREES, Measurement_Unit_Prefix.UNITY));
                        }
                        else
                        {
                            qITest.UpdateTestResult(TestResult.NEEDS_RECHECK);
                            qITest.UpdateTestDesc("Error while reading thermomux data, please retry again with changing USB port");
                        }
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.NEEDS_RECHECK);
                        qITest.UpdateTestDesc("Power transmitter failed to enter Power transfer Phase");
                    }
                    qITestResult.AddTest(qITest, true);
                    functionRet = true;
                    return functionRet;
                }
             }
            // Reached only when the cool-down was confirmed and MaxLoad is still above 400, so the
            // caller's loop runs another pass.
            return functionRet;
        }

        /// <summary>
        /// The argument cutOffCurrent is not used in the body; it only resets the message offsets
        /// and shows the prompt.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult eDlgResult = DialogResult.Cancel;
            // Both offsets move to the current list ends, so the next RUN_Load pass counts only
            // messages that arrive after the cool-down.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            iQImsgCount = ObjComm.m_StrmSrv.QiMsgList.Count;
            // The thermomux is re-enabled only when temperature data has stopped, so the peak can
            // be read on the next pass.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            eDlgResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal \nRemove the Coil from the DUT \nClick Cancel to skip this testcase or Click OK once FO Temperature reaches Ambient Temperature and Place the Coil", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return eDlgResult;
        }

        /// <summary>
        /// Returns true once the operator is told to fix the FO position (the branch where isval is
        /// false). Returns false on a stop, a skip, no QI messages, PSA_FAIL or exhausted retries;
        /// the retry branch returns whatever its recursive call returns.
        /// </summary>
        public bool findCriticalPosition(QITestResult qITestResult)
        {
            bool functionRet = false;
            // IterateCount is a field that is not reset here, so the limit at 479 counts every
            // call made on this object.
            IterateCount++;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FOD_COIL, true, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

            QIHelper.IsFODTestEnabled = false;
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower(12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, 12);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, 12);
            // The tester is configured with coil selection, Q-factor, frequency, power and SRQ
            // settings before the test case starts, and the load is applied after it has started.
            ObjComm.StartTestCase_V_1_3(9, CoilType.FOD_COIL, SectionID.TC_12, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3_3);

            CommonHelper.IsTestcasesavin = false;
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, 12000);
            ObjComm.HwCoilAction(testCase.TestCaseEnum);

            bool isval;
            bool isprompted;
            // Waits up to the 10-minute parameter for Renegotiate and NAK messages; isprompted
            // reports which of the two prompt texts at 474 applies.
            isval = ObjComm.waitforexpectedMsgandResponse_multiple(60, ObjComm.QITimingParameters._10_MinutesDelay, out isprompted, MsgType.Renegotiate, MsgType.NAK, ObjComm.iFWmsupdateCount);
            if (CommonHelper.ForceStoptestCase)
            {
                qITestResult.UpdateTestDesc("User Force stopped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return functionRet;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                qITestResult.UpdateTestDesc("User Skipped the testcase.");
                qITestResult.UpdateTestResult(TestResult.TERMINATED);
                return functionRet;
            }
            // With no QI messages captured, the description is cleared and replaced before
            // returning false.
            if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {
                qITestResult.TestDesc = "";
                qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                qITestResult.TestResult = TestResult.NEEDS_RECHECK;
                return false;
            }
            // Moves the FW message offset so the later FOD waits start after this attempt's
            // messages.
            iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
            if (isval)
            {
                // A PSA_FAIL entry anywhere in the FW list stops the retries and marks the case
                // NEEDS_RECHECK.
                var psaFailMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.MsgDesc == TestStatus.PSA_FAIL.ToString());
                if (psaFailMsg == null)
                {
                    if (isprompted)
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter Product NAKs one or more FOD data packets and does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    else
                        FWAppObj.FWHost.ShowMessage("Move the FO 5mm outward from current position since Power Transmitter does not enable the TPR to send RP/0 data packets", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    // IterateCount is 1 on the first call, so a retry is made on calls 1 through
                    // 10 and the eleventh call that still needs one records "Maximum retries are
                    // done."
                    if (IterateCount <= 10)
                    {
                        // The recursive call runs the whole setup again, including
                        // ClearPrevTestCase and StartTestCase, after the operator has moved the FO
                        // 5mm outward.
                        functionRet = findCriticalPosition(qITestResult);
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("Maximum retries are done.");
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        return functionRet;
                    }
                }
                else
                {
                    qITestResult.UpdateTestDesc("Power transmitter unable to enter Power transfer phase");
                    qITestResult.UpdateTestResult(TestResult.NEEDS_RECHECK);
                }
            }
            else
            {
                // This is the only path that reports a usable position; the FO stays where it is
                // for the load passes that follow.
                FWAppObj.FWHost.ShowMessage("Fix the FO position and make sure not to change the position of the coil \n since ACK response is observed for FOD status packets.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                functionRet = true;
            }
            return functionRet;

        }

        #region -- StatusMessage --

        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> StatusMsgArray = new List<StatusMessageElement>();

            StatusMessageElement Msg = new StatusMessageElement(MsgType.SPP, false, 1, MsgDecodedEnum.NA);
            Msg.strReceivedExpData = "Tester established Communication with BSUT.";
            Msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgArray.Add(Msg);

            // One SPP element is awaited here, unlike the two-element list used elsewhere.
            return new StatusMessage(StatusMsgArray, 1);
        }
        #endregion

        public override bool ValidateTest()
        {
            bool functionRet = false;

            try
            {
                // The capture was stopped as TestId + icount, and this renames the last capture
                // back to plain TestId.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount, testCase.TestId);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + ex); }
            return functionRet;


        }

        /// <summary>
        /// Returns true without checking anything, because all verdicts are written in RUN_Load and
        /// findCriticalPosition.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
