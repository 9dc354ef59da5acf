/*
 * Runs one transmitter frequency-modulation compliance case, TD_5_1, and judges whether the
 * power-frequency deviation of the received PPDE packet lies inside a fixed window.
 * ExecuteTestcase drives the tester, waits for the packet and stores the decoded messages in
 * qIvalidationhelpers. It also leaves the path of a captured signal in outloaction: a scope
 * waveform or, in coil mode, a log file. ValidateTest must run afterwards, because it reads the
 * first stored helper and that file path. It turns the measured deviation into a QITestResult
 * added to the case's TestResultObject.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTra;
using AppFrameWork;
using System.Windows.Forms;
using System.Security.Policy;
using System.Runtime.Remoting.Messaging;
namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// Instantiated as an iTestCase; the caller sets testCase before either method runs, since both
    /// read testObj directly.
    /// </summary>
    class TD_5_1_Frequency_Modulation_PP_TX_COM_MOD : iTestCase
    {
        #region Variables and Properties declaration

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one helper per ExecuteTestcase run; ValidateTest reads only element 0, so a second
        /// run does not change what is validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Path to the signal file that ValidateTest opens: set from the saved scope waveform, the
        /// manual .wfm name or the coil-mode DMA3 log.
        /// </summary>
        String outloaction = "";
        /// <summary>
        /// Short case name, used as the waveform file name and in operator prompts.
        /// </summary>
        string shortTestID = AppFrameWork.EnumHelper.GetTestCaseShortNameFromEnum(AppFrameWork.ComplianceTestEnum.TD_5_1_Frequency_Modulation_PP_TX_COM_MOD);
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }

        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
        #endregion

        #region Methods definition
        public TD_5_1_Frequency_Modulation_PP_TX_COM_MOD()
        {
            // Takes the shared tester communication object and starts with an empty validation
            // list.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();           
        }

        /// <summary>
        /// Returns false on every path, so callers must read the outcome from TestResultObject
        /// rather than from the return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // Unselected cases skip all hardware steps, leaving outloaction empty and the helper
            // list unchanged.
            if (this.testCase.TestResultObject.m_IsSelected) 
            {
                // Debug and coil modes run without scope control; any other mode needs a live
                // scope connection.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DEBUG_Mode || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.COIL_Mode)
                {
                    CoilType coiltype = CoilType.HPP_QUAVILOR_1_Full_Sample;
                    // The step order matters: start the service, start the case on the tester, arm
                    // the packet trigger, power the device, start the test, then wait for
                    // messages.
                    m_ObjComm.Start_Service(testObj.TestId, null, false, (int)(SectionID_PPE.MainParameters));
                    this.ObjComm.startTestCaseQuavilorPpdeV110((int)(TestPhase.PPE_Test), coiltype, SectionID_PPDE_1_0.Frequency_Modulation_COM_MOD_Depth);
                    // Enables the packet trigger for PPDE messages; it is switched off after
                    // capture with the disabling arguments before Stop_Service.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(true, MsgType.PPDE, true, GeneralRequest.ID, SpecificRequest.PP_TX0, 0);
                    ObjComm.Pol_UserInteractions(TestAction.Provide_Power, CoilType.DUT, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Start_Test, coiltype);
                    // Waits up to the five-minute delay for the single PPDE
                    // Frequency_Modulation_Depth status element built by AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the messages decoded so far; ValidateTest later locates the PPDE
                    // packet and the phase data through this helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GENERAL_PARAMETERS, coiltype));


                    // Coil mode points at the DMA3 log; debug mode instead blocks on a prompt
                    // until the operator copies the waveform by hand.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.COIL_Mode)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "");
                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    // Turns the trigger off before stopping the service, mirroring the enabling
                    // call.
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false, GeneralRequest.ID, SpecificRequest.PP_TX0, 0);
                    ObjComm.Stop_Service(testObj.TestId);
                }               
                else
                {
                    // Without a scope connection no service is started and no helper is added, so
                    // a later ValidateTest finds nothing at index 0.
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType coiltype = CoilType.HPP_QUAVILOR_1_Full_Sample;
                        ObjComm.Start_Service(testObj.TestId, null, false, (int)(SectionID_PPE.MainParameters));
                        // RunSingle and Wait are issued before the tester starts the case, so the
                        // scope is set up ahead of the transmitted packet.
                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();
                        this.ObjComm.startTestCaseQuavilorPpdeV110((int)(TestPhase.PPE_Test), coiltype, SectionID_PPDE_1_0.Frequency_Modulation_COM_MOD_Depth);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(true, MsgType.PPDE, true, GeneralRequest.ID, SpecificRequest.PP_TX0, 0);
                        ObjComm.Pol_UserInteractions(TestAction.Provide_Power, CoilType.DUT, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.Start_Test, coiltype);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GENERAL_PARAMETERS, coiltype));

                        // Blocks until the operator confirms the capture; coil repositioning is
                        // left to the operator.
                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");

                        // On automatic save failure, the expected manual file path is assumed
                        // after the prompt; its existence is checked only in ValidateTest.
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \"" + FWAppObj.FWHost.DirSignalPath + "as " + shortTestID + ".wfm\"  once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        ObjComm.ScopeObj.Wait();
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false, GeneralRequest.ID, SpecificRequest.PP_TX0, 0);
                        ObjComm.Stop_Service(testObj.TestId);                       
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                }             
            }
            // bRetVal is never set to true in this method.
            return bRetVal;
        }

        /// <summary>
        /// Adds exactly one result for the subtest in normal flow; early returns add an NI result
        /// instead, and exceptions add none.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                //TD_5_1 : Difference of the average cycle lengths
                QiDataResultsModel.QITestResult tc = new QiDataResultsModel.QITestResult("TD_5_1 : Difference of the average cycle lengths", 1);

                // A missing file means no capture; the NI result is recorded only if the case has
                // not already passed.
                if (File.Exists(outloaction))
                {
                    QISignalLane lane = new QISignalLane();
                    FSKEyeData fSKEye = new FSKEyeData();
                    // Indexes helper 0, which throws if ExecuteTestcase added nothing; the catch
                    // below then logs it and no result is added.
                    QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl,
                        Phase_Type.Power_transfer_Phase, default, default, MsgType.PPDE);

                    if (phase != null)
                    {
                        // Uses the first PPDE message as the anchor; ref_msg and endQImsg bound
                        // the time window that is measured.
                        QIMsg TfirstQI = qIvalidationhelpers[0].qIMsgs.Find(x => x.msgType == MsgType.PPDE);
                        // The previous message within the power transfer phase marks the start of
                        // the window via its stop time.
                        QIMsg ref_msg = ObjComm.objhelper.GetPrevQImessage(phase.qIMsgs, TfirstQI);

                        if (ref_msg != null)
                        {
                            // Finds the next message after the anchor that is flagged for
                            // Frequency_Modulation_Depth; its start time closes the window.
                            QIMsg endQImsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelpers[0].qIMsgs,
                                TfirstQI, true, MsgDecodedEnum.Frequency_Modulation_Depth);

                            if (endQImsg != null)
                            {
                                double PwrfreDeviation = 0;
                                double F1rate_upsweepSR = 0;
                                double F1rate_downsweepSR = 0;

                                // Coil mode measures from streamed samples between ref_msg stop
                                // and endQImsg start; other modes read the waveform file.
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.COIL_Mode)
                                {
                                    DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj(false);
                                    // fSKEye is replaced through the out parameter, so the fresh
                                    // instance created above is used only in the non-coil path.
                                    List<FSKEyeData> fskeys = dataStreamService.FormatFSKEyeData(ref_msg.dStopTime, endQImsg.dStartTime, out fSKEye);
                                   
                                    // An empty period list means no edges were found in the
                                    // window, so the result is NI and the method returns early.
                                    if (fSKEye != null && fSKEye.Timeperiods.Count > 0)
                                    {
                                        lane.GetFrequencyModulationDepth((int)PwrThreshold.mW, out PwrfreDeviation,
                                            out F1rate_upsweepSR, out F1rate_downsweepSR, ModuleHelperTPR.scopeModeOfRun, fSKEye);
                                    }
                                    else
                                    {
                                        QiDataResultsModel.QITestResult ts = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements", (int)FailureTypeEnum.FAIL_UNDEFINED);
                                        ts.UpdateTestResult(TestResult.NI);
                                        testObj.TestResultObject.AddTest(ts);
                                        return bRetVal;
                                    }
                                }
                                else
                                {
                                    // Loads the waveform, finds edge crossings across the whole
                                    // buffer between the signal's high and low levels, then
                                    // measures.
                                    lane.ReadSignal(this.outloaction, 45);
                                    lane.UpdateEdgeCrossings(lane.m_Signal.HighValue, lane.m_Signal.LowValue, 0, lane.m_Signal.DataChunkBuffer.Length);
                                    lane.GetFrequencyModulationDepth((int)PwrThreshold.mW, out PwrfreDeviation, out F1rate_upsweepSR,
                                        out F1rate_downsweepSR, ModuleHelperTPR.scopeModeOfRun);
                                }

                                // The measured value is negated before the limit check. For
                                // example, a returned 40 becomes -40, which lies in [-63.25,
                                // -30.25] and passes; a returned 70 becomes -70 and falls outside.
                                PwrfreDeviation = -PwrfreDeviation;

                                // Both limits are inclusive and in ns, matching the description
                                // text.
                                if (PwrfreDeviation >= -63.25 && PwrfreDeviation <= -30.25)
                                {
                                    tc.UpdateTestResult(TestResult.PASS);
                                    tc.UpdateTestDesc("Difference of the average cycle lengths is :" + PwrfreDeviation.ToString("#0.0#") +
                                        "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                }
                                else
                                {
                                    // In coil mode an out-of-range value is not failed at once;
                                    // the raw coil voltage samples are re-measured as a
                                    // scope-style signal first.
                                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.COIL_Mode)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} using CoilFullSample Data", this.testCase.TestCaseEnum));

                                        if (qIvalidationhelpers.Count() > 0)
                                        {
                                            DataStreamService DService = DataStreamService.getDatastreamerServiceObj(false);
                                            if (fSKEye.CoilVoltage.Count > 0)
                                            {
                                                // Decodes the 12-bit ADC coil samples to doubles,
                                                // narrowing each stored value to ushort first.
                                                List<double> doubleData = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fSKEye.CoilVoltage.Select(x => (ushort)x).ToList<ushort>());
                                                lane.ReadSignal();
                                                if (doubleData.Count > 0)
                                                {
                                                    // Overwrites the signal with the decoded samples so
                                                    // the scope-mode measurement can run on them; the
                                                    // levels and bounds are the sample max, min and
                                                    // count.
                                                    lane.m_Signal.DataChunkBuffer = doubleData.ToArray();
                                                    lane.m_Signal.MaxValue = doubleData.Max();
                                                    lane.m_Signal.MinValue = doubleData.Min();
                                                    lane.m_Signal.HighValue = doubleData.Max();
                                                    lane.m_Signal.LowValue = doubleData.Min();
                                                    lane.m_Signal.RecordLength = doubleData.Count();
                                                    // The sample rate is set to this fixed value rather
                                                    // than taken from the stream.
                                                    lane.m_Signal.SampleRate = 240e-9;
                                                    // Edge crossings must be recomputed after replacing
                                                    // the buffer, or the measurement would use stale
                                                    // edges.
                                                    lane.UpdateEdgeCrossings(lane.m_Signal.HighValue, lane.m_Signal.LowValue, 0, lane.m_Signal.DataChunkBuffer.Length);
                                                    lane.m_Signal.ChunkStartIndex = 0;
                                                    lane.m_Signal.ChunkEndIndex = doubleData.Count();
                                                }
                                                else
                                                {
                                                    QiDataResultsModel.QITestResult ts = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements", (int)FailureTypeEnum.FAIL_UNDEFINED);
                                                    ts.UpdateTestResult(TestResult.NI);
                                                    testObj.TestResultObject.AddTest(ts);
                                                    return bRetVal;
                                                }
                                            }
                                            else
                                            {
                                                QiDataResultsModel.QITestResult ts = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements", (int)FailureTypeEnum.FAIL_UNDEFINED);
                                                ts.UpdateTestResult(TestResult.NI);
                                                testObj.TestResultObject.AddTest(ts);
                                                return bRetVal;
                                            }
                                            // Full sample coil data is evaluated as a scope signal
                                            lane.GetFrequencyModulationDepth((int)PwrThreshold.mW, out PwrfreDeviation, out F1rate_upsweepSR,
                                      out F1rate_downsweepSR, ModeOfRunningScope.SCOPE_Mode);

                                            // Same negation and inclusive window as the first
                                            // check; this second value alone decides PASS or FAIL.
                                            PwrfreDeviation = -PwrfreDeviation;
                                            if (PwrfreDeviation >= -63.25 && PwrfreDeviation <= -30.25)
                                                tc.UpdateTestResult(TestResult.PASS);
                                            else
                                                tc.UpdateTestResult(TestResult.FAIL);

                                            tc.UpdateTestDesc("Difference of the average cycle lengths is :" + PwrfreDeviation.ToString("#0.0#") +
                                                "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                        }
                                        else
                                        {
                                            QiDataResultsModel.QITestResult ts = new QiDataResultsModel.QITestResult("Tester failed to calculate measurements", (int)FailureTypeEnum.FAIL_UNDEFINED);
                                            ts.UpdateTestResult(TestResult.NI);
                                            testObj.TestResultObject.AddTest(ts);
                                            return bRetVal;
                                        }
                                    }
                                    else
                                    {
                                        // Outside coil mode there is no second attempt, so an
                                        // out-of-range value fails directly.
                                        tc.UpdateTestResult(TestResult.FAIL);
                                        tc.UpdateTestDesc("Difference of the average cycle lengths is :" + PwrfreDeviation.ToString("#0.0#") +
                                            "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");
                                    }
                                }
                            }
                            else
                            {
                                tc.UpdateTestResult(TestResult.NI);
                                tc.UpdateTestDesc("Tester failed to calculate measurements");
                            }
                        }
                        else
                        {
                            tc.UpdateTestResult(TestResult.NI);
                            tc.UpdateTestDesc("Tester failed to calculate measurements");
                        }
                    }
                    else
                    {
                        tc.UpdateTestResult(TestResult.NI);
                        tc.UpdateTestDesc("Unable to enter Power Transfer Phase");
                    }

                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    tc.UpdateTestResult(TestResult.NI);
                    tc.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                }

                // Runs for every path that reaches here, including the file-missing branch where
                // tc keeps whatever result it was created with.
                testObj.TestResultObject.AddTest(tc);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the method still returns false and no tc result
                // is added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ($"{testCase.TestId} -> ValidateTest()" + ex));
            }

            return bRetVal;
        }

        /// <summary>
        /// Built fresh on each call; the status list holds one PPDE element and the expected count
        /// passed to StatusMessage is 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tempStatusList = new List<StatusMessageElement>();

            // The false and 1 arguments together with Frequency_Modulation_Depth define the single
            // packet waitforvalidMsgs reports on, with the two texts below shown to the operator.
            StatusMessageElement m_PPDEStatusMsg = new StatusMessageElement(MsgType.PPDE, false, 1, MsgDecodedEnum.Frequency_Modulation_Depth);
            m_PPDEStatusMsg.strReceivedExpData = "Tester received PP_TX packet";
            m_PPDEStatusMsg.strNotreceivedExpData = "Tester yet receive PP_TX packet, please adjust the coil !";
            tempStatusList.Add(m_PPDEStatusMsg);           

            return new StatusMessage(tempStatusList, 1);
        }      
        #endregion

    }
}
