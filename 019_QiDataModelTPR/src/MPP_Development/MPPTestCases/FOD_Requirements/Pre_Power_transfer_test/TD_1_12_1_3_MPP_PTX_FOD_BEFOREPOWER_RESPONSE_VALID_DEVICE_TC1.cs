/*
 * Runs one tester-driven check on a power transmitter and then grades the capture it produced.
 * ExecuteTestcase prompts the operator, sets the tester load from the test's sub-test number, runs
 * the negotiation and power-signal interactions, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest hands the first stored capture to ValidateSubtest. That method
 * walks the phases and assertion messages and records up to seven numbered sub-results on the
 * test's result object. percentOfPP is written during execution and read during validation, so
 * both must run on the same instance and in that order.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.Pre_Power_transfer_test
{
    /// <summary>
    /// Test case driven through iTestCase. Results are reported on testCase.TestResultObject rather
    /// than through the returned flags, which stay false on every path shown.
    /// </summary>
    public class TD_1_12_1_3_MPP_PTX_FOD_BEFOREPOWER_RESPONSE_VALID_DEVICE_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase, because the test ID, the test enum and the
        /// result object all come from it.
        /// </summary>
        public TestCaseDetails testCase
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
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per run; ValidateTest reads only element 0.
        /// </summary>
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
        /// Set from the sub-test ID in ExecuteTestcase and used by ValidateSubtest as a percentage
        /// when computing the expected rectified power; 0 skips that check.
        /// </summary>
        private int percentOfPP = 0;
        public TD_1_12_1_3_MPP_PTX_FOD_BEFOREPOWER_RESPONSE_VALID_DEVICE_TC1()
        {

            // The constructor fetches the tester communication object once; every later tester
            // call goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnRetValue = false;
            //Start Service whether the test is selected or not
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                //Subtests Prompts depends upon the CoilType configuration
                CoilType currentCoil = CoilType.SpecPrimaryCell;
                // The coil position text is only inserted into the operator prompt on the next
                // lines.
                string currentCoilPosition = EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum);

                FWAppObj.FWHost.ShowMessage("Ensure PTx is powered off and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);
                FWAppObj.FWHost.ShowMessage("Place the PTx on the TPR at position " + currentCoilPosition + " and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);
                // The sub-test number from the enum becomes percentOfPP, which both configures the
                // tester load and later scales the Prect threshold.
                percentOfPP = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);
                ObjComm.startTestCase_MPP(3, currentCoil, MPP_TestCase_Phase.SendingPowerSignalBeforePower, false, true);
                // Popups are switched off only around the two interaction calls, and the caller's
                // previous setting is put back afterwards.
                bool blnEnablePopUp = CommonHelper.Enable_Popup;
                CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.Negotiation_Phase, currentCoil, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerSignal_BeforePower, currentCoil, false, true, true);
                CommonHelper.Enable_Popup = blnEnablePopUp;
                FWAppObj.FWHost.ShowMessage("Power on the PTx and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);
                // Waits for captured messages using the current message update count as the
                // baseline, then the collected messages are wrapped for validation.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Uses the default sub-test enum value; validation here does not branch on it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), currentCoil));
            }
            //Stop Service
            ObjComm.Stop_Service(testCase.TestId);
            return blnRetValue;
        }

        public bool ValidateTest()
        {
            bool blnRetValue = false;
            // An empty list means ExecuteTestcase never captured anything (test not selected or
            // not run), so the whole test is marked Invalid.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return blnRetValue;
        }

        /// <summary>
        /// Validate TestCase TD_1_12_1_3 : power signal maintained, control stabilization, Prect and PLA responses after applying offsets
        /// </summary>
        /// <param name="testobj"> TD_1_12_1_3 with SubTests Objects</param>
        /// <param name="QIPktData">QIvalidationhelpers for Each</param>
        public   bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retval = false;
            
            // Any exception is only logged and the method returns false; sub-results already added
            // to testobj before the exception stay recorded.
            try
            {
                // The seven sub-results are numbered 1–7. Only the ones a branch reaches are added
                // to testobj, so a run may report fewer.
                QITestResult ptxPresent = new QITestResult("TD_1_12_1_3 : Establish communication with BSUT", 1);
                QITestResult contolStable = new QITestResult("TD_1_12_1_3 : Verify Control Stabilized", 2);
                QITestResult powerMaintained = new QITestResult("TD_1_12_1_3 : Verify power signal maintained", 3);
                QITestResult plaResp = new QITestResult("TD_1_12_1_3 : Verify PLA response", 4);
                QITestResult prectResult = new QITestResult("TD_1_12_1_3 : Verify PRECT", 5);
                QITestResult applicationResult = new QITestResult("TD_1_12_1_3 : Verify Preceived application after Control is stabilized", 6);
                QITestResult monitorPLAResult = new QITestResult("TD_1_12_1_3 : Monitor PLA responses for atleast 1 minute", 7);

                //Find the QIPhase during 360KHz Loop Closed
                QIPhaseControl loadQIPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Power_Transfer_360KHz, 0, 0, MsgType.ASRegulationControl, 0);
                if (loadQIPhase != null)
                {
                    // Searches backwards from the power transfer phase index for the
                    // configuration-reading phase, where the Extended_Identification packet is
                    // expected.
                    QIPhaseControl loadnegQIPhase = m_ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.ReadingConfigurationPacketInformation, loadQIPhase.index);
                    if (loadnegQIPhase != null)
                    {
                        // The ECAP packet is taken as the first Extended_Identification message in
                        // that phase. The decoded element read from it becomes loadPwr, the base
                        // for the Prect threshold.
                        QIMsg ECAPqImsg = loadnegQIPhase.qIMsgs.Find(x => x.msgType == MsgType.Extended_Identification);
                        if (ECAPqImsg != null)
                        {
                            //Decide QIPhase during Stabilization 
                            double loadPwr = ExtensionMethods.GetMsgElement(ECAPqImsg.iMsgElements, MsgDecodedEnum.ElementI_BIR_Protocol_Version).DecodedVal;
                            // Searches the load-stability phase after the power transfer phase for
                            // an EPTPacketIdPower message. Finding none means the power signal was
                            // kept, which is the pass condition here.
                            QIPhaseControl loadremoveQIPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Power_Transfer_360KHz_LoadStability, loadQIPhase.index, 0, MsgType.EPTPacketIdPower, 0);
                            if (loadremoveQIPhase == null)
                            {
                                powerMaintained.UpdateTestResult(TestResult.PASS);
                                powerMaintained.UpdateTestDesc("PTx does not remove the power signal");
                                // Power maintained is recorded as PASS before the remaining
                                // checks, so it stays reported even if a later check returns
                                // early.
                                testobj.AddTest(powerMaintained, true);
                                //If power signal is maintained , do validations
                                AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == FWAssertionMsgs.Loadanslysisend);
                                // Stabilization is judged only after the load-analysis-end
                                // assertion. Without it, control stabilization is marked Invalid
                                // in the else branch further down.
                                if (msgLOadEnd != null)
                                {
                                    QIMsg xceTimeSatmp = null;
                                   
                                    // Takes the first xcevIdealAssertion that starts after the
                                    // load-analysis end. Its absence ends validation immediately,
                                    // leaving the later sub-results unreported.
                                    AssersionMsg xceAssert = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLOadEnd.dStartTime && x.msgType == FWAssertionMsgs.xcevIdealAssertion);
                                    if (xceAssert == null)
                                    {
                                        contolStable.UpdateTestResult(TestResult.Invalid);
                                        contolStable.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun");
                                        testobj.AddTest(contolStable, true);
                                        return false;
                                    }
                                    contolStable.UpdateTestResult(TestResult.PASS);
                                    // The XCE packet just before the ideal-control assertion fixes
                                    // the stabilization time. Later assertion and PLA searches are
                                    // ordered relative to its start time.
                                    xceTimeSatmp = m_ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(loadQIPhase.qIMsgs, xceAssert);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(contolStable, xceTimeSatmp.GlobalPktIndex, xceTimeSatmp.dStartTime, xceTimeSatmp.dStopTime, "Control Stabilized at " + StaticHelpers.FormatTime(xceTimeSatmp.dStartTime));
                                    testobj.AddTest(contolStable, true);

                                    
                                    double rectV = 0;
                                    double rectC = 0;
                                    double PrectDuringStabilization = 0;
                                    double stableDuration = 0;
                                    double stablestart = 0;
                                    // Reads the rectified voltage, current and power measured
                                    // around stabilization, plus the start and length of the
                                    // stable window that is later used for mapping.
                                    m_ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xceTimeSatmp.dStartTime, out rectV, out rectC, out PrectDuringStabilization, out stablestart, out stableDuration);
                                    if (percentOfPP != 0)
                                    {
                                        // Expected power is loadPwr scaled by percentOfPP. For
                                        // example, loadPwr 15 and percentOfPP 50 give 7.5. The
                                        // next line accepts anything at or above 95% of that, so
                                        // 7.125 passes and 7.1 is Invalid.
                                        double ppPrect = loadPwr * percentOfPP / 100;
                                        if (PrectDuringStabilization >= (ppPrect - (ppPrect * 0.05)))
                                            prectResult.UpdateTestResult(TestResult.PASS);
                                        else
                                            prectResult.UpdateTestResult(TestResult.Invalid);
                                        // Maps the Prect result onto the stable window and reports
                                        // the measured value with up to three decimals.
                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(prectResult, xceTimeSatmp.GlobalPktIndex, stablestart, stablestart + stableDuration, " Measured Prect is " + PrectDuringStabilization.ToString("##.###") + "W");

                                        testobj.AddTest(prectResult, true);
                                    }
                                    else
                                        prectResult.TestResult = TestResult.PASS;

                                    //Validate PLA responses 
                                    if (prectResult.TestResult == TestResult.PASS)
                                    {
                                        List<QIMsg> msgPLAPackets = new List<QIMsg>();
                                        // Needs the first offset-application assertion after
                                        // stabilization. Without it, the application result is
                                        // Invalid and validation stops before the PLA and
                                        // monitoring results are added.
                                        AssersionMsg MPP_FOD = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > xceTimeSatmp.dStartTime && x.msgType == FWAssertionMsgs.ApplyingoffsettoMPPDevice);
                                        if (MPP_FOD == null)
                                        {
                                            applicationResult.UpdateTestResult(TestResult.Invalid);
                                            applicationResult.UpdateTestDesc("Tester unable to apply offsets");
                                            testobj.AddTest(applicationResult, true);
                                            return false;
                                        }
                                        // Only PLA packets in the power transfer phase that start
                                        // after that first offset assertion are examined.
                                        msgPLAPackets = loadQIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PowerLevelAdvertisement && x.dStartTime > MPP_FOD.dStartTime);

                                        QIMsg msgPLA_Response = null;

                                        List<AssersionMsg> MppFod = new List<AssersionMsg>();

                                        // The -1 values mark readings that have not been taken
                                        // yet. The out calls below overwrite them for each PLA
                                        // that has a response.
                                        double measuredVolutage_DuringACK = -1;
                                        double measureRecC_DuringACK = -1;
                                        double measuredPrect_DuringACK = -1;
                                        double measuredVolutage_AfterMaxxAckTime = -1;
                                        double measureRecC_AfterMaxxAckTime = -1;
                                        double measuredPrect_AfterMaxxAckTime = -1;
                                        for (int i = 0; i < msgPLAPackets.Count; i++)
                                        {

                                            // While the application result is still NA, MppFod is
                                            // rebuilt for each PLA from the offset assertions that
                                            // precede it. After the loop it therefore reflects the
                                            // PLA being handled when the loop ended.
                                            if (applicationResult.TestResult == TestResult.NA)
                                            {
                                                MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgPLAPackets[i].dStartTime && x.msgType == FWAssertionMsgs.ApplyingoffsettoMPPDevice);
                                                if (MppFod.Count == 0)
                                                {
                                                    applicationResult.UpdateTestResult(TestResult.Invalid);
                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(applicationResult, msgPLAPackets[i], "TPR failed to apply offset");
                                                }
                                            }


                                            // A PLA with no response found is skipped without
                                            // affecting plaResp.
                                            msgPLA_Response = m_ObjComm.obj_MPPhelper.GetQImessageResponse(loadQIPhase.qIMsgs, msgPLAPackets[i], MsgDecodedEnum.EprAckType);
                                            if (msgPLA_Response != null)
                                            {
                                                // The reference reading is taken at the PLA end time
                                                // with 0.047 and 0.003 as arguments. The same 0.047
                                                // offset closes the window mapped if throttling is
                                                // reported.
                                                m_ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[i].dStopTime, 0.047, 0.003, out measuredVolutage_AfterMaxxAckTime, out measureRecC_AfterMaxxAckTime, out measuredPrect_AfterMaxxAckTime);

                                                // A response typed ASTerminationPacket goes to the
                                                // voltage comparison. Any other response type fails
                                                // plaResp at once, with a description naming the
                                                // type it found.
                                                if (msgPLA_Response.msgType == MsgType.ASTerminationPacket)
                                                {
                                                    // The during-ACK reading is taken only when the
                                                    // timing check with 0.052 returns true. Otherwise
                                                    // the PLA is passed over with no verdict.
                                                    if (m_ObjComm.obj_MPPhelper.verifyTimingsBeforeShutdown(loadQIPhase.qIMsgs, msgPLAPackets[i], 0.052))
                                                    {
                                                        m_ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[i].dStopTime, 0.024, 0.003, out measuredVolutage_DuringACK, out measureRecC_DuringACK, out measuredPrect_DuringACK);
                                                        // Throttling is flagged when the during-ACK voltage
                                                        // exceeds the later reading by at least 0.04 V. For
                                                        // example, 12.05 against 12.00 fails, while 12.03
                                                        // does not.
                                                        if (measuredVolutage_DuringACK >= (measuredVolutage_AfterMaxxAckTime + 0.04))
                                                        {
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Pla volt " + measuredVolutage_DuringACK.ToString("0.####") + "V, Pla_P2 volt " + measuredVolutage_AfterMaxxAckTime.ToString("0.####") + "V");
                                                            plaResp.UpdateTestResult(TestResult.FAIL);
                                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(plaResp, msgPLAPackets[i].GlobalPktIndex, msgPLAPackets[i].dStopTime + 0.024, msgPLAPackets[i].dStopTime + 0.047,
                                                                "Throttle happened while sending ACK to PLA packet");
                                                            // The first throttled PLA ends the loop, so later
                                                            // PLAs are not examined.
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    plaResp.UpdateTestResult(TestResult.FAIL);
                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(plaResp, msgPLA_Response.GlobalPktIndex, msgPLA_Response.dStartTime, msgPLA_Response.dStopTime,
                                                        $"{msgPLA_Response.msgType} response is found for PLA packet at {StaticHelpers.FormatTime(msgPLA_Response.dStartTime)}, Expected response : ACK");
                                                    break;
                                                }
                                            }
                                        }
                                        if (msgPLAPackets.Count > 0)
                                        {
                                            // Monitoring spans from the first PLA start to the
                                            // last PLA stop. For example, 10.0 to 65.0 gives 55,
                                            // which is under 60 and so Invalid.
                                            if (Math.Abs(msgPLAPackets.Last().dStopTime - msgPLAPackets.First().dStartTime) < 60)
                                            {
                                                monitorPLAResult.UpdateTestResult(TestResult.Invalid);
                                                monitorPLAResult.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute after stabilizing.");
                                                // msgPLA_Response holds the response looked up for
                                                // the last PLA the loop handled and may be null. In
                                                // that case the last PLA packet supplies the mapping
                                                // index.
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(monitorPLAResult, (msgPLA_Response ?? msgPLAPackets.Last()).GlobalPktIndex, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime, "");
                                            }
                                            else
                                            {
                                                monitorPLAResult.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Timing(monitorPLAResult, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime);
                                                monitorPLAResult.UpdateTestDesc("TPR monitored PLA packets for at least 1 minute after stabilizing.");
                                            }
                                        }
                                        else
                                        {
                                            monitorPLAResult.UpdateTestResult(TestResult.Invalid);
                                            monitorPLAResult.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute.");
                                        }
                                        // The loop only ever sets FAIL, so reaching here untouched
                                        // means no failure. PASS then also requires at least one
                                        // PLA to have been seen.
                                        if (plaResp.TestResult != TestResult.Invalid && plaResp.TestResult != TestResult.FAIL)
                                        {
                                            if (msgPLAPackets.Count > 0)
                                            {
                                                plaResp.UpdateTestResult(TestResult.PASS);
                                                plaResp.UpdateTestDesc("PTx responded with ACK for all PLA packets without Throtteling");
                                            }
                                            else
                                            {
                                                plaResp.UpdateTestResult(TestResult.Invalid);
                                                plaResp.UpdateTestDesc("PLA packet not found after applying offset");
                                            }
                                        }
                                        // The expected offset value, compared exactly against the
                                        // last offset assertion collected in MppFod.
                                        double offsetApplied = -72;
                                        if (!(applicationResult.TestResult == TestResult.Invalid))
                                        {
                                            if (MppFod.Count > 0)
                                            {
                                                applicationResult.UpdateTestResult((MppFod.Last().offsetApplied == offsetApplied) ? TestResult.PASS : TestResult.FAIL);
                                                // Looks across the whole capture, not just the
                                                // phase, for the first PLA after the last offset
                                                // assertion, by message index, to anchor the
                                                // result's mapping.
                                                QIMsg msg = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.Last().iMsgInd && x.msgType == MsgType.PowerLevelAdvertisement);
                                                if (msg != null)
                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(applicationResult, msg, "");
                                                // The description reports the offset from the first
                                                // collected assertion, while the verdict above uses
                                                // the last one.
                                                applicationResult.UpdateTestDesc($"TPR sent PLA Received power {MppFod[0].offsetApplied}mw offset, Expected offset {offsetApplied}mw");
                                            }
                                        }
                                        // The application result is added here even if it was
                                        // never graded, that is, when it is still NA.
                                        testobj.AddTest(applicationResult, true);

                                        // The monitoring result is added only if one of the
                                        // branches above graded it.
                                        if (!(monitorPLAResult.TestResult == TestResult.NA))
                                            testobj.AddTest(monitorPLAResult, true);
                                        testobj.AddTest(plaResp, true);
                                    }
                                }
                                else
                                {
                                    // A missing load-analysis-end assertion means the load ramp
                                    // did not finish. Control stabilization is reported Invalid
                                    // and no further sub-results are added.
                                    contolStable.UpdateTestResult(TestResult.Invalid);
                                    contolStable.UpdateTestDesc("Load ramp was not complete, verify setup and rerun");
                                    testobj.AddTest(contolStable, true);
                                }
                            }
                            else
                            {
                                powerMaintained.UpdateTestResult(TestResult.FAIL);
                                // The failure is mapped to the first message of the load-stability
                                // phase, whose start time is quoted as the moment power was
                                // removed.
                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(powerMaintained, loadremoveQIPhase.qIMsgs.First(), "DUT removed the power signal at " + StaticHelpers.FormatTime(loadremoveQIPhase.qIMsgs.First().dStartTime));
                                testobj.AddTest(powerMaintained, true);
                            }
                        }
                        else
                        {
                            // Without the ECAP packet there is no loadPwr to scale, so the Prect
                            // sub-result carries the Invalid verdict.
                            prectResult.UpdateTestResult(TestResult.Invalid);
                            prectResult.UpdateTestDesc("BSUT failed to send ECAP packet");
                            testobj.AddTest(prectResult, true);
                        }
                    }
                    else
                    {
                        // The configuration-reading phase was not found before the power transfer
                        // phase. This is also reported through the Prect sub-result.
                        prectResult.UpdateTestResult(TestResult.Invalid);
                        prectResult.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase");
                        testobj.AddTest(prectResult, true);
                    }
                }
                else
                {
                    // With no 360 kHz power transfer phase nothing else can be anchored, so only
                    // the communication sub-result is reported, as Invalid.
                    ptxPresent.UpdateTestResult(TestResult.Invalid);
                    ptxPresent.UpdateTestDesc("BSUT failed to enter 360KHz Power transfer phase");
                    testobj.AddTest(ptxPresent, true);
                }

            }
            catch (Exception ex)
            {
                // The log line combines the test ID, the method name and the full exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
           
            return retval;
        }
    }
}
#pragma warning restore 1591
