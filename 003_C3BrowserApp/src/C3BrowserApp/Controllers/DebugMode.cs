/*
 * Exposes the admin and debug HTTP endpoints under api/DebugMode. One group replays stored
 * capture, eye-diagram or synthetic data from a path the client sends, running it through offline
 * processing objects. Another group writes client values into static fields on helper classes, and
 * a third passes configuration models on to the engine's _CustomAPIConfigurtionModel. Because
 * these are static, process-wide fields, a value set by one request stays in effect for every
 * later request until it is changed. Many handlers first check FWAppObj.FWHost.AppMode, and most
 * catch their own exceptions and log only the message.
 */
using AppFrameWork;

using C3WebApp;
using static C3WebApp.Helpers.ControllerHelper;
using C3BrowserApp.Models;
using PelvoTec;
using TelroTra;
using LordeLix;
using ElteNor;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using QiDataModel;
using QiDataModelTPR;
using WelvoTra;
using QiDataResultsModel;
using QiDataResultsModel.UIModels;
using System;
using System.IO;
using System.Reflection;
using static System.Collections.Specialized.BitVector32;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// CORS policy "MyPolicy" applies to every action here. The [controller] token takes the class
    /// name, so the base route is api/DebugMode. [ApiController] infers body binding for complex
    /// parameters, including the dynamic ones, and answers model-state errors with 400 before an
    /// action body runs.
    /// </summary>
    [EnableCors("MyPolicy")]
    [ApiController]
    [Route("api/[controller]")]
    public class DebugMode : ControllerBase
    {
        /// <summary>
        /// Routed as PutLoadCaptureFileAdminMode, although the method is named PutUserData. It
        /// replays a capture file through TestValidationOffline while the host is flagged as
        /// offline, and the call blocks until OfflineExecutionEngine returns.
        /// </summary>
        [HttpPut("PutLoadCaptureFileAdminMode")]
        public void PutUserData(Models.DebugModeModel portStatus)
        {
            try
            {
                // The offline flag is raised before the engine is created, so it is already set
                // for the whole run.
                FWAppObj.FWHost.IsOfflineMode = true;
                // OfflineValidationStatus is a shared static string, and the eye and data handlers
                // below overwrite it with their own progress text.
                CommonHelper.OfflineValidationStatus = "Loaded Capture Path";
                TestValidationOffline OffSoftware_Exec_ObjStatus = new QiDataModel.TestValidationOffline();
                // capturefilePath chooses the input, and clearOldReport is passed through
                // unchanged to control whether earlier report output is dropped.
                OffSoftware_Exec_ObjStatus.OfflineExecutionEngine(portStatus.capturefilePath, portStatus.clearOldReport);
                FWAppObj.FWHost.IsOfflineMode = false;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
            finally
            {
                // Because this is in a finally block, the flag is also cleared when
                // OfflineExecutionEngine throws, so a failed replay does not leave the host stuck
                // in offline mode.
                FWAppObj.FWHost.IsOfflineMode = false;
            }
        }

        /// <summary>
        /// The path's meaning depends on AppMode. C3_TPR needs an existing file, MPP_TPT needs an
        /// existing directory, and MPP_TPR reads the path with no existence check. In any other
        /// mode, or when the path is absent, only the status "Loaded Capture Path" is set and
        /// nothing is processed.
        /// </summary>
        [HttpPut("PutLoadEyeCaptureFileAdminMode")]
        public void PutLoadEyeCaptureFileAdminMode(Models.DebugModeModel portStatus)
        {
            try
            {
                CommonHelper.OfflineValidationStatus = "Loaded Capture Path";
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                {
                    QiDataModelTPR.EyeDataCheck OffSoftware_Exec_ObjStatus = new QiDataModelTPR.EyeDataCheck();
                    if (System.IO.File.Exists(portStatus.eyeDiagramPath))
                    {
                        // The "Completed" text is only written if decoding returns normally. If it
                        // throws, the status stays at "Processing Eye Data" and the catch below
                        // just logs the error.
                        CommonHelper.OfflineValidationStatus = "Processing Eye Data";
                        OffSoftware_Exec_ObjStatus.DecodeEyeData(portStatus.eyeDiagramPath);
                        CommonHelper.OfflineValidationStatus = "Completed Processing Eye Data";

                    }
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {

                    WelvoTra.EyeDataCheck OffSoftware_Exec_ObjStatus = new WelvoTra.EyeDataCheck();
                    // The MPP_TPT reader takes a folder, so this branch checks Directory.Exists
                    // rather than File.Exists.
                    if (System.IO.Directory.Exists(portStatus.eyeDiagramPath))
                    {
                        CommonHelper.OfflineValidationStatus = "Processing Eye Data";
                        // The first two arguments are null and an empty string, so the folder in
                        // the third argument is the only input the reader receives.
                        OffSoftware_Exec_ObjStatus.ReadMPPTPTEyedata(null, "", portStatus.eyeDiagramPath);
                        CommonHelper.OfflineValidationStatus = "Completed Processing Eye Data";

                    }

                }
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    // This branch has no File.Exists guard. A missing or unreadable workbook
                    // therefore surfaces as an exception in FrequencyModulationDepthFromExcel,
                    // which is caught and logged, and the status stays at "Processing Data".
                    CommonHelper.OfflineValidationStatus = "Processing Data";
                    QiDataModelTPR.QISignalLane QIIDTWithFreqModFormExcel = new QiDataModelTPR.QISignalLane();
                    QIIDTWithFreqModFormExcel.FrequencyModulationDepthFromExcel(portStatus.eyeDiagramPath);
                    CommonHelper.OfflineValidationStatus = "Completed Processing Data";
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        /// <summary>
        /// Loads synthetic data from a folder according to the testType the client names. A null
        /// body, a missing folder, or a test type other than Constellation or EyeDiagram does
        /// nothing and is not reported back. This handler does not touch OfflineValidationStatus.
        /// </summary>
        [HttpPut("PutSyntheticFileAdminMode")]
        public void PutSyntheticFileAdminMode(Models.DebugModeModel portStatus)
        {
            try
            {
                if (portStatus != null)
                {
                    WelvoTra.EyeDataCheck OffSoftware_Exec_ObjStatus = new WelvoTra.EyeDataCheck();
                    // Converts the client's testType text to an AppFrameWork.TestType through the
                    // helper, and both branches below compare against this value.
                    AppFrameWork.TestType testType = AppFrameWork.EnumHelper.GetEnumBasedOnAttribute<AppFrameWork.TestType>(portStatus.testType);
                    if (System.IO.Directory.Exists(portStatus.syntheticPathUrl))
                    {
                        if (testType == AppFrameWork.TestType.Constellation)
                        {
                            // Directory.GetFiles without a SearchOption looks only at the top
                            // level. For example, a folder holding 4 CSV files plus a subfolder
                            // with more still counts as 4, while 3 or 5 top-level CSV files skip
                            // generation without any message.
                            string[] files = Directory.GetFiles(portStatus.syntheticPathUrl, "*.csv");
                            if (files.Length == 4)
                                OffSoftware_Exec_ObjStatus.ConstellationGenerator.ReadMPPTPTEyedata(portStatus.syntheticPathUrl);
                        }
                        else if (testType == AppFrameWork.TestType.EyeDiagram)
                        {
                            // Uses the same reader and argument shape as the MPP_TPT branch of
                            // PutLoadEyeCaptureFileAdminMode.
                            OffSoftware_Exec_ObjStatus.ReadMPPTPTEyedata(null, "", portStatus.syntheticPathUrl);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }


        /// <summary>
        /// Copies the three dithering fields from the model into static fields on ElteNor.QIHelper.
        /// If an assignment throws, the fields already written keep their new values.
        /// </summary>
        [HttpPut("EnableDitheringData")]
        public void EnableDitheringData(Models.DebugModeModel ditherConfiguration)
        {
            try
            {
                // ElteNor.QIHelper and LordeLix.QIHelper are separate classes, so each flag in
                // this controller is qualified with the one that holds it.
                ElteNor.QIHelper.enableDither = ditherConfiguration.addDithering;
                ElteNor.QIHelper.pattern_128kHz = ditherConfiguration.pattern_128kHz;
                ElteNor.QIHelper.pattern_360kHz = ditherConfiguration.pattern_360kHz;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Writes the log text sent by the browser UI to a file, delegating to LogUIlogsInternal,
        /// which does its own exception handling.
        /// </summary>
        [HttpPut("PutLogUIDataLogs")]
        public void PutLogUIDataLogs(dynamic UIlogData)
        {
            try
            {
                LogUIlogsInternal(UIlogData);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        /// <summary>
        /// [NonAction] keeps this public method from being routed as an endpoint. The file name is
        /// the application data folder joined directly with the LogFiles part, then "UI_Log_", the
        /// current time formatted as ddMMyy_HHmmss, and ".log". FileMode.Create overwrites an
        /// existing file of that name, so two calls in the same second leave only the second text.
        /// FileStream does not create folders, so a missing LogFiles folder throws here and is
        /// logged.
        /// </summary>
        [NonAction]
        public void LogUIlogsInternal(dynamic UIlogData)
        {
            try
            {
                StreamWriter streamWriter = null;
                string sFile = FWAppObj.FWHost.AppDataFolder + @"LogFiles\\" + "UI_Log_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".log";
                using (streamWriter = new StreamWriter(new System.IO.FileStream(sFile, System.IO.FileMode.Create, System.IO.FileAccess.Write)))
                {
                    // logData is resolved at run time, and the WriteLine overload is chosen from
                    // its run-time type.
                    streamWriter.WriteLine(UIlogData.logData);
                };
            }
            catch (Exception e)
            {
                // Unlike the other handlers, this logs the whole exception, including its stack
                // trace, instead of only the message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, $"{MethodBase.GetCurrentMethod().Name}{e}");
            }
        }

        [HttpPut("EnableRMSData")]
        public void EnableRMSData(dynamic Enabled)
        {
            try
            {
                // The body member is named TPRAssertionDebug, not after the RMS flag it sets. A
                // missing member, or a value that cannot convert to the flag's type, throws at run
                // time and is logged.
                LordeLix.QIHelper.IsEnableRMSLog = Enabled.TPRAssertionDebug;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }

        [HttpPut("EnableKest")]
        public void EnableKestTableGeneration(dynamic Enabled)
        {
            try
            {
                // The route is EnableKest and the body member is enableKest. The value goes to the
                // static ModuleHelperTPT.isKestTableGen.
                ModuleHelperTPT.isKestTableGen = Enabled.enableKest;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutEnableConfigControl")]
        public void PutEnableConfigControl(dynamic Enabled)
        {
            try
            {
                // GetEnableConfigControl reads this same field, so the UI can read back what it
                // set here.
                ElteNor.QIHelper.TPTExerciserCtrlCfg = Enabled.enableConfigControl;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutEnable50WConfigControl")]
        public void PutEnable50WConfigControl(dynamic Enabled)
        {
            try
            {

                // This flag is separate from TPTExerciserCtrlCfg, and GetEnableConfigControl does
                // not report it.
                ElteNor.QIHelper.TPT50WConfigControl = Enabled.enable50WConfigControl;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }


        [HttpGet("GetEnableConfigControl")]
        public bool GetEnableConfigControl()
        {
            try
            {
                return ElteNor.QIHelper.TPTExerciserCtrlCfg;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
                // A failed read returns false, which the caller cannot tell apart from the flag
                // being off.
                return false;
            }
        }

        /// <summary>
        /// The outer catch only sees failures outside AmbConfigureTemperature, because that method
        /// catches its own exceptions.
        /// </summary>
        [HttpPut("PutConfigureTemperature")]
        public void PutConfigureTemperature(dynamic temperatureConfig)
        {
            try
            {
                AmbConfigureTemperature(temperatureConfig);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard,
                    MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Validates the delay before turning temperature reads on. For example,
        /// {"temperatureConfig": 500} stores 500 ms, enables reading and logs "UI Config Stored -
        /// Delay: 500ms". A value of 0 or -20 disables reading and keeps the old delay. A null body
        /// also disables reading.
        /// </summary>
        private void AmbConfigureTemperature(dynamic temperatureConfig)
        {
            try
            {
                if (temperatureConfig != null)
                {
                    // The delay comes from a member named temperatureConfig inside the body. A
                    // missing member or a non-integer throws here, the catch at the end logs it,
                    // and TempReadEnable keeps its previous value.
                    int delay = temperatureConfig.temperatureConfig;
                    if (delay <= 0)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, $"Invalid delay value.");
                        TemperatureConfig.Instance.TempReadEnable = false;
                        return;
                    }
                    // The delay is written before the enable flag, so by the time TempReadEnable
                    // is true the new delay is already stored.
                    TemperatureConfig.Instance.DelayInMilliseconds = delay;
                    TemperatureConfig.Instance.TempReadEnable = true;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, $"UI Config Stored - Delay: {delay}ms");
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, $"Delay property is missing or null.");
                    TemperatureConfig.Instance.TempReadEnable = false;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, $"Error in configTemperature: {e.Message}");
            }
        }
        /// <summary>
        /// This is the only setter here that reports success or failure: 200 with true once the
        /// flag is set, or 400 with false if the body cannot be read as a bool.
        /// </summary>
        [HttpPut("PutFullChartDataMode")]
        public ActionResult PutFullChartDataMode(dynamic Enabled)
        {
            try
            {
                bool _IsFullBufferImplementation = Enabled.enableFullData;
                PlotHelper.IsFullBufferImplementation = _IsFullBufferImplementation;
                return Ok(true);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard,
                    MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
                return BadRequest(false);
            }
        }
        /// <summary>
        /// The flag comes from the URL segment rather than the body. A segment that is not a
        /// boolean is a model-state error, and [ApiController] returns 400 before this body runs.
        /// </summary>
        [HttpPut("PutEnableMpTptCsv/{value}")]
        public void PutEnableMpTptCsv(Boolean value)
        {
            try
            {
                FWAppObj.FWHost.WriteDMACSV = value;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutGainLinerization")]
        public void PutGainLinerization(QiDataResultsModel.UIModels.GainConfig gainEpsilonConfig)
        {
            try
            {

                // This and the similar handlers below pass their bound model unchanged to the
                // engine's _CustomAPIConfigurtionModel, so any validation or effect happens there.
                // An exception from the engine is logged and the client still gets a success
                // response.
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutGainLinerization(gainEpsilonConfig);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutMSSsuccess")]
        public void PutMSSsuccess(dynamic Enabled)
        {
            try
            {
                // The static field is set first, and that same field is then passed to the engine.
                // Both therefore hold the converted value, and a conversion failure stops the
                // handler before the engine is called.
                ElteNor.QIHelper.MSSsuccess = Enabled.MSSsuccess;
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutMSSsuccess(ElteNor.QIHelper.MSSsuccess);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutPowermodeMinMax")]
        public void PutPowerModeType(PowerModeType modeTypeConfig)
        {
            try
            {

                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPowerModeType(modeTypeConfig);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutMaxCtxIndex")]
        public void PutMaxCtxIndex(QiDataResultsModel.UIModels.CtxIndex ctxIndexConfig)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutMaxCtxIndex(ctxIndexConfig);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutVinverterIncDec")]
        public void PutVinverterConfig(VinverterValue vInverterConfig)
        {
            try
            {

                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutVinverterConfig(vInverterConfig);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);

            }
        }
        [HttpPut("PutQandFcsv")]
        public void PutQandFcsv(dynamic enabled)
        {
            try
            {
                // The bool comes from body member enableQandFcsv and is stored in
                // ElteNor.QIHelper.isQandFcsv.
                ElteNor.QIHelper.isQandFcsv = enabled.enableQandFcsv;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }

        [HttpPut("PutOCPmaximumLimit")]
        public void PutOCPmaximumLimit(OCPMaximumlimit vInverterConfig)
        {
            try
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutOCPmaximumLimit(vInverterConfig);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);

            }
        }



        [HttpPut("PutLoadpowerConfig")]
        public void PutLoadpowerConfiguration(LoadPowerConfig powerConfig)
        {
            try
            {

                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutLoadpowerConfiguration(powerConfig);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);

            }
        }
        [HttpPut("PutPowerFlow")]
        public void PutPowerFlow(PowerFlow enableDisable)
        {
            try
            {

                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPowerFlow(enableDisable);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);

            }
        }

        /// <summary>
        /// The same isMPLAShow value goes to a different helper depending on the mode: ElteNor for
        /// C3_TPT and LordeLix for C3_TPR. Any other mode is ignored.
        /// </summary>
        [HttpPut("PutIsMPLAEnabled")]
        public void PutIsMPLAEnabled(MPLA2APIEnabled isMPLAEnabled)
        {
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
                {
                    ElteNor.QIHelper.IsMPLA2OutputCSVEnabled_TPT = isMPLAEnabled.isMPLAShow;
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                {
                    LordeLix.QIHelper.IsMPLA2OutputCSVEnabled_TPR = isMPLAEnabled.isMPLAShow;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }

        [HttpPut("PutEnableVCTXDataOnComplianceTest")]
        public void PutEnableVCTXDataOnComplianceTest(dynamic enabled)
        {
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
                {
                    // Only applied in C3_TPT mode. In any other mode the request is accepted and
                    // nothing changes.
                    ElteNor.QIHelper.enableVCTXDataOnComplianceTest = enabled.enableVCTXDataOnComplianceTest;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        /// <summary>
        /// There is no try/catch here, so a body without a usable enableToDecodeDMA3Data member
        /// makes the exception propagate to the ASP.NET Core pipeline instead of being logged. The
        /// target is a static field on AppController.
        /// </summary>
        [HttpPut("PutEnableToDecodeDMA3Data")]
        public void PutEnableToDecodeDMA3Data(dynamic enabled)

        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                AppController.enableToDecodeDMA3Data = enabled.enableToDecodeDMA3Data;
            }
        }



        [HttpPut("PutInverterVoltageChange")]
        public void PutInverterVoltageChange(InverterVoltageConfig inverterVolt)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                // Only the voltage and hold time are passed, as two separate arguments, and only
                // in C3_TPT mode. This handler also has no exception handling.
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInverterVoltageChange(inverterVolt.inverterVoltage, inverterVolt.holdTime);
            }
        }

        [HttpPut("PutPowerThrottleTimeoutTimer")]
        public void PutPowerThrottleTimeoutTimer(PowerModeType timerValue)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                // PowerModeType is reused as the body type here, and only its timerValue is read.
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPowerThrottleTimeoutTimer(timerValue.timerValue);
            }
        }

        [HttpPut("PutPowerControl")]
        public void PutPowerControl(dynamic powerControl)
        {
            try
            {


                if (powerControl != null)
                {

                    // Converting the dynamic member to int throws when the value is missing or not
                    // an integer, and that is caught and logged below.
                    int _powerControl = powerControl.powerControl;
                    C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.UserDef_PowerControl(_powerControl);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutLoopControlEnabled")]
        public void PutLoopControlEnabled(dynamic enabled)
        {
            try
            {
                // EnableLoopControl is converted to bool before the engine call, so a bad value
                // never reaches the engine.
                bool _IsLoopControlEnabled = enabled.EnableLoopControl;
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.Enable_Disable_LoopControl(_IsLoopControlEnabled);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }

        [HttpPut("PutVrectMeasurementIsEnabled")]
        public void PutVrectMeasurementIsEnabled(dynamic IsVrectMeasurementEnabled)
        {
            try
            {
                // The body member and the LordeLix.QIHelper field share the name
                // IsVrectMeasurementEnabled.
                LordeLix.QIHelper.IsVrectMeasurementEnabled = IsVrectMeasurementEnabled.IsVrectMeasurementEnabled;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("SkipThermalTestcase")]
        public void SkipThermalTestcase(dynamic Enabled)
        {
            try
            {
                // The skipThermalTestcase value is stored in LordeLix.QIHelper.skipExecution.
                LordeLix.QIHelper.skipExecution = Enabled.skipThermalTestcase;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }
        [HttpPut("PutEnableCSVLogging")]
        public void PutEnableCSVLogging(dynamic Enabled)
        {
            try
            {
                // Sets ElteNor.QIHelper.isFsmeasurementLogging from body member
                // enableFsmeasurementCSVLogging.
                ElteNor.QIHelper.isFsmeasurementLogging = Enabled.enableFsmeasurementCSVLogging;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// This and the next four 50W configuration handlers act only in C3_TPT mode and have no
        /// try/catch, so engine exceptions reach the pipeline.
        /// </summary>
        [HttpPut("PutPPSVoltageConfiguration")]
        public void PutPPSVoltageConfiguration(QiDataResultsModel.UIModels.PPSVoltageConfig model)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutppsVoltage50W(model);
            }
        }

        [HttpPut("PutFrequencyAndModeConfiguration")]
        public void PutFrequencyAndModeConfiguration(QiDataResultsModel.UIModels.FreqModeConfig model)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutFreqModeConfig50W(model);
            }
        }

        [HttpPut("PutPhaseShiftConfiguration")]
        public void PutPhaseShiftConfiguration(QiDataResultsModel.UIModels.PhaseShiftConfig model)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutPhaseShiftConfig50W(model);
            }
        }

        [HttpPut("PutTuningConfiguration")]
        public void PutTuningConfiguration(QiDataResultsModel.UIModels.TuningConfig model)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutTuningConfig50W(model);
            }
        }

        [HttpPut("PutDigitalPingEnableDisable")]
        public void PutDigitalPingEnableDisable(QiDataResultsModel.UIModels.PingEnableDisable model)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutDigitalPingEnableDisable50W(model);
            }
        }

        [HttpPut("PutCloakPingLevel")]
        public void PutCloakPingLevel(QiDataResultsModel.UIModels.CloakPingLevelRequest cloakPingVoltIn_mV)
        {
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
                {
                    // The voltage is an int in millivolts, read from cloakPingVoltage and passed
                    // on unchanged.
                    int _cloakPingVoltIn_mV = cloakPingVoltIn_mV.cloakPingVoltage;
                    C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutCloakPingLevel(_cloakPingVoltIn_mV);
                }
            }
            catch (Exception e)
            {
                // These two millivolt handlers log at DEBUG level through the overload that takes
                // the exception object, not only its message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(null), e);
            }
        }

        [HttpPut("PutInverterMaxVoltage")]
        public void PutInverterMaxVoltage(QiDataResultsModel.UIModels.InverterMaxVoltageRequest invMaxVoltIn_mV)
        {
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
                {
                    // Same pattern as the cloak ping handler, using inverterMaxVoltage in
                    // millivolts, in C3_TPT mode only.
                    int _invMaxVoltIn_mV = invMaxVoltIn_mV.inverterMaxVoltage;
                    C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutInverterMaxVoltage(_invMaxVoltIn_mV);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(null), e);
            }
        }
        [HttpPut("PutADCAsserRegisterConfig")]
        public void PutADCAsserRegisterConfig(QiDataResultsModel.UIModels.ADCassertionRegister Config)
        {
            try
            {
                // Forwarded in every mode, with no AppMode check.
                C3WebApp.Helpers.ControllerHelper.C3Engine._CustomAPIConfigurtionModel.PutADCAsserRegisterConfig(Config);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, MethodBase.GetCurrentMethod().Name + " - Exception: " + e.Message);

            }
        }
        [HttpPut("PutPhaseCorrection")]
        public void PutPhaseCorrection(dynamic phaseValue)
        {
            try
            {
                // A null or missing phase_corr_deg leaves both the correction value and its flag
                // unchanged.
                if (phaseValue.phase_corr_deg != null)
                {
                    ElteNor.QIHelper.phase_corr_deg = phaseValue.phase_corr_deg;
                    // The angle is stored before is_phase_corr is set, so the flag is only true
                    // once a value is in place. Nothing in this controller sets the flag back to
                    // false.
                    ElteNor.QIHelper.is_phase_corr = true;
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(null), e);
            }
        }






    }
}
