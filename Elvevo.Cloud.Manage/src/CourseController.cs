/*
 * Serves the course browse, authorization and analysis pages to signed-in users. Each action reads
 * string settings by key through Config.GetConfigString, hands them to its view through ViewBag
 * and returns the view named after the action.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Comm;
namespace Elvevo.Cloud.Manage.Controllers
{
   /// <summary>
    /// 课程
    /// </summary>
    [Authorize]
    public class CourseController : ManageController
    {

        /// <summary>
        /// 浏览
        /// </summary>
        /// <returns></returns>
        public IActionResult Index()
        {
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            // Only Index passes the value under config.course.coursetypepath, so
            // ViewBag.courseTypePath reads as null in the Empower and Analysis views.
            ViewBag.courseTypePath = Config.GetConfigString("config.course.coursetypepath");
            return View();
        }

        /// <summary>
        /// 授权
        /// </summary>
        /// <returns></returns>
        public IActionResult Empower()
        {
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            return View();
        }

        /// <summary>
        /// 分析
        /// </summary>
        /// <returns></returns>
        public IActionResult Analysis()
        {
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            return View();
        }

       
    }
}
