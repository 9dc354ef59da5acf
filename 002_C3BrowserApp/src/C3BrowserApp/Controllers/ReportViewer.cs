/*
 * Serves stored JSON test reports to the client. One action lists the report files under the
 * Report folder of the application data folder; the others return file contents for given paths
 * and sign or verify a TestReport. Every action hands its work to ControllerHelper, so this
 * controller only maps routes and request bodies.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static QiDataResultsModel.CommonHelper;

namespace C3BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class ReportViewer : ControllerBase
    {
        [HttpGet("GetJsonFilesTree")]
        public JsonReportViewer GetJsonFilesTree()
        {

            string directPath =FWAppObj.FWHost.AppDataFolder +"Report";
            return ControllerHelper.allJsonPaths_Generic(directPath, 0);
        }

        [HttpPost("PostJsonFilePath")]
        public List<string> PostJsonFilePath([FromBody] List<string> jsonPaths)
        {
            return ControllerHelper.passJsonContent(jsonPaths);
        }
        [HttpPost("PostJsonFile")]
        public TestReport PostSignJsonFile([FromBody] TestReport unsignedFile)
        {
            // Both signing and verification take the whole report in the request body, so the
            // client sends the full TestReport each time.
            return ControllerHelper.SignJSONFile(unsignedFile);

        }
        [HttpPost("PostVerifyJsonSign")]
        public bool PostVerifyJsonSign([FromBody] TestReport signedFile)
        {
            return ControllerHelper.ValidateJSONSignature(signedFile);

        }
    }


}
