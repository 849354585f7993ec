/*
 * Serves the console home and profile pages to signed-in users. It fills ViewBag with
 * configuration settings and with fields of the CurrentUser supplied by the base controller. Index
 * also fetches a configuration list from the remote API using a bearer token and waits for it, so
 * the view renders only after the upload URL is in ViewBag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Comm;
using Microsoft.Extensions.Configuration;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Configure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elvevo.Cloud.Console.Controllers
{
    [Authorize]
    public class HomeController : ConsoleController
    {
        private IHttpClientFactory _clientFactory;
        public HomeController(IHttpClientFactory __clientFactory)
        {
            _clientFactory = __clientFactory;
        }

        public IActionResult Index()
        {
            ViewBag.WebHost = Config.GetConfigString("WebHost");
            ViewBag.UserName = base.CurrentUser.FullName;
            ViewBag.RoleType = base.CurrentUser.RoleType;
            // Blocks on the async call so HomeUploadUrl is already set when View() renders; if any
            // step fails, it stays unset.
            GetConfigCodeList().Wait();
            return View();
        }

        async Task GetConfigCodeList()
        {
            // Obtains the bearer token for the MALL auth type, which goes into the Authorization
            // header below.
            string token = await Auths.GetAccessToken("", "", "", "", 0, (int)Elvevo.Cloud.Entity.CloudEnum.AuthType.MALL);
            string apiAddress = Config.GetConfigString("ApiAddress") + "/api/Config/GetDataListByType?type=2&isCached=false";
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, apiAddress);
            request.Headers.Add("Authorization", "Bearer " + token);
            HttpClient httpClient = _clientFactory.CreateClient();
            HttpResponseMessage resp = await httpClient.SendAsync(request);
            // A non-success HTTP status, or a Result code other than 200, leaves ViewBag unchanged
            // without raising an error.
            if (resp.IsSuccessStatusCode)
            {
                Entity.Result result = await resp.Content.ReadAsAsync<Entity.Result>();
                if (result.Code == 200)
                {
                    // JsonValue is turned back into text and then parsed into the typed config
                    // list.
                    List<MC_Config> modelList = JsonConvert.DeserializeObject<List<MC_Config>>(result.JsonValue.ToString());
                    if (modelList != null)
                    {
                        // Takes the first entry keyed homeUploadUrl; with no match, the ?. yields
                        // null.
                        ViewBag.HomeUploadUrl = modelList.Where(p => p.ConfigKey.Equals("homeUploadUrl")).FirstOrDefault()?.ConfigValue;
                    }
                }
            }
        }

        public IActionResult Info()
        {
            ViewBag.ApiAddress = Config.GetConfigString("ApiAddress");
            ViewBag.WebHost = Config.GetConfigString("WebHost");
            ViewBag.UserName = base.CurrentUser.FullName;
            ViewBag.Email = base.CurrentUser.Email;
            ViewBag.Credit = base.CurrentUser.Credit;
            // Falls back to a relative default avatar path when the user has no picture.
            ViewBag.userHead =string.IsNullOrEmpty(base.CurrentUser.Pic)?"../img/person/no-avatar.png": base.CurrentUser.Pic;
            ViewBag.AddTime = Utils.GetTimeSpan(CurrentUser.CreateTime);
            ViewBag.RoleType = base.CurrentUser.RoleType;
            return View();
        }
    }
}
