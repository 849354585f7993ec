/*
 * Runs Manage and RestWeb together in memory and drives Manage over HTTP as a signed-in browser
 * would. ManageFixture builds both hosts against one temporary SQLite file, sends every outgoing
 * HttpClient call of Manage into RestWeb's test server, and builds the sign-in cookie with data
 * protection. ManageTests shares one fixture for the whole class. Tests take a client from Client
 * for plain requests, or from Page when a post must carry the anti-forgery cookie and header, then
 * send files through Upload and Post and read the JSON answers. Xlsx builds workbooks in memory,
 * so the Excel import actions get rows without any file on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;
using Elvevo.Cloud.Configure;

namespace Elvevo.Cloud.Manage.Tests
{
    /// <summary>
    /// Manage built from its own Program and Startup; its calls to RestWeb (127.0.0.1:5100) go to RestWeb built the same
    /// way on a fresh SQLite file. Sign-in cookies are made as the Console makes them, through data protection.
    /// </summary>
    public class ManageFixture : IDisposable
    {
        /// <summary>
        /// One database file per fixture, named with a fresh Guid, so runs never share data;
        /// Dispose deletes it.
        /// </summary>
        private readonly string dbFile = Path.Combine(Path.GetTempPath(), "elvevo-manage-" + Guid.NewGuid() + ".db");
        public WebApplicationFactory<RestWeb.Program> RestWeb { get; }
        public WebApplicationFactory<Program> Manage { get; }

        public ManageFixture()
        {
            // Set before either factory builds its host, which happens on first use of Server or
            // CreateClient, so both hosts read ConnectionStrings:Elvevo from this
            // double-underscore variable. It is process-wide, so hosts started later in the same
            // process see it too.
            Environment.SetEnvironmentVariable("ConnectionStrings__Elvevo", "Data Source=" + dbFile);
            RestWeb = new WebApplicationFactory<RestWeb.Program>();
            // Every client Manage takes from its HttpClient factory sends through RestWeb's
            // in-memory handler, whatever address it targets. Touching RestWeb.Server inside the
            // lambda starts RestWeb the first time Manage needs it.
            Manage = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureTestServices(s =>
                s.ConfigureHttpClientDefaults(h => h.ConfigurePrimaryHttpMessageHandler(() => RestWeb.Server.CreateHandler()))));
        }

        /// <summary>
        /// The Console's sign-in cookie: cookie ".Elvevo.Auth", application "Elvevo.Cloud", key file secure/milk.config.key.
        /// </summary>
        public static string Cookie(int roleType)
        {
            var services = new ServiceCollection();
            // The application name and the key ring from XmlRepository must match those of the
            // hosts that read the cookie. Otherwise unprotecting fails and the request counts as
            // anonymous.
            services.AddDataProtection().SetApplicationName("Elvevo.Cloud").AddKeyManagementOptions(o => o.XmlRepository = new XmlRepository());
            // These purpose strings are the ones ASP.NET Core cookie authentication uses for the
            // scheme named Cookies, so the host reads the ticket as one it issued itself.
            var protector = services.BuildServiceProvider().GetRequiredService<IDataProtectionProvider>()
                .CreateProtector("Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationMiddleware", "Cookies", "v2");
            // RoleId is random on each call while UserId, CompanyId and OrganizaId are fixed.
            // Every cookie therefore names the same user and company and differs only in RoleType,
            // the display name and the time.
            var claims = new[] { new Claim("RoleId", Guid.NewGuid().ToString()), new Claim("UserId", "cb8ec608-833e-47f1-8d8b-2710fd7e1008"),
                new Claim("CompanyId", "0d3e2a10-5c1f-4a8e-9b5d-000000000001"), new Claim("OrganizaId", "0d3e2a10-5c1f-4a8e-9b5d-000000000002"),
                new Claim("FullName", "Tester " + roleType), new Claim("Email", "admin@elvevo.test"), new Claim("RoleType", roleType.ToString()),
                new Claim("Credit", "0"), new Claim("Pic", ""), new Claim("CreateTime", DateTime.Now.ToString()) };
            var ticket = new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(claims, "Cookies")), "Cookies");
            // The result is a whole name=value pair, ready to be used as a Cookie header value.
            return ".Elvevo.Auth=" + new TicketDataFormat(protector).Protect(ticket);
        }

        /// <summary>
        /// A roleType of 0 or less gives an anonymous client. Redirects are not followed so tests
        /// can read Location, and cookie handling is off so only the header set here is sent.
        /// </summary>
        public HttpClient Client(int roleType = 0)
        {
            var client = Manage.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false, HandleCookies = false });
            if (roleType > 0)
                client.DefaultRequestHeaders.TryAddWithoutValidation("Cookie", Cookie(roleType));
            return client;
        }

        /// <summary>
        /// A signed-in client that has read Home/Index as a browser does and sends its anti-forgery token as scripts do.
        /// </summary>
        public async Task<HttpClient> Page(int roleType)
        {
            var client = Client(roleType);
            // Reading this page makes Manage issue the anti-forgery cookie and render the matching
            // hidden token.
            var response = await client.GetAsync("/Home/Index");
            var html = await response.Content.ReadAsStringAsync();
            // Keeps only the name=value part before the first semicolon. First throws if the page
            // set no anti-forgery cookie.
            var antiforgery = response.Headers.GetValues("Set-Cookie").First(c => c.StartsWith(".AspNetCore.Antiforgery")).Split(';')[0];
            // Needs the sign-in cookie already on the client, so roleType must be above 0 or
            // GetValues throws.
            var cookie = client.DefaultRequestHeaders.GetValues("Cookie").First();
            // The header is removed and added again because both cookies must travel in a single
            // Cookie header line.
            client.DefaultRequestHeaders.Remove("Cookie");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Cookie", cookie + "; " + antiforgery);
            // If the hidden field is missing, the match fails and the header is sent with an empty
            // value.
            client.DefaultRequestHeaders.Add("RequestVerificationToken", Regex.Match(html, "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value);
            return client;
        }

        public void Dispose()
        {
            // Manage is disposed first because its outgoing handler comes from RestWeb's server.
            Manage.Dispose();
            RestWeb.Dispose();
            // Pooled SQLite connections can keep the file open; clearing the pools lets the delete
            // go through.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(dbFile);
        }
    }

    /// <summary>
    /// One ManageFixture is shared by every test in this class, so data written by one test is
    /// visible to the next.
    /// </summary>
    public class ManageTests : IClassFixture<ManageFixture>
    {
        private readonly ManageFixture fx;
        public ManageTests(ManageFixture fixture) { fx = fixture; }

        private static MultipartFormDataContent Upload(string name, byte[] data)
        {
            // The part is named file, the field the Upload actions read the posted file from.
            return new MultipartFormDataContent { { new ByteArrayContent(data), "file", name } };
        }

        /// <summary>
        /// Each array is one row, starting at row 0, so the first array is the header. Ints become
        /// numeric cells and anything else is cast to string, so any other type throws
        /// InvalidCastException. For example, new object[] { "Email", 1 } gives a text cell in A
        /// and a number cell in B.
        /// </summary>
        private static byte[] Xlsx(params object[][] rows)
        {
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("rows");
            for (int i = 0; i < rows.Length; i++)
            {
                var row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                {
                    if (rows[i][j] is int n) row.CreateCell(j).SetCellValue(n);
                    else row.CreateCell(j).SetCellValue((string)rows[i][j]);
                }
            }
            var stream = new MemoryStream();
            book.Write(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Answers every call with an empty settings list.
        /// </summary>
        private class NoSettings : HttpMessageHandler
        {
            /// <summary>
            /// Ignores the request, so every settings lookup Manage makes succeeds and returns no
            /// rows.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"Code\":200,\"JsonValue\":[]}", Encoding.UTF8, "application/json") });
        }

        /// <summary>
        /// Parses the body as JSON whatever the status, so an HTML error page makes JObject.Parse
        /// throw before any assertion runs.
        /// </summary>
        private async Task<JObject> Post(HttpClient client, string action, string name, byte[] data)
        {
            var response = await client.PostAsync("/Upload/" + action, Upload(name, data));
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task J19_ConsoleCookieOpensManageForRoleTypes1To3AndGetTokenGivesARestWebToken()
        {
            // Role types 1 to 3 may open Manage. Type 4 is redirected to the absolute
            // Account/Index address asserted below.
            foreach (var roleType in new[] { 1, 2, 3 })
                Assert.Equal(HttpStatusCode.OK, (await fx.Client(roleType).GetAsync("/Home/Info")).StatusCode);
            Assert.Equal("http://127.0.0.1:5300/Account/Index", (await fx.Client(4).GetAsync("/Home/Info")).Headers.Location.ToString());
            var anonymous = fx.Client();
            // An anonymous request is first challenged to Manage's own /Account/Index, which then
            // redirects to the outside sign-in address. A signed-in user who reaches that page is
            // sent to User/Pwd instead.
            var challenge = (await anonymous.GetAsync("/Course/Index")).Headers.Location;
            Assert.Equal("/Account/Index", challenge.AbsolutePath);
            Assert.Equal("http://127.0.0.1:5300/Account/Index", (await anonymous.GetAsync(challenge)).Headers.Location.ToString());
            Assert.Equal("http://127.0.0.1:5300/User/Pwd", (await fx.Client(1).GetAsync("/Account/Index")).Headers.Location.ToString());

            // Without the anti-forgery cookie and header, GetToken answers 400, so the token goes
            // only to a client that read Home/Index first.
            Assert.Equal(HttpStatusCode.BadRequest, (await fx.Client(1).GetAsync("/Auth/GetToken")).StatusCode);
            var token = JObject.Parse(await (await fx.Page(1)).GetStringAsync("/Auth/GetToken"));
            Assert.Equal(200, (int)token["code"]);
            var rest = fx.RestWeb.CreateClient();
            // The flag field holds a bearer token that RestWeb accepts, as the settings call
            // answering Code 200 shows.
            rest.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["flag"]);
            Assert.Equal(200, (int)JObject.Parse(await rest.GetStringAsync("/api/Config/GetDataListByType?type=3&isCached=false"))["Code"]);
        }

        [Fact]
        public async Task J20_EveryPageOpensWithItsSettings()
        {
            var client = fx.Client(2);
            // Each page is requested as role type 2, and its name is the assertion message, so a
            // failure names the page.
            var pages = "Home/Index Home/Info Category/Index Chapter/Index Config/Cached Config/Mail Config/Site Config/Upload Course/Index Course/Empower Course/Analysis Exam/Index Exam/Empower Exam/Analysis ExamRecord/Index ExamRecord/Mark Mail/Index Notify/Index Organiza/Index Question/Index Report/Course Report/Exam Report/Users Role/Index Strategy/Index User/Index Ware/Index";
            foreach (var page in pages.Split(' '))
            {
                var response = await client.GetAsync("/" + page);
                Assert.True(response.StatusCode == HttpStatusCode.OK, page);
            }
            Assert.Contains("elvevo-manage", await client.GetStringAsync("/Home/Index"));
            Assert.Contains("Elvevo Cloud", await client.GetStringAsync("/Report/Users"));
            var info = await client.GetStringAsync("/Home/Info");
            // The Info page reports the host it runs on, so the OS line passes only on Linux. The
            // runtime is this test process's own, and the memory figure must be a positive number
            // followed by a tag.
            Assert.Contains("OS: Linux", info);
            Assert.Contains("Runtime: " + Environment.Version, info);
            Assert.Matches("Total memory: [1-9][0-9]*<", info);

            // A second Manage whose outgoing calls all get an empty settings list shows that
            // Home/Index still renders when no settings exist. The using declaration disposes this
            // host at the end of the test.
            using var bare = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureTestServices(s =>
                s.ConfigureHttpClientDefaults(h => h.ConfigurePrimaryHttpMessageHandler(() => new NoSettings()))));
            var home = bare.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            home.DefaultRequestHeaders.TryAddWithoutValidation("Cookie", ManageFixture.Cookie(2));
            Assert.Equal(HttpStatusCode.OK, (await home.GetAsync("/Home/Index")).StatusCode);
        }

        [Fact]
        public async Task J21_UploadsSaveUnderTheConfiguredFoldersAndRefuseOtherExtensions()
        {
            var client = await fx.Page(1);
            var ware = await Post(client, "UploadWare", "a.png", new byte[] { 1, 2, 3 });
            Assert.Equal(200, (int)ware["code"]);
            // The last path segment of flag is the stored file name. The search covers subfolders,
            // so the test does not depend on how the stored path is nested.
            var name = ((string)ware["flag"]).Split('/').Last();
            // The path is relative to the test's working directory and points into the Console's
            // wwwroot, where the uploads land.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Directory.GetFiles("../Elvevo.Cloud.Console/wwwroot/uploads/ware", name, SearchOption.AllDirectories).Single()));
            var file = await Post(client, "UploadFile", "b.mp4", new byte[] { 4 });
            Assert.Single(Directory.GetFiles("../Elvevo.Cloud.Console/wwwroot/uploads/book", ((string)file["flag"]).Split('/').Last(), SearchOption.AllDirectories));
            // The editor action answers in a different shape: errno instead of code, and the saved
            // paths in a data array.
            var editor = await Post(client, "UploadFileByEditor", "c.jpg", new byte[] { 5 });
            Assert.Equal(0, (int)editor["errno"]);
            Assert.Single(Directory.GetFiles("../Elvevo.Cloud.Console/wwwroot/uploads/book", ((string)editor["data"][0]).Split('/').Last(), SearchOption.AllDirectories));

            // Each action refuses an extension that another one accepts: wares refuse mp4, files
            // refuse exe and the editor refuses txt.
            Assert.Equal(211, (int)(await Post(client, "UploadWare", "a.mp4", new byte[] { 1 }))["code"]);
            Assert.Equal(211, (int)(await Post(client, "UploadFile", "a.exe", new byte[] { 1 }))["code"]);
            Assert.Equal(1, (int)(await Post(client, "UploadFileByEditor", "a.txt", new byte[] { 1 }))["errno"]);
        }

        [Fact]
        public async Task J21_ExcelUploadsReadTheRowsWithAnId()
        {
            var client = await fx.Page(1);
            // Two user rows go in but only one comes back, and its pwd is returned as the hex
            // digest asserted, not as it was typed.
            var users = await Post(client, "UploadExcelByUser", "users.xlsx", Xlsx(
                new object[] { "Email", "FullName", "Pwd", "ID" }, new object[] { "a@x.test", "A", "123456", 1 }, new object[] { "b@x.test", "", "1", 2 }));
            Assert.Equal("e10adc3949ba59abbe56e057f20f883e", (string)users["jsonValue"].Single()["pwd"]);

            var questions = await Post(client, "UploadExcelByQuestion", "q.xlsx", Xlsx(
                new object[] { "Type", "Context", "Items", "SolutNum", "Solution", "Grade", "Point", "ID" },
                new object[] { "单选题", "1+1?", "1,2", "2", "B", "困难", "math", 1 }, new object[] { "填空题", "2+2=", "", "", "4", "一般", "", 2 }));
            Assert.Equal("1||2", (string)questions["jsonValue"][0]["items"]);
            Assert.Equal(3, (int)questions["jsonValue"][0]["grade"]);
            Assert.Equal("4", (string)questions["jsonValue"][1]["items"]);

            var wares = await Post(client, "UploadExcelByWare", "w.xlsx", Xlsx(
                new object[] { "Name", "Type", "Duration", "Context", "ID" }, new object[] { "Intro", "文本", "30", "Hello", 1 }, new object[] { "Clip", "视频链接", "60", "http://v/1.mp4", 2 }));
            Assert.Equal(1, (int)wares["jsonValue"][0]["type"]);
            Assert.Equal(4, (int)wares["jsonValue"][1]["type"]);

            // A non-xlsx file and a sheet whose only data row has ID 0 are both refused with the
            // same code.
            Assert.Equal(211, (int)(await Post(client, "UploadExcelByUser", "users.csv", new byte[] { 1 }))["code"]);
            Assert.Equal(211, (int)(await Post(client, "UploadExcelByUser", "users.xlsx", Xlsx(new object[] { "Email", "ID" }, new object[] { "a@x.test", 0 })))["code"]);
        }
    }
}
