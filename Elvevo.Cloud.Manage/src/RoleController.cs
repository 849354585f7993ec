/*
 * Returns the Index view to authenticated users, with the configured site field placed in ViewBag.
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
	public class RoleController : ManageController
	{
		/// <summary>
		/// Only authenticated callers reach this, because of the class-level [Authorize].
		/// </summary>
		public IActionResult Index()
		{
			ViewBag.SiteField = Config.GetConfigString("Site:Site:Field");

			return View();
		}
	}
}
