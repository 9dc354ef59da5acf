/*
 * Exposes certificate and challenge-authentication operations over HTTP by passing each request
 * body to the authentication model on ControllerHelper.C3Engine and wrapping its result in a
 * response. The controller keeps no state of its own; every action shares that one engine-owned
 * model.
 */
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QiDataResultsModel.Models;


namespace C3BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class AuthenticationPanelController : ControllerBase
    {      
        [HttpPost("certbytes")]
        public ActionResult certbytes([FromBody] CertRawData certRawData)
        {
            return Ok(ControllerHelper.C3Engine._AuthenticationModel.certbytes(certRawData));
        }

        [HttpPost("certfields")]
        public ActionResult<CertRawData> certfields([FromBody] AuthCertificate authCert)
        {
            // Starts from an empty result so that, if certfields throws before assigning, the
            // error flag is set on this fresh object instead.
            var method = new CertRawData();
            try
            {             
                method = ControllerHelper.C3Engine._AuthenticationModel.certfields(authCert);
                if (!method.ErrorCert)
                    return Ok(method);
            }
            catch (Exception)
            {
                method.ErrorCert = true;                
            }
            // Failures still return 200 OK, so callers must check ErrorCert rather than the status
            // code.
            return Ok(method);
        }

        [HttpPost("downloadcertManufac")]
        public ActionResult downloadcert([FromBody] CertRawData certRawData)
        {
            var certBytes = ControllerHelper.C3Engine._AuthenticationModel.downloadcert(certRawData);
            // The bytes are copied into an array-backed stream and sent as a binary download; the
            // route, not the method name, selects this action.
            var memoryStream = new MemoryStream(certBytes.ToArray());
            return new FileStreamResult(memoryStream, "application/octet-stream");
            

        }

        [HttpPost("downloadcertProduct")]
        public ActionResult DownloadCertificateProduct([FromBody] CertRawData certRawData)
        {            
            var certBytes = ControllerHelper.C3Engine._AuthenticationModel.DownloadCertificateProduct(certRawData);
            var memoryStream = new MemoryStream(certBytes.ToArray());
            return new FileStreamResult(memoryStream, "application/octet-stream");

            
        }


        [HttpGet("random-nonce")]
        public ActionResult FetchRandomNonce()
        {
            return Ok(ControllerHelper.C3Engine._AuthenticationModel.FetchRandomNonce());
        }

        [HttpPost("validatechallengeauth")]
        public ActionResult validatechallengeauth([FromBody] AuthChallegeData authChallegeData)
        {
            var TBSAuthBytes = new List<byte>();
            // The out argument replaces the empty list created above with the bytes the model
            // produced.
            var valResult = ControllerHelper.C3Engine._AuthenticationModel.validatechallengeauth(authChallegeData, out TBSAuthBytes);
            // Those bytes are turned into a string and returned alongside the validation result.
            return Ok(new CertValidationResult() { TBSAuthBytes = AppFrameWork.StaticHelpers.GetStringFromBytes(TBSAuthBytes), ValidationResult = valResult });
        }
    }
}
