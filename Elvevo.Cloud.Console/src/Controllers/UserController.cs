/*
 * Renders two pages, the user home and password change, for signed-in users only; each action
 * first copies the configured LS_BaseAddree setting into ViewBag.AddressApi.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Provider;
using System;

namespace Elvevo.Cloud.Console.Controllers
{
    /// <summary>
    /// 个人信息管理
    /// </summary>
    [Authorize]
    public class UserController : ConsoleController
    {

        /// <summary>
        /// 用户首页
        /// </summary>
        /// <returns></returns>
        public IActionResult Index()
        {
            // ViewBag must be filled before View() so the rendered page can read AddressApi.
            ViewBag.AddressApi = Config.GetConfigString(ConfigDefine.LS_BaseAddree);
            return View();
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        public IActionResult Pwd()
        {
            // Same setting as Index, so both pages get an identical value.
            ViewBag.AddressApi = Config.GetConfigString(ConfigDefine.LS_BaseAddree);
            return View();
        }
    }
}
