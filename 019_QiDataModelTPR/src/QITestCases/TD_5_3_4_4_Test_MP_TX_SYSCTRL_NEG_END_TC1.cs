/*
 * Runs a ten-capture FSK measurement series against an MPP-profile BSUT and grades each recorded
 * coil-voltage waveform against cycle-length and deviation limits. ExecuteTestcase selects a
 * reference coil and starts the service. It then calls ExecuteTestCaseManually in local or DMA3
 * mode, or ExecuteTestCase with a live scope, once per packet: one specific request, five
 * ASK-series requests and four FSK-series packets. Each call stores its waveform path in
 * Waveformlocation under the shared counter icount, and one QIvalidationhelper holding the
 * collected messages is added at the end. ValidateTest, which must run after ExecuteTestcase,
 * passes that helper to ValidateSubtest1; it grades keys 0-5 through ValidateTestcaseNego and keys
 * 6-9 through ValidateTestcaseRPP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using TelroTra;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase/testObj without a null check, so
    /// the host must assign testCase before calling either.
    /// </summary>
    public class TD_5_3_4_4_Test_MP_TX_SYSCTRL_NEG_END_TC1 : iTestCase
    {
        /// <summary>
        /// Set in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject; it carries the
        /// tester API, scope handle and message stream that every capture step uses.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Gets one entry per completed capture series; ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Maps capture index to waveform file path; ValidateSubtest1 expects keys 0 through 9, one
        /// per packet, in the order ExecuteTestcase requests them.
        /// </summary>
        private Dictionary<int, string> Waveformlocation = null;
        /// <summary>
        /// Holds the most recent save path, written either by scope.SaveSignal's out argument or
        /// built by hand, and then copied into Waveformlocation.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Running capture index: reset to 0 before each series and incremented after each capture,
        /// so it serves as both the dictionary key and the file-name suffix.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Base of the waveform file names; for example, capture 3 is saved as
        /// "&lt;shortTestID&gt;_3".
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_5_3_4_4_Test_MP_TX_SYSCTRL_NEG_END_TC1);

        /// <summary>
        /// Channel set passed to DMAEnableConfig before every capture except the first; it covers
        /// both coil-current and both coil-voltage channels.
        /// </summary>
        public Dictionary<MeasurementChannels, int> Channels = new Dictionary<MeasurementChannels, int>() {
            { MeasurementChannels.CoilCurrent1, 223 },
            { MeasurementChannels.CoilCurrent2, 223},
            { MeasurementChannels.CoilVoltage1, 979 },
            { MeasurementChannels.CoilVoltage2, 979 }
        };
        /// <summary>
        /// Creates empty collections and starts the counter at 0, so the first capture gets key 0.
        /// </summary>
        public TD_5_3_4_4_Test_MP_TX_SYSCTRL_NEG_END_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            Waveformlocation = new Dictionary<int, string>();
            icount = 0;
        }
        /// <summary>
        /// Based on Coil for 15Watt and 5Watt coils, tester will send Specific request packet successfully to BSUT, and capture 
        /// and display (independently) calculated FSK parameters based on FSK packet received from BSUT.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Every branch returns this flag as false; pass, fail and skip outcomes are reported
            // through testObj.TestResultObject.
            bool bResult = false;
            // Captures run only for the MPP profile. Any other profile is marked PASS as not
            // applicable, and ValidateTest keeps that PASS because no helper was added.
            if (QIHelper._dutProfile == DutProfile.MPP)
            {
                CoilType _CoilType = CoilType.RefCoil15W;
                // Example: a potentialPower of 5 selects RefCoil5W and 15 keeps RefCoil15W; the
                // boundary value 6 still selects the 5 W coil.
                if ((int)CommonHelper.potentialPower <= 6)
                    _CoilType = CoilType.RefCoil5W;

                // The coil is selected once for the whole series, and every capture below reuses
                // _CoilType.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_CoilType, true, true);

                // If the test case is not selected, nothing runs and the result is left untouched.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Local and DMA3 modes need no scope connection, because the waveform is
                    // either saved by the operator or taken from the DMA3 log; these modes
                    // therefore use the manual path.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Localmode || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA3Capture_SaveasWFM)
                    {
                        //Run the test flow Initiate configuration
                        ObjComm.Start_Service(testObj.TestId, null, false, 223);
                        // Must be 0 here so the ten captures land on keys 0-9, which
                        // ValidateSubtest1 reads by position.
                        icount = 0;

                        // Key 0 is the specific-request capture, graded later under the FOD_Status
                        // label.
                        ExecuteTestCaseManually(_CoilType, MsgType.Specific_Request, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 0);

                        // Keys 1-5 are the ASK-series requests, graded in order as
                        // Guaranteed_Power, Maximum_Power, Received_Power_Packet, FSK_Parameters
                        // and End_Negotiation.
                        ExecuteTestCaseManually(_CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Algorithm, 0);
                        ExecuteTestCaseManually(_CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.FourPPPreambleDelay, 0);
                        ExecuteTestCaseManually(_CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.FSKPulse, 0);
                        ExecuteTestCaseManually(_CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.BitrateLDO, 0);
                        ExecuteTestCaseManually(_CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.FSK_Parameters, 0);

                        // Keys 6-9 are the FSK-series captures with packet counts 1 to 4, graded
                        // with the received-power limits.
                        ExecuteTestCaseManually(_CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 1);
                        ExecuteTestCaseManually(_CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 2);
                        ExecuteTestCaseManually(_CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 3);
                        ExecuteTestCaseManually(_CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 4);

                        // Wraps the messages gathered over the whole series with the subtest id
                        // and coil type; ValidateTest later reads this entry.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Control_Error_MP_TX_SYSCTRL_END, _CoilType));

                        // Ends the service only after all ten captures.
                        ObjComm.Stop_Service(testObj.TestId, null);
                    }
                    else
                    {
                        // Live-scope mode needs a connected scope. Without one, the operator is
                        // told to check the setup and no helper is added, so ValidateTest later
                        // reports Error unless the overall result is already PASS.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            // One single-shot run and wait happen before the service starts; each
                            // capture below arms the scope again itself.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();

                            //Run the test flow Initiate configuration
                            ObjComm.Start_Service(testObj.TestId, null, false, 223);
                            icount = 0;

                            // Same ten-packet order and key layout as the manual series, but each
                            // capture here is armed and saved through the scope.
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.Specific_Request, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 0);

                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Algorithm, 0);
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.FourPPPreambleDelay, 0);
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.FSKPulse, 0);
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.BitrateLDO, 0);
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.ASK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.FSK_Parameters, 0);

                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 1);
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 2);
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 3);
                            ExecuteTestCase(ObjComm.ScopeObj, _CoilType, MsgType.FSK_SERIES, GeneralRequest.BistDataRcvPwrMax, SpecificRequest.Fulldata, 4);
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Control_Error_MP_TX_SYSCTRL_END, _CoilType));

                            ObjComm.Stop_Service(testObj.TestId, null);
                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                    }
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }

            return bResult;
        }
        /// <summary>
        /// Performs one scope capture: arms the scope, sets the packet trigger, guides the operator
        /// through the FOD and FSK ping steps, waits for the expected messages, saves channel 1 and
        /// records the path under icount.
        /// </summary>
        public void ExecuteTestCase(ScopeControl scope, CoilType coilType, MsgType msgType, GeneralRequest generalRequest, SpecificRequest specificRequest, int ipacketcount)
        {
            // Records the current message-list length as iFWmsupdateCount, which is passed to
            // waitforvalidMsgs below as this capture's starting count.
            ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;

            // The scope is armed before the trigger is configured and before the test is started.
            scope.RunSingle();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, msgType, false, generalRequest, specificRequest, ipacketcount);
            // DMA setup is skipped for the first capture (icount 0) and applied to every later
            // one.
            if(icount>0)
              ObjComm.objTester.ObjTesterAPI.DMAEnableConfig(Channels, 1, 60, 3000, false);

            ObjComm.StartTestCase(19, 1, coilType, true, true, true);
            // The operator first loads the FOD ping with the interop coil, then removes it and
            // applies FSK pings with the selected coil; these two prompts must stay in this order.
            ObjComm.Pol_UserInteractions(TestAction.LoadFODPing, CoilType.InterOp_Coil, true, true);

            ObjComm.Pol_UserInteractions(TestAction.RemoveFODPing_ApplyFSKPings, coilType, true);

            // Waits, bounded by the 5-minute delay, for the Identification and ASK_SERIES elements
            // built by AddStatusMsgs.
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

            // The skip flag marks the whole test case SKIPPED, but the capture continues and is
            // still recorded; ValidateTest later turns SKIPPED into Recommended_Skip.
            if (CommonHelper.IsSkip_testCase)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
            }

            // Blocks until the operator confirms the scope has acquired the signal, so the save
            // below works on a finished acquisition.
            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

            // Saves channel "1" under, for example, "<shortTestID>_2" when icount is 2. If the
            // save fails, the operator copies the file by hand and the path is taken to be
            // DirSignalPath + "<shortTestID>_2.wfm" without checking.
            if (!scope.SaveSignal("1", string.Format("{0}_{1}", shortTestID, icount), out outloaction))
            {
                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + string.Format(" as {0}_{1}.wfm \n once copied click Ok", shortTestID, icount), null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + string.Format("_{0}", icount) + ".wfm";
            }

            // Waits after saving, before the next capture arms the scope again.
            scope.Wait();

            // Whichever request is being captured, the path is stored under the current icount.
            if (generalRequest == GeneralRequest.BistDataRcvPwrMax)
                Waveformlocation.Add(icount, outloaction);
            else if (specificRequest == SpecificRequest.Fulldata)
                Waveformlocation.Add(icount, outloaction);
            else
                Waveformlocation.Add(icount, outloaction);

            // Advances the counter so the next capture gets the next key and file suffix.
            icount++;
        }
        /// <summary>
        /// Follows the same step order as ExecuteTestCase but never drives the scope; the waveform
        /// comes from the DMA3 log or from a file the operator copies.
        /// </summary>
        public void ExecuteTestCaseManually(CoilType coilType, MsgType msgType, GeneralRequest generalRequest, SpecificRequest specificRequest, int ipacketcount)
        {
            // Same baseline as in ExecuteTestCase: the message count before this capture is handed
            // to waitforvalidMsgs.
            ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, msgType, false, generalRequest, specificRequest, ipacketcount);
            // As with the scope path, DMA setup applies only from the second capture onward.
            if (icount > 0)
                ObjComm.objTester.ObjTesterAPI.DMAEnableConfig(Channels, 1, 60, 3000, false);

            ObjComm.StartTestCase(19, 1, coilType, true, true, true);
            ObjComm.Pol_UserInteractions(TestAction.LoadFODPing, CoilType.InterOp_Coil, true, true);

            ObjComm.Pol_UserInteractions(TestAction.RemoveFODPing_ApplyFSKPings, coilType, true);

            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

            if (CommonHelper.IsSkip_testCase)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
            }

            // In DMA3 mode the path is "<DMA3Filename>_DMA3.log" under DirSignalPath. Validation
            // only checks that this file exists and then reads the samples from the data streamer.
            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA3Capture_SaveasWFM)
                outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log"; 
            else
            {
                // In local mode the operator saves the waveform by hand, and the path is assumed
                // rather than checked; a missing file shows up later in validation.
                FWAppObj.FWHost.ShowMessage("Save CV + connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + string.Format(" as {0}_{1}.wfm \n once copied click Ok", shortTestID, icount), "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + string.Format("_{0}", icount) + ".wfm";
            }

            if (generalRequest == GeneralRequest.BistDataRcvPwrMax)
                Waveformlocation.Add(icount, outloaction);
            else if (specificRequest == SpecificRequest.Fulldata)
                Waveformlocation.Add(icount, outloaction);
            else
                Waveformlocation.Add(icount, outloaction);

            // Moves to the next key, so after ten calls Waveformlocation holds keys 0 to 9.
            icount++;
        }
        /// <summary>
        /// Exceptions are logged and not rethrown, so a failure partway through leaves in place
        /// whatever sub-results were already attached.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            try
            {
                // An empty list means no series completed, for example because the scope was not
                // connected. In that case a result other than PASS becomes Error, while the
                // not-applicable PASS is kept.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult TestResults = testCase.TestResultObject;
                    // A SKIPPED run is mapped to Recommended_Skip, and no waveform is graded.
                    if (TestResults.TestResult == TestResult.SKIPPED)
                        TestResults.TestResult = TestResult.Recommended_Skip;
                    else
                        ValidateSubtest1(TestResults, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + exp);
            }
            return bResult;
        }

		/// <summary>
		/// Builds ten numbered sub-results, grades each one against its recorded waveform, and
		/// attaches all ten to the parent result in order 1 to 10.
		/// </summary>
		public bool ValidateSubtest1(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;

            var test1 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for FOD_Status", 1);
            var test2 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for SRQ:Guaranteed_Power", 2);
            var test3 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for SRQ:Maximum_Power", 3);
            var test4 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for SRQ:Received_Power_Packet", 4);
            var test5 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for SRQ:FSK_Parameters", 5);
            var test6 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for SRQ:End_Negotiation", 6);

            var test7 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for Received Power packet :1", 7);
            var test8 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for Received Power packet :2", 8);
            var test9 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for Received Power packet :3", 9);
            var test10 = new QiDataResultsModel.QITestResult("TD_5_3_4_4 : FSK modulation depth for Received Power packet :4", 10);

            // Grading needs at least one message and ten recorded paths. With fewer, only test1 is
            // set to Error, and the other nine are attached without a result set here.
            if (qIvalidationhelper.qIMsgs.Count > 0 && Waveformlocation.Count >= 10)
            {
                // Keys 0-5 hold the request captures and are checked against the negotiation
                // limits.
                ValidateTestcaseNego(test1, Waveformlocation[0]);
                ValidateTestcaseNego(test2, Waveformlocation[1]);
                ValidateTestcaseNego(test3, Waveformlocation[2]);
                ValidateTestcaseNego(test4, Waveformlocation[3]);
                ValidateTestcaseNego(test5, Waveformlocation[4]);
                ValidateTestcaseNego(test6, Waveformlocation[5]);

                // Keys 6-9 hold the four FSK-series captures and are checked against the
                // received-power limits.
                ValidateTestcaseRPP(test7, Waveformlocation[6]);
                ValidateTestcaseRPP(test8, Waveformlocation[7]);
                ValidateTestcaseRPP(test9, Waveformlocation[8]);
                ValidateTestcaseRPP(test10, Waveformlocation[9]);

            }
            else
            {
                test1.UpdateTestResult(TestResult.Error);
                test1.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
            }
            // All ten sub-results are attached whether or not they were graded.
            testObj.TestResultObject.AddTest(test1, true);
            testObj.TestResultObject.AddTest(test2, true);
            testObj.TestResultObject.AddTest(test3, true);
            testObj.TestResultObject.AddTest(test4, true);
            testObj.TestResultObject.AddTest(test5, true);
            testObj.TestResultObject.AddTest(test6, true);
            testObj.TestResultObject.AddTest(test7, true);
            testObj.TestResultObject.AddTest(test8, true);
            testObj.TestResultObject.AddTest(test9, true);
            testObj.TestResultObject.AddTest(test10, true);

            return bResult;
        }

        /// <summary>
        /// Parsing captured signal and calculating T1 to T1, T1 to T2 frequencies and calculating Difference of delta to avg, Ensure range.
        /// </summary>
        public void ValidateTestcaseNego(QiDataResultsModel.QITestResult itest, string Filelocation)
        {
            // A missing file becomes Error only when the overall result is not PASS; otherwise
            // itest stays as created. In DMA3 mode the file must still exist even though the
            // samples come from the streamer.
            if (System.IO.File.Exists(Filelocation))
            {
                QISignalLane qISignalLane = new QISignalLane();
                double dValue, dOp = 0, dModValue;

                // DMA3 mode ignores the file contents: the coil voltage of the first FSK eye
                // record is cast to ushort and decoded into doubles.
                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA3Capture_SaveasWFM)
                {
                    var fskdata = DataStreamService.getDatastreamerServiceObj().FormatFSKEyeData("");

                    List<double> lstTemp = new List<double>();
                    if (fskdata?.Count > 0)
                        lstTemp = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskdata.First().CoilVoltage.ConvertAll(x => (ushort)x));

                    // The no-argument ReadSignal is called before m_Signal is filled from the
                    // decoded samples.
                    qISignalLane.ReadSignal();
                    if (lstTemp.Count > 0)
                    {
                        qISignalLane.m_Signal.DataChunkBuffer = lstTemp.ToArray();
                        qISignalLane.m_Signal.MaxValue = lstTemp.Max();
                        qISignalLane.m_Signal.MinValue = lstTemp.Min();
                        qISignalLane.m_Signal.RecordLength = lstTemp.Count();
                        // The decoded samples use a fixed 240E-9 sample rate.
                        qISignalLane.m_Signal.SampleRate = 240E-9;
                        qISignalLane.m_Signal.ChunkEndIndex = lstTemp.Count();
                        qISignalLane.m_Signal.ChunkStartIndex = 0;

                        // Edge crossings use the sample maximum and minimum as levels across the
                        // whole buffer; the chunk bounds are then set again to span every sample.
                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue,
                       0, qISignalLane.m_Signal.DataChunkBuffer.Length);

                        qISignalLane.m_Signal.ChunkStartIndex = 0;
                        qISignalLane.m_Signal.ChunkEndIndex = lstTemp.Count;
                    }
                    else
                    {
                        // With no decoded samples, a separate Error result is added to the parent
                        // and the method returns, so itest is never graded.
                        var invalidData = new QITestResult("Tester failed to calculate measurements");
                        invalidData.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.AddTest(invalidData, true);

                        return;
                    }
                }
                else
                {
                    // Scope or manual files are read with 45 as the second argument, and the
                    // signal's high and low values serve as crossing levels.
                    qISignalLane.ReadSignal(Filelocation, 45);

                    qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue,
                   0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                }

                dValue = 0;
                dOp = 0;
                dModValue = 0;

                // Called with -15 here and with 125 in ValidateTestcaseRPP. dValue is reported as
                // the difference of average cycle lengths, and dOp and dModValue as standard
                // deviations, all in ns.
                qISignalLane.GetFrequencyModulationDepth(-15, out dValue, out dModValue, out dOp, ModuleHelperTPR.scopeModeOfRun);

                // The returned difference is negated before the check. For example, 45.0 becomes
                // -45.0, which lies inside [-63.25, -30.25] and passes, while 20.0 becomes -20.0
                // and fails.
                dValue = -dValue;

                if (dValue >= -63.25 && dValue <= -30.25)
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);

                itest.UpdateTestDesc("Difference of the average cycle lengths is :" + dValue.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");


                // Each of the three checks updates itest and appends a description line. For
                // example, a dOp of 6.5 passes the 8 ns bound and 9.1 fails.
                if (dOp <= 8)
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);

                itest.UpdateTestDesc("standard deviation of f_op is :" + dOp.ToString("#0.0#") + "ns Limit :[<=8ns]");

                // dModValue uses the same 8 ns bound as dOp.
                if (dModValue <= 8)
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);

                itest.UpdateTestDesc("standard deviation of f_mod is :" + dModValue.ToString("#0.0#") + "ns Limit :[<=8ns]");
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                itest.UpdateTestResult(TestResult.Error);
                itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
            }

        }

        /// <summary>
        /// Parsing captured signal and calculating T1 to T1, T1 to T2 frequencies and calculating Difference of delta to avg, Ensure range.
        /// </summary>
        public void ValidateTestcaseRPP(QiDataResultsModel.QITestResult itest, string Filelocation)
        {
            // File and mode handling are the same as in ValidateTestcaseNego; only the argument
            // passed to GetFrequencyModulationDepth and the limits differ.
            if (System.IO.File.Exists(Filelocation))
            {
                QISignalLane qISignalLane = new QISignalLane();
                double dValue, dOp = 0, dModValue;

                if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.DMA3Capture_SaveasWFM)
                {
                    var fskdata = DataStreamService.getDatastreamerServiceObj().FormatFSKEyeData("");

                    List<double> lstTemp = new List<double>();
                    if (fskdata?.Count > 0)
                        lstTemp = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, fskdata.First().CoilVoltage.ConvertAll(x => (ushort)x));

                    qISignalLane.ReadSignal();
                    if (lstTemp.Count > 0)
                    {
                        qISignalLane.m_Signal.DataChunkBuffer = lstTemp.ToArray();
                        qISignalLane.m_Signal.MaxValue = lstTemp.Max();
                        qISignalLane.m_Signal.MinValue = lstTemp.Min();
                        qISignalLane.m_Signal.RecordLength = lstTemp.Count();
                        qISignalLane.m_Signal.SampleRate = 240E-9;
                        qISignalLane.m_Signal.ChunkEndIndex = lstTemp.Count();
                        qISignalLane.m_Signal.ChunkStartIndex = 0;

                        qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue,
                       0, qISignalLane.m_Signal.DataChunkBuffer.Length);

                        qISignalLane.m_Signal.ChunkStartIndex = 0;
                        qISignalLane.m_Signal.ChunkEndIndex = lstTemp.Count;
                    }
                    else
                    {
                        var invalidData = new QITestResult("Tester failed to calculate measurements");
                        invalidData.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.AddTest(invalidData, true);

                        return;
                    }
                }
                else
                {
                    qISignalLane.ReadSignal(Filelocation, 45);

                    qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.HighValue, qISignalLane.m_Signal.LowValue,
                   0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                }

                dValue = 0;
                dOp = 0;
                dModValue = 0;

                // 125 is passed here, and dValue is used as returned, without negation.
                qISignalLane.GetFrequencyModulationDepth(125, out dValue, out dModValue, out dOp, ModuleHelperTPR.scopeModeOfRun);

                // Window of 249 to 282 ns; for example, 260.0 passes and 245.0 fails.
                if (dValue >= (200 + 49) && dValue <= (200 + 82))
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);

                itest.UpdateTestDesc("Difference of the average cycle lengths is :" + dValue.ToString("#0.0#") + "ns, Limit: [249.0 ns ≤ 𝑇1 − 𝑇2 ≤ 282.0 ns]");


                // Both deviation checks here allow up to 20 ns, compared with 8 ns for the
                // negotiation captures.
                if (dOp <= 20)
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);

                itest.UpdateTestDesc("standard deviation of f_op is :" + dOp.ToString("#0.0#") + "ns Limit :[<=20ns]");

                if (dModValue <= 20)
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);

                itest.UpdateTestDesc("standard deviation of f_mod is :" + dModValue.ToString("#0.0#") + "ns Limit :[<=20ns]");
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                itest.UpdateTestResult(TestResult.Error);
                itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
            }

        }

        /// <summary>
        /// Builds the two elements waitforvalidMsgs watches for, Identification and then
        /// ASK_SERIES, each with one text shown once received and another shown while still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();

            var TestMessageElement = new StatusMessageElement(MsgType.Identification, false, 1);
            TestMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            TestMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lst.Add(TestMessageElement);

            TestMessageElement = new StatusMessageElement(MsgType.ASK_SERIES, true, 2);
            TestMessageElement.strReceivedExpData = "Tester sent Specific Request data packet";
            TestMessageElement.strNotreceivedExpData = "Tester yet to send Specific Request data packet, please adjust the coil!";
            lst.Add(TestMessageElement);

            return new StatusMessage(lst);
        }

    }
}
