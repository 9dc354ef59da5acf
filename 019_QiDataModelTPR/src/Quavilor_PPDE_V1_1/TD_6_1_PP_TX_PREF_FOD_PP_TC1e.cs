/*
 * Runs a load-ramp check against a base station under test: it prompts the operator to remove and
 * replace a coil, ramps a tester load toward 1000 mA while capturing voltage, current and coil
 * channels, and judges from the captured assertion messages whether and at what load the station
 * removed its power signal. ExecuteTestcase drives one RunFOD pass, which calls RunFODtestCase,
 * and then stores the captured messages in qIvalidationhelpers. ValidateTest must run afterwards,
 * because it reads the first stored entry and passes it to ValidateTest1. ValidateTest1 checks a
 * packet sequence: 5 V regulation, a 100 mA load, at least 10 control error packets before
 * Request_PP_TX, at least 40 before PP_SET, and then 10 V regulation. The field icount is shared
 * between capture and validation to build the capture name, so its value must not change between
 * the two.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// Implements iTestCase; callers set testCase before ExecuteTestcase or ValidateTest, because
    /// both dereference it directly.
    /// </summary>
    public class TD_6_1_PP_TX_PREF_FOD_PP_TC1e : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per run. ValidateTest only reads index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Incremented on every RunFODtestCase call and appended to TestId to name the capture.
        /// ValidateTest later uses the same value to rename that capture, so it must not change
        /// between run and validation.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 at the start of ExecuteTestcase and passed as the message count to
        /// waitforvalidMsgsFOD.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Cleared on each RunFOD iteration and given the maximum temperature read after the
        /// message wait.
        /// </summary>
        List<double> itempvalues = new List<double>();

        public TD_6_1_PP_TX_PREF_FOD_PP_TC1e()
        {
            // Obtains the tester communication object that every hardware call and the stream
            // service below go through.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Acts only when the DUT profile is Standard_Power_Profile; for any other profile nothing
        /// is recorded. The return value stays false on every path, and outcomes are reported
        /// through TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool bres = false;
            if (QIHelper._dutProfile == DutProfile.Standard_Power_Profile)
            {
                QIHelper.IsFODTestEnabled = true;
                iFWmsgCount = 0;
                // A test case that is not selected is marked PASS with a not-applicable
                // description instead of being run.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CommonHelper.IsSkip_testCase = false;
                    QITestResult qITest = new QITestResult("TD_6_1 : Verify Load Ramp", 1);

                    // Runs with a 1000 mA target load and a maxTemp of 60, which is forwarded to
                    // waitforvalidMsgsFOD.
                    RunFOD(1000, qITest, 60);
                    testCase.TestResultObject.AddTest(qITest, true);
                    // Snapshots the messages gathered during the run so that ValidateTest can
                    // inspect them later, after the capture service has stopped.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.pinnumberTest, CoilType.Gracilis));
                    // Turns the temperature stream off once the run is over, and applies
                    // CTRL_ERROR load mode only when BSUTinRetentionMode is set.
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.BSUTinRetentionMode))
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.CTRL_ERROR);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Extended Power Profile BSUT's.", -1);
                }
            }
            return bres;
        }

        /// <summary>
        /// Converts the detach current from RunFODtestCase into the result of qITestResult. The
        /// pass threshold is a fixed 1000 mA and does not depend on dmaxcurrent_mA. bres is never
        /// set, so the method returns false on every path.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool bres = false;
            try
            {

                // The body runs at most once, because every path ends in a return or a break.
                do
                {
                    double dTestduration = 0;
                    double dDetachcoilcurrent = 0;

                    itempvalues.Clear();
                    // A false result, including the early return on ForceStoptestCase or
                    // IsSkip_testCase, falls through to the MANUAL "Thermomux" outcome below.
                    if (RunFODtestCase(dmaxcurrent_mA, out dTestduration, out dDetachcoilcurrent, maxtemp))
                    {
                        // A true run still yields MANUAL if a force stop or the digital-ping retry
                        // limit was flagged during it. The retry flag is cleared here so that it
                        // does not affect the next test.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.MANUAL);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.MANUAL);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        // Example: a detach current of 850 gives FAIL with "removed power signal
                        // at 850 mA". A value of -1, the marker set by RunFODtestCase for a CC_CV
                        // load mode, gives the "before applying load" text. A value of 1000 or
                        // more gives PASS.
                        if (dDetachcoilcurrent < 1000)
                        {

                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            if (dDetachcoilcurrent != -1)
                                qITestResult.UpdateTestDesc("BSUT removed power signal at " + dDetachcoilcurrent.ToString() + " mA, Target load is " + dmaxcurrent_mA.ToString() + " mA.");
                            else
                                qITestResult.UpdateTestDesc("BSUT removed power signal before applying load, Target load is " + dmaxcurrent_mA.ToString() + " mA.");
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Power Transmitter Product does not remove the Power Signal");
                        }
                        return bres;
                    }
                    qITestResult.UpdateTestResult(TestResult.MANUAL);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    break;
                } while (true);
            }

            catch (Exception ee)
            {
                // Exceptions are only logged, so the result keeps whatever state was set before
                // the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ee);
            }

            return bres;
        }



        /// <summary>
        /// Performs one capture-and-wait cycle. It returns true when a start marker was found and
        /// the run completed. It reports the time between the start and stop markers in
        /// TestDuration, and in detachCurrent the load at which power was removed.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bres = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so a skipped or force-stopped call still moves
            // the capture name forward.
            icount++;
            if (CommonHelper.ForceStoptestCase) return false;
            if (CommonHelper.IsSkip_testCase) return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> lstcaptureparams = new List<MeasurementChannels>() { MeasurementChannels.Voltage, MeasurementChannels.Current, MeasurementChannels.CoilA, MeasurementChannels.CoilB };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture name here must match the name passed to Stop_Service in the finally
            // block, and the name that ValidateTest renames.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), lstcaptureparams, true, 495);
            try
            {
                // Set before the operator prompts. Once the capture starts, the run counts as
                // completed unless the message search below finds no start marker.
                bres = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                // Clears the previous test case, then selects the coil and sets the load limits.
                // The short sleeps separate the successive tester commands.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                System.Threading.Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.ExtendedCoil_For_Pref_PpdeTestCases, true, true);
                System.Threading.Thread.Sleep(20);
                // The maximum load comes from the caller (1000 mA from RunFOD), and the minimum is
                // fixed at 100 mA.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(100, 1);
                QIHelper.IsFODTestEnabled = true;
                // This is a static field on C3APILib_TPR, so the 600 ms duration stays in effect
                // for any later code that reads it.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.startTestCaseQuavilorPpdeV110(1, CoilType.ExtendedCoil_For_Pref_PpdeTestCases, SectionID_PPDE_1_0.ePin1_11, false, false, false);
                // The coil is placed only after the tester test case has started, so the capture
                // covers the initial contact.
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Blocks until the expected status messages arrive, the 15-minute delay parameter
                // elapses, or the temperature limit is involved. The status set comes from
                // AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._15_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                double dMaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(dMaxTemp);

                // Looks for the stop marker and the start marker in the stream's assertion list,
                // taking the first match of each.
                AssersionMsg m = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.eTestStopped);
                AssersionMsg mm = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Started);
                if (m != null && mm != null)
                {
                    // The duration is the stop marker's start time minus the start marker's stop
                    // time.
                    TestDuration = m.dStartTime - mm.dStopTime;
                    // Uses the message indexed just before the stop marker. For example, a stop
                    // marker at iMsgInd 42 takes the EloadValue of the message at 41.
                    detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.iMsgInd == (m.iMsgInd - 1)).EloadValue;
                }
                else //coil is removed before stoping the test Run abnormal case
                {
                    // With a start marker but no stop marker the detach current falls back to the
                    // full target load, so RunFOD reports a pass unless the backward search below
                    // finds a 0x0FEC message.
                    if (mm != null)
                    {
                        detachCurrent = dmaxcurrent_mA;
                        // The duration runs from the start marker to the stop time of the last QI
                        // message, and is measured only when any QI messages were captured.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - mm.dStartTime;
                        bool bvalue = false;
                        // Walks backward from the newest assertion message and stops at the first
                        // 0x0FEC it meets, so the most recent one decides both the current and the
                        // mode.
                        for (int ir = (ObjComm.m_StrmSrv.FWAserMsgList.Count - 1); ir > 0; ir--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[ir].msgType == 0x0FEC)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ir].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[ir].eloadMode == EloadMode.CC_CV)
                                    bvalue = true;
                                else
                                    bvalue = false;
                                break;
                            }
                        }
                        if (bvalue)
                        {
                            // A CC_CV load mode on that message replaces the current with -1,
                            // which RunFOD reports as power removed before the load was applied.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                    else
                        bres = false;
                }
            }
            finally
            {
                // Runs even when a prompt or tester call throws, so the capture service is always
                // stopped under the name it was started with.
                CommonHelper.IsTestcasesavin = false;
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
            }
            return bres;
        }

        /// <summary>
        /// Ensures the thermomux is enabled and then asks the operator to wait for ambient
        /// temperature. The cut-off value is formatted with "#0.###", so 812.5 shows as "812.5" and
        /// 1000 shows as "1000". The method returns OK or Cancel as chosen.
        /// </summary>
        public System.Windows.Forms.DialogResult CoolDownFOD(double cutOffCurrent)
        {
            System.Windows.Forms.DialogResult dlgres = System.Windows.Forms.DialogResult.Cancel;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dlgres = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return dlgres;
        }

        /// <summary>
        /// Renames the capture from TestId plus icount to the plain TestId, then validates only the
        /// first stored helper entry.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRes = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
                if (qIvalidationhelpers.Count > 0)
                {
                    bRes = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the result that ValidateTest1 accumulated back through
                    // UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // With no stored messages, a result that is not already PASS, such as one left
                    // untouched when the profile did not match, becomes MANUAL.
                    testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }




            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + ee);
            }



            return bRes;
        }

        /// <summary>
        /// Adds subtests 1 to 7 to qITest as a chain: each later check runs only when the earlier
        /// one it depends on succeeded. A failed step records MANUAL and ends the chain there. The
        /// return value stays false.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bres = false;
            try
            {

                QITestResult tR28062C = new QITestResult("TD_6_1 : Regulate to 5V", 1);
                QITestResult tR28062C100 = new QITestResult("TD_6_1 : Switch load current to 100mA", 2);
                QITestResult tR28062C10 = new QITestResult("TD_6_1 : Verify 10 consequent control error packets", 3);
                QITestResult tR28062C_1 = new QITestResult("TD_6_1 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult tR28062C40 = new QITestResult("TD_6_1 : Verify 40 consequent control error packets", 5);
                QITestResult tR28062C_2 = new QITestResult("TD_6_1 : Verify PP_SET(0x28 0x06 0x2C)", 6);
                QITestResult rR28062C10 = new QITestResult("TD_6_1 : Regulate to 10V", 7);


                // Selects the power transfer phase whose received packets include header 0x28.
                // Every later search is limited to this phase's qIMsgs.
                QIPhaseControl qIPhase_CExt28062C = ObjComm.objhelper.GetExpectedQIphase( qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0x28, MsgType.ReceivedPkt);
                if (qIPhase_CExt28062C != null)
                {
                    ObjComm.objhelper.validateVR(tR28062C, qIPhase_CExt28062C.qIMsgs, 5.0, 5, true);
                    qITest.AddTest(tR28062C, true);
                    // The load and packet checks run only when 5 V regulation passed; otherwise
                    // only subtest 1 is recorded.
                    if (tR28062C.TestResult == TestResult.PASS)
                    {
                        // Bounds the load search at the first 0x0FF5 assertion message, or -1 if
                        // there is none.
                        int maxIndex = qIvalidationhelper.FWassersionMsgs.FindIndex(x => (int)x.msgType == 0x0FF5);
                        AssersionMsg FWAM100mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 100, EloadMode.CC_CV, maxIndex);
                        // When no exact 100 mA CC_CV load is found, accepts any load from 98 to
                        // 102 mA.
                        if (FWAM100mA == null)
                            FWAM100mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 98, 102, EloadMode.CC_CV, maxIndex);

                        if (FWAM100mA != null)
                        {
                            tR28062C100.UpdateTestResult(TestResult.PASS);
                            tR28062C100.UpdateTestDesc("Tester applied 100mA load current at " + StaticHelpers.FormatTime((double)FWAM100mA.dStartTime, Units.milliSec));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tR28062C100, FWAM100mA.GlobalPktIndex, FWAM100mA.dStartTime, FWAM100mA.dStopTime);
                            qITest.AddTest(tR28062C100, true);


                            // Looks for the 0x28 packet with subtype 0x0C, which is reported as
                            // Request_PP_TX.
                            var fWAM28062C = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CExt28062C.qIMsgs, MsgType.ReceivedPkt, MsgDecodedEnum.ReceivedPkt28, 0x0C);
                            if (fWAM28062C != null)
                            {
                                // Counts ReceivedPkt3 packets whose start times fall, inclusively,
                                // between the 100 mA load start and the request start. For
                                // example, 12 such packets pass, and the result is mapped from the
                                // first packet to the last.
                                var matchingQImsgs = qIPhase_CExt28062C.qIMsgs.FindAll(x => x.dStartTime >= (FWAM100mA.dStartTime) && x.dStartTime <= fWAM28062C.dStartTime && x.msgType == MsgType.ReceivedPkt3);
                                if (matchingQImsgs.Count >= 10)
                                {
                                    tR28062C10.UpdateTestResult(TestResult.PASS);
                                    tR28062C10.UpdateTestDesc("Tester sent 10 consequent control error packets");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(tR28062C10, matchingQImsgs.First().GlobalPktIndex, matchingQImsgs.First().dStartTime,
                                        matchingQImsgs.Last().dStopTime);
                                    qITest.AddTest(tR28062C10, true);
                                }
                                else
                                {
                                    tR28062C10.UpdateTestResult(TestResult.MANUAL);
                                    tR28062C10.UpdateTestDesc("Tester failed to send 10 consequent control error packets");
                                    qITest.AddTest(tR28062C10, true);
                                }

                                // Request_PP_TX is marked PASS once the packet is found, whatever
                                // the outcome of the 10-packet count.
                                tR28062C_1.UpdateTestResult(TestResult.PASS);
                                tR28062C_1.UpdateTestDesc("Tester sent Request_PP_TX at " + StaticHelpers.FormatTime((double)fWAM28062C.dStartTime, Units.milliSec));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(tR28062C_1, fWAM28062C.GlobalPktIndex, fWAM28062C.dStartTime, fWAM28062C.dStopTime);
                                qITest.AddTest(tR28062C_1, true);

                                var fWAM28062c40 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase_CExt28062C.qIMsgs, MsgType.ReceivedPkt, MsgDecodedEnum.ReceivedPkt28, 0x06);
                                if (fWAM28062c40 != null)
                                {
                                    // Applies the same inclusive window, now from the request to
                                    // PP_SET (subtype 0x06), and requires at least 40 packets.
                                    var matchingQImsgsce40 = qIPhase_CExt28062C.qIMsgs.FindAll(x => x.dStartTime >= (fWAM28062C.dStartTime) && x.dStartTime <= fWAM28062c40.dStartTime && x.msgType == MsgType.ReceivedPkt3);
                                    if (matchingQImsgsce40.Count >= 40)
                                    {
                                        tR28062C40.UpdateTestResult(TestResult.PASS);
                                        tR28062C40.UpdateTestDesc("Tester sent 40 consecutive control error packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(tR28062C40, matchingQImsgsce40.First().GlobalPktIndex, matchingQImsgsce40.First().dStartTime,
                                            matchingQImsgsce40.Last().dStopTime);
                                        qITest.AddTest(tR28062C40, true);
                                    }
                                    else
                                    {
                                        tR28062C40.UpdateTestResult(TestResult.MANUAL);
                                        tR28062C40.UpdateTestDesc("Tester failed to send 40 consecutive control error packets");
                                        qITest.AddTest(tR28062C40, true);
                                    }


                                    tR28062C_2.UpdateTestResult(TestResult.PASS);
                                    tR28062C_2.UpdateTestDesc("Tester sent PP_SET at " + StaticHelpers.FormatTime((double)fWAM28062c40.dStartTime, Units.milliSec));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(tR28062C_2, fWAM28062c40.GlobalPktIndex, fWAM28062c40.dStartTime, fWAM28062c40.dStopTime);
                                    qITest.AddTest(tR28062C_2, true);


                                    // Checks 10 V regulation on the packets from PP_SET through
                                    // the start of the last packet in the phase.
                                    ObjComm.objhelper.validateVR(rR28062C10, qIPhase_CExt28062C.qIMsgs.FindAll(x => x.dStartTime >= fWAM28062c40.dStartTime && x.dStartTime <= qIPhase_CExt28062C.qIMsgs.Last().dStartTime), 10.0, 5, true);
                                    qITest.AddTest(rR28062C10, true);
                                }
                                else
                                {
                                    tR28062C_2.UpdateTestResult(TestResult.MANUAL);
                                    tR28062C_2.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.");
                                    qITest.AddTest(tR28062C_2, true);
                                }
                            }
                            else
                            {
                                tR28062C_1.UpdateTestResult(TestResult.MANUAL);
                                tR28062C_1.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.");
                                qITest.AddTest(tR28062C_1, true);
                            }
                        }
                        else
                        {
                            tR28062C100.UpdateTestResult(TestResult.MANUAL);
                            tR28062C100.UpdateTestDesc("Tester failed to apply 100mA load current, Verify the setup and rerun.");
                            qITest.AddTest(tR28062C100, true);
                        }
                    }
                }
                else { tR28062C.UpdateTestDesc("Tester failed to send Request_PP_TX, Verify the setup and rerun."); tR28062C.UpdateTestResult(TestResult.MANUAL); qITest.AddTest(tR28062C, true); }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ee);
            }

            return bres;

        }

        /// <summary>
        /// Builds a single-element status set that waitforvalidMsgsFOD waits on: one ReceivedPkt3
        /// decoded as NcpControlData5.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> stselements = new List<StatusMessageElement>();

            StatusMessageElement sElement1 = new StatusMessageElement(MsgType.ReceivedPkt3, false, 1, MsgDecodedEnum.NcpControlData5, null);
            // These texts are the operator feedback for the received and not-received states. The
            // second one asks for the coil to be adjusted.
            sElement1.strReceivedExpData = "Tester established Communication with BSUT.";
            sElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stselements.Add(sElement1);
            return new StatusMessage(stselements, 1);
        }
    }
}
