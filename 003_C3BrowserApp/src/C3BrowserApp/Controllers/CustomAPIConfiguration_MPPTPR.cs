/*
 * Exposes HTTP endpoints under api/CustomAPIConfiguration_MPPTPR for the MPP/TPR custom
 * configuration screen. Nearly every action is a thin pass-through to the engine model reached
 * through ControllerHelper.C3Engine._CustomAPIConfigurtionModel. The controller declares no
 * fields, so anything that links one request to the next lives outside it, in that shared engine
 * model, and any required call order is set by that model. Each action catches exceptions instead
 * of letting them reach ASP.NET Core, logs them to the debug logger, and answers with a fallback
 * value; only two actions set a 500 status. Local checks are few: two packet-information actions
 * test how many entries arrived, one action is gated on TX mode, and two file-name actions go
 * through IsPlainFileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using AppFrameWork;
using C3WebApp.Helpers;
using TelroTra;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using C3BrowserApp.Helpers;
using Microsoft.AspNetCore.Cors;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// With [ApiController], complex parameters bind from the JSON body, an IFormFile binds from
    /// the form, parameters named in a route template bind from the path, and other simple
    /// parameters bind from the query string. A request that fails binding gets an automatic 400
    /// before the action body runs. The class name has no Controller suffix, so [controller]
    /// expands to the whole name, giving URLs such as
    /// api/CustomAPIConfiguration_MPPTPR/GetStopExerciser. Cross-origin access follows whatever
    /// policy is registered under the name MyPolicy.
    /// </summary>
    [ApiController]
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    public class CustomAPIConfiguration_MPPTPR : ControllerBase
    {
        #region Getters
        /// <summary>
        /// The return type is void, so the client gets an empty 200 whether the engine call worked
        /// or threw, and any value the engine method produces is discarded.
        /// </summary>
        [HttpGet("GetQiDefaultValues")]
        public void GetQiDefaultValues()
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetQiDefaultValues();
            }
            catch (System.Exception ex)
            {
                // MethodBase.GetCurrentMethod().Name gives the C# method name, not the route, so
                // this entry reads GetQiDefaultValues. If an action were made async, it would
                // report the state machine's MoveNext instead. Only ex.Message is written; the
                // stack trace and inner exceptions are lost. The same pattern repeats in every
                // catch below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Each key maps to a list of packet rows built by the engine's _MPP variant; this
        /// controller does not inspect or reshape the result.
        /// </summary>
        [HttpGet("GetDefaultQiPackets")]
        public Dictionary<string, List<QiPacketInfoModel>> GetDefaultQiPackets()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPackets_MPP();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // On failure the client receives an empty JSON object rather than an error status,
                // so {} means either that there are no defaults or that an exception was logged.
                return new Dictionary<string, List<QiPacketInfoModel>>();
            }
        }

        [HttpGet("GetDefaultPacketsMppTprModel")]
        public MppTprModel GetDefaultPacketsMppTprModel()
        {
            try
            {
                // Shares the MppTprModel shape that PutPacketInformationMppTprModel accepts, so a
                // client can read the defaults, edit them and send them back.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPacketsMppTprModel();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // ASP.NET Core writes a null object result as 204 No Content by default. For this
                // and the other null-fallback getters, a 204 covers both an engine null and a
                // logged exception.
                return null;
            }
        }


        /// <summary>
        /// The list is forwarded unchanged, with no count or null check here, so any limit on
        /// packet lists belongs to the engine.
        /// </summary>
        [HttpPut("PutRunTimePacket")]
        public void PutRunTimePacket(List<QiPacket> qi)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacket(qi);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The parameter defaults to null, and whatever value binds is handed on unchanged to the
        /// engine's MPP start method.
        /// </summary>
        [HttpPut("PutStartExerciser")]
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciserMPP(listOfMeasurementChannel);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Has no parameters, so a plain GET is enough; the engine's string result goes straight
        /// back to the client.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // An empty string doubles as the failure marker, so callers cannot tell a logged
                // exception from an engine that returned nothing.
                return string.Empty;
            }
        }

        /// <summary>
        /// isEnable is not in the route, so it binds from the query string (for example
        /// ?isEnable=true). A request without it binds false.
        /// </summary>
        [HttpPut("PutInterruptConfiguration")]
        public void PutInterruptConfiguration(bool isEnable)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInterruptConfiguration(isEnable);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The route is RunTimePacketConfiguration without the Put prefix, while log entries use
        /// the method name PutRunTimePacketConfiguration. Search by method name when tracing
        /// failures.
        /// </summary>
        [HttpPut("RunTimePacketConfiguration")]
        public void PutRunTimePacketConfiguration(QiControllerInfoModel qiPacketInfo)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacketConfiguration(qiPacketInfo);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Route matching ignores case, so the differing capitalisation between
        /// GetReadSignalstrength and Getreadsignalstrength does not affect clients; logs carry the
        /// method's spelling.
        /// </summary>
        [HttpGet("GetReadSignalstrength")]
        public SignalStrengthModel Getreadsignalstrength()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Getreadsignalstrength();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // A null here is sent as 204, indistinguishable from the engine returning no
                // reading.
                return null;
            }

        }

        /// <summary>
        /// The engine's bool is returned as-is.
        /// </summary>
        [HttpGet("GetStopReadingSignalstrength")]
        public bool GetStopReadingSignalstrength()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopReadingSignalstrength();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // false is both a possible engine answer and the failure fallback, so a false
                // result alone does not show whether the call threw.
                return false;
            }

        }

        /// <summary>
        /// The frequency selector travels in the path as a string and is passed through unparsed,
        /// while the modulator settings come from the JSON body. GetModulatorValues takes the same
        /// kind of path segment.
        /// </summary>
        [HttpPut("PutModulatorValues/{Freq}")]
        public void PutModulatorValues(ModulatorModel modulator, string Freq)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutModulatorValues(modulator, Freq);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }
        /// <summary>
        /// The path segment must parse as a bool (true or false, in any case). A value such as 1
        /// fails binding and is answered with 400 before this method runs.
        /// </summary>
        [HttpPut("PutTemperatureSelectionMode/{isEnabled}")]
        public void PutTemperatureSelectionMode(bool isEnabled)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTemperatureSelectionMode(isEnabled);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// Forwards the ramp model to the engine. Because the action is void and swallows
        /// exceptions, a 200 does not confirm that the ramp was accepted; only the debug log shows
        /// failures.
        /// </summary>
        [HttpPut("PutLoadRamp")]
        public void PutLoadRamp(LoadRampModel loadRamp)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadRamp(loadRamp);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// The parameter type is written with its full namespace, which pins it to the UIModels
        /// DCLoad_ConfigData. The engine method keeps the Congfiguration spelling used in the
        /// route.
        /// </summary>
        [HttpPut("PutDCLoad_Congfiguration")]
        public void PutDCLoad_Congfiguration(QiDataResultsModel.UIModels.DCLoad_ConfigData dc_Data)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutDCLoad_Congfiguration(dc_Data);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// QiDataResultsModel.UIModels is imported and the file compiles, so the unqualified
        /// TunningCapData returned by GetCtxCapValues resolves to this same type; the tuning-cap
        /// getter and setter share one shape.
        /// </summary>
        [HttpPut("PutTuningCap")]
        public void PutTuningCap(QiDataResultsModel.UIModels.TunningCapData tuningCap_Data)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTuningCap(tuningCap_Data);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same SetLoadValues type that GetSetLoadValues returns, so a read-modify-write
        /// round trip keeps one shape.
        /// </summary>
        [HttpPut("PutSetLoadValues")]
        public void PutSetLoadValues(SetLoadValues setLoad)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetLoadValues(setLoad);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// The call only reaches the engine when the host runs in TX mode.
        /// </summary>
        [HttpPut("PutAutoNegotiableLoadPower/{isEnabled}")]
        public void PutAutoNegotiableLoadPower(bool isEnabled)
        {
            try
            {
                // In any other AppMode the request is a silent no-op: nothing is logged and the
                // client still gets 200. A caller cannot detect from the response that the setting
                // was ignored.
                if (FWAppObj.FWHost.AppMode == AppModule.TX)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.AutoNegotiableLoad(isEnabled);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike most getters here, this one never returns null, so clients always get a JSON
        /// object even after a failure.
        /// </summary>
        [HttpGet("GetRetainedExerciserProps")]
        public ExerciserRetainValueModel GetRetainedExerciserProps()
        {
            try
            {
                // The engine method name ReturnRetailedExerciserProps is used as it stands; it
                // differs from this action's name, which matters when searching for callers.
                ExerciserRetainValueModel retainProps = ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ReturnRetailedExerciserProps();
                // A null from the engine is replaced with a freshly constructed model, so the
                // client sees that model's default property values instead of a 204.
                if (retainProps != null)
                    return retainProps;
                else
                    return new ExerciserRetainValueModel();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // The exception path returns the same default-constructed model as the null path,
                // so both look identical to the client.
                return new ExerciserRetainValueModel();
            }
        }

        /// <summary>
        /// RxCoilModel is accepted here, by PutRxCoil and by PutLoadedConfigurationFile. Each
        /// forwards it to a different engine method, so the endpoint chosen decides how the same
        /// shape is used.
        /// </summary>
        [HttpPut("PutSetVoltageValues")]
        public void PutSetVoltageValues(RxCoilModel rxCoil)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetVoltageValues(rxCoil);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// isEnabled comes from the path and must parse as a bool; the value is forwarded without
        /// further checks.
        /// </summary>
        [HttpPut("PutVoltageLoop/{isEnabled}")]
        public void PutVoltageLoop(bool isEnabled)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutVoltageLoop(isEnabled);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the coil model to the engine's plain PutRxCoil, unlike the Tx coil setter below,
        /// which calls an MPP-specific method.
        /// </summary>
        [HttpPut("PutRxCoil")]
        public void PutRxCoil(RxCoilModel rxCoil)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRxCoil(rxCoil);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards to PutTxCoilMPP, while GetTxCoil reads back through the engine's non-MPP
        /// GetTxCoil; the two are separate engine methods.
        /// </summary>
        [HttpPut("PutTxCoil")]
        public void PutTxCoil(TxCoilModel txCoil)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTxCoilMPP(txCoil);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The route spells OffSet and drops the underscore, while the C# name is
        /// PutPRECTOffset_RunTimePacketConfiguration. Clients use the route; log entries use the
        /// method name.
        /// </summary>
        [HttpPut("PutPRECTOffSetRunTimePacketConfiguration")]
        public void PutPRECTOffset_RunTimePacketConfiguration(PrectOffset prectOffset)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPRECTOffSetRunTimePacketConfiguration(prectOffset);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// Read counterpart of the PRECT offset setter, using the same PrectOffset type. It falls
        /// back to null, which is sent as 204.
        /// </summary>
        [HttpGet("GetPRECTOffSetRunTimePacketConfiguration")]
        public PrectOffset GetPRECTOffset_RunTimePacketConfiguration()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPRECTOffSetRunTimePacketConfiguration();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Both this action and PutQiPacketInformation feed the engine's
        /// PutTPRPacketInformation_MPP, through different overloads and with different count rules.
        /// </summary>
        [HttpPut("PutPacketInformationMppTprModel")]
        public void PutPacketInformationMppTprModel(MppTprModel mppTprModel)
        {
            try
            {
                // Requires at least two frequency models. With two or three, the model is
                // forwarded whole; with one or zero, only an error line is logged. A null
                // freqModels list throws, and that is logged by the catch instead.
                if (mppTprModel.freqModels.Count > 1)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPRPacketInformation_MPP(mppTprModel);
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ERROR: 128kHz and 360kHz packet sequence was not received from UI");

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes the packet information as an MPPPacketInfoModel and passes its own type field
        /// alongside it as a second argument.
        /// </summary>
        [HttpPut("PutQiPacketInformation")]
        public void PutQiPacketInformation(MPPPacketInfoModel qiPacketInfo)
        {
            try
            {
                // Requires exactly two data entries, unlike the at-least-two rule above: two is
                // forwarded, while one or three logs the error and skips the engine. Either way
                // the client gets 200.
                if (qiPacketInfo.data.Count == 2)
                    ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPRPacketInformation_MPP(qiPacketInfo, qiPacketInfo.type);
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ERROR: 128kHz and 360kHz packet sequence was not received from UI");
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends one QiControllerInfoModel row to the engine's MPP selected-row method.
        /// </summary>
        [HttpPut("PutSelectedRowQiPacketInformation")]
        public void PutSelectedRowQiPacketInformation(QiControllerInfoModel qiPacketInfo)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformationMPP(qiPacketInfo);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Takes a QiPacketInfoModel, the row type inside GetDefaultQiPackets' lists, rather than
        /// the QiControllerInfoModel used for the selected row.
        /// </summary>
        [HttpPut("PutCurrentRowQiPacketInformation")]
        public void PutCurrentRowQiPacketInformation(QiPacketInfoModel qiPacketInfo)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCurrentRowQiPacketInformation_MPP(qiPacketInfo);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Pollable read of load-ramp temperatures. A null, whether from the engine or from a
        /// caught exception, reaches the client as 204.
        /// </summary>
        [HttpGet("GetLoadRampTemperatureReadings")]
        public LoadRampTemperatureReadingsModel GetLoadRampTemperatureReadings()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRampTemperatureReadings();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the RxCoilRectifiedReadingsModel shape that SetRectfiedVoltage accepts.
        /// </summary>
        [HttpGet("GetRxCoilRectifiedReadings")]
        public RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetRxCoilRectifiedReadings();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Reads through the engine's _MPP variant with the same string Freq path segment the
        /// setter uses; the value is not parsed here.
        /// </summary>
        [HttpGet("GetModulatorValues/{Freq}")]
        public ModulatorModel GetModulatorValues(string Freq)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetModulatorValues_MPP(Freq);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }

        }
        /// <summary>
        /// Paired with PutSetLoadValues on the same type; null on failure.
        /// </summary>
        [HttpGet("GetSetLoadValues")]
        public SetLoadValues GetSetLoadValues()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSetLoadValues();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }

        }

        /// <summary>
        /// A GET that returns nothing, so the call is made only for its effect on the engine;
        /// failures are visible only in the debug log.
        /// </summary>
        [HttpGet("GetLoadRampStop")]
        public void GetLoadRampStop()
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRampStop();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The path bool is forwarded, so the engine decides how a reset-triggered read differs
        /// from a normal one.
        /// </summary>
        [HttpGet("GetLoadRamp/{isFromResetExerciser}")]
        public LoadRampModel GetLoadRamp(bool isFromResetExerciser)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRamp(isFromResetExerciser);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Null on failure, sent as 204.
        /// </summary>
        [HttpGet("GetTxCoil")]
        public TxCoilModel GetTxCoil()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTxCoil();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// isPageRefreshed comes from the path and is passed through unchanged; the engine decides
        /// what it changes.
        /// </summary>
        [HttpGet("GetRxCoilValues/{isPageRefreshed}")]
        public RxCoilModel GetRxCoilValues(bool isPageRefreshed)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetRxCoilValues(isPageRefreshed);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same path-bool pattern as GetRxCoilValues.
        /// </summary>
        [HttpGet("GetCtxCapValues/{isPageRefreshed}")]
        public TunningCapData GetCtxCapValues(bool isPageRefreshed)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetCtxCapValues(isPageRefreshed);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// enable carries a whole DigitalPingModel from the JSON body and is passed through as it
        /// stands.
        /// </summary>
        [HttpPut("SetDigitalPing")]
        public void SetDigitalPing(DigitalPingModel enable)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetDigitalPing(enable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes no input at all, so a bodiless PUT is enough to trigger it; the outcome is
        /// reported only through the debug log.
        /// </summary>
        [HttpPut("ForceDetach")]
        public void ForceDetach()
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ForceDetach();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Accepts the same readings type that GetRxCoilRectifiedReadings returns and forwards it
        /// to the engine.
        /// </summary>
        [HttpPut("SetRectfiedVoltage")]
        public void SetRectfiedVoltage(RxCoilRectifiedReadingsModel dVoltage)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetRectfiedVoltage(dVoltage);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a double as a bare JSON number.
        /// </summary>
        [HttpGet("GetReceivedPowerValue")]
        public double GetReceivedPowerValue()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetReceivedPowerValue();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // 0 is also the failure fallback, so a real zero reading and a logged exception
                // look the same to the client.
                return 0;
            }
        }

        /// <summary>
        /// Same double-with-zero-fallback contract as GetReceivedPowerValue.
        /// </summary>
        [HttpGet("GetCurrentLoadValue")]
        public double GetCurrentLoadValue()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetCurrentLoadValue();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// The engine's list of setting names is returned as a JSON array.
        /// </summary>
        [HttpGet("GetControllerSettings")]
        public List<string> GetControllerSettings()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetControllerSettings();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // An empty array on failure; clients should not read it as meaning no settings
                // exist.
                return new List<string>();
            }
        }

        /// <summary>
        /// SelectedControllerSetting is not in the route, so it binds from the query string; the
        /// string is forwarded without checks.
        /// </summary>
        [HttpPut("PutControllerSettings")]
        public void PutControllerSettings(string SelectedControllerSetting)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllerSettings(SelectedControllerSetting);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike PutStartExerciser, the channel list has no default value, so this action expects
        /// a body.
        /// </summary>
        [HttpPut("PuttStartCapture")]
        public void PuttStartCapture(List<MeasurementChannels> listOfMeasurementChannel)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PuttStartCapture(listOfMeasurementChannel);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The path bool is forwarded as-is to the engine.
        /// </summary>
        [HttpPut("PutIgnoreAttachDetachmessages/{IsIgnore}")]
        public void PutIgnoreAttachDetachmessages(bool IsIgnore)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutIgnoreAttachDetachmessages(IsIgnore);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The parameter is named IsIgnore here too, matching the route token; binding is by that
        /// name, so renaming one without the other breaks the path binding.
        /// </summary>
        [HttpPut("PutEnableOnlySSmessages/{IsIgnore}")]
        public void PutEnableOnlySSmessages(bool IsIgnore)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutEnableOnlySSmessages(IsIgnore);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the calibrator configuration object from the JSON body.
        /// </summary>
        [HttpPut("PutReferencePowerCalibratorConfiguration")]
        public void PutReferencePowerCalibratorConfiguration(ReferenceCalibratorConfig rfdata)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorConfiguration(rfdata);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Frequency data goes through its own endpoint and type, separate from the configuration
        /// above.
        /// </summary>
        [HttpPut("PutReferencePowerCalibratorFreqData")]
        public void PutReferencePowerCalibratorFreqData(ReferenceCalibratorFrequencyData rfdata)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorFreqData(rfdata);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Path bool forwarded to the engine.
        /// </summary>
        [HttpPut("PutReferenceProtocolConfig/{IsEnable}")]
        public void PutReferenceProtocolConfig(bool IsEnable)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferenceProtocolConfig(IsEnable);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// A void GET, used only for its effect on the engine; the client sees an empty 200 either
        /// way.
        /// </summary>
        [HttpGet("GetReferenceRPPTeraTermUpdate")]
        public void GetReferenceRPPTeraTermUpdate()
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetReferenceRPPTeraTermUpdate();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Both values are read explicitly from the query string, for example
        /// ?loadValue=2.5&amp;IsCRMode=true. Query values are parsed with the invariant culture, so
        /// the decimal separator must be a dot; 2,5 fails binding and gets a 400.
        /// </summary>
        [HttpPut("PutSetELoad")]
        public void PutSetELoad([FromQuery] double loadValue, [FromQuery] bool IsCRMode)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetELoad(loadValue, IsCRMode);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Although the route mentions a configuration file, the input is an RxCoilModel from the
        /// JSON body, not an upload.
        /// </summary>
        [HttpPut("PutLoadedConfigurationFile")]
        public void PutLoadedConfigurationFile(RxCoilModel rxCoil)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadedConfigurationFile(rxCoil);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The CustomBytes payload is passed through without any length or content check here.
        /// </summary>
        [HttpPut("PutWriteCustomBytes")]
        public void PutWriteCustomBytes(CustomBytes Rawbyte)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutWriteCustomBytes(Rawbyte);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// The route PutTriggerForMsg differs from the method name TriggerMsg, which is what log
        /// entries show. selectedTriggerSetting binds from the query string.
        /// </summary>
        [HttpPut("PutTriggerForMsg")]
        public void TriggerMsg(string selectedTriggerSetting)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.TriggerMsg(selectedTriggerSetting);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Empty list on failure, as with the other list getters.
        /// </summary>
        [HttpGet("GetTriggerMsg_MPP_TPR")]
        public List<string> GetTriggerMsg_MPP_TPR()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTriggerMsg_MPP_TPR();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns the choices that PutPPValues is expected to receive; an empty list on failure.
        /// </summary>
        [HttpGet("GetPPValues_MPP")]
        public List<string> GetPPValues_MPP()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPPValues_MPP();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// The chosen value arrives as a path segment and is forwarded as a string without parsing.
        /// </summary>
        [HttpPut("PutPPValues/{Selected_PP_Val}")]
        public void PutPPValues(string Selected_PP_Val)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPPValues(Selected_PP_Val);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Combines a route file name with an uploaded form file in a single multipart PUT.
        /// </summary>
        [HttpPut("PutLoadConfigurationFileData/{fName}")]
        public void PutLoadConfigurationFileData(string fName, IFormFile PacketConfigFile)
        {
            try
            {
                // Rejected names throw ArgumentException, which the catch below logs and turns
                // into a 500. Neither the engine call nor the save runs for a rejected name.
                if (!IsPlainFileName(fName))
                    throw new ArgumentException("Invalid file name: " + fName);
                // The engine is told the name before the file is written. If the save then throws,
                // the engine already holds the name while the catch reports 500.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadConfigurationFileData(fName);
                HelperMethods Hm = new HelperMethods();
                // The upload is passed to HelperMethods as the IFormFile object; fName is not
                // passed along, so where the file lands is decided inside SAVEJSONfileData.
                Hm.SAVEJSONfileData(PacketConfigFile);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // One of only two actions that turn a failure into a 500, so clients can detect a
                // failed upload from the status code.
                Response.StatusCode = StatusCodes.Status500InternalServerError;
            }
        }

        [HttpPut("PutValidatorJSONFileName/{fName}")]
        public void PutValidatorJSONFileName(string fName)
        {
            try
            {
                // Applies the same single-segment name rule as the upload action.
                if (!IsPlainFileName(fName))
                    throw new ArgumentException("Invalid file name: " + fName);
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutValidatorJSONFileName(fName);
            }
            catch (System.Exception ex)
            {
                // Unlike the upload action, a rejected name is only logged here; no status is set,
                // so the client still receives 200.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The selected test case name comes from the path and is forwarded unchanged.
        /// </summary>
        [HttpPut("PutSelectedControllerSettingsTestCase/{selectedTestCase}")]
        public void PutSelectedControllerSettingsTestCase(string selectedTestCase)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedControllerSettingsTestCase(selectedTestCase);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The stop request names the test case in the path, so the engine receives which case to
        /// stop.
        /// </summary>
        [HttpPut("PutStopCustomTestCaseExecution/{selectedTestCase}")]
        public void PutStopCustomTestCaseExecution(string selectedTestCase)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStopCustomTestCaseExecution(selectedTestCase);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Empty list on failure; the method keeps the Contoller spelling of the route.
        /// </summary>
        [HttpGet("GetContollerSettingsTestCase")]
        public List<string> GetContollerSettingsTestCase()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetContollerSettingsTestCase();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// Paired with GetDefaultPhaseSettings on the PhaseSettings type.
        /// </summary>
        [HttpPut("PutPhaseSetting")]
        public void PutPhaseSetting(PhaseSettings phaseSettingVal)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPhaseSetting(phaseSettingVal);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpGet("GetDefaultPhaseSettings")]
        public PhaseSettings GetDefaultPhaseSettings()
        {
            try
            {
                // Returns the engine's default phase settings; null on failure, sent as 204.
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPhaseSettings();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns an int. 0 is the failure fallback and cannot be told apart from a real zero.
        /// </summary>
        [HttpGet("GetFetchCoilQ")]
        public int GetFetchCoilQ()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetFetchCoilQ();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Same int-with-zero-fallback contract as GetFetchCoilQ.
        /// </summary>
        [HttpGet("GetFetchCoilRf")]
        public int GetFetchCoilRf()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetFetchCoilRf();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Sets the spec mode as a single path string; the _MPP variant below takes a whole
        /// QiSpecModeResponse from the body instead.
        /// </summary>
        [HttpPut("PutSelectedQiSpecMode/{SpecMode}")]
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode(SpecMode);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Body-based counterpart of the string spec-mode setter; the object goes to a separate
        /// engine method.
        /// </summary>
        [HttpPut("PutSelectedQiSpecMode_MPP")]
        public void PutSelectedQiSpecMode_MPP(QiSpecModeResponse response)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode_MPP(response);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the mode as a string, with an empty string on failure.
        /// </summary>
        [HttpGet("GetSelectedQiSpecMode")]
        public string GetSelectedQiSpecMode()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSelectedQiSpecMode();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the structured form; null on failure.
        /// </summary>
        [HttpGet("GetSelectedQiSpecMode_MPP")]
        public QiSpecModeResponse GetSelectedQiSpecMode_MPP()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSelectedQiSpecMode_MPP();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads through the engine's _MPP variant and falls back to an empty list.
        /// </summary>
        [HttpGet("GetJsonFileVersionInfo")]
        public List<string> GetJsonFileVersionInfo()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo_MPP();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// A bodiless PUT with no input; what it toggles is decided entirely in the engine.
        /// </summary>
        [HttpPut("PutControllErrorInvert")]
        public void PutControllErrorInvert()
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllErrorInvert();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Path bool forwarded unchanged.
        /// </summary>
        [HttpPut("PutAutoCoilDetection/{isAutoCoilDetectionEnabled}")]
        public void PutAutoCoilDetection(bool isAutoCoilDetectionEnabled)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutAutoCoilDetection(isAutoCoilDetectionEnabled);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The whole list goes to the engine in one call.
        /// </summary>
        [HttpPut("PutModifiedPacketSequence/{qiPacketInfo}")]
        public void PutModifiedPacketSequence(List<QiControllerInfoModel> qiPacketInfo)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutModifiedPacketSequence(qiPacketInfo);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The int is bound by the framework, so a non-numeric path segment is a binding error
        /// answered with 400, and this body never runs.
        /// </summary>
        [HttpPut("Put_CloakEntryReasonConfig/{cloakRsn}")]
        public void Put_CloakEntryReasonConfig(int cloakRsn)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakEntryReasonConfig(cloakRsn);

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The path value binds as a string and is converted here with Convert.ToInt32 under the
        /// current culture. For example, 7 becomes 7, while 7.5 throws FormatException and
        /// 3000000000 throws OverflowException; both are logged and the engine is not called.
        /// </summary>
        [HttpPut("Put_CloakExitTypeConfig/{exitType}")]
        public void Put_CloakExitTypeConfig(string exitType)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakExitTypeConfig(Convert.ToInt32(exitType));
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The message text from the path is forwarded unparsed.
        /// </summary>
        [HttpPut("Put_CloakIllegalPacketConfig/{msg}")]
        public void Put_CloakIllegalPacketConfig(string msg)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakIllegalPacketConfig(msg);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// cloakSupp is read from the path and must parse as a bool.
        /// </summary>
        [HttpPut("PutPRxCloakSupport/{cloakSupp}")]
        [HttpPut("PutPRxCloakSupport /{cloakSupp}")]
        public void PutPRxCloakSupport(bool cloakSupp)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPRxCloakSupport(cloakSupp);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the engine's status string; an empty string on failure.
        /// </summary>
        [HttpGet("Get_MPP_Supp_PowerStatus")]
        public string Get_MPP_Supp_PowerStatus()
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Get_MPP_Supp_PowerStatus();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return String.Empty;
            }

        }

        /// <summary>
        /// Path bool forwarded unchanged.
        /// </summary>
        [HttpPut("PutCustomMode/{IsCustomMode}")]
        public void PutCustomMode(bool IsCustomMode)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCustomMode(IsCustomMode);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// Path bool forwarded unchanged.
        /// </summary>
        [HttpPut("PutGainLinearization/{Isenabled}")]
        public void PutGainLinearization(bool Isenabled)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutGainLinearization(Isenabled);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The model is unpacked here rather than forwarded whole.
        /// </summary>
        [HttpPut("PutDeltaPLoss")]
        public void PutDeltaPLoss(DeltaPlossModel dpLossParam)
        {
            try
            {
                // CalibPointInd is converted to int for the engine method. A null dpLossParam
                // would throw on the dereference, and that would be logged like any other
                // exception.
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutDeltaPLoss(dpLossParam.IsEnabled, (int)dpLossParam.CalibPointInd);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The TPR_25W namespace is not imported, so the model type is fully qualified.
        /// </summary>
        [HttpPut("PutCalibpoints")]
        public void PutCalibpoints(QiDataResultsModel.UIModels.TPR_25W.CalibPointsConfigurationModel objCalib)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCalibpoints(objCalib);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        [HttpPut("PutControlPowerMode/{Isenabled}")]
        public void PutControlPowerMode(bool Isenabled)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Path bool forwarded unchanged.
        /// </summary>
        [HttpPut("PutCRXSwitching/{Isenabled}")]
        public void PutCRXSwitching(bool Isenabled)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCRXSwitching(Isenabled);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// One of only two actions that report failure through the status code.
        /// </summary>
        [HttpPut("PutFwByteApi")]
        public void PutFwByteApi(ExerFwAPIWrite apiRawData)
        {
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.WriteFwAPIRawData(apiRawData);
            }
            catch (Exception)
            {
                // The catch has no exception variable, so the exception's message is not logged.
                // Only apiRawData's ToString() result is formatted into the log line.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, string.Format("ERROR: Cannot read DAT ile {0}", apiRawData));
                // A 500 lets the client tell a failed raw write from a successful one, unlike most
                // void actions here.
                Response.StatusCode = StatusCodes.Status500InternalServerError;
            }

        }

        /// <summary>
        /// A PUT that returns the engine's bool as the response body.
        /// </summary>
        [HttpPut("PutSyncRecitifer")]
        public bool PutSyncRecitifer(SyncRectifierConfig syncRect)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSyncRecitifer(syncRect);

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                // false is both a possible engine answer and the failure fallback.
                return false;
            }
        }

        /// <summary>
        /// Same bool-returning contract as PutSyncRecitifer.
        /// </summary>
        [HttpPut("PutCRXSelectionConfig")]
        public bool PutCRXSelectionConfig(CrxSelectionConfig crxSelectionConfig)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCRXSelectionConfig(crxSelectionConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The parameter keeps the name crxSelectionConfig, but its type is AssertionMeasure_TPR,
        /// and it is sent to the engine's PutopenLoopConfig_TPR.
        /// </summary>
        [HttpPut("PutopenLoopConfig")]
        public bool PutopenLoopConfig(QiDataResultsModel.UIModels.AssertionMeasure_TPR crxSelectionConfig)
        {
            try
            {
                return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutopenLoopConfig_TPR(crxSelectionConfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Bypasses the engine model and sets a shared flag directly.
        /// </summary>
        [HttpPut("EnableUserDefinedAuthentication/{Isenabled}")]
        public void EnableUserDefinedAuthentication(bool Isenabled)
        {
            try
            {
                // Because this is a shared member rather than controller state, the setting
                // affects every later request, not only this caller's.
                LordeLix.QIHelper.AuthenticationEnabled = Isenabled;
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Engine, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Used by the two file-name actions to keep a client-supplied name to a single path
        /// segment.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            // Rejects null, empty and all-space names. It also rejects . and .. explicitly,
            // because they contain no invalid characters and Path.GetFileName returns them
            // unchanged, so the later checks would let them through.
            if (string.IsNullOrWhiteSpace(name) || name == "." || name == "..")
                return false;
            // The set from Path.GetInvalidFileNameChars depends on the operating system, so a name
            // accepted on one host can be rejected on another. A slash is in the set on both
            // Windows and Unix, so cfg/a.json is refused at this step.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            // Requires that GetFileName strip nothing, so any directory part makes the result
            // false. A plain name such as packets.json passes all three checks and returns true.
            return Path.GetFileName(name) == name;
        }
        #endregion
    }
}
