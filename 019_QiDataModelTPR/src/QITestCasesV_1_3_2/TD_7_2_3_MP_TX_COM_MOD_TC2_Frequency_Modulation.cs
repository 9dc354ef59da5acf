/*
 * Runs and judges a frequency-modulation check on a transmitter under test. ExecuteTestcase drives
 * the tester through a power session, records the exchanged messages and leaves a capture file
 * path behind. ValidateTest later reads that capture to measure a cycle-length difference and two
 * standard deviations against fixed limits. The two methods share state through the outloaction
 * field and the qIvalidationhelpers list, so ExecuteTestcase must run before ValidateTest on the
 * same instance. How the capture is obtained depends on ModuleHelperTPR.scopeModeOfRun: Full_Run
 * uses a DMA3 log, Trial asks the user to copy a waveform, and any other mode drives a connected
 * scope directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QiDataResultsModel;
using TelroTraTPR;
using AppFrameWork;
using TelroTra;
using LordeLix;
using System.IO;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Summary description for TD_7_2_3_MP_TX_COM_MOD_TC2_Frequency_Modulation.
    /// </summary>
    public class TD_7_2_3_MP_TX_COM_MOD_TC2_Frequency_Modulation : iTestCase
    {
        #region iTestCase Members
        /// <summary>
        /// Gets or sets the test case.
        /// </summary>
        /// <value>The test case.</value>		
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Set by the constructor from QI_TesterCommCfg.GetTesterCommCfgObject(false); every
        /// tester, scope and message call in both methods goes through this object.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Refrence to QI Communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry per completed run. ValidateTest reads only element 0,
        /// so its phase data always comes from the first run made on this instance.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Initializes a new instance of the TD_7_2_3_MP_TX_COM_MOD_TC2_Frequency_Modulation class
        /// </summary>
        public TD_7_2_3_MP_TX_COM_MOD_TC2_Frequency_Modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// Path of the capture that ValidateTest loads. It stays empty until ExecuteTestcase sets
        /// it, and File.Exists on an empty path returns false, so validation then reports missing
        /// scope captures.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Runs only when the DUT profile is EPP with PotentialPowerValue below 15, or EPP5_BSUT;
        /// otherwise the case is marked NA. When applicable but not selected, nothing runs and no
        /// capture path is set. bstatus is never set true here, so outcomes are carried by
        /// testObj.TestResultObject, not by the return value.
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            Boolean bstatus = false;
            CoilType coil;
            string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum._7_2_3_MP_TX_COM_MOD_TC2_Frequency_Modulation);
            // For example, EPP with PotentialPowerValue 15 fails the first test (15 < 15 is false)
            // and is marked NA, while a value of 14 lets the case run.
            if ((QIHelper._dutProfile == DutProfile.EPP && CommonHelper.PotentialPowerValue < 15) || QIHelper._dutProfile == DutProfile.EPP5_BSUT)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Trial and Full_Run share one tester sequence and differ only in where the
                    // capture comes from afterwards.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Trial || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Full_Run)
                    {
                        coil = CoilType.QIVdashMPow_OpRegion_OCV_FF_LL_HH;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);

                        ObjComm.Start_Service(testObj.TestId, null);
                        // Sets the PicoScope packet trigger with MsgType.Configuration ahead of
                        // the session; the matching call with 0 near the end changes it back
                        // before Stop_Service.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration);
                        ObjComm.StartTestCase_V_1_3(2, coil, SectionID._15_4, true, true, null, false, -1, true, 0, false, false, -1);
                        // The user is first asked to start power transfer on the
                        // Full_Guidelines_Coil and then to stop it on the selected coil, in that
                        // order.
                        ObjComm.Pol_UserInteractions(TestAction.StartPwrTx, CoilType.Full_Guidelines_Coil, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.StopPwrTx, coil, true, false);
                        // Waits with QITimingParameters._5_MinutesDelay for valid messages,
                        // showing the Configuration prompt built by AddStatusMsgs while waiting.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The messages gathered during the run are stored so ValidateTest can
                        // locate the Identification/Configuration and Power Transfer phases; the
                        // subtest is left at its default value.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coil));
                        // Full_Run reads the DMA3 log named by AppController.DMA3Filename under
                        // DirSignalPath. Trial depends on the user saving the waveform by hand as
                        // DirSignalPath + shortTestID + ".wfm".
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Full_Run)
                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0);
                        ObjComm.Stop_Service(testObj.TestId, null);
                    }
                    else
                    {
                        // Direct scope control is attempted only if ScopeConnectionStatus reports
                        // a connection. Otherwise the user is told to check the scope setup and no
                        // capture path is set, so ValidateTest will report missing captures.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            coil = CoilType.QIVdashMPow_OpRegion_OCV_FF_LL_HH;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);
                            ObjComm.Start_Service(testObj.TestId, null);
                            // The scope is put into single acquisition and waited on before the
                            // tester session begins.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Configuration);
                            ObjComm.StartTestCase_V_1_3(2, coil, SectionID._15_4, true, true, null, false, -1, true, 0, false, false, -1);
                            ObjComm.Pol_UserInteractions(TestAction.StartPwrTx, CoilType.Full_Guidelines_Coil, true, true);
                            ObjComm.Pol_UserInteractions(TestAction.StopPwrTx, coil, true, false);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coil));

                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                            // SaveSignal copies channel "1" from the scope and returns its path
                            // through outloaction. On failure the user copies the file manually,
                            // and the expected .wfm path is set instead.
                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0);
                            ObjComm.Stop_Service(testObj.TestId, null);
                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");
                    }
                }
            }
            else
            {
                // Marks the case NA with the applicability rule as its description; ValidateTest
                // then stops on this result.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W or EPP5 BSUT's.");
            }
            return bstatus;
        }

        /// <summary>
        /// Validate the test case results with values given by user.
        /// </summary>
        /// <returns>boolean value indicating result of the case.</returns>
        public Boolean ValidateTest()
        {

            // The result is reported through the sub-results added to testObj.TestResultObject;
            // bstatus stays false on every return.
            bool bstatus = false;

            try
            {

                // A Not_Applicable result from ExecuteTestcase is kept as it is, and
                // validation stops there.
                if (testObj.TestResultObject.TestResult == TestResult.NA)
                {
                    testObj.TestResultObject.TestResult = TestResult.NA;
                    return false;
                }

                // Validation runs only while the case is not already PASS; a PASS result is left
                // untouched.
                if (testObj.TestResultObject.TestResult != TestResult.PASS)
                {
                    // The three sub-results are numbered 1 to 3. The Full_Run retry below updates
                    // and re-adds these same objects after a reset.
                    QITestResult objResultant = new QITestResult("TD_7_2_3 : Difference of the average cycle lengths", 1);
                    QITestResult fop_std = new QITestResult("TD_7_2_3 : standard deviation of f_op", 2);
                    QITestResult fmod_std = new QITestResult("TD_7_2_3 : standard deviation of f_mod", 3);
                    // outloaction comes from ExecuteTestcase. If the file was never saved or the
                    // path is empty, the final else branch marks the case Aborted.
                    if (System.IO.File.Exists(outloaction))
                    {
                        FSKEyeData FSK = new FSKEyeData();
                        // Finds the Power Transfer phase in the messages of the first run. Its
                        // index then anchors the backward search for the preceding Identification
                        // and Configuration phase.
                        var Inverval_Open_Neg_Iden_AYN = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase);
                        if (Inverval_Open_Neg_Iden_AYN != null)
                        {
                            var Inverval_BPP_Neg_ID_AYN = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Inverval_Open_Neg_Iden_AYN.index);
                            if (Inverval_BPP_Neg_ID_AYN != null)
                            {
                                // The stop time of the Configuration packet taken from that phase
                                // marks the start of the analysed window.
                                var idpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Inverval_BPP_Neg_ID_AYN, MsgType.Configuration, 1);
                                QISignalLane qisignal = new QISignalLane();
                                double frqdiff = 0, fop_stddev = 0, mod_stddev = 0;
                                // In Full_Run, the window from the Configuration packet's stop
                                // time to the start of the first Power Transfer message is cut
                                // from the data stream as FSK eye data. The other modes analyse
                                // the saved waveform file.
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Full_Run)
                                {
                                    DataStreamService objds = DataStreamService.getDatastreamerServiceObj(false);
                                    objds.FormatFSKEyeData(idpkt.dStopTime, Inverval_Open_Neg_Iden_AYN.qIMsgs.First().dStartTime, out FSK);
                                    // A null FSK result or one with no time periods means nothing
                                    // can be measured, so a single Aborted sub-result is added and
                                    // validation ends.
                                    if (FSK != null && FSK.Timeperiods.Count > 0)
                                    {
                                        qisignal.GetFrequencyModulationDepth(125, out frqdiff, out fop_stddev, out mod_stddev, ModuleHelperTPR.scopeModeOfRun, FSK);
                                    }
                                    else
                                    {
                                        QITestResult dummy = new QITestResult("Tester failed to calculate measurements", 0);
                                        dummy.UpdateTestResult(TestResult.Aborted);
                                        testObj.TestResultObject.AddTest(dummy, true);
                                        return bstatus;
                                    }
                                }
                                else
                                {
                                    // The waveform is read from file, and edge crossings are found
                                    // between its high and low levels over the whole buffer. The
                                    // same measurement then runs without FSK data.
                                    qisignal.ReadSignal(outloaction, 45);
                                    qisignal.UpdateEdgeCrossings(qisignal.m_Signal.HighValue, qisignal.m_Signal.LowValue, 0, qisignal.m_Signal.DataChunkBuffer.Length);
                                    qisignal.GetFrequencyModulationDepth(125, out frqdiff, out fop_stddev, out mod_stddev, ModuleHelperTPR.scopeModeOfRun);
                                }
                                // The cycle-length difference must lie in [249, 282] inclusive, so
                                // 249.0 and 282.0 pass while 282.1 fails. Each standard deviation
                                // must be at most 20.
                                if (frqdiff >= 249 && frqdiff <= 282)
                                    objResultant.UpdateTestResult(TestResult.PASS);
                                else
                                    objResultant.UpdateTestResult(TestResult.FAIL);
                                // "#0.0#" prints one or two decimals, so 265.456 shows as "265.46"
                                // and 250 as "250.0".
                                objResultant.UpdateTestDesc("Difference of the average cycle lengths is :" + frqdiff.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                if (fop_stddev <= 20)
                                    fop_std.UpdateTestResult(TestResult.PASS);
                                else
                                    fop_std.UpdateTestResult(TestResult.FAIL);
                                fop_std.UpdateTestDesc("standard deviation of f_op is :" + fop_stddev.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                if (mod_stddev <= 20)
                                    fmod_std.UpdateTestResult(TestResult.PASS);
                                else
                                    fmod_std.UpdateTestResult(TestResult.FAIL);
                                fmod_std.UpdateTestDesc("standard deviation of f_mod is :" + mod_stddev.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                // The sub-results are added in a fixed order: cycle difference,
                                // then f_op, then f_mod.
                                testObj.TestResultObject.AddTest(objResultant, true);
                                testObj.TestResultObject.AddTest(fop_std, true);
                                testObj.TestResultObject.AddTest(fmod_std, true);

                                // Full_Run fallback: the overall result is checked after the three
                                // sub-results were added. If it is not PASS, the results are
                                // cleared and the measurement is repeated on the raw coil voltage
                                // samples held in FSK.
                                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Full_Run)
                                {
                                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                    {
                                        testObj.TestResultObject.ResetTestResults();
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));
                                        if (qIvalidationhelpers.Count > 0)
                                        {
                                            // With no coil voltage samples there is nothing to
                                            // fall back on, so the case is aborted.
                                            if (FSK.CoilVoltage.Count > 0)
                                            {
                                                // Coil voltage values are cast to ushort and decoded
                                                // as 12-bit ADC readings, with 0 as the first
                                                // argument, into the sample list.
                                                var sample = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, FSK.CoilVoltage.ConvertAll(x => (ushort)x));
                                                // After this call, m_Signal is filled by hand: its
                                                // buffer, extremes, record length and sample rate
                                                // all come from the decoded samples.
                                                qisignal.ReadSignal();
                                                if (sample.Count > 0)
                                                {
                                                    qisignal.m_Signal.DataChunkBuffer = sample.ToArray();
                                                    qisignal.m_Signal.MaxValue = sample.Max();
                                                    qisignal.m_Signal.MinValue = sample.Min();
                                                    // High and low levels are set to the sample maximum
                                                    // and minimum, and these are what
                                                    // UpdateEdgeCrossings receives. For example, samples
                                                    // ranging from 100 to 900 pass 900 and 100.
                                                    qisignal.m_Signal.HighValue = sample.Max();
                                                    qisignal.m_Signal.LowValue = sample.Min();
                                                    qisignal.m_Signal.RecordLength = sample.Count();
                                                    // SampleRate is a fixed 240 / 1e9, that is 2.4e-7,
                                                    // rather than a value read from a file.
                                                    qisignal.m_Signal.SampleRate = 240 / 1000000000d;
                                                    qisignal.UpdateEdgeCrossings(qisignal.m_Signal.HighValue, qisignal.m_Signal.LowValue, 0, qisignal.m_Signal.DataChunkBuffer.Length);
                                                    // The analysed chunk spans the whole buffer, from
                                                    // index 0 to sample.Count.
                                                    qisignal.m_Signal.ChunkStartIndex = 0;
                                                    qisignal.m_Signal.ChunkEndIndex = sample.Count;
                                                }
                                                else
                                                {
                                                    QITestResult dummy = new QITestResult("Tester failed to calculate measurements", 0);
                                                    dummy.UpdateTestResult(TestResult.Aborted);
                                                    testObj.TestResultObject.AddTest(dummy, true);
                                                    return bstatus;
                                                }
                                            }
                                            else
                                            {
                                                QITestResult dummy = new QITestResult("Tester failed to calculate measurements", 0);
                                                dummy.UpdateTestResult(TestResult.Aborted);
                                                testObj.TestResultObject.AddTest(dummy, true);
                                                return bstatus;
                                            }

                                            // Recomputed with ModeOfRunningScope.Unable_To_Connect
                                            // and no FSK argument, on the signal just built rather
                                            // than in the current Full_Run mode. The same limits
                                            // then apply.
                                            qisignal.GetFrequencyModulationDepth(125, out frqdiff, out fop_stddev, out mod_stddev, ModeOfRunningScope.Unable_To_Connect);
                                            if (frqdiff >= 249 && frqdiff <= 282)
                                                objResultant.UpdateTestResult(TestResult.PASS);
                                            else
                                                objResultant.UpdateTestResult(TestResult.FAIL);
                                            objResultant.UpdateTestDesc("Difference of the average cycle lengths is :" + frqdiff.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                            if (fop_stddev <= 20)
                                                fop_std.UpdateTestResult(TestResult.PASS);
                                            else
                                                fop_std.UpdateTestResult(TestResult.FAIL);
                                            fop_std.UpdateTestDesc("standard deviation of f_op is :" + fop_stddev.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                            if (mod_stddev <= 20)
                                                fmod_std.UpdateTestResult(TestResult.PASS);
                                            else
                                                fmod_std.UpdateTestResult(TestResult.FAIL);
                                            fmod_std.UpdateTestDesc("standard deviation of f_mod is :" + mod_stddev.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                            // The same three objects, now updated, are added again
                                            // after the reset.
                                            testObj.TestResultObject.AddTest(objResultant, true);
                                            testObj.TestResultObject.AddTest(fop_std, true);
                                            testObj.TestResultObject.AddTest(fmod_std, true);
                                        }
                                        else
                                        {
                                            QITestResult dummy = new QITestResult("Tester failed to calculate measurements", 0);
                                            dummy.UpdateTestResult(TestResult.Aborted);
                                            testObj.TestResultObject.AddTest(dummy, true);
                                            return bstatus;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No Identification and Configuration phase precedes the Power
                                // Transfer phase, so the case is aborted.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                testObj.TestResultObject.UpdateTestDesc("Unable to enter Identification phase");
                            }
                        }
                        else
                        {
                            // No Power Transfer phase was found in the recorded messages, so the
                            // case is aborted.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase");
                        }
                    }
                    else
                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        // No capture file exists at outloaction, so the case is marked Aborted
                        // with a request to check the setup.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        testObj.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID and swallowed, for example an empty
                // qIvalidationhelpers list when element 0 is read. The method then returns false,
                // and the results stay as they were at the point of failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bstatus;
        }
        #endregion
        /// <summary>
        /// Builds the prompt that waitforvalidMsgs shows while waiting. It has one element watching
        /// for a Configuration message, with one text for when it has been received and one asking
        /// the user to adjust the coil while it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgElementColl = new List<StatusMessageElement>();
            StatusMessageElement objStatusMessage;

            objStatusMessage = new StatusMessageElement(MsgType.Configuration, false, 1);

            objStatusMessage.strReceivedExpData = "Tester Sent Configuration Message";
            objStatusMessage.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            StatusMsgElementColl.Add(objStatusMessage);

            StatusMessage statusMessages;
            // The element list and the count 1 are wrapped in a new StatusMessage, and a fresh
            // object is built on each call.
            statusMessages = new StatusMessage(StatusMsgElementColl, 1);
            return statusMessages;
        }
    }
}
