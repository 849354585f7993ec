/*
 * Drives RestWeb's account, user, organisation, role and settings endpoints over HTTP through the
 * shared RestWebFixture, signing in with hashed passwords as real callers do. The tests belong to
 * the RestWeb collection, so xUnit runs them one after another on one fixture and one database.
 * Names carry random tags so rows left by other tests never match later searches. Clients come
 * from fx.ClientAs with a chosen user and role type, and optionally an organisation, role or
 * company. The static Get, Post and PostForm helpers return the parsed JSON reply, whose Code each
 * step asserts, and a direct Elvevo_Cloud_BaseContext query checks what sign-in stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Data.Context;
using static Elvevo.Cloud.Tests.RestWebFixture;

namespace Elvevo.Cloud.Tests
{
    /// <summary>
    /// J1 account, J2 users admin, J3 organisations, J4 roles and menus, J5 settings and cache.
    /// </summary>
    [Collection("RestWeb")]
    public class AccountTests
    {
        private readonly RestWebFixture fx;

        public AccountTests(RestWebFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// RestWeb's sign-in takes the credentials in a form post, not in the URL.
        /// </summary>
        private static Task<Newtonsoft.Json.Linq.JObject> Login(System.Net.Http.HttpClient client, string email, string pwd) =>
            PostForm(client, "/api/User/GetUserByLogin", new Dictionary<string, string> { ["email"] = email, ["pwd"] = pwd });

        /// <summary>
        /// Creates the user through an administrator client acting as createUserId, so that id is
        /// stored as the creator, then reads the new id back through a sign-in as that user.
        /// </summary>
        private async Task<Guid> CreateUser(string email, int roleType, Guid organizaId, Guid createUserId)
        {
            var admin = await fx.ClientAs(createUserId, 1);
            // The role id is a fixed Guid whose last digit is the role type; for example, roleType
            // 3 gives one ending in 0013.
            var roleId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-00000000001" + roleType);
            var res = await Post(admin, "/api/User/SynchrDataByModel", new { Email = email, FullName = "U " + roleType, Pwd = Utils.MD5("pw"), RoleId = roleId, OrganizaId = organizaId });
            Assert.Equal(200, (int)res["Code"]);
            // The password is hashed with Utils.MD5 both when saved and when signing in, so the
            // same input gives the same stored value.
            var login = await Login(admin, email, Utils.MD5("pw"));
            return Guid.Parse((string)login["JsonValue"]["UserId"]);
        }

        [Fact]
        public async Task Account_SignIn_Info_UpdateInfo_UpdatePwd_Register()
        {
            // A client with role type 0 acts as the service caller, which may sign users in and
            // register them.
            var service = await fx.ClientAs(Guid.NewGuid(), 0);
            Assert.Equal(212, (int)(await Login(service, "admin@elvevo.test", "wrong"))["Code"]);
            Assert.Equal(209, (int)(await Login(service, "", ""))["Code"]);
            var login = await Login(service, "admin@elvevo.test", Utils.MD5("123456"));
            Assert.Equal(200, (int)login["Code"]);
            Assert.Equal(1, (int)login["JsonValue"]["RoleType"]);
            // The credentials are not taken from the URL.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, (await service.GetAsync("/api/User/GetUserByLogin?email=admin@elvevo.test&pwd=" + Utils.MD5("123456"))).StatusCode);
            // Reads the database directly to check that the successful sign-in stamped the
            // administrator's LoginTime.
            using (var context = new Elvevo_Cloud_BaseContext())
                Assert.NotNull(context.MC_User.Single(u => u.UserId == AdminId).LoginTime);

            var email = "reg-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@x.test";
            // Name, company, role and organisation go in the query string, while email and
            // password go in the form body.
            string register = $"/api/User/RegisterByUser?fullName=Reg&companyId={CompanyId}&roleId={Elvevo_Cloud_BaseContext.SeedLearnerRoleId}&organizaId={OrganizaId}";
            var credentials = new Dictionary<string, string> { ["email"] = email, ["pwd"] = Utils.MD5("a") };
            Assert.Equal(200, (int)(await PostForm(service, register, credentials))["Code"]);
            // The second identical registration is refused, so an email can be registered only
            // once.
            Assert.Equal(201, (int)(await PostForm(service, register, credentials))["Code"]);
            // Only the sites' service token registers: a signed-in user's token is refused.
            Assert.Equal(214, (int)(await PostForm(await fx.ClientAs(Guid.NewGuid(), 4), register, new Dictionary<string, string> { ["email"] = "x" + email, ["pwd"] = "p" }))["Code"]);

            var userId = Guid.Parse((string)(await Login(service, email, Utils.MD5("a")))["JsonValue"]["UserId"]);
            var me = await fx.ClientAs(userId, 4);
            var info = await Get(me, "/api/User/GetUserInfo");
            // The user's own info comes back with Pwd blanked.
            Assert.Equal("", (string)info["JsonValue"]["Pwd"]);
            Assert.Equal(200, (int)(await Post(me, "/api/User/UpdateInfo", new { UserId = userId, FullName = "Renamed", Phone = "1" }))["Code"]);
            Assert.Equal("Renamed", (string)(await Get(me, "/api/User/GetUserInfo"))["JsonValue"]["FullName"]);
            // UpdatePwd checks oldPwd against the stored hash. A wrong one changes nothing, and
            // the later sign-in with the new hash shows the right one took effect.
            Assert.Equal(201, (int)(await Get(me, $"/api/User/UpdatePwd?oldPwd=bad&newPwd={Utils.MD5("b")}"))["Code"]);
            Assert.Equal(200, (int)(await Get(me, $"/api/User/UpdatePwd?oldPwd={Utils.MD5("a")}&newPwd={Utils.MD5("b")}"))["Code"]);
            Assert.Equal(200, (int)(await Login(service, email, Utils.MD5("b")))["Code"]);

            // The built-in administrator is answered "success" without a change.
            var admin = await fx.Admin();
            // Read together with the next line, which signs in with the old password: the reply is
            // 200 but nothing changed.
            Assert.Equal(200, (int)(await Get(admin, $"/api/User/UpdatePwd?oldPwd=x&newPwd={Utils.MD5("c")}"))["Code"]);
            Assert.Equal(200, (int)(await Login(service, "admin@elvevo.test", Utils.MD5("123456")))["Code"]);
        }

        [Fact]
        public async Task UsersAdmin_Create_Batch_List_RoleFilters_Reset_Delete()
        {
            var admin = await fx.Admin();
            var orgId = Guid.NewGuid();
            Assert.Equal(200, (int)(await Post(admin, "/api/Organiza/SynchrDataByModel", new { OrganizaId = orgId, Name = "Branch", FatherId = OrganizaId, CompanyId }))["Code"]);
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Master sits in the top organisation, Sales in the new branch, and the learner is
            // created by the Sales user. The role filters below rely on this layout.
            var masterId = await CreateUser($"m-{tag}@x.test", 2, OrganizaId, AdminId);
            var salesId = await CreateUser($"s-{tag}@x.test", 3, orgId, AdminId);
            await CreateUser($"l-{tag}@x.test", 4, orgId, salesId);

            // A taken email is refused.
            var dup = await Post(admin, "/api/User/SynchrDataByModel", new { Email = $"m-{tag}@x.test", FullName = "Dup", Pwd = "p", RoleId = Elvevo_Cloud_BaseContext.SeedLearnerRoleId, OrganizaId });
            Assert.Equal(201, (int)dup["Code"]);

            // Batch rows with a bad email are skipped.
            var rows = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new { Email = $"b1-{tag}@x.test", FullName = "B1", Pwd = "p" }, new { Email = "not-an-email", FullName = "B2", Pwd = "p" } });
            // ExtenKey1 carries the rows as a JSON string, and the organisation and role apply to
            // every row.
            Assert.Equal(200, (int)(await Post(admin, "/api/User/SynchrDataByBatch", new { ExtenKey1 = rows, OrganizaId = orgId, RoleId = Elvevo_Cloud_BaseContext.SeedLearnerRoleId }))["Code"]);
            var page = await Get(admin, $"/api/User/GetDataListByPage?keyWord={tag}&pageIndex=1&pageSize=10");
            // Flag holds the match count: master, sales, learner and the one valid batch row make
            // 4, since the bad email was skipped.
            Assert.Equal("4", (string)page["Flag"]);
            // GetDataTotalByPage returns the rows themselves in JsonValue, not a count.
            Assert.Single((await Get(admin, $"/api/User/GetDataTotalByPage?keyWord=b1-{tag}&pageIndex=1&pageSize=10"))["JsonValue"]);

            // A Master sees its organisation and those below it; a Sales user sees the users it created.
            var master = await fx.ClientAs(masterId, 2, OrganizaId);
            // The Master sits in the top organisation, so the branch below it brings all 4 tagged
            // users into view.
            Assert.Equal("4", (string)(await Get(master, $"/api/User/GetDataListByPage?keyWord={tag}&pageIndex=1&pageSize=10"))["Flag"]);
            var sales = await fx.ClientAs(salesId, 3, orgId);
            var salesPage = await Get(sales, $"/api/User/GetDataTotalByPage?keyWord={tag}&pageIndex=1&pageSize=10");
            // b1 was created by the administrator, so the learner created by Sales is the only
            // tagged user Sales sees.
            Assert.Equal($"l-{tag}@x.test", (string)salesPage["JsonValue"].Single()["Email"]);
            var learner = await fx.ClientAs(Guid.NewGuid(), 4);
            Assert.Equal(214, (int)(await Get(learner, "/api/User/GetDataListByPage?pageIndex=1&pageSize=10"))["Code"]);

            // A reset password signs in once hashed.
            var reset = await Get(admin, $"/api/User/ResetPwdByUser?userId={salesId}");
            // Flag holds the new plain password; hashing it with Utils.MD5 gives the value sign-in
            // compares.
            Assert.Equal(200, (int)(await Login(admin, $"s-{tag}@x.test", Utils.MD5((string)reset["Flag"])))["Code"]);

            // Another company's administrator neither changes nor deletes this company's users.
            var other = await fx.ClientAs(Guid.NewGuid(), 1, companyId: Guid.NewGuid());
            Assert.Equal(211, (int)(await Post(other, "/api/User/SynchrDataByModel", new { UserId = salesId, Email = $"s-{tag}@x.test", FullName = "Moved", Pwd = "p", RoleId = Elvevo_Cloud_BaseContext.SeedLearnerRoleId, OrganizaId }))["Code"]);
            Assert.Equal(211, (int)(await Get(other, $"/api/User/DeleteDataById?strIds={salesId}"))["Code"]);
            // The count is still 4, so the refused delete left the Sales user in place.
            Assert.Equal("4", (string)(await Get(admin, $"/api/User/GetDataListByPage?keyWord={tag}&pageIndex=1&pageSize=10"))["Flag"]);

            // The built-in users are never deleted.
            Assert.Equal(200, (int)(await Get(admin, $"/api/User/DeleteDataById?strIds={AdminId},{ManagerId},{salesId}"))["Code"]);
            // Only the Sales user goes: the count drops from 4 to 3 and the administrator can
            // still sign in. The built-in ids in the same list were skipped without failing the
            // call.
            Assert.Equal("3", (string)(await Get(admin, $"/api/User/GetDataListByPage?keyWord={tag}&pageIndex=1&pageSize=10"))["Flag"]);
            Assert.Equal(200, (int)(await Login(admin, "admin@elvevo.test", Utils.MD5("123456")))["Code"]);
        }

        [Fact]
        public async Task Organisations_Create_List_Delete()
        {
            var admin = await fx.Admin();
            // A fresh user id on each run means this Sales user's organisation list holds only
            // what this test creates.
            var salesId = Guid.NewGuid();
            var sales = await fx.ClientAs(salesId, 3);
            // An empty name is refused. The next post carries no OrganizaId, and the list then
            // holds one new organisation.
            Assert.Equal(209, (int)(await Post(sales, "/api/Organiza/SynchrDataByModel", new { Name = "" }))["Code"]);
            Assert.Equal(200, (int)(await Post(sales, "/api/Organiza/SynchrDataByModel", new { Name = "Sales org" }))["Code"]);
            var mine = (await Get(sales, "/api/Organiza/GetDataList"))["JsonValue"];
            Assert.Equal("Sales org", (string)mine.Single()["Name"]);
            var id = (string)mine.Single()["OrganizaId"];
            // The administrator's list includes the Sales user's organisation, and the
            // administrator's delete empties the Sales list again.
            Assert.Contains((await Get(admin, "/api/Organiza/GetDataList"))["JsonValue"], o => (string)o["OrganizaId"] == id);
            Assert.Equal(200, (int)(await Get(admin, "/api/Organiza/DeleteDataById?strIds=" + id))["Code"]);
            Assert.Empty((await Get(sales, "/api/Organiza/GetDataList"))["JsonValue"]);
        }

        [Fact]
        public async Task RolesAndMenus_SaveWithMenus_List_MenusOfRole_Home()
        {
            var admin = await fx.Admin();
            var menus = (await Get(admin, "/api/Menu/GetDataListByAll"))["JsonValue"];
            var roleId = Guid.NewGuid();
            // The role's menus travel as a JSON list of MenuId objects in ExtenKey1; here the
            // first two menus are linked.
            var links = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new { MenuId = (string)menus[0]["MenuId"] }, new { MenuId = (string)menus[1]["MenuId"] } });
            var sales = await fx.ClientAs(Guid.NewGuid(), 3);
            // RoleId Guid.Empty makes this post create a new role.
            Assert.Equal(200, (int)(await Post(sales, "/api/Role/SynchrDataByModel", new { RoleId = Guid.Empty, Name = "Editors", Type = 3, ExtenKey1 = links }))["Code"]);
            var role = (await Get(admin, "/api/Role/GetDataListByAll?keyWord=Editors"))["JsonValue"].Single();
            // The by-type list never offers role type 4.
            Assert.DoesNotContain((await Get(admin, "/api/Role/GetDataListByTypeAll"))["JsonValue"], r => (int)r["Type"] == 4);
            Assert.Equal("2", (string)(await Get(admin, "/api/RoleMenu/GetDataListByAll?roleId=" + role["RoleId"]))["Flag"]);
            Assert.Equal("2", (string)(await Get(sales, "/api/RoleMenu/GetDataListByAll?roleId=" + role["RoleId"]))["Flag"]);
            // A client carrying the new role id sees exactly the two linked menus, while the
            // administrator sees 16.
            var editor = await fx.ClientAs(Guid.NewGuid(), 3, null, Guid.Parse((string)role["RoleId"]));
            Assert.Equal(2, (await Get(editor, "/api/RoleMenu/GetMenuByRole"))["JsonValue"].Count());
            Assert.Equal(16, (await Get(admin, "/api/RoleMenu/GetMenuByRole"))["JsonValue"].Count());
            Assert.True((int)(await Get(admin, "/api/Menu/GetTotalDataByHome"))["JsonValue"]["ExtenKey1"] >= 2);
            // DeleteDataById takes strIds from a form post here, not from the query string.
            var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "strIds", (string)role["RoleId"] } });
            var other = await fx.ClientAs(Guid.NewGuid(), 1, companyId: Guid.NewGuid());
            // An administrator of a different company is refused and the role survives. The owning
            // administrator then deletes it, after which the search answers 212.
            Assert.Contains("\"Code\":211", await (await other.PostAsync("/api/Role/DeleteDataById", form)).Content.ReadAsStringAsync());
            Assert.Single((await Get(admin, "/api/Role/GetDataListByAll?keyWord=Editors"))["JsonValue"]);
            Assert.Contains("\"Code\":200", await (await admin.PostAsync("/api/Role/DeleteDataById", form)).Content.ReadAsStringAsync());
            Assert.Equal(212, (int)(await Get(admin, "/api/Role/GetDataListByAll?keyWord=Editors"))["Code"]);
        }

        [Fact]
        public async Task Settings_ReadThroughCache_Save_Flush()
        {
            var admin = await fx.Admin();
            // type 0 is refused.
            Assert.Equal(209, (int)(await Get(admin, "/api/Config/GetDataListByType?type=0"))["Code"]);
            Assert.Equal(200, (int)(await Get(admin, "/api/Config/FlushAllCache"))["Code"]);
            // With isCached=true the read goes through the cache. After the flush, this call fills
            // the entry that the next lines read straight from MemCached.
            var cached = (await Get(admin, "/api/Config/GetDataListByType?type=2&isCached=true"))["JsonValue"];
            Assert.Contains(cached, c => (string)c["ConfigKey"] == "Area");
            // The key is MC_Config_ followed by the type, so type 2 gives MC_Config_2.
            var stored = await Cached.MemCached.GetAsync<System.Collections.Generic.List<Entity.Models.MC_Config>>("MC_Config_2");
            Assert.Equal(cached.Count(), stored.Count);

            // After a save by list, the next cached read returns the new value, so the old cached
            // list is not served.
            Assert.Equal(200, (int)(await Post(admin, "/api/Config/SynchrDataByList", new[] { new { Type = 2, ConfigKey = "Area", ConfigValue = "Changed" } }))["Code"]);
            var fresh = (await Get(admin, "/api/Config/GetDataListByType?type=2&isCached=true"))["JsonValue"];
            Assert.Equal("Changed", (string)fresh.Single(c => (string)c["ConfigKey"] == "Area")["ConfigValue"]);

            Assert.Equal(200, (int)(await Get(admin, "/api/Config/FlushAllCache"))["Code"]);
            // After a flush, the entry is gone.
            Assert.Null(await Cached.MemCached.GetAsync<System.Collections.Generic.List<Entity.Models.MC_Config>>("MC_Config_2"));
            var learner = await fx.ClientAs(Guid.NewGuid(), 4);
            // A learner may not flush the cache.
            Assert.Equal(214, (int)(await Get(learner, "/api/Config/FlushAllCache"))["Code"]);
        }
    }
}
