/*
 * Renders the notes page for signed-in users and passes the configured API address to the view
 * through ViewBag.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.Console.Controllers
{
    [Authorize]
    public class NoteController : ConsoleController
    {
        public IActionResult Index()
        {
            ViewBag.ApiAddress = Config.GetConfigString("ApiAddress");
            return View();
        }
    }
}
