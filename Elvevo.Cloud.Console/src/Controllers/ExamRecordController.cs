/*
 * Serves the Index and Show pages to authorized users. Each action passes the WebApi configuration
 * string to its default view through ViewBag.WebApi.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Provider;
using System;


namespace Elvevo.Cloud.Console.Controllers
{
    [Authorize]
    public class ExamRecordController : ConsoleController
    {
        public IActionResult Index()
        {
            ViewBag.WebApi = Comm.Config.GetConfigString("WebApi");
            return View();
        }

        public IActionResult Show()
        {
            ViewBag.WebApi = Comm.Config.GetConfigString("WebApi");
            return View();
        }
    }
}
