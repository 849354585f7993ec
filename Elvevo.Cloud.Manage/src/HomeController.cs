/*
 * Serves two authorized pages of the management site. Index puts the LogoCode setting, the current
 * user's full name and the AppUrl setting in the view bag, then blocks on WebConfig. WebConfig
 * fetches a config list from a remote API with a bearer token and copies its clientId and
 * clientSecret values into the view bag. Info reports the host operating system, the runtime
 * version and memory figures from Comm.MemoryInfo.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Manage.Controllers
{
    [Authorize]
    public class HomeController : ManageController
    {
        /// <summary>
        /// Injected through the constructor; WebConfig asks it for a new client on each call.
        /// </summary>
        private IHttpClientFactory _clientFactory;

        public HomeController(IHttpClientFactory __clientFactory)
        {
            this._clientFactory = __clientFactory;
        }
        public IActionResult Index()
        {
            ViewBag.LogoCode = Comm.Config.GetConfigString("LogoCode");

            ViewBag.AppName = CurrentUser.FullName;
            ViewBag.appUrl = Comm.Config.GetConfigString("AppUrl");
            // Waits synchronously so the id and secret entries are set before the view renders; if
            // the request fails or the reply code isn't 200, they stay unset.
            WebConfig().Wait();
            return View();
        }

        private async Task WebConfig()
        {
            var token = await Comm.Auths.GetAccessToken("", "", "", "", 0, 2);

            // The URL is the LogoCode setting with the API path appended directly, so that setting
            // needs a trailing slash.
            var url = Comm.Config.GetConfigString("LogoCode") + "api/Config/GetDataListByType?type=3&isCached=false";

            var req = new HttpRequestMessage(HttpMethod.Get, url);

            req.Headers.Add("Authorization", "Bearer " + token);

            var client = _clientFactory.CreateClient();
            var res = await client.SendAsync(req);

            if (res.IsSuccessStatusCode)
            {
                var json = await res.Content.ReadAsStringAsync();

                if (!string.IsNullOrEmpty(json))
                {
                    // The reply is an envelope: Code signals success, and JsonValue holds the
                    // config list as JSON, which is parsed a second time below.
                    var model = JsonConvert.DeserializeObject<Entity.Result>(json);

                    if (model.Code == 200)
                    {
                        var list = JsonConvert.DeserializeObject<List<MC_Config>>(model.JsonValue.ToString());
                        if (list != null)
                        {
                            // FirstOrDefault returns null when no clientId entry exists, and the
                            // ViewBag entry is then null.
                            ViewBag.id = list.Where(p => p.ConfigKey.Equals("clientId")).FirstOrDefault()?.ConfigValue;
                            ViewBag.secret = list.Where(p => p.ConfigKey.Equals("clientSecret")).FirstOrDefault()?.ConfigValue;
                        }
                    }
                }
            }

        }
        public IActionResult Info()
        {
            ViewBag.LogoCode = Comm.Config.GetConfigString("LogoCode");
            ViewBag.AppName = "System Info";
            // The back link points to the Index action.
            ViewBag.appUrl = Comm.Config.GetConfigString("AppUrl") + "/Home/Index";

            var osVersion = System.Environment.OSVersion.ToString();

            // The OS is chosen by a substring of OSVersion; if none of the three match, OSName and
            // OSVersionType stay unset.
            if (osVersion.IndexOf("Unix") > -1)
            {
                ViewBag.OSName = "Linux ";
                ViewBag.OSVersionType = "Linux";
            }
            else if (osVersion.IndexOf("Win32") > -1)
            {
                ViewBag.OSName = "Windows ";
                ViewBag.OSVersionType = "Windows";
            }
            else if (osVersion.IndexOf("MacOSX") > -1)
            {
                ViewBag.OSName = "MacOSX ";
                ViewBag.OSVersionType = "MacOSX";
            }
            ViewBag.runningEnvironment = Environment.Version.ToString();
            try
            {
                var memInfo = new Comm.MemoryInfo().GetMemoryInfo();
                // Total is the whole megabytes of dwTotalPhys; for example, 4,294,967,296 bytes
                // gives 4096.
                ViewBag.totalPhysicalMemory = memInfo.dwTotalPhys / (1024 * 1024);
                // Divided by 1024 and then by 10; for example, 1,048,576 becomes 1024 and then
                // 102.4, or 102 if the field is an integer.
                ViewBag.remainPhysicalMemory = memInfo.dwCurrentMemorySize / 1024 / 10;
            }
            catch
            {
                // If GetMemoryInfo throws, the figures come from the field values of a new
                // MemoryInfo instead.
                var memInfo = new Comm.MemoryInfo();
                ViewBag.totalPhysicalMemory = memInfo.dwTotalPhys / (1024 * 1024);
                ViewBag.remainPhysicalMemory = memInfo.dwCurrentMemorySize / 1024 / 10;
            }

            return View();
        }
    }
}
