/*
 * Handles console sign-in: the login page, a captcha image, credential checking and sign-out.
 * GetVerifyCode and Verification share the captcha through one HttpOnly cookie that holds the
 * protected MD5 of the lowercased code. The image must therefore be fetched before each login
 * attempt, and each cookie serves one try. Verification checks the inputs and then the captcha. It
 * then posts the credentials to the remote API with an access token from Auths and, on a 200
 * result code, signs the returned user in with the cookie scheme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;
using System.Security.Claims;
using System.Net.Http;
using System.Security.Cryptography;

namespace Elvevo.Cloud.Console.Controllers
{
    /// <summary>
    /// 用户账号
    /// </summary>
    public class AccountController : ConsoleController
    {
        /// <summary>
        /// HttpClient 工厂
        /// </summary>
        private readonly IHttpClientFactory _clientFactory;

        /// <summary>
        /// Used by Verification to read the connection's remote address when the request has no
        /// X-Real-IP header.
        /// </summary>
        private readonly IHttpContextAccessor _accessor;

        /// <summary>
        /// 验证码cookie保护器
        /// </summary>
        private IDataProtector VerifyCodeProtector =>
            HttpContext.RequestServices.GetDataProtector(typeof(AccountController).FullName + ".VerifyCode");

        public AccountController(IHttpClientFactory __clientFactory,
            IHttpContextAccessor __Accessor)
        {
            _clientFactory = __clientFactory;
            _accessor = __Accessor;
        }


        /// <summary>
        /// 默认账号登录界面
        /// </summary>
        /// <returns></returns>
        public IActionResult Index()
        {
            /// 判断是否已经登录
            if (HttpContext.User.Identity.IsAuthenticated)
            {
                /// 跳转至控制台首页
                return Redirect("/Home/Index");
            }
            else
            {
                // Blocks until the config call finishes, so ViewBag.Area and ViewBag.TermsFileName
                // are set, or left unset, before the view renders.
                GetConfigCodeList().Wait();
                /// 跳转至用户登录页
                return View();
            }
        }
        /// <summary>
        /// 获取配置信息
        /// </summary>
        /// <returns></returns>
        private async Task GetConfigCodeList()
        {
            /// 从API接口获取TOKEN
            var token = await Auths.GetAccessToken();
            /// Httpclient 工具类
            var apiurl = string.Concat(Config.GetConfigString(GlobalVars.ApiHardCode), $"/api/Config/GetDataListByType?type=2&isCached=false");
            var request = new HttpRequestMessage(HttpMethod.Get, apiurl);
            /// 传TOKEN
            request.Headers.Add(GlobalVars.TokenName,
                string.Concat(GlobalVars.TokenExtension, token)
                );
            var client = _clientFactory.CreateClient();
            var response = await client.SendAsync(request);
            // A failed status or a result code other than 200 leaves both ViewBag values unset,
            // and the page still renders.
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsAsync<Result>();
                if (result.Code == 200)
                {
                    // JsonValue is turned into text and parsed as a list of config entries.
                    var list = JsonConvert.DeserializeObject<List<MC_Config>>($"{result.JsonValue}");
                    if (list != null)
                    {
                        // Each lookup takes the first entry whose key matches exactly (ordinal,
                        // case-sensitive); with no match the ViewBag value is null.
                        ViewBag.Area = list.Where(p => p.ConfigKey.Equals(GlobalVars.CommParamArea)).FirstOrDefault()?.ConfigValue;
                        ViewBag.TermsFileName = list.Where(p => p.ConfigKey.Equals(GlobalVars.TermsFileName)).FirstOrDefault()?.ConfigValue;
                    }
                }
            }
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <returns>Task<ActionResult></returns>
        public async Task<ActionResult> GetVerifyCode()
        {
            return await Task.Run(() =>
            {
                VerifyCode vc = new VerifyCode();
                // Lowercasing before hashing makes the check case-insensitive: an image showing
                // "Ab3k" stores MD5("ab3k"), and a typed "AB3K" is lowered to the same hash in
                // Verification.
                string code = vc.CreateVerifyCode();

                /// 注：问题新增（验证码大小写）
                /// 添加验证码cookie
                HttpContext.Response.Cookies.Append(GlobalVars.VerificationCodeCookie,
                    VerifyCodeProtector.Protect(Utils.MD5(code.ToLower())),
                    new CookieOptions { HttpOnly = true });

                // A second VerifyCode instance draws the image of the same code, which is returned
                // as JPEG bytes.
                return File(new VerifyCode().CreateImageOnPage(code), @"image/jpeg");
            });
        }

        /// <summary>
        /// 登录用户账户验证
        /// </summary>
        /// <returns>Task<ActionResult></returns>
        [ValidateAntiForgeryToken]
        public async Task<Entity.Result> Verification(string email, string pwd, string code)
        {
            // The empty checks run before the cookie is touched, so a missing email, password or
            // code does not use up the captcha.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(pwd))
            {
                return new Result((int)ResultCode.Illegal_Paramete, "用户名或密码不能为空");
            }

            /// 验证码是否为空
            if (string.IsNullOrEmpty(code))
            {
                return new Result((int)ResultCode.Illegal_Paramete, "验证码不能为空");
            }
            /// 验证码加密处理
            code = Utils.MD5(code.ToLower());
            // Stays null when the cookie is absent, and the check below treats that as a wrong
            // code.
            string vVal = "";
            // The cookie is read and then deleted in the same response before any comparison, so
            // every attempt, right or wrong, needs a fresh captcha image.
            HttpContext.Request.Cookies.TryGetValue(GlobalVars.VerificationCodeCookie, out vVal);
            /// 验证码只能使用一次
            HttpContext.Response.Cookies.Delete(GlobalVars.VerificationCodeCookie);
            /// 如果验证码为空
            if (string.IsNullOrEmpty(vVal))
            {
                return new Result((int)ResultCode.Illegal_Paramete, "验证码错误");
            }

            try
            {
                // Unprotect throws CryptographicException when the cookie was altered, was
                // protected under another purpose string, or was made with keys missing from the
                // key ring; each of these is reported as a wrong code.
                vVal = VerifyCodeProtector.Unprotect(vVal);
            }
            catch (CryptographicException)
            {
                return new Result((int)ResultCode.Illegal_Paramete, "验证码错误");
            }

            /// 比对验证码是否相等
            if (!vVal.Equals(code))
            {
                return new Result((int)ResultCode.Illegal_Paramete, "验证码错误");
            }

            /// 获取登录用户IP
            string clientIP = Request.Headers["X-Real-IP"].FirstOrDefault();
            // X-Real-IP wins when present; otherwise the socket address is used, mapped to IPv4 so
            // that an IPv4-mapped IPv6 address is sent in dotted IPv4 form.
            if (string.IsNullOrEmpty(clientIP))
                clientIP = _accessor.HttpContext.Connection.RemoteIpAddress.MapToIPv4().ToString();
            /// 从API接口获取TOKEN
            var token = await Auths.GetAccessToken();
            /// Httpclient 工具类
            var apiurl = string.Concat(Config.GetConfigString(GlobalVars.ApiHardCode), "/api/User/GetUserByLogin");
            var request = new HttpRequestMessage(HttpMethod.Post, apiurl);
            // Credentials go in a form-encoded request body, not in the URL query.
            request.Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = email, ["pwd"] = pwd });
            /// 传TOKEN
            request.Headers.Add(GlobalVars.TokenName,
                string.Concat(GlobalVars.TokenExtension, token)
                );
            // The caller's address is passed on to the API in X-Forwarded-For.
            request.Headers.Add("X-Forwarded-For", clientIP);
            var client = _clientFactory.CreateClient();
            var response = await client.SendAsync(request);
            // A non-success HTTP status gets the same message as a real credential mismatch.
            if (!response.IsSuccessStatusCode)
            {
                return new Result((int)ResultCode.Illegal_Paramete, "用户名或密码错误");
            }

            var result = await response.Content.ReadAsAsync<Result>();
            // Only result code 200 counts as success; any other code from the API gives the
            // generic credentials error.
            if (result.Code == 200)
            {
                MC_User user = JsonConvert.DeserializeObject<MC_User>($"{result.JsonValue}");

                // A 200 result whose JsonValue yields no user still fails the login.
                if (user == null)
                {
                    return new Result((int)ResultCode.Illegal_Paramete, "用户名或密码错误");
                }

                /// 登录授权
                var claimsIdentity = new ClaimsIdentity(
                    new[]
                    {
                        new Claim("Email",  user.Email),
                        new Claim("UserId", user.UserId.ToString()),
                        new Claim("RoleId", user.RoleId.ToString()),
                        new Claim("RoleType", user.RoleType.ToString()),
                        new Claim("CompanyId", user.CompanyId.ToString()),
                        new Claim("OrganizaId", user.OrganizaId.ToString()),
                        new Claim("Credit", user.Credit.ToString()),
                        new Claim("Pic", user.Pic == null ? "" : user.Pic.ToString()),
                        new Claim("CreateTime", user.CreateTime.ToString()),
                        new Claim("xxx3", user.FullName),
                        new Claim("FullName", user.FullName),
                        }, CookieAuthenticationDefaults.AuthenticationScheme);

                var userPrincipal = new ClaimsPrincipal(claimsIdentity);

                // Writes the authentication cookie set up in Startup; the claims above become the
                // identity of later requests that carry it.
                await HttpContext.SignInAsync(
                    CookieAuthenticationDefaults.AuthenticationScheme,
                    userPrincipal
                    );

                // Returns a Result rather than a redirect, so the calling page decides where to go
                // next.
                return new Result((int)ResultCode.Success, "登录成功");
            }
            else
            {
                return new Result((int)ResultCode.Illegal_Paramete, "用户名或密码错误");
            }
        }

        /// <summary>
        /// 退出账户
        /// </summary>
        /// <returns>IActionResult</returns>
        public IActionResult SignOut()
        {
            ///注：控制器名称和方法名严格区分大小写
            string redirectUrl = Url.Action(GlobalVars.ConsoleIndex, GlobalVars.ConsoleAccount);
            // Clears the cookie scheme's ticket, then redirects to the action and controller named
            // by GlobalVars.ConsoleIndex and GlobalVars.ConsoleAccount.
            return SignOut(new AuthenticationProperties
            {
                RedirectUri = redirectUrl
            }, CookieAuthenticationDefaults.AuthenticationScheme);
        }

    }
}
