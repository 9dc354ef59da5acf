using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using AppFrameWork;
using C3WebApp.Helpers;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace C3WebApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class ResultsController : ControllerBase
    {
        /// <summary>
        /// To provide the test results after receiving test stop command
        /// </summary>
        /// <returns>TestExecutionPollModel</returns>
        /// <response code="200">Returns TestExecutionPollModel returned from QiDataResultsModel </response>
        /// <response code="400">Returns TestExecutionPollModel as null returned from QiDataResultsModel</response> 
        /// <response code="401">User is not authorized for the operation</response> 
        /// <response code="500">Request processing resulted in exception</response> 
        [HttpGet("GetTestResults")]
        public TestExecutionPollModel GetTestResults()
        {
            // Any failure is logged and answered with an empty model, so callers see an empty
            // result rather than an error status.
            try
            {
                return ControllerHelper.C3Engine._ResultsControllerModel.GetTestResults();
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return new TestExecutionPollModel();
            }
        }


        /// <summary>
        /// To get the status of the tests in the execution stack
        /// </summary>
        /// <returns>Dictionary with start time and stack title</returns>
        /// <response code="200">Returns a Dictionary of strings</response>
        /// <response code="400">Bad Request</response> 
        /// <response code="401">User is not authorized for the operation</response> 
        /// <response code="500">Request processing resulted in exception</response>  
        [HttpGet("GetTestStatus")]
        public Dictionary<string, string> GetTestStatus()
        {
            // On failure an empty dictionary is returned, so an empty result can mean either no
            // tests or an error.
            try
            {
                return ControllerHelper.C3Engine._ResultsControllerModel.GetTestStatus();
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, MethodBase.GetCurrentMethod().Name + " - Exception: " + Ex.Message);
                return new Dictionary<string, string>();
            }
        }
    }
}
