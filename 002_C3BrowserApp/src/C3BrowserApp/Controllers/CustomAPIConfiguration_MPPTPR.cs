/*
 * Exposes an HTTP API through which a browser client reads and changes the exerciser
 * configuration: default packets, live readings, packet sequences, coil, load, modulator,
 * calibrator, cloak and test-case settings. Every action forwards to the single model reached
 * through ControllerHelper.C3Engine._CustomAPIConfigurtionModel. Because of that, the controller
 * keeps no state of its own, and whatever one request sets is held in that shared model for later
 * requests to read. Most actions pass their bound arguments straight through. A few check first:
 * two packet-count guards log an error instead of forwarding, one call runs only in
 * production-test mode, and a null result is replaced with an empty model. Exceptions from the
 * model propagate to the framework; only the raw firmware write logs one before rethrowing it.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;
using System.Windows.Forms;
using C3WebApp.Helpers;
using AppFrameWork;
using System.Security.Permissions;
using Microsoft.AspNetCore.Cors;
using C3BrowserApp.Helpers;
using QiDataResultsModel.UIModels;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// Attribute routing places every action under api/CustomAPIConfiguration_MPPTPR.
    /// [ApiController] binds complex parameters from the JSON body and simple ones from the route
    /// or query string, and answers invalid model state with a 400 before the action body runs. The
    /// CORS policy named MyPolicy applies to all actions.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController()]
    [EnableCors("MyPolicy")]
    public class CustomAPIConfiguration_MPPTPR : ControllerBase
    {
        
        [HttpGet("GetQiDefaultValues")]
        public void GetQiDefaultValues()
        {
            // The action returns nothing. The model's GetQiDefaultValues runs only for its effect,
            // and the client gets an empty success response.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetQiDefaultValues();
        }

        [HttpGet("GetDefaultQiPackets")]
        public Dictionary<string,List<QiPacketInfoModel>> GetDefaultQiPackets()
        {
            // The result maps a string key to the list of packet rows for that key, exactly as the
            // model's GetDefaultQiPackets_MPP builds it. The dictionary is serialized to JSON as
            // an object with one property per key.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPackets_MPP();
        }

        [HttpGet("GetDefaultPacketsMppTprModel")]
        public MppTprModel GetDefaultPacketsMppTprModel()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPacketsMppTprModel();
        }
        [HttpPut("PutRunTimePacket")]
        public void PutRunTimePacket(List<QiPacket> qi)
        {
            // The packet list comes from the request body and is handed to the model unchanged. No
            // check is made on its length or contents here.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacket(qi);
        }
        [HttpPut("PutStartExerciser")]
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            // The parameter defaults to null and that value is forwarded as is, so
            // PutStartExerciserMPP receives either the posted channel list or null.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciserMPP(listOfMeasurementChannel);
        }
        [HttpGet("GetStopExerciser")]
        public string GetStopExerciser()
        {
            // The stop call returns a string produced by the model, which the client receives as
            // the response body.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopExerciserMPP();
        }

        [HttpPut("PutInterruptConfiguration")]
        public void PutInterruptConfiguration(bool isEnable)
        {
            // isEnable has no route token, so it is bound from the query string, for example
            // ?isEnable=true.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInterruptConfiguration(isEnable);
        }

        [HttpPut("RunTimePacketConfiguration")]
        public void PutRunTimePacketConfiguration(QiControllerInfoModel qiPacketInfo)
        {
            // This action is reached at RunTimePacketConfiguration without the Put prefix, because
            // the route template and the method name differ.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacketConfiguration(qiPacketInfo);
        }
        [HttpGet("GetReadSignalstrength")]
        public SignalStrengthModel Getreadsignalstrength()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Getreadsignalstrength();
        }

        [HttpGet("GetStopReadingSignalstrength")]
        public bool GetStopReadingSignalstrength()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopReadingSignalstrength();
        }

        /// <summary>
        /// Freq is taken from the URL segment and the modulator settings from the body, so
        /// PutModulatorValues/128 with a JSON body passes the string "128" and the model together.
        /// GetModulatorValues reads back by the same string key.
        /// </summary>
        [HttpPut("PutModulatorValues/{Freq}")]
        public void PutModulatorValues(ModulatorModel modulator, string Freq)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutModulatorValues(modulator, Freq);
        }
        [HttpPut("PutTemperatureSelectionMode/{isEnabled}")]
        public void PutTemperatureSelectionMode(bool isEnabled)
        {
            // isEnabled is bound from the route segment, so the URL must end in true or false; any
            // other text fails binding with a 400.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTemperatureSelectionMode(isEnabled);
        }

        [HttpPut("PutLoadRamp")]
        public void PutLoadRamp(LoadRampModel loadRamp)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadRamp(loadRamp);
        }

        [HttpPut("PutSetLoadValues")]
        public void PutSetLoadValues(SetLoadValues setLoad)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetLoadValues(setLoad);
        }

        [HttpPut("PutAutoNegotiableLoadPower/{isEnabled}")]
        public void PutAutoNegotiableLoadPower(bool isEnabled)
        {
            // The model is called only when the host runs in ProductionTest mode. In any other
            // mode the request does nothing, logs nothing and still returns success, so the client
            // cannot tell that it was ignored.
            if(FWAppObj.FWHost.AppMode==AppModule.ProductionTest)
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.AutoNegotiableLoad(isEnabled);
        }

        [HttpGet("GetRetainedExerciserProps")]

        public ExerciserRetainValueModel GetRetainedExerciserProps()
        {
            // ReturnRetailedExerciserProps may return null, for example before any properties have
            // been kept.
            var temp = ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ReturnRetailedExerciserProps();
            // Returning a fresh default model instead of null makes ASP.NET Core send a JSON
            // object rather than a 204 No Content. The client therefore always receives a body
            // with default field values.
            if (temp != null)
                return temp;
            else
                return new ExerciserRetainValueModel();
        }

        [HttpPut("PutSetVoltageValues")]
        public void PutSetVoltageValues(RxCoilModel rxCoil)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetVoltageValues(rxCoil);
        }

        [HttpPut("PutRxCoil")]
        public void PutRxCoil(RxCoilModel rxCoil)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRxCoil(rxCoil);
        }

        [HttpPut("PutTxCoil")]
        public void PutTxCoil(TxCoilModel txCoil)
        {
            // TxCoil writes go through the model's MPP-specific method, while GetTxCoil reads
            // through the plain GetTxCoil.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTxCoilMPP(txCoil);
        }
        [HttpPut("PutPRECTOffSetRunTimePacketConfiguration")]
        public void PutPRECTOffset_RunTimePacketConfiguration(PrectOffset prectOffset)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPRECTOffSetRunTimePacketConfiguration(prectOffset);
        }
        [HttpGet("GetPRECTOffSetRunTimePacketConfiguration")]
        public PrectOffset GetPRECTOffset_RunTimePacketConfiguration()
        {
            // This returns the PRECT offset that the PUT counterpart stores, read back from the
            // shared model.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPRECTOffSetRunTimePacketConfiguration();
        }

        [HttpPut("PutPacketInformationMppTprModel")]
        public void PutPacketInformationMppTprModel(MppTprModel mppTprModel)
        {
            // The model is called only when freqModels holds at least two entries. With two
            // entries, such as one sequence per frequency named in the log text, it forwards. With
            // one or zero it writes an error to the debug log and the request still returns
            // success. A null freqModels throws before the check.
            if (mppTprModel.freqModels.Count > 1)

                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPRPacketInformation_MPP(mppTprModel);
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ERROR: 128kHz and 360kHz packet sequence was not received from UI");
        }
        [HttpPut("PutQiPacketInformation")]
        public void PutQiPacketInformation(MPPPacketInfoModel qiPacketInfo)
        {
            // This guard needs exactly two data entries: a count of 1 or 3 is logged as an error
            // and dropped. The accepted model is forwarded together with its own type field,
            // through an overload of the same model method that the MppTprModel action uses.
            if (qiPacketInfo.data.Count == 2)

                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPRPacketInformation_MPP(qiPacketInfo,qiPacketInfo.type);
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ERROR: 128kHz and 360kHz packet sequence was not received from UI");
        }

        [HttpPut("PutSelectedRowQiPacketInformation")]
        public void PutSelectedRowQiPacketInformation(QiControllerInfoModel qiPacketInfo)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformationMPP(qiPacketInfo);
        }

        [HttpPut("PutCurrentRowQiPacketInformation")]
        public void PutCurrentRowQiPacketInformation(QiPacketInfoModel qiPacketInfo)
        {
            // A single packet row from the body is passed to the MPP variant of the current-row
            // update.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCurrentRowQiPacketInformation_MPP(qiPacketInfo);
        }

        [HttpGet("GetLoadRampTemperatureReadings")]
        public LoadRampTemperatureReadingsModel GetLoadRampTemperatureReadings()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRampTemperatureReadings();
        }

        [HttpGet("GetRxCoilRectifiedReadings")]
        public RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetRxCoilRectifiedReadings();
        }

        [HttpGet("GetModulatorValues/{Freq}")]
        public ModulatorModel GetModulatorValues(string Freq)
        {
            // Freq comes from the route as a string, for example GetModulatorValues/360 passes
            // "360" to GetModulatorValues_MPP.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetModulatorValues_MPP(Freq);
        }

        [HttpGet("GetSetLoadValues")]
        public SetLoadValues GetSetLoadValues()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSetLoadValues();
        }

        [HttpGet("GetLoadRampStop")]
        public void GetLoadRampStop()
        {
            // Although mapped to GET, this action returns nothing and only triggers the model's
            // load-ramp stop.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRampStop();
        }

        [HttpGet("GetLoadRamp/{isFromResetExerciser}")]
        public LoadRampModel GetLoadRamp(Boolean isFromResetExerciser)
        {
            // The bool comes from the route, for example GetLoadRamp/true. It is forwarded so the
            // model can treat a read after an exerciser reset differently from a normal read.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRamp(isFromResetExerciser);
        }

        [HttpGet("GetTxCoil")]
        public TxCoilModel GetTxCoil()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTxCoil();
        }

        [HttpGet("GetRxCoilValues/{isPageRefreshed}")]
        public RxCoilModel GetRxCoilValues(Boolean isPageRefreshed)
        {
            // isPageRefreshed is taken from the route and passed straight through to
            // GetRxCoilValues.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetRxCoilValues(isPageRefreshed);
        }

        [HttpPut("SetDigitalPing")]
        public void SetDigitalPing(DigitalPingModel enable)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetDigitalPing(enable);
        }
        [HttpPut("ForceDetach")]
        public void ForceDetach()
        {
            // The action takes no input. The detach is entirely the model's work, and any
            // exception it raises reaches the client as an error response.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ForceDetach();
        }

        [HttpPut("SetRectfiedVoltage")]
        public void SetRectfiedVoltage(RxCoilRectifiedReadingsModel dVoltage)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetRectfiedVoltage(dVoltage);
        }

        [HttpGet("GetReceivedPowerValue")]
        public double GetReceivedPowerValue()
        {
            // The value is returned as a bare JSON number with no unit attached, so callers must
            // already know its scale.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetReceivedPowerValue();
        }

        [HttpGet("GetCurrentLoadValue")]
        public double GetCurrentLoadValue()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetCurrentLoadValue();
        }

        [HttpGet("GetControllerSettings")]
        public List<string> GetControllerSettings()
        {
            // The list of setting names returned here is the set from which PutControllerSettings
            // expects one value.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetControllerSettings();
        }

        [HttpPut("PutControllerSettings")]
        public void PutControllerSettings(string SelectedControllerSetting)
        {
            // SelectedControllerSetting is a simple type with no route token, so it is read from
            // the query string, not from the body.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllerSettings(SelectedControllerSetting);
        }

        [HttpPut("PuttStartCapture")]
        public void PuttStartCapture(List<MeasurementChannels> listOfMeasurementChannel)
        {
            // Capture start needs a channel list from the body; unlike PutStartExerciser, no null
            // default is declared.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PuttStartCapture(listOfMeasurementChannel);
        }

        [HttpPut("PutIgnoreAttachDetachmessages/{IsIgnore}")]
        public void PutIgnoreAttachDetachmessages(bool IsIgnore)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutIgnoreAttachDetachmessages(IsIgnore);
        }

        [HttpPut("PutEnableOnlySSmessages/{IsIgnore}")]
        public void PutEnableOnlySSmessages(bool IsIgnore)
        {
            // The parameter name is shared with the attach/detach action, but here the flag is
            // forwarded to PutEnableOnlySSmessages.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutEnableOnlySSmessages(IsIgnore);
        }

        [HttpPut("PutReferencePowerCalibratorConfiguration")]
        public void PutReferencePowerCalibratorConfiguration(ReferenceCalibratorConfig rfdata)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorConfiguration(rfdata);
        }
        [HttpPut("PutReferencePowerCalibratorFreqData")]
        public void PutReferencePowerCalibratorFreqData(ReferenceCalibratorFrequencyData rfdata)
        {
            // The frequency data for the reference calibrator is sent separately from its
            // configuration, through a second endpoint and a second model method.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorFreqData(rfdata);
        }
        [HttpPut("PutReferenceProtocolConfig/{IsEnable}")]
        public void PutReferenceProtocolConfig(bool IsEnable)
        {
            // IsEnable is taken from the route segment and forwarded to the model unchanged.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferenceProtocolConfig(IsEnable);
        }
        [HttpGet("GetReferenceRPPTeraTermUpdate")]
        public void GetReferenceRPPTeraTermUpdate()
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetReferenceRPPTeraTermUpdate();
        }

        [HttpPut("PutSetELoad")]
        public void PutSetELoad([FromQuery] double loadValue,[FromQuery] bool IsCRMode)
        {
            // Both values come from the query string, for example ?loadValue=2.5&IsCRMode=true,
            // which passes 2.5 and true to the model.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetELoad(loadValue, IsCRMode);
        }

        [HttpPut("PutLoadedConfigurationFile")]
        public void PutLoadedConfigurationFile(RxCoilModel rxCoil)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadedConfigurationFile(rxCoil);
        }

        [HttpPut("PutWriteCustomBytes")]
        public void PutWriteCustomBytes(CustomBytes Rawbyte)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutWriteCustomBytes(Rawbyte);
        }
        [HttpPut("PutTriggerForMsg")]
        public void TriggerMsg(string selectedTriggerSetting)
        {
            // The route name PutTriggerForMsg maps to a method named TriggerMsg. The setting
            // string is read from the query string.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.TriggerMsg(selectedTriggerSetting);
        }

        [HttpGet("GetTriggerMsg_MPP_TPR")]
        public List<string> GetTriggerMsg_MPP_TPR()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTriggerMsg_MPP_TPR();
        }

        [HttpGet("GetPPValues_MPP")]
        public List<string> GetPPValues_MPP()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPPValues_MPP();
        }

        [HttpPut("PutPPValues/{Selected_PP_Val}")]
        public void PutPPValues(string Selected_PP_Val)
        {
            // The chosen value is sent in the URL, so it must be one that can appear in a path
            // segment.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPPValues(Selected_PP_Val);
        }

        [HttpPut("PutLoadConfigurationFileData/{fName}")]
        public void PutLoadConfigurationFileData(string fName, IFormFile PacketConfigFile)
        {
            // The file name is handed to the model first, and the uploaded file is written
            // afterwards. If saving the file throws, the model has already recorded the name.
            C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadConfigurationFileData(fName);
            // A new helper is created for each call; the upload, bound from the form because of
            // its IFormFile type, is passed to it for saving.
            HelperMethods savefile = new HelperMethods();
            savefile.SAVEJSONfileData(PacketConfigFile);

        }

        [HttpPut("PutValidatorJSONFileName/{fName}")]
        public void PutValidatorJSONFileName(string fName)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutValidatorJSONFileName(fName);
        }

        [HttpPut("PutSelectedControllerSettingsTestCase/{selectedTestCase}")]
        public void PutSelectedControllerSettingsTestCase(string selectedTestCase)
        {
            // The test case chosen here is a name drawn from the list returned by
            // GetContollerSettingsTestCase.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedControllerSettingsTestCase(selectedTestCase);
        }
        [HttpPut("PutStopCustomTestCaseExecution/{selectedTestCase}")]
        public void PutStopCustomTestCaseExecution(string selectedTestCase)
        {
            // The stop request names the same test case, so the model can tell which running test
            // case to end.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStopCustomTestCaseExecution(selectedTestCase);
        }
      
        [HttpGet("GetContollerSettingsTestCase")]
        public List<string> GetContollerSettingsTestCase()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetContollerSettingsTestCase();
        }

        [HttpPut("PutPhaseSetting")]
        public void PutPhaseSetting(PhaseSettings phaseSettingVal)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPhaseSetting(phaseSettingVal);
        }

        [HttpGet("GetDefaultPhaseSettings")]
        public PhaseSettings GetDefaultPhaseSettings()
        {
            // This returns the phase settings the model treats as defaults, in the same shape that
            // PutPhaseSetting accepts.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPhaseSettings();
        }

        [HttpGet("GetFetchCoilQ")]
        public int GetFetchCoilQ()
        {
            // Returns an int from the model as a bare JSON number.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetFetchCoilQ();
        }
        [HttpGet("GetFetchCoilRf")]
        public int GetFetchCoilRf()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetFetchCoilRf();
        }


        [HttpPut("PutSelectedQiSpecMode/{SpecMode}")]
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            // SpecMode is held by the model and read back unchanged through GetSelectedQiSpecMode.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode(SpecMode);
        }
        [HttpGet("GetSelectedQiSpecMode")]
        public string GetSelectedQiSpecMode()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSelectedQiSpecMode();
        }

        [HttpGet("GetJsonFileVersionInfo")]
        public List<string> GetJsonFileVersionInfo()
        {
            // The version list comes from the MPP variant of the model's JSON version lookup.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo_MPP();
        }

        [HttpPut("PutControllErrorInvert")]
        public void PutControllErrorInvert()
        {
            // This takes no input, so each call asks the model for the same invert action.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllErrorInvert();
        }

        [HttpPut("PutAutoCoilDetection/{isAutoCoilDetectionEnabled}")]
        public void PutAutoCoilDetection(Boolean isAutoCoilDetectionEnabled)
        {
            // The bool is taken from the route, for example PutAutoCoilDetection/false.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutAutoCoilDetection(isAutoCoilDetectionEnabled);
        }
        [HttpPut("PutModifiedPacketSequence/{qiPacketInfo}")]
        public void PutModifiedPacketSequence(List<QiControllerInfoModel> qiPacketInfo)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutModifiedPacketSequence(qiPacketInfo);
        }
        [HttpPut("Put_CloakEntryReasonConfig/{cloakRsn}")]
        public void Put_CloakEntryReasonConfig(int cloakRsn)
        {
            // cloakRsn is bound as an int from the route, so a non-numeric segment fails binding
            // with a 400 before the model is called.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakEntryReasonConfig(cloakRsn);
        }

        [HttpPut("Put_CloakExitTypeConfig/{exitType}")]
        public void Put_CloakExitTypeConfig(string exitType)
        {
            // The exit type arrives as a string and is converted here: "3" becomes 3. A
            // non-numeric value throws FormatException and a value outside the int range throws
            // OverflowException; either one propagates as a server error, not a 400.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakExitTypeConfig(Convert.ToInt32(exitType));
        }
        [HttpPut("Put_CloakIllegalPacketConfig/{msg}")]
        public void Put_CloakIllegalPacketConfig(String msg)
        {
            // The message string from the route is passed to the model without parsing.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Put_CloakIllegalPacketConfig(msg);
        }

        /// <summary>
        /// The second route template contains a space before the slash; it is kept beside the
        /// plain path, so a client may call either.
        /// </summary>
        [HttpPut("PutPRxCloakSupport/{cloakSupp}")]
        [HttpPut("PutPRxCloakSupport /{cloakSupp}")]
        public void PutPRxCloakSupport(bool cloakSupp)
        {
            // Both route templates bind cloakSupp from the route segment as a bool, so a value
            // other than true or false is rejected with a 400.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPRxCloakSupport(cloakSupp);
        }

        [HttpGet("Get_MPP_Supp_PowerStatus")]
        public String Get_MPP_Supp_PowerStatus()
        {
            // Returns the status string from the model as the response body.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Get_MPP_Supp_PowerStatus();
        }

        [HttpPut("PutCustomMode/{IsCustomMode}")]
        public void PutCustomMode(Boolean IsCustomMode)
        {
            // The custom-mode flag is taken from the route and forwarded to the model unchanged.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCustomMode(IsCustomMode);
        }

        [HttpPut("PutFwByteApi")]
        public void PutFwByteApi(ExerFwAPIWrite apiRawData)
        {
            // Any exception from the raw firmware API write is caught, logged at Info level and
            // rethrown, so the HTTP call fails with an error status.
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.WriteFwAPIRawData(apiRawData);
            }
            catch (Exception)
            {
                // string.Format inserts apiRawData through its ToString.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("ERROR: Cannot read DAT ile {0}", apiRawData));
                throw;
            }
        }

    }
}
