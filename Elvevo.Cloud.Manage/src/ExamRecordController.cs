/*
 * Renders two exam-record pages for signed-in users, handing each view settings from Config
 * through ViewBag; Index passes both the API host and the X-TOKEN value, Mark only the host.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Provider;
using System;
using System.Net.Http;

namespace Elvevo.Cloud.Manage.Controllers
{
    /// <summary>
    /// Applies to both actions, so a request without an authenticated user is refused before either
    /// runs.
    /// </summary>
    [Authorize]
    public class ExamRecordController : ManageController
    {
        public IActionResult Index()
        {
            ViewBag.Token = Config.GetConfigString("X-TOKEN");
            ViewBag.Host = Config.GetConfigString("API");
            return View();
        }

        public IActionResult Mark()
        {
            ViewBag.Host = Config.GetConfigString("API");
            return View();
        }
    }
}
