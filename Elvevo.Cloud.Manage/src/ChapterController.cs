/*
 * Renders the chapter page and passes the CmsUrl setting, which Startup copied into Config, to the
 * view as ViewBag.JavaUrl.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.Manage.Controllers
{
    [Authorize]
    public class ChapterController : ManageController
    {
        public IActionResult Index()
        {
            ViewBag.JavaUrl = Config.GetConfigString(@"CmsUrl");
            return View();
        }
    }
}
