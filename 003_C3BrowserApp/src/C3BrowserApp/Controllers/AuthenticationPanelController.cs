/*
 * Exposes certificate and challenge authentication endpoints over HTTP. Each endpoint passes its
 * JSON body straight to C3Engine._AuthenticationModel and shapes that model's answer into a
 * response. Every action catches any exception and logs the action name and message through
 * FWAppObj.FWHost.WriteToDebugLogger. It then answers 400 with no body, except certfields, which
 * reports failure inside a 200 response. The two download actions turn the model's byte list into
 * a raw file stream, and validatechallengeauth pairs the model's result with the byte list it
 * fills, converted to a string.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using C3BrowserApp.Models;
using System.Reflection;
using Newtonsoft.Json;
using QiDataResultsModel.Models;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using LordeLix;
using Microsoft.AspNetCore.StaticFiles;
using System.Net.Http;
using static C3WebApp.Helpers.ControllerHelper;
using WelvoTra;

using AppFrameWork.PacketStreaming.PowerData;
using Newtonsoft.Json.Serialization;

namespace C3BrowserApp.Controllers
{
    /// <summary>
    /// The [controller] token drops the Controller suffix, so the base route is
    /// api/AuthenticationPanel and the first action answers POST api/AuthenticationPanel/certbytes;
    /// [ApiController] makes a body that cannot bind answer 400 before any action runs.
    /// </summary>
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class AuthenticationPanelController : ControllerBase
    {
        [HttpPost("certbytes")]
        public ActionResult certbytes([FromBody] CertRawData certRawData)
        {
            try
            {
               
                return Ok(C3Engine._AuthenticationModel.certbytes(certRawData));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return BadRequest();
            }
        }

        [HttpPost("certfields")]
        public ActionResult<CertRawData> certfields([FromBody] AuthCertificate authCert)
        {
            // Created before the call so the catch block has an object to flag; when the model
            // throws, the caller gets this default instance with ErrorCert set to true.
            CertRawData retunCertRawData = new CertRawData();
           

            try
            {
                retunCertRawData = C3Engine._AuthenticationModel.certfields(authCert);
                // Both paths return 200: a model result with ErrorCert already true falls through
                // to the same Ok below, so clients must check ErrorCert rather than the status
                // code.
                if (!retunCertRawData.ErrorCert)
                    return Ok(retunCertRawData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                retunCertRawData.ErrorCert = true;
            }
            return Ok(retunCertRawData);
        }

        [HttpPost("downloadcertManufac")]
        public ActionResult downloadcert([FromBody] CertRawData certRawData)
        {

            try
            {
                List<byte> doenloadBytes = C3Engine._AuthenticationModel.downloadcert(certRawData);
                // FileStreamResult writes the stream to the response and disposes it afterwards;
                // no file name is given, so no Content-Disposition header is sent.
                MemoryStream stream = new MemoryStream(doenloadBytes.ToArray()); // converting bytes into stream
                return new FileStreamResult(stream, "application/octet-stream"); // returning the FileStreamResult with the stream 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return BadRequest();
            }
        }

        [HttpPost("downloadcertProduct")]
        public ActionResult DownloadCertificateProduct([FromBody] CertRawData certRawData)
        {

            try
            {
                List<byte> doenloadBytes = C3Engine._AuthenticationModel.DownloadCertificateProduct(certRawData);
                MemoryStream stream = new MemoryStream(doenloadBytes.ToArray()); // converting bytes into stream
                return new FileStreamResult(stream, "application/octet-stream"); // returning the FileStreamResult with the stream 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return BadRequest();
            }
        }

        [HttpGet("random-nonce")]
        public ActionResult FetchRandomNonce()
        {

            try
            {
                return Ok(C3Engine._AuthenticationModel.FetchRandomNonce());
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return BadRequest();
            }
        }

        [HttpPost("validatechallengeauth")]
        public ActionResult validatechallengeauth([FromBody] AuthChallegeData authChallegeData)
        {

            try
            {
                List<byte> TBSAuthbytes = new List<byte>();

                // The model fills TBSAuthbytes through the out parameter, and the list is turned
                // into a string with StaticHelpers.GetStringFromBytes so it can travel in the JSON
                // body next to the validation result.
                var validationResult = C3Engine._AuthenticationModel.validatechallengeauth(authChallegeData, out TBSAuthbytes);
                return Ok(new CertValidationResult
                {
                    TBSAuthBytes = StaticHelpers.GetStringFromBytes(TBSAuthbytes),
                    ValidationResult = validationResult
                });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message);
                return BadRequest();
            }
        }

    }
}
