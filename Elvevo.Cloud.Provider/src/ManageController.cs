/*
 * Redirects anonymous users and general-role users to the account page under the configured
 * WebUrl, so they can't run any action of a controller that derives from ManageController.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Entity;

namespace Elvevo.Cloud.Provider
{
    public class ManageController : ConsoleController
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (this.HttpContext.User.Identity.IsAuthenticated)
            {
                int roletype = this.CurrentUser.RoleType;
                // Zero or negative role types are rejected along with General.
                if (roletype <= 0 || roletype == (int)RoleType.General)
                    context.Result = new RedirectResult(Config.GetConfigString("WebUrl")+"Account/Index");
            }
            else context.Result = new RedirectResult(Config.GetConfigString("WebUrl")+"Account/Index");
        }
    }
}
