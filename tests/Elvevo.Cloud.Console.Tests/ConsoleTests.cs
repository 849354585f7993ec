/*
 * Integration tests that drive the Console web app in memory through WebApplicationFactory. Its
 * default-named HttpClient is routed into the shared RestWeb fixture's test server, so the
 * Console's backend calls reach RestWeb in-process. The Submit helper scrapes the antiforgery
 * token, fetches a captcha, unprotects its cookie to get the MD5 of the code and searches for a
 * matching four-character code. It then posts the form and keeps that form in posted for replay.
 * xUnit builds a new instance per test, so each test gets its own Console factory, while the
 * RestWeb fixture and its data are shared across the "RestWeb" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Xunit;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Tests;

namespace Elvevo.Cloud.Console.Tests
{
    /// <summary>
    /// J16 sign-in and register, J17 pages, J18 token and upload: the Console built from its own Startup,
    /// its calls to RestWeb answered by the RestWeb test host.
    /// </summary>
    [Collection("RestWeb")]
    public class ConsoleTests : IDisposable
    {
        /// <summary>
        /// Shared by every test in the collection, so data written by one test stays for the
        /// others; this is why registration emails are made unique.
        /// </summary>
        private readonly RestWebFixture fx;
        private readonly WebApplicationFactory<Program> console;
        /// <summary>
        /// The password is sent as the MD5 of the plain text, because the sign-in form expects a
        /// hashed pwd.
        /// </summary>
        private static readonly Dictionary<string, string> Admin = new Dictionary<string, string> { ["email"] = "admin@elvevo.test", ["pwd"] = Utils.MD5("123456") };

        public ConsoleTests(RestWebFixture fixture)
        {
            fx = fixture;
            // Replacing the primary handler of the default-named client sends every
            // IHttpClientFactory client the Console creates under that name to the RestWeb test
            // server.
            console = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureTestServices(s =>
                s.AddHttpClient(Options.DefaultName).ConfigurePrimaryHttpMessageHandler(() => fx.Factory.Server.CreateHandler())));
        }

        /// <summary>
        /// Disposes the per-test Console factory; the shared RestWeb fixture is left running.
        /// </summary>
        public void Dispose() => console.Dispose();

        /// <summary>
        /// The test server gives no remote address, so the client names its IP as a proxy would.
        /// </summary>
        private HttpClient Browser(bool follow = true)
        {
            // Port 5300 is the address the Home page is expected to echo in its upload URL. With
            // follow false, redirects are not followed, so tests can read Location headers.
            var client = console.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://127.0.0.1:5300"), AllowAutoRedirect = follow });
            client.DefaultRequestHeaders.Add("X-Real-IP", "127.0.0.1");
            return client;
        }

        /// <summary>
        /// Answers every call with an empty settings list.
        /// </summary>
        private class NoSettings : HttpMessageHandler
        {
            /// <summary>
            /// Every request gets code 200 with an empty JsonValue array, so a Console built on
            /// this handler sees RestWeb as having no settings.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"Code\":200,\"JsonValue\":[]}", Encoding.UTF8, "application/json") });
        }

        /// <summary>
        /// The last form Submit posted, including its token and captcha code, kept so the register
        /// test can replay it.
        /// </summary>
        private Dictionary<string, string> posted;

        /// <summary>
        /// Takes the value of the hidden antiforgery input. When the pattern does not match,
        /// Groups[1].Value is an empty string rather than null.
        /// </summary>
        private static string FormToken(string page) =>
            Regex.Match(page, "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;

        /// <summary>
        /// Opens the page's form, loads its captcha and reads the code (the cookie holds its MD5), then posts.
        /// </summary>
        private async Task<JObject> Submit(HttpClient client, string controller, string action, Dictionary<string, string> form, string code = null)
        {
            // Copies the caller's form so it is left unchanged. The token comes from the
            // controller's Index page, fetched by the same client so the antiforgery cookie
            // matches.
            form = new Dictionary<string, string>(form) { ["__RequestVerificationToken"] = FormToken(await client.GetStringAsync($"/{controller}/Index")) };
            var image = await client.GetAsync($"/{controller}/GetVerifyCode");
            // Takes the first VerifyCode cookie and drops its attributes after ';'. Substring(11)
            // then strips the 11-character "VerifyCode=" prefix, leaving the protected payload.
            var cookie = image.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("VerifyCode=")).Split(';')[0].Substring(11);
            // These purpose strings must match the ones the controllers protect with, or Unprotect
            // throws.
            var purpose = controller == "Account" ? typeof(Controllers.AccountController).FullName + ".VerifyCode" : "Elvevo.Cloud.Console.RegisterController.VerifyCode";
            // The factory's own services share the app's key ring, which is what lets the test
            // read the cookie.
            var hash = console.Services.GetDataProtector(purpose).Unprotect(cookie);
            // With 32 characters there are at most 32^4 = 1,048,576 candidates.
            const string chars = "23456789abcdefghjklmnpqrstuvwxyz";
            // An explicit code skips the search. Otherwise the query is lazy and stops at the
            // first candidate whose MD5 matches; First throws if none does.
            form["code"] = code ?? (from a in chars from b in chars from c in chars from d in chars select $"{a}{b}{c}{d}").First(s => Utils.MD5(s) == hash);
            // The assignment inside the call records the exact posted form in posted.
            var response = await client.PostAsync($"/{controller}/{action}", new FormUrlEncodedContent(posted = form));
            // The body is parsed as JSON whatever the HTTP status.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SignIn_RefusesWrongCaptchaEmptyFieldsWrongPassword_SignOut()
        {
            var client = Browser();
            Assert.Contains("Elvevo Cloud 登录", await client.GetStringAsync("/Account/Index"));
            // Bytes 1 to 3 of a PNG signature read "PNG".
            Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(await client.GetByteArrayAsync("/Account/GetVerifyCode"), 1, 3));

            // "0000" can never be a generated code, since '0' is not in the search alphabet, so it
            // always exercises the wrong-captcha path.
            Assert.Equal("验证码错误", (string)(await Submit(client, "Account", "Verification", Admin, "0000"))["message"]);
            Assert.Equal(209, (int)(await Submit(client, "Account", "Verification", new Dictionary<string, string> { ["email"] = "", ["pwd"] = "" }))["code"]);
            Assert.Equal("用户名或密码错误", (string)(await Submit(client, "Account", "Verification", new Dictionary<string, string>(Admin) { ["pwd"] = Utils.MD5("wrong") }))["message"]);
            // A successful sign-in leaves the auth cookie in this client's cookie store, which the
            // next request relies on.
            Assert.Equal(200, (int)(await Submit(client, "Account", "Verification", Admin))["code"]);
            Assert.Contains("UserName: 管理员", await client.GetStringAsync("/Home/Info"));

            // With redirects followed, RequestMessage is the last request in the chain, so its
            // path shows where sign-out ended up.
            Assert.Equal("/Account", (await client.GetAsync("/Account/SignOut")).RequestMessage.RequestUri.AbsolutePath);
            Assert.Equal("/Account/Index", (await client.GetAsync("/Home/Info")).RequestMessage.RequestUri.AbsolutePath);

            // A separate Console whose RestWeb calls all get NoSettings checks that the sign-in
            // page still renders when no settings come back.
            using var bare = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureTestServices(s => s.AddHttpClient(Options.DefaultName).ConfigurePrimaryHttpMessageHandler(() => new NoSettings())));
            Assert.Equal(HttpStatusCode.OK, (await bare.CreateClient().GetAsync("/Account/Index")).StatusCode);
        }

        [Fact]
        public async Task Register_ThenSignIn_TakenEmailRefused()
        {
            var client = Browser();
            // A fresh email each run keeps the first registration new, because the fixture's data
            // outlives single tests.
            var form = new Dictionary<string, string> { ["email"] = $"reg-{Guid.NewGuid():N}@elvevo.test", ["fullName"] = "New Learner", ["pwd"] = Utils.MD5("pw") };
            Assert.Equal(200, (int)(await Submit(client, "Register", "Registerze", form))["code"]);
            // Posting the same form again, with a fresh token and code, gets 201 for the email
            // already taken.
            Assert.Equal(201, (int)(await Submit(client, "Register", "Registerze", form))["code"]);
            // Replays the previous request's token and captcha code unchanged with a new email,
            // and expects 209.
            var again = new FormUrlEncodedContent(new Dictionary<string, string>(posted) { ["email"] = $"reg-{Guid.NewGuid():N}@elvevo.test" });
            Assert.Equal(209, (int)JObject.Parse(await (await client.PostAsync("/Register/Registerze", again)).Content.ReadAsStringAsync())["code"]);

            // The registration form also holds email and pwd, so it signs in as the new user; the
            // extra fullName field goes along with it.
            Assert.Equal(200, (int)(await Submit(client, "Account", "Verification", form))["code"]);
            Assert.Contains("UserName: New Learner", await client.GetStringAsync("/Home/Index"));
        }

        [Fact]
        public async Task Pages_OpenForSignedInUser_AnonymousSentToSignIn()
        {
            var client = Browser();
            await Submit(client, "Account", "Verification", Admin);
            // A second client has its own cookie store and so is not signed in. Its redirects are
            // not followed, so Location can be read.
            var anonymous = Browser(false);
            // Each pair is a path and a text the page must show to the signed-in user.
            var pages = new[] {
                ("Home/Index", "HomeUploadUrl: http://127.0.0.1:5300/Upload/UploadFile"), ("Home/Info", "Email: admin@elvevo.test"),
                ("Course/Index", "WebApi: http://127.0.0.1:5100"), ("Course/Study", "WebApi: http"), ("Course/Report", "WebApi: http"),
                ("Exam/Index", "WebApi: http"), ("Exam/Examina", "WebApi: http"), ("ExamRecord/Index", "WebApi: http"), ("ExamRecord/Show", "WebApi: http"),
                ("Note/Index", "ApiAddress: http://127.0.0.1:5100"), ("Notify/Index", "FormId: notify"), ("Notify/Show", "FormId: notify"),
                ("QuestionCollect/Index", "FormId: notify"), ("User/Index", "AddressApi: http://127.0.0.1:5100"), ("User/Pwd", "AddressApi: http") };
            foreach (var (path, shows) in pages)
            {
                Assert.Contains(shows, await client.GetStringAsync("/" + path));
                Assert.Equal("/Account/Index", (await anonymous.GetAsync("/" + path)).Headers.Location.AbsolutePath);
            }
            // The site root also sends anonymous visitors to sign in.
            Assert.Equal("/Account/Index", (await anonymous.GetAsync("/")).Headers.Location.AbsolutePath);
        }

        [Fact]
        public async Task GetToken_AcceptedByRestWeb_UploadImageSavedInConfiguredFolder()
        {
            var client = Browser();
            await Submit(client, "Account", "Verification", Admin);
            // Without the X-XSRF-TOKEN header GetToken answers 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/Auth/GetToken")).StatusCode);
            // The token scraped from the page becomes a default header, so every later request
            // from this client carries it, uploads included.
            client.DefaultRequestHeaders.Add("X-XSRF-TOKEN", FormToken(await client.GetStringAsync("/Home/Index")));

            var api = fx.Factory.CreateClient();
            // The flag field carries the bearer token, which RestWeb then accepts for the
            // user-info call.
            api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JObject.Parse(await client.GetStringAsync("/Auth/GetToken"))["flag"]);
            Assert.Equal("admin@elvevo.test", (string)(await RestWebFixture.Get(api, "/api/User/GetUserInfo"))["JsonValue"]["Email"]);

            // The captcha PNG serves as a real image for the upload.
            var png = await client.GetByteArrayAsync("/Account/GetVerifyCode");
            async Task<JObject> Upload(string name)
            {
                var body = new MultipartFormDataContent { { new ByteArrayContent(png), "file", name } };
                return JObject.Parse(await (await client.PostAsync("/Upload/UploadFile", body)).Content.ReadAsStringAsync());
            }
            // An upper-case extension is accepted; flag holds the site-relative URL of the saved
            // file.
            var url = (string)(await Upload("photo.PNG"))["flag"];
            Assert.StartsWith("/uploads/console/", url);
            // The saved file is read from wwwroot, relative to the test's working directory, and
            // must hold the same bytes that were sent.
            Assert.Equal(png, File.ReadAllBytes("wwwroot" + url));
            // Non-image extensions are refused with 211.
            Assert.Equal(211, (int)(await Upload("notes.txt"))["code"]);
            Assert.Equal(211, (int)(await Upload("setup.exe"))["code"]);
        }
    }
}
