/*
 * Serves two console pages, Index and Show, to signed-in users only, and renders each page's
 * default view with a form id read from the Notify:Index:FormId configuration setting.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.Console.Controllers
{
    /// <summary>
    /// 通知控制器
    /// </summary>
    [Authorize]
    public class NotifyController : ConsoleController
    {
        /// <summary>
        /// 控制台首页
        /// </summary>
        /// <returns>返回首页</returns>
        public IActionResult Index()
        {
            ViewBag.FormId = Comm.Config.GetConfigString("Notify:Index:FormId");
            return View();
        }

        public IActionResult Show()
        {          
            // Show reads the same key as Index, so one setting sets the form id for both views.
            ViewBag.FormId = Comm.Config.GetConfigString("Notify:Index:FormId");
            return View();
        }
    }
}
