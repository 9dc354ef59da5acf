/*
 * Exposes the test-configuration HTTP API that a browser client calls to choose power profiles and
 * tests, run optimum-coil, FOD, capabilities and certificate steps, load ESDF and project
 * settings, and upload PRMC pool and nonce files. Most actions forward to the shared
 * ControllerHelper.C3Engine._TestConfigurationModel. Others read or write process-wide state on
 * FWAppObj.FWHost, AppController.projectConfiguration, QIHelper or CommonHelper, so all requests
 * share one configuration. Several actions branch on FWHost.AppMode. Every action catches its own
 * exceptions and logs them: void actions end quietly, and the others return a fallback value or a
 * 400. Project setup stores every sub-model before UpdateProjectConfigStaticFields runs.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ElteNor;
using AppFrameWork.MOIConfiguration;
using PelvoTec;
using PelvoTec.DataPoints;
using AppFrameWork.DTO;
using C3BrowserApp.Mapping;


namespace C3WebApp.Controllers
{
    /// <summary>
    /// The route resolves to api/TestConfiguration/&lt;template&gt; because [controller] drops the
    /// Controller suffix. [ApiController] binds complex parameters from the body and answers 400 on
    /// its own when model binding fails, before any action code runs. The MyPolicy CORS policy
    /// covers every action in the class.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class TestConfigurationController : ControllerBase
    {
        #region C3 TestConfiguration HTTP Methods

        /// <summary>
        /// Put PowerProfile
        /// </summary>
        /// <param name="powerProfile"></param>
        [HttpGet("PutPowerProfile/{powerProfile}")]
        public void PutPowerProfile(string powerProfile)
        {
            // Although the name says Put, the action is bound to HTTP GET, so a GET to
            // PutPowerProfile/{powerProfile} changes the power profile held by the test
            // configuration model. The profile arrives as a raw route string and is passed on as
            // is.
            try
            {
                ControllerHelper.C3Engine._TestConfigurationModel.PutPowerProfile(powerProfile);
            }
            catch (Exception ex)
            {
                // The log entry holds only the reflected method name and the exception message,
                // e.g. "PutPowerProfile - Exception: <message>", with no stack trace. The client
                // gets the same empty 200 response as on success.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

        }
        /// <summary>
        /// To get the test case list to be shown in the UI
        /// </summary>
        /// <returns>List of test case view model object</returns>
        [HttpGet("GetTestCaseList")]
        public ActionResult<List<TestSelectionNode>> GetTestCaseList()
        {
            try
            {
                // The parameterless route asks the model for the list with an empty power profile
                // string. ActionResult<T> wraps the returned List implicitly, so it is serialized
                // with a 200 status.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetTestCaseList("");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                // On failure the client receives an empty list with status 200, which looks the
                // same as a configuration with no tests to show.
                return new List<TestSelectionNode>();
            }

        }
        /// <summary>
        /// This template takes the profile from the URL, e.g. GET GetTestCaseList/X passes "X". It
        /// coexists with the parameterless route because the two templates differ by a segment.
        /// </summary>
        [HttpGet("GetTestCaseList/{powerProfile}")]
        public ActionResult<List<TestSelectionNode>> GetTestCaseList(string powerProfile)
        {
            try
            {
                return ControllerHelper.C3Engine._TestConfigurationModel.GetTestCaseList(powerProfile);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                return new List<TestSelectionNode>();
            }

        }

        /// <summary>
        /// To Get App Mode List 
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAppModeList")]
        public List<string> GetAppModeList()
        {
            try
            {
                // Delegates to the model. An exception yields an empty list rather than an error
                // status.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetAppModeList();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                return new List<string>();
            }

        }

        /// <summary>
        /// To Get Optimum Coil Value from Optimum Coil Position Model for Optimum Coil Position Test case
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetOptimumCoilValues")]
        public OptimumCoilValuesModel GetOptimumCoilValues()
        {
            try
            {
                return ControllerHelper.C3Engine._TestConfigurationModel.GetOptimumCoilValues();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            // With ASP.NET Core's default output formatters, a null result is sent as 204 No
            // Content, so the client sees an empty body whenever the model call throws.
            return null;
        }


        /// <summary>
        /// To Get Optimum Coil Value from Optimum Coil Position Model for Optimum Coil Position Test case
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetClearOptimumCoilValues")]
        public OptimumCoilValuesModel GetClearOptimumCoilValues()
        {
            try
            {
                // Forwards to a model method separate from the one GetOptimumCoilValues uses. On
                // failure it falls back to the same null result.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetClearOptimumCoilValues();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }

        /// <summary>
        /// To Put Optimum Coil Value in Optimum Coil Position Model for Optimum Coil Position Test case
        /// </summary>
        /// <param name="coilOptimum"></param>
        [HttpPut("PutOptimum")]
        public void PutOptimum(CoilOptimumModel coilOptimum)
        {
            try
            {
                // In the C3 modes the optimum coil value goes to the test configuration model. Every
                // other mode sends it to the engine's coil position routine.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                    ControllerHelper.C3Engine._TestConfigurationModel.PutOptimum(coilOptimum);
                else
                    ControllerHelper.C3Engine.PutOptimumCoilPosition(coilOptimum);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }
        /// <summary>
        /// To Put Optimum Coil Value in Optimum Coil Position Model for Optimum Coil Position Test case
        /// </summary>
        /// <param name="coilOptimum"></param>
        [HttpPut("PutRemovedOptimumCoilData")]
        public void PutRemovedOptimumCoilData(CoilOptimumModel coilOptimum)
        {
            try
            {
                // Unlike PutOptimum, removal ignores AppMode. It goes straight to
                // AppFrameWork.AppController.CoilOptimumPosition, bypassing both the engine and
                // the test configuration model.
                AppFrameWork.AppController.CoilOptimumPosition.RemoveOptimumCoilValueModel(coilOptimum);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To Put Coil Value in Optimum Coil Position Model for Optimum Coil Position Test case
        /// </summary>
        /// <param name="coilValue"></param>
        [HttpPut("PutOptimumCoilValues")]
        public void PutOptimumCoilValues(OptimumCoilValuesModel coilValue)
        {
            try
            {
                // Stores the whole OptimumCoilValuesModel through the test configuration model
                // regardless of AppMode. [ApiController] rejects a malformed body with 400 before
                // this line runs.
                ControllerHelper.C3Engine._TestConfigurationModel.PutOptimumCoilValues(coilValue);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }


        /// <summary>
        /// To Stop Optimum Coil Position Execution
        /// </summary>
        [HttpGet("StopOptimumCoilPositionExecution")]
        public void StopOptimumCoilPositionExecution()
        {
            try
            {
                // Mirrors the branch in PutOptimum. In C3_TPT and C3_TPR the stop goes to the test
                // configuration model, and in any other mode to the engine's
                // StopOptimumCoilPosition, matching where PutOptimum sent the coil data.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                    ControllerHelper.C3Engine._TestConfigurationModel.StopOptimumCoilPositionExecution();
                else
                    ControllerHelper.C3Engine.StopOptimumCoilPosition();

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To Put Project Folder path
        /// This Folder contains all the file that is generated by the Application
        /// </summary>
        /// <param name="projFolder"></param>
        [HttpPut("PutProjectFolder")]
        public void PutProjectFolder(Object projFolder)
        {
            try
            {

                // AppController.projectConfiguration is replaced with
                // CompleteProjectConfiguration.GetInstance(true), the same call
                // GetProjectConfiguration uses for a new project. This happens before the body is
                // checked, so a request with a bad or incomplete body still leaves that instance
                // in place.
                AppFrameWork.AppController.projectConfiguration = CompleteProjectConfiguration.GetInstance(true);

                // The Object parameter is bound from the body, and only a value bound as a
                // Newtonsoft JObject is handled. Any other bound value ends the method here with
                // no further change.
                JObject json = projFolder as JObject;

                if (json == null)
                    return;

                // All four sub-models start null. A key that is absent from the body leaves its
                // model null, which later blocks the whole update.
                ProjectConfiguration projectModel = null;
                ESDFModel esdfModel = null;
                TesterInputConfiguration testerConfigurationModel = null;
                ReportFieldConfiguration reportFieldConfigurationModel = null;

                // The conversions run in order inside one try, so a failure stops the rest. For
                // example, if TesterConfigurationModel cannot be converted,
                // ReportConfigurationModel is never read and both stay null.
                try
                {
                    if (json.ContainsKey("ProjectConfigurationModel"))
                        projectModel = json["ProjectConfigurationModel"].ToObject<ProjectConfiguration>();
                    if (json.ContainsKey("EsdfConfigurationModel"))
                        esdfModel = json["EsdfConfigurationModel"].ToObject<ESDFModel>();
                    if (json.ContainsKey("TesterConfigurationModel"))
                        testerConfigurationModel = json["TesterConfigurationModel"].ToObject<TesterInputConfiguration>();
                    if (json.ContainsKey("ReportConfigurationModel"))
                        reportFieldConfigurationModel = json["ReportConfigurationModel"].ToObject<ReportFieldConfiguration>();
                }
                catch (Exception exp)
                {
                    // Logged at Info level, unlike the DEBUG entry of the outer catch. Execution
                    // then continues to the null check below.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(exp));
                }
                
                // The update is all-or-nothing: all four keys must be present and convertible.
                // Otherwise nothing below runs, and only the reset from the start of the method
                // remains.
                if (projectModel != null && esdfModel != null && testerConfigurationModel != null && reportFieldConfigurationModel != null)
                {
                    // Switches the host to T3_Exerciser mode only after a complete configuration
                    // has been parsed.
                    FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.T3_Exerciser;
                    
                    // DecodedSpecmode is recomputed from the current DecodedAppmode through
                    // UpdateQiSpecVersionWrtCert before any of the parsed configuration is
                    // applied.
                    DecodeHelper.DecodedSpecmode = AppFrameWork.AppController.UpdateQiSpecVersionWrtCert(DecodeHelper.DecodedAppmode);

                    // GetInstance(true) is called a second time here. The setters below act on the
                    // instance stored on this line.
                    AppFrameWork.AppController.projectConfiguration = CompleteProjectConfiguration.GetInstance(true);
                    AppFrameWork.AppController.projectConfiguration.SetProjectConfig(projectModel);
                    // ESDF data goes through the test configuration model, not the configuration
                    // object. It is stored after the project settings and before the project
                    // folder, tester and report settings.
                    ControllerHelper.C3Engine._TestConfigurationModel.PutEsdfData(esdfModel);
                    // The project model is passed again, this time to the test configuration
                    // model's PutProjectFolder, in addition to SetProjectConfig above.
                    ControllerHelper.C3Engine._TestConfigurationModel.PutProjectFolder(projectModel);
                    AppFrameWork.AppController.projectConfiguration.SetTesterConfig(testerConfigurationModel);
                    AppFrameWork.AppController.projectConfiguration.SetReportConfig(reportFieldConfigurationModel);

                    // Runs only after all four sub-models have been stored by the calls above.
                    ControllerHelper.C3Engine._TestConfigurationModel.UpdateProjectConfigStaticFields();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// Post Test List to Execute in the Minimum Power Profile
        /// </summary>
        /// <param name="selectedTestIds"></param>
        [HttpPost("PostTestListToExecute/{RerunCount}/{isTestConfigRun}")]
        public void PostTestListToExecute(int RerunCount, bool isTestConfigRun, [FromBody] List<string> selectedTestIds)
        {
            try
            {
                // RerunCount and isTestConfigRun come from the route and the test IDs from the
                // body. For example, POST PostTestListToExecute/2/true with ["A","B"] passes 2,
                // true and both IDs. A non-numeric count or a non-bool flag fails binding and gets
                // a 400.
                ControllerHelper.C3Engine._TestConfigurationModel.PostTestListToExecute(RerunCount, isTestConfigRun, selectedTestIds);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

        }

        /// <summary>
        /// Put to Skip Test Case
        /// </summary>
        [HttpPut("PutSkipTestCase")]
        public void PutSkipTestCase()
        {
            try
            {
                // Asks the model to skip a test case without passing any arguments, so which case
                // is skipped rests on the model's own state.
                ControllerHelper.C3Engine._TestConfigurationModel.PutSkipTestCase();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }


        /// <summary>
        /// To get Current Certification Filter 
        /// </summary>
        /// <param name="Certification"></param>
        [HttpPut("PutCertificationFilter/{Certification}")]
        public void PutCertificationFilter(string Certification)
        {
            try
            {
                // Setting a certification filter also forces the host into T3_Exerciser mode, as
                // PutProjectFolder and PutCertificationFilterToggle do.
                FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.T3_Exerciser;
                ControllerHelper.C3Engine._TestConfigurationModel.PutCertificationFilter(Certification);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

        }

        /// <summary>
        /// To get Current Certification Filter Toggle
        /// </summary>
        /// <param name="Certification"></param>
        [HttpPut("PutCertificationFilterToggle/{Certification}")]
        public void PutCertificationFilterToggle(bool Certification)
        {
            try
            {
                // The toggle is written straight onto FWHost.isQiSpecificationMode, not through
                // the model. GetC3TPTProfileMode reads this flag to decide whether an ESDF reset
                // is required.
                FWAppObj.FWHost.TestcaseOrExerciser = AppRunningMode.T3_Exerciser;
                FWAppObj.FWHost.isQiSpecificationMode = Certification;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

        }

        /// <summary>
        /// To get current QIConfiguration Instance
        /// </summary>
        /// <param name="Qiconfig"></param>
        [HttpPut("PutQIConfiguration")]
        public void PutQIConfiguration([FromBody] QIConfiguration Qiconfig)
        {
            try
            {
                // QIConfiguration is bound from the body. GetQIConfiguration reads it back through
                // the same model.
                ControllerHelper.C3Engine._TestConfigurationModel.PutQIConfiguration(Qiconfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

        }

        /// <summary>
        /// To put WPT_GetCapabilitesData instance for getting/reading Capabilites data from Base Unit
        /// </summary>
        /// <param name="GetCaps"></param>
        [HttpPut("PutGetCapabilitiesData")]
        public void PutGetCapabilitiesData(GetCapabilitiesModel GetCaps)
        {
            try
            {
                // Hands the capabilities model from the body to the test configuration model.
                // GetCapabilitiesData reads back through the same model.
                ControllerHelper.C3Engine._TestConfigurationModel.PutGetCapabilitiesData(GetCaps);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }


        }

        /// <summary>
        /// To get the instance for WPT_GetCapabilitesData
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetCapabilitiesData")]
        public GetCapabilitiesModel GetCapabilitiesData()
        {
            try
            {
                return ControllerHelper.C3Engine._TestConfigurationModel.GetCapabilitiesData();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }


        /// <summary>
        /// Stop Test Execution
        /// </summary>
        [HttpGet("StopTestExecution")]
        public void StopTestExecution()
        {
            try
            {
                // Stops test execution through the model. Any failure is only logged, so the
                // client cannot tell from the response whether the stop took effect.
                ControllerHelper.C3Engine._TestConfigurationModel.StopTestExecution();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To get current QIConfiguration Instance
        /// </summary>

        [HttpGet("GetQIConfiguration")]
        public QIConfiguration GetQIConfiguration()
        {
            try
            {
                return ControllerHelper.C3Engine._TestConfigurationModel.GetQIConfiguration();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }




        /// <summary>
        /// To get Current Certification Filter 
        /// </summary>
        [HttpGet("GetCertificationFilter")]
        public string GetCertificationFilter()
        {
            try
            {
                // Returns the model's filter string. On failure the client gets an empty string,
                // which looks like no filter being set.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetCertificationFilter();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return string.Empty;
        }

        /// <summary>
        /// To get Current Certification Filter Toggle
        /// </summary>
        [HttpGet("GetCertificationFilterToggle")]
        public string GetCertificationFilterToggle()
        {
            try
            {
                // The toggle is read back through the model as a string, although
                // PutCertificationFilterToggle writes a bool straight to
                // FWHost.isQiSpecificationMode.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetCertificationFilterToggle();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return string.Empty;
        }

        /// <summary>
        /// Current Test C3 Mode for Change The colour of TPT Buttons
        /// Current Test C3 Mode for Change The colour of (T3* or simple) and (TPR or TPT only)
        /// </summary>
        [HttpGet("GetC3TPTProfileMode")]
        public C3TPTModeHandle GetC3TPTProfileMode()
        {
            try
            {
                // A new handle is built on each call and filled from the host flag and the stored
                // project mode.
                C3TPTModeHandle handle = new C3TPTModeHandle();
                bool isQiSpec = FWAppObj.FWHost.isQiSpecificationMode;
                // If projectConfiguration or its ProjectConfigurationModel is null, this line
                // throws and the catch below returns null.
                string projectMode = AppFrameWork.AppController.projectConfiguration.ProjectConfigurationModel.projectAppMode;
                // AppModule names are compared as strings with the stored project mode. No reset
                // is needed for Qi-spec mode with a TPR project, or for non-Qi-spec mode with a
                // WPT project. For example, isQiSpec true with projectAppMode "WPT" fails both
                // tests and needs a reset.
                if ((isQiSpec && projectMode == AppModule.TPR.ToString())
                    || (!isQiSpec && AppModule.WPT.ToString() == projectMode))
                {
                    handle.isESDFResetRequired = false;
                }
                else
                {
                    handle.isESDFResetRequired = true;
                    // Although this is a GET, the reset case also replaces
                    // AppController.projectConfiguration via GetInstance(true). Later calls that
                    // read the project configuration see this change.
                    AppFrameWork.AppController.projectConfiguration = CompleteProjectConfiguration.GetInstance(true);
                }
                // The handle reports the flag value read at the start, so the UI gets the same
                // value the decision above used.
                handle.isQiSpecificationMode = isQiSpec;
                return handle;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }



        /// <summary>
        /// To get current coil selected
        /// </summary>
        /// <param name="coil"></param>
        [HttpPut("PutSelectcoil/{coil}")]
        public void PutSelectcoil(string coil)
        {
            try
            {
                // The coil arrives as a raw route string and is passed to the model as is.
                ControllerHelper.C3Engine._TestConfigurationModel.PutSelectcoil(coil);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }


        /// <summary>
        /// To start the  FOD test Execution
        /// </summary>
        /// <param name="fodTestExecution">form user selection</param>
        [HttpPut("PutFodTestExecutionStart")]
        public void PutFodTestExecutionStart(FodStartExecutionModel fodTestExecution)
        {
            try
            {
                // The start parameters are bound from the body. GetFodTestExecutionStop stops the
                // run through the same model.
                ControllerHelper.C3Engine._TestConfigurationModel.PutFodTestExecutionStart(fodTestExecution);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To stop the FOD test Execution
        /// </summary>
        [HttpGet("GetFodTestExecutionStop")]
        public void GetFodTestExecutionStop()
        {
            try
            {
                // Stopping is exposed as a GET and takes no arguments.
                ControllerHelper.C3Engine._TestConfigurationModel.GetFodTestExecutionStop();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }


        /// <summary>
        /// To put ExecutionButtonStatus for change the FOD Test execution buttons color
        /// </summary>
        /// <param name="buttonStatus">form user selection</param>
        [HttpPut("PutExecutionButtonStatus")]
        public void PutExecutionButtonStatus(ExecutionButtonStatus buttonStatus)
        {
            try
            {
                // The button status from the body is handed to the model. GetExecutionButtonStatus
                // reads the status back through the same model.
                ControllerHelper.C3Engine._TestConfigurationModel.PutExecutionButtonStatus(buttonStatus);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To get ExecutionButtonStatus for change the FOD Test execution buttons color
        /// </summary>

        [HttpGet("GetExecutionButtonStatus")]
        public ExecutionButtonStatus GetExecutionButtonStatus()
        {
            try
            {
                return ControllerHelper.C3Engine._TestConfigurationModel.GetExecutionButtonStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }

        /// <summary>
        /// To handle current temperature selection
        /// </summary>
        /// <param name="selChannel"></param>
        [HttpPut("PutCurrentTemperatureReadings")]
        public Dictionary<ThermoMuxChannel, float> PutCurrentTemperatureReadings([FromBody] Dictionary<ThermoMuxChannel, int> selChannel)
        {
            try
            {
                // Although bound to PUT, this action returns data. The body maps each
                // ThermoMuxChannel to an int selection, and the response maps channels to the
                // float readings the model produces.
                return ControllerHelper.C3Engine._TestConfigurationModel.PutCurrentTemperatureReadings(selChannel);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }

        /// to get ambient and coil temperatures 
        [HttpGet("GetAmbientandCoilTemperatures")]
        public FODTestExecustionModel GetAmbientandCoilTemperatures()
        {
            try
            {
                // Returns the model's FOD execution data, or null on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetAmbientandCoilTemperatures();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }

        /// to get FOD current load
        [HttpGet("GetFODcurrentLoad")]
        public double GetFODcurrentLoad()
        {
            try
            {
                return ControllerHelper.C3Engine._TestConfigurationModel.GetFODcurrentLoad();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            // On failure the client receives 0.0, the same value as a real zero load reading. Only
            // the debug log shows the difference.
            return 0.0;
        }

        /// <summary>
        /// To get multiplication factors
        /// </summary>
        [HttpGet("GetMultiplicationfactors")]
        public Dictionary<ProbingChannels, string> GetMultiplicationfactors()
        {
            try
            {
                // Returns one string factor per ProbingChannels value, or null on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetMultiplicationfactors();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }

        /// <summary>
        /// To get poling Bucket Data.
        /// </summary>
        [HttpGet("GetPolingBucketData")]
        public ActionResult<Dictionary<PolingBucketEnum, object>> GetPolingBucketData()
        {
            try
            {
                // The dictionary comes from the model and may be modified in place below before it
                // is returned.
                var polingData = ControllerHelper.C3Engine._TestConfigurationModel.GetPolingBucketData();
               
                // Only in WPT mode is the ProbingChannelData entry rewritten into DTOs carrying
                // multiplier data. Other modes return the model's dictionary unchanged.
                if (FWAppObj.FWHost.AppMode == AppModule.WPT)
                {
                    ConvertToDTO(polingData);
                }

                // Ok wraps the dictionary in a 200 response.
                return Ok(polingData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                // Unlike most actions here, a failure returns 400 BadRequest with no body rather
                // than a fallback value.
                return BadRequest();
            }
        }

        /// <summary>
        /// [NonAction] keeps MVC from treating this method as an endpoint. It mutates the given
        /// dictionary in place, and GetPolingBucketData returns that same object, so the rewritten
        /// entry reaches the client.
        /// </summary>
        [NonAction]
        private static void ConvertToDTO(Dictionary<PolingBucketEnum, object> data)
        {
            try
            {
                object rawData = null;

                // Nothing changes when the dictionary has no ProbingChannelData entry.
                if (data.TryGetValue(PolingBucketEnum.ProbingChannelData, out rawData))
                {

                    // Live channel streams, keyed by channel number, come from the sniffer's data
                    // store behind CommonHelper.GRLplot. With no streams, the raw entry is left
                    // untouched.
                    Dictionary<int, DataStream> allDataStream = QiDataResultsModel.CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.ChannelData;

                    if (allDataStream.Count > 0)
                    {
                        // rawData must be a Dictionary<int, ShortDisplayPoint>. Any other type
                        // throws InvalidCastException, which the catch logs at Info level, leaving
                        // the raw entry in place.
                        Dictionary<int, ShortDisplayPointDTO> alldisplayPoints = ((Dictionary<int, ShortDisplayPoint>)rawData).ConvertToShortDPDTO();

                        foreach (var item in alldisplayPoints)
                        {
                            // Each display point is matched to the stream with the same channel
                            // key. If a key has no stream, the lookup throws; the entry is
                            // replaced only after the loop, so the raw data is returned.
                            MemoryBuffer memoryBuffer = allDataStream[item.Key].m_Buffer3;
                            // The multiplier fields are copied from the stream's m_Buffer3 display
                            // data onto the DTO. For example, channel 2's DTO gets the
                            // MultiplierChanged flag, Multiplier and LastSampleIndex of stream 2.
                            item.Value.MultiplierChanged = memoryBuffer.GetUIDisplayPointData.MultiplierChanged;
                            item.Value.Multiplier = memoryBuffer.GetUIDisplayPointData.Multiplier;
                            item.Value.LastSampleIndex = memoryBuffer.GetUIDisplayPointData.LastSampleIndex;
                        }

                        // The converted dictionary replaces the raw value under the same key, so
                        // the response carries DTOs instead of ShortDisplayPoint objects.
                        data[PolingBucketEnum.ProbingChannelData] = alldisplayPoints;

                    }
                }
            }
            catch (Exception exp)
            {
                // Conversion errors are logged at Info level and swallowed, so GetPolingBucketData
                // still returns 200 with whatever the entry holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(exp));
            }
        }

        /// <summary>
        /// to Save FOD Test Data
        /// </summary>
        /// <param name="saveFodDataImg"></param>
        [HttpPut("SaveFODTestData")]
        public bool SaveFODTestData(FODScreenCapture saveFodDataImg)
        {
            try
            {
                // Passes the screen capture model to the model for saving and returns its bool
                // result as is.
                return ControllerHelper.C3Engine._TestConfigurationModel.SaveFODTestData(saveFodDataImg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                // An exception is reported to the client as false, with the details only in the
                // debug log.
                return false;
            }
        }

        /// <summary>
        /// Serves CommonHelper.CoilFilter directly, without going through the engine. An empty list
        /// is returned on failure.
        /// </summary>
        [HttpGet("GetCoilFilter")]
        public List<string> GetCoilFilter()
        {
            try
            {
                return QiDataResultsModel.CommonHelper.CoilFilter;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return new List<string>();
        }

        /// <summary>
        /// Same pattern as GetCoilFilter, reading CommonHelper.PositionFilter instead.
        /// </summary>
        [HttpGet("GetPositionFilter")]
        public List<string> GetPositionFilter()
        {
            try
            {
                return QiDataResultsModel.CommonHelper.PositionFilter;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return new List<string>();
        }
        /// <summary>
        /// To get capabilites
        /// </summary>
        [HttpGet("GetCapabilities")]
        public GetCapabilitiesModel GetCapabilities()
        {
            try
            {
                // In C3_TPT and C3_TPR the model's GetCapabilities runs. Every other mode uses
                // GetCapabilitiesMPP on the same model.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                {
                    return ControllerHelper.C3Engine._TestConfigurationModel.GetCapabilities();
                }
                return ControllerHelper.C3Engine._TestConfigurationModel.GetCapabilitiesMPP();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }

        /// <summary>
        /// To stopreading capabilites
        /// </summary>

        [HttpGet("Stopreadingcapabilities")]
        public void Stopreadingcapabilities()
        {
            try
            {
                // Asks the model to stop reading capabilities. Failures are only logged.
                ControllerHelper.C3Engine._TestConfigurationModel.Stopreadingcapabilities();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To put Selected FOD Spec Mode
        /// </summary>
        [HttpPut("PutSelectedFODSpecMode/{IsFOD_1_3Enabled}")]
        public void PutSelectedFODSpecMode(Boolean IsFOD_1_3Enabled)
        {
            try
            {
                // The route value must parse as a bool, e.g. PutSelectedFODSpecMode/true passes
                // true. Any other value fails binding, and [ApiController] returns 400.
                ControllerHelper.C3Engine._TestConfigurationModel.PutSelectedFODSpecMode(IsFOD_1_3Enabled);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To save certificate.
        /// </summary>
        [HttpGet("GetSaveCertificate")]
        public string GetSaveCertificate()
        {
            try
            {
                // Returns the model's string for the save request, or an empty string on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetSaveCertificate();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));

            }
            return string.Empty;
        }

        /// <summary>
        /// To get read certificate.
        /// </summary>
        [HttpGet("GetReadCertificate")]
        public CertificateModel GetReadCertificate(string Dutname)
        {
            try
            {
                // Dutname has no route segment, so it is bound from the query string, e.g.
                // GetReadCertificate?Dutname=X.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetReadCertificate(Dutname);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));

            }
            return null;
        }

        /// <summary>
        /// To Stop reading certificate.
        /// </summary>

        [HttpGet("GetStopreadingCertificate")]
        public void GetStopreadingCertificate()
        {
            try
            {
                // Stopping the certificate read is a GET with no arguments. Failures are only
                // logged.
                ControllerHelper.C3Engine._TestConfigurationModel.GetStopreadingCertificate();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// To get stored re-calculated TBS(calculation bytes).
        /// </summary>
        [HttpGet("GetTBSCalculationBytes")]
        public string GetTBSCalculationBytes()
        {
            try
            {
                // Returns the stored TBS calculation bytes as a string, in whatever format the
                // model produces. An empty string is returned on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetTBSCalculationBytes();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

            return string.Empty;
        }

        /// <summary>
        /// To get stored CertificateChainHash.
        /// </summary>

        [HttpGet("GetCertificateChainHashBytes")]
        public string GetCertificateChainHashBytes()
        {
            try
            {
                // Same pattern for the certificate chain hash: the model's string, or an empty
                // string on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetCertificateChainHashBytes();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

            return string.Empty;
        }

        /// <summary>
        /// To get Validator Test Execution Result
        /// </summary>
        [HttpGet("GetValidatorTestExecutionResult/{testName}")]
        public string GetValidatorTestExecutionResult(string testName)
        {
            try
            {
                // Two routes call two model methods, this one and its _1_2_4 variant. Both take
                // the test name from the route.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetValidatorTestExecutionResult(testName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return string.Empty;
        }

        /// <summary>
        /// To get Validator Test Execution Result
        /// </summary>
        [HttpGet("GetValidatorTestExecutionResult_1_2_4/{testName}")]
        public string GetValidatorTestExecutionResult_1_2_4(string testName)
        {
            try
            {
                return ControllerHelper.C3Engine._TestConfigurationModel.GetValidatorTestExecutionResult_1_2_4(testName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return string.Empty;
        }

        [HttpPut("PutAutomationTestResult")]
        public void PutAutomationTestResult()
        {
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

        }

        /// <summary>
        /// To put Clear BUT SDF.
        /// </summary>
        [HttpPut("PutClearBsutSdf")]
        public void PutClearBsutSdf()
        {
            try
            {
                // Asks the model to clear the BSUT SDF data. No body or route values are used.
                ControllerHelper.C3Engine._TestConfigurationModel.PutClearBsutSdf();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        /// <summary>
        /// Accepts a form upload named PrmcPoolData and saves it as PrmcPoolData.csv under
        /// FWHost.DirSignalPath. It then hands that path to the model and returns the model's
        /// string result.
        /// </summary>
        [HttpPost("PostPrmcPoolData")]
        public string PostPrmcPoolData(IFormFile PrmcPoolData)
        {
            try
            {
                // The path joins DirSignalPath and the file name with a backslash. Because the
                // name is fixed, each upload replaces the previous file.
                string filePath = FWAppObj.FWHost.DirSignalPath + @"\PrmcPoolData.csv";
                // The old file is deleted before the upload is checked. An empty upload, or a
                // missing one whose Length access throws, therefore leaves no file at this path.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                if (PrmcPoolData.Length > 0)
                {
                    // FileMode.Create creates the file or truncates an existing one. The using
                    // block closes the stream before the model reads the path.
                    using (var stream = new FileStream(filePath, FileMode.Create))
                    {
                        PrmcPoolData.CopyTo(stream);
                    }
                }
                // The model is called even for an empty upload, with the path of a file that was
                // just deleted.
                return ControllerHelper.C3Engine._TestConfigurationModel.PostPrmcPoolData(filePath);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            // Returns an empty string when anything above throws.
            return string.Empty;
        }

        /// <summary>
        /// To handle the CTS or Simple Mode from the user selection in test case screen
        /// </summary>
        /// <param name="selectedMode"></param>
        [HttpPut("PutSelectedTestMode/{selectedMode}")]
        public void PutSelectedTestMode(bool selectedMode)
        {
            try
            {
                // The bool from the route is passed to CTSorSimpleMode as is. The model decides
                // which value selects which mode.
                ControllerHelper.C3Engine._TestConfigurationModel.CTSorSimpleMode(selectedMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }

        }

        /// <summary>
        /// To Return Testcase all Result G files for GPROJ Report
        /// </summary>

        [HttpGet("GetGProjReportFolders")]
        public Object GetGProjReportFolders()
        {
            try
            {
                // The folders come from CommonHelper, not the engine, as an untyped object
                // serialized as is. Null is returned on failure.
                return QiDataResultsModel.CommonHelper.GetGProjReportFolders();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                return null;
            }
        }


        /// <summary>
        /// To Load GPROJ File 
        /// </summary>
        /// <param name="gProj">GPROJ File Path</param>

        [HttpPut("PutloadGProj")]
        public ResultAndDescription PutloadGProj(GProj gProj)
        {
            try
            {
                // Loads the GProj described in the body through CommonHelper and returns its
                // ResultAndDescription, or null on failure.
                return QiDataResultsModel.CommonHelper.LoadGProj(gProj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                return null;
            }
        }

        /// <summary>
        /// To Generate GPROJ Report
        /// </summary>
        /// <param name="gProj">ProjectPath and GPROJ folder path in GPROJ object</param>

        [HttpPut("PutGProjFinalReport")]
        public ResultAndDescription PutGProjFinalReport(GProj gProj)
        {
            try
            {
                // Only the body's gProjFilePath is used. A null body throws here, and the client
                // gets null.
                return QiDataResultsModel.CommonHelper.PutGProjFinalReport(gProj.gProjFilePath);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
                return null;
            }
        }

        [HttpPut("PutHaltTimer")]
        public void PutHaltTimer()
        {
            try
            {
                // Clears QIHelper.IsTimerReq. No action in this controller sets it back to true.
                QIHelper.IsTimerReq = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }

        [HttpPut("Putuploadedtestsequence")]
        public void Putuploadedtestsequence()
        {
            try
            {
                // Resets FWHost.ParentReprtFolder to an empty string and does nothing more.
                FWAppObj.FWHost.ParentReprtFolder = "";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }


        /// <summary>
        /// To load the ESDF file
        /// </summary>
        [HttpPut("PutEsdfData")]
        public void PutEsdfData(ESDFModel esdfRuntimeData)
        {
            try
            {
                // Loads ESDF data through the same model method that PutProjectFolder and
                // UpdateProjectConfiguration call.
                ControllerHelper.C3Engine._TestConfigurationModel.PutEsdfData(esdfRuntimeData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
        }


        /// <summary>
        /// To Verify above created ESDF object
        /// </summary>
        /// <returns>validation Response</returns>
        [HttpPut("PutVerifyEsdfData")]
        public HelperMethods.EsdfDataResponse PutVerifyEsdfData(ESDFModel eSDFdata)
        {
            try
            {
                // The verification result comes back as a HelperMethods.EsdfDataResponse, or null
                // on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.PutVerifyEsdfData(eSDFdata);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }

        /// <summary>
        /// Returns the necessary configuration models from the application.
        /// </summary>
        /// <returns>The ESDF form model and Project configuration model.</returns>
        [HttpGet("GetProjectConfiguration")]
        public CompleteProjectConfiguration GetProjectConfiguration(bool IsNewProjCreation = false)
        {
            try
            {
                // With IsNewProjCreation=true from the query string, the result of
                // GetInstance(true) is returned without being stored in
                // AppController.projectConfiguration. PutProjectFolder, by contrast, stores it.
                if (IsNewProjCreation)
                {
                    return CompleteProjectConfiguration.GetInstance(true);
                }

                // Otherwise the currently stored configuration is returned. This may be the
                // instance that PutProjectFolder or GetC3TPTProfileMode last put there.
                return AppFrameWork.AppController.projectConfiguration;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return null;
        }


        /// <summary>
        /// Update esdf model
        /// </summary>
        /// <param name="projFolder">UI configuration object for ESDF model</param>
        [HttpPut("UpdateProjectConfiguration")]
        public void UpdateProjectConfiguration(Object projFolder)
        {
            try
            {
                // The body is handled as in PutProjectFolder, but without the project section and
                // without first resetting projectConfiguration, so this edits the configuration
                // already stored.
                JObject json = projFolder as JObject;

                if (json == null)
                    return;

                ESDFModel esdfModel = null;
                TesterInputConfiguration testerConfigurationModel = null;
                ReportFieldConfiguration reportFieldConfigurationModel = null;

                // As in PutProjectFolder, one conversion failure stops the later conversions and
                // is logged at Info level, leaving the rest null.
                try
                {
                    if (json.ContainsKey("EsdfConfigurationModel"))
                        esdfModel = json["EsdfConfigurationModel"].ToObject<ESDFModel>();
                    if (json.ContainsKey("TesterConfigurationModel"))
                        testerConfigurationModel = json["TesterConfigurationModel"].ToObject<TesterInputConfiguration>();
                    if (json.ContainsKey("ReportConfigurationModel"))
                        reportFieldConfigurationModel = json["ReportConfigurationModel"].ToObject<ReportFieldConfiguration>();
                }
                catch (Exception exp)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(exp));
                }

                // All three sections must be present, or nothing is changed. The host mode and
                // DecodedSpecmode are not touched here.
                if (esdfModel != null && testerConfigurationModel != null && reportFieldConfigurationModel != null)
                {
                    // The steps run in order without rollback. If SetTesterConfig throws, the ESDF
                    // data stored on this line stays applied.
                    ControllerHelper.C3Engine._TestConfigurationModel.PutEsdfData(esdfModel);
                    AppFrameWork.AppController.projectConfiguration.SetTesterConfig(testerConfigurationModel);
                    AppFrameWork.AppController.projectConfiguration.SetReportConfig(reportFieldConfigurationModel);

                    // Runs after the three sections are stored, as at the end of PutProjectFolder.
                    ControllerHelper.C3Engine._TestConfigurationModel.UpdateProjectConfigStaticFields();
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + exp.Message));
            }
        }

        /// <summary>
        /// To Send the curremt execution state to the UI if the execution was interrupted
        /// </summary>
        /// <returns>HostState object as string</returns>
        [HttpGet("GetTestExecutionState")]
        public string GetTestExecutionState()
        {
            try
            {
                // Reads the host's execution state, and the caller receives its ToString() text.
                // An empty string is returned when reading it throws.
                HostState hostState = FWAppObj.FWHost.TestExecutionState;
                return hostState.ToString();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message));
            }
            return string.Empty;
        }
        /// <summary>
        /// To get Default PrmcPoolData for Generation 444 and WT12.
        /// </summary>
        /// <return> file path as string</return>
        [HttpGet("GetDefaultPrmcPoolData")]
        public string GetDefaultPrmcPoolData()
        {
            try
            {
                // Returns the model's file path string for the default PRMC pool data, or an empty
                // string on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetDefaultPrmcPoolData();
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + exp.Message));
            }
            return string.Empty;
        }

        /// <summary>
        /// To get the Configurable Input Data for Random and User Defined mode in RuntimeConfiguration Popup
        /// </summary>
        /// <returns>NonceOrRandomInput object as string</returns>
        [HttpGet("GetRandomConfigurableData")]
        public string GetRandomConfigurableData()
        {
            try
            {
                // Returns the model's string for the random and user-defined input data, or an
                // empty string on failure.
                return ControllerHelper.C3Engine._TestConfigurationModel.GetRandomConfigurableData();
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + exp.Message));
            }
            return string.Empty;
        }

        /// <summary>
        /// To put the Path for a Nonce Input file  which will be taken as an Input in User Defined Mode and validation result will be returned 
        /// </summary>
        /// <param name="NonceData">Path of Nonce File</param>
        /// <returns>Returns validation response</returns>
        [HttpPost("UpdateNonceConfiguration")]
        public string UpdateNonceConfiguration(Microsoft.AspNetCore.Http.IFormFile NonceData)
        {
            // result starts empty, so a null or zero-length upload returns an empty string without
            // calling the model.
            string result = string.Empty;
            try
            {
                if (NonceData != null)
                {
                    if (NonceData.Length > 0)
                    {
                        string filedata = string.Empty;
                        // The whole upload is read as text, and its content, not a path, is handed
                        // to PutNonceData. The reader is disposed before that call.
                        using (StreamReader reader = new StreamReader(NonceData.OpenReadStream()))
                        {
                            filedata = reader.ReadToEnd();
                        }
                        result = ControllerHelper.C3Engine._TestConfigurationModel.PutNonceData(filedata);
                    }
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, (System.Reflection.MethodBase.GetCurrentMethod().Name + " - Exception: " + exp.Message));
                // A failure also yields an empty string, so the client cannot tell it apart from a
                // missing upload.
                return string.Empty;
            }
            return result;
        }
        /// <summary>
        /// To putRuntimeConfiguration data
        /// </summary>
        /// <param name="runtimeConfigParams"></param>
        [HttpPut("RuntimeConfigurations")]
        public void UpdateRuntimeConfigurations(RuntimeConfiguration runtimeConfigParams)
        {
            try
            {
                // The route is RuntimeConfigurations while the action is
                // UpdateRuntimeConfigurations. The body is passed as is to the model's
                // RuntimeConfiguraitons method.
                ControllerHelper.C3Engine._TestConfigurationModel.RuntimeConfiguraitons(runtimeConfigParams);
            }
            catch (Exception ex)
            {
                // This catch logs through StaticHelpers.GetCurrentClassMethodName instead of the
                // name-plus-message format used elsewhere.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        #endregion
    }
}
