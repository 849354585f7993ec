/*
 * Gives console controllers the signed-in user. Each read of CurrentUser builds a new MC_User from
 * the authentication claims, and ManageController uses it for role checks.
 */
using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Provider
{
    public class ConsoleController : Controller
    {
        protected MC_User CurrentUser
        {
            get
            {
                // Anonymous requests get null. Otherwise all ten claims must exist, because
                // FindFirst returns null for a missing one and .Value then throws. The Guid, int
                // and DateTime parses also throw on malformed text.
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var user = new MC_User();
                    user.RoleId = Guid.Parse(User.FindFirst("RoleId").Value);
                    user.UserId = Guid.Parse(User.FindFirst("UserId").Value);
                    user.CompanyId = Guid.Parse(User.FindFirst("CompanyId").Value);
                    user.OrganizaId = Guid.Parse(User.FindFirst("OrganizaId").Value);
                    user.FullName = User.FindFirst("FullName").Value;
                    user.Email = User.FindFirst("Email").Value;
                    user.RoleType = int.Parse(User.FindFirst("RoleType").Value);
                    user.Credit = int.Parse(User.FindFirst("Credit").Value);
                    user.Pic = User.FindFirst("Pic").Value;
                    user.CreateTime = DateTime.Parse(User.FindFirst("CreateTime").Value);
                    return user;
                }
                else return null;
            }
        }
    }
}
