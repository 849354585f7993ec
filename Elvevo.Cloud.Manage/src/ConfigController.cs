/*
 * Serves four settings pages to signed-in users. Each action reads the setting under key
 * config.comminfo.path through Config.GetConfigString, puts it in ViewBag.configJson and returns
 * the view named after the action. The controller keeps no state, so the actions can run in any
 * order.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Comm;
namespace Elvevo.Cloud.Manage.Controllers
{
    /// <summary>
    /// 系统配置
    /// </summary>
    [Authorize]
    public class ConfigController : ManageController
    {

        /// <summary>
        /// 缓存配置
        /// </summary>
        /// <returns></returns>
        public IActionResult Cached()
        {
            // Views read this entry by the name configJson, so renaming it here needs the same
            // change in each view.
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            return View();
        }

        /// <summary>
        /// mail配置
        /// </summary>
        /// <returns></returns>
        public IActionResult Mail()
        {
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            return View();
        }

        /// <summary>
        /// 网站配置
        /// </summary>
        /// <returns></returns>
        public IActionResult Site()
        {
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            return View();
        }
        /// <summary>
        /// 上传配置
        /// </summary>
        /// <returns></returns>
        public IActionResult Upload()
        {
            // The controller keeps no copy of the value, so every request calls GetConfigString
            // again.
            ViewBag.configJson = Config.GetConfigString("config.comminfo.path");
            return View();
        }
    }
}
