/*
 * Hosts RestWeb in memory for the RestWeb collection. Before the factory is built, its connection
 * string is pointed at a new temporary SQLite file through an environment variable. Tests get
 * bearer tokens through ClientAs or Admin, which mint them directly with Auths instead of signing
 * in. The static Get, Post and PostForm helpers parse every reply as a JSON object. Dispose stops
 * the host, clears SQLite pools and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Data.Context;

namespace Elvevo.Cloud.Tests
{
    /// <summary>
    /// RestWeb built from its own Program and Startup on a fresh SQLite file; tokens come from Auths.
    /// </summary>
    public class RestWebFixture : IDisposable
    {
        public static readonly Guid AdminId = Guid.Parse("cb8ec608-833e-47f1-8d8b-2710fd7e1008");
        public static readonly Guid ManagerId = Guid.Parse("23c5e553-e840-48de-9ba7-16435cd5648c");
        public static readonly Guid CompanyId = Elvevo_Cloud_BaseContext.SeedCompanyId;
        public static readonly Guid OrganizaId = Elvevo_Cloud_BaseContext.SeedOrganizaId;

        /// <summary>
        /// A unique name per fixture instance, so each run starts on a fresh database file.
        /// </summary>
        private readonly string dbFile = Path.Combine(Path.GetTempPath(), "elvevo-test-" + Guid.NewGuid() + ".db");
        public WebApplicationFactory<RestWeb.Program> Factory { get; }

        public RestWebFixture()
        {
            // This must be set before the host is built, because configuration is read then. The
            // double underscore maps to the ConnectionStrings:Elvevo key in ASP.NET Core
            // configuration.
            Environment.SetEnvironmentVariable("ConnectionStrings__Elvevo", "Data Source=" + dbFile);
            Factory = new WebApplicationFactory<RestWeb.Program>();
            // Creating and dropping one client makes the host start here in the constructor rather
            // than in the first test.
            Factory.CreateClient().Dispose();
        }

        /// <summary>
        /// A client whose bearer token carries the given user's claims.
        /// </summary>
        public async Task<HttpClient> ClientAs(Guid userId, int roleType, Guid? organizaId = null, Guid? roleId = null, Guid? companyId = null)
        {
            var client = Factory.CreateClient();
            // The organization, company and role default to the seed values, with the seed admin
            // role as the role default. The token is requested with a lifetime argument of 60.
            var token = await Auths.GetAccessToken(userId.ToString(), (companyId ?? CompanyId).ToString(), (roleId ?? Elvevo_Cloud_BaseContext.SeedAdminRoleId).ToString(), (organizaId ?? OrganizaId).ToString(), roleType, 60);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        /// <summary>
        /// Uses AdminId with roleType 1 and all seed defaults.
        /// </summary>
        public Task<HttpClient> Admin() => ClientAs(AdminId, 1);

        public static async Task<JObject> Get(HttpClient client, string url)
        {
            var response = await client.GetAsync(url);
            // The status code is not checked. A body that is not a JSON object makes JObject.Parse
            // throw, which fails the test.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public static async Task<JObject> Post(HttpClient client, string url, object body)
        {
            // Newtonsoft's default settings keep the anonymous types' property names exactly as
            // written.
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public static async Task<JObject> PostForm(HttpClient client, string url, Dictionary<string, string> fields)
        {
            var response = await client.PostAsync(url, new FormUrlEncodedContent(fields));
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public void Dispose()
        {
            Factory.Dispose();
            // Pooled connections can keep the file open, so the pools are cleared before the file
            // is deleted.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(dbFile);
        }
    }

    /// <summary>
    /// xUnit creates one RestWebFixture for all classes marked [Collection("RestWeb")] and runs
    /// those classes one after another.
    /// </summary>
    [CollectionDefinition("RestWeb")]
    public class RestWebCollection : ICollectionFixture<RestWebFixture>
    {
    }
}
