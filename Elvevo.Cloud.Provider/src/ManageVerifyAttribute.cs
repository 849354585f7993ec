/*
 * Action filter that returns a JSON Result with code 214 in place of the action when the caller is
 * anonymous or has a RoleType claim that isn't allowed.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.Provider
{
    public class ManageVerifyAttribute : Attribute, IActionFilter
    {
        public void OnActionExecuted(ActionExecutedContext context)
        {
           
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.HttpContext.User.Identity.IsAuthenticated)
            {
               // Only values from 1 up to one below General pass, so General and anything above it
               // are refused. First throws if the claim is absent.
               int roletype = int.Parse(context.HttpContext.User.Claims.First(c => c.Type == "RoleType").Value);
                if (roletype <= 0 || roletype >= (int)RoleType.General)
                {
                    context.Result = new JsonResult(new Result(214, "", null, "", false));
                }
            }
            else context.Result = new JsonResult(new Result(214, "", null, "", false));
        }
    }
}
