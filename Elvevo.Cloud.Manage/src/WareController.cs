/*
 * Renders the ware index view for signed-in users, with the same "dd" configuration value passed
 * as ViewBag.msg.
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
    [Authorize]
    public class WareController : ManageController
    {

        public IActionResult Index()
        {
            // The key is hard-coded, so this view receives the same text as UserController.Index.
            ViewBag.msg = Config.GetConfigString("dd");
            return View();
        }

    }
}
