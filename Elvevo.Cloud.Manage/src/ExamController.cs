/*
 * Serves the exam browse, authorization and analysis pages to signed-in users. Each action reads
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
    /// 考试
    /// </summary>
    [Authorize]
    public class ExamController : ManageController
    {

        /// <summary>
        /// 浏览
        /// </summary>
        /// <returns></returns>
        public IActionResult Index()
        {
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            // The same key feeds Analysis; Empower skips it, so ViewBag.courseTypePath is null in
            // that view.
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
            // Unlike CourseController.Analysis, this action also supplies the course-type path to
            // its view.
            ViewBag.courseTypePath = Config.GetConfigString("config.course.coursetypepath");
            return View();
        }


    }
}
