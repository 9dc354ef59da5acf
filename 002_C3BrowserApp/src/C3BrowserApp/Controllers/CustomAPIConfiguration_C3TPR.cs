/*
 * Exposes the TPR-side engine operations as HTTP endpoints under api/CustomAPIConfiguration_C3TPR.
 * Almost every action is a one-line pass-through: ASP.NET Core binds the request into the
 * parameters, the action forwards them to ControllerHelper.C3Engine._CustomAPIConfigurtionModel,
 * and any return value is serialized as the response. The actions keep no state of their own, so
 * all state lives behind that shared engine object and is shared by every request and by the
 * sibling C3TPT controller. Two actions do more than forward: PutSelectedQiSpecMode also switches
 * the framework host into Exerciser mode, and PutLoadConfigurationFileData also hands the uploaded
 * file to HelperMethods.
 */
using AppFrameWork;
using C3BrowserApp.Helpers;
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;
using System.Collections.Generic;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// Cross-origin requests are admitted according to the CORS policy named "MyPolicy". Because of
    /// [ApiController], complex parameters bind from the JSON body and simple ones from the route
    /// or query string, and a request that fails model binding or validation gets a 400 before the
    /// action runs.
    /// </summary>
    [Microsoft.AspNetCore.Cors.EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class CustomAPIConfiguration_C3TPR : ControllerBase
    {
        /// <summary>
        /// This is a GET but returns nothing, so the client receives only a status code.
        /// </summary>
        [HttpGet("GetQiDefaultValues")]
        public void GetQiDefaultValues()
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetQiDefaultValues();
        }

        [HttpGet("GetDefaultQiPackets")]
        public List<QiPacketInfoModel> GetDefaultQiPackets()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPackets();
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("PutRunTimePacket")]
        public void PutRunTimePacket(List<QiPacket> qi)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacket(qi);
        }
        /// <summary>
        /// The list comes from the request body and is passed on unchanged, including when it is
        /// null.
        /// </summary>
        [HttpPut("PutStartExerciser")]
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciser(listOfMeasurementChannel);
        }
        /// <summary>
        /// The model's string result is returned to the caller as the response body.
        /// </summary>
        [HttpGet("GetStopExerciser")]
        public string GetStopExerciser()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopExerciser();
        }

        /// <summary>
        /// isEnable has no route token, so it binds from the query string, as in ?isEnable=true. If
        /// it is absent it keeps the default false.
        /// </summary>
        [HttpPut("PutInterruptConfiguration")]
        public void PutInterruptConfiguration(bool isEnable)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInterruptConfiguration(isEnable);
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("RunTimePacketConfiguration")]
        public void PutRunTimePacketConfiguration(QiControllerInfoModel qiPacketInfo)
        {
            // The route is RunTimePacketConfiguration, without the Put prefix of the method name,
            // so clients must call that path.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRunTimePacketConfiguration(qiPacketInfo);
        }

        /// <summary>
        /// This method is for fetching the Signal Strnegth Value
        /// </summary>
        [HttpGet("GetReadSignalstrength")]
        public SignalStrengthModel Getreadsignalstrength()
        {
            // The route text GetReadSignalstrength differs in casing from the method name. Routing
            // ignores case, but the letters must match.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Getreadsignalstrength();
        }

        /// <summary>
        /// This method is for fetching the Upadted Signal Strnegth Value to stop the infinity loop
        /// </summary>
        [HttpGet("GetStopReadingSignalstrength")]
        public bool GetStopReadingSignalstrength()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopReadingSignalstrength();
        }

        /// <summary>
        /// This method is used to Put Modulator Enable and Frequency
        /// </summary>
        [HttpPut("PutModulatorValues")]
        public void PutModulatorValues(ModulatorModel modulator)
        {
            // An empty string is passed as the second argument, the same value GetModulatorValues
            // passes below.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutModulatorValues(modulator, "");
        }

        /// <summary>
        /// The flag is part of the path, as in PUT .../PutTemperatureSelectionMode/true. A segment
        /// that is not a bool fails binding and returns 400.
        /// </summary>
        [HttpPut("PutTemperatureSelectionMode/{isEnabled}")]
        public void PutTemperatureSelectionMode(bool isEnabled)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTemperatureSelectionMode(isEnabled);
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("PutLoadRamp")]
        public void PutLoadRamp(LoadRampModel loadRamp)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadRamp(loadRamp);
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("PutSetLoadValues")]
        public void PutSetLoadValues(SetLoadValues setLoad)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetLoadValues(setLoad);
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("PutSetVoltageValues")]
        public void PutSetVoltageValues(RxCoilModel rxCoil)
        {
            // This takes the same RxCoilModel type as PutRxCoil and PutLoadedConfigurationFile,
            // but each of the three forwards to a different model method.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetVoltageValues(rxCoil);
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("PutRxCoil")]
        public void PutRxCoil(RxCoilModel rxCoil)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutRxCoil(rxCoil);
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("PutTxCoil")]
        public void PutTxCoil(TxCoilModel txCoil)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTxCoil(txCoil);
        }

        /// <summary>
        /// This and PutSelectedRowQiPacketInformation take a QiControllerInfoModel body.
        /// PutCurrentRowQiPacketInformation takes a QiPacketInfoModel instead.
        /// </summary>
        [HttpPut("PutQiPacketInformation")]
        public void PutQiPacketInformation(QiControllerInfoModel qiPacketInfo)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutQiPacketInformation(qiPacketInfo);
        }

        /// <summary>
        /// This method is for Putting the Values from UI
        /// </summary>
        [HttpPut("PutSelectedRowQiPacketInformation")]
        public void PutSelectedRowQiPacketInformation(QiControllerInfoModel qiPacketInfo)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedRowQiPacketInformation(qiPacketInfo);
        }

        [HttpPut("PutCurrentRowQiPacketInformation")]
        public void PutCurrentRowQiPacketInformation(QiPacketInfoModel qiPacketInfo)
        {
            // Only the single current-row packet model is sent here, not the controller-wide info
            // model.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCurrentRowQiPacketInformation(qiPacketInfo);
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

        [HttpGet("GetModulatorValues")]
        public ModulatorModel GetModulatorValues()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetModulatorValues("");
        }

        [HttpGet("GetSetLoadValues")]
        public SetLoadValues GetSetLoadValues()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetSetLoadValues();
        }

        /// <summary>
        /// This GET triggers the model call and returns no body.
        /// </summary>
        [HttpGet("GetLoadRampStop")]
        public void GetLoadRampStop()
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRampStop();
        }

        /// <summary>
        /// The flag comes from the path, as in GET .../GetLoadRamp/true.
        /// </summary>
        [HttpGet("GetLoadRamp/{isFromResetExerciser}")]
        public LoadRampModel GetLoadRamp(bool isFromResetExerciser)
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetLoadRamp(isFromResetExerciser);
        }

        [HttpGet("GetTxCoil")]
        public TxCoilModel GetTxCoil()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTxCoil();
        }

        /// <summary>
        /// isPageRefreshed comes from the path segment and is passed straight to the model.
        /// </summary>
        [HttpGet("GetRxCoilValues/{isPageRefreshed}")]
        public RxCoilModel GetRxCoilValues(bool isPageRefreshed)
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetRxCoilValues(isPageRefreshed);
        }


        /// <summary>
        /// The route drops the Put prefix. The parameter named enable is a DigitalPingModel read
        /// from the body.
        /// </summary>
        [HttpPut("SetDigitalPing")]
        public void SetDigitalPing(DigitalPingModel enable)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetDigitalPing(enable);
        }

        /// <summary>
        /// This needs no input, so the PUT can carry an empty body.
        /// </summary>
        [HttpPut("ForceDetach")]
        public void ForceDetach()
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.ForceDetach();
        }

        [HttpPut("SetRectfiedVoltage")]
        public void SetRectfiedVoltage(RxCoilRectifiedReadingsModel dVoltage)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.SetRectfiedVoltage(dVoltage);
        }

        /// <summary>
        /// The double is serialized as a bare JSON number.
        /// </summary>
        [HttpGet("GetReceivedPowerValue")]
        public double GetReceivedPowerValue()
        {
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
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetControllerSettings();
        }

        /// <summary>
        /// SelectedControllerSetting is a simple string with no route token, so it binds from the
        /// query string, as in ?SelectedControllerSetting=value.
        /// </summary>
        [HttpPut("PutControllerSettings")]
        public void PutControllerSettings(string SelectedControllerSetting)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllerSettings(SelectedControllerSetting);
        }

        /// <summary>
        /// The route is spelled PuttStartCapture with a double t, and clients must use that exact
        /// path.
        /// </summary>
        [HttpPut("PuttStartCapture")]
        public void PuttStartCapture(List<MeasurementChannels> listOfMeasurementChannel)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PuttStartCapture(listOfMeasurementChannel);
        }

        /// <summary>
        /// IsIgnore comes from the path, as in PUT .../PutIgnoreAttachDetachmessages/false.
        /// </summary>
        [HttpPut("PutIgnoreAttachDetachmessages/{IsIgnore}")]
        public void PutIgnoreAttachDetachmessages(bool IsIgnore)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutIgnoreAttachDetachmessages(IsIgnore);
        }

        /// <summary>
        /// The path value is bound to a parameter named IsIgnore and forwarded as is.
        /// </summary>
        [HttpPut("PutEnableOnlySSmessages/{IsIgnore}")]
        public void PutEnableOnlySSmessages(bool IsIgnore)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutEnableOnlySSmessages(IsIgnore);
        }

        /// <summary>
        /// This method is for Putting the Refernece Power Calibrator Configuration Values from UI
        /// </summary>
        [HttpPut("PutReferencePowerCalibratorConfiguration")]
        public void PutReferencePowerCalibratorConfiguration(ReferenceCalibratorConfig rfdata)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorConfiguration(rfdata);
        }
        /// <summary>
        /// This method is for Putting the Refernece Power Calibrator Frequency Offset Values from UI
        /// </summary>
        [HttpPut("PutReferencePowerCalibratorFreqData")]
        public void PutReferencePowerCalibratorFreqData(ReferenceCalibratorFrequencyData rfdata)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferencePowerCalibratorFreqData(rfdata);
        }

        /// <summary>
        /// A non-bool segment in place of {IsEnable} is rejected with 400 before the model is
        /// called.
        /// </summary>
        [HttpPut("PutReferenceProtocolConfig/{IsEnable}")]
        public void PutReferenceProtocolConfig(bool IsEnable)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutReferenceProtocolConfig(IsEnable);
        }

        /// <summary>
        /// This method is for Updating TeraTerm Reference Power Protocol
        /// </summary>
        [HttpGet("GetReferenceRPPTeraTermUpdate")]
        public void GetReferenceRPPTeraTermUpdate()
        {
            // This GET returns no body; the client only sees whether the model call completed.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetReferenceRPPTeraTermUpdate();
        }

        /// <summary>
        /// Both values are read explicitly from the query string, as in PUT
        /// .../PutSetELoad?loadValue=2.5&amp;IsCRMode=true. The model receives 2.5 and true.
        /// </summary>
        [HttpPut("PutSetELoad")]
        public void PutSetELoad([FromQuery] double loadValue, [FromQuery] bool IsCRMode)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSetELoad(loadValue, IsCRMode);
        }


        /// <summary>
        /// The body is bound as an RxCoilModel, the same shape used by PutRxCoil.
        /// </summary>
        [HttpPut("PutLoadedConfigurationFile")]
        public void PutLoadedConfigurationFile(RxCoilModel rxCoil)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadedConfigurationFile(rxCoil);
        }

        /// <summary>
        /// The CustomBytes object is bound from the JSON body and forwarded without inspection.
        /// </summary>
        [HttpPut("PutWriteCustomBytes")]
        public void PutWriteCustomBytes(CustomBytes Rawbyte)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutWriteCustomBytes(Rawbyte);
        }
        /// <summary>
        /// This method is for Putting the Values from UI for Trigger Message
        /// </summary>
        [HttpPut("PutTriggerForMsg")]
        public void TriggerMsg(string selectedTriggerSetting)
        {
            // This is served at PutTriggerForMsg, not at the method name. selectedTriggerSetting
            // binds from the query string.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.TriggerMsg(selectedTriggerSetting);
        }

        [HttpGet("GetTriggerMsg")]
        public List<string> GetTriggerMsg()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetTriggerMsg();
        }

        [HttpGet("GetPPValues")]
        public List<string> GetPPValues()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPPValues();
        }

        /// <summary>
        /// The selected value is taken from the last path segment.
        /// </summary>
        [HttpPut("PutPPValues/{Selected_PP_Val}")]
        public void PutPPValues(string Selected_PP_Val)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPPValues(Selected_PP_Val);          
        }

        [HttpPut("PutLoadConfigurationFileData/{fName}")]
        public void PutLoadConfigurationFileData(string fName,IFormFile PacketConfigFile)
        {
            // The model receives only the file name from the path. The uploaded file is bound from
            // the form and is handled separately in the next two steps.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadConfigurationFileData(fName);
            HelperMethods hmethd= new HelperMethods();
            // The upload goes to HelperMethods after the model call, so if that call throws the
            // file is never passed on.
            hmethd.SAVEJSONfileData(PacketConfigFile);
        }

        [HttpPut("PutValidatorJSONFileName/{fName}")]
        public void PutValidatorJSONFileName(string fName)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutValidatorJSONFileName(fName);
        }

        [HttpPut("PutSelectedControllerSettingsTestCase/{selectedTestCase}")]
        public void PutSelectedControllerSettingsTestCase(string selectedTestCase)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedControllerSettingsTestCase(selectedTestCase);
        }

        [HttpPut("PutStopCustomTestCaseExecution/{selectedTestCase}")]
        public void PutStopCustomTestCaseExecution(string selectedTestCase)
        {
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
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultPhaseSettings();
        }

        [HttpGet("GetFetchCoilQ")]
        public int GetFetchCoilQ()
        {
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
            // The host mode is set before forwarding, so it is already Exerciser when the model
            // runs, and it stays set even if the model call throws.
            AppFrameWork.FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.Exerciser;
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
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo();
        }

        [HttpPut("PutControllErrorInvert")]
        public void PutControllErrorInvert()
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutControllErrorInvert();
        }

        [HttpPut("PutAutoCoilDetection/{isAutoCoilDetectionEnabled}")]
        public void PutAutoCoilDetection(bool isAutoCoilDetectionEnabled)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutAutoCoilDetection(isAutoCoilDetectionEnabled);
        }

       
        [HttpPut("PutCustomMode/{IsCustomMode}")]
        public void PutCustomMode(bool IsCustomMode)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCustomMode(IsCustomMode);
        }

        /// <summary>
        /// The field is initialized from the shared ControllerHelper.PropertyBag each time a
        /// controller instance is created.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
    }
}
