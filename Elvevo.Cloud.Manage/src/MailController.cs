/*
 * Renders the mail page's Index view for signed-in users, first setting the configured site field
 * and mailer display values in ViewBag for the view to read.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.Manage.Controllers
{
	[Authorize]
	public class MailController : ManageController
	{
		public IActionResult Index()
		{
			ViewBag.SiteField = Config.GetConfigString("Site:Site:Field");
			ViewBag.MailDisplay = Config.GetConfigString("Site:Mailer:MailDisplay");

			return View();
		}
	}
}
