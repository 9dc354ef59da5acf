/*
 * Exposes the bench engine's custom-configuration commands as HTTP endpoints. GET actions return
 * state read from the engine's configuration model, and PUT actions push client-supplied models,
 * flags or names into it. Almost every action is a plain pass-through with no logic of its own.
 * The two exceptions are PutSelectedQiSpecMode, which switches the host into test-case mode before
 * forwarding, and PutLoadConfigurationFileData, which also saves an uploaded file and reports
 * failure as HTTP 500. Values arrive through ASP.NET Core binding: complex types from the JSON
 * body, route-template tokens from the path, and other simple parameters from the query string.
 * Nothing here keeps state between requests or enforces an order between calls.
 */
using AppFrameWork;
using C3BrowserApp.Helpers;
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// Every action forwards to the shared engine model held by ControllerHelper.C3Engine, so all
    /// browser sessions drive the same bench state. Each action catches every exception and writes
    /// only the method name and ex.Message to the debug log, so stack traces and inner exceptions
    /// are not recorded. In most actions the client then gets a normal response carrying a fallback value. Because
    /// the class name has no "Controller" suffix, the [controller] token expands to the full class
    /// name, so URLs take the form api/CustomAPIConfiguration_C3TPR/GetTxCoil.
    /// </summary>
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class CustomAPIConfiguration_C3TPR : ControllerBase
    {
        /// <summary>
        /// The initializer runs each time the framework constructs the controller, which ASP.NET
        /// Core does once per request. It therefore captures whatever PropertyBag the static helper
        /// holds at that moment.
        /// </summary>
        private readonly PropertyBag _propertyBag = C3WebApp.Helpers.ControllerHelper.PropertyBag;

        /// <summary>
        /// This GET returns nothing. A void action yields an empty 200 response, so the client
        /// learns only that the request finished, whether or not the model call threw.
        /// </summary>
        [HttpGet("GetQiDefaultValues")]
        public void GetQiDefaultValues()
        {
            try
            {
               // C3Engine is read from the static helper on every call rather than cached in the
               // controller, so each request sees whatever engine instance the helper currently
               // holds.
               C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetQiDefaultValues();
            }
            catch (Exception ex)
            {
                // MethodBase.GetCurrentMethod().Name gives the C# method name, here
                // "GetQiDefaultValues", not the route text. Log entries therefore follow method
                // names, which differ from the URL for TriggerMsg, PutRunTimePacketConfiguration
                // and the _C3TPR actions.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the packet list built by the model. Each element is the same QiPacketInfoModel
        /// type that PutCurrentRowQiPacketInformation accepts back.
        /// </summary>
        [HttpGet("GetDefaultQiPackets")]
        public List<QiPacketInfoModel> GetDefaultQiPackets()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPackets();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // The fallback serializes as [], so a failure looks to the client like a
                // successful call that found no packets.
                return new List<QiPacketInfoModel>();
            }
        }

        /// <summary>
        /// List&lt;QiPacket&gt; is a complex type, so [ApiController] binds it from the JSON
        /// request body. The client sends a JSON array, e.g. [{...},{...}].
        /// </summary>
        [HttpPut("PutRunTimePacket")]
        public void PutRunTimePacket(List<QiPacket> qi)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacket(qi);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }        

        /// <summary>
        /// The list is bound from the body. The null default lets the action be invoked with null,
        /// which is passed through unchanged. PuttStartCapture takes the same list type with no
        /// default.
        /// </summary>
        [HttpPut("PutStartExerciser")]        
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciser(listOfMeasurementChannel);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The model's string reply is returned as is. Because the type is string, the response is
        /// written by the plain-text formatter, not as a JSON object.
        /// </summary>
        [HttpGet("GetStopExerciser")]
        public string GetStopExerciser()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopExerciser();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // A failure yields an empty string body with a normal status, the same shape as a
                // successful empty reply.
                return string.Empty;
            }
        }

        /// <summary>
        /// isEnable is not in the route template, so [ApiController] binds it from the query
        /// string, e.g. PUT .../PutInterruptConfiguration?isEnable=true.
        /// </summary>
        [HttpPut("PutInterruptConfiguration")]
        public void PutInterruptConfiguration(bool isEnable)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInterruptConfiguration(isEnable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// The route segment is "RunTimePacketConfiguration", without the Put prefix the method
        /// name has. Clients call .../RunTimePacketConfiguration, while the log shows
        /// PutRunTimePacketConfiguration.
        /// </summary>
        [HttpPut("RunTimePacketConfiguration")]
        public void PutRunTimePacketConfiguration(QiDataResultsModel.Models.QiControllerInfoModel qiPacketInfo)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacketConfiguration(qiPacketInfo);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The route is GetReadSignalstrength while the method is Getreadsignalstrength. Route
        /// matching in ASP.NET Core ignores case, so either casing in the URL reaches this action,
        /// and the log uses the method's spelling.
        /// </summary>
        [HttpGet("GetReadSignalstrength")]
        public SignalStrengthModel Getreadsignalstrength()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Getreadsignalstrength();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // With the default output formatters, a null result from an action with an object
                // return type is sent as 204 No Content. A client therefore gets 204 both on
                // failure and when the model itself returns null.
                return null;
            }
        }

        [HttpGet("GetStopReadingSignalstrength")]
        public bool GetStopReadingSignalstrength()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopReadingSignalstrength();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // On failure the client receives false with a normal status, exactly as if the
                // model had returned false.
                return false;
            }
        }

        /// <summary>
        /// The modulator model comes from the JSON body, in the same type GetModulatorValues
        /// returns, so a client can fetch, edit and send it back.
        /// </summary>
        [HttpPut("PutModulatorValues")]
        public void PutModulatorValues(ModulatorModel modulator)
        {
            try
            {
                // The second argument is fixed to string.Empty here and in GetModulatorValues, so
                // this endpoint offers no way to pass any other value for it.
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutModulatorValues(modulator,string.Empty);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// isEnabled comes from the path and must parse as a bool, e.g.
        /// .../PutTemperatureSelectionMode/true. A segment such as "1" fails binding, and
        /// [ApiController] answers 400 before the action runs, so nothing reaches the model or the
        /// log.
        /// </summary>
        [HttpPut("PutTemperatureSelectionMode/{isEnabled}")]
        public void PutTemperatureSelectionMode(bool isEnabled)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTemperatureSelectionMode(isEnabled);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The load-ramp settings are read from the body in the same type GetLoadRamp returns.
        /// </summary>
        [HttpPut("PutLoadRamp")]
        public void PutLoadRamp(LoadRampModel loadRamp)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadRamp(loadRamp);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The payload type matches what GetSetLoadValues returns, so the pair supports a
        /// read-modify-write round trip.
        /// </summary>
        [HttpPut("PutSetLoadValues")]
        public void PutSetLoadValues(SetLoadValues setLoad)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetLoadValues(setLoad);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// PutSetVoltageValues, PutRxCoil and PutLoadedConfigurationFile all accept an RxCoilModel
        /// body. The route alone decides which model method receives it.
        /// </summary>
        [HttpPut("PutSetVoltageValues")]
        public void PutSetVoltageValues(QiDataResultsModel.Models.RxCoilModel rxCoil)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetVoltageValues(rxCoil);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutRxCoil")]
        public void PutRxCoil(QiDataResultsModel.Models.RxCoilModel rxCoil)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRxCoil(rxCoil);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutTxCoil")]
        public void PutTxCoil(TxCoilModel txCoil)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTxCoil(txCoil);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// PutQiPacketInformation, PutSelectedRowQiPacketInformation and
        /// PutRunTimePacketConfiguration take the same QiControllerInfoModel body and differ only
        /// in the model method they call.
        /// </summary>
        [HttpPut("PutQiPacketInformation")]
        public void PutQiPacketInformation(QiDataResultsModel.Models.QiControllerInfoModel qiPacketInfo)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutQiPacketInformation(qiPacketInfo);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutSelectedRowQiPacketInformation")]
        public void PutSelectedRowQiPacketInformation(QiDataResultsModel.Models.QiControllerInfoModel qiPacketInfo)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformation(qiPacketInfo);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// This one takes a single QiPacketInfoModel, the element type of the list
        /// GetDefaultQiPackets returns, rather than the controller-level QiControllerInfoModel.
        /// </summary>
        [HttpPut("PutCurrentRowQiPacketInformation")]
        public void PutCurrentRowQiPacketInformation(QiPacketInfoModel qiPacketInfo)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCurrentRowQiPacketInformation(qiPacketInfo);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpGet("GetLoadRampTemperatureReadings")]
        public LoadRampTemperatureReadingsModel GetLoadRampTemperatureReadings()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRampTemperatureReadings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // Returns null on failure, which reaches the client as 204 No Content like the
                // other object-returning actions.
                return null;
            }
        }

        [HttpGet("GetRxCoilRectifiedReadings")]
        public RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetRxCoilRectifiedReadings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        [HttpGet("GetModulatorValues")]
        public ModulatorModel GetModulatorValues()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetModulatorValues(string.Empty);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        [HttpGet("GetSetLoadValues")]
        public SetLoadValues GetSetLoadValues()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSetLoadValues();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A GET that only invokes the model's stop and returns nothing. The client receives an
        /// empty 200 response whether or not the stop call threw.
        /// </summary>
        [HttpGet("GetLoadRampStop")]
        public void GetLoadRampStop()
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRampStop();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The flag comes from the path, e.g. GET .../GetLoadRamp/true. A segment that does not
        /// parse as a bool makes [ApiController] return 400 before the action runs.
        /// </summary>
        [HttpGet("GetLoadRamp/{isFromResetExerciser}")]
        public LoadRampModel GetLoadRamp(bool isFromResetExerciser)
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRamp(isFromResetExerciser);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        [HttpGet("GetTxCoil")]
        public TxCoilModel GetTxCoil()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTxCoil();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// isPageRefreshed is a path segment, e.g. .../GetRxCoilValues/false, and is forwarded
        /// unchanged to the model.
        /// </summary>
        [HttpGet("GetRxCoilValues/{isPageRefreshed}")]
        public RxCoilModel GetRxCoilValues(bool isPageRefreshed)
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetRxCoilValues(isPageRefreshed);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Despite its name, the parameter is a DigitalPingModel bound from the JSON body, not a
        /// bool.
        /// </summary>
        [HttpPut("SetDigitalPing")]
        public void SetDigitalPing(DigitalPingModel enable)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetDigitalPing(enable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// No parameters are declared, so nothing is bound and any request body is not read by this
        /// action.
        /// </summary>
        [HttpPut("ForceDetach")]
        public void ForceDetach()
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ForceDetach();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes the same RxCoilRectifiedReadingsModel type that GetRxCoilRectifiedReadings
        /// returns, so a reading fetched there can be sent back here.
        /// </summary>
        [HttpPut("SetRectfiedVoltage")]
        public void SetRectfiedVoltage(RxCoilRectifiedReadingsModel dVoltage)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetRectfiedVoltage(dVoltage);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpGet("GetReceivedPowerValue")]
        public double GetReceivedPowerValue()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetReceivedPowerValue();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // A failure yields 0 with a normal status, which a client receives exactly as it
                // would a genuine reading of 0.
                return 0;
            }
        }

        [HttpGet("GetCurrentLoadValue")]
        public double GetCurrentLoadValue()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetCurrentLoadValue();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // As with the received-power value, 0 is both the failure fallback and a possible
                // real load value.
                return 0;
            }
        }

        /// <summary>
        /// Supplies the list of settings names. PutControllerSettings accepts one of them back.
        /// </summary>
        [HttpGet("GetControllerSettings")]
        public List<string> GetControllerSettings()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetControllerSettings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// SelectedControllerSetting is not in the route, so it is read from the query string, e.g.
        /// ?SelectedControllerSetting=name. Query keys are matched without regard to case.
        /// </summary>
        [HttpPut("PutControllerSettings")]
        public void PutControllerSettings(string SelectedControllerSetting)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllerSettings(SelectedControllerSetting);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// The route keeps the method's double-t spelling, PuttStartCapture, so clients must use
        /// it. Unlike PutStartExerciser, the list parameter has no default value.
        /// </summary>
        [HttpPut("PuttStartCapture")]
        public void PuttStartCapture(List<MeasurementChannels> listOfMeasurementChannel)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PuttStartCapture(listOfMeasurementChannel);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// IsIgnore comes from the path and is forwarded as is. Its meaning lies entirely in the
        /// model method.
        /// </summary>
        [HttpPut("PutIgnoreAttachDetachmessages/{IsIgnore}")]
        public void PutIgnoreAttachDetachmessages(bool IsIgnore)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutIgnoreAttachDetachmessages(IsIgnore);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The route token and parameter are both named IsIgnore, and the name must match for the
        /// path segment to bind.
        /// </summary>
        [HttpPut("PutEnableOnlySSmessages/{IsIgnore}")]
        public void PutEnableOnlySSmessages(bool IsIgnore)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutEnableOnlySSmessages(IsIgnore);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The calibrator configuration is read from the JSON body as a ReferenceCalibratorConfig.
        /// </summary>
        [HttpPut("PutReferencePowerCalibratorConfiguration")]
        public void PutReferencePowerCalibratorConfiguration(ReferenceCalibratorConfig rfdata)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorConfiguration(rfdata);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutReferencePowerCalibratorFreqData")]
        public void PutReferencePowerCalibratorFreqData(ReferenceCalibratorFrequencyData rfdata)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorFreqData(rfdata);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// IsEnable is a path segment, e.g. .../PutReferenceProtocolConfig/true.
        /// </summary>
        [HttpPut("PutReferenceProtocolConfig/{IsEnable}")]
        public void PutReferenceProtocolConfig(bool IsEnable)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferenceProtocolConfig(IsEnable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Another GET with no return value: the client only sees an empty 200 once the model call
        /// has finished or failed.
        /// </summary>
        [HttpGet("GetReferenceRPPTeraTermUpdate")]
        public void GetReferenceRPPTeraTermUpdate()
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetReferenceRPPTeraTermUpdate();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Both values are taken from the query string, e.g. ?loadValue=2.5&amp;IsCRMode=true.
        /// Query values are parsed with the invariant culture, so 2.5 binds while 2,5 fails
        /// binding.
        /// </summary>
        [HttpPut("PutSetELoad")]
        public void PutSetELoad([FromQuery]double loadValue, [FromQuery]bool IsCRMode)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetELoad(loadValue, IsCRMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutLoadedConfigurationFile")]
        public void PutLoadedConfigurationFile(RxCoilModel rxCoil)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadedConfigurationFile(rxCoil);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The CustomBytes payload is bound from the JSON body and passed through untouched.
        /// </summary>
        [HttpPut("PutWriteCustomBytes")]
        public void PutWriteCustomBytes(CustomBytes Rawbyte)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutWriteCustomBytes(Rawbyte);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// The route is PutTriggerForMsg but the method is TriggerMsg, so log entries show
        /// "TriggerMsg". selectedTriggerSetting is read from the query string.
        /// </summary>
        [HttpPut("PutTriggerForMsg")]
        public void TriggerMsg(string selectedTriggerSetting)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.TriggerMsg(selectedTriggerSetting);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Supplies the trigger choices that TriggerMsg accepts. An empty list on failure reads to
        /// the client as "no choices".
        /// </summary>
        [HttpGet("GetTriggerMsg")]
        public List<string> GetTriggerMsg()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTriggerMsg();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        [HttpGet("GetPPValues")]
        public List<string> GetPPValues()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPPValues();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// The value travels as a single path segment, so it is URL-decoded before binding, and a
        /// value containing '/' cannot fit into this one segment.
        /// </summary>
        [HttpPut("PutPPValues/{Selected_PP_Val}")]
        public void PutPPValues(string Selected_PP_Val)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPPValues(Selected_PP_Val);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// fName comes from the path and PacketConfigFile from a multipart form. [ApiController]
        /// infers multipart/form-data for the IFormFile, so requests sent with another content type
        /// are rejected with 415.
        /// </summary>
        [HttpPut("PutLoadConfigurationFileData/{fName}")]
        public void PutLoadConfigurationFileData(string fName, IFormFile PacketConfigFile)
        {
            try
            {
                // The model receives the file name before the upload is saved. If this call
                // throws, the save is skipped; if the save throws, the model has already been
                // given the name.
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadConfigurationFileData(fName);

                // A new HelperMethods instance is created for each request just to save the
                // upload.
                C3BrowserApp.Helpers.HelperMethods tObj = new C3BrowserApp.Helpers.HelperMethods();
                tObj.SAVEJSONfileData(PacketConfigFile);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // This is the only action that reports failure to the client, as an empty-bodied
                // 500. The log entry is still written first.
                Response.StatusCode = StatusCodes.Status500InternalServerError;
            }
        }

        /// <summary>
        /// fName is a single path segment, URL-decoded before binding, and is forwarded to the
        /// model as is.
        /// </summary>
        [HttpPut("PutValidatorJSONFileName/{fName}")]
        public void PutValidatorJSONFileName(string fName)
        { 
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutValidatorJSONFileName(fName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// selectedTestCase is a path segment and names an entry from the list
        /// GetContollerSettingsTestCase returns.
        /// </summary>
        [HttpPut("PutSelectedControllerSettingsTestCase/{selectedTestCase}")]
        public void PutSelectedControllerSettingsTestCase(string selectedTestCase)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedControllerSettingsTestCase(selectedTestCase);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes the same path-segment test-case name as PutSelectedControllerSettingsTestCase.
        /// </summary>
        [HttpPut("PutStopCustomTestCaseExecution/{selectedTestCase}")]
        public void PutStopCustomTestCaseExecution(string selectedTestCase)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStopCustomTestCaseExecution(selectedTestCase);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The route keeps the "Contoller" spelling of the method name, and clients must call it
        /// exactly so.
        /// </summary>
        [HttpGet("GetContollerSettingsTestCase")]
        public List<string> GetContollerSettingsTestCase()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetContollerSettingsTestCase();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// PhaseSettings is bound from the body in the same type GetDefaultPhaseSettings returns.
        /// </summary>
        [HttpPut("PutPhaseSetting")]
        public void PutPhaseSetting(PhaseSettings phaseSettingVal)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPhaseSetting(phaseSettingVal);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpGet("GetDefaultPhaseSettings")]
        public PhaseSettings GetDefaultPhaseSettings()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPhaseSettings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        [HttpGet("GetFetchCoilQ")]
        public int GetFetchCoilQ()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetFetchCoilQ();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // 0 doubles as the failure value for this int reading and for GetFetchCoilRf
                // below.
                return 0;
            }
        }

        [HttpGet("GetFetchCoilRf")]
        public int GetFetchCoilRf()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetFetchCoilRf();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return 0;
            }
        }

        [HttpPut("PutSelectedQiSpecMode/{SpecMode}")]
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            try
            {
                // The host is switched to test-case mode before the model call. Because the
                // assignment comes first, the switch stays in effect even when the forwarded call
                // throws.
                FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.Testcase;
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode(SpecMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpGet("GetSelectedQiSpecMode")]
        public string GetSelectedQiSpecMode()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSelectedQiSpecMode();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // A failure returns an empty string with a normal status rather than null.
                return string.Empty;
            }
        }

        [HttpGet("GetJsonFileVersionInfo")]
        public List<string> GetJsonFileVersionInfo()
        {
            try
            {
                return C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }
        /// <summary>
        /// No parameters; the request only triggers the model method.
        /// </summary>
        [HttpPut("PutControllErrorInvert")]
        public void PutControllErrorInvert()
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllErrorInvert();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The flag is taken from the path, e.g. .../PutAutoCoilDetection/true.
        /// </summary>
        [HttpPut("PutAutoCoilDetection/{isAutoCoilDetectionEnabled}")]
        public void PutAutoCoilDetection(bool isAutoCoilDetectionEnabled)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutAutoCoilDetection(isAutoCoilDetectionEnabled);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// IsCustomMode is a path segment and must parse as a bool, or [ApiController] answers 400
        /// before the action runs.
        /// </summary>
        [HttpPut("PutCustomMode/{IsCustomMode}")]
        public void PutCustomMode(bool IsCustomMode)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCustomMode(IsCustomMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Despite the name resistiveLoad, the parameter is a DisableEload model read from the
        /// body.
        /// </summary>
        [HttpPut("PutDisableEload")]
        public void PutDisableEload(DisableEload resistiveLoad)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutDisableEload(resistiveLoad);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutDirectPTPhase")]
        public void PutDirectPTPhase(DirectPTPhase directPTPhase)
        {
            try
            {
                // The action name has no suffix, but the model method it calls is
                // PutDirectPTPhase_C3TPR.
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutDirectPTPhase_C3TPR(directPTPhase);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The method carries a _C3TPR suffix that the route omits, so the URL is
        /// .../PutPowerAssertion while the log shows PutPowerAssertion_C3TPR.
        /// </summary>
        [HttpPut("PutPowerAssertion")]
        public void PutPowerAssertion_C3TPR(PowerAssertion_C3TPR enableDisable)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPowerAssertion_C3TPR(enableDisable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The parameter type shares the method's name, PutMaskFSKInterrupt_C3TPR. The route drops
        /// the suffix, as PutPowerAssertion does.
        /// </summary>
        [HttpPut("PutMaskFSKInterrupt")]
        public void PutMaskFSKInterrupt_C3TPR(PutMaskFSKInterrupt_C3TPR enableDisable_FSK)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutMaskFSKInterrupt_C3TPR(enableDisable_FSK);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The parameter type has the same name as the method. Its instance is bound from the JSON
        /// body and forwarded unchanged.
        /// </summary>
        [HttpPut("PutProtocolDisable")]
        public void PutProtocolDisable(PutProtocolDisable putProtocolDisable)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutProtocolDisable(putProtocolDisable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }
    }


}
