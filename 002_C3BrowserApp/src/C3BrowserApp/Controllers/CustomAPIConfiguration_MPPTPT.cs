/*
 * Exposes the custom MPP/TPT test configuration as HTTP GET and PUT endpoints, and most actions
 * pass their bound input straight to the `_CustomAPIConfigurtionModel` held by the engine reached
 * through `ControllerHelper.C3Engine`. Because controllers are created per request, any
 * configuration state lives in that shared engine, not here. Some actions check their input before
 * forwarding: some by an `isConfigreq` flag and the packet actions by packet count and mode. The
 * calibration count actions bypass the model and call the TPT library on `qIAPIEngine` directly.
 * Failures are mostly written to `FWAppObj.FWHost.WriteToDebugLogger` rather than returned, so
 * callers usually see success either way.
 */
using C3BrowserApp.Helpers;
using C3WebApp.Helpers;
using TelroTra.Controller;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using AppFrameWork;
using Microsoft.AspNetCore.Http;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// The route resolves to api/CustomAPIConfiguration_MPPTPT and the CORS policy "MyPolicy"
    /// applies to every action. `ApiController` binds complex parameters from the body and simple
    /// ones from route or query. It also rejects requests whose binding fails with a 400 before the
    /// action runs.
    /// </summary>
    [Microsoft.AspNetCore.Cors.EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class CustomAPIConfiguration_MPPTPT : ControllerBase
    {
        [HttpGet("GetTriggerMsg")]
        public List<string> GetTriggerMsg()
        {
            // Returns whatever list the engine model holds; nothing is cached or filtered here.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTriggerMsg();
        }

        [HttpGet("GetControllerSettings")]
        public List<string> GetControllerSettings()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetControllerSettings();
        }


        /// <summary>
        /// Put RxCoil
        /// </summary>
        /// <param name="rxCoil"></param>
        [HttpPut("PutRxCoil")]
        public void PutRxCoil(RxCoilModel rxCoil)
        {
        }

        /// <summary>
        /// Gets the test configuration page load ramp values.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetLoadRamp/{isFromResetExerciser}")]
        public LoadRampModel GetLoadRamp(bool isFromResetExerciser)
        {
            // `isFromResetExerciser` comes from the URL segment, so only text that parses as a
            // bool ("true"/"false") reaches the model; anything else fails binding.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRamp(isFromResetExerciser);
        }

        [HttpGet("GetPPValues")]
        public List<string> GetPPValues()
        {
            // Returns the engine model's list unchanged.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPPValues();
        }

        /// <summary>
        /// Put Selected Qi SpecMode 
        /// </summary>
        [HttpPut("PutSelectedQiSpecMode/{SpecMode}")]
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            // `SpecMode` is taken verbatim from the route segment and stored by the engine.
            // `GetSelectedQiSpecMode` reads it back from there.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode(SpecMode);
        }
        /// <summary>
        /// Get Selected Qi SpecMode 
        /// </summary>
        [HttpGet("GetSelectedQiSpecMode")]
        public string GetSelectedQiSpecMode() // PDQI - PHaSe Configuration page
        {
            // Reads the mode last stored through `PutSelectedQiSpecMode` or otherwise set on the
            // engine model.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSelectedQiSpecMode();
        }
        /// <summary>
        /// Get the PRxDetailsModel Info
        /// </summary>
        [HttpGet("GetPRxDetailsModelInfo/{SpecMode}")]
        public PRxDetailsModel GetPRxDetailsModelInfo(string SpecMode)   // PDQI - PHaSe Configuration page
        {
            // The requested mode comes from the route, so details can be fetched for a mode other
            // than the currently selected one.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPRxDetailsModelInfo(SpecMode);
        }

        [HttpPut("PutTPTCoilConfiguration/{isConfigreq}")]
        public void PutTPTCoilConfiguration(QiDataResultsModel.UIModels.TptCoilConfiguration tptCoilConfig, bool isConfigreq)
        {
            // When `isConfigreq` is false the body is still bound but discarded. The request
            // succeeds without changing the TPT coil configuration.
            if (isConfigreq)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTCoilConfiguration(tptCoilConfig);
        }

        [HttpPut("PutInverterConfiguration/{isConfigreq}")]
        public void PutInverterConfiguration(QiDataResultsModel.UIModels.InverterConfiguration invConfig, bool isConfigreq)
        {
            // Same gate as the coil configuration: false in the route makes this a no-op that
            // still returns success.
            if (isConfigreq)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInverterConfiguration(invConfig);
        }

        [HttpPut("PutPfoOffsetConfiguration/{isConfigreq}")]
        public void PutPfoOffsetConfiguration(QiDataResultsModel.UIModels.PfoOffsetConfig pfooffset, bool isConfigreq)
        {
            // Same `isConfigreq` gate; the PFO offset is forwarded only when the flag is true.
            if (isConfigreq)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPfoOffsetConfiguration(pfooffset);
        }

        [HttpPut("PutCloakingFeature")]
        public void PutCloakingFeature(QiDataResultsModel.UIModels.CloakConfig cloakFeature)
        {
            // Forwarded unconditionally, with no flag check unlike the neighbouring configuration
            // actions.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCloakingFeature(cloakFeature);
        }

        [HttpPut("PutphaseShiftValue")]
        public void PutphaseShiftValue(int phaseShift)
        {
            // `phaseShift` is a simple type with no route segment, so `ApiController` binds it
            // from the query string, e.g. ?phaseShift=90.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutphaseShiftValue(phaseShift);
        }

        [HttpPut("PutExerciserCustomCfgDetach")]
        public void PutExerciserCustomCfgDetach()
        {
        }

        [HttpGet("GetJsonFileVersionInfo")]
        public List<string> GetJsonFileVersionInfo()
        {
            // Returns the version strings the engine model reports for its JSON files.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo();
        }

        [HttpGet("GetDefaultPacketsMppTptModel")]
        public MppTptModel GetDefaultPacketsMppTptModel()
        {
            // Default packet model for MPP/TPT, built by the engine model.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPacketsMppTptModel();
        }

        [HttpGet("GetDefaultMPPTPTPackets")]
        public Dictionary<string, List<QiTptPacketInfoModel>> GetDefaultMPPTPTPackets()
        {
            // Wraps the engine's MPP/TPT default packets, returned as lists keyed by string.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPackets_MPPTPT();
        }

        [HttpGet("GetModulatorValues/{Freq}")]
        public ModulatorModel GetModulatorValues(string Freq)
        {
            // `Freq` is passed as text exactly as given in the URL; any parsing happens in the
            // engine model.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetModulatorValues(Freq);
        }
        [HttpGet("GetSetLoadValues")]
        public SetLoadValues GetSetLoadValues()
        {
            // Returns the load values object from the engine model unchanged.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSetLoadValues();
        }


        [HttpGet("GetDefaultTPTPhaseSettings")]
        public TPTPhaseSettings GetDefaultTPTPhaseSettings()
        {
            // Defaults come from the engine model; `PutTPTPhaseSettings` is the matching write.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultTPTPhaseSettings();
        }

        /// <summary>
        /// Gets the test configuration page rx coil page values.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetRxCoilValues/{isPageRefreshed}")]
        public RxCoilModel GetRxCoilValues(bool isPageRefreshed)
        {
            return new RxCoilModel();
        }

        /// <summary>
        /// The channel list is optional; when no list is bound, null is passed on to the MPP start
        /// routine.
        /// </summary>
        [HttpPut("PutStartExerciser")]
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciserMPP(listOfMeasurementChannel);
        }

        [HttpGet("GetStopExerciser")]
        public string GetStopExerciser()
        {
            // Stops the MPP exerciser and returns the engine's string result to the caller.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopExerciserMPP();
        }

        [HttpPut("PutCalibrationConfiguration")]
        public void PutCalibrationConfiguration([FromBody] CalibrationConfiguration Calibconfig)  
        {

            // `[FromBody]` states explicitly what `ApiController` would infer for this complex
            // type.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCalibrationConfiguration(Calibconfig);
        }

        [HttpPut("PutPacketInformationMppTptModel")]
        public void PutPacketInformationMppTptModel(MppTptModel mppTptModel)
        {
            // An MPP model needs more than one frequency entry, e.g. 2 entries are forwarded,
            // while 1 or 0 only produces a log line. The HTTP response is the same in both cases.
            if (mppTptModel.freqModels.Count > 1)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPacketInformation_MPP(mppTptModel);
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelperDebugLogger, "ERROR: 128kHz and 360kHz packet sequence was not received from UI");
        }

        /// <summary>
        /// Put TPT Packet Information
        /// </summary>
        /// <param name="qiPacketInfo"></param>
        [HttpPut("PutTPTPacketInformation")]
        public void PutTPTPacketInformation(MPP_TPT_PacketInfoModel qiPacketInfo)
        {
            // `validModeFreq` starts false, so any mode other than the three checked below leaves
            // the request unforwarded.
            bool validModeFreq = false;
            string message = "";
            // Mode matching is exact and case-sensitive: "mpp" or null fall through, leaving the
            // empty message to be logged.
            if (qiPacketInfo.mode == "MPP")
            {
                //Not valid , if the selected mode is not matching with 2 packets of (96-128kHz and 342-360kHz)
                validModeFreq = (qiPacketInfo.data.Count == 2) ? true : false;
                message = "ERROR: 128kHz and 360kHz packet sequence was not received from UI";
            }
            else if (qiPacketInfo.mode == "BPP" || qiPacketInfo.mode == "EPP")
            {
                //Not valid , if no packet is received for the selected mode
                validModeFreq = (qiPacketInfo.data.Count > 0) ? true : false;
                message = "ERROR: EPP/MPP No packet sequence was not received from UI";
            }
          

            // Valid input is forwarded with its type and mode so the engine can tell BPP/EPP from
            // MPP. Invalid input is only logged, so the caller cannot see the rejection.
            if (validModeFreq)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPacketInformation_MPP(qiPacketInfo, qiPacketInfo.type, qiPacketInfo.mode);
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevelperDebugLogger, message);
        }

        /// <summary>
        /// Put Modulator Values
        /// </summary>
        /// <param name="qiPacketInfo"></param>
        /// <param name="Freq"></param>
        [HttpPut("PutModulatorValues/{Freq}")]
        public void PutModulatorValues(QiTptControllerInfoModel qiPacketInfo, string Freq)
        {
        }

        [HttpPut("PutTPTPhaseSettings")]
        public void PutTPTPhaseSettings(TPTPhaseSettings phaseSettingVal)
        {
            // Stores the posted phase settings through the engine model's `PutTPTPhaseSetting`.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPhaseSetting(phaseSettingVal);
        }

        /// <summary>
        /// Gets the test configuration page coil tx readings.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetRxCoilRectifiedReadings")]
        public RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings()
        {
            return new RxCoilRectifiedReadingsModel();
        }

        /// <summary>
        /// Put TxCoil
        /// </summary>
        /// <param name="txCoil"></param>
        [HttpPut("PutTxCoil")]
        public void PutTxCoil(TxCoilModel txCoil)
        {
        }

        [HttpPut("PutResetFWExerciser")]
        public void PutResetFWExerciser()
        {
            // Resets the firmware exerciser through the engine model; no input or result.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutResetFWExerciser();
        }

        [HttpPut("PutSelectedRowQiPacketInformation")]
        public void PutSelectedRowQiPacketInformation(QiTptControllerInfoModel qiPacketInfo)
        {
            // The body is a full controller info model and is handed over as is.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformation(qiPacketInfo);
        }

        [HttpPut("PutCurrentRowQiPacketInformation")]
        public void PutCurrentRowQiPacketInformation(QiTptPacketInfoModel qiPacketInfo)
        {
            // A single row is wrapped in a fresh controller info model so the same engine method
            // as `PutSelectedRowQiPacketInformation` can handle it.
            QiTptControllerInfoModel objQiPacketInfoModel = new QiTptControllerInfoModel();
            // This `Add` relies on `RunTime` already being a list after construction. The wrapper
            // then carries exactly one packet.
            objQiPacketInfoModel.RunTime.Add(qiPacketInfo);
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformation(objQiPacketInfoModel);
        }


        /// <summary>
        /// PUT MPP: Start Stop DMA3 from UI API
        /// REMARKS:There is a Read method too in another place already, that reads and performs the echo command to device. 
        /// </summary>
        /// <param name="isStartExerciser"></param>
        /// <param name="listOfMeasurementChannel"></param>
        [HttpPut("PutStartStopDMA3Control/{isStartExerciser}")]
        public void PutStartStopDMA3Control(bool isStartExerciser,DMA3ChannelConfig listOfMeasurementChannel = null)
        {
            // `isStartExerciser` from the route chooses start or stop, and the optional DMA3
            // channel config from the body may be null.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartStopDMA3Control(isStartExerciser,listOfMeasurementChannel);
        }

        /// <summary>
        /// Get MPP: DMA3 Report Location in Remote browser
        /// </summary>
        [HttpGet("GetDMA3ReportLocation")]
        public string GetDMA3ReportLocation()
        {
            // Returns an empty string; no location is looked up.
            return string.Empty;
        }

        /// <summary>
        /// PUT MPP: DMA3 Report Location - start Explorer in remote-host machine (where c3 browser app is hosted)
        /// </summary>
        /// <param name="savePathUrl"></param>
        [HttpPut("PutReportPath")]
        public void PutReportPath(dynamic savePathUrl)
        {
            try
            {
                // The body is read dynamically and the path is taken from its `savePathUrl`
                // member, so the caller sends an object wrapping the path rather than a bare
                // string. A failed lookup lands in the catch below.
                string folderPath = savePathUrl["savePathUrl"];
                // The existence check runs on the machine hosting this app, not on the browser's
                // machine.
                if (Directory.Exists(folderPath))
                {
                    // Explorer opens on the server host, so the folder appears on that machine's
                    // desktop, not the client's.
                    Process.Start("explorer.exe", folderPath);
                }
                else
                {
                    // The warning logs the whole posted body object rather than the extracted
                    // path.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserInfo, $"Warning: Folder path {savePathUrl} does not exist");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller still receives success.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserInfo, $"ERROR: Cannot open folder path {savePathUrl}");
            }
        }

        /// <summary>
        /// The route flag `enableAuth` travels with an uploaded file bound from the form field
        /// named `LoadAuthFile`.
        /// </summary>
        [HttpPut("LoadAuthFile/{enableAuth}")]
        [RequestFormLimits(MultipartBodyLengthLimit = 524288000L)]
        [RequestSizeLimit(524288000L)]
        public void LoadAuthFile(IFormFile LoadAuthFile,bool enableAuth)
        {
            try
            {
                // The file and flag are handed to the engine model; any exception it throws is
                // logged below and not returned.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.LoadAuthFile(LoadAuthFile, enableAuth);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserInfo, $"ERROR: Cannot read DAT ile {LoadAuthFile}");
            }
        }

        [HttpPut("PutResetAuthConfig")]
        public void ResetAuthConfig()
        {
            try
            {
                // Any failure while resetting is logged and swallowed, so the request always
                // reports success.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ResetAuthConfig();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserInfo, $"ERROR: Cannot reset Auth Config");
            }
        }



        [HttpPut("PutTuningandClamp")]
        public void PutTuningandClamp(ConfigTuningClamp_DataModel configTuningClamp)
        {
            try
            {
                // Same log-and-swallow handling as the auth actions; the caller is not told about
                // failures.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTuningandClamp(configTuningClamp);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserInfo, $"ERROR: Configuration Tuning and Clamp");
            }
        }

        [HttpPut("PutFwByteApi")]
        public void PutFwByteApi(ExerFwAPIWrite apiRawData)
        {
            try
            {
                // Raw firmware API bytes are written through the engine model.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.WriteFwAPIRawData(apiRawData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserInfo, $"ERROR: Cannot read DAT ile {apiRawData}");
                // Unlike the other logging catches, this rethrows after logging, so the failure
                // reaches the caller instead of being hidden.
                throw;
            }
        }


        [HttpPut("CountConfiguration_Calib")]
        public bool CountConfiguration([FromQuery] int value)
        {
            // `value` comes from the query string. The boolean returned by the tester API on the
            // TPT library becomes the response body.
            return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.CountConfiguration(value);
        }
        [HttpPut("C3EPPTPTCountConfiguration_Calib")]
        public bool C3EPPTPTCountConfiguration([FromQuery] double value)
        {
            // Same path as `CountConfiguration` but takes a double, e.g. ?value=1.5.
            return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.C3EPPTPTCountConfiguration(value);
        }
        [HttpPut("EXTCurrentSense_Calib")]
        public bool Disable_EXT_Current_Sense([FromQuery] bool value)
        {
            // Calls the TPT library itself rather than its tester API object; the query `value` is
            // passed as given.
            return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.Disable_EXT_Current_Sense(value);
        }

        [HttpPut("PutLoadConfigurationFileData/{fName}")]
        public void PutLoadConfigurationFileData(string fName, IFormFile PacketConfigFile)
        {
            // The engine is told the file name first, then the uploaded file is saved by a new
            // `HelperMethods` instance. Both steps run for every request, with no check between
            // them.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadConfigurationFileData(fName);
            HelperMethods _HelperMethods = new HelperMethods();
            _HelperMethods.SAVEJSONfileData(PacketConfigFile);
        }




        [HttpPut("Put_CloakEntryReasonConfig/{cloakRsn}")]
        public void Put_CloakEntryReasonConfig(string cloakRsn)
        {
            // The reason string comes from the route segment and is passed through unchanged.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakEntryReasonConfig(cloakRsn);
        }

        [HttpPut("Put_CloakExitTypeConfig/{cloakExit}")]
        public void Put_CloakExitTypeConfig(string cloakExit)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakExitTypeConfig();
        }
        [HttpGet("Get_MPP_Supp_PowerStatus")]
        public string Get_MPP_Supp_PowerStatus()
        {
            // Returns the engine model's power status string for MPP.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Get_MPP_Supp_PowerStatus();
        }
        [HttpGet("GetDefaultMatedQConfig")]
        public MatedQConig GetDefaultMatedQConfig()
        {
            return new MatedQConig();

        }

        [HttpPut("PutMatedQParams/{isConfigreq}")]
        public void PutMatedQParams(QiDataResultsModel.UIModels.MatedQConig matedQConig, bool isConfigreq)
        {
            // Mated Q parameters are stored only when `isConfigreq` is true; otherwise the bound
            // body is dropped.
            if (isConfigreq)
            { ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutMatedQParams(matedQConig); }

        }

        /// <summary>
        /// Calibration page end user config for the 4 calib points 
        /// </summary>
        /// <param name="calibPoints"></param>
        [HttpPut("PutCalibrationConfig")]
        public void PutCalibrationConfig(QiDataResultsModel.UIModels.CalibPointsConfig calibPoints)
        {
            // The calibration points object from the body is forwarded whole; any checks happen in
            // the engine model.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCalibrationConfig(calibPoints);                
        }

        /// <summary>
        /// /// Calibration page - gain linearization (enable/disable) config 
        /// </summary>
        /// <param name="isGainEnabled"></param>
        [HttpPut("putGainLinearization/{isGainEnabled}")]
        public void PutGainLinearization(bool isGainEnabled)
        {
            // The route segment must parse as a bool to reach this call.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutGainLinearization(isGainEnabled);
        }

        /// <summary>
        /// Calibration page setting 
        /// </summary>
        /// <param name="selectionMode"></param>
        [HttpPut("putTuningSelectionMode/{selectionMode}")]
        public void putTuningSelectionMode(string selectionMode)
        {
            // The selection mode text from the route is forwarded to the engine's
            // `PutTuningSelectionMode` unchanged.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTuningSelectionMode(selectionMode);
        }
    }

}
