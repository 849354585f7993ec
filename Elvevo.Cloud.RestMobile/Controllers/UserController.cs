/*
 * Mobile API for the signed-in user's password change and for email-and-password login. Login
 * issues a bearer token and records the login IP and time. Results carry bare numeric codes: 209
 * for missing input, 212 when no user is found, 200 for success, and 201 or 211 for the
 * password-change failures.
 */
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.RestMobile.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class UserController : RestApiController
    {

        private readonly IMC_UserCore _UserCore;
        private readonly IMC_OrganizaCore _OrganizaCore;
        /// <summary>
        /// Used only to read the socket address when the request has no X-Real-IP header.
        /// </summary>
        private readonly IHttpContextAccessor _Accessor;
        public UserController(IMC_UserCore __UserCore, IMC_OrganizaCore __OrganizaCore, IHttpContextAccessor __Accessor)
        {
            _UserCore = __UserCore;
            _OrganizaCore = __OrganizaCore;
            _Accessor = __Accessor;
        }

        [Route("UpdatePwd")]
        public async Task<Result> UpdatePwd(string oldPwd, string newPwd)
        {
            if (string.IsNullOrEmpty(oldPwd) || string.IsNullOrEmpty(newPwd)) return new Result(209, "", null);

            // UpdatePwdAsync returning -1 is reported as user not found. A positive value means
            // success, and anything else gives 211.
            int res = await _UserCore.UpdatePwdAsync(CurrentUser.UserId,oldPwd,newPwd);

            if (res == -1) return new Result(201, "用户不存在", null);

            if (res > 0) return new Result(200, "修改成功", null);
            return new Result(211, "修改失败", null);
        }

        /// <summary>
        /// 用户名和密码获取用户
        /// </summary>
        /// <param name="email">邮箱</param>
        /// <param name="pwd">密码</param>
        /// <returns></returns>
        [AllowAnonymous]
        [Route("GetUserByLogin")]
        public async Task<Result> GetUserByLogin(string email, string pwd)
        {
            // Open to anonymous callers despite the class-level Authorize, since this is how a
            // token is obtained.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(pwd)) return new Result(209, "", null);
              MC_User res = await _UserCore.GetUserByMailAsync(email, pwd);

            if (res == null) return new Result(212, "", null);
               // The token is built from the user's ids and RoleType.
               var token = await Auths.GetAccessToken(res.UserId.ToString(), res.CompanyId.ToString(),
                  res.RoleId.ToString(),
                  res.OrganizaId.ToString(), res.RoleType, 360);
            // Only email, name, credit and picture are copied into the returned user. The token
            // goes out as the last Result argument.
            var user = new MC_User();
            user.Email = res.Email;
            user.FullName = res.FullName;
            user.Credit = res.Credit;
            user.Pic = res.Pic;
            //登录记录
            var loginip = Request.Headers["X-Real-IP"].FirstOrDefault();
            if (string.IsNullOrEmpty(loginip))
                loginip = _Accessor.HttpContext.Connection.RemoteIpAddress.MapToIPv4().ToString();

            res.LoginIp = loginip;
            res.LoginTime = DateTime.Now;
            // The full user record from the lookup, now carrying the IP and time, is passed for
            // the update.
            await _UserCore.UpdateLoginIPAsync(new List<MC_User>() { res });

            return new Result(200, null, user, token);
        }



    }
}
