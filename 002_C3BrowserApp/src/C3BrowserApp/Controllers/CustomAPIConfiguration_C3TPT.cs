/*
 * Exposes the TPT-side endpoints under api/CustomAPIConfiguration_C3TPT. Most actions forward to
 * the same ControllerHelper.C3Engine._CustomAPIConfigurtionModel used by the C3TPR controller, but
 * start and stop go to its MPP variants. Some actions answer locally or filter first: the spec
 * mode is a literal, the three configuration puts run only when their path flag is true, and
 * packet information with empty data is dropped.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System.Collections.Generic;

namespace C3BrowserApp.Controllers
{
    [Microsoft.AspNetCore.Cors.EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class CustomAPIConfiguration_C3TPT : ControllerBase
    {    
        /// <summary>
        /// This is answered here from a literal instead of being forwarded, unlike the C3TPR action
        /// of the same name.
        /// </summary>
        [HttpGet("GetSelectedQiSpecMode")]
        public string GetSelectedQiSpecMode()
        {
            string defval = "V_2.0.1";
            // For CustomMode4 the same literal is assigned again, so the response is "V_2.0.1" in
            // every case.
            if (ElteNor.QIHelper.CustomVer == CustomModeVersion.CustomMode4) defval = "V_2.0.1";
            return defval;
        }
       
        [HttpPut("PutSelectedQiSpecMode/{SpecMode}")]
        public void PutSelectedQiSpecMode(string SpecMode)
        {
            // This is identical to the C3TPR action: Exerciser mode is set first, then the spec
            // mode is forwarded to the shared model.
            AppFrameWork.FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.Exerciser;
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutSelectedQiSpecMode(SpecMode);
        }
 
        [HttpGet("GetJsonFileVersionInfo")]
        public List<string> GetJsonFileVersionInfo()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetJsonFileVersionInfo();
        }
        [HttpGet("GetPRxDetailsModelInfo/{SpecMode}")]
        public PRxDetailsModel GetPRxDetailsModelInfo(string SpecMode)
        {
            // SpecMode comes from the path and selects which PRx details the model returns.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetPRxDetailsModelInfo(SpecMode);
        }
        [HttpPut("PutStartExerciser")]
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null)
        {
            // The route name matches C3TPR, but this forwards to PutStartExerciserMPP. The
            // controller segment of the URL decides which model method runs.
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutStartExerciserMPP(listOfMeasurementChannel);
        }
        [HttpGet("GetStopExerciser")]
        public string GetStopExerciser()
        {
            // This calls the MPP stop variant, paired with the MPP start above.
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetStopExerciserMPP();
        }

        [HttpGet("GetDefaultQiPacketsTPT")]
        public List<QiTptPacketInfoModel> GetDefaultQiPacketsTPT()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultQiPacketsTPT();
        }

        /// <summary>
        /// This method is for Putting the TPT Coil Configuration Values from UI
        /// </summary>
       [HttpPut("PutTPTCoilConfiguration/{isConfigreq}")]
        public void PutTPTCoilConfiguration(TptCoilConfiguration tptCoilConfig, bool isConfigreq)
        {
            // isConfigreq comes from the path. For PUT .../PutTPTCoilConfiguration/false the body
            // is bound but the model is never called, and the request still succeeds.
            if(isConfigreq)
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTCoilConfiguration(tptCoilConfig);
        }

        /// <summary>
        /// This method is for Putting the TPT Inventer Configuration Values from UI
        /// </summary>
        [HttpPut("PutInverterConfiguration/{isConfigreq}")]
        public void PutInverterConfiguration(InverterConfiguration invConfig, bool isConfigreq)
        {
            if (isConfigreq)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInverterConfiguration(invConfig);
        }

        /// <summary>
        /// This method is for Putting the TPT Pfo Offset Configuration Values from UI
        /// </summary>
        [HttpPut("PutPfoOffsetConfiguration/{isConfigreq}")]
        public void PutPfoOffsetConfiguration(PfoOffsetConfig pfooffset, bool isConfigreq)
        {
            // The same path-flag gate applies as for the coil and inverter configuration above.
            if (isConfigreq)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPfoOffsetConfiguration(pfooffset);
        }

        [HttpGet("GetDefaultTPTPhaseSettings")]
        public TPTPhaseSettings GetDefaultTPTPhaseSettings()
        {
            return ControllerHelper.C3Engine._CustomAPIConfigurtionModel.GetDefaultTPTPhaseSettings();
        }

        [HttpPut("PutTPTPhaseSettings")]
        public void PutTPTPhaseSettings(TPTPhaseSettings phaseSettingVal)
        {
            ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPhaseSetting(phaseSettingVal);
        }

        [HttpPut("PutTPTPacketInformation")]
        public void PutTPTPacketInformation(MPP_TPT_PacketInfoModel qiPacketInfo)
        {
            // A packet model with an empty data list is ignored. Otherwise its type and mode are
            // passed alongside the whole object.
            if (qiPacketInfo.data.Count > 0)
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTPTPacketInformation_MPP(qiPacketInfo, qiPacketInfo.type, qiPacketInfo.mode);
        }

        /// <summary>
        /// This method is for Putting the Firmware RAW Data from UI
        /// </summary>
        [HttpPut("PutFwByteApi")]
        public void PutFwByteApi(ExerFwAPIWrite apiRawData)
        {
            // Any failure while writing the raw firmware data is logged at error level and
            // rethrown, so the client sees the request fail.
            try
            {
                ControllerHelper.C3Engine._CustomAPIConfigurtionModel.WriteFwAPIRawData(apiRawData);
            }
            catch (System.Exception)
            {
                // The message interpolates apiRawData, so the logged text is whatever that
                // object's ToString produces.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    $"ERROR: Cannot read DAT ile {apiRawData}");
                // A bare throw keeps the original exception and stack trace for the framework's
                // error handling.
                throw;
            }

        }
    }
}
