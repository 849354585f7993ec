/*
 * Builds a signed JWT access token string, taking the signing secret from the shared Config store,
 * so Config.SetConfigString("Secret", ...) must run before a token can be issued. Missing identity
 * values are filled with fresh GUIDs. The validity window starts at the current UTC time, and the
 * token is signed with HMAC-SHA256 and serialized by JwtSecurityTokenHandler.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// Auth认证帮助类
    /// </summary>
    public class Auths
    {
        /// <summary>
        /// 请求accessToken
        /// </summary>
        /// <param name="currentUserId"></param>
        /// <param name="currentCompanyId"></param>
        /// <param name="currentRoleId"></param>
        /// <param name="currentOrganizaId"></param>
        /// <param name="currentRoleType">0.系统管理,1.个人</param>
        /// <param name="expiresMinutes"></param>
        /// <returns></returns>
        public static async Task<string> GetAccessToken(string currentUserId = null, string currentCompanyId = null, string currentRoleId = null, string currentOrganizaId = null, int currentRoleType = 0, int expiresMinutes = 2)
        {
            // The work is synchronous; Task.Run only moves it onto a thread-pool thread so callers
            // can await it.
            return await Task.Run(() =>
            {
                string authorizeSecret = Config.GetConfigString("Secret");
                string authorizeTokenIssuer = "Elvevo";
                string authorizeTokenAudience = "Elvevo";
                // With no secret configured there is no key to sign with, so an empty string is
                // returned instead of a token.
                if (string.IsNullOrEmpty(authorizeSecret))
                    return "";

                // Each missing id gets its own random GUID, so such a token carries ids that point
                // to no stored record.
                if (string.IsNullOrEmpty(currentUserId))
                    currentUserId = Guid.NewGuid().ToString();
                if (string.IsNullOrEmpty(currentCompanyId))
                    currentCompanyId = Guid.NewGuid().ToString();
                if (string.IsNullOrEmpty(currentRoleId))
                    currentRoleId = Guid.NewGuid().ToString();
                if (string.IsNullOrEmpty(currentOrganizaId))
                    currentOrganizaId = Guid.NewGuid().ToString();

                var datetimeNow = DateTime.UtcNow;//使用UTC的时间
                var claims = new[]
                {
                       new Claim("UserId", currentUserId),
                       new Claim("CompanyId", currentCompanyId),
                       new Claim("RoleId", currentRoleId),
                       new Claim("RoleType", currentRoleType.ToString()),
                       new Claim("OrganizaId", currentOrganizaId),
                       new Claim("nbf", datetimeNow.ToUniversalTime().ToString(), ClaimValueTypes.Integer64),  //Token生效开始时间
                };

                // The key is the ASCII bytes of the secret, and Encoding.ASCII turns any non-ASCII
                // character into a '?' byte.
                var key = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(authorizeSecret));
                // Issuer and audience are both "Elvevo". The window runs from now for
                // expiresMinutes, so the default of 2 puts the expiry two minutes after notBefore.
                var token = new JwtSecurityToken(issuer: authorizeTokenIssuer,
                     audience: authorizeTokenAudience,
                     claims: claims,
                     notBefore: datetimeNow,
                     expires: datetimeNow.Add(TimeSpan.FromMinutes(expiresMinutes)),
                     signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256)
                     );
                var handler = new JwtSecurityTokenHandler();
                return handler.WriteToken(token);
            });
        }
    }
}
