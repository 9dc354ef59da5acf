/*
 * Two GET endpoints that forward straight to the engine's results model: one returns the polled
 * test execution results, the other a string-to-string map of test status. The controller keeps no
 * state of its own.
 */
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;
using System.Collections.Generic;

namespace C3WebApp.Controllers
{
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]    
    public class ResultsController : ControllerBase
    {
        [HttpGetAttribute("GetTestResults")]
        public TestExecutionPollModel GetTestResults()
        {
            return ControllerHelper.C3Engine._ResultsControllerModel.GetTestResults();
        }

        [HttpGetAttribute("GetTestStatus")]
        public Dictionary<string, string> GetTestStatus()
        {
            return ControllerHelper.C3Engine._ResultsControllerModel.GetTestStatus();
        }
    }
}
