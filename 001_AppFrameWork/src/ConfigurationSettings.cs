/*
 * Builds a JSON file of application settings and returns single setting values from it by enum
 * key. CreateCFGFile writes a default list of AppConfigurationItem records, but only when the file
 * is missing. LoadCfgProperty reads that file on demand into the static LossconfigurationFile
 * dictionary, keyed by each record's Configuration_Parameter, and returns the matching Value as
 * dynamic. The dictionary and the lock object are static, so every ConfigurationBag instance
 * shares one cache, and each new instance resets both. Lookups find values only after
 * CreateCFGFile or an existing file has put the JSON in place; otherwise they return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace AppFrameWork
{
    public class ConfigurationBag
    {
        /// <summary>
        /// Shared cache of settings keyed by enum name. It is empty after construction and is
        /// filled by the first lookup that forces a reload. Each reload replaces it with a new
        /// dictionary, so entries removed from the file also disappear from the cache.
        /// </summary>
        public static Dictionary<string, AppConfigurationItem> LossconfigurationFile;
        /// <summary>
        /// Serializes the reload-and-lookup block in LoadCfgProperty across threads; CreateCFGFile
        /// does not take it.
        /// </summary>
        static private object m_writelock;
        /// <summary>
        /// Full path of the settings file. It is empty until the constructor sets it.
        /// </summary>
        public string ConfigFileLoc
        {
            get
            {
                return m_ConfigFileLoc;
            }
        }
        string m_ConfigFileLoc = "";
        /// <summary>
        /// Only combines AppRoot with the fixed file name and resets the shared cache and lock; it
        /// neither reads nor creates the file.
        /// </summary>
        public ConfigurationBag(string AppRoot)
        {
            LossconfigurationFile = new Dictionary<string, AppConfigurationItem>();
            m_writelock = new object();
            m_ConfigFileLoc = Path.Combine(AppRoot,"AppConfigurationFile.json");
        }

        /// <summary>
        /// Writes the default settings only when no file exists at ConfigFileLoc. An existing file
        /// is left as it is, so it keeps its own entries and values even when the list below has
        /// more or different ones. Which mode-specific entries are written depends on
        /// FWAppObj.FWHost.AppMode at the moment of the call.
        /// </summary>
        public void CreateCFGFile()
        {  
            if (!File.Exists(m_ConfigFileLoc))
            {
                // The order of additions is the order of records in the JSON array. Lookups go by
                // key, so the order matters only to someone reading the file.
                List<AppConfigurationItem> Theconfigurations = new List<AppConfigurationItem>();
                // Each record stores the enum member name as its key, a default Value whose C#
                // type (double, int or bool) sets the JSON token type, and a free-text comment
                // that is kept in the file for whoever edits it. Keys must stay unique: a
                // duplicate makes the ToDictionary call in LoadCfgProperty throw, and every lookup
                // made while the cache is empty then yields the fallback value.
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.RPOffsetValue.ToString(), 0.0, "MPP-TPR: Loss Table RPP offset adding [INPUT: double]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Maximum_Power_Value.ToString(), 5, "C3-TPR: SRQ/MP packet changes [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Guaranteed_Power_Value.ToString(), 5, "C3-TPR : SRQ/GP packet changes [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_Qf_Valfrom_UI.ToString(), false, "C3-TPR : QF value from UI [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.QF_Value.ToString(), 20, "C3-TPR :User default QF value [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.RF_Value.ToString(), 90, "C3-TPR :User default RF value [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.PlotEyeDiagram.ToString(), false, "MPP-TPR: To plot eye-diagram ; currently not using [INPUT: boolean]"));
                // Hex literals are written to the JSON as ordinary decimal integers.
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.CoilModulation_128kHz.ToString(), 0x2, "MPP-TPR: Sets coil modulation at 128kHz [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.CoilModulation_360kHz.ToString(), 0x1000, "MPP-TPR: Sets coil modulation at 360kHz [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_DMA1.ToString(), false, "All:To enable DMA1 decoding/displaying [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_DebugSubsample.ToString(), false, "All: To enable/disable item below DMA_Subsample [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.DMA_Subsample.ToString(), 0xDF, "All:Sets subsample for DMA2 based on that calculates for other DMA1 [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_PacketLog.ToString(), false, "All:To enable/disable Packet log [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.MPP_C3Based_board_Offset.ToString(), false, "MPP : adding offset to voltage by 0.6/0.8/0.9 as per the Tests in V2/V3 [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.PLAP_Enable.ToString(), true, "MPP-TPR : To enable/disable PLAP parameter reflections [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.PLAP_AlphaFM.ToString(), 270, "MPP-TPR : Sets PLAP_AlphaFM value [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.PLAP_AlphaFMDC.ToString(), 388, "MPP-TPR : Sets PLAP_AlphaFMDC value [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.PLAP_Gcoil.ToString(), 10000, "MPP-TPR : Sets PLAP_Gcoil value [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.TestCaseRetryCount.ToString(), 3, "MPP-TPR : Sets the Test retry Count of Testcase [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.TestExecutionTimeout.ToString(), 20000, "MPP-TPR : Sets the value to FW for sending TestStop in case of no ping [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.DisplayAssertionRawdata.ToString(), false, "All:To display raw data of assertion packets [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.CoilOffsetFromJsonFile.ToString(), false, "All: enable/disable to consider coiloffsets from jsons [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.enableEyeDebugCSV.ToString(), true, "MPP-TPR : Generates CSV files for Eye diagram testcases [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.enableCoilpktopkValue.ToString(), false, "All : To enable/disable the value of coil voltage pkpk value at the packet [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.enableInternalMeasurements.ToString(), true, "All : To enable/disable validation for scope test cases [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.EnableForcedPCH.ToString(), false, "All : To enable/disable Forced PCH packet [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.IsTestJigSetup.ToString(), false, "C3-TPR : Enable this field to run test case in Test Jig"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.SSValueOfflineValidate.ToString(), false, "MPP-TPR/TPT : Enable this field to validated SS values Offline using json File"));
                
                // These entries exist only in files created while AppMode is C3_TPR or
                // MPP_TPR; in other modes the keys are absent and LoadCfgProperty returns null for
                // them.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.AttachVolt_in_mV.ToString(), 4000, "C3-TPR: Threshold for Ping Detection Raising edge [INPUT: int]"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.DetachVolt_in_mV.ToString(), 200, "C3-TPR: Threshold for Shutdown Detection Falling edge [INPUT: int]"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.EnableQI_1_3_Mode.ToString(), false, "C3-TPR: Also list the QI 1.3 modes in the app mode list [INPUT: boolean]"));

                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.AttachVolt_in_mV_MPP.ToString(), 7000, "MPP-TPR: Threshold for Ping Detection Raising edge [INPUT: int]"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.DetachVolt_in_mV_MPP.ToString(), 200, "MPP-TPR: Threshold for Shutdown Detection Falling edge [INPUT: int]"));

                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.EnableForcedMode.ToString(), false, "MPP-TPR : Enable this field for MPP-forcedMode"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.EnableCoilVoltLogIntoCSV.ToString(), false, "MPP-TPR : Enable this field to log the Coilvoltage value of measured duration into CSV file"));

                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.MPLA_shortFixture_Offset.ToString(), 325, "All : MPLA_shortFixture_Offset [INPUT: int]"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.RPCB.ToString(), 350, "All : RPCB [INPUT: int]"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.MPLA_Offset.ToString(), -1, "All : MPLA Offset Value [INPUT: int]"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Moving_Coil_load_1_5_5.ToString(), 500, "To Set load values in 1_5_5 test case"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_R_D_assersions.ToString(), false, "To enable R&D assersions"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_FW_FGPA_assersions.ToString(), false, "To enable FW and FPGA assersions"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.IsFRAMRev3CheckReq.ToString(), false, "Enable to auto update to latest FRAM"));
                    Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Ambient_Temp_Tolerance.ToString(), 1.0, "To set the ambient temperature tolerance"));
                }

                // Entries from here on are written regardless of AppMode.
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_MeasurementDatalogging.ToString(), false, "MPP-TPR : Enable this field to log the measurement timestamp and measured value in the test cases"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.SeqInitiateThresholdVolt_in_mV.ToString(), 4000, "C3-TPR : Threshold volt to initaite Packets [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_MPPTPR_FE_REV1_ModulationConfig.ToString(), false, "MPP-TPR : To enable/disable the REV1 modulation configration for MPP-TPR Frontendboard [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.DebugFSKCyles.ToString(), false, "All :Genrates edge.csv file if wfm file is loaded [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_Debug_DMA.ToString(), false, "All : Enabled DMA3 data to capture [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Disable_loadPowCheckin_ECAP.ToString(), false, "All : To enable or disable Negotiable load power is less than Potential load power check during complaince test execution [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.EnableETPLOffsets.ToString(), false, "Apply below Offset1 and Offset2 [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Offset1.ToString(), 0, "All : Enter Offset1 Value [INPUT: int]mW"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Offset2.ToString(), -120, "All : Enter Offset2 Value [INPUT: int]mW"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.DisplayBPP_TTVAssertions.ToString(), false, "All :Enable/Disable BPP-TTV [INPUT: bool]"));

                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Display124_QuavilorMOI.ToString(), false, "Enable to display V124 and Quavilor MOI's"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.eShowCoilADCDMA2SampleInLog.ToString(), false, "C3-TPR : Show the coil ADC (DMA1) task state in the streamer log [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.eTestTimeoutValOnCC_strt30s.ToString(), false, "C3-TPR : Use the subsample below for every test instead of the test's own [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.eTestSubSampleOnCC30s.ToString(), 0xDF, "C3-TPR : Subsample used when the item above is enabled [INPUT: int]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.IsEnableCoilVoltageCalculation.ToString(), false, "C3-TPR : Decode the coil raw data (DMA1) of a reloaded trace [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.EnableAPPNegowithLatestFGSupport.ToString(), false, "MPP-TPR : APP negotiation with the latest FG support in the exerciser [INPUT: boolean]"));

                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.OpenLoopRPPDecode.ToString(), false, "RPP decode or openloop"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_CalibLibrary_DebugLog.ToString(), false, "Enable this field to log the calibration library debug log into DebugLogger_Sysdata.log "));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.IsCrossingThresholdMethodRequired.ToString(), true, "Is Crossing Threshold Method Required for Eye test case"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Enable_Impedance_Chart.ToString(), true, "To enable/disable the Impedance Chart"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Always_Save_Charts_in_Reports.ToString(), true, "All : Answer the impedance chart with its data for the reports [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Demodulation.ToString(), false, "All : Decode the FSK packets of a loaded scope wfm file [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.QI_BPP_MODIFIED.ToString(), false, "All : Decode received power against 5 W [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.CloakVoltageAsPerVrectRecommendation.ToString(), false, "MPP-TPR : Cloak voltage threshold as per the Vrect recommendation [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.EnableShowPotentialPower.ToString(), false, "MPP-TPR : Skip the potential load power validation [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.VelocityTweakComplianceMPP.ToString(), false, "MPP-TPR : Velocity tweak in the load step and load dump tests [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.FSKPlotCaptureDebugMode.ToString(), false, "MPP-TPR : Save the FSK capture of each packet in TD_1_9_5 [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.StoreSignalCapturedFromOscope.ToString(), false, "MPP-TPR : Store the signal captured from the oscilloscope [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.UseSignalCaptureFile.ToString(), false, "MPP-TPR : Use a saved signal capture file in the FSK tests [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.Domino_DebugModeOn.ToString(), false, "MPP-TPR : Debug mode of the valmedex FSK test [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.ASK_EyeYthMethod.ToString(), false, "MPP-TPT : Curve method Y threshold for the ASK eye of a capture file [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.CurveMethodYthPermanentlyEnable.ToString(), false, "MPP-TPT : Curve method Y threshold for every ASK eye [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.CLOCK_RECOVERY_REF.ToString(), false, "MPP-TPT : Clock recovery reference for the eye horizontal measurements [INPUT: boolean]"));
                Theconfigurations.Add(new AppConfigurationItem(ConfigurationItem.IsMicroprobesSetup.ToString(), false, "MPP-TPT : ASK eye captured with microprobes [INPUT: boolean]"));
                // Json.NET writes the list as one JSON array, with each element an object holding
                // the three public fields Configuration_Parameter, Value and Comments.
                var result = JsonConvert.SerializeObject(Theconfigurations);
                // Opening with append set to false creates the file or truncates it. The using
                // block flushes and closes the file before any later read.
                using (StreamWriter cfgfile = new StreamWriter(m_ConfigFileLoc, false))
                {
                    cfgfile.Write(result);
                }
            }
        }
        /// <summary>
        /// Returns the Value stored under cfgitem's enum name, or null when the key is still absent
        /// after one reload from disk. With reloadFile false it first searches the cache. A miss,
        /// including an empty cache right after construction, makes it call itself once with
        /// reloadFile true, which re-reads the file and searches again. Trace: with a new bag and
        /// the file present, LoadCfgProperty(QF_Value) finds the cache empty, recurses, loads the
        /// file and returns the stored value. When the target type is object, Json.NET reads JSON
        /// integers as long and decimals as double, so callers receive those types, not int.
        /// </summary>
        public dynamic LoadCfgProperty(ConfigurationItem cfgitem, bool reloadFile = false)
        {
            // Starts as null so that both "not loaded" and "not found" reach the retry check at
            // the end.
            dynamic val = null;
            try
            {
                // The reload and the lookup run under one lock, so two callers never reload the
                // file at the same time.
                lock (m_writelock)
                {
                    try
                    {
                        // Reloads only on request and only when the file exists; otherwise the
                        // current cache is searched as it is.
                        if (reloadFile==true && File.Exists(m_ConfigFileLoc))
                        {
                            using (StreamReader file = new StreamReader(m_ConfigFileLoc))
                            {
                                string json = file.ReadToEnd();
                                var result = JsonConvert.DeserializeObject<List<AppConfigurationItem>>(json);
                                // A file that deserializes to null, or that holds two records with
                                // the same Configuration_Parameter, throws here and lands in the
                                // catch below.
                                LossconfigurationFile = result.ToDictionary(x => x.Configuration_Parameter, x => x);
                            }
                        }
                        // The Count check skips searching an empty cache; val stays null, and the
                        // retry at the end reloads.
                        if (LossconfigurationFile != null && LossconfigurationFile.Count > 0)
                        {
                            AppConfigurationItem item;
                            // The key is the enum member name, matching what CreateCFGFile wrote.
                            // A miss leaves item null and so leaves val null.
                            LossconfigurationFile.TryGetValue(cfgitem.ToString(), out item);
                            if (item != null)
                            {
                                val = item.Value;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any read, parse or dictionary failure is logged and replaced by 0,
                        // except that Enable_Qf_Valfrom_UI gets false. Neither value is null, so
                        // no reload retry follows a failure.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Propertyag: LoadCfgProperty()->" + ex);
                        val = 0;
                        if (cfgitem == ConfigurationItem.Enable_Qf_Valfrom_UI)
                            val = false;
                    }
                }
            }
            catch (Exception)
            { }
            // The retry runs only from a non-reload call, so recursion is at most one level deep.
            // A value still null after the reload is returned as null.
            if (val == null && !reloadFile)
                val=LoadCfgProperty(cfgitem, true);
            return val;
        }
    }
    /// <summary>
    /// One setting record as stored in the JSON file: a key, a value and an explanatory comment.
    /// Value is object, so it holds whatever CreateCFGFile put in (bool, int or double) or whatever
    /// Json.NET read back.
    /// </summary>
    public class AppConfigurationItem
    {
        public string Configuration_Parameter = "";
        public object Value = null;
        public string Comments = "";
        public AppConfigurationItem(string cfgitem,  object dval,string comments)
        {
            Configuration_Parameter = cfgitem;
            Value = dval;
            Comments = comments;
        }
    }
}
