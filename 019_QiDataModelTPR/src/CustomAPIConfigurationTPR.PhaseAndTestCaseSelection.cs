/*
 * Turns selections made in a custom-mode configuration screen into tester settings, and supplies
 * that screen with its choice lists: trigger names, power profile values, controller test cases
 * and default phase settings. The Put methods mostly write the strings they receive into static
 * state on QIHelper and DecodeHelper, or forward them to testerAPI.ObjTesterAPI.ObjCommonAPILib.
 * QIHelper.CustomVer is written by the two spec-mode methods and read by the test-case list, the
 * test-case dispatch, GetDefaultPhaseSettings and PutPhaseSetting, so the spec mode chosen earlier
 * decides what those return or send. PutPhaseSetting compares each received phase value with the
 * defaults that GetDefaultPhaseSettings builds from the same version and from
 * QIHelper.SelectedcoilTypeinFW, and sends only the values that differ.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using WelriNo;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using static QiDataResultsModel.CommonHelper;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
       /// <summary>
       /// This method is used to get the List value for Triggers
       /// </summary>
        public List<string> GetTriggerMsg_MPP_TPR()
        {
            // The list starts with two literal entries, then adds each MsgType member's enum
            // description in the order written here, so a caller that uses positions in this list
            // depends on that order.
            List<string> list = new List<string>() { "Instant Trigger", "Clear Trigger" };
            list.Add(EnumHelper.GetEnumDescription(MsgType.UsePing, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.UsePing2, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.CHS_Start, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.CHS_Stop, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.FOD_Start, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.FOD_Stop, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.RPT_Start, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.RPT_Count, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.RPT_Stop, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.UseCount, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.GetConfiguration, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.Stop, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.Idle, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.AFP_Start, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.AFP_Count, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.AFP_Stop, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.Renegotiate, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.Renegotiation_Start, true).ToString());
            list.Add(EnumHelper.GetEnumDescription(MsgType.Renegotiation_Stop, true).ToString());
            // These six entries are "SRQ/" followed by the ToString text of a
            // SpecificRequestField_MPP member, not by an enum description like the entries above.
            list.Add("SRQ/" + SpecificRequestField_MPP.SRQFodStarted.ToString());
            list.Add("SRQ/" + SpecificRequestField_MPP.SRQAFPStarted.ToString());
            list.Add("SRQ/" + SpecificRequestField_MPP.SRQNegotiationStarted.ToString());
            list.Add("SRQ/" + SpecificRequestField_MPP.SRQPreAuthenticationStarted.ToString());
            list.Add("SRQ/" + SpecificRequestField_MPP.SRQAuthenticationStarted.ToString());
            list.Add("SRQ/" + SpecificRequestField_MPP.SRQParameterValueChanged.ToString());
            return list;
        }
        /// <summary>
        /// Builds a new list on every call, so a caller can change the result without affecting
        /// later calls.
        /// </summary>
        public List<string> GetPPValues()
        {
            var Power_Profile_Val = new List<string>();
            Power_Profile_Val.Add("5");
            Power_Profile_Val.Add("8");
            Power_Profile_Val.Add("12");
            Power_Profile_Val.Add("15");
            return Power_Profile_Val;
        }
        /// <summary>
        /// Same shape as GetPPValues but with its own four values, from 5 up to 25.
        /// </summary>
        public List<string> GetPPValues_MPP()
        {
            var Power_Profile_Val = new List<string>();
            Power_Profile_Val.Add("5");
            Power_Profile_Val.Add("10");
            Power_Profile_Val.Add("15");
            Power_Profile_Val.Add("25");

            return Power_Profile_Val;
        }
        public void PutPPValues(string Selected_PP_Val)
        {
        }
        /// <summary>
        /// To send the selected Configuration file name in the Load Config 
        /// </summary>
        public void PutLoadConfigurationFileData(string fName)
        {
            // Replace removes every ".json" in the name, not only a trailing one, and a null fName
            // throws at Contains; for example "profile.json" is stored as "profile".
            if (fName.Contains(".json")) fName = fName.Replace(".json", "");
            // A name that is empty after stripping, such as ".json" itself, falls back to the name
            // "ConfigurationFile".
            if (fName != "") QIHelper.LoadConfigJSON_FileName = fName;
            else QIHelper.LoadConfigJSON_FileName = "ConfigurationFile";
        }
        /// <summary>
        /// To send the FileName for Validator 
        /// </summary>
        public void PutValidatorJSONFileName(string fName)
        {
            // Always drops the last five characters, whatever they are: "cfg.json" becomes "cfg",
            // and "abcdefg" becomes "ab". A name of five characters or fewer uses
            // "ConfigurationFile".
            if (fName.Length > 5) QIHelper.LoadConfigJSON_FileName = fName.Remove(fName.Length - 5, 5);
            else QIHelper.LoadConfigJSON_FileName = "ConfigurationFile";
        }
        /// <summary>
        /// To send the selected TestCase Name
        /// </summary>
        public void PutSelectedControllerSettingsTestCase(string selectedTestCase)
        {
            // The tester is switched to CTS mode before the name is matched, so this happens even
            // when the name matches no case below.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();   //QCRD-174457
            if (QIHelper.CustomVer != CustomModeVersion.V_1_3 && QIHelper.CustomVer != CustomModeVersion.V_1_3_3)
            {
                // The versions are split as in GetContollerSettingsTestCase: 1.3 and 1.3.3 use
                // the 6.x/8.x set and every other version the 1.2.4 set. A name from the wrong
                // set does nothing after the mode switch.
                if (selectedTestCase == "TC_5_4_10") Run_5_4_10_TestCase();
                else if (selectedTestCase == "TC_5_4_11(2)") Run_5_4_11_2_TestCase();
                else if (selectedTestCase == "TC_5_4_11(3)") Run_5_4_11_3_TestCase();
            }
            else
            {
                // Names are compared exactly and case-sensitively; an unknown name runs nothing.
                if (selectedTestCase == "TC_6_2_18") Run_6_2_18_TestCase();
                else if (selectedTestCase == "TC_6_2_19") Run_6_2_19_TestCase();
                else if (selectedTestCase == "TC_6_2_20") Run_6_2_20_TestCase();
                else if (selectedTestCase == "TC_6_2_21(1)") Run_6_2_21_1_TestCase();
                else if (selectedTestCase == "TC_6_2_21(2)") Run_6_2_21_2_TestCase();
                else if (selectedTestCase == "TC_6_2_22") Run_6_2_22_TestCase();
                else if (selectedTestCase == "TC_6_2_23") Run_6_2_23_TestCase();
                else if (selectedTestCase == "TC_6_2_24") Run_6_2_24_TestCase();
                else if (selectedTestCase == "TC_8_4_17") Run_8_4_17_TestCase();
            }
        }
        /// <summary>
        /// To send the Selected Test Case to stop execution.
        /// </summary>
        public void PutStopCustomTestCaseExecution(string selectedTestCase)
        {
            // Stopping does not depend on CustomVer. TC_5_4_10 only runs its own stop routine and
            // does not call SetTesterCTStoCustomMode. The 6.2.22 to 6.2.24 cases share one stop
            // routine and then switch mode. The other listed cases only switch mode, and unknown
            // names do nothing.
            if (selectedTestCase == "TC_5_4_10")
            {
                Stop_5_4_10_TestCase();
            }
            else if (selectedTestCase == "TC_6_2_22" || (selectedTestCase == "TC_6_2_24" || selectedTestCase == "TC_6_2_23"))
            {
                // The shared stop routine runs before the tester is put back into custom mode.
                Stop_6_2_22_23_24_TestCase();
                SetTesterCTStoCustomMode();
            }
            else if (selectedTestCase == "TC_5_4_11(2)" || selectedTestCase == "TC_5_4_11(3)" || selectedTestCase == "TC_6_2_18" ||
                selectedTestCase == "TC_6_2_19" || selectedTestCase == "TC_6_2_20" || selectedTestCase == "TC_6_2_21(1)" ||
                selectedTestCase == "TC_6_2_21(2)" || selectedTestCase == "TC_8_4_17")
            {
                SetTesterCTStoCustomMode();
            }
        }
        /// <summary>
        /// To return the Custom Controller Settings TestCase List
        /// </summary>
        /// <returns></returns>
        public List<string> GetContollerSettingsTestCase()
        {
            // This 1.2.4 list is the default. It is replaced below only for 1.3 and 1.3.3, so the
            // names returned always match the branch that PutSelectedControllerSettingsTestCase
            // takes for the same CustomVer.
            var list = new List<string>() { "TC_5_4_10", "TC_5_4_11(2)", "TC_5_4_11(3)" };
            // Only 1.3 and 1.3.3 list the 6.x/8.x cases. Every other version, including 2.x and
            // MPP, gets the 1.2.4 list, and PutSelectedControllerSettingsTestCase dispatches them
            // the same way.
            if (QIHelper.CustomVer == CustomModeVersion.V_1_3 || QIHelper.CustomVer == CustomModeVersion.V_1_3_3)
                list = new List<string>() { "TC_6_2_18", "TC_6_2_19", "TC_6_2_20", "TC_6_2_21(1)", "TC_6_2_21(2)", "TC_6_2_22", "TC_6_2_23", "TC_6_2_24", "TC_8_4_17" };
            return list;
        }


        /// <summary>
        /// Custom settings in TPR
        /// </summary>
        /// <param name="phaseSettingVal"></param>
        public void PutPhaseSetting(PhaseSettings phaseSettingVal)
        {
            // The whole method only acts when the host is in CustomMode; in any other mode the
            // settings are ignored.
            if (FWAppObj.FWHost.AppMode == AppModule.CustomMode)
            {
                // QIHelper.EnabledCustomMode is read again two lines below, after this call, so
                // the default-state reset there runs only if the flag is set by then.
                if (!QIHelper.EnabledCustomMode) testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
                // The defaults are built now from the current CustomVer and coil type; the
                // comparison that gates most of the method uses them.
                PhaseSettings tempPhase = GetDefaultPhaseSettings();
                if (QIHelper.EnabledCustomMode)
                {   //QCRD-174457-3.2.0
                    // The condition is true for every version except MPP, because a value equal to
                    // MPP cannot also equal MPP_PRx or MPE_PRx. So only MPP skips
                    // SetDefaultCustomModeState.
                    if (!(QIHelper.CustomVer == CustomModeVersion.MPP &&
                    QIHelper.CustomVer != CustomModeVersion.MPP_PRx) ||
                    QIHelper.CustomVer == CustomModeVersion.MPE_PRx)
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.SetDefaultCustomModeState();
                }
                // A failed parse leaves 0 and selects Mode_0. Indexes 3, 5 and above leave
                // Custom_SelectedRpModeVal unchanged; for example "4" gives Mode_4 and "3" changes
                // nothing.
                int intVal;
                int.TryParse(phaseSettingVal.PowerTransferPhaseSetting.SelectedRPIndex, out intVal);
                if (intVal == 0) QIHelper.Custom_SelectedRpModeVal = ModeFieldValues.Mode_0;
                else if (intVal == 1) QIHelper.Custom_SelectedRpModeVal = ModeFieldValues.Mode_1;
                else if (intVal == 2) QIHelper.Custom_SelectedRpModeVal = ModeFieldValues.Mode_2;
                else if (intVal == 4) QIHelper.Custom_SelectedRpModeVal = ModeFieldValues.Mode_4;

                // selectedRpForcedIndex picks a display string from rpForced, and that string is
                // mapped to an RP_Mode member by its string_id attribute and stored as an int. A
                // non-numeric index throws FormatException, and an index past the list end throws
                // ArgumentOutOfRangeException; neither is caught in this method.
                QIHelper.modeValueinCustomeMode = (int)EnumHelper.GetEnumBasedOnAttribute<CommonHelper.RP_Mode>(phaseSettingVal.PowerTransferPhaseSetting?.rpForced?[Convert.ToInt32(phaseSettingVal.PowerTransferPhaseSetting.selectedRpForcedIndex)], TestCaseAttributes.string_id);
                HelperMethods_TPR helpe = new HelperMethods_TPR();
                // This flag is set when the negotiation TRetry is sent, so that the ID-phase
                // TRetry below does not overwrite the same NegotiationPhaseTimeout timer.
                bool isRpValueChanged = false;
                bool togValue = phaseSettingVal.CalibrationPhaseSetting.EnableCalibrationPhase;
                // Only disabling is sent to the tester. Leaving calibration enabled only clears
                // the flag, with no enable call.
                if (!togValue)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.Custom_CalibrationPhase_EnableDisable(togValue);
                    // When calibration is disabled, both flags mark the calibration phase as
                    // already done.
                    QIHelper.DisCalibphaseinExermodeboolena = true;
                    DecodeHelper.DecodedIsCalibPhaseDone = true;
                }
                else QIHelper.DisCalibphaseinExermodeboolena = false;
                // This note is shown for that coil even when the received settings equal the
                // defaults.
                if (QIHelper.SelectedcoilTypeinFW == CoilType.Spacer_BSUT_Coil_RxBSUT_Coil_Vendor2_NonFOD_d_sense) FWAppObj.FWHost.ShowMessage("Note: Place 1.5mm spacer between BSUT and the connected coil if Non FOD test case is configured.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Everything from here to the end of the method runs only if PhaseSettings.Equals
                // reports a difference from the defaults. Inside, each field is still compared to
                // its own default and sent only if it differs.
                if (!tempPhase.Equals(phaseSettingVal))
                {
                    // Calibration timers, loads, retry counts and negotiation options are sent
                    // only when the coil's DUT profile is PTU.
                    DutProfile dutProfile = helpe.GetDUTProfilebasedonCoil(QIHelper.SelectedcoilTypeinFW); if (dutProfile == DutProfile.PTU)
                    {
                        // Each TryParse leaves 0 when its string does not parse.
                        double calibphaseLoadVal, calibphaseCEVal, calibphaseRPTimerVal;
                        double.TryParse(phaseSettingVal.CalibrationPhaseSetting.ConfigureRpMode1Timer, out calibphaseLoadVal);
                        double.TryParse(phaseSettingVal.CalibrationPhaseSetting.ConfigureRpMode4Timer, out calibphaseRPTimerVal);
                        double.TryParse(phaseSettingVal.CalibrationPhaseSetting.ConfigureCeTimer, out calibphaseCEVal);
                        // The CE default is version dependent and matches GetDefaultPhaseSettings:
                        // 100 for 1.2.4 and 150 otherwise. The comparison is on raw strings, so
                        // "150.0" counts as changed.
                        bool CEenabled = false;
                        //for version 1.2.4, UserTimeout values are different from others
                        if (QIHelper.CustomVer == CustomModeVersion.V_1_2_4) CEenabled = phaseSettingVal.CalibrationPhaseSetting.ConfigureCeTimer != "100";
                        else CEenabled = phaseSettingVal.CalibrationPhaseSetting.ConfigureCeTimer != "150";
                        // Also raw string comparisons against the defaults 500 and 2000.
                        bool RP1Enabled = phaseSettingVal.CalibrationPhaseSetting.ConfigureRpMode1Timer != "500";
                        bool RP4Enabled = phaseSettingVal.CalibrationPhaseSetting.ConfigureRpMode4Timer != "2000";
                        if (CEenabled || RP1Enabled || RP4Enabled)
                        {
                            // A changed CE timer selects the call with first argument 4 and the
                            // parsed CE value in two slots. Otherwise the call uses first argument
                            // 2 with zeros in those slots. Both calls pass the RP1 and RP4 enable
                            // flags and timer values.
                            if (CEenabled)//isCalibCheckSel equivalent - ID216/15/10/ and calibration phase and check calibration phase is selected
                            {
                                testerAPI.ObjTesterAPI.ObjCommonAPILib.CalibrationconfigurableTimer(4, true, true, false, RP1Enabled, RP4Enabled, false, false, calibphaseCEVal, calibphaseCEVal, 0, calibphaseLoadVal, calibphaseRPTimerVal, 0, 0);

                            }
                            else//isCalibSel== ID216 and calibration phase 
                            {
                                testerAPI.ObjTesterAPI.ObjCommonAPILib.CalibrationconfigurableTimer(2, false, false, false, RP1Enabled, RP4Enabled, false, false, 0, 0, 0, calibphaseLoadVal, calibphaseRPTimerVal, 0, 0);

                            }
                        }
                        // The loads are compared as double.ToString() against the default strings.
                        // That text depends on the current culture, and a formatting difference
                        // such as a trailing zero counts as a change.
                        double getCalibLightLoadVal, getCalibFullLoadVal;
                        double.TryParse(phaseSettingVal.CalibrationPhaseSetting.LightLoad, out getCalibLightLoadVal);
                        double.TryParse(phaseSettingVal.CalibrationPhaseSetting.FullLoad, out getCalibFullLoadVal);
                        string defaultLightloadValue, defaultFullloadValue;
                        helpe.GetDefault_Light_Full_LoadValues(QIHelper.SelectedcoilTypeinFW, out defaultLightloadValue, out defaultFullloadValue);
                        if (getCalibLightLoadVal.ToString() != defaultLightloadValue || getCalibFullLoadVal.ToString() != defaultFullloadValue)
                        {
                            // Fixed load handling is switched on before either load value is sent.
                            testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomFixedLoadHandling(true);
                            if (getCalibLightLoadVal.ToString() != defaultLightloadValue)
                            {
                                // Amps are sent as an int count of thousandths, truncated; for
                                // example 0.25 is sent as 250, and QIHelper keeps the unrounded
                                // product 250.0.
                                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetEload((int)(getCalibLightLoadVal * 1000), Eload.LightLoad, EloadMode.Fixed);
                                QIHelper.CustomLightLoadValue = getCalibLightLoadVal * 1000;
                            }
                            if (getCalibFullLoadVal.ToString() != defaultFullloadValue)
                                testerAPI.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(true, (int)(getCalibFullLoadVal * 1000));
                        }
                        double getCalibRetryCountVal;
                        double.TryParse(phaseSettingVal.CalibrationPhaseSetting.CalibrationPhaseRetries, out getCalibRetryCountVal);
                        // The default is 20 retries. The value is truncated when sent, so "20.7"
                        // sends 20, and an unparsable string parses to 0, which differs from 20
                        // and is sent as 0.
                        if (getCalibRetryCountVal != 20) testerAPI.ObjTesterAPI.ObjCommonAPILib.Custom_RPModeRetryCount((int)getCalibRetryCountVal);
                        int intRetryVal;
                        int.TryParse(phaseSettingVal.NegotiationPhaseSetting.PacketRetryCount, out intRetryVal);
                        // The default is 2. An unparsable count also becomes 0 and is sent.
                        if (intRetryVal != 2) testerAPI.ObjTesterAPI.ObjCommonAPILib.Custom_ResponseRetryCount(intRetryVal);
                        //from 3.1.0
                        double eclRetryTimerVal;
                        double.TryParse(phaseSettingVal.NegotiationPhaseSetting.TRetry, out eclRetryTimerVal);
                        // The default is 60. A changed value sets the NegotiationPhaseTimeout
                        // timer and raises isRpValueChanged.
                        if (eclRetryTimerVal != 60)
                        {
                            testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketTimerConfiguration(Packet_Timers.NegotiationPhaseTimeout, true, eclRetryTimerVal);
                            isRpValueChanged = true;
                        }

                        bool forceNegotiationEnableVal = phaseSettingVal.NegotiationPhaseSetting.ForceNegotiationPhase;
                        // Only true is sent; false sends nothing, so an earlier forced state on
                        // the tester is not cleared here.
                        if (forceNegotiationEnableVal)
                            testerAPI.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(true, true);//force interupt on

                        bool guaranteedPowerVal = phaseSettingVal.NegotiationPhaseSetting.GuaranteedPowerEqualToPotentialPower;//target 5
                        // Like the force option, this is sent only when true.
                        if (guaranteedPowerVal) testerAPI.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(guaranteedPowerVal);
                    }
                    // This step runs for every DUT profile. It writes the same
                    // NegotiationPhaseTimeout timer, so when both TRetry values differ from 60 the
                    // negotiation value wins. For a non-PTU profile isRpValueChanged stays false,
                    // and this value is the one applied.
                    double eclRetryTimerVal1;
                    double.TryParse(phaseSettingVal.IdPhaseSetting.TRetryIDPhase, out eclRetryTimerVal1);
                    if (eclRetryTimerVal1 != 60 && !isRpValueChanged)
                    {
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketTimerConfiguration(Packet_Timers.NegotiationPhaseTimeout, true, eclRetryTimerVal1);
                    }
                    //to change the Force Received Power set to start in the PT phase since 3.1.0, in order to get FreqPulseCount packet successful resp even after suspend/return
                    if (phaseSettingVal.PowerTransferPhaseSetting.ForceReceivedPower && helpe.GetDUTProfilebasedonCoil(QIHelper.SelectedcoilTypeinFW) == DutProfile.PTU) testerAPI.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(true, 4);
                    double eclRetryTimerVal2;
                    double.TryParse(phaseSettingVal.PowerTransferPhaseSetting.TControl, out eclRetryTimerVal2);
                    // The default is 25. A change sets the ControlErrorPacket timer.
                    if (eclRetryTimerVal2 != 25) testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketTimerConfiguration(Packet_Timers.ControlErrorPacket, true, eclRetryTimerVal2);

                    int intVal5;
                    // Same parse as at the top of the method. An index of 0, the default, means no
                    // RP packet is replaced.
                    int.TryParse(phaseSettingVal.PowerTransferPhaseSetting.SelectedRPIndex, out intVal5);
                    int modePosVal;
                    // An unparsable position becomes 0.
                    int.TryParse(phaseSettingVal.PowerTransferPhaseSetting.RP_Position, out modePosVal);
                    if (intVal5 != 0)
                    {
                        if (helpe.GetDUTProfilebasedonCoil(QIHelper.SelectedcoilTypeinFW) == DutProfile.PTU)
                            testerAPI.ObjTesterAPI.ObjCommonAPILib.ReplaceRPpacket(1, intVal5, modePosVal);
                    }
                    int offsetValue;
                    // An unparsable offset becomes 0, which is then compared as "0".
                    int.TryParse(phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset, out offsetValue);

                    bool isMultiOffsetType;
                    string defaultOffset1Val, defaultOffset2Val;
                    // The coil decides both the default offsets and whether offsets are sent as
                    // one value or as three ranges.
                    string defaultoffsetValue = helpe.GetDefault_RPOffsetvalues(QIHelper.SelectedcoilTypeinFW, out isMultiOffsetType, out defaultOffset1Val, out defaultOffset2Val);
                    // The main offset is compared as an int string, so "05" matches a default of
                    // "5". Offsets 1 and 2 are compared as raw strings.
                    if (defaultoffsetValue != offsetValue.ToString() || phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset1 != defaultOffset1Val || phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset2 != defaultOffset2Val)
                    {
                        if (!isMultiOffsetType)//single
                        {
                            // Only the sign of the offset decides the first argument; the offset
                            // itself is passed unchanged.
                            if (offsetValue < 0)
                            {
                                //Actually GUT only can mod;ify 9 to 24, but document say -3 to 9
                                testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(true, offsetValue, true, 0);
                            }
                            else
                            {
                                testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, offsetValue, true, 0);
                            }
                        }
                        else
                        {
                            //to make the range mode of Rp offset by default to 20mw since 3.1.0

                            if (QIHelper.CustomVer == CustomModeVersion.V_1_2_4 && QIHelper.SelectedcoilTypeinFW == CoilType.Spacer_BSUT_Coil_RxBSUT_Coil_Vendor2_NonFOD_d_sense) { phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset1 = phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset; phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset2 = phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset; }
                            // For 1.2.4 with the NonFOD coil, the line above copies the main
                            // offset into offsets 1 and 2, so all three entries are equal. This
                            // also changes the caller's object. Convert.ToInt32 throws on
                            // non-numeric text, unlike the TryParse calls above.
                            testerAPI.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { Convert.ToInt32(phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset), Convert.ToInt32(phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset1), Convert.ToInt32(phaseSettingVal.PowerTransferPhaseSetting.ReceivedPowerOffset2) }, new List<double>() { 0, 0, 0 });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// To Get the Default Phase Setting
        /// </summary>
        /// <returns> PhaseSettings</returns>
        public PhaseSettings GetDefaultPhaseSettings()
        {
            // Every value set here is a default that PutPhaseSetting compares against: 60, 2, 20,
            // the CE timer, 500, 2000, 25, the coil loads and the offsets.
            PhaseSettings phaseSettingValues = new PhaseSettings();
            HelperMethods_TPR helpe = new HelperMethods_TPR();
            phaseSettingValues.IdPhaseSetting.TRetryIDPhase = "60";

            phaseSettingValues.NegotiationPhaseSetting.ForceNegotiationPhase = false;
            phaseSettingValues.NegotiationPhaseSetting.DisableNegotiationPhase = false;
            phaseSettingValues.NegotiationPhaseSetting.PacketRetryCount = "2";
            phaseSettingValues.NegotiationPhaseSetting.TRetry = "60";

            phaseSettingValues.CalibrationPhaseSetting.EnableCalibrationPhase = true;
            phaseSettingValues.CalibrationPhaseSetting.CalibrationPhaseRetries = "20";
            string defaultLightloadValue, defaultFullloadValue;
            // The loads and offsets depend on QIHelper.SelectedcoilTypeinFW, so the coil type must
            // be set before the defaults are asked for.
            helpe.GetDefault_Light_Full_LoadValues(QIHelper.SelectedcoilTypeinFW, out defaultLightloadValue, out defaultFullloadValue);
            phaseSettingValues.CalibrationPhaseSetting.LightLoad = defaultLightloadValue;
            phaseSettingValues.CalibrationPhaseSetting.FullLoad = defaultFullloadValue;
            // Must stay in step with the CE default check in PutPhaseSetting.
            if (QIHelper.CustomVer == CustomModeVersion.V_1_2_4) phaseSettingValues.CalibrationPhaseSetting.ConfigureCeTimer = "100";
            else phaseSettingValues.CalibrationPhaseSetting.ConfigureCeTimer = "150";
            
            phaseSettingValues.CalibrationPhaseSetting.ConfigureRpMode1Timer = "500";
            phaseSettingValues.CalibrationPhaseSetting.ConfigureRpMode4Timer = "2000";

            phaseSettingValues.PowerTransferPhaseSetting.ForceReceivedPower = false;
            phaseSettingValues.PowerTransferPhaseSetting.ControlErrorInvert = false;
            phaseSettingValues.PowerTransferPhaseSetting.TControl = "25";
            //get coil-endpoint based rppacket 
            bool isMultiOffsetType;
            string defaultOffsetValue, defaultOffset1Val, defaultOffset2Val;
            defaultOffsetValue = helpe.GetDefault_RPOffsetvalues(QIHelper.SelectedcoilTypeinFW, out isMultiOffsetType, out defaultOffset1Val, out defaultOffset2Val);
            phaseSettingValues.PowerTransferPhaseSetting.ReceivedPowerOffset = defaultOffsetValue;
            phaseSettingValues.PowerTransferPhaseSetting.ReceivedPowerOffset1 = defaultOffset1Val;
            phaseSettingValues.PowerTransferPhaseSetting.ReceivedPowerOffset2 = defaultOffset2Val;

            // Eight mode names, Mode 0 to Mode 7.
            phaseSettingValues.PowerTransferPhaseSetting.Replaced_RPMode = new List<string>(){"Mode 0",
                                                                            "Mode 1",
                                                                            "Mode 2",
                                                                            "Mode 3",
                                                                            "Mode 4",
                                                                            "Mode 5",
                                                                            "Mode 6",
                                                                            "Mode 7"};
            // Index "0" for SelectedRPIndex means no RP packet replacement, and
            // selectedRpForcedIndex "0" picks "Disabled" from the rpForced list below.
            phaseSettingValues.PowerTransferPhaseSetting.RP_Position = "0";
            phaseSettingValues.PowerTransferPhaseSetting.SelectedRPIndex = "0";
            phaseSettingValues.PowerTransferPhaseSetting.selectedRpForcedIndex = "0";
            phaseSettingValues.PowerTransferPhaseSetting.rpForced = new List<string>() { "Disabled","EN-Mode 0","EN-Mode 1", "EN-Mode 2", "EN-Mode 4"};

            return phaseSettingValues;
        }

        public int GetFetchCoilQ()
        {
            // Any coil not listed keeps 20; each listed coil returns its own fixed value.
            int val = 20;
            if (QIHelper.SelectedcoilTypeinFW == CoilType.EtA_STD) val = 141;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.BSS_1)
                val = 156;//2.0
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.BSS_2)
                val = 165;//2.0
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.AirFuel)
                val = 149;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Tx1HPM)
                val = 126;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Spacer_BSUT_Coil_RxBSUT_Coil_Vendor2_NonFOD_d_sense)
                val = 132;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_150mm_Coil)
                val = 40;//2.0
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.JEITA_Measurement_Coil_AVG)
                val = 106;//2.0.1
            // Only one branch can match, so the first matching coil decides the result.
            return val;
        }
        public int GetFetchCoilRf()
        {
            // Any coil not listed keeps 108; the coil checks are the same as in GetFetchCoilQ.
            int val = 108;
            if (QIHelper.SelectedcoilTypeinFW == CoilType.EtA_STD) val = 105;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.BSS_1)
                val = 111;//2.0
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.BSS_2)
                val = 104;//2.0
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.AirFuel)
                val = 128;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Tx1HPM)
                val = 93;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Spacer_BSUT_Coil_RxBSUT_Coil_Vendor2_NonFOD_d_sense)
                val = 127;
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_150mm_Coil)
                val = 115;//2.0
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.JEITA_Measurement_Coil_AVG)
                val = 110;//2.0.1
            // Returns the default or the single matched coil value.
            return val;
        }
        /// <summary>
        /// To get th selected QiSpecMode from user end
        /// </summary>
        /// <param name="SpecMode"></param>
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            // Only exact strings match. An unknown string leaves CustomVer and DecodedAppmode
            // unchanged, and only "2.3.1" also calls Spec_Version.
            if (SpecMode == "1.3") { QIHelper.CustomVer = CustomModeVersion.V_1_3; DecodeHelper.DecodedAppmode = QIAppMode.V_1_3; }  //QCRD-174457-3.1.1
            else if (SpecMode == "1.2.4") { QIHelper.CustomVer = CustomModeVersion.V_1_2_4; DecodeHelper.DecodedAppmode = QIAppMode.V_1_2_4; }
            else if (SpecMode == "1.3.3") { QIHelper.CustomVer = CustomModeVersion.V_1_3_3; DecodeHelper.DecodedAppmode = QIAppMode.V_1_3_3; }
            else if (SpecMode == "2.0.0") { QIHelper.CustomVer = CustomModeVersion.V_2_0_0; DecodeHelper.DecodedAppmode = QIAppMode.V_2_0_0; }
            else if (SpecMode == "2.0.1") { QIHelper.CustomVer = CustomModeVersion.V_2_0_1; DecodeHelper.DecodedAppmode = QIAppMode.V_2_0_1; }
            else if (SpecMode == "2.1") { QIHelper.CustomVer = CustomModeVersion.V_2_1; DecodeHelper.DecodedAppmode = QIAppMode.V_2_1; }
            else if (SpecMode == "MPP") { QIHelper.CustomVer = CustomModeVersion.MPP; DecodeHelper.DecodedAppmode = QIAppMode.MPP; }
            else if (SpecMode == "Technology Development") { QIHelper.CustomVer = CustomModeVersion.Technology_Development; DecodeHelper.DecodedAppmode = QIAppMode.Technology_Development; }
            else if (SpecMode == "2.3.1") { QIHelper.CustomVer = CustomModeVersion.V_2_3_1; DecodeHelper.DecodedAppmode = QIAppMode.V_2_3_1; testerAPI.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.V_2_3_1,false); }
            // The version is sent to the tester only when the Ethernet status is NoConnection, and
            // not for MPP, MPP_PRx or MPE_PRx. An unrecognised string still sends the earlier
            // CustomVer.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.NoConnection)
            {
                if (!(QIHelper.CustomVer == CustomModeVersion.MPP || QIHelper.CustomVer == CustomModeVersion.MPP_PRx || QIHelper.CustomVer == CustomModeVersion.MPE_PRx))//Tc No need to call webapi if MPP -v3.0.0
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.SetCustomModeVersion(QIHelper.CustomVer);
            }
        }
        /// <summary>
        /// To get th selected QiSpecMode from user end
        /// </summary>
        /// <param name="request"></param>
        public void PutSelectedQiSpecMode_MPP(QiSpecModeResponse request)
        {
            // Any exception is logged and not rethrown, so steps done before the failure stay in
            // effect.
            try
            {
                (QIAppMode, CustomModeVersion) result = GetCustomVerAndAppMode(request.qiSpecMode, request.powerProfile);
                // The tuple's first item is the application mode and its second item is the
                // custom-mode version.
                QIAppMode qiAppMode = result.Item1;
                CustomModeVersion customModeVersion = result.Item2;
                // The check below reads QIHelper.CustomVer, not the local customModeVersion.
                SetQIHelperAndDecodeHelper(qiAppMode, customModeVersion);
                if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.NoConnection)
                {
                    if (!(QIHelper.CustomVer == CustomModeVersion.MPP || QIHelper.CustomVer == CustomModeVersion.MPP_PRx || QIHelper.CustomVer == CustomModeVersion.MPE_PRx))//Tc No need to call webapi if MPP -v3.0.0
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.SetCustomModeVersion(QIHelper.CustomVer);
                }
                // Enum.TryParse is case-sensitive here and also accepts numeric strings. A null or
                // unmatched powerProfile gives DutProfile.Unknown.
                if (Enum.TryParse<DutProfile>(request.powerProfile, out DutProfile dutProfile))
                {
                    QIHelper._dutProfile = dutProfile;
                }
                else
                {

                    QIHelper._dutProfile = DutProfile.Unknown;
                }
                // DecodedAppmode is set to qiAppMode again here, and the identification packet
                // version is then derived from it.
                DecodeHelper.DecodedAppmode = qiAppMode;
                FWAppObj.FWHost.IdentificatioPacketVersion = EnumHelper.GetDefaultValueDoubleENUM(DecodeHelper.DecodedAppmode);
            }
            catch (Exception ex)
            {
                // The exception is appended to the message text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CustomAPIConfiguration -> PutSelectedQiSpecMode_MPP()" + ex);
            }
        }
    }
}
