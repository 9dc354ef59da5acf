/*
 * Exposes the browser UI's configuration and control commands for the C3 engine as HTTP endpoints,
 * each under its own route below this controller. Almost every action is a thin relay to the
 * shared ControllerHelper.C3Engine._CustomAPIConfigurtionModel instance. The calibration-count
 * endpoints instead go to C3Engine.qIAPIEngine.qiApiLib_TPT, and a few actions first write a value
 * into static QIHelper fields. Because all callers share that engine and those statics, a change
 * made through one request is what every later request sees. Failures are caught, logged through
 * FWAppObj.FWHost.WriteToDebugLogger and replaced by a default value, so most callers see a
 * success status even when the engine threw.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using ElteNor;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;

namespace C3BrowserApp.Controllers
{

    /// <summary>
    /// The named CORS policy applies to every action here, and [Route("api/[controller]")] puts
    /// them all under api/CustomAPIConfiguration_MPPTPT, so GetLoadRamp with true is reached at GET
    /// api/CustomAPIConfiguration_MPPTPT/GetLoadRamp/true. [ApiController] makes complex parameters
    /// bind from the request body and simple ones from the route or query string. It also answers
    /// with 400 before the action runs when model binding or validation fails.
    /// </summary>
    [EnableCors("MyPolicy")]
    [ApiController]
    [Route("api/[controller]")]
    public class CustomAPIConfiguration_MPPTPT : ControllerBase
    {
        /// <summary>
        /// To GetESR Trigger Messages
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetTriggerMsg")]
        public List<string> GetTriggerMsg()
        {
            // Each action below follows the same shape: the engine call sits in a try, and any
            // exception is logged and swallowed rather than passed on to ASP.NET Core, so the HTTP
            // response still reports success.
            try
            {
                // Reaches the engine through the static ControllerHelper.C3Engine chain. A null
                // C3Engine or a null model surfaces as a NullReferenceException, which the catch
                // below handles like any engine failure.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTriggerMsg();
            }
            catch (Exception ex)
            {
                // GetCurrentMethod().Name yields the action's own name, so a failure here is
                // logged as "GetTriggerMsg - Exception: <message>". Only the message is written,
                // not the stack trace or the inner exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            // An engine failure is returned to the client as an empty list with status 200, which
            // looks the same as a genuinely empty result.
            return new List<string>();
        }

        /// <summary>
        /// To GetControllerSettings
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetControllerSettings")]
        public List<string> GetControllerSettings()
        {
            try
            {
                // Returns whatever list of strings the engine model builds for the controller
                // settings.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetControllerSettings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            // An empty list here can mean either no settings or a logged failure.
            return new List<string>();
        }

        /// <summary>
        /// To PutRxCoil
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutRxCoil")]
        public void PutRxCoil(RxCoilModel rxCoil)
        {
            try
            {
               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To GetLoadRamp
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("GetLoadRamp/{isFromResetExerciser}")]
        public LoadRampModel GetLoadRamp(bool isFromResetExerciser)
        {
            try
            {
                // isFromResetExerciser comes from the last URL segment, so .../GetLoadRamp/false
                // passes false. A segment that is not a bool fails binding and gets a 400 before
                // this line runs.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRamp(isFromResetExerciser);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            // Falls back to a default-constructed LoadRampModel, so on failure the client receives
            // whatever defaults that type's constructor sets.
            return new LoadRampModel();
        }

        /// <summary>
        /// To GetPPValues
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetPPValues")]
        public List<string> GetPPValues()
        {
            try
            {
                // Returns the engine's PP value list unchanged.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPPValues();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            return new List<string>();
        }

        /// <summary>
        /// To PutSelectedQiSpecMode
        /// </summary>
        /// <param name="SpecMode"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("PutSelectedQiSpecMode/{SpecMode}")]
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            try
            {
                // SpecMode is the raw route segment string and is handed to the engine without any
                // check. Whatever values the engine recognises are defined there.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode(SpecMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To GetSelectedQiSpecMode
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetSelectedQiSpecMode")]
        public string GetSelectedQiSpecMode()
        {
            try
            {
                // Reads back the mode stored by the engine, which the string-based
                // PutSelectedQiSpecMode action above sets.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSelectedQiSpecMode();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            // An empty string is the failure value, so callers treating it as "no mode selected"
            // cannot tell it apart from an error.
            return string.Empty;
        }

        /// <summary>
        /// To PutSelectedQiSpecMode
        /// </summary>
        /// <param name="response">QiSpecModeResponse</param>
        /// <returns></returns>
        [HttpPut("PutSelectedQiSpecMode_MPP")]
        public void PutSelectedQiSpecMode_MPP(QiSpecModeResponse response)
        {
            try
            {
                // Unlike the route-string variant above, this one takes the whole
                // QiSpecModeResponse from the JSON body and forwards it as one object.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode_MPP(response);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To GetSelectedQiSpecMode
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetSelectedQiSpecMode_MPP")]
        public QiSpecModeResponse GetSelectedQiSpecMode_MPP()
        {
            try
            {
                // Pairs with PutSelectedQiSpecMode_MPP and returns the object-shaped mode state
                // held by the engine.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSelectedQiSpecMode_MPP();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            // A default-constructed QiSpecModeResponse is returned on failure.
            return new QiSpecModeResponse();
        }

        /// <summary>
        /// To GetPRxDetailsModelInfo
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("GetPRxDetailsModelInfo/{SpecMode}")]
        public PRxDetailsModel GetPRxDetailsModelInfo(string SpecMode)
        {
            try
            {
                // SpecMode is again a route segment, e.g. GET .../GetPRxDetailsModelInfo/<mode>,
                // and selects which details the engine returns.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPRxDetailsModelInfo(SpecMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            return new PRxDetailsModel();
        }

        /// <summary>
        /// To PutTPTCoilConfiguration
        /// </summary>
        /// <returns></returns>
        [HttpPut]
        [Route("PutTPTCoilConfiguration/{isConfigreq}")]
        public void PutTPTCoilConfiguration(TptCoilConfiguration tptCoilConfig, bool isConfigreq)
        {
            try
            {
                // isConfigreq acts as a gate. PUT .../PutTPTCoilConfiguration/false still binds
                // the body but makes no engine call and returns 200, so the client gets no signal
                // that nothing was applied.
                if (isConfigreq)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTCoilConfiguration(tptCoilConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutInverterConfiguration
        /// </summary>
        /// <param name="invConfig"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("PutInverterConfiguration/{isConfigreq}")]
        public void PutInverterConfiguration(InverterConfiguration invConfig, bool isConfigreq)
        {
            try
            {
                // Same isConfigreq gate as the coil configuration: only a true route value passes
                // the inverter settings on to the engine.
                if (isConfigreq)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInverterConfiguration(invConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutPfoOffsetConfiguration
        /// </summary>
        /// <returns></returns>
        [HttpPut]
        [Route("PutPfoOffsetConfiguration/{isConfigreq}")]
        public void PutPfoOffsetConfiguration(PfoOffsetConfig pfooffset, bool isConfigreq)
        {
            try
            {
                // Same gate again: the PFO offset body reaches the engine only when the route
                // value is true.
                if (isConfigreq)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPfoOffsetConfiguration(pfooffset);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutCloakingFeature
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutCloakingFeature")]
        public void PutCloakingFeature(CloakConfig cloakFeature)
        {
            try
            {
                // Forwards the cloaking settings from the body with no gate.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCloakingFeature(cloakFeature);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutphaseShiftValue
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutphaseShiftValue")]
        public void PutphaseShiftValue(int phaseShift)
        {
            try
            {
                // phaseShift is a simple type that is not in the route, so [ApiController] binds
                // it from the query string. For example, PUT .../PutphaseShiftValue?phaseShift=90
                // passes 90.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutphaseShiftValue(phaseShift);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutExerciserCustomCfgDetach
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutExerciserCustomCfgDetach")]
        public void PutExerciserCustomCfgDetach()
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To GETJson File Version Info
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetJsonFileVersionInfo")]
        public List<string> GetJsonFileVersionInfo()
        {
            try
            {
                // Returns the version strings the engine reports for its JSON files.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            // An empty list is the failure value.
            return new List<string>();
        }
        /// <summary>
        /// To GetDefaultQiPacketInformation for TPT - 128kHz and 360kHz  tables
        /// </summary>
        /// <returns>MppTptModel</returns>
        [HttpGet("GetDefaultPacketsMppTptModel")]
        public MppTptModel GetDefaultPacketsMppTptModel()
        {
            try
            {
                // Builds the default packet tables as one MppTptModel, the same type
                // PutPacketInformationMppTptModel accepts back.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPacketsMppTptModel();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            // On failure the client gets an empty MppTptModel. Sending that model back to
            // PutPacketInformationMppTptModel would fail its freqModels count check.
            return new MppTptModel();
        }

        /// <summary>
        /// To GetDefaultQiPacketInformation for TPT - 128kHz and 360kHz  tables
        /// </summary>
        /// <returns>Packets per frequency</returns>
        [HttpGet("GetDefaultMPPTPTPackets")]
        public Dictionary<string, List<QiTptPacketInfoModel>> GetDefaultMPPTPTPackets()
        {
            try
            {
                // The route name and the engine method name differ (GetDefaultMPPTPTPackets versus
                // GetDefaultQiPackets_MPPTPT). The result is a dictionary keyed by string whose
                // values are packet lists.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPackets_MPPTPT();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            // An empty dictionary is the failure value.
            return new Dictionary<string, List<QiTptPacketInfoModel>>();
        }

        /// <summary>
        /// To GetModulatorValues
        /// </summary>
        /// <returns>Modulator</returns>
        [HttpGet("GetModulatorValues/{Freq}")]
        public ModulatorModel GetModulatorValues(string Freq)
        {
            try
            {
                // Freq is a route string passed through unchanged and selects which modulator
                // values the engine returns.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetModulatorValues(Freq);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return new ModulatorModel();
        }

        /// <summary>
        /// To GetSetLoadValues
        /// </summary>
        /// <returns>SetLoadValues</returns>
        [HttpGet("GetSetLoadValues")]
        public SetLoadValues GetSetLoadValues()
        {
            try
            {
                // Returns the engine's current SetLoadValues object.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSetLoadValues();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return new SetLoadValues();
        }

        /// <summary>
        /// To GetTPTPhaseSettings
        /// </summary>
        /// <returns>Default TPT Phase Setting</returns>
        [HttpGet("GetDefaultTPTPhaseSettings")]
        public TPTPhaseSettings GetDefaultTPTPhaseSettings()
        {
            try
            {
                // Returns the engine's default phase settings, the same type PutTPTPhaseSettings
                // accepts.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultTPTPhaseSettings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return new TPTPhaseSettings();
        }

        /// <summary>
        /// To GetRxCoilValues
        /// </summary>
        /// <returns>RxCoilModel</returns>
        [HttpGet()]
        [Route("GetRxCoilValues/{isPageRefreshed}")]
        public RxCoilModel GetRxCoilValues(bool isPageRefreshed)
        {
            try
            {
                return new RxCoilModel();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return new RxCoilModel();
        }


        /// <summary>
        /// No summary is given: this starts the exerciser through the engine's MPP start path.
        /// </summary>
        [HttpPut("PutStartExerciser")]
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            try
            {
                // listOfMeasurementChannel defaults to null and is handed to the engine exactly as
                // bound, null or not. How an absent list is treated is up to PutStartExerciserMPP.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciserMPP(listOfMeasurementChannel);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To GetStopExerciser
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetStopExerciser")]
        public string GetStopExerciser()
        {
            try
            {
                // The engine's stop result comes back as a string. string.Empty below also stands
                // for failure.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopExerciserMPP();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// To PutCalibrationConfiguration
        /// </summary>
        /// <param name="Calibconfig"></param>
        /// <returns></returns>
        [HttpPut("PutCalibrationConfiguration")]
        public void PutCalibrationConfiguration([FromBody] CalibrationConfiguration Calibconfig)
        {
            try
            {
                // [FromBody] is explicit here but matches what [ApiController] infers for this
                // complex type.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCalibrationConfiguration(Calibconfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutPacketInformation for TPT - 128kHz and 360kHz  tables
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutPacketInformationMppTptModel")]
        public void PutPacketInformationMppTptModel(MppTptModel mppTptModel)
        {
            try
            {
                // At least two frequency models are required before the engine is called. A model
                // with one entry is only logged as a warning and still answers 200. A null body or
                // null freqModels throws here and is logged by the catch.
                if (mppTptModel.freqModels.Count > 1)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPacketInformation_MPP(mppTptModel);
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "ERROR: 128kHz and 360kHz packet sequence was not received from UI");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// To PutTPTPacketInformation
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutTPTPacketInformation")]
        public void PutTPTPacketInformation(MPP_TPT_PacketInfoModel qiPacketInfo)
        {
            try
            {
                //Check for two frequencies
                bool isCheck = false;
                // warnMsg starts empty and is set by whichever mode branch runs. The two branches
                // together cover both values of the flag.
                string warnMsg = "";
                // The required packet count depends on the global
                // FWAppObj.FWHost.isQiSpecificationMode, which is read on every call. Switching
                // that mode between requests changes which payloads are accepted.
                if (!FWAppObj.FWHost.isQiSpecificationMode)
                {
                    //MP-TPT Mode
                    isCheck = qiPacketInfo.data.Count == 2;
                    // Outside specification mode the data list must hold exactly two entries. A
                    // list with 1 or 3 entries fails isCheck and only the warning is logged.
                    warnMsg = "ERROR: 128kHz and 360kHz packet sequence was not received from UI";
                }
                else if (FWAppObj.FWHost.isQiSpecificationMode)
                {
                    //EPP Mode
                    isCheck = qiPacketInfo.data.Count > 0;
                    // In specification mode any non-empty data list passes, so a single entry is
                    // enough.
                    warnMsg = "ERROR: EPP/MPP No packet sequence was not received from UI";
                }
                // On success the whole model goes to the engine together with its own type and
                // mode fields. On failure there is only a warning log, and the response is still
                // 200.
                if (isCheck)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPacketInformation_MPP(qiPacketInfo, qiPacketInfo.type, qiPacketInfo.mode);
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, warnMsg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutModulatorValues
        /// </summary>
        /// <param name="qiPacketInfo"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("PutModulatorValues/{Freq}")]
        public void PutModulatorValues(QiTptControllerInfoModel qiPacketInfo, string Freq)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// To PutTPTPhaseSettings
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutTPTPhaseSettings")]
        public void PutTPTPhaseSettings(TPTPhaseSettings phaseSettingVal)
        {
            try
            {
                // Forwards the phase settings from the body to the engine's PutTPTPhaseSetting.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPhaseSetting(phaseSettingVal);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To GetRxCoilRectifiedReadings
        /// </summary>
        /// <returns>RxCoilRectifiedReadingsModel</returns>
        [HttpGet("GetRxCoilRectifiedReadings")]
        public RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings()
        {
            try
            {
                return new RxCoilRectifiedReadingsModel();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return new RxCoilRectifiedReadingsModel();
        }


        /// <summary>
        /// To PutTxCoil
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutTxCoil")]
        public void PutTxCoil(TxCoilModel txCoil)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// To PutResetFWExerciser
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutResetFWExerciser")]
        public void PutResetFWExerciser()
        {
            try
            {
                // Takes no input and asks the engine to reset the firmware exerciser.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutResetFWExerciser();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutSelectedRowQiPacketInformation
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutSelectedRowQiPacketInformation")]
        public void PutSelectedRowQiPacketInformation(QiTptControllerInfoModel qiPacketInfo)
        {
            try
            {
                // Forwards the controller info model as received. PutCurrentRowQiPacketInformation
                // below reaches the same engine method.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformation(qiPacketInfo);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// To PutCurrentRowQiPacketInformation
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutCurrentRowQiPacketInformation")]
        public void PutCurrentRowQiPacketInformation(QiTptPacketInfoModel qiPacketInfo)
        {
            try
            {
                // Wraps a single packet in a fresh controller model so the selected-row path can
                // be reused for one row.
                QiTptControllerInfoModel qITPTController = new QiTptControllerInfoModel();
                // Relies on the new model's RunTime collection being non-null after construction.
                // Otherwise this Add throws and the catch logs it.
                qITPTController.RunTime.Add(qiPacketInfo);
                // The engine receives a model whose RunTime holds only this one packet.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformation(qITPTController);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutStartStopDMA3Control 
        /// </summary>
        /// <param name="isStartExerciser"></param>
        /// <param name="listOfMeasurementChannel"></param>
        [HttpPut]
        [Route("PutStartStopDMA3Control/{isStartExerciser}")]
        public void PutStartStopDMA3Control(bool isStartExerciser, DMA3ChannelConfig listOfMeasurementChannel = null)
        {
            try
            {
                // One endpoint both starts and stops DMA3: PUT .../PutStartStopDMA3Control/true
                // starts and /false stops. The optional channel config from the body is passed
                // along unchanged, possibly null.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartStopDMA3Control(isStartExerciser, listOfMeasurementChannel);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To GetDMA3ReportLocation
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetDMA3ReportLocation")]
        public string GetDMA3ReportLocation()
        {
            try
            {
                return string.Empty;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// To PutReportPath
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutReportPath")]
        public void PutReportPath(dynamic savePathUrl)
        {
            try
            {
                // savePathUrl is a dynamic body, so the "savePathUrl" member is looked up at
                // runtime. A missing member or a non-string value throws here and is handled by
                // the catch.
                string path = (string)savePathUrl["savePathUrl"];
                // Directory.Exists returns false rather than throwing for a null, empty or
                // non-existent path, so those cases take the else branch and not the catch.
                if (System.IO.Directory.Exists(path))
                {
                    // Starts Explorer on the machine running this host, not on the browser's
                    // machine, with the checked path as its argument.
                    Process.Start("explorer.exe", path);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("Warning: Folder path {0} does not exist", savePathUrl));
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, cast or process start ends up here. The logged
                // text carries the request value but not ex.Message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("ERROR: Cannot open folder path {0}", savePathUrl));
            }
        }

        /// <summary>
        /// Both limits are 1048576 * 500 = 524,288,000 bytes (500 MiB), raising the multipart body
        /// cap and the whole request cap together so large auth files can be uploaded.
        /// </summary>
        [RequestFormLimits(MultipartBodyLengthLimit = 1048576 * 500)]
        [RequestSizeLimit(1048576 * 500)]
        [Microsoft.AspNetCore.Mvc.HttpPut("LoadAuthFile/{enableAuth}")]
        public void LoadAuthFile(IFormFile LoadAuthFile, bool enableAuth)
        {
            {
                try
                {

                    // The file comes from the multipart form field named LoadAuthFile and
                    // enableAuth from the route, e.g. PUT .../LoadAuthFile/true. Both go to the
                    // engine together.
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.LoadAuthFile(LoadAuthFile, enableAuth);

                }
                catch (Exception ex)
                {
                    // A failure is logged and the request still returns 200, so the caller cannot
                    // tell whether the file was taken.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("ERROR: Cannot read DAT ile {0}", LoadAuthFile));
                }
            }
        }

        [Microsoft.AspNetCore.Mvc.HttpPut("PutResetAuthConfig")]
        public void ResetAuthConfig()
        {
            {
                try
                {
                 
                    // Takes no input and asks the engine to reset the auth configuration.
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ResetAuthConfig();

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ERROR: Cannot reset Auth Config");
                }
            }
        }


        [Microsoft.AspNetCore.Mvc.HttpPut("PutTuningandClamp")]  
        public void PutTuningandClamp ( QiDataResultsModel.UIModels.ConfigTuningClamp_DataModel configTuningClamp)
        { 
            {
                try
                {

                    // Forwards the tuning and clamp settings from the body unchanged.
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTuningandClamp(configTuningClamp);

                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ERROR: Configuration Tuning and Clamp");
                }
            }
        }


        /// <summary>
        /// To PutFwByteApi 
        /// </summary>
        /// <param name="apiRawData"></param>
        [HttpPut]
        [Route("PutFwByteApi")]
        public void PutFwByteApi(QiDataResultsModel.UIModels.ExerFwAPIWrite apiRawData)
        {
            try
            {

                // Passes the raw firmware API write request from the body to the engine's
                // WriteFwAPIRawData.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.WriteFwAPIRawData(apiRawData);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("ERROR: Cannot read DAT ile {0}", apiRawData));
                // Unlike most actions here, a failure sets status 500, so the client can detect
                // that the firmware write did not go through.
                Response.StatusCode = StatusCodes.Status500InternalServerError;
            }
        }

        /// <summary>
        /// To CountConfiguration
        /// </summary>
        /// <returns></returns>
        [HttpPut("CountConfiguration_Calib")]
        public bool CountConfiguration([Microsoft.AspNetCore.Mvc.FromQuery] int value)
        {
            try
            {
                // Bypasses the configuration model and calls the tester API inside qiApiLib_TPT
                // directly. value is read from the query string, e.g. ?value=5.
                return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.CountConfiguration(value);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            // false is returned both when the tester API reports false and when it threw, so false
            // alone does not prove which happened.
            return false;
        }

        /// <summary>
        /// To C3EPPTPTCountConfiguration
        /// </summary>
        /// <returns></returns>
        [HttpPut("C3EPPTPTCountConfiguration_Calib")]
        public bool C3EPPTPTCountConfiguration([Microsoft.AspNetCore.Mvc.FromQuery] double value)
        {
            try
            {
                // Same tester API path as CountConfiguration, but it takes a double from the query
                // string, e.g. ?value=1.5.
                return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.C3EPPTPTCountConfiguration(value);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// To EXTCurrentSense 
        /// </summary>
        /// <returns></returns>
        [HttpPut("EXTCurrentSense_Calib")]
        public bool Disable_EXT_Current_Sense([Microsoft.AspNetCore.Mvc.FromQuery] bool value)
        {
            try
            {
                // The route is EXTCurrentSense_Calib while the method is
                // Disable_EXT_Current_Sense, and the client must use the route name. The bool goes
                // straight to qiApiLib_TPT.
                return ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.Disable_EXT_Current_Sense(value);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return false;
        }


        /// <summary>
        /// fName comes from the route and PacketConfigFile from a multipart form field of that
        /// name.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPut("PutLoadConfigurationFileData/{fName}")]
        public void PutLoadConfigurationFileData(string fName, IFormFile PacketConfigFile)
        {
            try
            {
       
                // The engine is told about fName before the uploaded file is saved. If this call
                // throws, the save below never runs.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadConfigurationFileData(fName);
                C3BrowserApp.Helpers.HelperMethods hh = new C3BrowserApp.Helpers.HelperMethods();
                // Saves the uploaded file through a fresh HelperMethods instance using
                // SAVEJSONfileData.
                hh.SAVEJSONfileData(PacketConfigFile);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // Failure sets status 500 after logging, so the client sees an error when either
                // the engine call or the save threw.
                Response.StatusCode = StatusCodes.Status500InternalServerError;
            }
        }


        [Microsoft.AspNetCore.Mvc.HttpPut("Put_CloakEntryReasonConfig/{cloakRsn}")]
        public void Put_CloakEntryReasonConfig(string cloakRsn)
        {
            try
            {
                // The cloak entry reason string from the route is passed through unchanged.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakEntryReasonConfig(cloakRsn);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        [Microsoft.AspNetCore.Mvc.HttpPut("Put_CloakExitTypeConfig/{cloakExit}")]
        public void Put_CloakExitTypeConfig(string cloakExit)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakExitTypeConfig();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// To Get_MPP_Supp_PowerStatus
        /// </summary>
        /// <returns></returns>
        [HttpGet("Get_MPP_Supp_PowerStatus")]
        public string Get_MPP_Supp_PowerStatus()
        {
            try
            {
                // Returns the engine's status string for MPP supported power. string.Empty stands
                // for failure.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Get_MPP_Supp_PowerStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// To GetDefaultMatedQConfig 
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetDefaultMatedQConfig")]
        public MatedQConig GetDefaultMatedQConfig()
        {
            try
            {
                // Returns a MatedQConig with only its constructor defaults. The engine is not
                // consulted.
                return new MatedQConig();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
            return new MatedQConig();
        }

        /// <summary>
        /// To PutMatedQParams
        /// </summary>
        /// <returns></returns>
        [HttpPut]
        [Route("PutMatedQParams/{isConfigreq}")]
        public void PutMatedQParams(MatedQConig matedQConig, bool isConfigreq)
        {
            try
            {
                // The same isConfigreq gate as the other configuration actions: MatedQ parameters
                // reach the engine only when the route value is true.
                if (isConfigreq)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutMatedQParams(matedQConig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutCalibrationConfig 
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutCalibrationConfig")]
        public void PutCalibrationConfig(CalibPointsConfig calibPoints)
        {
            try
            {
                // Forwards the calibration point configuration from the body.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCalibrationConfig(calibPoints);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// To PutTuningSelectionMode
        /// </summary>
        /// <param name="selectionMode"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("putTuningSelectionMode/{selectionMode}")]
        public void putTuningSelectionMode(string selectionMode)
        {
            try
            {
                // The route template starts with a lower-case "put". ASP.NET Core route matching
                // ignores case, so the client can use either casing.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTuningSelectionMode(selectionMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// To PutdPlossDelayedCommit
        /// </summary>
        /// <param name="Enabled"></param>
        /// <returns></returns>
        [HttpPut("PutdPlossDelayedCommit")]
        public void PutdPlossDelayedCommit(dynamic Enabled)
        {
            try
            {
                // Reads the dPlossDelayedCommit member of the dynamic body at runtime and stores
                // it in the static QIHelper field shared by all requests. If the lookup or
                // conversion throws, the field keeps its old value.
                QIHelper.dPlossDelayedCommit = Enabled.dPlossDelayedCommit;
                // The engine is handed the value just stored, so QIHelper and the engine stay in
                // step only when both steps succeed.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutdPlossDelayedCommit(QIHelper.dPlossDelayedCommit);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The route is Put128PingVoltageSetting while the method is PutPingVoltageSet. It follows
        /// the same two-step pattern: set a static QIHelper field, then forward it.
        /// </summary>
        [HttpPut("Put128PingVoltageSetting")]
        public void PutPingVoltageSet(dynamic voltage)
        {
            try
            {
                // pingVoltage128KHZ is bound at runtime from the dynamic body. A missing member
                // throws before the static field is changed.
                QIHelper.pingVoltage128KHZ = voltage.pingVoltage128KHZ;
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPingVoltageSet(QIHelper.pingVoltage128KHZ);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutPowerModeConfig 
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutPowerModeConfig")]
        public void PutPowerModeConfig(SupportedPowerModesConfig powerModeConfig)
        {
            try
            {
                // Forwards the supported power modes configuration from the body.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPowerModeConfig(powerModeConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutModeXCAP
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutModeXCAP")]
        public void PutPowerModeConfig(ModeXCAPConfig modeConfig)
        {
            try
            {
                // Forwards the XCAP mode configuration to the engine's PutModeXCAP.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutModeXCAP(modeConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutDPLossOffsetConfiguration
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutDPLossOffsetConfiguration")]
        public void PutDPLossOffsetConfiguration(dPLossOffsetConfig offset)
        {
            try
            {
                // Forwards the dPLoss offset settings from the body.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutDPLossOffsetConfiguration(offset);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutPingTypeSelection
        /// </summary>
        /// <param name="pingTypeSelection"></param>
        /// <returns></returns>
        [HttpPut("PutPingTypeSelection")]
        public void PutPingTypeSelection(PingTypeSelection pingTypeSelection)
        {
            try
            {
                // Forwards the ping type selection from the body.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPingTypeSelection(pingTypeSelection);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutopenLoopConfig
        /// </summary>
        /// <param name="openloopconfig"></param>
        /// <returns></returns>
        [HttpPut("PutopenLoopConfig")]
        public void PutopenLoopConfig(AssopenLoopConfig openloopconfig)
        {
            try
            {
                // Forwards the open-loop configuration from the body.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutopenLoopConfig(openloopconfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutppsVoltage
        /// </summary>
        /// <param name="setPPSVolt"></param>
        /// <returns></returns>
        [HttpPut("PutppsVoltage")]
        public void PutppsVoltage(PPSSetVoltage setPPSVolt)
        {
            try
            {
                // Forwards the requested PPS voltage settings from the body.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutppsVoltage(setPPSVolt);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutLoopImpedenceConfig
        /// </summary>
        /// <param name="moSfetONOFF"></param>
        /// <returns></returns>
        [HttpPut("PutLoopImpedenceConfig")]
        public void PutLoopImpedenceConfig(LoopImpedenceconfig moSfetONOFF)
        {
            try
            {
                // The parameter named moSfetONOFF carries a LoopImpedenceconfig, which is
                // forwarded as received.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoopImpedenceConfig(moSfetONOFF);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// To PutAnalogPingConfig 
        /// </summary>
        /// <param name="moSfetONOFF"></param>
        [HttpPut("PutAnalogPingConfig")]
        public void PutAnalogPingConfig(AnalogPingTimingConfig moSfetONOFF)
        {
            try
            {
                // Forwards the analog ping timing configuration from the body.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutAnalogPingConfig(moSfetONOFF);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// To PutOpenLoopConfiguration_C3TPT 
        /// </summary>
        /// <param name="openloopConfig"></param>
        [HttpPut("PutOpenLoopConfiguration_C3TPT")]
        public bool PutOpenLoopConfiguration_C3TPT(OpenloopConfig openloopConfig)
        {
            try
            {
                // This action and the three below return the engine's bool directly, so the client
                // gets true or false instead of an empty 200 body.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.OpenLoopConfiguration_C3TPT( openloopConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // The catch returns false itself, so a thrown exception and an engine result of
                // false reach the client the same way.
                return false;
            }
        }

        /// <summary>
        /// To PutFreqPhaseDutyCtrl 
        /// </summary>
        /// <param name="frequencyPhaseDuty"></param>
        [HttpPut("PutFreqPhaseDutyCtrl")]
        public bool PutFreqPhaseDutyCtrl(FrequencyPhaseDuty frequencyPhaseDuty)
        {
            try
            {
                // Returns whether the engine accepted the frequency, phase and duty settings.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutFreqPhaseDutyCtrl(frequencyPhaseDuty);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // false on exception, indistinguishable from a rejection by the engine.
                return false;
            }
        }

        /// <summary>
        /// To PutStepSizeConfiguration
        /// </summary>
        /// <param name="frequencyPhaseDuty"></param>
        [HttpPut("PutStepSizeConfiguration")]
        public bool PutStepSizeConfiguration(StepControlConfig frequencyPhaseDuty)
        {
            try
            {
                // The parameter named frequencyPhaseDuty here is a StepControlConfig, and the
                // engine's bool result is returned.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStepSizeConfiguration(frequencyPhaseDuty);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// To PutCoilTypeSelectionforOpenLoop 
        /// </summary>
        /// <param name="selectCoilType"></param>
        [HttpPut("PutCoilTypeSelectionOpenLoop")]
        public bool PutCoilTypeSelectionforOpenLoop(SelectCoilType selectCoilType)
        {
            try
            {
                // Returns the engine's bool result for the open-loop coil type choice. The catch
                // below maps any exception to false.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCoilTypeSelectionforOpenLoop(selectCoilType);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return false;
            }
        }
    }
}
