/*
 * Exposes test configuration, coil optimum, certification filtering, FOD, capability, certificate
 * and project-report operations as HTTP endpoints. Most actions hand their arguments straight to
 * ControllerHelper.C3Engine._TestConfigurationModel and return its result, so that shared engine
 * object carries the state between calls. A few actions branch on FWAppObj.FWHost.AppMode to pick
 * a different engine method, and some write host-wide settings directly (TestcaseOrExerciser,
 * ParentReprtFolder, QIHelper.IsTimerReq). GetPolingBucketData can rewrite the model's short
 * display points into DTOs filled from the sniffer's channel buffers. PostPrmcPoolData stores an
 * uploaded file on disk before passing its path on.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using C3BrowserApp.DTO;
using C3BrowserApp.Mapping;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.CommonHelper;
using QiDataResultsModel.UIModels;
using PelvoTec.DataPoints;
using PelvoTec;
using GrlQiContollerLib;
using ElteNor;
using DorvoNor.Helper;
using QiDataModel.Model;
using QIDataModel.ViewModels;

namespace C3WebApp.Controllers
{
    /// <summary>
    /// The route resolves to api/TestConfiguration and cross-origin calls follow the "MyPolicy"
    /// CORS policy. ApiController makes complex parameters without a source attribute bind from the
    /// JSON body and simple ones from route or query, and it answers 400 when binding fails.
    /// </summary>
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class TestConfigurationController : ControllerBase
    {
        /// <summary>
        /// Bound to HTTP GET even though it sets state; the profile string comes from the route
        /// segment, and the void return gives the client an empty 200 response.
        /// </summary>
        [HttpGet("PutPowerProfile/{powerProfile}")]
        public void PutPowerProfile(string powerProfile)
        {

            ControllerHelper.C3Engine._TestConfigurationModel.PutPowerProfile(powerProfile);
        }
        /// <summary>
        /// The list returned by the model is wrapped in ActionResult through its implicit
        /// conversion, so the client receives it as a 200 with the list as JSON.
        /// </summary>
        [HttpGet("GetTestCaseList/{powerProfile}")]
        public ActionResult<List<TestSelectionNode>> GetTestCaseList(string powerProfile)
        {
            
            return ControllerHelper.C3Engine._TestConfigurationModel.GetTestCaseList(powerProfile);
        }
        [HttpGet("GetAppModeList")]
        public List<string> GetAppModeList()
        {
            
            return ControllerHelper.C3Engine._TestConfigurationModel.GetAppModeList() ;
        }

        [HttpGet("GetOptimumCoilValues")]
        public OptimumCoilValuesModel GetOptimumCoilValues()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetOptimumCoilValues();
        }
        [HttpGet("GetClearOptimumCoilValues")]
        public OptimumCoilValuesModel GetClearOptimumCoilValues()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetClearOptimumCoilValues();
        }



        [HttpPut("PutOptimum")]
        public void PutOptimum(CoilOptimumModel coilOptimum)
        {
            // In BrowserApp mode the coil optimum is handed to the test configuration model; in
            // every other mode the engine runs PutOptimumCoilPosition itself.
            if (FWAppObj.FWHost.AppMode == AppModule.BrowserApp)
            ControllerHelper.C3Engine._TestConfigurationModel.PutOptimum(coilOptimum);
            else
                ControllerHelper.C3Engine.PutOptimumCoilPosition(coilOptimum);
        }

        [HttpPut("PutOptimumCoilValues")]
        public void PutOptimumCoilValues(OptimumCoilValuesModel coilValue)
        {
            ControllerHelper.C3Engine._TestConfigurationModel.PutOptimumCoilValues(coilValue);
        }

        [HttpGet("StopOptimumCoilPositionExecution")]
        public void StopOptimumCoilPositionExecution()
        {
            // Uses the same mode test as PutOptimum, so the stop request reaches the same side
            // (model or engine) that the start request went to in that mode.
            if (FWAppObj.FWHost.AppMode == AppModule.BrowserApp)
            ControllerHelper.C3Engine._TestConfigurationModel.StopOptimumCoilPositionExecution();
            else
            ControllerHelper.C3Engine.StopOptimumCoilPosition();
        }
        [HttpPut("PutProjectFolder")]
        public void PutProjectFolder(ProjFolder projFolder)
        {
            
            ControllerHelper.C3Engine._TestConfigurationModel.PutProjectFolder(projFolder);
        }
        /// <summary>
        /// RerunCount and isTestConfigRun come from the URL and the test ids from the JSON body. A
        /// segment that does not parse as an int or as true/false fails binding and yields 400
        /// before the model is called.
        /// </summary>
        [HttpPost("PostTestListToExecute/{RerunCount}/{isTestConfigRun}")]
        public void PostTestListToExecute(int RerunCount, bool isTestConfigRun, [FromBody] List<string> selectedTestIds)
        {
            
            ControllerHelper.C3Engine._TestConfigurationModel.PostTestListToExecute(RerunCount, isTestConfigRun, selectedTestIds);
        }

        [HttpPut("PutSkipTestCase")]
        public void PutSkipTestCase()
        {
            
            ControllerHelper.C3Engine._TestConfigurationModel.PutSkipTestCase();
        }

        [HttpPut("PutCertificationFilter/{Certification}")]
        public void PutCertificationFilter(string Certification)
        {
            // Puts the host into static-profile mode before the filter is applied, so the model
            // sees that mode when it reacts to the new certification.
            FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.StaticProfile;
            ControllerHelper.C3Engine._TestConfigurationModel.PutCertificationFilter(Certification);
        }

        [HttpPut("PutCertificationFilterToggle/{Certification}")]
        public void PutCertificationFilterToggle(string Certification)
        {
            FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.StaticProfile;
            // The incoming string is an enum description, not an enum name; it is mapped back to
            // QIAppMode here only so it can be checked.
            QIAppMode certificationMode = EnumHelper.GetEnumFromDescription<QIAppMode>(Certification);
            // When this check passes for the chosen mode, the filter sent on is the description of
            // Extended_Power_30W rather than the caller's string; otherwise the original string is
            // forwarded unchanged.
            if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.E10, certificationMode, DutProfile.E10, QIAppMode.Power_15W))
            {
                Certification = EnumHelper.GetEnumDescription(QIAppMode.Extended_Power_30W);
            }
            ControllerHelper.C3Engine._TestConfigurationModel.PutCertificationFilter(Certification);
        }

        [HttpPut("PutQIConfiguration")]
        public void PutQIConfiguration([FromBody]QIConfiguration Qiconfig)
        {
            
            ControllerHelper.C3Engine._TestConfigurationModel.PutQIConfiguration(Qiconfig);
        }
        [HttpPut("PutGetCapabilitiesData")]
        public void PutGetCapabilitiesData(GetCapabilitiesModel GetCaps)
        {
            ControllerHelper.C3Engine._TestConfigurationModel.PutGetCapabilitiesData(GetCaps);
        }
        [HttpGet("GetCapabilitiesData")]
        public GetCapabilitiesModel GetCapabilitiesData()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetCapabilitiesData();
        }

        [HttpGet("StopTestExecution")]
        public void StopTestExecution()
        {
            ControllerHelper.C3Engine._TestConfigurationModel.StopTestExecution();
        }

        [HttpGet("GetQIConfiguration")]
        public QIConfiguration GetQIConfiguration()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetQIConfiguration();
        }

        [HttpGet("GetCertificationFilter")]
        public string GetCertificationFilter()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetCertificationFilter();
        }
        [HttpGet("GetCertificationFilterToggle")]
        public string GetCertificationFilterToggle()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetCertificationFilterToggle();
        }

        /// <summary>
        /// Get C3 TPT profile mode for user report architecture.
        /// This condition was need for single viewmodel for TPT and TPR - Trancator work around.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetC3TPTProfileMode")]
        public string GetC3TPTProfileMode()
        {
            // TPT is the default, so it is also returned when the property bag holds no
            // QIConfiguration (null or another type fails the pattern match).
            string trancatorProfile = DutProfile.TPT.ToString();
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.QIConfiguration) is QIConfiguration optQIConfig)
            {
                // The DUT profile from the stored configuration is checked against E10/Power_15W;
                // a pass keeps TPT and any other outcome reports TPR.
                if (StaticHelpers.VerifyMPPCertification(optQIConfig.DutProfile, QIAppMode.Power_15W, DutProfile.E10, QIAppMode.Power_15W))
                {
                    trancatorProfile = DutProfile.TPT.ToString();
                }
                else
                {
                    trancatorProfile = DutProfile.TPR.ToString();
                }
            }
            return trancatorProfile;
        }

        [HttpPut("PutSelectcoil/{coil}")]
        public void PutSelectcoil(string coil) {
            ControllerHelper.C3Engine._TestConfigurationModel.PutSelectcoil(coil);
        }

        [HttpPut("PutFodTestExecutionStart")]
        public void PutFodTestExecutionStart(FodStartExecutionModel fodTestExecution)
        {
            ControllerHelper.C3Engine._TestConfigurationModel.PutFodTestExecutionStart(fodTestExecution);
        }

        [HttpGet("GetFodTestExecutionStop")]
        public void GetFodTestExecutionStop()
        {
            ControllerHelper.C3Engine._TestConfigurationModel.GetFodTestExecutionStop();
        }

        [HttpPut("PutExecutionButtonStatus")]
        public void PutExecutionButtonStatus(ExecutionButtonStatus buttonStatus)
        {
            ControllerHelper.C3Engine._TestConfigurationModel.PutExecutionButtonStatus(buttonStatus);
        }
        [HttpGet("GetExecutionButtonStatus")]
        public ExecutionButtonStatus GetExecutionButtonStatus()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetExecutionButtonStatus();
        }

        /// <summary>
        /// A PUT that also returns data: the selected channels come from the body, and the model
        /// answers with a float reading keyed by each channel.
        /// </summary>
        [HttpPut("PutCurrentTemperatureReadings")]
        public Dictionary<ThermoMuxChannel, float> PutCurrentTemperatureReadings([FromBody]  Dictionary<ThermoMuxChannel,int> selChannel)
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.PutCurrentTemperatureReadings(selChannel);
        }

        [HttpGet("GetAmbientandCoilTemperatures")]
        public FODTestExecustionModel GetAmbientandCoilTemperatures()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetAmbientandCoilTemperatures();
        }

        [HttpGet("GetFODcurrentLoad")]
        public double GetFODcurrentLoad()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetFODcurrentLoad();
        }

        [HttpGet("GetMultiplicationfactors")]
        public Dictionary<ProbingChannels, string> GetMultiplicationfactors()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetMultiplicationfactors();
        }



        [HttpGet("GetPolingBucketData")]
        public ActionResult<Dictionary<PolingBucketEnum, object>> GetPolingBucketData()
        {
            Dictionary<PolingBucketEnum, object> data = ControllerHelper.C3Engine._TestConfigurationModel.GetPolingBucketData();
            // Only in MPPDTMCReader mode is the short display point entry swapped for DTOs; other
            // modes return the model's dictionary as is, wrapped in a 200 by Ok.
            if (FWAppObj.FWHost.AppMode == AppModule.MPPDTMCReader)
            {
                // Convert ShortDisplayPoint objects to ShortDisplayPointDTO objects
                ConvertToDTO(data);              
            } 
            return Ok(data);
        }
        /// <summary>
        /// Works on the caller's dictionary in place, and swallows any failure so that the endpoint
        /// still returns the data.
        /// </summary>
        [NonAction]
        private static void ConvertToDTO(Dictionary<PolingBucketEnum, object> data)
        {
            try
            {             
                object obj = null;

                // When the dictionary has no ShortDisplayPoint entry, nothing is changed.
                if (data.TryGetValue(PolingBucketEnum.ShortDisplayPoint, out obj))
                {
                    Dictionary<int, DataStream> channelData = GRLplot.m_objSniffer.GetDataStoreHandle.ChannelData;
                    // With no sniffer channels there is nothing to take multipliers from, so the
                    // original ShortDisplayPoint objects stay in the dictionary.
                    if (channelData.Count > 0)
                    { 
                    // The cast throws if the stored entry is not a Dictionary<int,
                    // ShortDisplayPoint>; the catch below then logs it and leaves the entry
                    // untouched.
                    var shortDisplayPoints = ContractMapping.ConvertToShortDPDTO((Dictionary<int, ShortDisplayPoint>)obj);
                    foreach (var point in shortDisplayPoints)
                    {
                        // Each point's key is used as the sniffer channel number. A key with no
                        // matching channel throws KeyNotFoundException, and because the swap at
                        // the end is then skipped, the caller gets the original objects instead of
                        // a half-filled set.
                        MemoryBuffer dataStream = channelData[point.Key].m_Buffer3;
                        // Multiplier state and the last sample index are copied from the channel's
                        // third buffer's UI display data, which the mapped DTO does not carry on
                        // its own.
                        point.Value.MultiplierChanged = dataStream.GetUIDisplayPointData.MultiplierChanged;
                        point.Value.Multiplier = dataStream.GetUIDisplayPointData.Multiplier;
                        point.Value.LastSampleIndex = dataStream.GetUIDisplayPointData.LastSampleIndex;
                    }
                    // The DTO dictionary replaces the original only after every point has been
                    // filled.
                    data[PolingBucketEnum.ShortDisplayPoint] = shortDisplayPoints;
                }
                }
            }
            catch (Exception ex) {
                // Errors are written to the debug log under the current class and method name and
                // are not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }




        [HttpPut("SaveFODTestData")]
        public bool SaveFODTestData(FODScreenCapture saveFodDataImg)
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.SaveFODTestData(saveFodDataImg);
        }

        [HttpPut("PutCoilFilter")]
        public void PutCoilFilter([FromBody] string[] selected_Coil_Filter)
        {
            ControllerHelper.C3Engine._TestConfigurationModel.PutCoilFilter(selected_Coil_Filter);
        }
        [HttpGet("GetCoilFilter")]
        public List<string> GetCoilFilter()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetCoilFilter();
        }

        [HttpGet("GetSelectedCoilFilter")]
        public string[] GetSelectedCoilFilter()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetSelectedCoilFilter();
        }

        [HttpGet("GetCapabilities")]
        public GetCapabilitiesModel GetCapabilities()
        {
            // BrowserApp and NativeUIApp read capabilities through GetCapabilities; every other
            // app mode uses GetCapabilitiesMPP.
            if (FWAppObj.FWHost.AppMode == AppModule.BrowserApp || FWAppObj.FWHost.AppMode == AppModule.NativeUIApp)
            return ControllerHelper.C3Engine._TestConfigurationModel.GetCapabilities();
            else
            return ControllerHelper.C3Engine._TestConfigurationModel.GetCapabilitiesMPP();
        }

        [HttpGet("Stopreadingcapabilities")]
        public void Stopreadingcapabilities()
        {
            ControllerHelper.C3Engine._TestConfigurationModel.Stopreadingcapabilities();
        }
        [HttpPut("PutSelectedFODSpecMode/{IsFOD_1_3Enabled}")]
        public void PutSelectedFODSpecMode(bool IsFOD_1_3Enabled)
        {
            ControllerHelper.C3Engine._TestConfigurationModel.PutSelectedFODSpecMode(IsFOD_1_3Enabled);
        }
         
        [HttpGet("GetSaveCertificate")]
        public string GetSaveCertificate()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetSaveCertificate();
        }

        [HttpGet("GetReadCertificate")]
        public CertificateModel GetReadCertificate(string Dutname)
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetReadCertificate(Dutname);
        }
        [HttpGet("GetStopreadingCertificate")]
        public void GetStopreadingCertificate() 
        {
            ControllerHelper.C3Engine._TestConfigurationModel.GetStopreadingCertificate();
        }
        [HttpGet("GetTBSCalculationBytes")]
        public string GetTBSCalculationBytes()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetTBSCalculationBytes();
        }
        [HttpGet("GetCertificateChainHashBytes")]
        public string GetCertificateChainHashBytes()
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetCertificateChainHashBytes();
        }

        [HttpGet("GetValidatorTestExecutionResult/{testName}")]
        public string GetValidatorTestExecutionResult(string testName)
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetValidatorTestExecutionResult(testName);
        }

        [HttpGet("GetValidatorTestExecutionResult_1_2_4/{testName}")]
        public string GetValidatorTestExecutionResult_1_2_4(string testName)
        {
            return ControllerHelper.C3Engine._TestConfigurationModel.GetValidatorTestExecutionResult_1_2_4(testName);
        }

        [HttpPut("PutAutomationTestResult")]
        public void PutAutomationTestResult()
        {
        }

        [HttpPut("PutClearBsutSdf")]
        public void PutClearBsutSdf()
        {
            ControllerHelper.C3Engine._TestConfigurationModel.PutClearBsutSdf();
        }

        [HttpPost("PostPrmcPoolData")]
        public string PostPrmcPoolData(IFormFile PrmcPoolData)
        {
            // The file name is fixed and joined to DirSignalPath with a backslash, so each upload
            // replaces the previous one.
            string strFilePath = FWAppObj.FWHost.DirSignalPath + "\\PrmcPoolData.csv";
            // Deleting first means an empty upload leaves no file behind, yet the same path is
            // still given to the model below.
            if (System.IO.File.Exists(strFilePath))
                System.IO.File.Delete(strFilePath);
            if (PrmcPoolData.Length > 0)
            {
                // FileMode.Create creates the file or truncates an existing one, and the using
                // block closes it before the model reads the path.
                using (FileStream fileStream = new FileStream(strFilePath, FileMode.Create))
                {
                    PrmcPoolData.CopyTo(fileStream);
                }
            }
            return ControllerHelper.C3Engine._TestConfigurationModel.PostPrmcPoolData(strFilePath);
        }

        [HttpPut("PutSelectedTestMode/{selectedMode}")]
        public void PutSelectedTestMode(bool selectedMode)
        {
            // The boolean from the URL is passed to CTSorSimpleMode to choose between the two test
            // modes.
            ControllerHelper.C3Engine._TestConfigurationModel.CTSorSimpleMode(selectedMode);
        }

        [HttpGet("GetGProjReportFolders")]
        public object GetGProjReportFolders()
        {
            
            // Project report folders come from CommonHelper, not from the engine's test
            // configuration model.
            return CommonHelper.GetGProjReportFolders();
        }

        [HttpPut("PutloadGProj")]
        public ResultAndDescription PutloadGProj(GProj gProj)
        {
            
            return CommonHelper.loadGProj(gProj);
        }
        [HttpPut("PutGProjFinalReport")]
        public ResultAndDescription PutGProjFinalReport(GProj gProj)
        {

            // Only the gProjFilePath of the posted project is used to build the final report.
            return CommonHelper.PutGProjFinalReport(gProj.gProjFilePath);

        }

        [HttpPut("PutHaltTimer")]
        public void PutHaltTimer()
        {
            // Clears a static flag on QIHelper, which affects every later reader of it, not just
            // this request.
            QIHelper.IsTimerReq=false;
        }

        [HttpPut("Putuploadedtestsequence")]
        public void Putuploadedtestsequence()
        {
            // Resets the host's parent report folder; the body reads no uploaded content.
            FWAppObj.FWHost.ParentReprtFolder="";
        }
    }
}
