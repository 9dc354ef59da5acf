/*
 * Runs a compliance test in which the tester's coil is removed and placed again while a cloak is
 * in progress, then grades the captured traffic against timing and frequency limits.
 * ExecuteTestcase proceeds only when the self-declared cloaking list contains "PRx Initiated". It
 * warns the operator, starts the service and the MPP cloak-exit phase, prompts coil removal and
 * placement, waits for messages, and stores one QIvalidationhelper built from the captured data.
 * ValidateTest later passes that first helper to ValidateSubtest. ValidateSubtest follows a nested
 * chain of phase and message lookups and adds subresults to the test's result object; a failed
 * lookup records an Error and skips every deeper check.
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
    /// <summary>
    /// The three fields carry state from ExecuteTestcase to ValidateTest, so the same instance must
    /// run both, in that order.
    /// </summary>
    public class TD_1_10_5_10_MPP_PTX_CPX_CLOAK_EXIT_OBJECT_REMOVAL : iTestCase
    {
        #region Private member variables and  constructor

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_10_5_10_MPP_PTX_CPX_CLOAK_EXIT_OBJECT_REMOVAL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list is created here so ValidateTest can read Count before any execution has
            // added data.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Public member variables and proprety initialisation

        /// <summary>
        /// Must be set before ExecuteTestcase, which reads TestId and TestResultObject from it, and
        /// before ValidateTest.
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
        /// ExecuteTestcase appends one entry per selected run, and ValidateTest reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        #endregion
        #region Test methods

        /// <summary>
        /// Returns isreportable, which no path changes, so the result is always false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isreportable = false;
            // Because of the ?. operator, a null cloaking list makes the comparison false, so a
            // missing declaration takes the else branch just as an empty list does.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PRx Initiated"))
            {
                // The alert is modal and is shown before the service starts, so the operator is
                // warned before the timed coil prompts begin.
                FWAppObj.FWHost.ShowMessage("Alert: This test case requires the removal and placement of coils within 5~10 seconds. Please exercise caution while executing this test case.", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                // Paired with Stop_Service below, which runs whether or not the test is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                // An unselected test drives no hardware and adds no helper, so ValidateTest later
                // finds an empty list and records nothing.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    AppFrameWork.CoilType selectedcoil = CoilType.MPP_TPR_GRL;
                    // The named arguments set startRXCoil to true and Test_extimeout to 70000.
                    ObjComm.startTestCase_MPP(10, selectedcoil, MPP_TestCase_Phase.MPP_PTX_CPX_CLOAK_EXIT_TEST, true,startRXCoil:true, Test_extimeout: 70000);
                    // The PTx coil is removed before the selected coil is placed. ValidateSubtest
                    // relies on this order, because it looks for the Place_Coil assertion only
                    // after the Remove_Coil one.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.MPP_PTx_GRL, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Coil, selectedcoil, true, true, false);
                    ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, new StatusMessage());
                    // Wraps the updated message capture with the Voltage subtest and the selected
                    // coil. This is the only data that ValidateSubtest inspects.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), TestCaseManager.ComplianceSubtestEnum.Voltage, selectedcoil));

                }
                ObjComm.Stop_Service(testCase.TestId, null);
            }
            else
            {
                // Without the declared capability, no service is started and the whole test is
                // marked Error with instructions to the operator.
                testObj.TestResultObject.UpdateTestDesc("This test case requires the DUT to be capable of supporting cloak when the tester initiates it. Please update the self-declaration form and rerun", -1);
                testObj.TestResultObject.UpdateTestResult(TestResult.Error);


            }

            return isreportable;
        }

        public bool ValidateTest()
        {
            bool isreportable = false;
            // Only the first helper is validated; any later entries in the list are ignored.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return isreportable;
        }

        /// <summary>
        /// Adds its subresults to testobj and reads phases from QiPktData.QIPhaseControl, messages
        /// from qIMsgs and operator prompts from FWassersionMsgs. Messages are ordered by iMsgInd
        /// and timed by dStartTime and dStopTime. The return value is always false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)

        {
            bool isreportable = false;

            // All subresults are created up front, but each is added to testobj only when its
            // check runs or its branch fails, so a report may hold only some of them.
            var PT360_verifytest = new QITestResult("TD_1_10_5_10 : Verify Negtiate t_cloak =60 seconds", 1);
            var SRQ_verifytest = new QITestResult("TD_1_10_5_10 : Verify SRQ/detect =0", 1);
            var Detect_PTVerifytest = new QITestResult("TD_1_10_5_10 : Verify PTPhase", 1);
            var EOPwithcloak_CloakTest = new QITestResult("TD_1_10_5_10 : Verify EOP packet with Cloak: reason", 2);
            var Cloaksequence_CloakTest = new QITestResult("TD_1_10_5_10 : Verify Cloak Phase", 2);
            var Coilremoval_TestDetection = new QITestResult("TD_1_10_5_10 : Verify detach and re-attach timing", 2);
            var TDetect_TestDetection = new QITestResult("TD_1_10_5_10 : Verify Tdetect", 2);
            var PTPhase_TestDetection = new QITestResult("TD_1_10_5_10 : Verify PT phase after re-attach", 2);
            var FrequencyTgt_TestDetection = new QITestResult("TD_1_10_5_10 : Verify 128kHz digital ping in Tdetect", 2);

            // Any exception is logged and swallowed. Subresults added before the throw stay in
            // testobj, and later ones are absent.
            try
            {


                //Verify PT360 phase with t_cloak =60 seconds 

                QIPhaseControl PTPhaseTCloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_360, 0, 0, Gen_MsgType.PT360_MSG, 0);
                // The PT_360 phase found here anchors two later searches: the negotiation phase
                // before it and the cloak sequence after it.
                if (PTPhaseTCloak != null)
                {
                    // FindLast chooses the negotiation phase nearest before the PT phase. For
                    // example, with negotiation phases at index 2 and 5 and the PT phase at 7,
                    // phase 5 is used.
                    QIPhaseControl nego360khzPhase = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Negotiation_phase && x.index < PTPhaseTCloak.index);
                    if (nego360khzPhase != null)
                    {
                        // Both the high and the low cloak-time fields of the ID configuration must
                        // be found for PASS. The mapping spans from the start of the high field to
                        // the stop of the low field.
                        var TCloakcalue = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nego360khzPhase.qIMsgs, Gen_MsgType.ID_CONFIGURATION, MsgDecodedEnum.Cloak_Time_qi12High, 8.8);
                        var TCloakcalue_low = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nego360khzPhase.qIMsgs, Gen_MsgType.ID_CONFIGURATION, MsgDecodedEnum.Cloak_Time_qi12Low, 0.2);
                        if (TCloakcalue != null && TCloakcalue_low !=null)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PT360_verifytest, TCloakcalue.GlobalPktIndex, TCloakcalue.dStartTime, TCloakcalue_low.dStopTime);
                            PT360_verifytest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            PT360_verifytest.UpdateTestResult(TestResult.Error);
                            // The text names only one missing part, so when both are missing it
                            // reports "High Byte".
                            PT360_verifytest.UpdateTestDesc("Unable to verify SRQ/Cloak delay " + (TCloakcalue == null? "High Byte":"Low Byte") + " was not found", -1);
                        }
                        testobj.AddTest(PT360_verifytest, true);


                        // Verrify Cloak wait time and non-power signal removal prior to detach
                        var Cloakdeplay = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nego360khzPhase.qIMsgs, Gen_MsgType.ID_CONFIGURATION, MsgDecodedEnum.Cloak_Wait_Time_Qi12, 0);
                        // PASS depends only on whether the cloak wait time field is present. When
                        // it is absent, the mapping falls back to the last message of the
                        // negotiation phase so the Error still points at a packet.
                        SRQ_verifytest.UpdateTestResult(Cloakdeplay != null ? TestResult.PASS : TestResult.Error);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SRQ_verifytest, (Cloakdeplay??nego360khzPhase.qIMsgs.Last()));
                        testobj.AddTest(SRQ_verifytest, true);

                        // validate Cloak phase sequence, error packet, corplacepopuptiming and Fop
                        QIPhaseControl CloakphasePT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Control_Error, 0, 0, Sys_MsgType.ERROR, 0);
                        // This search starts from index 0, unlike the cloak-sequence search below,
                        // which starts at the PT phase.
                        if (CloakphasePT != null)
                        {
                            //Cloak sequence verification
                            var Detectionpopup = CloakphasePT.qIMsgs.Find(x => x.msgType == Sys_MsgType.ERROR);
                            // Takes the first ERROR message in that phase, and reads its error
                            // code below.
                            if (Detectionpopup != null)
                            {
                                var EOPreason = ExtensionMethods.GetMsgElement(Detectionpopup.iMsgElements, MsgDecodedEnum.Error_Code);
                                if (EOPreason != null)
                                {
                                    // PASS requires the code to equal
                                    // Error_Code_TX.Wireless_Power_Transfer. Any other code gives
                                    // Error with the "was not found" text.
                                    if (EOPreason.ParamValue == (uint)Error_Code_TX.Wireless_Power_Transfer)
                                    {
                                        EOPwithcloak_CloakTest.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EOPwithcloak_CloakTest, Detectionpopup, "EOP with Cloak reason:Generic was found at " + StaticHelpers.FormatTime(Detectionpopup.dStartTime));
                                        testobj.AddTest(EOPwithcloak_CloakTest, true);
                                        // Searches for a Control_Error phase from
                                        // PTPhaseTCloak.index, so this may be a different phase
                                        // from CloakphasePT. Its first message is the reference
                                        // point for the coil prompts.
                                        var CLoakSequence = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Control_Error, PTPhaseTCloak.index);
                                        if (CLoakSequence != null)
                                        {
                                            //Cloak Phase reason verified

                                            Cloaksequence_CloakTest.UpdateTestResult(TestResult.PASS);
                                            testobj.AddTest(Cloaksequence_CloakTest, true);

                                            // The remove prompt is matched by start time after the
                                            // cloak sequence begins, while the following lookups
                                            // compare message indexes.
                                            var removeCoil = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > CLoakSequence.qIMsgs.First().dStartTime && x.testAction == TestAction.Remove_Coil);
                                            if (removeCoil != null)
                                            {

                                                // Takes the first place prompt logged after the
                                                // remove prompt.
                                                var placeCoil = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > removeCoil.iMsgInd && x.testAction == TestAction.Place_Coil);
                                                if (placeCoil != null)
                                                {
                                                    // Finds the last LOAD_CONTROL packet between the
                                                    // start of the cloak sequence and the remove prompt.
                                                    var PTXsignalRemoval = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > CLoakSequence.qIMsgs.First().iMsgInd && x.iMsgInd < removeCoil.iMsgInd && x.msgType == Gen_MsgType.LOAD_CONTROL);
                                                    // Finds the last message of any type between the
                                                    // remove and place prompts. It takes precedence over
                                                    // the LOAD_CONTROL packet as the moment power was
                                                    // removed.
                                                    var PTXsignalRemoval_reping = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > removeCoil.iMsgInd && x.iMsgInd < placeCoil.iMsgInd);
                                                    // An Error is reported only when neither candidate
                                                    // exists, so either one is enough to continue.
                                                    if (PTXsignalRemoval == null && PTXsignalRemoval_reping == null)
                                                    {
                                                        //error
                                                        Coilremoval_TestDetection.UpdateTestDesc("PTx was not removed after remove coil popup", -1);
                                                        Coilremoval_TestDetection.UpdateTestResult(TestResult.Error);
                                                        testobj.AddTest(Coilremoval_TestDetection, true);
                                                    }
                                                    else
                                                    {
                                                        //coil removed calculation
                                                        var PTremoveTime = PTXsignalRemoval_reping != null ? PTXsignalRemoval_reping.dStopTime : PTXsignalRemoval.dStopTime;
                                                        // Takes the first phase, in list order, that holds
                                                        // any message after the place prompt. Its first
                                                        // message marks the re-ping.
                                                        var repingPhaseAfterPopup = QiPktData.QIPhaseControl.Find(x => x.qIMsgs.Find(y => y.iMsgInd > placeCoil.iMsgInd) != null);
                                                        if (repingPhaseAfterPopup != null)
                                                        {
                                                            //frequency verification after re-ping
                                                            var frequency_Info = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > placeCoil.iMsgInd && x.msgType == Instruction_MsgType.ROHDE_n_SWARZ_Info);
                                                            if (frequency_Info != null)
                                                            {
                                                                // The frequency is rounded to one decimal before the
                                                                // inclusive 127.5 to 128.5 check. For example,
                                                                // 128.54 becomes 128.5 and passes, while 128.56
                                                                // becomes 128.6 and fails.
                                                                double freqValue = Math.Round(frequency_Info.F_operatingFreq_kHz, 1);
                                                                FrequencyTgt_TestDetection.UpdateTestResult(127.5 <= freqValue && freqValue <= 128.5 ? TestResult.PASS : TestResult.FAIL);
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(FrequencyTgt_TestDetection, frequency_Info, $"Measured operating frequency: {freqValue}kHz");
                                                            }
                                                            else
                                                            {
                                                                FrequencyTgt_TestDetection.UpdateTestResult(TestResult.Error);
                                                                FrequencyTgt_TestDetection.UpdateTestDesc("Frequency measurement data was not found. Verify setup and rerun.", -1);
                                                            }
                                                            // The frequency subresult is added whether it
                                                            // passed, failed or had no data.
                                                            testobj.AddTest(FrequencyTgt_TestDetection, true);
                                                            //coil removal and re placement test
                                                            var repingtime = repingPhaseAfterPopup.qIMsgs.First().dStartTime;
                                                            // The gap between power removal and re-ping must be
                                                            // strictly between 5 and 25. For example, removal
                                                            // ending at 12.0 and re-ping starting at 20.5 gives
                                                            // 8.5, which passes. A gap of exactly 5 gives Error,
                                                            // not FAIL.
                                                            var coil_removal_reping = repingtime - PTremoveTime;
                                                            Coilremoval_TestDetection.UpdateTestResult(5 < coil_removal_reping && coil_removal_reping < 25 ? TestResult.PASS : TestResult.Error);
                                                            // The packet index mapped here comes from the same
                                                            // message that supplied PTremoveTime.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Coilremoval_TestDetection, PTXsignalRemoval_reping != null? PTXsignalRemoval_reping.GlobalPktIndex:PTXsignalRemoval.GlobalPktIndex, PTremoveTime, repingtime, " Ptx Detach and re-attach timing is "+ StaticHelpers.FormatTime(coil_removal_reping));
                                                            testobj.AddTest(Coilremoval_TestDetection, true);

                                                            // Detection Phase timing test 
                                                            QIPhaseControl digitalping = QiPktData.QIPhaseControl.Find(x => x.index >= repingPhaseAfterPopup.index && x.PhaseType == Phase_Type.Digital_Ping && x.qIMsgs.Find(y => y.msgType == Gen_MsgType.SIGNAL_STRENGTH) != null);
                                                            // Looks for a digital ping at or after the re-ping
                                                            // phase that holds a SIGNAL_STRENGTH packet, so
                                                            // tDetection below cannot be null.
                                                            if (digitalping != null)
                                                            {
                                                                var tDetection = digitalping.qIMsgs.Find(x => x.msgType == Gen_MsgType.SIGNAL_STRENGTH);
                                                                var placecoilMute_Time = placeCoil.dStopTime;
                                                                var digitalping_Time = tDetection.dStartTime;
                                                                // This is measured from the end of the place-coil
                                                                // prompt to the first signal-strength packet, in
                                                                // seconds; it must be under 5 (5000 ms) to pass.
                                                                var tD_dif = digitalping_Time - placecoilMute_Time;
                                                                TDetect_TestDetection.UpdateTestResult(tD_dif < 5 ? TestResult.PASS : TestResult.FAIL);
                                                                // The description follows the result just set, so it
                                                                // must come after UpdateTestResult.
                                                                if (TDetect_TestDetection.TestResult == TestResult.PASS)
                                                                    TDetect_TestDetection.UpdateTestDesc("Measured t-detect is with in 5000 mSec", -1);
                                                                else
                                                                    TDetect_TestDetection.UpdateTestDesc("Measured t-detect is not with in 5000mSec limits", -1);

                                                                testobj.AddTest(TDetect_TestDetection, true);
                                                                // Looks for a PT_360 phase from the digital ping's
                                                                // index onward, to show the device reached power
                                                                // transfer again after re-attach.
                                                                var PhasePT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_360, digitalping.index);
                                                                //verify if ping goes into Negotiation phase 

                                                                //PTPhase after re-ping verification
                                                                PTPhase_TestDetection.UpdateTestResult(PhasePT != null ? TestResult.PASS : TestResult.Error);
                                                                // When no PT phase is found, the mapping points at
                                                                // the last message of the digital ping.
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTPhase_TestDetection, (PhasePT != null?PhasePT.qIMsgs.First():null) ?? digitalping.qIMsgs.Last()); 
                                                                testobj.AddTest(PTPhase_TestDetection, true);

                                                            }
                                                            else
                                                            {
                                                                // Without such a digital ping, neither the t-detect
                                                                // timing nor the PT-phase check after re-attach can
                                                                // be made, so only this Error is recorded.
                                                                TDetect_TestDetection.UpdateTestDesc("PTx failed to abandom cloak and transition to Ping Phase to receive SIG from TPR.", -1);
                                                                TDetect_TestDetection.UpdateTestResult(TestResult.Error);
                                                                testobj.AddTest(TDetect_TestDetection, true);
                                                            }



                                                        }
                                                        else
                                                        {
                                                            // No phase held a message after the place prompt, so
                                                            // the removal timing is reported as Error and the
                                                            // frequency and detection checks are skipped.
                                                            Coilremoval_TestDetection.UpdateTestDesc("PTx was not placed after place coil popup", -1);
                                                            Coilremoval_TestDetection.UpdateTestResult(TestResult.Error);
                                                            testobj.AddTest(Coilremoval_TestDetection, true);

                                                        }

                                                    }

                                                }
                                                else
                                                {
                                                    // A remove prompt without a later place prompt stops
                                                    // validation here.
                                                    Coilremoval_TestDetection.UpdateTestDesc("place coil popup not observed, verify setup and rerun", -1);
                                                    Coilremoval_TestDetection.UpdateTestResult(TestResult.Error);
                                                    testobj.AddTest(Coilremoval_TestDetection, true);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when no Remove_Coil assertion starts after
                                                // the cloak sequence begins.
                                                Coilremoval_TestDetection.UpdateTestDesc("Remove coil popup not observed after 5 seconds (and no greater than 10 seconds) of Cloak,, verify setup and rerun", -1);
                                                Coilremoval_TestDetection.UpdateTestResult(TestResult.Error);
                                                testobj.AddTest(Coilremoval_TestDetection, true);
                                            }


                                        }
                                        else
                                        {
                                            // Without a Control_Error phase after the PT phase,
                                            // none of the coil-removal checks run.
                                            Cloaksequence_CloakTest.UpdateTestDesc("Cloak Phase was not found, verify setup and rerun", -1);
                                            Cloaksequence_CloakTest.UpdateTestResult(TestResult.Error);
                                            testobj.AddTest(Cloaksequence_CloakTest, true);
                                        }


                                    }
                                    else
                                    {
                                        //error
                                        EOPwithcloak_CloakTest.UpdateTestResult(TestResult.Error);
                                        EOPwithcloak_CloakTest.UpdateTestDesc("EOP packet with Cloak reason: Generic was not found, verify setup and rerun", -1);
                                        testobj.AddTest(EOPwithcloak_CloakTest, true);
                                    }
                                }
                                else
                                {
                                    // The ERROR packet had no error-code element.
                                    EOPwithcloak_CloakTest.UpdateTestResult(TestResult.Error);
                                    EOPwithcloak_CloakTest.UpdateTestDesc("EOP packet was not found with Cloak reason: Generic, verify setup and rerun", -1);
                                    testobj.AddTest(EOPwithcloak_CloakTest, true);
                                }

                            }
                            else
                            {
                                // The Control_Error phase was found, but it holds no ERROR
                                // message.
                                EOPwithcloak_CloakTest.UpdateTestResult(TestResult.Error);
                                EOPwithcloak_CloakTest.UpdateTestDesc("EOP packet was not found, verify setup and rerun", -1);
                                testobj.AddTest(EOPwithcloak_CloakTest, true);
                            }

                        }
                        else
                        {
                            // The Error is recorded on the EOP subresult, because that check is
                            // the first one under this branch.
                            EOPwithcloak_CloakTest.UpdateTestResult(TestResult.Error);
                            EOPwithcloak_CloakTest.UpdateTestDesc("Cloak Phase sequence was not found, verify setup and rerun", -1);
                            testobj.AddTest(EOPwithcloak_CloakTest, true);

                        }




                    }
                    else
                    {
                        // Without a negotiation phase before the PT phase, neither the cloak-field
                        // checks nor any later check runs.
                        PT360_verifytest.UpdateTestDesc("360KHz Negtiation phase was not found, verify setup and rerun", -1);
                        PT360_verifytest.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(PT360_verifytest, true);
                    }


                }
                else
                {

                    // Without the PT_360 anchor phase, only this single Error is recorded.
                    PT360_verifytest.UpdateTestResult(TestResult.Error);
                    PT360_verifytest.UpdateTestDesc("360KHz sequence PT_phase was not found, verify setup and rerun", -1);
                    testobj.AddTest(PT360_verifytest, true);

                }


                

            }
            catch (Exception ex)
            {
                // Logs the exception text with a fixed label and lets validation end normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, "TD_1_8_5_4_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_COMMS_DENIED --> ValidateSubtest()" + ex?.ToString());

            }
            return isreportable;
        }
        #endregion
    }
}
