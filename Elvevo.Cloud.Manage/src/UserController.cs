/*
 * Renders the user index view for signed-in users, handing it the configuration value stored under
 * "dd" through ViewBag.msg.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Configuration;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.Manage.Controllers
{
    /// <summary>
    /// Placed on the class, so every action here requires an authenticated user.
    /// </summary>
    [Authorize]
    public class UserController : ManageController
    {
        public IActionResult Index()
        {
            ViewBag.msg = Config.GetConfigString("dd");
            return View();
        }
    }
}
