/*
 * Runs one frequency-modulation compliance test case, first driving a capture and then grading it.
 * ExecuteTestcase selects the coil, starts the tester service, walks the user through a digital
 * ping and coil removal, and waits for an Identification message. It stores the received messages
 * in qIvalidationhelpers and the path of a waveform or DMA log in outloaction. ValidateTest must
 * run afterwards on the same instance, since it reads both of these fields. It locates the
 * Identification and Negotiation phases, measures Fstep, Tstep and FDev from the signal, and
 * records three PASS/FAIL sub-results, retrying from decoded coil-voltage samples in Manual mode
 * when the first pass does not pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using QiDataModelTPR;
using LordeLix;

using System.Windows.Forms;
using PelvoTec;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase, so the host sets testCase, calls ExecuteTestcase to capture, and then
    /// calls ValidateTest to grade the same run.
    /// </summary>
    public class TD_7_2_4_MP_TX_COM_MOD_TC2a_Frequency_Modulation : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Tester communication object assigned in the constructor; every service, coil, trigger
        /// and scope call goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Backing field shared by testCase; ExecuteTestcase and ValidateTest both read and update
        /// its TestResultObject.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Grows by one entry for each capture ExecuteTestcase completes; ValidateTest reads only
        /// element 0, so an empty list throws and lands in ValidateTest's catch.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Path written by ExecuteTestcase and tested with File.Exists in ValidateTest; while it is
        /// still empty, validation cannot find a capture.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name used as the waveform file name in the prompts and in the fallback path.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_4_MP_TX_COM_MOD_TC2a_Frequency_Modulation);

        public TD_7_2_4_MP_TX_COM_MOD_TC2a_Frequency_Modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            // Gate: the DUT profile must be PRX15W and the potential power, cast to int, must be
            // at least 7; otherwise the case is marked NotSelected.
            bool blnRetValue = false;

            //Check if we meet the criteria
            if (QIHelper._dutProfile == DutProfile.PRX15W && (int)CommonHelper.potentialPower >= 7)
            {
                // A case that qualifies but is not ticked is skipped without touching its result.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Half_Offline and Manual runs do not drive the scope from here; the capture
                    // comes from a DMA log (Manual) or from a file the user saves by hand.
                    if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Half_Offline || ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Manual)
                    {
                        CoilType currentCoil = CoilType.BRIVATRA_L_WPCTx15W_MTP_TC2a;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection((currentCoil), true);
                        ObjComm.Start_Service(testObj.TestId, null, false, 223);
                        // Sets the scope packet trigger for Identification before the test starts;
                        // it is switched to General_Request after capture, before Stop_Service.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Identification, false, GeneralRequest.GetFWUpdateResponse, SpecificRequest.TxTestId_Frequency_Modulation);
                        ObjComm.StartTestCase_V_1_3((int)QIHelper._dutProfile, currentCoil, SectionID.Section2, true, true);
                        // Digital ping with the UE coil, then removal of the MTP coil, matching
                        // the sequence in the scope branch below.
                        ObjComm.Pol_UserInteractions(TestAction.Digital_Ping, CoilType.BRIVATRA_C_WPC_UE, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Cs_MTP_Removal, currentCoil, true, false, false);
                        // Blocks until the Identification message described by AddStatusMsgs
                        // arrives or the five-minute timing parameter expires.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshot of the received messages; ValidateTest searches its
                        // QIPhaseControl for the Identification and Negotiation phases.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, currentCoil));
                        if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Manual)
                        {
                            // In Manual mode this log path only gates ValidateTest through
                            // File.Exists; the measurement itself is taken from DataStreamService.
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        }
                        else
                        {
                            // Half_Offline depends on the user copying the .wfm file to
                            // DirSignalPath under shortTestID before clicking OK; ValidateTest
                            // then reads that exact path.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.General_Request, false, GeneralRequest.GetFWUpdateResponse, SpecificRequest.TxTestId_Frequency_Modulation);
                        ObjComm.Stop_Service(testObj.TestId, null, false);
                    }
                    else
                    {
                        // Automatic scope mode needs a live scope connection; without one only a
                        // message is shown and no result is set, so outloaction keeps its previous
                        // value.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType currentCoil = CoilType.BRIVATRA_L_WPCTx15W_MTP_TC2a;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection((currentCoil), true);
                            ObjComm.Start_Service(testObj.TestId, null, false, 223);
                            // Arms a single acquisition and waits before the trigger is set and
                            // the tester starts, so the capture covers the exchange that follows.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Identification, false, GeneralRequest.GetFWUpdateResponse, SpecificRequest.TxTestId_Frequency_Modulation);
                            ObjComm.StartTestCase_V_1_3((int)QIHelper._dutProfile, currentCoil, SectionID.Section2, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.Digital_Ping, CoilType.BRIVATRA_C_WPC_UE, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.Cs_MTP_Removal, currentCoil, true, false, false);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, currentCoil));
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                            // Tries to save channel "1" automatically; on failure the user is
                            // asked to copy the file, and the path is rebuilt the same way as in
                            // Half_Offline.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits on the scope again before the trigger is switched and the
                            // service is stopped.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.General_Request, false, GeneralRequest.GetFWUpdateResponse, SpecificRequest.TxTestId_Frequency_Modulation);
                            ObjComm.Stop_Service(testObj.TestId, null, false);
                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
            }
            else
            {
                // NotSelected is mapped to NA by ValidateTest.
                testObj.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.", -1);
            }
            return blnRetValue;
        }


        public bool ValidateTest()
        {
            bool blnRetValue = false;
            try
            {
                // Converts the NotSelected state set by ExecuteTestcase into NA and returns
                // without measuring.
                if (testObj.TestResultObject.TestResult == TestResult.NotSelected)
                {
                    testObj.TestResultObject.TestResult = TestResult.NA;
                    return blnRetValue;
                }

                // A case that already holds PASS is not measured again; everything below runs only
                // for non-passing results.
                if (testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Three sub-results, numbered 1 to 3, are created on each call and reused by
                    // the Manual retry below.
                    QITestResult fop = new QITestResult("TD_7_2_4 : Difference of the average cycle lengths", 1);
                    QITestResult fopstd = new QITestResult("TD_7_2_4 : standard deviation of f_op", 2);
                    QITestResult fmoddiv = new QITestResult("TD_7_2_4 : standard deviation of f_mod", 3);

                    if (File.Exists(outloaction))
                    {
                        FSKEyeData fskdata = new FSKEyeData();
                        // Finds the Identification and Configuration phase in the first capture;
                        // its index anchors the Negotiation phase lookup.
                        QIPhaseControl idphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0);
                        if (idphase != null)
                        {
                            // Looks up the Negotiation phase relative to the identification
                            // phase's index; the branch for a null result blocks the case.
                            QIPhaseControl negphase = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, idphase.index);
                            if (negphase != null)
                            {
                                // First Identification packet in the Negotiation phase; its
                                // dStopTime opens the DMA time window in Manual mode.
                                QIMsg fwupdatemsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(negphase, MsgType.Identification, 1);

                                List<FSKEyeData> comclss = new List<FSKEyeData>();
                                QISignalLane signal = new QISignalLane();
                                double Fstep = 0, Tstep = 0, FDev = 0;
                                if (ModuleHelperTPR.scopeModeOfRun == AppFrameWork.ModeOfRunningScope.Manual)
                                {
                                    DataStreamService dmaservice = DataStreamService.getDatastreamerServiceObj(false);
                                    // Builds FSK eye data from the stream between the packet's
                                    // stop time and the start of the identification phase's first
                                    // message; an empty Timeperiods list blocks the case.
                                    dmaservice.FormatFSKEyeData(fwupdatemsg.dStopTime, idphase.qIMsgs.First().dStartTime, out fskdata);
                                    if (fskdata != null && fskdata.Timeperiods.Count > 0)
                                    {
                                        signal.GetFrequencyModulationDepth(125, out Fstep, out Tstep, out FDev, ModuleHelperTPR.scopeModeOfRun, fskdata);
                                    }
                                    else
                                    {
                                        QITestResult fopf = new QITestResult("Tester failed to calculate measurements", 0);
                                        fopf.UpdateTestResult(TestResult.Blocked);
                                        testObj.TestResultObject.AddTest(fopf);
                                        return blnRetValue;
                                    }
                                }
                                else
                                {
                                    // Non-Manual modes read the saved waveform file, then find
                                    // edge crossings over the whole buffer using the signal's
                                    // High/Low values as thresholds.
                                    signal.ReadSignal(outloaction, 45);
                                    signal.UpdateEdgeCrossings(signal.m_Signal.HighValue, signal.m_Signal.LowValue, 0, signal.m_Signal.DataChunkBuffer.Length);
                                    signal.GetFrequencyModulationDepth(125, out Fstep, out Tstep, out FDev, ModuleHelperTPR.scopeModeOfRun);
                                }

                                // Inclusive window on the difference of average cycle lengths: 249
                                // or 282 passes, 248.9 or 282.1 fails.
                                if (Fstep >= 249 && Fstep <= 282)
                                    fop.UpdateTestResult(TestResult.PASS);
                                else
                                    fop.UpdateTestResult(TestResult.FAIL);
                                fop.UpdateTestDesc("Difference of the average cycle lengths is :" + Fstep.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                // Inclusive upper limit: a standard deviation of 20 ns passes and
                                // 20.01 ns fails; FDev below uses the same 20 ns rule.
                                if (Tstep <= 20)
                                    fopstd.UpdateTestResult(TestResult.PASS);
                                else
                                    fopstd.UpdateTestResult(TestResult.FAIL);
                                fopstd.UpdateTestDesc("standard deviation of f_op is :" + Tstep.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                if (FDev <= 20)
                                    fmoddiv.UpdateTestResult(TestResult.PASS);
                                else
                                    fmoddiv.UpdateTestResult(TestResult.FAIL);
                                fmoddiv.UpdateTestDesc("standard deviation of f_mod is :" + FDev.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                // All three sub-results are attached whatever their verdict; the
                                // overall TestResult checked next reflects them.
                                testObj.TestResultObject.AddTest(fop);
                                testObj.TestResultObject.AddTest(fopstd);
                                testObj.TestResultObject.AddTest(fmoddiv);

                                // In Manual mode, a non-passing overall result triggers a second
                                // attempt on coil-voltage samples from the same eye data.
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Manual)
                                {
                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                    {
                                        // Clears the first-pass sub-results so that re-adding fop,
                                        // fopstd and fmoddiv below does not duplicate them.
                                        testObj.TestResultObject.ResetTestResults();
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RelDebug, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                        if (qIvalidationhelpers.Count > 0)
                                        {
                                            // Without coil-voltage samples nothing can be
                                            // recomputed, so the case is Blocked and the method
                                            // returns.
                                            if (fskdata.CoilVoltage.Count > 0)
                                            {
                                                // Samples are cast to ushort and decoded as 12-bit
                                                // ADC values on channel 0, giving the voltages that
                                                // replace the signal buffer.
                                                List<double> fskSample = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0,
                                                 fskdata.CoilVoltage.ConvertAll(x => (ushort)x));

                                                // Resets the signal object; the fields below then
                                                // overwrite its buffer, bounds, sample rate and
                                                // chunk range with the decoded samples.
                                                signal.ReadSignal();
                                                if (fskSample.Count > 0)
                                                {
                                                    signal.m_Signal.DataChunkBuffer = fskSample.ToArray();
                                                    signal.m_Signal.MaxValue = fskSample.Max();
                                                    signal.m_Signal.MinValue = fskSample.Min();
                                                    // High and Low thresholds are set to the sample max
                                                    // and min, so edge crossings are measured between
                                                    // the extremes of the decoded data.
                                                    signal.m_Signal.HighValue = signal.m_Signal.MaxValue;
                                                    signal.m_Signal.LowValue = signal.m_Signal.MinValue;
                                                    signal.m_Signal.RecordLength = fskSample.Count();
                                                    signal.m_Signal.SampleRate = 2.40E-7;
                                                    signal.UpdateEdgeCrossings(signal.m_Signal.HighValue, signal.m_Signal.LowValue, 0, signal.m_Signal.DataChunkBuffer.Length);
                                                    signal.m_Signal.ChunkStartIndex = 0;
                                                    signal.m_Signal.ChunkEndIndex = fskSample.Count;
                                                }
                                                else
                                                {
                                                    QITestResult fopfail = new QITestResult("Tester failed to calculate measurements", 0);
                                                    fopfail.UpdateTestResult(TestResult.Blocked);
                                                    testObj.TestResultObject.AddTest(fopfail);
                                                    return blnRetValue;
                                                }
                                            }
                                            else
                                            {
                                                QITestResult fopf = new QITestResult("Tester failed to calculate measurements", 0);
                                                fopf.UpdateTestResult(TestResult.Blocked);
                                                testObj.TestResultObject.AddTest(fopf);
                                                return blnRetValue;
                                            }

                                            // BasicINT mode with null eye data makes the
                                            // measurement use the signal buffer loaded above
                                            // instead of fskdata.
                                            signal.GetFrequencyModulationDepth(125, out Fstep, out Tstep, out FDev, AppFrameWork.ModeOfRunningScope.BasicINT, null);

                                            // Same limits as the first pass (249–282 ns, and ≤20
                                            // ns for both deviations), applied to the recomputed
                                            // values.
                                            if (Fstep >= 249 && Fstep <= 282)
                                                fop.UpdateTestResult(TestResult.PASS);
                                            else
                                                fop.UpdateTestResult(TestResult.FAIL);
                                            fop.UpdateTestDesc("Difference of the average cycle lengths is :" + Fstep.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");

                                            if (Tstep <= 20)
                                                fopstd.UpdateTestResult(TestResult.PASS);
                                            else
                                                fopstd.UpdateTestResult(TestResult.FAIL);
                                            fopstd.UpdateTestDesc("standard deviation of f_op is :" + Tstep.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                            if (FDev <= 20)
                                                fmoddiv.UpdateTestResult(TestResult.PASS);
                                            else
                                                fmoddiv.UpdateTestResult(TestResult.FAIL);
                                            fmoddiv.UpdateTestDesc("standard deviation of f_mod is :" + FDev.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                            testObj.TestResultObject.AddTest(fop);
                                            testObj.TestResultObject.AddTest(fopstd);
                                            testObj.TestResultObject.AddTest(fmoddiv);
                                        }
                                        else
                                        {
                                            // Reached only when there is no capture entry; the
                                            // case is Blocked and the method returns.
                                            QITestResult fopf = new QITestResult("Tester failed to calculate measurements", 0);
                                            fopf.UpdateTestResult(TestResult.Blocked);
                                            testObj.TestResultObject.AddTest(fopf);
                                            return blnRetValue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Identification phase lookup failed, so the case is Blocked with
                                // this description.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Blocked);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Identification Phase");
                            }
                        }
                        else
                        {
                            // Negotiation phase lookup failed, so the case is Blocked with this
                            // description.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Blocked);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                        }
                    }
                    else
                    {
                        // The capture file is missing, so the non-passing case is Blocked with a
                        // hint to check the setup.
                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Blocked);
                            testObj.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an empty capture list or a null packet, is logged with
                // the test id; sub-results already added stay, and the method returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RelDebug, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
            }

            return blnRetValue;
        }
        /// <summary>
        /// Describes the single message ExecuteTestcase waits for: an Identification header decoded
        /// as GetFirmwareUpdateRequest, with the status texts shown while it is received or still
        /// pending.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement QMessageHdrRe = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.GetFirmwareUpdateRequest, null);
            QMessageHdrRe.strReceivedExpData = "Tester Sent Configuration Message";
            QMessageHdrRe.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            StatusMsgs.Add(QMessageHdrRe);

            return new StatusMessage(StatusMsgs, 1);
        }
    }
}
