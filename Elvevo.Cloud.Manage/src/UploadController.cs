/*
 * Receives multipart uploads for the management site and either stores the first posted file under
 * a dated folder on disk or turns an Excel sheet into entity lists that are returned but not
 * saved. The disk roots and path prefixes are static fields shared by every instance. The first
 * construction fills them by blocking on a fetch of type-3 configuration from the ware server.
 * Handlers that need a field return an error while it is empty. Every handler checks the file's
 * extension against a fixed list before writing or parsing. The Excel handlers read at most 101
 * rows whose ID is at least 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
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

namespace Elvevo.Cloud.Manage.Controllers
{
    /// <summary>
    /// Both attributes sit on the class, so every action needs an authenticated user and a valid
    /// antiforgery token.
    /// </summary>
    [ValidateAntiForgeryToken]
    [Authorize]
    public class UploadController : ManageController
    {
        /// <summary>
        /// Used only by LoadUploadconfig to create the client for the configuration request.
        /// </summary>
        private readonly IHttpClientFactory _clientFactory;
        /// <summary>
        /// Disk folder for editor and general uploads, taken from the BookImages key. It is static,
        /// so one successful load serves every later request in the process.
        /// </summary>
        private static string bookPath = "";
        /// <summary>
        /// Prefix placed before the date folder and file name in the paths returned by
        /// UploadFileByEditor and UploadFile. It is read from the VideoPath key.
        /// </summary>
        private static string docPath = "";
        /// <summary>
        /// Disk folder for ware images and for files copied by UploadExcelByWare, taken from the
        /// WareImages key.
        /// </summary>
        private static string imagePath = "";
        /// <summary>
        /// Prefix used in the paths returned for files stored under imagePath, taken from the
        /// FilePath key.
        /// </summary>
        private static string filePath = "";
        /// <summary>
        /// Folder that UploadExcelByWare joins to each sheet row's Context to find the source file,
        /// taken from the WareServeraddress key.
        /// </summary>
        private static string wareaddress = "";
        public UploadController(IHttpClientFactory __clientFactory)
        {
            _clientFactory = __clientFactory;
            // Only bookPath is tested. If that key is missing, the load runs again on each
            // construction. If another key is missing while bookPath is set, no reload happens and
            // the handlers that need it keep returning CommError.
            if (string.IsNullOrEmpty(bookPath))
            {
                // Wait blocks the constructing thread until the HTTP call finishes. An exception
                // from the call is rethrown wrapped in an AggregateException, and then the
                // controller is not created.
                LoadUploadconfig().Wait();
            }
        }
        private async Task LoadUploadconfig()
        {
            // This token is used only for the single configuration request below.
            var token = await Auths.GetAccessToken("", "", "", "", 0, 2);
            // Type 3 selects the configuration group that holds the five keys read into the static
            // fields.
            var url = Config.GetConfigString("wareserver") + "api/Config/GetDataListByType?type=3&isCached=false";
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            requestMessage.Headers.Add("Authorization", "Bearer " + token);
            var client = this._clientFactory.CreateClient();
            var response = await client.SendAsync(requestMessage);
            // A non-success status, an empty body or a non-success Code leaves every field
            // unchanged. Because bookPath is then still empty, the next construction tries again.
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(json))
                {
                    var defaultResult = JsonConvert.DeserializeObject<Result>(json);
                    if (defaultResult.Code == (int)Code.Success)
                    {
                        // The envelope's JsonValue is turned back into text and deserialized a
                        // second time, into the MC_Config list.
                        var models = JsonConvert.DeserializeObject<List<MC_Config>>(defaultResult.JsonValue.ToString());
                        if (models != null)
                        {
                            // Each key takes the value of the first matching item, compared by
                            // exact, case-sensitive Equals. A missing key sets the field to null,
                            // which the IsNullOrEmpty checks treat the same as empty.
                            bookPath = models.Where(p => p.ConfigKey.Equals("BookImages")).FirstOrDefault()?.ConfigValue;
                            docPath = models.Where(p => p.ConfigKey.Equals("VideoPath")).FirstOrDefault()?.ConfigValue;
                            imagePath = models.Where(p => p.ConfigKey.Equals("WareImages")).FirstOrDefault()?.ConfigValue;
                            filePath = models.Where(p => p.ConfigKey.Equals("FilePath")).FirstOrDefault()?.ConfigValue;
                            wareaddress = models.Where(p => p.ConfigKey.Equals("WareServeraddress")).FirstOrDefault()?.ConfigValue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stores the first posted image as imagePath/yyyyMMdd/&lt;guid&gt;&lt;ext&gt; and returns
        /// filePath/yyyyMMdd/&lt;guid&gt;&lt;ext&gt;. For example, Photo.JPG is saved as
        /// &lt;guid&gt;.jpg in today's folder, and the path built from filePath with the same
        /// folder and name comes back as the last Result argument.
        /// </summary>
        [HttpPost]
        public async Task<Result> UploadWare([FromServices]IHostingEnvironment environment)
        {
            var files = Request.Form.Files;
            if (files.Count > 0 && !string.IsNullOrEmpty(imagePath))
            {
                DateTime now = DateTime.Now;
                // Server local time picks the folder. The same dateFolder string is used for the
                // disk path and the returned path, so the two always match.
                string dateFolder = now.ToString("yyyyMMdd");
                var upload = imagePath + "/" + dateFolder;
                // CreateDirectory also creates missing parent folders. The folder is created
                // before the extension check, so a rejected file can still leave an empty date
                // folder behind.
                if (!Directory.Exists(upload))
                {
                    Directory.CreateDirectory(upload);
                }
                var file = files.FirstOrDefault();
                // Only the first file is handled. Lower-casing lets .JPG pass. A name with no
                // extension yields an empty string, which fails the check below.
                String fileExt = Path.GetExtension(file.FileName).ToLower();
                // The client's file name is replaced by a GUID, so only its extension reaches the
                // disk path.
                string newFilename = Guid.NewGuid().ToString() + fileExt;
                upload = upload + "/" + newFilename;
                var ext = ".gif|.jpg|.jpeg|.png";
                // The split gives exact entries. .jpeg passes, but .jpe does not. GetExtension
                // returns only the last part, so a.png.txt yields .txt and is rejected.
                if (!ext.Split('|').Contains(fileExt))
                {
                    return new Result((int)Code.CommError);
                }
                // CreateNew throws if the path already exists, so an existing file is never
                // overwritten.
                using (var stream = new FileStream(upload, FileMode.CreateNew))
                {
                    await file.CopyToAsync(stream);
                    stream.Flush();
                }
                // The returned path starts with filePath, not with the disk folder imagePath that
                // was written to.
                var imageUrl = filePath + "/" + dateFolder + "/" + newFilename;
                return new Result((int)Code.Success, null, null, imageUrl);
            }
            else
            {
                return new Result((int)Code.CommError);
            }
        }
        /// <summary>
        /// Works like UploadWare, but writes to bookPath, accepts images and four video types, and
        /// returns docPath/yyyyMMdd/&lt;guid&gt;&lt;ext&gt;. It answers in EditorUploadResult form:
        /// 0 with a one-item path array on success, and 1 with null on every failure path.
        /// </summary>
        [HttpPost]
        public async Task<EditorUploadResult> UploadFileByEditor([FromServices]IHostingEnvironment environment)
        {
            var files = Request.Form.Files;
            if (files.Count > 0 && !string.IsNullOrEmpty(bookPath))
            {
                DateTime now = DateTime.Now;
                string dateFolder = now.ToString("yyyyMMdd");
                var upload = bookPath + "/" + dateFolder;
                if (!Directory.Exists(upload))
                {
                    Directory.CreateDirectory(upload);
                }
                var file = files.FirstOrDefault();
                String fileExt = Path.GetExtension(file.FileName).ToLower();
                string newFilename = Guid.NewGuid().ToString() + fileExt;
                upload = upload + "/" + newFilename;
                // Editor uploads accept the four video extensions as well as the image ones.
                var ext = ".gif|.jpg|.jpeg|.png|.mp4|.avi|.wmv|.flv";
                if (!ext.Split('|').Contains(fileExt))
                {
                    return new EditorUploadResult(1, null);
                }
                using (var stream = new FileStream(upload, FileMode.CreateNew))
                {
                    await file.CopyToAsync(stream);
                    stream.Flush();
                }
                var filepath = docPath + "/" + dateFolder + "/" + newFilename;
                return new EditorUploadResult(0, new string[] { filepath });
            }
            else
            {
                return new EditorUploadResult(1, null);
            }
        }
        /// <summary>
        /// Same flow and extension list as UploadFileByEditor, but the docPath-based path is
        /// returned inside the common Result, and failures give CommError.
        /// </summary>
        [HttpPost]
        public async Task<Result> UploadFile([FromServices]IHostingEnvironment environment)
        {
            var files = Request.Form.Files;
            if (files.Count > 0 && !string.IsNullOrEmpty(bookPath))
            {
                DateTime now = DateTime.Now;
                string dateFolder = now.ToString("yyyyMMdd");
                var upload = bookPath + "/" + dateFolder;
                if (!Directory.Exists(upload))
                {
                    Directory.CreateDirectory(upload);
                }
                var file = files.FirstOrDefault();
                String fileExt = Path.GetExtension(file.FileName).ToLower();
                string newFilename = Guid.NewGuid().ToString() + fileExt;
                upload = upload + "/" + newFilename;
                var ext = ".gif|.jpg|.jpeg|.png|.mp4|.avi|.wmv|.flv";
                if (!ext.Split('|').Contains(fileExt))
                {
                    return new Result((int)Code.CommError);
                }
                using (var stream = new FileStream(upload, FileMode.CreateNew))
                {
                    await file.CopyToAsync(stream);
                    stream.Flush();
                }
                var imageUrl = docPath + "/" + dateFolder + "/" + newFilename;
                return new Result((int)Code.Success, null, null, imageUrl);
            }
            else
            {
                return new Result((int)Code.CommError);
            }
        }
        /// <summary>
        /// Parses a ware sheet into BatchWareEntity items and returns them without saving. Columns
        /// 0 to 3 are name, type, duration and context. For plain file types, Context names a file
        /// under wareaddress. That file is copied into imagePath/yyyyMMdd under a new GUID name,
        /// and Context is rewritten to filePath/yyyyMMdd/&lt;name&gt;. A row is dropped when it is
        /// incomplete, or when its file is outside wareaddress, absent, of a disallowed type, or
        /// fails to copy.
        /// </summary>
        [HttpPost]
        public async Task<Result> UploadExcelByWare([FromServices]IHostingEnvironment environment)
        {
            var files = Request.Form.Files;
            // Both imagePath, the copy target, and wareaddress, the copy source, must be
            // configured, even when the sheet holds only text rows.
            if (files.Count <= 0 || string.IsNullOrEmpty(imagePath) || string.IsNullOrEmpty(wareaddress))
            {
                return new Result((int)Code.CommError);
            }
            var file = files.FirstOrDefault();
            String fileExt = Path.GetExtension(file.FileName).ToLower();
            string ext = ".xlsx|.xls";
            if (!ext.Split('|').Contains(fileExt))
            {
                return new Result((int)Code.CommError);
            }
            Stream streamFile = file.OpenReadStream();
            // The parse runs on a pool thread. The empty second argument is passed to ExcelHelper
            // as it stands.
            var dt = await Task.Run(() => { return ExcelHelper.ExcelToDataTable(streamFile, ""); });
            if (dt.Rows.Count <= 0)
            {
                return new Result((int)Code.CommError);
            }
            // DataTable.Select filters on a column named ID, so the sheet needs one. Rows whose ID
            // is null or below 1 are left out. A table without that column makes Select throw.
            DataRow[] rows = dt.Select("ID >= 1");
            if (rows.Length == 0)
            {
                return new Result((int)Code.CommError);
            }
            DateTime now = DateTime.Now;
            string dateFolder = now.ToString("yyyyMMdd");
            var upload = imagePath + "/" + dateFolder;
            if (!Directory.Exists(upload))
            {
                Directory.CreateDirectory(upload);
            }
            // ext is reused from here on for the extensions of files to copy, replacing the Excel
            // list checked above.
            ext = ".gif|.jpg|.jpeg|.png|.mp4|.avi|.wmv|.flv";
            List<BatchWareEntity> list = new List<BatchWareEntity>();
            //循环DataTable
            string type = "";
            // linkType stays 0 for plain types and takes the DocType value for the link variants,
            // whose Context is kept as written.
            var linkType = 0;
            for (int i = 0; i < rows.Length; i++)
            {
                // The check comes before the row is handled, so indexes 0 to 100 run. That is at
                // most 101 rows, counting rows that are skipped.
                if (i > 100)
                {
                    break;
                }
                // Name, type, duration and context must all be non-empty. A DBNull cell converts
                // to an empty string and skips the row.
                if (string.IsNullOrEmpty(rows[i][0].ToString()) || string.IsNullOrEmpty(rows[i][1].ToString()) || string.IsNullOrEmpty(rows[i][2].ToString()) || string.IsNullOrEmpty(rows[i][3].ToString()))
                {
                    continue;
                }
                var model = new BatchWareEntity();
                model.Name = rows[i][0].ToString();
                // Utils.StrToInt gets 0 as its second argument for this cell.
                model.Duration = Utils.StrToInt(rows[i][2].ToString(), 0);
                model.Context = rows[i][3].ToString();
                linkType = 0;
                type = rows[i][1].ToString();
                // Type labels are compared exactly against the TypeTool constants. A label that
                // matches none leaves model.Type unset by this chain, and the row is still added.
                if (type.Equals(TypeTool.Text))
                {
                    model.Type = (int)DocType.Text;
                }
                else if (type.Equals(TypeTool.Document))
                {
                    model.Type = (int)DocType.Document;
                }
                else if (type.Equals(TypeTool.Picture))
                {
                    model.Type = (int)DocType.Picture;
                }
                else if (type.Equals(TypeTool.Video))
                {
                    model.Type = (int)DocType.Video;
                }
                else if (type.Equals(TypeTool.DocumentLink))
                {
                    // Link variants take the DocType of their plain counterpart but also set
                    // linkType, which keeps them out of the copy branch below.
                    model.Type = (int)DocType.Document;
                    linkType = (int)DocType.Document;
                }
                else if (type.Equals(TypeTool.PictureLink))
                {
                    model.Type = (int)DocType.Picture;
                    linkType = (int)DocType.Picture;
                }
                else if (type.Equals(TypeTool.VideoLink))
                {
                    model.Type = (int)DocType.Video;
                    linkType = (int)DocType.Video;
                }
                // This relies on DocType.Document, Picture and Video being numbered above
                // DocType.Text. Only those types with linkType 0 are copied.
                if (model.Type > (int)DocType.Text && linkType == 0)
                {
                    //复制文件
                    var sourcePath = wareaddress + "/" + model.Context;
                    // IsInsideFolder normalises both paths. A Context such as ../x resolves
                    // outside wareaddress and drops the row.
                    if (!IsInsideFolder(wareaddress, sourcePath))
                    {
                        continue;
                    }
                    // A missing source file drops only this row; the rest of the import continues.
                    if (!FileHelper.IsFileExists(sourcePath))
                    {
                        continue;
                    }
                    // The allowed-type check uses the extension written in the sheet's Context,
                    // not the file's contents.
                    String vfileExt = Path.GetExtension(model.Context).ToLower();
                    if (!ext.Split('|').Contains(vfileExt))
                    {
                        continue;
                    }
                    var newFileName = Guid.NewGuid().ToString() + vfileExt;
                    var newPath = upload + "/" + newFileName;
                    // A false result from CopyFile drops the row. Files already copied for earlier
                    // rows stay where they are.
                    bool copied = await Task.Run(() => { return FileHelper.CopyFile(sourcePath, newPath); });
                    if (!copied)
                    {
                        continue;
                    }
                    //转储文件
                    model.Context = filePath + "/" + dateFolder + "/" + newFileName;
                    newFileName = null;
                }
                list.Add(model);
                model = null;
            }
            // Success is returned even when every row was dropped, in which case the list is
            // empty.
            return new Result((int)Code.Success, null, list);
        }
        /// <summary>
        /// Appending '/' before GetFullPath makes root end in a separator, so base /data/ware does
        /// not accept /data/ware2/x. GetFullPath resolves . and .. segments, and the prefix test is
        /// ordinal and case-sensitive. Example: /data/ware/../etc/a becomes /data/etc/a, which does
        /// not start with /data/ware/, so the result is false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            var root = Path.GetFullPath(baseFolder + "/");
            var full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        /// <summary>
        /// Parses question rows into MC_Question items and returns them unsaved. The columns are
        /// type, content, options, answer count, answer, grade and point. Unlike the ware import,
        /// it needs no configured folders, and it fails when no row survives.
        /// </summary>
        [HttpPost]
        public async Task<Result> UploadExcelByQuestion([FromServices]IHostingEnvironment environment)
        {
            var files = Request.Form.Files;
            if (files.Count <= 0)
            {
                return new Result((int)Code.CommError);
            }
            var file = files.FirstOrDefault();
            String fileExt = Path.GetExtension(file.FileName).ToLower();
            string ext = ".xlsx|.xls";
            if (!ext.Split('|').Contains(fileExt))
            {
                return new Result((int)Code.CommError);
            }
            Stream streamFile = file.OpenReadStream();
            // Parsing runs on a pool thread, as in the ware import.
            var dt = await Task.Run(() => { return ExcelHelper.ExcelToDataTable(streamFile, ""); });
            if (dt.Rows.Count <= 0)
            {
                return new Result((int)Code.CommError);
            }
            DataRow[] rows = dt.Select("ID >= 1");
            if (rows.Length == 0)
            {
                return new Result((int)Code.CommError);
            }
            List<MC_Question> list = new List<MC_Question>();
            //循环DataTable
            for (int i = 0; i < rows.Length; i++)
            {
                // As in the ware import, at most 101 rows, indexes 0 to 100, are read.
                if (i > 100)
                {
                    break;
                }
                // Type, content, answer and grade must be non-empty, while options, count and
                // point may be blank. Column 6 is read below, so the table needs at least seven
                // columns.
                if (string.IsNullOrEmpty(rows[i][0].ToString()) || string.IsNullOrEmpty(rows[i][1].ToString()) || string.IsNullOrEmpty(rows[i][4].ToString()) || string.IsNullOrEmpty(rows[i][5].ToString()))
                {
                    continue;
                }
                var model = new MC_Question();
                // A label that maps to QuestionType.None drops the row.
                model.Type = Utils.ConvertQuestionType(rows[i][0].ToString());
                if (model.Type == (int)QuestionType.None)
                {
                    continue;
                }
                model.Context = rows[i][1].ToString();
                model.Items = rows[i][2].ToString();
                model.SolutNum = Utils.StrToInt(rows[i][3].ToString(), 0);
                model.Solution = rows[i][4].ToString();
                model.Grade = Utils.ConvertQuestionGradee(rows[i][5].ToString());
                model.Point = rows[i][6].ToString();
                if (string.IsNullOrEmpty(model.Context))
                {
                    continue;
                }
                // Single and multiple choice need a positive answer count. Their comma-separated
                // options are rewritten with '||' between them, so A,B,C becomes A||B||C.
                if (model.Type == (int)QuestionType.Single || model.Type == (int)QuestionType.Multiple)
                {
                    if (model.SolutNum <= 0)
                    {
                        continue;
                    }
                    model.Items = model.Items.Replace(",", "||");
                }
                else if (model.Type == (int)QuestionType.UsedEssays)
                {
                    // This type keeps no options and always has SolutNum set to 2.
                    model.Items = "";
                    model.SolutNum = 2;
                    model.Solution = string.IsNullOrEmpty(model.Solution) ? "答案附件" : model.Solution;
                }
                else
                {
                    // Every other type moves the answer text into Items, clears Solution and sets
                    // SolutNum to 0.
                    model.SolutNum = 0;
                    model.Items = model.Solution;
                    model.Solution = "";
                }
                list.Add(model);
            }
            // Unlike the ware and user imports, an empty result gives CommError.
            if (list.Count <= 0)
            {
                return new Result((int)Code.CommError);
            }
            return new Result((int)Code.Success, null, list);
        }
        /// <summary>
        /// Reads email, full name and password from columns 0 to 2 of up to 101 rows. It returns
        /// MC_User items with Pwd set to Utils.MD5 of the cell text. Nothing is saved, and no other
        /// field is filled.
        /// </summary>
        [HttpPost]
        public async Task<Result> UploadExcelByUser([FromServices]IHostingEnvironment environment)
        {
            var files = Request.Form.Files;
            if (files.Count <= 0)
            {
                return new Result((int)Code.CommError);
            }
            var file = files.FirstOrDefault();
            String fileExt = Path.GetExtension(file.FileName).ToLower();
            string ext = ".xlsx|.xls";
            if (!ext.Split('|').Contains(fileExt))
            {
                return new Result((int)Code.CommError);
            }
            Stream streamFile = file.OpenReadStream();
            // The parse runs on a pool thread, like the other two imports.
            var dt = await Task.Run(() => { return ExcelHelper.ExcelToDataTable(streamFile, ""); });
            if (dt.Rows.Count <= 0)
            {
                return new Result((int)Code.CommError);
            }
            DataRow[] rows = dt.Select("ID >= 1");
            if (rows.Length == 0)
            {
                return new Result((int)Code.CommError);
            }
            List<MC_User> list = new List<MC_User>();
            //循环DataTable
            for (int i = 0; i < rows.Length; i++)
            {
                if (i > 100)
                {
                    break;
                }
                // A row is skipped if any of the three cells is empty. The email text is taken as
                // it stands.
                if (string.IsNullOrEmpty(rows[i][0].ToString()) || string.IsNullOrEmpty(rows[i][1].ToString()) || string.IsNullOrEmpty(rows[i][2].ToString()))
                {
                    continue;
                }
                MC_User model = new MC_User();
                model.Email = rows[i][0].ToString();
                model.FullName = rows[i][1].ToString();
                model.Pwd = Utils.MD5(rows[i][2].ToString());
                list.Add(model);
            }
            // Success is returned even if no row survived.
            return new Result((int)Code.Success, null, list);
        }
    }
}
