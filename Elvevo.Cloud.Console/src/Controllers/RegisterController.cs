/*
 * Serves a self-service sign-up page. Index first loads type-2 configuration from the API server
 * into a static list shared by all controller instances, and shows the form only when the
 * registration switch is set. GetVerifyCode issues a captcha image and stores a protected hash of
 * its text in an HttpOnly cookie. Registerze checks the submitted code against that cookie, reads
 * the company, role, organization and scheme values from the cached list, and forwards the sign-up
 * to the API server. Registerze depends on an earlier Index call having filled the list; otherwise
 * it fails at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;

namespace Elvevo.Cloud.Console.Controllers
{
    public class RegisterController : ConsoleController
    {
        private readonly IHttpClientFactory _clientFactory;
        /// <summary>
        /// Only GetConfigCodeList fills this list, and Index and Registerze read it. Being static,
        /// it persists across requests and controller instances.
        /// </summary>
        private static List<MC_Config> Cache_MC_Configs;
        public RegisterController(IHttpClientFactory __clientFactory)
        {
            this._clientFactory = __clientFactory;
        }
        /// <summary>
        /// Protect and Unprotect must use the same purpose string, so a cookie written through this
        /// protector can only be read back through it.
        /// </summary>
        private IDataProtector GetVerifyCodeProtector()
        {
            return this.HttpContext.RequestServices.GetDataProtector("Elvevo.Cloud.Console.RegisterController.VerifyCode");
        }
        public IActionResult Index()
        {
            // Blocks until the config list is refreshed, so the switch check below sees the newest
            // values when the fetch succeeds. If the fetch fails, the previously cached list is
            // kept.
            this.GetConfigCodeList().Wait();
            var UserRegIsOpen = Cache_MC_Configs?.Where(p => p.ConfigKey.Equals("UserRegIsOpen")).FirstOrDefault()?.ConfigValue;
            // Registration is open only when the value equals this exact literal. A missing key or
            // an unloaded list yields null, which redirects to the account page.
            if (!"是".Equals(UserRegIsOpen))
            {
                return Redirect($"/Account/Index");
            }
            return View();
        }
        private async Task GetConfigCodeList()
        {
            string token = await Auths.GetAccessToken();
            string url = $"{Config.GetConfigString("ApiServerUrl")}api/Config/GetDataListByType?type=2&isCached=false";
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add("Authorization", $"bearer {token}");
            var httpClient = _clientFactory.CreateClient();
            HttpResponseMessage __response = await httpClient.SendAsync(request);
            if (__response.IsSuccessStatusCode)
            {
                Result _result = await __response.Content.ReadAsAsync<Result>();
                if (_result.Code == 200) 
                {
                    // JsonValue carries the config list as JSON text. A null result leaves both
                    // the ViewBag entry and the cache untouched.
                    List<MC_Config> configs = JsonConvert.DeserializeObject<List<MC_Config>>(_result.JsonValue.ToString());
                    if (configs != null)
                    {
                        ViewBag.ApiServerUrl_Dashboard = configs.Where(p => p.ConfigKey.Equals("ApiServerUrl_Dashboard")).FirstOrDefault()?.ConfigValue;
                        Cache_MC_Configs = configs;
                    }
                }
            }
        }
        [ValidateAntiForgeryToken]
        public async Task<Result> Registerze(string email, string fullName, string pwd, string code)
        {
            // An empty or unloaded cache means no Index call has completed a fetch, so the request
            // is refused before any input is read.
            if (Cache_MC_Configs == null || !(Cache_MC_Configs.Count > 0))
            {
                return new Result(209, "网站出现问题，请刷新重试!");
            }
            var source = "console";
            var scheme = Cache_MC_Configs.Where(p => p.ConfigKey.Equals("mzdmServerScheme")).FirstOrDefault()?.ConfigValue;
            var kvuds = Cache_MC_Configs.Where(p => p.ConfigKey.Equals("kvudsKey")).FirstOrDefault()?.ConfigValue;
            var companyId = Cache_MC_Configs.Where(p => p.ConfigKey.Equals("RegisterCompanyId")).FirstOrDefault()?.ConfigValue;
            var roleId = Cache_MC_Configs.Where(p => p.ConfigKey.Equals("RegisterRoleId")).FirstOrDefault()?.ConfigValue;
            var organizaId = Cache_MC_Configs.Where(p => p.ConfigKey.Equals("RegisterOrganizaId")).FirstOrDefault()?.ConfigValue;
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(fullName) || string.IsNullOrEmpty(pwd))
            {
                return new Result(209, "参数错误");
            }
            if (string.IsNullOrEmpty(code))
            {
                return new Result(209, "缺少参数");
            }
            // Lowercasing before hashing makes the check case-insensitive. A captcha "AbC7" is
            // stored as MD5("abc7"), and typing "ABC7" hashes to the same value.
            code = Utils.MD5(code.ToLower());
            string vCodeInCookies;
            this.HttpContext.Request.Cookies.TryGetValue("VerifyCode", out vCodeInCookies);
            // The cookie is deleted before any comparison, so each captcha can be tried only once
            // and a wrong guess needs a new image.
            this.HttpContext.Response.Cookies.Delete("VerifyCode");
            if (string.IsNullOrEmpty(vCodeInCookies))
            {   
                return new Result(209, "网站出现问题，请刷新重试!");
            }
            string vCodeExpected;
            try
            {
                vCodeExpected = GetVerifyCodeProtector().Unprotect(vCodeInCookies);
            }
            catch (CryptographicException)
            {
                return new Result(209, "网站出现问题，请刷新重试!");
            }
            if (!vCodeExpected.Equals(code))
            {   
                return new Result(209, "网站出现问题，请刷新重试!");
            }
            string token = await Auths.GetAccessToken();
            // fullName is escaped because it is user text; the other query values come from the
            // cached config list. Email and password travel in the form body rather than the query
            // string.
            string _Url = Config.GetConfigString("ApiServerUrl") + "api/User/RegisterByUser?fullName=" + Uri.EscapeDataString(fullName) + "&source=" + source + "&scheme=" + scheme + "&domain=" + kvuds
                + "&companyId=" + companyId + "&roleId=" + roleId + "&organizaId=" + organizaId;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, _Url);
            request.Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = email, ["pwd"] = pwd });
            request.Headers.Add("Authorization", $"bearer {token}");
            var httpClient = _clientFactory.CreateClient();
            HttpResponseMessage _response = await httpClient.SendAsync(request);
            if (!_response.IsSuccessStatusCode)
            {
                return new Result(209, "网站出现问题，请刷新重试!");
            }
            Result _result = await _response.Content.ReadAsAsync<Result>();
            // The API's codes are mapped to user messages, and any code other than 209, 201 or 200
            // becomes 211.
            if (_result.Code == 209)
            {
                return new Result(209, "参数错误");
            }
            if (_result.Code == 201)
            {
                return new Result(201, "发生无法预知的问题，请查询system.log文件.");
            }
            if (_result.Code == 200)
            {
                return new Result(200, "恭喜您，注册成功.");
            }
            return new Result(211, "网站出现问题!");
        }
        public async Task<ActionResult> GetVerifyCode()
        {
            return await Task.Run(() =>
            {
                // The image and the cookie come from the same code string, so what the user reads
                // matches the hash Registerze later compares.
                var code = new VerifyCode().CreateVerifyCode();
                base.HttpContext.Response.Cookies.Append("VerifyCode", GetVerifyCodeProtector().Protect(Utils.MD5(code.ToLower())), new CookieOptions { HttpOnly = true });
                return File(new VerifyCode().CreateImageOnPage(code), "image/png");
            }
            );
        }
    }
}
