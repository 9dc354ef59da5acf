/*
 * Supplies the UI's configuration pages with values worked out from shared QIHelper state, and
 * passes UI actions through to the tester API. The main input is QIHelper.SelectedcoilTypeinFW,
 * the firmware coil type, which picks load lists, initial loads and coil voltages.
 * QIHelper._dCurrentresistiveload is shared: GetSetLoadValues and PutLoadedConfigurationFile write
 * it, and GetCurrentLoadValue reads it. GetTriggerMsg builds the trigger strings that TriggerMsg
 * parses, so the two must keep the same formats. The remaining methods are thin wrappers that send
 * one UI model's fields to a testerAPI call.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : QiDataResultsModel.iUICustomAPIConfiguration
    {
        /// <summary>
        /// Builds the load choices for the selected coil in three layers applied in order: a
        /// per-coil table, then a Custom_19 override for TX_COIL_23_EPP, then an MPP custom-mode
        /// override that replaces whatever came before. A coil matching no branch keeps the values
        /// SetLoadValues starts with. For most coils Load equals InitialLoad and is also the first
        /// list entry.
        /// </summary>
        public SetLoadValues GetSetLoadValues()
        {
            SetLoadValues setLoadValues = new SetLoadValues();
            // Only one branch of this chain can match, since each compares the same coil value.
            // TX_COIL_23_EPP is absent here and is handled only by the Custom_19 block below.
            if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_1_PRMC)//Medium Power - UserHandle: TX_20327 PP5
            {
                setLoadValues.InitialLoad = 32;
                setLoadValues.Load = 32;
                setLoadValues.LoadValues = new List<string> { "32", "16", "8", "3.5" };
                QIHelper._dCurrentresistiveload = 32; 
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_2_EPP)//Tx_20 Sheet - PP_3.1 (5W)
            {
                setLoadValues.InitialLoad = 32;
                setLoadValues.Load = 32;
                setLoadValues.LoadValues = new List<string> { "32", "16", "8.7" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_4_EPP)//Tx_20 Sheet - PP_7_UserHandle (15W)
            {
                setLoadValues.InitialLoad = 127;
                setLoadValues.Load = 127;
                setLoadValues.LoadValues = new List<string> { "127", "64", "32", "16", "10" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_5_AppleLF) //Tx_20 Sheet - Apple 15W_PP7
            {
                setLoadValues.InitialLoad = 255;
                setLoadValues.Load = 255;
                setLoadValues.LoadValues = new List<string> { "255", "127", "75" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_7_MPP_HV)//Tx_20 Sheet  //UserHandle: TX_20327 PP5
            {
                setLoadValues.InitialLoad = 32;
                setLoadValues.Load = 32;
                setLoadValues.LoadValues = new List<string> { "32", "16", "8", "5" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_10_MPP)
            {
                setLoadValues.InitialLoad = 28.7;
                setLoadValues.Load = 28.7;
                setLoadValues.LoadValues = new List<string> { "28.7" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_11_EPP)
            {
                setLoadValues.InitialLoad = 255;
                setLoadValues.Load = 255;
                setLoadValues.LoadValues = new List<string> { "255" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_13_EPP || QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_14_EPP||QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_15_EPP)
            {
                // The three coils share one branch, and the custom version picks the starting
                // load. With Custom_156 the load and the first list entry are 84.8; with any other
                // version they are 100.
                if (QIHelper.CustomVer == CustomModeVersion.Custom_156)//Tx_20 Sheet - UserHandle: TX_20327
                {
                    setLoadValues.InitialLoad = 84.8;
                    setLoadValues.Load = 84.8;
                    setLoadValues.LoadValues = new List<string> { "84.8", "16", "8", "5" };
                }
                else
                {
                    setLoadValues.InitialLoad = 100;
                    setLoadValues.Load = 100;
                    setLoadValues.LoadValues = new List<string> { "100", "16", "8", "5" };
                }
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_20_MPPHV)
            {
                setLoadValues.InitialLoad = 32;                                //Tx_20 Sheet - PP5
                setLoadValues.Load = 32;
                setLoadValues.LoadValues = new List<string> { "32", "16", "8", "3.5" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_21_MPP)
            {
                setLoadValues.InitialLoad = 96;                                //MEDIUM_POWER_P2000_PRE_PRODUCTION_COIL - UserHandle:	TX_BQ 72987
                setLoadValues.Load = 96;
                setLoadValues.LoadValues = new List<string> { "96" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_6_EPP)    //ALL_POWERCLASS_PRODTPTR_CUSTOMIZED
            {
                setLoadValues.InitialLoad = 32;                                  //Tx_20 Sheet - PP_3.1 (5W)
                setLoadValues.Load = 32;
                setLoadValues.LoadValues = new List<string> { "32", "16", "8.7" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_18_EPP)
            {
                // Here the initial load is the second list entry rather than the first: 42 follows
                // 84. The TX_COIL_19_EPP and TX_COIL_22_EPP branches work the same way, with 96
                // after 192 and 120 after 240.
                setLoadValues.InitialLoad = 42;
                setLoadValues.Load = 42;
                setLoadValues.LoadValues = new List<string> { "84", "42", "24", "11", "6.8", "5.1", "4.2" };
            }
            else if(QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_19_EPP)
            {
                setLoadValues.InitialLoad = 96;
                setLoadValues.Load = 96;
                setLoadValues.LoadValues = new List<string> { "192", "96", "82", "42", "27", "20", "16", "13", "11", "9.6" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_22_EPP)
            {
                setLoadValues.InitialLoad = 120;
                setLoadValues.Load = 120;
                setLoadValues.LoadValues = new List<string> { "240", "120", "82", "42", "27", "20", "16", "14.4", "12" };
            }
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_24_EPP)
            {
                setLoadValues.InitialLoad = 100;
                setLoadValues.Load = 100;
                setLoadValues.LoadValues = new List<string> { "192", "96", "82", "42", "27", "20", "16", "13", "11", "9.6" };
            }
            // Runs after the coil chain, so under Custom_19 with coil TX_COIL_23_EPP the load
            // becomes 100 and the list starts "100","84.8". With other versions that coil keeps
            // the SetLoadValues defaults.
            if (QIHelper.CustomVer == CustomModeVersion.Custom_19)
            {
                if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_23_EPP)//Tx_20 Sheet   //UserHandle: TX_20327 PP5
                {
                    setLoadValues.InitialLoad = 100;
                    setLoadValues.Load = 100;
                    setLoadValues.LoadValues = new List<string> { "100","84.8", "16", "8", "5" };
                }
            }
            // Comes last, so in MPP custom mode it overrides every coil result with a single load
            // of 50. It is also the only path here that sets srConfigSec, srConfigAmp and ilim.
            if (QIHelper.IsMPPCustomMode())
            {
                setLoadValues.InitialLoad = 50;
                setLoadValues.Load = 50;
                setLoadValues.LoadValues = new List<string> { "50" };
                setLoadValues.srConfigSec = "100";
                setLoadValues.srConfigAmp = "40";
                setLoadValues.ilim = "Enable";
            }
            // Whatever Load the layers above settled on becomes the shared current load, including
            // any default Load when no branch matched. GetCurrentLoadValue reports this value.
            QIHelper._dCurrentresistiveload = setLoadValues.Load;
            return setLoadValues;
        }

        /// <summary>
        /// Ends a load ramp. The sequence is: relax the FOD stop assertion when not in power
        /// transfer, reapply the RPP limits, clear the FOD and load-handle flags, turn ramp mode
        /// off, and reselect the coil when custom mode is off.
        /// </summary>
        public void GetLoadRampStop()
        {
            // The FOD stop assertion message is turned off only when the host is in some mode
            // other than Power_Transfer.
            if (FWAppObj.FWHost.appModeState != QIAppMode.Power_Transfer)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Set_FOD_STOP_AssertionMessage(false);
           
            // Reapplies the RPP start and stop limits kept in QIHelper, each passed with its
            // positive/negative setting.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.RPP_Adjustment(true, QIHelper.RPPStartMin_Positive_Negative, QIHelper.RPPStartMin_mW, QIHelper.RPPStopMin_Positive_Negative, QIHelper.RPPStoptMax_mW);
            QIHelper.IsFODTestEnabled = false;
            QIHelper.IsLoadHandleEnabled = false;
            // The FOD coil and case are put back to COIL_NULL and C1_ACF so that a later FOD test
            // starts from these values.
            QIHelper.FODtestCoilSelect = CoilType.COIL_NULL;
            QIHelper.FODtestCaseDecode = DutProfile.C1_ACF;
            testerAPI.ObjTesterAPI.ObjCommonAPILib.LoadRampMode(false);
            // When custom mode is off, the firmware coil is selected again and the tester is told
            // to enter custom mode.
            if (!QIHelper.EnabledCustomMode)
            {
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CoilSelection(QIHelper.SelectedcoilTypeinFW, true, true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
            }

        }

        /// <summary>
        /// Returns the ramp settings. A reset fills in fixed defaults, and any other call echoes
        /// the values stored in QIHelper.
        /// </summary>
        public LoadRampModel GetLoadRamp(bool isFromResetExerciser)
        {
            LoadRampModel loadRampData = new LoadRampModel();
            // The reset path writes the defaults both to the returned model and to QIHelper. A
            // later call with false therefore returns the same 1000/50/10/1000/600 until something
            // changes QIHelper.
            if (isFromResetExerciser)
            {
                loadRampData.MaximumLoad = 1000;
                loadRampData.MinimumLoad =50;
                loadRampData.StepLoad = 10;
                loadRampData.StepTime = 1000;
                loadRampData.TestDuration = 600;
                QIHelper.MaximumLoad = 1000;
                QIHelper.MinimumLoad = 50;
                QIHelper.StepLoad = 10;
                QIHelper.StepTime = 1000;
                QIHelper.TestDuration = 600;
            }
            else
            {
                // No checks are made here, so values that are zero or out of order in QIHelper are
                // returned as they are.
                loadRampData.StepLoad = QIHelper.StepLoad;
                loadRampData.StepTime = QIHelper.StepTime;
                loadRampData.MaximumLoad = QIHelper.MaximumLoad;
                loadRampData.MinimumLoad = QIHelper.MinimumLoad;
                loadRampData.TestDuration = QIHelper.TestDuration;
            }

            return loadRampData;
        }

        /// <summary>
        /// BppSelected is true only when the DUT profile is C1_ACF. Selected_PP_Value is always the
        /// string "5", whatever the coil or profile.
        /// </summary>
        public TxCoilModel GetTxCoil()
        {
            TxCoilModel txCoilData = new TxCoilModel();
            if (QIHelper._dutProfile == DutProfile.C1_ACF)
                txCoilData.BppSelected = true;
            else
                txCoilData.BppSelected = false;

            txCoilData.Selected_PP_Value = "5";
            return txCoilData;
        }

        /// <summary>
        /// Reports the coil name and its voltages for the RX coil page. Custom_219, Custom_172 and
        /// Custom_227 skip the per-coil table and always get 12000 with a threshold of 1200.
        /// </summary>
        public RxCoilModel GetRxCoilValues(bool isPageRefreshed)
        {
            RxCoilModel rxCoilData = new RxCoilModel();
            if (QIHelper.CustomVer != CustomModeVersion.Custom_219 
                && QIHelper.CustomVer != CustomModeVersion.Custom_172
                && QIHelper.CustomVer != CustomModeVersion.Custom_227)
            {
                // On a page refresh with TX_COIL_23_EPP the page is shown the TX_COIL_1_PRMC name,
                // but the voltage below is still chosen from the real coil, which gives 9000. If
                // that name later comes back through PutLoadedConfigurationFile, the load is set
                // to 32.
                if (isPageRefreshed && QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_23_EPP)//Per TxFW team request in the sole case, coil would be set to PP5 in the background
                    rxCoilData.CoilType = CoilType.TX_COIL_1_PRMC.ToString();
                else
                    rxCoilData.CoilType = QIHelper.SelectedcoilTypeinFW.ToString();
                // The threshold is the same for every coil, while the coil voltage depends on the
                // coil type. A coil not listed in the chain keeps the model's starting
                // CoilVolatge.
                rxCoilData.ThresholdVolatge = 1200;
                if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_1_PRMC)
                    rxCoilData.CoilVolatge = 4200;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_2_EPP)
                    rxCoilData.CoilVolatge = 7000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_4_EPP)
                    rxCoilData.CoilVolatge = 4200;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_5_AppleLF)
                    rxCoilData.CoilVolatge = 7500;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_7_MPP_HV)
                    rxCoilData.CoilVolatge = 5000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_10_MPP)
                    rxCoilData.CoilVolatge = 8500;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_11_EPP)
                    rxCoilData.CoilVolatge = 4200;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_13_EPP)
                    rxCoilData.CoilVolatge = 5000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_14_EPP)
                    rxCoilData.CoilVolatge = 5000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_15_EPP)
                    rxCoilData.CoilVolatge = 5000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_20_MPPHV)
                    rxCoilData.CoilVolatge = 4200;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_6_EPP)
                    rxCoilData.CoilVolatge = 7000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_18_EPP)
                    rxCoilData.CoilVolatge = 5800;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_19_EPP)
                    rxCoilData.CoilVolatge = 12000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_22_EPP)
                    rxCoilData.CoilVolatge = 12000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_24_EPP)
                    rxCoilData.CoilVolatge = 12000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_21_MPP)
                    rxCoilData.CoilVolatge = 12000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.TX_COIL_23_EPP)
                    rxCoilData.CoilVolatge = 9000;
            }
            else
            {
                // The name sent here is always the real firmware coil, because the TX_COIL_23_EPP
                // substitution is made only in the branch above.
                rxCoilData.CoilType = QIHelper.SelectedcoilTypeinFW.ToString();
                rxCoilData.CoilVolatge = 12000;
                rxCoilData.ThresholdVolatge = 1200;
            }
            return rxCoilData;
        }

        /// <summary>
        /// highLow is copied from QIHelper.isTuningCapsEnabled only on a page refresh. Otherwise
        /// the model is returned as TunningCapData constructs it.
        /// </summary>
        public TunningCapData GetCtxCapValues(bool isPageRefreshed)
        {
            TunningCapData txCoilTunningData = new TunningCapData();
            if (isPageRefreshed)
            {
                txCoilTunningData.highLow = QIHelper.isTuningCapsEnabled;
            }

            return txCoilTunningData;
        }

        /// <summary>
        /// Sends the EnableDigitalPing flag to RestrictPacketfromFlow for Signal_Strength packets,
        /// then simulates a detach, the same call ForceDetach makes.
        /// </summary>
        public void SetDigitalPing(DigitalPingModel enable)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(enable.EnableDigitalPing, MsgType.Signal_Strength);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();
        }

        public void ForceDetach()
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();
        }

        /// <summary>
        /// Only RectifiedVoltage is taken from the model, and the second argument to
        /// SetRectifiedVoltage is always true.
        /// </summary>
        public void SetRectfiedVoltage(RxCoilRectifiedReadingsModel dVoltage)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetRectifiedVoltage(dVoltage.RectifiedVoltage, true);
        }

        /// <summary>
        /// The tester returns an integer, which is divided by 1000 after the cast to double so the
        /// fraction is kept. For example, a reading of 5250 gives 5.25.
        /// </summary>
        public double GetReceivedPowerValue()
        {
            int receivedPower = testerAPI.ObjTesterAPI.ObjCommonAPILib.ReadReceivedPowervalue();
            return (double)receivedPower / 1000;
        }

        /// <summary>
        /// Returns the last load stored by GetSetLoadValues or PutLoadedConfigurationFile. No
        /// tester hardware is read.
        /// </summary>
        public double GetCurrentLoadValue()
        {
            return QIHelper._dCurrentresistiveload;
        }

        /// <summary>
        /// Offers the two options by their enum descriptions, and PutControllerSettings maps a
        /// chosen string back using the fullname attribute. Adding an option means changing both
        /// methods.
        /// </summary>
        public List<string> GetControllerSettings()
        {
            List<string> controllerSettings = new List<string>();
            controllerSettings.Add(EnumHelper.GetEnumDescription(ControllerSettings.PowerCycleC3, true));
            controllerSettings.Add(EnumHelper.GetEnumDescription(ControllerSettings.ResetFirmware, true));
            return controllerSettings;
        }

        /// <summary>
        /// Applies at most one action: PowerCycleC3 sends a full FW/FPGA reset through the
        /// controller engine, and ResetFirmware sends a system reset through the tester API.
        /// </summary>
        public void PutControllerSettings(string SelectedControllerSetting)
        {
            ControllerSettings controllerSetting = EnumHelper.GetEnumBasedOnAttribute<ControllerSettings>(SelectedControllerSetting, TestCaseAttributes.fullname);
            // The engine is fetched on every call, even when the setting leads to no controller
            // call.
            QIAPIEngine m_controllerAPI = QIAPIEngine.GetQIAPIEngine(false);
            // A setting string that matches neither option reads as the zero member, User.
            if (controllerSetting == ControllerSettings.PowerCycleC3)
                m_controllerAPI.m_CommonAPIcontroller.SetControllerConfiguration(ControllerConfigEnum.FW_FPGA_FullReset);
            if (controllerSetting == ControllerSettings.ResetFirmware)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.System_Reset();
        }

        /// <summary>
        /// Starts a signal capture. Earlier results and the MOI test list are cleared, the plot and
        /// real-time data are reset for the chosen channels, the host is marked BUSY, and then the
        /// capture service is started.
        /// </summary>
        public void PuttStartCapture(List<MeasurementChannels> listOfMeasurementChannel)
        {
            StatusWindow.Clearresults();
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // If the channel list is null or empty, receiver voltage and rectified voltage are
            // used, so the plot and the service always get at least two channels.
            if (listOfMeasurementChannel == null || listOfMeasurementChannel.Count <= 0)
            {
                listOfMeasurementChannel = new List<MeasurementChannels>();            
                listOfMeasurementChannel.Add(MeasurementChannels.Receiver_Voltage);
                listOfMeasurementChannel.Add(MeasurementChannels.Rectified_Voltage);
            }           
            // The plot is reset with the same channel list the service gets below, so the plot
            // traces match the captured channels.
            CommonHelper.GRLplot.ResetPlot(listOfMeasurementChannel);
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            FWAppObj.FWHost.HostState = HostState.BUSY;
            // Zeroes the result summary counts so the new capture starts from empty totals.
            CommonHelper.TestResultSummary.AddTestResultsCount(0, 0, 0, 0, 0);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Start_Service("QiSignalCapture", listOfMeasurementChannel, false, 223);
        }

        /// <summary>
        /// Sets only the attach/detach filter, leaving the SS-only filter unchanged.
        /// </summary>
        public void PutIgnoreAttachDetachmessages(bool IsIgnore)
        {
            FWAppObj.FWHost.PacketDataManager.IgnoreAttachandDetach = IsIgnore;
        }
        /// <summary>
        /// Both filters are set from the one flag. A call with false also stops ignoring attach and
        /// detach messages, undoing PutIgnoreAttachDetachmessages(true).
        /// </summary>
        public void PutEnableOnlySSmessages(bool IsIgnore)
        {
            FWAppObj.FWHost.PacketDataManager.IgnoreAttachandDetach = IsIgnore;
            FWAppObj.FWHost.PacketDataManager.EnableOnlySSvaluepacket = IsIgnore;
        }
        /// <summary>
        /// Passes both dead times and the half-bridge, PWM start and PWM reload flags to the tester
        /// unchanged.
        /// </summary>
        public void PutReferencePowerCalibratorConfiguration(ReferenceCalibratorConfig rfdata)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ReferenceCalibratorConfig(rfdata.DeadTime, rfdata.DeadTime1, rfdata.IsHalfBridge, rfdata.IsPWMStart, rfdata.IsPWMReload);
        }

        /// <summary>
        /// Sends the duty cycle and PWM frequency from the model unchanged.
        /// </summary>
        public void PutReferencePowerCalibratorFreqData(ReferenceCalibratorFrequencyData rfdata)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ReferenceCalibratorFreqData(rfdata.DutyCycle, rfdata.PWM_Freq);
        }

        public void PutReferenceProtocolConfig(bool IsEnable)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ReferenceProtocolConfig(IsEnable);
        }
        public void GetReferenceRPPTeraTermUpdate()
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ReferenceRPPTeraTermUpdate();
        }

        /// <summary>
        /// Sets electronic load 1. Constant-resistance mode is the default, and false selects the
        /// CCIIN mode instead.
        /// </summary>
        public void PutSetELoad(double loadValue, bool IsCRMode)
        {
            EloadMode e_loadMode = EloadMode.LoadMode_CR;
            if (!IsCRMode)
                e_loadMode = EloadMode.LoadMode_CCIIN;
            // The value is multiplied by 1000 and truncated toward zero by the int cast. For
            // example, 3.5 becomes 3500 and 0.0015 becomes 1.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetEload((int)(loadValue * 1000), Eload.Eload_1, e_loadMode);
        }

        /// <summary>
        /// Restores the current load from a saved coil name. The name must equal a CoilType name
        /// exactly, because == on strings is case-sensitive. An unmatched name leaves the load
        /// unchanged. The values match the initial loads in GetSetLoadValues, except that the
        /// Custom_19 and MPP overrides are not applied here.
        /// </summary>
        public void PutLoadedConfigurationFile(RxCoilModel rxCoil)
        {
            if (rxCoil.CoilType == CoilType.TX_COIL_1_PRMC.ToString())
                QIHelper._dCurrentresistiveload = 32;
            else if (rxCoil.CoilType == CoilType.TX_COIL_2_EPP.ToString())
                QIHelper._dCurrentresistiveload = 32;
            else if (rxCoil.CoilType == CoilType.TX_COIL_4_EPP.ToString())
                QIHelper._dCurrentresistiveload = 127;
            else if (rxCoil.CoilType == CoilType.TX_COIL_5_AppleLF.ToString())
                QIHelper._dCurrentresistiveload = 255;
            else if (rxCoil.CoilType == CoilType.TX_COIL_7_MPP_HV.ToString())
                QIHelper._dCurrentresistiveload = 32;
            else if (rxCoil.CoilType == CoilType.TX_COIL_10_MPP.ToString())
                QIHelper._dCurrentresistiveload = 28.7;
            else if (rxCoil.CoilType == CoilType.TX_COIL_11_EPP.ToString())
                QIHelper._dCurrentresistiveload = 255;
            else if (rxCoil.CoilType == CoilType.TX_COIL_13_EPP.ToString() || rxCoil.CoilType == CoilType.TX_COIL_14_EPP.ToString()
                || rxCoil.CoilType == CoilType.TX_COIL_15_EPP.ToString())
            {
                // Mirrors the shared branch in GetSetLoadValues, so Custom_156 gives 84.8 and any
                // other version gives 100.
                if (QIHelper.CustomVer == CustomModeVersion.Custom_156)
                    QIHelper._dCurrentresistiveload = 84.8;
                else
                    QIHelper._dCurrentresistiveload = 100;
            }
            else if (rxCoil.CoilType == CoilType.TX_COIL_20_MPPHV.ToString())
                QIHelper._dCurrentresistiveload = 32;
            else if (rxCoil.CoilType == CoilType.TX_COIL_21_MPP.ToString())
                QIHelper._dCurrentresistiveload = 96;
            else if (rxCoil.CoilType == CoilType.TX_COIL_6_EPP.ToString())
                QIHelper._dCurrentresistiveload = 32;
            else if (rxCoil.CoilType == CoilType.TX_COIL_18_EPP.ToString())
                QIHelper._dCurrentresistiveload = 42;
            else if (rxCoil.CoilType == CoilType.TX_COIL_19_EPP.ToString())
                QIHelper._dCurrentresistiveload = 96;
            else if (rxCoil.CoilType == CoilType.TX_COIL_22_EPP.ToString())
                QIHelper._dCurrentresistiveload = 120;            
            else if (rxCoil.CoilType == CoilType.TX_COIL_24_EPP.ToString())
                QIHelper._dCurrentresistiveload = 100;
        }
        /// <summary>
        /// ControllerBytes is copied into an array and written as one register write tagged
        /// "WriteCustomBytes".
        /// </summary>
        public void PutWriteCustomBytes(CustomBytes Rawbyte)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.WriteReg(Rawbyte.ControllerBytes.ToArray(), "WriteCustomBytes");
        }

        /// <summary>
        /// Parses a string from GetTriggerMsg into a PicoScope trigger. The forms are two fixed
        /// commands, "GRQ/name", "SRQ/name", and a bare MsgType description.
        /// </summary>
        public void TriggerMsg(string selectedTriggerSetting)
        {
            // The flag is set before any parsing, so it is true even when the string matches
            // nothing and no trigger is sent.
            QIHelper.TriggerMsg = true;
            // These literals must match the first two entries that GetTriggerMsg adds.
            if (selectedTriggerSetting == "Instant Trigger")
                testerAPI.ObjTesterAPI.ObjCommonAPILib.TriggerPicoScope(true);
            else if (selectedTriggerSetting == "Clear Trigger")
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false, GeneralRequest.None, SpecificRequest.None);
            else
            {
                // Splits on '/'. For example, "GRQ/RectifiedPower" gives ["GRQ","RectifiedPower"].
                // Any segments after the second are ignored, and a prefix other than GRQ or SRQ
                // sends nothing.
                string[] SelectedSetting = selectedTriggerSetting.Split(new[] { '/' });
                if (SelectedSetting.Length > 1)
                {
                    if (SelectedSetting[0] == "GRQ")
                    {
                        QIHelper.TriggerMsgType = MsgType.General_Request;                        
                        GeneralRequest PacketTriggerGRQType = GeneralRequest.None;
                        // Enum.TryParse is case-sensitive here, and on failure it writes the
                        // enum's zero value to the out variable, replacing the None it started
                        // with. The TryParse result is not checked, so the trigger is still sent.
                        Enum.TryParse<GeneralRequest>(SelectedSetting[1], out PacketTriggerGRQType);
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(true, QIHelper.TriggerMsgType, false, PacketTriggerGRQType, SpecificRequest.None);
                    }
                    else if (SelectedSetting[0] == "SRQ")
                    {
                        QIHelper.TriggerMsgType = MsgType.Specific_Request;
                        SpecificRequest PacketTriggerSRQType = SpecificRequest.None;
                        // "RPP" is not a SpecificRequest name, so it is mapped by hand to
                        // AveRxPowerPkt. The matching entry in GetTriggerMsg is the literal
                        // "SRQ/RPP".
                        if (SelectedSetting[1] == "RPP")
                            PacketTriggerSRQType = SpecificRequest.AveRxPowerPkt;
                        else
                            Enum.TryParse<SpecificRequest>(SelectedSetting[1], out PacketTriggerSRQType);
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(true, QIHelper.TriggerMsgType, false, GeneralRequest.None, PacketTriggerSRQType);
                    }
                }
                else
                {
                    // A string with no slash is looked up as a MsgType by its fullname attribute,
                    // the reverse of the descriptions that GetTriggerMsg adds.
                    QIHelper.TriggerMsgType = EnumHelper.GetEnumBasedOnAttribute<MsgType>(selectedTriggerSetting, TestCaseAttributes.fullname);
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(true, QIHelper.TriggerMsgType, false, GeneralRequest.None, SpecificRequest.None);
                }

            }
        }

        /// <summary>
        /// Builds the trigger menu in a fixed order: the two commands, the MsgType descriptions,
        /// then the GRQ and SRQ entries. Each entry is in a form TriggerMsg accepts.
        /// </summary>
        public List<string> GetTriggerMsg()
        {
            List<string> PacketTriggers = new List<string> { "Instant Trigger", "Clear Trigger" };
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.Signal_Strength, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.EXT, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.GRQRP, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.PTCSO, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.PRE, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.VAL, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.DAT, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.General_Request, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.TXID, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.RXID, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.Specific_Request, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.NAK, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.SRQRP, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.PWC, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.RPT, true).ToString());            
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.ALARM, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.CTL, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.USERMESSAGE, true).ToString());            
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.SSERR, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.PIN, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.Power, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.CHK, true).ToString());            
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.HIUVCTRL, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.ILIM, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.ILIMABN, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.PER, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.TSD, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.PPRAV, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.INTCONF, true).ToString());
            PacketTriggers.Add(EnumHelper.GetEnumDescription(MsgType.REPCONF, true).ToString());            
            // GRQ entries use the enum member name after the slash, so TriggerMsg can read them
            // back with Enum.TryParse.
            PacketTriggers.Add("GRQ/" + GeneralRequest.OperatingFrequency.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.RectifiedPower.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.RectifiedVoltage.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.DieTemperature.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.ClearError.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.LoadRelease.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.ClearErrorAndLinkStatus.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.TrigOff.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.FixedFrequency.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.IgnoreSecondCooldown.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.ClearErrorHandleMode.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.SwitchingFrequency.ToString());
            PacketTriggers.Add("GRQ/" + GeneralRequest.ActivateGenericQ.ToString());

            // SRQ entries use the same name-after-slash form, except that average received power
            // is written as "SRQ/RPP".
            PacketTriggers.Add("SRQ/" + SpecificRequest.FullPower.ToString());
            PacketTriggers.Add("SRQ/" + SpecificRequest.CenterTaped.ToString());
            PacketTriggers.Add("SRQ/RPP");
            PacketTriggers.Add("SRQ/" + SpecificRequest.LineVoltage.ToString());
            PacketTriggers.Add("SRQ/" + SpecificRequest.BridgeVoltage.ToString());
            PacketTriggers.Add("SRQ/" + SpecificRequest.FreqRequest.ToString());
            PacketTriggers.Add("SRQ/" + SpecificRequest.DeActivateGenericQ.ToString());
            PacketTriggers.Add("SRQ/" + SpecificRequest.DeActivateSpecificQ.ToString());
            PacketTriggers.Add("SRQ/" + SpecificRequest.MaximumSRQ.ToString());
            return PacketTriggers;
        }
        
    }

}
