/*
 * Serves the home view and an error endpoint that logs the exception recorded by ASP.NET Core's
 * exception-handling feature, then answers with the static index page instead of an error view.
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using NLog;
using System;
using System.Diagnostics;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Controllers
{
    public class HomeController : Controller
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();
        public IActionResult Index()
        {
            return View();
        }

        public IActionResult Error()
        {
            _logger.Debug($"Controller error. Request path: '{HttpContext.Request.Path}'");
            // The feature exists only when exception-handler middleware re-executed this request;
            // without it logging is skipped and the page is still returned.
            IExceptionHandlerFeature exceptionHandlerFeature = HttpContext.Features?.Get<IExceptionHandlerFeature>() as IExceptionHandlerFeature;
            if (exceptionHandlerFeature != null)
            {
                var exception = exceptionHandlerFeature.Error;
                if (exception == null)
                {
                    // A feature without an exception yields a problem-details response instead of
                    // the page.
                    return Problem();
                }
                _logger.Error("Controller error: " + exception.Message);
                _logger.Debug("Stack trace: '" + exception.StackTrace + "'");
            }

            ViewData["RequestId"] = Activity.Current?.Id ?? HttpContext.TraceIdentifier;

            return File("~/index.html", "text/html");
        }
    }
}
