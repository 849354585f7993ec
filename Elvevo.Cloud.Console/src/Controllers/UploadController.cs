/*
 * Accepts one image or flv upload from an authorized console user. It writes the file under a
 * per-day folder of a storage path and returns its public URL. The storage path and the public
 * base URL are static fields filled by InitSave, which the constructor runs while the path is
 * empty. InitSave fetches type-3 configuration rows from the remote configuration API and picks
 * the FileSave_ServerPath and FileSave_Url values. If the fetch fails or those rows are absent,
 * the path stays empty, every later construction tries again, and UploadFile returns code 211.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;

namespace Elvevo.Cloud.Console.Controllers
{
    /// <summary>
    /// 文件操作
    /// </summary>
    [ValidateAntiForgeryToken]
    [Authorize]
    public class UploadController : ConsoleController
    {
        private readonly IHttpClientFactory _clientFactory;
        //配置服务器地址
        private static string baseSavePath = "";
        //文件访问地址
        private static string SaveResourceUrl = "";


        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="__clientFactory"></param>
        public UploadController(IHttpClientFactory __clientFactory)
        {
            _clientFactory = __clientFactory;

            // The constructor waits for the async fetch to finish. Both fields are static and
            // shared by all requests, so once a non-empty path is stored the fetch is not repeated
            // in this process.
            if (String.IsNullOrEmpty(baseSavePath))
                InitSave().Wait();
        }

        /// <summary>
        /// 初始化资源库
        /// </summary>
        /// <returns></returns>
        private async Task InitSave()
        {

            //credential authentication
            string token = await Auths.GetAccessToken("", "", "", "", 0, 2);

            // Type 3 is the upload group of MC_Config, and isCached=false asks for a read that
            // bypasses the cache.
            var baseAddress = Config.GetConfigString(ConfigDefine.LS_BaseAddree) + "/api/Config/GetDataListByType?type=3&isCached=false";
            var request = new HttpRequestMessage(HttpMethod.Get, baseAddress);
            // The header value is "Bearer " followed directly by the token.
            request.Headers.Add(Elvevo.Cloud.Comm.Request.Headers.HTTP_AUTHORIZATION,
                Elvevo.Cloud.Comm.Request.Headers.BEARER_TOKEN + token);

            var client = _clientFactory.CreateClient();
            var response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {

                // A non-success HTTP status, or a Result code other than 200, leaves both static
                // fields unchanged.
                Result content = await response.Content.ReadAsAsync<Result>();

                if (content.Code == 200)
                {
                    // JsonValue is turned back into JSON text and parsed into MC_Config rows.
                    var results = JsonConvert.DeserializeObject<List<MC_Config>>(content.JsonValue.ToString());
                    if (results != null)
                    {
                        // A missing key yields null through the null-conditional, and
                        // String.IsNullOrEmpty treats null as unset.
                        baseSavePath = results.Where(p => p.ConfigKey.Equals(ConfigDefine.FileSave_ServerPath)).FirstOrDefault()?.ConfigValue;
                        SaveResourceUrl = results.Where(p => p.ConfigKey.Equals(ConfigDefine.FileSave_Url)).FirstOrDefault()?.ConfigValue;
                    }
                }
            }
        }

        #region 文件操作


       
        /// <summary>
        /// UPLOAD FILE.
        /// </summary>
        /// <param name="environment"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<Result> UploadFile([FromServices]IHostingEnvironment environment)
        {

            var files = Request.Form.Files;

            //是否选择文件
            if (files.Count <= 0)
                return new Result(211, "", null, "", false);

            //是否有存储服务器地址
            if (String.IsNullOrEmpty(baseSavePath))
                return new Result(211, "", null, "", false);


            //处理日期文件夹
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // One folder per local day, created on first use. CreateDirectory also creates missing
            // parent folders.
            string savePath = baseSavePath + "/" + today;
            if (!Directory.Exists(savePath))
                Directory.CreateDirectory(savePath);

            // Only the first file in the form is stored; any others are ignored.
            var file = files.FirstOrDefault();

            //get file extension
            int extensionIndex = file.FileName.LastIndexOf(".");
            // A name without a dot is rejected. With several dots only the last counts, so
            // "a.tar.gz" gives ".gz".
            if (extensionIndex < 0)
                return new Result(211, "", null, "", false);
            string extension = file.FileName.Substring(extensionIndex);
            // Lowercasing lets "PHOTO.JPG" pass the whitelist as ".jpg".
            extension = extension.ToLower();

            // The stored name is a new GUID plus the extension, so only the whitelisted extension
            // from the client's name reaches the path.
            string guid_fileName = Guid.NewGuid().ToString() + extension;
            savePath = savePath + "/" + guid_fileName;

            //文件格式
            string files_accept = ".gif|.jpg|.jpeg|.png|.bmp|.flv";
            // Split yields the six allowed extensions, and matching is exact. A value such as
            // ".gif2" fails and returns code 211, the same code as an empty form or a missing
            // storage path.
            if (!files_accept.Split('|').Contains(extension))
            {
                return new Result(211, "", null, "", false);
            }

            //创建存储并保存文件
            using (FileStream fs = new FileStream(savePath, FileMode.CreateNew))
            {
                // FileMode.CreateNew throws if the path already exists. A fresh GUID name makes
                // such a clash unexpected.
                await file.CopyToAsync(fs);
                fs.Flush();
            }

            //访问连接
            string uriPath = SaveResourceUrl + "/" + today + "/" + guid_fileName;

            // On success, the URL goes in the fourth constructor argument. Every failure uses code
            // 211 and leaves that argument empty.
            return new Result(200, null, null, uriPath, false);
        }


        #endregion
    }
}
