/*
 * Runs a cloak-timeout compliance test with the same execution and storage flow as the
 * object-removal case, but with no operator alert and different start arguments. ValidateSubtest
 * works from the last Control_Error phase. It checks that the tester sends nothing after its own
 * ERROR packet, then measures the time from the ping's power control packet to the load control
 * packet of the following power transfer phase. Finally it checks the operating frequency after
 * the PTx power-loss event. ExecuteTestcase must run before ValidateTest on the same instance,
 * because ExecuteTestcase stores the data that ValidateTest reads.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_10_5_4_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT : iTestCase
    {
        #region Private member variables and  constructor

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_10_5_4_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Public member variables and proprety initialisation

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
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        #endregion
        #region Test methods

        public bool ExecuteTestcase()
        {
            bool isreportable = false;
            // A null or empty cloaking list, or one without "PRx Initiated", marks the whole test
            // Error and starts no service.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PRx Initiated"))
            {
                // Stop_Service below closes this service whether or not the test is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType selectedcoil = CoilType.MPP_TPR_GRL;
                    // The two trailing true arguments are positional here, whereas the
                    // object-removal case passes named startRXCoil and timeout arguments.
                    ObjComm.startTestCase_MPP(4, selectedcoil, MPP_TestCase_Phase.MPP_PTX_CPX_CLOAK_EXIT_TEST, true, true);
                    // The PTx coil is removed, then the TPR coil is placed, before waiting for
                    // messages. The captured set becomes the single helper that ValidateTest uses.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.MPP_PTx_GRL, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Coil, selectedcoil, true, true, false);
                    ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, new StatusMessage());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), TestCaseManager.ComplianceSubtestEnum.Voltage, selectedcoil));

                }
                ObjComm.Stop_Service(testCase.TestId, null);
            }
            else
            {
                testObj.TestResultObject.UpdateTestDesc("This test case requires the DUT to be capable of supporting cloak when the tester initiates it. Please update the self-declaration form and rerun", -1);
                testObj.TestResultObject.UpdateTestResult(TestResult.Error);


            }

            return isreportable;
        }

        public bool ValidateTest()
        {
            bool isreportable = false;
            // Only the first stored helper is validated. An unselected run leaves the list empty
            // and records nothing.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return isreportable;
        }

        /// <summary>
        /// Each check depends on the phase or message found by the step before it, and a missing
        /// one records an Error and skips the rest. The return value is always false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)

        {
            bool isreportable = false;

            // The cloak-sequence subresult is added only when no Control_Error phase exists at
            // all.
            var Cloaksequence_PPcloaktimeout = new QITestResult("TD_1_10_5_4 : Verify Cloak Phase", 1);
            var Cloakphase_test = new QITestResult("TD_1_10_5_4 : Verify cloakphase with TPR ASK mute", 2);
            var tCloakTimeout_test = new QITestResult("TD_1_10_5_4 : Verify tCloakTimeout", 3);
            var posttcloak_test = new QITestResult("TD_1_10_5_4 : Verify FOP range after power signal removal", 4);

            // Exceptions are logged and swallowed, so subresults added before the throw remain.
            try
            {
                //verify Cloak sequence and ASK mute
                QIPhaseControl PTcloakSequence = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Control_Error);

                // PTcloakSequence is the last Control_Error phase in the capture, and its index
                // and last message bound the later searches.
                if (PTcloakSequence != null)
                {
                    // Only an ERROR packet sent by the tester counts here.
                    var EOPpacket = PTcloakSequence.qIMsgs.Find(x => x.msgType == Sys_MsgType.ERROR && x.IsTesterMsg);
                    if (EOPpacket != null)
                    {
                        //verify NO power Signal removal/ASK MUTE
                        var powerSignalrNemoval = PTcloakSequence.qIMsgs.Find(x => x.iMsgInd > EOPpacket.iMsgInd && x.IsTesterMsg);
                        // Any tester message after that ERROR packet in the same phase gives
                        // Error. The mapping then points at that message instead of the ERROR
                        // packet.
                        Cloakphase_test.UpdateTestResult(powerSignalrNemoval == null ? TestResult.PASS : TestResult.Error);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Cloakphase_test, powerSignalrNemoval ?? EOPpacket, powerSignalrNemoval == null ? "TPR muted ASK" : "TPR failed to mute ASK");
                        testobj.AddTest(Cloakphase_test, true);

                        //verify Detach signal at tCloaktimeout
                        var cloakExit = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > PTcloakSequence.qIMsgs.Last().iMsgInd && x.msgType == Instruction_MsgType.PTx_POWER_LOSS);
                        // cloakExit is the first PTx power-loss event logged after the cloak
                        // phase's last message.
                        if (cloakExit != null)
                        {

                            // Takes the last digital ping after the cloak phase that holds at
                            // least one message before the power-loss event.
                            QIPhaseControl pingPhase = QiPktData.QIPhaseControl.FindLast(x => (x.index > PTcloakSequence.index && x.qIMsgs.Find(y => y.iMsgInd < cloakExit.iMsgInd) != null) && (x.PhaseType == Phase_Type.Digital_Ping));
                            if (pingPhase != null)
                            {
                                // Takes the first power transfer phase after that ping as the
                                // detach point.
                                QIPhaseControl detachPhase = QiPktData.QIPhaseControl.Find(x => x.index > pingPhase.index && x.PhaseType == Phase_Type.Power_transfer_Phase);
                                if (detachPhase != null)
                                {
                                    var powersignalStart = pingPhase.qIMsgs.Find(x => x.msgType == Gen_MsgType.PWR_CONTROL_MSG);
                                    var powersignalStop = detachPhase.qIMsgs.Find(x => x.msgType == Gen_MsgType.LOAD_CONTROL);
                                    // A missing packet records an Error and returns at once, so
                                    // the frequency subresult is never added.
                                    if (powersignalStart == null || powersignalStop == null)
                                    {
                                        tCloakTimeout_test.UpdateTestResult(TestResult.Error);
                                        tCloakTimeout_test.UpdateTestDesc("Ping or power packet was not found for T-cloak measurement, verify & rerun", -1);
                                        testobj.AddTest(tCloakTimeout_test, true);
                                        return isreportable;
                                    }
                                    // The window is inclusive, from 0.2 to 0.278. For example, a
                                    // power control start at 10.000 and a load control stop at
                                    // 10.240 give 0.240, which passes; 0.280 fails.
                                    var tcloakTimeout = powersignalStop.dStopTime - powersignalStart.dStartTime;
                                    tCloakTimeout_test.UpdateTestResult(0.2 <= tcloakTimeout && tcloakTimeout <= 0.278 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tCloakTimeout_test, powersignalStart.GlobalPktIndex, powersignalStart.dStartTime, powersignalStop.dStopTime, "Measured tCLoackTimeout + Tterminate is " + StaticHelpers.FormatTime(tcloakTimeout) + ", \nLimit [(200ms ≤ Tcloaktimeout ≤ 250ms) +(Tterminate <=28ms) ]");
                                    testobj.AddTest(tCloakTimeout_test, true);

                                    //detach to re-attach transition verification
                                    var PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Digital_Ping, detachPhase.index, 0, Gen_MsgType.PWR_CONTROL_MSG);
                                    // Looks for a digital ping with a power control packet, from
                                    // the detach phase onward, before the frequency is read.
                                    if (PTphase != null)
                                    {
                                        var frequency_Info = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > cloakExit.iMsgInd && x.msgType == Instruction_MsgType.ROHDE_n_SWARZ_Info);
                                        if (frequency_Info != null)
                                        {
                                            double freqValue = Math.Round(frequency_Info.F_operatingFreq_kHz, 1);
                                            // The frequency is rounded to one decimal and must lie
                                            // within 127.5 to 128.5, inclusive. For example,
                                            // 127.46 rounds to 127.5 and passes.
                                            posttcloak_test.UpdateTestResult(127.5 <= freqValue && freqValue <= 128.5 ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(posttcloak_test, frequency_Info, $"Fop range is {freqValue}KHz. Expected limit[127.5 < FOP < 128.5]KHz.");
                                        }
                                        else
                                        {
                                            posttcloak_test.UpdateTestResult(TestResult.Error);
                                            posttcloak_test.UpdateTestDesc("Fop Data was not found after Detach, verify & rerun", -1);
                                        }

                                    }
                                    else
                                    {
                                        posttcloak_test.UpdateTestResult(TestResult.Error);
                                        posttcloak_test.UpdateTestDesc("Ping phase was not found after (Tcloaktimeout + Tterminate)");
                                    }
                                    // The frequency subresult is added in all three outcomes: pass
                                    // or fail, no data, or no ping phase.
                                    testobj.AddTest(posttcloak_test, true);


                                }
                                else
                                {
                                    // The ping was found, but no power transfer phase followed it.
                                    tCloakTimeout_test.UpdateTestDesc("Power signal was not removed after T-cloak, verify & rerun", -1);
                                    tCloakTimeout_test.UpdateTestResult(TestResult.Error);
                                    testobj.AddTest(tCloakTimeout_test, true);

                                }
                            }
                            else
                            {
                                // No digital ping after the cloak phase preceded the power-loss
                                // event.
                                tCloakTimeout_test.UpdateTestDesc("Ping was not found at T-cloak end, verify & rerun", -1);
                                tCloakTimeout_test.UpdateTestResult(TestResult.Error);
                                testobj.AddTest(tCloakTimeout_test, true);

                            }

                        }
                        else
                        {
                            // Without a power-loss event after the cloak phase, neither the timing
                            // nor the frequency check runs.
                            tCloakTimeout_test.UpdateTestResult(TestResult.Error);
                            tCloakTimeout_test.UpdateTestDesc("Cloak exit sequence not found, verify setup and rerun", -1);
                            testobj.AddTest(tCloakTimeout_test, true);
                        }


                    }
                    else
                    {
                        // This result is Error because the tester's ERROR packet was not found.
                        Cloakphase_test.UpdateTestResult(TestResult.Error);
                        Cloakphase_test.UpdateTestDesc("Cloak packet was not found, verify setup and rerun", -1);
                        testobj.AddTest(Cloakphase_test, true);
                    }

                }
                else
                {
                    Cloaksequence_PPcloaktimeout.UpdateTestResult(TestResult.Error);
                    Cloaksequence_PPcloaktimeout.UpdateTestDesc("Cloak Phase sequence was not found, verify setup and rerun", -1);
                    testobj.AddTest(Cloaksequence_PPcloaktimeout, true);
                }



            }
            catch (Exception ex)
            {
                // The exception text is logged under a fixed label, and validation ends with
                // whatever subresults were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, "TD_1_8_5_5_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT --> ValidateSubtest()" + ex?.ToString());

            }
            return isreportable;
        }
        #endregion
    }
}
