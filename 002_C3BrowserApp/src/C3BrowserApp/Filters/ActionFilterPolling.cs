using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace C3BrowserApp.Filters
{
	/// <summary>
	/// Action filter utilized for API calls that are meant to be done frequently on an iteration.
	/// </summary>
    public class ActionFilterPolling : Attribute, IActionFilter
    {
        /// <summary>
        /// A custom filter action to introduce a 1000 milliseconds (a second) sleep for APi calls.
        /// </summary>
        /// <param name="context">The context of the Action filter as summarized in the Microsoft NetCore Web API standards.</param>
       public void OnActionExecuting(ActionExecutingContext context)
        {
            // Thread.Sleep blocks a request thread for a full second before every decorated
            // action, which throttles how often polling clients get answers.
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// On Action Execution.
        /// </summary>
        /// <param name="context">Context.</param>
        public void OnActionExecuted(ActionExecutedContext context)
        {
        }

    }
}
