/*
 * Exposes debug-only HTTP endpoints that replay captured data offline and switch process-wide
 * diagnostic options on or off. Most actions write straight into static fields on helper classes
 * (QIHelper, ModuleHelperTPT, PlotHelper, FWHost), so a setting made by one request stays in
 * effect for every later request until another call replaces it. The capture-file actions run
 * their processing synchronously inside the request. While that work runs, they report progress by
 * overwriting CommonHelper.OfflineValidationStatus. UI log uploads are written to a new
 * timestamped file under the application data folder.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using QiDataModel;
using C3BrowserApp.Models;
using QiDataResultsModel;
using AppFrameWork;
using Microsoft.AspNetCore.Cors;
using System.Reflection;
using System.IO;
using System.ComponentModel.DataAnnotations;
using WelvoTra;
using System.Windows.Forms;
using LordeLix;

namespace C3BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class DebugMode : ControllerBase
    {
        [HttpPut("PutLoadCaptureFileAdminMode")]
        public void PutUserData(Models.DebugModeModel portStatus)
        {
            // Offline mode is raised before the engine runs, and the finally block lowers it
            // again, so the flag is cleared whether the engine returns or throws.
            FWAppObj.FWHost.IsOfflineMode = true;

            try
            {
                CommonHelper.OfflineValidationStatus = "Loaded Capture Path";
                TestValidationOffline backgroundTasksOffline = new TestValidationOffline();
                backgroundTasksOffline.OfflineExecutionEngine(portStatus.capturefilePath, portStatus.clearOldReport);

                FWAppObj.FWHost.IsOfflineMode = false;                  
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so the client still gets a success
                // response when the replay fails.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            finally
            {
                FWAppObj.FWHost.IsOfflineMode = false;
            }
        }

        [HttpPut("PutLoadEyeCaptureFileAdminMode")]
        public void PutLoadEyeCaptureFileAdminMode(Models.DebugModeModel portStatus)
        {
            CommonHelper.OfflineValidationStatus = "Loaded Capture Path";
            EyeDataCheck EyeData = new EyeDataCheck();
            // If the directory is missing, nothing is processed and the status stays at the
            // loaded-capture text.
            if (Directory.Exists(portStatus.eyeDiagramFilePath))
            {
                CommonHelper.OfflineValidationStatus = "Processing Eye Data";
                // Only the folder path is supplied here; the first two arguments are null and an
                // empty string, matching the TPT branch of PutSyntheticFileAdminMode.
                EyeData.ReadMPPTPTEyedata(null, "", (portStatus.eyeDiagramFilePath));
                CommonHelper.OfflineValidationStatus = "Completed Processing Eye Data";
            }
        }
        [HttpPut("PutSyntheticFileAdminMode")]
        public void PutSyntheticFileAdminMode(Models.DebugModeModel portStatus)
        {
            if (portStatus != null)
            {
                EyeDataCheck EyeData = new EyeDataCheck();
                // The test type arrives as its enum description text and is mapped back to
                // TestType; any type other than TPR or TPT falls through and does nothing.
                TestType testtype=EnumHelper.GetEnumFromDescription<TestType>(portStatus.testType);
                if (Directory.Exists(portStatus.syntheticPathUrl))
                {                    
                    if (testtype == TestType.TPR)
                    {
                        string[] TPR_files = Directory.GetFiles(portStatus.syntheticPathUrl, "*.csv");
                        // TPR generation runs only when the folder holds exactly four CSV files;
                        // with three or five files nothing is processed and no error is raised.
                        if (TPR_files.Length == 4)
                            EyeData.ConstellationGenerator.ReadMPPTPTEyedata(portStatus.syntheticPathUrl);
                    }
                    else if(testtype == TestType.TPT)
                    {
                        EyeData.ReadMPPTPTEyedata(null, "", (portStatus.syntheticPathUrl));
                    }

                }
            }
        }

        [HttpPut("EnableDitheringData")]
        public void EnableDitheringData(Models.DebugModeModel ditherConfiguration)
        {
            // These values go into static fields, so the dithering settings apply to all later
            // processing until the next call replaces them.
            ElteNor.QIHelper.enableDither = ditherConfiguration.addDithering;
            ElteNor.QIHelper.pattern_128kHz = ditherConfiguration.pattern_128kHz;
            ElteNor.QIHelper.pattern_360kHz = ditherConfiguration.pattern_360kHz;
        }

        [HttpPut("PutLogUIDataLogs")]
        public void PutLogUIDataLogs(dynamic UIlogData)
        {
            LogUIlogsInternal(UIlogData);
        }

        [NonAction]
        public void LogUIlogsInternal(dynamic UIlogData)
        {
            try
            {
                // The name carries a ddMMyy_HHmmss timestamp, so each upload gets its own file,
                // but two uploads in the same second share a name and FileMode.Create overwrites
                // the first.
                string UIlogfileName = "UI_Log_" + AppFrameWork.StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".log";
                string logFullPath = FWAppObj.FWHost.AppDataFolder + "LogFiles\\\\"+ UIlogfileName;

                using (StreamWriter sw = new StreamWriter(new FileStream(logFullPath, FileMode.Create,FileAccess.Write)))
                {
                    sw.WriteLine(UIlogData.logData);
                }
                
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}");
            }
            
        }

        [HttpPut("EnableRMSData")]
        public void EnableRMSData(dynamic Enabled)
        {
            try
            {
                // The member lookup on the dynamic body is resolved at run time, so a body that
                // cannot be converted to the field's type throws here and is only logged.
                LordeLix.QIHelper.IsEnableRMSLog = Enabled.TPRAssertionDebug;
            }
             catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}");
            }
        }

        [HttpPut("EnableKest")]
        public void EnableKestTableGeneration(dynamic Enabled)
        {
            try
            {
                ModuleHelperTPT.isKestTableGen = Enabled.enableKest;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{ex}");
            }
        }

        [HttpPut("PutEnableConfigControl")]
        public void PutEnableConfigControl(dynamic Enabled)
        {
            // GetEnableConfigControl reads back this same static field, so the UI can confirm the
            // stored value.
            ElteNor.QIHelper.TPTExerciserCtrlCfg = Enabled.enableConfigControl;
        }

        [HttpGet("GetEnableConfigControl")]
        public bool  GetEnableConfigControl()
        {
            return ElteNor.QIHelper.TPTExerciserCtrlCfg;
        }


        [HttpPut("PutFullChartDataMode")]
        public ActionResult PutFullChartDataMode(dynamic Enabled)
        {
            // This toggle returns Ok(true) as a confirmation body, while the neighbouring toggles
            // return nothing.
            PelvoTec.PlotHelper.IsFullBufferImplementation = Enabled.enableFullData;
            return Ok(true);
        }

        [HttpPut("PutEnableMpTptCsv/{value}")]
        public void PutEnableMpTptCsv(bool value)
        {
            // The value comes from the route segment, so a segment that is not a valid bool fails
            // model binding before this line runs.
            FWAppObj.FWHost.WriteDMACSV = value;
        }

    }
}
