/*
 * Renders three report views, Course, Exam and Users, to authenticated users, each given the
 * configured site field through ViewBag.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.Manage.Controllers
{
	[Authorize]
	public class ReportController : ManageController
	{
		/// <summary>
		/// Calling View() without a name picks the view that matches the action name, so renaming
		/// an action also changes the view it looks for.
		/// </summary>
		public IActionResult Course()
		{
			ViewBag.SiteField = Config.GetConfigString("Site:Site:Field");

			return View();
		}
		public IActionResult Exam()
		{
			ViewBag.SiteField = Config.GetConfigString("Site:Site:Field");

			return View();
		}
		public IActionResult Users()
		{
			ViewBag.SiteField = Config.GetConfigString("Site:Site:Field");

			return View();
		}
	}
}
