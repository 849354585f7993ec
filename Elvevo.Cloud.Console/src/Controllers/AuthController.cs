/*
 * Issues an access token for the signed-in console user through an action that requires
 * authorization and an anti-forgery token. It reads the user's identifiers from CurrentUser,
 * passes them to Comm.Auths.GetAccessToken, and wraps the returned value in a Result.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Entity;

namespace Elvevo.Cloud.Console.Controllers
{
    [Authorize]
    [ValidateAntiForgeryToken]
    public class AuthController : ConsoleController
    {
        public async Task<Result> GetToken()
        {
            var UserId = string.Empty;
            var CompanyId = string.Empty;
            var RoleId = string.Empty;
            var OrganizaId = string.Empty;
            var RoleType = 0;

            // If CurrentUser is null, every identifier stays an empty string and RoleType stays 0,
            // and a token is still requested with those values.
            if (CurrentUser != null)
            {
                UserId = CurrentUser.UserId.ToString();
                CompanyId = CurrentUser.CompanyId.ToString();
                RoleId = CurrentUser.RoleId.ToString();
                OrganizaId = CurrentUser.OrganizaId.ToString();
                RoleType = CurrentUser.RoleType;

            }
            var ret = await Comm.Auths.GetAccessToken(UserId, CompanyId, RoleId, OrganizaId, RoleType, 2);
            return new Result(200, "", null, ret, false);
        }
    }
}
