/*
 * Serves the Index and Examina pages to authorized users. Both actions copy the WebApi
 * configuration string into ViewBag.WebApi, then return their default view without adding any
 * other data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.Console.Controllers
{
    [Authorize]
    public class ExamController : ConsoleController
    {
        public IActionResult Index()
        {
            ViewBag.WebApi = Comm.Config.GetConfigString("WebApi");
            return View();
        }

        public IActionResult Examina()
        {
            ViewBag.WebApi = Comm.Config.GetConfigString("WebApi");
            return View();
        }
    }
}
