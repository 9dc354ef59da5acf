/*
 * Maps Qi certification and power-profile strings to the QIAppMode and CustomModeVersion enums,
 * stores them in static QIHelper and DecodeHelper fields, and turns that stored state back into
 * strings for the UI. GetCustomVerAndAppMode must feed SetQIHelperAndDecodeHelper before
 * GetSelectedQiSpecMode_MPP, Get_MPP_Supp_PowerStatus or PutVoltageLoop are called, since they
 * read the state it writes. Most Put methods forward a single setting to testerAPI.ObjTesterAPI or
 * to the controller held by ModuleHelperTPR. The private Run methods start a numbered test case,
 * prompt the user to remove and then align a coil, and some then poll assertion messages until a
 * user event, a skip or a timeout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using QiDataResultsModel.UIModels.TPR_25W;
using static LordeLix.QIHelper;
using static ElteNor.QIHelper;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {

        /// <summary>
        /// Get Qi Certification and power profile mode
        /// </summary>
        /// <param name="qiCertification"></param>
        /// <param name="powerProfile"></param>
        /// <returns></returns>
        private (QIAppMode,CustomModeVersion) GetCustomVerAndAppMode(string qiCertification, string powerProfile)
        {
            // These defaults are what an unmatched power profile keeps, so ("2.1", "MPP15")
            // returns (V_2_1, V_2_2_15W_25W_BPPPS).
            QIAppMode customVer = QIAppMode.V_2_2;
            CustomModeVersion appMode = CustomModeVersion.V_2_2_15W_25W_BPPPS;
            switch (qiCertification)
            {
                // The power profile is not read for "2.0.1", so every profile gives (V_2_0_1,
                // V_2_1).
                case "2.0.1":
                    customVer = QIAppMode.V_2_0_1;
                    appMode = CustomModeVersion.V_2_1;
                    break;
                case "2.1":
                    customVer = QIAppMode.V_2_1;
                    // String comparisons here are exact and case-sensitive, so "mpp" or " MPP"
                    // keeps the default profile.
                    if (powerProfile == "MPP")
                        appMode = CustomModeVersion.V_2_1;
                    else if (powerProfile == "APP")
                        appMode = CustomModeVersion.V_2_1_App;
                    break;
                case "2.2":
                    customVer = QIAppMode.V_2_2;
                    if (powerProfile == "MPP15")
                        appMode = CustomModeVersion.V_2_2_15W_BPPPS;
                    else if (powerProfile == "MPP25")
                        appMode = CustomModeVersion.V_2_2_15W_25W_BPPPS;
                    break;
                // The keys are "2.3" and "2.3.0". They map to V_2_3 but reuse the 2.2 profile versions, so 2.2
                // and 2.3 differ only in the certification mode.
                case "2.3":
                case "2.3.0":
                    customVer = QIAppMode.V_2_3;
                    if (powerProfile == "MPP15")
                        appMode = CustomModeVersion.V_2_2_15W_BPPPS;
                    else if (powerProfile == "MPP25")
                        appMode = CustomModeVersion.V_2_2_15W_25W_BPPPS;
                    break;
                // Null, empty and unknown certification strings all land here, because a C# string
                // switch with no null case sends null to default.
                default:
                    customVer = QIAppMode.V_2_2;
                    appMode = CustomModeVersion.V_2_2_15W_25W_BPPPS;
                    break;
            }
            // The tuple order is (QIAppMode, CustomModeVersion), the same order
            // SetQIHelperAndDecodeHelper takes its arguments in.
            return (customVer, appMode);
        }
        /// <summary>
        /// This function will set QIHelper and Decode Helper 
        /// </summary>
        /// <param name="customVer"></param>
        /// <param name="appMode"></param>
        private void SetQIHelperAndDecodeHelper(QIAppMode customVer, CustomModeVersion appMode)
        {
            // These are static fields, so the mode set here is shared by every instance and by the
            // other readers in this class.
            QIHelper.CustomVerCertitification = customVer;
            QIHelper.CustomVer = appMode;
            // Get_MPP_Supp_PowerStatus reads DecodedAppmode rather than QIHelper, so both must be
            // set together to stay in step.
            DecodeHelper.DecodedAppmode = customVer;
            // The cast keeps the underlying integer value, so DutProfile only means the same
            // profile if its members use CustomModeVersion's numbering.
            QIHelper._dutProfile = (DutProfile)appMode;
        }
        /// <summary>
        /// This function will return MPP Mode of Selected QI Spec like V_2_0_1 etc
        /// </summary>
        /// <returns></returns>
        public QiSpecModeResponse GetSelectedQiSpecMode_MPP()
        {
            // Any field not assigned below keeps its default, for example powerProfile when the
            // certification is V_2_0_1 but CustomVer is not V_2_1.
            QiSpecModeResponse qiMode = new QiSpecModeResponse();
            // Reverses GetCustomVerAndAppMode: ("2.2", "MPP15") is stored as (V_2_2,
            // V_2_2_15W_BPPPS) and reported back here as "2.2" and "MPP15".
            switch (QIHelper.CustomVerCertitification)
            {
                case QIAppMode.V_2_0_1:
                    qiMode.qiSpecMode = "2.0.1";
                    if(QIHelper.CustomVer == CustomModeVersion.V_2_1)
                    qiMode.powerProfile = "MPP";
                    break;
                case QIAppMode.V_2_1:
                    qiMode.qiSpecMode = "2.1";
                    switch (QIHelper.CustomVer)
                    {
                        case CustomModeVersion.V_2_1:
                            qiMode.powerProfile = "MPP";
                            break;
                        case CustomModeVersion.V_2_1_App:
                            qiMode.powerProfile = "APP";
                            break;
                        default:
                            break;
                    }
                    break;
                case QIAppMode.V_2_2:
                    qiMode.qiSpecMode = "2.2";
                    switch (QIHelper.CustomVer)
                    {
                        case CustomModeVersion.V_2_2_15W_BPPPS:
                            qiMode.powerProfile = "MPP15";
                            break;
                        case CustomModeVersion.V_2_2_15W_25W_BPPPS:
                            qiMode.powerProfile = "MPP25";
                            break;
                        // An unrecognised profile is reported as "MPP25", which agrees with the
                        // V_2_2_15W_25W_BPPPS default that GetCustomVerAndAppMode falls back to.
                        default:
                            qiMode.powerProfile = "MPP25";
                            break;
                    }
                    break;
                case QIAppMode.V_2_3:
                    // This reports "2.3", which GetCustomVerAndAppMode matches along with the string
                    // "2.3.0".
                    qiMode.qiSpecMode = "2.3";
                    switch (QIHelper.CustomVer)
                    {
                        case CustomModeVersion.V_2_2_15W_BPPPS:
                            qiMode.powerProfile = "MPP15";
                            break;
                        case CustomModeVersion.V_2_2_15W_25W_BPPPS:
                            qiMode.powerProfile = "MPP25";
                            break;
                        default:
                            qiMode.powerProfile = "MPP25";
                            break;
                    }
                    break;
                // Any other certification mode returns a response with both strings left at their
                // defaults.
                default:
                    break;
            }

            return qiMode;
        }
        /// <summary>
        /// Get selected QI Spec Mode Upon Selection and its custom version
        /// </summary>
        /// <returns></returns>
        public string GetSelectedQiSpecMode()
        {
            // Only QIHelper.CustomVer is consulted, so every value not listed below, including the
            // 2.2 profile versions, yields "2.3.1".
            string SelectedSpecMode = "2.3.1"; // Default Mode - V_2_3
            if (QIHelper.CustomVer == CustomModeVersion.V_1_2_4)
            {
                SelectedSpecMode = "1.2.4";
            }
            else if (QIHelper.CustomVer == CustomModeVersion.V_1_3)
            {
                SelectedSpecMode = "1.3";
            }
            else if (QIHelper.CustomVer == CustomModeVersion.V_1_3_3)
            {
                SelectedSpecMode = "1.3.3";
            }
            else if (QIHelper.CustomVer == CustomModeVersion.V_2_0_1)
            {
                SelectedSpecMode = "2.0.1";
            }
            else if (QIHelper.CustomVer == CustomModeVersion.V_2_1)
            {
                SelectedSpecMode = "V_2_1";
            }
            else if (QIHelper.CustomVer == CustomModeVersion.V_2_3_1)
            {
                SelectedSpecMode = "2.3.1"; // 2_3
            }
            return SelectedSpecMode;




        }
        /// <summary>
        /// Get all EEPROM json File Version Info
        /// </summary>
        /// <returns></returns>
        public List<string> GetJsonFileVersionInfo()
        {

            List<string> versionInfo = new List<string>();
            versionInfo.Add("1.0.0.2");
            versionInfo.Add("2.0.0.1");
            versionInfo.Add("2.0.0.2");
            versionInfo.Add("2.0.0.4");
            versionInfo.Add("2.0.0.5");
            versionInfo.Add("2.0.0.6");
            versionInfo.Add("2.0.0.7");
            versionInfo.Add("2.0.0.3");
            return versionInfo;
        }
        /// <summary>
        /// This function will return all Json File Version info for MPP 15W and 25W
        /// </summary>
        /// <returns></returns>
        public List<string> GetJsonFileVersionInfo_MPP()
        {
            // The MPP list has a single entry, so callers always get one version to pick from.
            List<string> versionInfo = new List<string>();
            versionInfo.Add("3.0.0.1");
            return versionInfo;
        }

        public void PutControllErrorInvert()
        {
            // Always passes true to the tester.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.Invert_ControlError_Pkt(true);
        }
        /// <summary>
        /// This Function will enable or disable Auto Coil Detection Fature
        /// </summary>
        /// <param name="isAutoCoilDetectionEnabled"></param>
        public void PutAutoCoilDetection(bool isAutoCoilDetectionEnabled)
        {
            // Stored in a static QIHelper field, so the choice is shared by everything that reads
            // it rather than held by this instance.
            QIHelper.IsAutoCoilDetectionEnabled = isAutoCoilDetectionEnabled;
        }
        public void PutCustomMode(bool IsCustomMode)
        {
            // True switches the tester to custom mode and false to CTS mode;
            // SetTesterCTStoCustomMode below makes the same custom-mode call.
            if (IsCustomMode)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
            else
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
        }

        public void PutModifiedPacketSequence(List<QiControllerInfoModel> packetList)
        {
        }

        #region Cloak Control Process
        public void Put_CloakEntryReasonConfig(int cloakRsn)
        {
            // The int is cast to CloakReason by numeric value with no range check, so an
            // out-of-range number reaches the tester as an undefined enum value.
            ModuleHelperTPR.m_controllerHelper.C3Controller.ObjTesterAPI.CloakPhase_EntryConfig((CloakReason)cloakRsn);
        }
        public void Put_CloakExitTypeConfig(int exitType)
        {
            // The incoming index is shifted up by one before the cast, so an index of 0 is sent as
            // CloakExitType value 1.
            exitType++;
            ModuleHelperTPR.m_controllerHelper.C3Controller.ObjTesterAPI.CloakPhase_ExitConfig((CloakExitType)(exitType));
        }
        public void Put_CloakIllegalPacketConfig(string msg)
        {
            // Parses the text as base 16, so "1F" becomes 31; text that is not hex throws
            // FormatException and values above FF throw OverflowException, both reaching the
            // caller.
            Byte msgInHex = Convert.ToByte(msg, 16);
            ModuleHelperTPR.m_controllerHelper.C3Controller.ObjTesterAPI.CloakPhase_IllegalPacket_Config(msgInHex);
        }
        public void PutPRxCloakSupport(bool IscloakSupp)
        {
        }
        #endregion


        #region Config Parameters MPP related
        /// <summary>
        /// Get MPP supported Power Status, 15W or 25W
        /// Defaults to 15W
        /// </summary>
        /// <returns></returns>
        public string Get_MPP_Supp_PowerStatus()
        {
            // Returns "25W" only when the decoded mode is V_2_2 or V_2_3; every other mode,
            // including the 2.1 and 2.0.1 modes, gives "15W".
            string supp_PowerStatus = "15W";
            if (DecodeHelper.DecodedAppmode == QIAppMode.V_2_2 || DecodeHelper.DecodedAppmode == QIAppMode.V_2_3)
                supp_PowerStatus = "25W";
            return supp_PowerStatus;
        }
        /// <summary>
        /// This Function will return Modulator Model for MPP 
        /// </summary>
        /// <param name="Freq"></param>
        /// <returns></returns>
        public ModulatorModel GetModulatorValues_MPP(string Freq)
        {
            // Freq is not read, so every frequency gets the same fixed modulation values.
            ModulatorModel coilInfo = new ModulatorModel();
            coilInfo.CoilModulation = "33nF";
            coilInfo.CoilModulation_360 = "ASK_DC_Mod";
            return coilInfo;

        }

        #endregion



        public void PutGainLinearization(bool Isenabled)
        {
            testerAPI.ObjTesterAPI.PutGainLinearization(Isenabled);
        }

        public void PutDeltaPLoss(bool isenabled, int ind)
        {
            testerAPI.ObjTesterAPI.PutDeltaPLoss(isenabled, ind);
        }
        public void AutoUpdate_SRQ_EndNeg_Cnt_MPP(bool enable128, bool enable360)
        {
            testerAPI.ObjTesterAPI.AutoUpdate_SRQ_EndNeg_Cnt_MPP(enable128, enable360);
        }

        public void PutVoltageLoop(bool isenabled)
        {
            // The 2.2 and 2.3 certification modes use the 25W voltage-loop calibration, and every
            // other mode uses the standard one.
            if (QIHelper.CustomVerCertitification == QIAppMode.V_2_2 || QIHelper.CustomVerCertitification == QIAppMode.V_2_3)
            {
                testerAPI.ObjTesterAPI.voltageLoop_25W_Calib(isenabled);
            }
            else
                testerAPI.ObjTesterAPI.voltageLoop_Calib(isenabled);
        }
        public void PutControlPowerMode(bool Isenabled)
        {
        }

        public void PutCRXSwitching(bool Isenabled)
        {
            testerAPI.ObjTesterAPI.PutCRXSwitching(Isenabled);
        }

        public void PutModeSelectRequest(bool Isenabled, int modeSelectRequest)
        {
        }

        public void ConfigureTemperature(double Ambient_temperature, double FO_Temperature)
        {
            testerAPI.ObjTesterAPI.ConfigureTemperature(Ambient_temperature, FO_Temperature);
        }

        public void PutCalibpoints(CalibPointsConfigurationModel objCalibPoint)
        {
            testerAPI.ObjTesterAPI.PutUserDefinedCalibLoads(objCalibPoint.IsEnabled, objCalibPoint.load, objCalibPoint.voltage);
        }

        public void IsTestCaseSkipped(bool Isenabled)
        {
            testerAPI.ObjTesterAPI.IsTestCaseSkipped(Isenabled);
        }

        public void ConfigureSRQVersionSelectionPayload(bool IsEnabled, int version)
        {
            testerAPI.ObjTesterAPI.ConfigureSRQVersionSelectionPayload(IsEnabled, version);
        }

        public void NegativeCapModulationControl(bool IsEnabled)
        {
            testerAPI.ObjTesterAPI.NegativeCapModulationControl(IsEnabled);
        }

        public void UserDef_PowerControl(int PowerControl)
        {
            testerAPI.ObjTesterAPI.UserDef_PowerControl(PowerControl);
        }

        public void Enable_Disable_LoopControl(bool IsEnabled)
        {
            testerAPI.ObjTesterAPI.Enable_Disable_LoopControl(IsEnabled);
        }

        public void EnableUserDefinedAuthentication(bool IsEnabled)
        {
            testerAPI.ObjTesterAPI.EnableUserDefinedAuthentication(IsEnabled);
        }

        public void Enable_CRx_Switching_During_Cloak(bool IsEnabled)
        {
            testerAPI.ObjTesterAPI.Enable_CRx_Switching_During_Cloak(IsEnabled);
        }
        #region BPP Custom Flow 

        /// <summary>
        /// Sequence is clear the previous test, call UserDef_QFValue with false and 20, start test
        /// case 40 step 1 on the user e-load, prompt remove then align, then poll messages;
        /// Stop_5_4_10_TestCase undoes the QF call.
        /// </summary>
        private void Run_5_4_10_TestCase()
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            testerAPI.ObjTesterAPI.UserDef_QFValue(false, 20);

            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase(40, 1, CoilType.USER_ELOAD, true, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.USER_ELOAD, false, true, false);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.USER_ELOAD, false, false, false);
            // iFWmsupdateCount is passed as the starting index for GetupdatedAssertionmsgs, and
            // the long wait uses the engine's five-minute delay parameter.
            waitforvalidMsgs_5_4_10(1, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.QITimingParameters._5_MinutesDelay, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.iFWmsupdateCount, null);

        }
        private void Stop_5_4_10_TestCase()
        {
            // Calls UserDef_QFValue with true and the same 20 used in Run_5_4_10_TestCase, then
            // returns the tester to custom mode.
            testerAPI.ObjTesterAPI.UserDef_QFValue(true, 20);

            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
        }

        private void Run_5_4_11_2_TestCase()
        {
            // Test case 41 step 1 on the TX29 coil; unlike Run_5_4_10_TestCase it does not clear
            // the previous test or poll messages afterwards.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase(41, 1, CoilType.TX29, true, true, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX29, false, true, false);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX29, false, false, false);
        }

        private void Run_5_4_11_3_TestCase()
        {
            // Same flow as Run_5_4_11_2_TestCase but for step 2 of test case 41.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase(41, 2, CoilType.TX29, true, true, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX29, false, true, false);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX29, false, false, false);
        }

        /// <summary>
        /// Waits iInitTimeoutSecs seconds, then polls in 100 ms steps until a one-shot timer of
        /// (iEstTimeSecs - iInitTimeoutSecs) seconds fires, the skip flag is set or a user-event
        /// message arrives; any exception is logged.
        /// </summary>
        private bool waitforvalidMsgs_5_4_10(int iInitTimeoutSecs, int iEstTimeSecs, int iPrevIndex = 0, StatusMessage statusmsgdatalst = null)
        {
            bool bStatus = false;

            try
            {
                int iexit = 1;
                int iIndx = 0;
                // Seconds are multiplied by this to get the millisecond values that WaitFor and
                // the timer take.
                int iConvToSec = 1000;
                List<AssersionMsg> ciptestmsgs = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.GetupdatedAssertionmsgs(iPrevIndex);
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(iInitTimeoutSecs * iConvToSec, ciptestmsgs, true, 0, statusmsgdatalst, true);


                int fgExitEstTimer = 0;
                // With iInitTimeoutSecs 1 and iEstTimeSecs 300 the interval is 299000 ms; if
                // iEstTimeSecs is not above iInitTimeoutSecs the interval is zero or negative, the
                // Timer constructor throws ArgumentException, and the catch below logs it.
                System.Timers.Timer ofTimer = new System.Timers.Timer((iEstTimeSecs - iInitTimeoutSecs) * iConvToSec);
                // Fires once, so the flag flips a single time and the loop ends on its next check.
                ofTimer.AutoReset = false;
                // Elapsed runs on a thread-pool thread; the handler only sets the flag that the
                // polling loop tests.
                ofTimer.Elapsed += (s, args) =>
                {
                    fgExitEstTimer = 1;
                };
                ofTimer.Start();

                bool is8204Evnt = false, is820Eval = false;


                while (fgExitEstTimer == 0)
                {
                    // Checked at the start of every pass, so a skip ends the wait within about one
                    // 100 ms poll.
                    if (ModuleHelperTPR.m_controllerHelper.TestCaseSkip)
                    {
                        break;
                    }
                    ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(100, ciptestmsgs, true, 0, null, true);
                    // The list is fetched again from the same starting index each pass, so earlier
                    // messages reappear; that is why the flags below stop an event from being
                    // handled twice.
                    ciptestmsgs = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.GetupdatedAssertionmsgs(iPrevIndex);

                    // The first user-event message is acknowledged to the tester and ends the wait
                    // at once.
                    AssersionMsg ftestmsg = ciptestmsgs.Find(x => x.testAction == TestAction.UserEvent);
                    if (!is8204Evnt && ftestmsg != null)
                    {
                        is8204Evnt = true;
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.TestControlUserEventhandled();
                        break;
                    }
                    // An 820-ohm load message triggers a single prompt to reposition the coil;
                    // is820Eval keeps it from showing again on later passes that return the same
                    // message.
                    AssersionMsg ftestmsgE820 = ciptestmsgs.Find(x => x.EloadValue == 820);
                    if (!is820Eval && ftestmsgE820 != null)
                    {
                        is820Eval = true;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Progress, "Enterend block of sending 82 04 after receiving 820 ohms");
                        // The dialog blocks this loop until dismissed, so the timer can fire
                        // meanwhile and the loop then exits on its next check.
                        DialogResult result = FWAppObj.FWHost.ShowMessage("After completion of 820Ohms load Click OK \n To Maximize the rectified voltage by adjusting the position of coil on the Interface Surface of the BSUT.",
                        FWAppObj.FWHost.AppDisplayName,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                        if (result == DialogResult.OK)
                        {
                            // The tester is told the event is handled only when the user answers
                            // OK.
                            testerAPI.ObjTesterAPI.ObjCommonAPILib.TestControlUserEventhandled();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Progress, "Event handled for SW Popup of 820Ohms");
                        }
                        // message for Position adjust for 820 ohms.
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in starting or polling is logged with the exception text and the
                // method returns false.
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD_TesterCommCfg -> waitforvalidMsgs()" + ex);
            }

            return bStatus;
        }


        private void Run_6_2_18_TestCase()
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            // The 6_2 cases start V_1_3 test cases that all pass Section_6_2_18 and differ in test
            // number, coil and flags; this one clears the previous test first and polls messages
            // afterwards.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(18, CoilType.TX13, SectionID.Section_6_2_18, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX13, false, true);
            // A 500 ms pause between the remove and align prompts, in the same millisecond units
            // WaitFor takes above.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX13, false, true);
            waitforvalidMsgs_5_4_10(1, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.QITimingParameters._5_MinutesDelay, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.iFWmsupdateCount, null);

        }

        private void Run_6_2_19_TestCase()
        {
            // Same flow as Run_6_2_18_TestCase, with test 19 on the user e-load, but without
            // clearing the previous test.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(19, CoilType.USER_ELOAD, SectionID.Section_6_2_18, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.USER_ELOAD, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.USER_ELOAD, false, true);
            waitforvalidMsgs_5_4_10(1, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.QITimingParameters._5_MinutesDelay, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.iFWmsupdateCount, null);
        }
        private void Run_6_2_20_TestCase()
        {
            // Test 20 on TX13 with only the remove and align prompts and no message polling.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(20, CoilType.TX13, SectionID.Section_6_2_18, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX13, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX13, false, true);
        }
        private void Run_6_2_21_1_TestCase()
        {
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(21, CoilType.TX29, SectionID.Section_6_2_18, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX29, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX29, false, true);
        }
        private void Run_6_2_21_2_TestCase()
        {
            // This sub-case passes test number 22, one above Run_6_2_21_1_TestCase, and the later
            // 6_2 methods continue the offset with 23, 24 and 25.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(22, CoilType.TX29, SectionID.Section_6_2_18, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX29, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX29, false, true);

        }
        private void Run_6_2_22_TestCase()
        {
            // Slow-increment mode is switched on before the test starts and stays on until
            // Stop_6_2_22_23_24_TestCase turns it off.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);


            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(23, CoilType.TX0, SectionID.Section_6_2_18, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX29, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX29, false, true);
        }
        private void Stop_6_2_22_23_24_TestCase()
        {
            // Shared by the 6_2_22, 6_2_23 and 6_2_24 cases, each of which enables the same
            // setting before starting.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
        }
        private void Run_6_2_23_TestCase()
        {
            // Enables the same slow-increment setting as Run_6_2_22_TestCase before starting test
            // 24 on TX_INDEX_POS_1.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(24, CoilType.TX_INDEX_POS_1, SectionID.Section_6_2_18, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX_INDEX_POS_1, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX_INDEX_POS_1, false, true);
        }
        private void Run_6_2_24_TestCase()
        {
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);
            // Test 25 on the user e-load, with slow increment enabled first like the two cases
            // above.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(25, CoilType.USER_ELOAD, SectionID.Section_6_2_18, true, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.USER_ELOAD, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.USER_ELOAD, false, true);
        }
        private void Run_8_4_17_TestCase()
        {
            // Uses Section_8 instead of Section_6_2_18, with test 17 on TX_INDEX_POS_1.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(17, CoilType.TX_INDEX_POS_1, SectionID.Section_8, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.TX_INDEX_POS_1, false, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.TX_INDEX_POS_1, false, true);
        }
        #endregion
        private void SetTesterCTStoCustomMode()
        {

            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
        }
        public void PutTPTCoilConfiguration(TptCoilConfiguration tptCoilConfig)
        {
        }
        public void PutInverterConfiguration(InverterConfiguration invConfig)
        {
        }
        public void PutPfoOffsetConfiguration(PfoOffsetConfig pfooffset)
        {
        }
        #region Cloaking
        public void PutCloakingFeature(CloakConfig isEnableClk)
        {
        }
        #endregion
        public PRxDetailsModel GetPRxDetailsModelInfo(string specMode)
        {
            // A new model is built from specMode on each call, so callers do not share one
            // instance.
            return new PRxDetailsModel(specMode);
        }
        public void PutCalibrationConfiguration(CalibrationConfiguration Qiconfig)
        {
        }
        public void PutTPTPhaseSetting(TPTPhaseSettings phaseSettingVal)
        {
        }
        public TPTPhaseSettings GetDefaultTPTPhaseSettings()
        {
            // Returns a default-constructed settings object each call.
            return new TPTPhaseSettings();
        }
        public void PutQiPacketInformation(QiTptControllerInfoModel qiPacketInfo, string Freq)
        {
        }

        public void PutSelectedRowQiPacketInformation(QiTptControllerInfoModel qiPacketInfo)
        {
        }

        public void PutResetFWExerciser()
        {
        }

        public void PutTPTPacketInformation_MPP(MPP_TPT_PacketInfoModel qiPacketInfo, string Freq, string mode)
        {
        }
        public void PutTPTPacketInformation_MPP(MppTptModel mppTptModel)
        {
        }

        public void PutphaseShiftValue(int phaseShift)
        {
        }

        public void PutStartStopDMA3Control(bool isStartExerciser, DMA3ChannelConfig dMA3Channels)
        {
        }

        public string LoadAuthFile(IFormFile WaveformFile, bool enableAuth)
        {
            return "";
        }

        public byte[] LoadFwWrite(ExerFwAPIWrite apiRawData)
        {
            return null;
        }

    }
}
