/*
 * Serves the question-collection console page to signed-in users only, and renders its default
 * view with a form id taken from configuration.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.Console.Controllers
{
    /// <summary>
    /// 问题收集控制器
    /// </summary>
    [Authorize]
    public class QuestionCollectController : ConsoleController
    {
        /// <summary>
        /// 控制台首页
        /// </summary>
        /// <returns>返回首页</returns>
        public IActionResult Index()
        {
            // Reads the notify key, so one value sets the form id for this page and both notify
            // pages.
            ViewBag.FormId = Comm.Config.GetConfigString("Notify:Index:FormId");
            return View();
        }
    }
}
