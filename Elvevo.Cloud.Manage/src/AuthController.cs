/*
 * Returns an access token for the signed-in user from an authorized, antiforgery-checked action.
 * Auths.GetAccessToken builds the token from the user's ids and role type.
 */
using System.Threading.Tasks;
using Elvevo.Cloud.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Configure;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.Manage.Controllers
{
    [ValidateAntiForgeryToken]
    [Authorize]
    public class AuthController : ConsoleController
    {
        public async Task<Result> GetToken()
        {
            string UserId = @"";
            string CompanyId = @"";
            string RoleId = @"";
            string OrganizaId = @"";
            int RoleType = 0;
            // Without a current user, empty ids and role type 0 are still passed on, and the token
            // call is not skipped.
            if (CurrentUser != null)
            {
                UserId = CurrentUser.UserId.ToString();
                CompanyId = CurrentUser.CompanyId.ToString();
                RoleId = CurrentUser.RoleId.ToString();
                OrganizaId = CurrentUser.OrganizaId.ToString();
                RoleType = CurrentUser.RoleType;
            }
            string token = await Auths.GetAccessToken(UserId, CompanyId, RoleId, OrganizaId, RoleType, 2);
            // The token is returned inside a Result with code 200.
            return new Result(200, "", null, token, false);
        }
    }
}
