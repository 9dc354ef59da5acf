/*
 * Runs a synthetic-file test on the tester while the Ethernet link is down. It reads a CSV
 * capture, turns its second column into 16-bit little-endian bytes, streams them to the firmware
 * in 61440-byte blocks, starts processing, reads back DMA3 data and decodes the eye results per
 * channel. ProcessSyntheticFile drives the whole sequence. ReadInputSynData_csv, GetChuckByteData
 * and ExternalSourceDecode build the byte list, Write sends it, and UpdateAskSetting picks limits
 * from a JSON settings file by matching the capture's file name. ResetSynOperation puts the buffer
 * and streamer defaults back at the end of each ProcessSyntheticFile call, and the remaining
 * classes hold limit values and the JSON shapes of the ask settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using TelroTra;
using AppFrameWork;
using QiDataResultsModel;
using QiDataResultsModel.UIModels;
using JSONMapperEngine;
using Newtonsoft.Json;
using System.Globalization;
using DorvoNor;
using Microsoft.AspNetCore.Http;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using SQLiteORM;
using System.Windows.Forms.VisualStyles;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.Net.NetworkInformation;

namespace WelvoTra
{
    public class ReportsGenerationTPT : iUIReportGeneration
    {
        /// <summary>
        /// Controller taken once at construction; it is null when
        /// ModuleHelperTPT.m_controllerHelper is null at that moment. Only ConfigureReqChannel goes
        /// through it, while the other methods reach the controller through ModuleHelperTPT on each
        /// call.
        /// </summary>
        QiApiLib_TPT testerAPI = null;

        public ReportsGenerationTPT()
        {
            testerAPI = ModuleHelperTPT.m_controllerHelper?.C3Controller;
        }

        #region Delete All Test Data
        public void GetDeleteAllTestData()
        {
        }
        #endregion

        #region SyntheticFile        
        /// <summary>
        /// Does its work only when FWAppObj.FWHost reports the Ethernet link as DISCONNECTED; in
        /// any other state nothing is sent and an empty string comes back.
        /// </summary>
        public string ProcessSyntheticFile(SyntheticFileFeature Filedata)
        {
            // Filled only when the old signal files can't be deleted or no limits match the file
            // name; a successful run and a thrown exception both return an empty string.
            string infomsg = "";
            
            try
            {
                if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.DISCONNECTED)
                {
                    // Old signal files must be removed before new data is loaded; if deletion
                    // fails the run stops here with a message.
                    bool isDeleted = ModuleHelperTPT.m_controllerHelper.DeleteAllSignalFiles();
                    if (isDeleted)
                    {
                        // Clears the real-time data manager so the decode below sees only this
                        // run's DMA3 chunks, then records the requested test type as the frequency
                        // mode that SetFrequencyMode reads further down.
                        FWAppObj.FWHost.RTDataManager.ResetDataManager();
                        FWAppObj.FWHost.FreqMode = Filedata.testType_BE;
                        string synFileName = Filedata.syntheticPathUrl;
                        // The tester is switched to synthetic loading with the 62K buffer before
                        // Write streams any data.
                        ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.Load_Synthetic_File(true);
                        ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.Set_BufferSize_62K();
                        // Empty when the CSV can't be read or the file source isn't
                        // ExternalSourcesCapture, since only that source produces bytes.
                        List<byte> inputBufferSize = ReadInputSynData_csv(Filedata);

                        if (inputBufferSize.Count > 0)
                        {
                            // Write removes every full block it sends from inputBufferSize.
                            Write(inputBufferSize);
                            // Restores the 1K write buffer and streamer defaults between loading
                            // and processing, so the capture below runs with DMA3 enabled and a
                            // 62*1024-byte stream buffer.
                            ResetSynOperation();
                            //handling EyePlot channel and Eye Configuration
                            ConfigureReqChannel(Filedata);                          
                            // True selects frequency mode only when the requested test type equals
                            // TestCycle.FreQ.
                            ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.SetFrequencyMode(FWAppObj.FWHost.FreqMode == TestCycle.FreQ);
                            ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.EnableDisableTTV(true);
                            // TTV stays enabled across processing and both DMA3 read calls, with a
                            // one-second pause before and after the reads; TTV is switched off and
                            // the synthetic state reset only after them.
                            ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.Start_Synthetic_File_Processing(1);
                            Thread.Sleep(1000);                                                        
                            // The DMA3 read is called with (true, true) and then with (false,
                            // false); the decode below reads RTDataChunk_MPP_TPT_DMA3, which the
                            // data manager reset cleared at the start.
                            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.m_StrmSrv.DMA3ControlDataRead(true, true);
                            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.m_StrmSrv.DMA3ControlDataRead(false, false);                         
                            Thread.Sleep(1000);
                            ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.EnableDisableTTV(false);
                            ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.SyntheticResetAPI();                       
                            // Null means no settings entry name appeared in the file name, the
                            // matching entry lacked complete ranges, or the settings file was
                            // missing.
                            EyeResultsLimits eyeResultsLimits = UpdateAskSetting(synFileName);
                            
                            //Decode data based on channel selection
                            if(eyeResultsLimits != null)
                            {
                                // A channel receives the limits only when their IsMagData flag
                                // fits it: magnitude limits go to the MAG channel and phase limits
                                // to the PH channel, and a mismatched channel decodes with null.
                                // For example, Mag mode with phase limits decodes MAG with null
                                // limits. Any channel type other than Mag or Phase decodes both
                                // channels, and only one of them can get the limits.
                                if (Filedata.channelType_BE == TestMode.Mag)
                                {
                                    DecodeandUpdateResults(MeasurementChannels.CV_MPP_MAG_DEC, eyeResultsLimits.IsMagData ? eyeResultsLimits : null);                                    
                                }
                                else if (Filedata.channelType_BE == TestMode.Phase)
                                    DecodeandUpdateResults(MeasurementChannels.CV_MPP_PH_DEC, !eyeResultsLimits.IsMagData ? eyeResultsLimits : null);
                                else
                                {
                                    DecodeandUpdateResults(MeasurementChannels.CV_MPP_MAG_DEC, eyeResultsLimits.IsMagData ? eyeResultsLimits : null);
                                    DecodeandUpdateResults(MeasurementChannels.CV_MPP_PH_DEC, !eyeResultsLimits.IsMagData ? eyeResultsLimits : null);
                                }
                                string updateMsg = "";
                                // Runs only after a decode attempt; its output message is
                                // discarded.
                                ModuleHelperTPT.m_controllerHelper.UpdateDatatoFolderExerMode(out updateMsg);
                            }
                            else
                            {
                                infomsg = "Update File with proper Naming convention";
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(null) + infomsg);
                            }                                                                      
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Payload, StaticHelpers.GetCurrentClassMethodName(null) + " -> Synthetic Mode: Input Data was not found on " + synFileName);
                        }
                    }
                    else
                    {
                        infomsg = "Synthetic Mode: Couldn't delete some of the files, delete manaually";
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Payload, infomsg);
                    }
                }                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            
            // Reached on every path, including the disconnected check failing and any caught
            // exception, so the defaults are put back before returning.
            ResetSynOperation();
            return infomsg;
        }


        /// <summary>
        /// Builds a channel mask for EyePlotChannelConfig after a one-second pause. Bit 0 is set
        /// when enableVctx is true, then 0x18 is ORed in for a Single test type and 0x1E for any
        /// other. Example: enableVctx true with Single gives 0x01 | 0x18 = 0x19; enableVctx false
        /// with any other type gives 0x1E. Failures are only logged.
        /// </summary>
        private void ConfigureReqChannel(SyntheticFileFeature Filedata)
        {
            //handling EyePlot channel and Eye Configuration
            try
            {
                Thread.Sleep(1000);

                byte mask_addr_ch = Filedata.enableVctx ? (byte)1 : (byte)0;

                if (Filedata.syntheticFileTestType_BE == TestType.Single)
                    mask_addr_ch |= 0x18;
                else
                    mask_addr_ch |= 0x1E;
                testerAPI.ObjTesterAPI.EyePlotChannelConfig(mask_addr_ch, true, false);                
            }
            catch (Exception ex)
            {                
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        /// <summary>
        /// Puts the tester and DataStreamService back to their defaults: 1K write buffer, forced
        /// stop cleared, DMA3 enabled, a 62*1024 = 63488-byte stream buffer, then a DMA reset. It
        /// is called between loading and processing and again at the end of ProcessSyntheticFile.
        /// An exception is only logged, and the steps after it are left undone.
        /// </summary>
        private void ResetSynOperation()
        {
            try
            {
                //Return back the default Settings
                ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.Write_BufferSize_1K();
                DataStreamService.ForceStopStreamerExerciser = false;
                DataStreamService.m_EnableDMA3 = true;
                DataStreamService.BufferSize = 62 * 1024;
                ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.DMA_Reset();
            }
            catch (Exception ex)
            {                
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

       

        /// <summary>
        /// Looks up the limits for a synthetic file in synthetic_ask_settings.json under
        /// AppDataFolder. Returns null when the file is missing, the JSON deserializes to null, no
        /// AskType name appears in the file name, the matching entry lacks complete ranges, or
        /// anything throws.
        /// </summary>
        private EyeResultsLimits UpdateAskSetting(string filePath)
        {
            EyeResultsLimits eyeResultsLimits = null;
            try
            {
                string ask_settings_path = FWAppObj.FWHost.AppDataFolder + "AppData\\synthetic_ask_settings.json";
                if (System.IO.File.Exists(ask_settings_path))
                {
                    ExpectedResult expectedResult = null;
                    var json = File.ReadAllText(ask_settings_path);
                    MainRoot mainData = JsonConvert.DeserializeObject<MainRoot>(json);
                    if (mainData == null) return null;

                    // Create a dictionary to map the filePath to the corresponding mainData properties
                    string fileName = Path.GetFileName(filePath);
                    // Pairs each AskType with the settings entry of the same name;
                    // AskType.ToString() gives the member name, and that name is what the file
                    // name is searched for.
                    var keys = new Dictionary<AskType, object>
                    {
                        { AskType.MagPass_fop128kHz, mainData.MagPass_fop128kHz },
                        { AskType.PhasePass_fop128kHz, mainData.PhasePass_fop128kHz },
                        { AskType.FClkLL_fop128kHz, mainData.FClkLL_fop128kHz },
                        { AskType.FClkL_fop128kHz, mainData.FClkL_fop128kHz },
                        { AskType.FClkH_fop128kHz, mainData.FClkH_fop128kHz },
                        { AskType.FClkHH_fop128kHz, mainData.FClkHH_fop128kHz },
                        { AskType.MagPass_fop360kHz, mainData.MagPass_fop360kHz },
                        { AskType.PhasePass_fop360kHz, mainData.PhasePass_fop360kHz },
                        { AskType.FClkLL_fop360kHz, mainData.FClkLL_fop360kHz },
                        { AskType.FClkL_fop360kHz, mainData.FClkL_fop360kHz },
                        { AskType.FClkH_fop360kHz, mainData.FClkH_fop360kHz },
                        { AskType.FClkHH_fop360kHz, mainData.FClkHH_fop360kHz },
                        { AskType.MOD_REAL_MagPass, mainData.MOD_REAL_MagPass },
                        { AskType.MOD_REAL_MagFail, mainData.MOD_REAL_MagFail },
                        { AskType.MOD_REAL_PhasePass, mainData.MOD_REAL_PhasePass },
                        { AskType.MOD_REAL_PhaseFail, mainData.MOD_REAL_PhaseFail }
                    };

                    // Find the first entry whose name is part of the file name
                    foreach (var key in keys)
                    {
                        // Plain substring match, so the file name only has to contain the name;
                        // for example, "run_FClkL_fop128kHz_01.csv" matches FClkL_fop128kHz. A
                        // name holding FClkLL_fop128kHz does not also match FClkL_fop128kHz,
                        // because FClkL is followed there by L, not by an underscore.
                        if (fileName.Contains(key.Key.ToString()))
                        {
                            // Entries are read through dynamic so every settings type is handled
                            // the same way; __expected_result is bound at runtime, and a null
                            // entry or one without that member throws, which the outer catch logs
                            // before null is returned.
                            dynamic d = key.Value;
                            expectedResult = d.__expected_result;

                            // Each range must hold exactly two values, read as [min, max].
                            // Magnitude ranges win when both magnitude and phase ranges are
                            // complete, and the last argument records which kind the limits are.
                            // Example: Mag_ampl_within [0.1, 0.5] gives VM_Eye_Amplitude_Min 0.1
                            // and VM_Eye_Amplitude_Max 0.5.
                            if (expectedResult != null && expectedResult.Mag_SNRdB_within?.Count == 2 && expectedResult.Mag_ampl_within?.Count == 2 && expectedResult.Mag_FClk_within?.Count == 2)
                            {
                                eyeResultsLimits = new EyeResultsLimits(expectedResult.Mag_ampl_within[0], expectedResult.Mag_ampl_within[1],
                                        expectedResult.Mag_SNRdB_within[0], expectedResult.Mag_SNRdB_within[1], expectedResult.Mag_FClk_within[0], expectedResult.Mag_FClk_within[1], true);
                            }
                            else if(expectedResult != null && expectedResult.Phase_ampl_within?.Count == 2 && expectedResult.Phase_SNRdB_within?.Count == 2 && expectedResult.Phase_FClk_within?.Count == 2)
                            {
                                eyeResultsLimits = new EyeResultsLimits(expectedResult.Phase_ampl_within[0], expectedResult.Phase_ampl_within[1],
                                    expectedResult.Phase_SNRdB_within[0], expectedResult.Phase_SNRdB_within[1], expectedResult.Phase_FClk_within[0], expectedResult.Phase_FClk_within[1], false);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Payload, "ERROR: Verify Ask synthetic settings are Updated properly");
                            }
                            
                            // Stops at the first entry whose name matched, even when it yielded no
                            // limits, so later entries are never tried.
                            break;
                        }                        
                    }                    
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(null) + ex);
            }

            return eyeResultsLimits;
        }
        /// <summary>
        /// Gathers the decoded values for one channel from every DMA3 chunk in RTDataManager, in
        /// chunk order, and passes them to EyeDataCheck.DecodeEyeData with the tag "_" plus the
        /// channel name, e.g. "_CV_MPP_MAG_DEC". Returns null and logs when nothing is left after
        /// the skip or when anything throws.
        /// </summary>
        private static EyeSignalDataASK DecodeandUpdateResults(MeasurementChannels reqCh, EyeResultsLimits resultsLimits = null)
        {
            EyeSignalDataASK eyeSignalDataASK = null;
            try
            {
                // Counts decoded values, not bytes: the first 64 doubles of the combined channel
                // data are dropped before decoding.
                int m_dataLenInBytes = 64;
                List<double> decode4Value = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.SelectMany(chunk => chunk.ChannelInfo)
                        .Where(currChannel => currChannel.Key == (int)reqCh)
                        .SelectMany(currChannel => currChannel.Value.DecodeData).Skip(m_dataLenInBytes).ToList();
                if (decode4Value.Count > 0)
                {                    
                    EyeDataCheck eyeDataASK = new EyeDataCheck();
                    eyeSignalDataASK =  eyeDataASK.DecodeEyeData(decode4Value, string.Format("_{0}", reqCh), resultsLimits);
                }
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Payload, string.Format("{0} Data was not found", reqCh));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Payload, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return eyeSignalDataASK;
        }

        /// <summary>
        /// Streams the byte list to the firmware in blocks of 61440 bytes, with a 500 ms pause
        /// after each. Full blocks before the last are numbered 0, 1, 2 and so on, and the
        /// remainder goes out numbered 0xFFFF; so does the whole list when it is no larger than one
        /// block. Every call passes the total size taken at entry. Example: 130000 bytes send block
        /// 0 (61440), block 1 (61440), then 0xFFFF with 7120; 122880 bytes send block 0, then
        /// 0xFFFF with 61440.
        /// </summary>
        public bool Write(List<byte> data)
        {
            bool status = true; 
            int fileSize = data.Count;
            int sum = 0;
            
            int dataSent = 0;
            int tempdataSize = 61440;

            try
            {
                if (data.Count > tempdataSize)
                {
                    do
                    {
                        if (!status)
                        {
                            status = false;
                            break;
                        }

                        ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.Send_Synthetic_Data_To_FW((uint)dataSent, (uint)tempdataSize, (ulong)fileSize, data.GetRange(0, tempdataSize));
                        System.Threading.Thread.Sleep(500);                        
                        dataSent++;
                        data.RemoveRange(0, tempdataSize);

                        if (!status)
                        {                            
                            break;
                        }
                    } while (data.Count > tempdataSize);
                }


                // An empty list sends nothing and still returns true; false comes back only when
                // something in the try block throws.
                if (data.Count > 0 & status)
                {
                    ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.Send_Synthetic_Data_To_FW(0xFFFF, (uint)data.Count, (ulong)fileSize, data);
                    System.Threading.Thread.Sleep(500);
                    sum += data.Count;
                }               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Payload, MethodBase.GetCurrentMethod().Name + ex);
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Scales each sample by 0.022526 * 32768 / 2.5 and rounds it to a 16-bit value; negatives
        /// are stored as 65535 plus the scaled value. Example: 1.0 scales to about 295.25 and
        /// becomes 295, while -1.0 gives 65535 - 295.25 = 65239.75, rounded to 65240.
        /// </summary>
        private List<uint> ExternalSourceDecode(List<double> value)
        {
            List<uint> dataValue = new List<uint>();
            try
            {
                foreach (var data in value)
                {
                    //Converting to 16 Bits Integer    
                    var val = (double)(data * 0.022526 * 32768 / 2.5);

                    if (val >= 0)
                    {
                        uint decodeValue = (uint)Math.Round(val, 0);
                        dataValue.Add(decodeValue);
                    }
                    else
                    {
                        uint decodeValue = (uint)Math.Round(65535 + val, 0);
                        dataValue.Add(decodeValue);
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return dataValue;
        }


        /// <summary>
        /// Reads the CSV named by syntheticPathUrl and uses only the second comma-separated field
        /// of each line. Fields equal to " RawData" (with its leading space) or "v_ctx" are skipped
        /// as headers, spaces are removed before parsing with the invariant culture, and fields
        /// that don't parse are dropped. A line with fewer than two fields throws, and the catch
        /// returns the byte list still empty.
        /// </summary>
        private List<byte> ReadInputSynData_csv(SyntheticFileFeature filePath)
        {
            List<byte> bValue = new List<byte>();
            try
            {
                var lines = File.ReadAllLines(filePath.syntheticPathUrl);
                List<double> dataValue = new List<double>();

                //parsing file for valid data
                foreach (var line in lines)
                {
                    var values = line.Split(',');
                    // Check if the second value is "RawData" or "v_ctx"
                    if (values[1] == " RawData" || values[1] == "v_ctx")
                    {                        
                        continue; // Skip the header line
                    }                        
                    // Parse every value into doubles with the invariant culture
                    if (double.TryParse(values[1].Replace(" ",""), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    {
                        dataValue.Add(value);
                    }
                }
                // Fills bValue in place and also writes debug CSV copies of the converted data
                // under DirSignalPath before the bytes are returned.
                List<uint> dValue = GetChuckByteData(filePath, bValue, dataValue);
                WriteInputDataToCsv(bValue, dValue);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return bValue;
        }

        /// <summary>
        /// Converts parsed samples to 16-bit values and appends each one as two bytes, low then
        /// high, to the caller's bValue. Only the ExternalSourcesCapture source is converted; for
        /// any other source both lists stay empty. Example: 295 = 0x0127 adds 0x27 then 0x01. The
        /// 16-bit values are returned for the debug CSV.
        /// </summary>
        private List<uint> GetChuckByteData(SyntheticFileFeature filePath, List<byte> bValue, List<double> decodeValue)
        {
            List<uint> dValue = new List<uint>();
            try
            {
                if (filePath.syntheticFileSource_BE == FileSource.ExternalSourcesCapture)
                {
                    dValue = ExternalSourceDecode(decodeValue);
                }

                for (int ctr = 0; ctr < dValue.Count; ctr++)
                {
                    byte lower = (byte)(dValue[ctr] & 0xFF);
                    byte upper = (byte)((dValue[ctr] >> 0x08) & 0xFF);
                    bValue.Add(lower);
                    bValue.Add(upper);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return dValue;
        }


        /// <summary>
        /// Writes the 16-bit values into TempDataRawChunk_0.csv, _1.csv and so on under
        /// DirSignalPath, at most 61440 lines per file, each line as decimal then uppercase hex,
        /// e.g. "295,127". The loop empties dValue as it goes and leaves bValue untouched, so Write
        /// later gets the full byte list. Example: 100000 values give one 61440-line file and one
        /// 38560-line file.
        /// </summary>
        private void WriteInputDataToCsv(List<byte> bValue, List<uint> dValue)
        {
            try
            {
                // Define chunk size
                int chunkSize = 61440;

                // Write in chunks
                int fileCounter = 0;
                string path = String.Empty;
                while (dValue.Count > 0)
                {
                    int currentChunkSize = Math.Min(chunkSize, dValue.Count);
                    path = FWAppObj.FWHost.DirSignalPath + string.Format("TempDataRawChunk_{0}.csv", fileCounter);

                    // Open a new StreamWriter for each chunk
                    using (StreamWriter writer = new StreamWriter(path))
                    {
                        // Convert the chunk into a list of string arrays
                        string[] csvLines = dValue.Take(currentChunkSize)
                                                   .Select(data => $"{data},{data:X}")
                                                   .ToArray();

                        // Write the lines to the file
                        string combinedCsvLines = string.Join(Environment.NewLine, csvLines);
                        writer.Write(combinedCsvLines);
                    }

                    fileCounter++;
                    dValue.RemoveRange(0, currentChunkSize);
                }

                // Save bValue
                path = FWAppObj.FWHost.DirSignalPath + "TempDataRawByte.csv";
                // All bytes go to one TempDataRawByte.csv in the same decimal,hex format whatever
                // the size, replacing any earlier file of that name.
                using (StreamWriter writer = new StreamWriter(path))
                {
                    // Convert the chunk into a list of string arrays
                    string[] csvLines = bValue
                                        .Select(data => $"{data},{data:X}")
                                        .ToArray();

                    // Write the lines to the file
                    string combinedCsvLines = string.Join(Environment.NewLine, csvLines);
                    writer.Write(combinedCsvLines);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        #endregion
        #region
        public void ProcessSyntheticFile(object Filedata)
        {}
        #endregion
    }

    /// <summary>
    /// Limit set handed to the eye decode. IsMagData tells whether the limits belong to the
    /// magnitude or the phase channel, and ProcessSyntheticFile uses it to route them. Properties a
    /// constructor doesn't set stay null.
    /// </summary>
    public class EyeResultsLimits
    {
        public bool IsMagData { get; set; }
        public double? VM_Eye_Amplitude_Min { get; set; }
        public double? VM_Eye_Amplitude_Max { get; set; }
        public double? VM_SNR_Min { get; set; }
        public double? VM_SNR_Max { get; set; }
        public double? HM_Fclk_Min { get; set; }
        public double? HM_Fclk_Max { get; set; }
        public double? HalfBitPeriod_Min { get; set; }
        public double? HalfBitPeriod_Max { get; set; }
        public double? HalfBitWidth_Min { get; set; }
        public double? HalfBitWidth_Max { get; set; }
        public double? ModulationIndex_Min { get; set; }
        /// <summary>
        /// Takes min/max pairs for amplitude, SNR and FClk, as read from the two-element ranges in
        /// the settings file. It fixes the half-bit period at 0.9 to 1.1 and the half-bit width
        /// minimum at 0.75, while HalfBitWidth_Max and ModulationIndex_Min stay null.
        /// </summary>
        public EyeResultsLimits(double vM_Eye_Amplitude_Min, double vM_Eye_Amplitude_Max, double vM_SNR_Min, double vM_SNR_Max,
            double hM_Fclk_Min, double hM_Fclk_Max, bool isMagData) 
        {
            VM_Eye_Amplitude_Min = vM_Eye_Amplitude_Min;
            VM_Eye_Amplitude_Max = vM_Eye_Amplitude_Max;
            VM_SNR_Min = vM_SNR_Min;
            VM_SNR_Max = vM_SNR_Max;
            HM_Fclk_Min = hM_Fclk_Min;
            HM_Fclk_Max = hM_Fclk_Max;
            IsMagData = isMagData;
            HalfBitPeriod_Min = 0.9;
            HalfBitPeriod_Max = 1.1;
            HalfBitWidth_Min = 0.75;
        }

        /// <summary>
        /// Sets every limit, including ModulationIndex_Min and HalfBitWidth_Max, to -1 and
        /// IsMagData to false.
        /// </summary>
        public EyeResultsLimits()
        {
            VM_Eye_Amplitude_Min = -1;
            VM_Eye_Amplitude_Max = -1;
            VM_SNR_Min = -1;
            VM_SNR_Max = -1;
            HM_Fclk_Min = -1;
            HM_Fclk_Max = -1;
            HalfBitPeriod_Min = -1;
            HalfBitPeriod_Max = -1;
            HalfBitWidth_Min = -1;
            HalfBitWidth_Max = -1;
            IsMagData = false;
            ModulationIndex_Min = -1;
        }

        /// <summary>
        /// Only the amplitude and SNR minimums are given; their maximums, HalfBitWidth_Max and
        /// ModulationIndex_Min stay null. FClk is fixed at 1920 to 2080, with the same half-bit
        /// limits as the six-range form.
        /// </summary>
        public EyeResultsLimits(double vM_Eye_Amplitude_Min, double  vM_SNR_Min, bool isMagData)
        {           
            VM_Eye_Amplitude_Min = vM_Eye_Amplitude_Min;            
            VM_SNR_Min = vM_SNR_Min;           
            IsMagData = isMagData;
            HM_Fclk_Min = 1920;
            HM_Fclk_Max = 2080;
            HalfBitPeriod_Min = 0.9;
            HalfBitPeriod_Max = 1.1;
            HalfBitWidth_Min = 0.75;          
        }

        /// <summary>
        /// Like the three-argument form, but also sets ModulationIndex_Min and lets the half-bit
        /// width minimum be overridden, 0.75 when omitted.
        /// </summary>
        public EyeResultsLimits(double vM_Eye_Amplitude_Min, double vM_SNR_Min, bool isMagData, double modulationIndex, double HalfBitWidth = 0.75)
        {
            VM_Eye_Amplitude_Min = vM_Eye_Amplitude_Min;
            VM_SNR_Min = vM_SNR_Min;
            ModulationIndex_Min = modulationIndex;
            IsMagData = isMagData;
            HM_Fclk_Min = 1920;
            HM_Fclk_Max = 2080;
            HalfBitPeriod_Min = 0.9;
            HalfBitPeriod_Max = 1.1;
            HalfBitWidth_Min = HalfBitWidth;
        }
    }

    /// <summary>
    /// Property names match the JSON keys as they stand, which is how Newtonsoft binds them;
    /// v_carrier is dynamic, so it takes whatever JSON value the key holds.
    /// </summary>
    public class Default
    {
        public double fop { get; set; }
        public double ADC_fSample { get; set; }
        public List<int> ASK_data { get; set; }
        public double ASK_FClk { get; set; }
        public double v_off_I { get; set; }
        public double v_off_Q { get; set; }
        public double magnitude_depth { get; set; }
        public double phase_depth_deg { get; set; }
        public double lead_in_time { get; set; }
        public double lead_out_time { get; set; }
        public double target_SNR_dB { get; set; }
        public int ASK_generate_preamble_bits { get; set; }
        public int ASK_MOD_measure_preamble_bits { get; set; }
        public double baseband_bandwidth { get; set; }
        public double ADC_aCutoff_dB { get; set; }
        public dynamic v_carrier { get; set; }
    }

    /// <summary>
    /// UpdateAskSetting reads only the Mag and Phase ampl, SNRdB and FClk lists, as [min, max] and
    /// only when they hold exactly two values; DVI_within, DVQ_within and the string fields are not
    /// read there.
    /// </summary>
    public class ExpectedResult
    {
        public string overall { get; set; }
        public string Mag { get; set; }
        public string Phase { get; set; }
        public List<double> Mag_ampl_within { get; set; }
        public List<double> Mag_SNRdB_within { get; set; }
        public List<double> Mag_FClk_within { get; set; }
        public string Mag_data_includes { get; set; }
        public string ASK_MOD_REAL { get; set; }
        public List<double> DVI_within { get; set; }
        public List<double> DVQ_within { get; set; }
        public List<double> Phase_ampl_within { get; set; }
        public List<double> Phase_SNRdB_within { get; set; }
        public List<double> Phase_FClk_within { get; set; }
        public string Phase_data_includes { get; set; }
    }

    /// <summary>
    /// Each per-case settings class holds the generator parameters of one case plus
    /// __expected_result, the member UpdateAskSetting reads by name through dynamic; the 360kHz
    /// variants have no fop field.
    /// </summary>
    public class FClkHFop128kHz
    {
        public double fop { get; set; }
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }
    public class FClkHFop360kHz
    {
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class FClkHHFop128kHz
    {
        public double fop { get; set; }
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class FClkHHFop360kHz
    {
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class FClkLFop128kHz
    {
        public double fop { get; set; }
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class FClkLFop360kHz
    {
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class FClkLLFop128kHz
    {
        public double fop { get; set; }
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class FClkLLFop360kHz
    {
        public double ASK_FClk { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class MagPassFop128kHz
    {
        public double fop { get; set; }
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class MagPassFop360kHz
    {
        public double magnitude_depth { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    /// <summary>
    /// The MOD_REAL classes add I/Q offsets, phase depth, carrier and target SNR; here v_carrier is
    /// typed as a double, unlike the dynamic v_carrier in Default.
    /// </summary>
    public class MODREALMagFail
    {
        public double v_off_I { get; set; }
        public double v_off_Q { get; set; }
        public double magnitude_depth { get; set; }
        public double phase_depth_deg { get; set; }
        public double v_carrier { get; set; }
        public double target_SNR_dB { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class MODREALMagPass
    {
        public double v_off_I { get; set; }
        public double v_off_Q { get; set; }
        public double magnitude_depth { get; set; }
        public double phase_depth_deg { get; set; }
        public double v_carrier { get; set; }
        public double target_SNR_dB { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }

    public class MODREALPhaseFail
    {
        public double v_off_I { get; set; }
        public double v_off_Q { get; set; }
        public double magnitude_depth { get; set; }
        public double phase_depth_deg { get; set; }
        public double v_carrier { get; set; }
        public double target_SNR_dB { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }
}
