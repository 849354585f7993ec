/*
 * Base for REST API controllers. CurrentUser turns the caller's claims into a fresh MC_User
 * holding only ids and role type, and CheckInterApi lets an action stop early when no Secret
 * setting is configured.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Provider
{
    public class RestApiController : Controller
    {
        protected MC_User CurrentUser
        {
            get
            {
                // Null for anonymous callers. Otherwise all five claims are required, since First
                // throws InvalidOperationException when none matches. Fields not read here, such
                // as FullName or Email, keep their defaults.
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var userid = HttpContext.User.Claims.First(c => c.Type == "UserId").Value;
                    var companyid = HttpContext.User.Claims.First(c => c.Type == "CompanyId").Value;
                    var roleid = HttpContext.User.Claims.First(c => c.Type == "RoleId").Value;
                    var organizaid = HttpContext.User.Claims.First(c => c.Type == "OrganizaId").Value;
                    var roletype = HttpContext.User.Claims.First(c => c.Type == "RoleType").Value;

                    var user = new MC_User();
                    user.CompanyId = Guid.Parse(companyid);
                    user.UserId = Guid.Parse(userid);
                    user.RoleId = Guid.Parse(roleid);
                    user.RoleType = int.Parse(roletype);
                    user.OrganizaId = Guid.Parse(organizaid);
                    return user;
                }
                else return null;
            }
        }

        /// <summary>
        /// 接口须已配置令牌密钥（Config 中的 Secret）
        /// </summary>
        protected void CheckInterApi()
        {
            // A null or empty setting fails in the same way, so callers should invoke this before
            // doing any work.
            if (string.IsNullOrEmpty(Comm.Config.GetConfigString("Secret")))
                throw new InvalidOperationException("Secret is not configured.");
        }
    }
}
