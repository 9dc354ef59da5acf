/*
 * Action filter attribute that holds each decorated request's thread for one second before the
 * action runs and does nothing after it.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;

namespace C3BrowserApp.Filters
{
    public class ActionFilterPolling : Attribute, IActionFilter
    {
        public void OnActionExecuting(ActionExecutingContext context)
        {
            System.Threading.Thread.Sleep(1000);
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
            // Nothing to do after an action has executed
        }
    }
}
