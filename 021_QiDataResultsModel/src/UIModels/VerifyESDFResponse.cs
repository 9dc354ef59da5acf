/*
 * Models the outcome of checking an ESDF file's signature: a validity flag, a message and a map of
 * fields keyed by ESDFElement, bound to the JSON names in the attributes.
 * GetMessageBasedonSignatureVerification turns the flag into user text and copies it into
 * CommonHelper.isESDFSignatureVerified. ParseESDFDatatoFlatten parses raw JSON and hands the
 * object to JsonFlattener for a flat field map.
 */
using AppFrameWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace QiDataResultsModel.UIModels
{
    public class VerifyESDFResponse
    {
        [JsonProperty("IsSignatureValid")]
        public bool IsSignatureValid { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("ESDFFields")]
        public Dictionary<ESDFElement, object> AllESDFFields = null;


        public VerifyESDFResponse()
        {
            IsSignatureValid = false;
            Message = string.Empty;

            AllESDFFields = new Dictionary<ESDFElement, object>();
        }

        public string GetMessageBasedonSignatureVerification(bool isSignatureValid)
        {
            string returnedMessage = string.Empty;
            if(IsSignatureValid)
            {
                CommonHelper.isESDFSignatureVerified = true;
                returnedMessage = "ESDF signature verified successfully.";
            }
            else
            {
                CommonHelper.isESDFSignatureVerified = false;
                returnedMessage = "ESDF signature verification failed. File may be tampered with or contains invalid signature.";
            }
            return returnedMessage;
        }

        public Dictionary<ESDFElement, object> ParseESDFDatatoFlatten(string rawJson)
        {
            // JObject.Parse throws on malformed text or when the root is not an object, such as an
            // array, so a bad payload surfaces as an exception rather than an empty map.
            var jObject = JObject.Parse(rawJson);
            return JsonFlattener.Flatten(jObject);
        }
    }
}
