/*
 * Serves three pages to authorized users: Index, Study and Report. Each action copies the WebApi
 * configuration string into ViewBag.WebApi and then renders its default view.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Provider;
using System;

namespace Elvevo.Cloud.Console.Controllers
{
    [Authorize]
    public class CourseController : ConsoleController
    {
        public IActionResult Index()
        {
            ViewBag.WebApi = Comm.Config.GetConfigString("WebApi");
            return View();
        }
        public IActionResult Study()
        {
            ViewBag.WebApi = Comm.Config.GetConfigString("WebApi");
            return View();
        }

        public IActionResult Report()
        {
            ViewBag.WebApi = Comm.Config.GetConfigString("WebApi");
            return View();
        }
    }
}
