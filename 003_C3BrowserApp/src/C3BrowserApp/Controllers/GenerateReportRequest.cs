using Newtonsoft.Json.Linq;

namespace C3BrowserApp.Controllers
{
    public class GenerateReportRequest
    {
        /// <summary>
        /// Must contain at least one property; an empty object gets 400.
        /// </summary>
        public JObject mergedJSONData { get; set; }
        // Selected report formats such as "PDF", "HTML"
        public string[] requiredReports { get; set; }
    }

}
