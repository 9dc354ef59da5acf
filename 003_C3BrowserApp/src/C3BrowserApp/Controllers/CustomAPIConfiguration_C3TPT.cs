/*
 * Exposes HTTP endpoints under api/CustomAPIConfiguration_C3TPT that hand their arguments to
 * engine objects reached through the shared ControllerHelper.C3Engine. Most calls go to its
 * configuration model, while the two V2 calibration calls go straight to the tester API under
 * qIAPIEngine.qiApiLib_TPT. Each request is independent, and any state between calls lives in that
 * engine and in FWAppObj.FWHost, which also receives every error log line. Setting the spec mode
 * is the one call that changes host state here: it switches the host to exerciser mode before
 * handing the mode on.
 */
using System;
using System.Collections.Generic;
using ElteNor;
using C3WebApp.Helpers;
using AppFrameWork;
using QiDataResultsModel.Models;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// Every action catches its own exceptions, logs the method name and message, and returns an
    /// empty or default value, so callers never see an HTTP error status from a failure inside
    /// these calls, except PutFwByteApi, which answers 500.
    /// </summary>
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class CustomAPIConfiguration_C3TPT : ControllerBase
    {
        #region Headings
        /// <summary>
        /// The answer is V_2.0.1 whatever QIHelper.CustomVer holds, because the default and the
        /// V_2_0_0 branch set the same string. The catch returns an empty string only if reading
        /// CustomVer throws.
        /// </summary>
        [HttpGet("GetSelectedQiSpecMode")]
        public string GetSelectedQiSpecMode()
        {
            try
            {
                string SpecModeStr = "V_2.0.1";
                if (QIHelper.CustomVer == CustomModeVersion.V_2_0_0) SpecModeStr = "V_2.0.1";
                return SpecModeStr;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return string.Empty;
            }
        }

        [HttpPut("PutSelectedQiSpecMode/{SpecMode}")]
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            try
            {
                 // The host switches to exerciser mode before the model call, so if
                 // PutSelectedQiSpecMode then throws, the host stays in exerciser mode with the
                 // spec mode unchanged.
                 FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.ExerciserMode;
                 ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode(SpecMode);
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// A failure and a model that has no version entries both reach the caller as an empty
        /// list, so the two cannot be told apart.
        /// </summary>
        [HttpGet("GetJsonFileVersionInfo")]
        public List<string> GetJsonFileVersionInfo()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// SpecMode comes from the route segment and is passed on unchanged. On failure the action
        /// returns null instead of a model.
        /// </summary>
        [HttpGet("GetPRxDetailsModelInfo/{SpecMode}")]
        public QiDataResultsModel.UIModels.PRxDetailsModel GetPRxDetailsModelInfo(string SpecMode)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPRxDetailsModelInfo(SpecMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// With no request body the list stays null, and the null is passed as is to the MPP start
        /// call.
        /// </summary>
        [HttpPut("PutStartExerciser")]
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            try
            {

                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciserMPP(listOfMeasurementChannel);
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The string comes from the model's MPP stop call. An empty string can mean that call
        /// returned empty or that it threw.
        /// </summary>
        [HttpGet("GetStopExerciser")]
        public string GetStopExerciser()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopExerciserMPP();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// On failure the caller gets an empty packet list rather than the defaults.
        /// </summary>
        [HttpGet("GetDefaultQiPacketsTPT")]
        public List<QiTptPacketInfoModel> GetDefaultQiPacketsTPT()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPacketsTPT();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<QiTptPacketInfoModel>();
            }
        }

        /// <summary>
        /// isConfigreq is read from the last route segment. With PUT
        /// .../PutTPTCoilConfiguration/false, the body is bound but ignored and nothing is
        /// configured. The action still completes normally, so the caller sees the same result as a
        /// real update.
        /// </summary>
        [HttpPut("PutTPTCoilConfiguration/{isConfigreq}")]
        public void PutTPTCoilConfiguration(QiDataResultsModel.UIModels.TptCoilConfiguration tptCoilConfig, bool isConfigreq)
        {
            try
            {
                if (isConfigreq)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTCoilConfiguration(tptCoilConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Same gate as the coil call: the inverter settings reach the model only when the route
        /// flag is true.
        /// </summary>
        [HttpPut("PutInverterConfiguration/{isConfigreq}")]
        public void PutInverterConfiguration(QiDataResultsModel.UIModels.InverterConfiguration invConfig, bool isConfigreq)
        {
            try
            {
                if (isConfigreq)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInverterConfiguration(invConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Same gate again: the PFO offset body is forwarded only when isConfigreq is true.
        /// </summary>
        [HttpPut("PutPfoOffsetConfiguration/{isConfigreq}")]
        public void PutPfoOffsetConfiguration(QiDataResultsModel.UIModels.PfoOffsetConfig pfooffset, bool isConfigreq)
        {
            try
            {
                if (isConfigreq)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPfoOffsetConfiguration(pfooffset);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// null here means the model call threw; the error text is only in the debug log.
        /// </summary>
        [HttpGet("GetDefaultTPTPhaseSettings")]
        public TPTPhaseSettings GetDefaultTPTPhaseSettings()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultTPTPhaseSettings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The body is forwarded to the model's PutTPTPhaseSetting with no gate and no check.
        /// </summary>
        [HttpPut("PutTPTPhaseSettings")]
        public void PutTPTPhaseSettings(TPTPhaseSettings phaseSettingVal)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPhaseSetting(phaseSettingVal);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutTPTPacketInformation")]
        public void PutTPTPacketInformation(MPP_TPT_PacketInfoModel qiPacketInfo)
        {
            try
            {
                // A packet with an empty data list is skipped without logging anything. If the
                // body or its data list is null, reading Count throws, and that is caught and
                // logged like any other failure. type and mode are passed as separate arguments
                // even though the model object already carries them.
                if (qiPacketInfo.data.Count > 0)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPacketInformation_MPP(qiPacketInfo, qiPacketInfo.type, qiPacketInfo.mode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutFwByteApi")]
        public void PutFwByteApi(QiDataResultsModel.UIModels.ExerFwAPIWrite apiRawData)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.WriteFwAPIRawData(apiRawData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // Because the action returns void, the response would otherwise be a success.
                // Setting the status on Response makes a failed raw write reach the caller as 500.
                Response.StatusCode = Microsoft.AspNetCore.Http.StatusCodes.Status500InternalServerError;
            }
        }

        /// <summary>
        /// Each byte comes from the query string. A value outside 0–255, such as attach=256, fails
        /// model binding, and [ApiController] then answers 400 before this method runs.
        /// </summary>
        [HttpPut("V2_SetModeAndState_Calib")]
        public bool V2_SetModeAndState_Calib([FromQuery] byte attach, [FromQuery] byte interruptState, [FromQuery] byte mode)
        {
            try
            {
                // The call skips the configuration model and goes straight to the tester API. The
                // returned bool is passed back as is, so false can mean the device call said false
                // or that it threw.
                return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.V2_SetModeAndState_Calib(attach, interruptState, mode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// ceValue, ceType and currentConfig must fit in a byte and currentInHex in 0–65535;
        /// otherwise the request is rejected with 400 before the body runs.
        /// </summary>
        [HttpPut("V2_SetCEHandlingAndCurrentConfig_Calib")]
        public bool V2_SetCEHandlingAndCurrentConfig_Calib([FromQuery] byte ceValue, [FromQuery] byte ceType, [FromQuery] byte currentConfig, [FromQuery] ushort currentInHex)
        {
            try
            {
                // As with the mode call, the result of the tester API is returned directly, and an
                // exception becomes false.
                return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.V2_SetCEHandlingAndCurrentConfig_Calib(ceValue, ceType, currentConfig, currentInHex);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return false;
            }
        }
        #endregion Headings
    }
}
