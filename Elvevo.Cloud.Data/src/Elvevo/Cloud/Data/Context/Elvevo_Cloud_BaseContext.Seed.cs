/*
 * Declares EF Core seed rows: the company, root organization, four roles, two built-in users, the
 * menus with admin links, and configuration entries. Every row uses a fixed key and a fixed
 * timestamp. The static Guid fields expose the seeded ids, and RegisterCompanyId, RegisterRoleId
 * and RegisterOrganizaId point back to them.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Data.Context
{
    /// <summary>
    /// 初始数据：企业、根组织、角色（Type即RoleType：1管理员，2主管，3业务员，4学员）、内置管理员、菜单和配置
    /// 内置账号 admin@elvevo.test 与 manager@elvevo.test，密码均为 123456（库中为其MD5）
    /// </summary>
    public partial class Elvevo_Cloud_BaseContext
    {
        public static readonly Guid SeedCompanyId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-000000000001");
        public static readonly Guid SeedOrganizaId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-000000000002");
        public static readonly Guid SeedAdminRoleId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-000000000011");
        public static readonly Guid SeedLearnerRoleId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-000000000014");

        /// <summary>
        /// HasData needs explicit key values. Keys are built by appending a number to a fixed
        /// prefix, and each table's number range is separate, so keys cannot collide across tables.
        /// </summary>
        private static void SeedData(ModelBuilder modelBuilder)
        {
            // A constant value keeps the seed identical between model builds. With a changing
            // value, migrations would detect a data change every time.
            var time = new DateTime(2019, 1, 1);
            var adminId = Guid.Parse("cb8ec608-833e-47f1-8d8b-2710fd7e1008");
            var managerId = Guid.Parse("23c5e553-e840-48de-9ba7-16435cd5648c");
            // Stored as the hash string directly, because login compares the received value with
            // Pwd without hashing it.
            const string pwd = "e10adc3949ba59abbe56e057f20f883e";

            modelBuilder.Entity<MC_Company>().HasData(new MC_Company { CompanyId = SeedCompanyId, Name = "Elvevo", Phone = "", Address = "", Linkman = "", Linktel = "", CreateTime = time, UpdateTime = time });
            modelBuilder.Entity<MC_Organiza>().HasData(new MC_Organiza { OrganizaId = SeedOrganizaId, CompanyId = SeedCompanyId, CreateUserId = adminId, Name = "总部", CreateTime = time, UpdateTime = time });

            string[] roles = { "管理员", "主管", "业务员", "学员" };
            for (int i = 0; i < roles.Length; i++)
            {
                // Appending i + 1 to an 11-digit prefix gives ids ending 11 to 14. Type 1
                // therefore matches SeedAdminRoleId and Type 4 matches SeedLearnerRoleId. The
                // pattern holds only while there are at most nine roles.
                modelBuilder.Entity<MC_Role>().HasData(new MC_Role { RoleId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-00000000001" + (i + 1)), CompanyId = SeedCompanyId, CreateUserId = adminId, Name = roles[i], Type = i + 1, CreateTime = time, UpdateTime = time });
            }

            // Both built-in users get the admin role, so FillRoleTypeAsync gives each of them
            // RoleType 1.
            modelBuilder.Entity<MC_User>().HasData(
                new MC_User { UserId = adminId, CompanyId = SeedCompanyId, RoleId = SeedAdminRoleId, OrganizaId = SeedOrganizaId, CreateUserId = adminId, Email = "admin@elvevo.test", Pwd = pwd, FullName = "管理员", Phone = "", Pic = "", CreateTime = time, UpdateTime = time },
                new MC_User { UserId = managerId, CompanyId = SeedCompanyId, RoleId = SeedAdminRoleId, OrganizaId = SeedOrganizaId, CreateUserId = adminId, Email = "manager@elvevo.test", Pwd = pwd, FullName = "系统管理员", Phone = "", Pic = "", CreateTime = time, UpdateTime = time });

            string[,] menus = {
                { "首页", "/Home/Index" }, { "组织架构", "/Organiza/Index" }, { "角色管理", "/Role/Index" }, { "用户管理", "/User/Index" },
                { "分类管理", "/Category/Index" }, { "课件管理", "/Ware/Index" }, { "课程管理", "/Course/Index" }, { "章节管理", "/Chapter/Index" },
                { "题库管理", "/Question/Index" }, { "考试管理", "/Exam/Index" }, { "组卷策略", "/Strategy/Index" }, { "阅卷管理", "/ExamRecord/Index" },
                { "通知管理", "/Notify/Index" }, { "邮件通知", "/Mail/Index" }, { "统计报表", "/Report/Course" }, { "系统设置", "/Config/Site" } };
            for (int i = 0; i < menus.GetLength(0); i++)
            {
                // Appending i + 10 keeps the suffix at two digits for up to 90 menus. The 16 menus
                // here take 10 to 25. Sort runs from 1 in array order.
                var menuId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-0000000001" + (i + 10));
                modelBuilder.Entity<MC_Menu>().HasData(new MC_Menu { MenuId = menuId, Name = menus[i, 0], Url = menus[i, 1], Icon = "", Sort = i + 1, CreateTime = time, UpdateTime = time });
                // Only the admin role is linked to menus. The other seeded roles start with no
                // menu links.
                modelBuilder.Entity<MC_Role_Menu>().HasData(new MC_Role_Menu { RoleMenuId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-0000000002" + (i + 10)), CompanyId = SeedCompanyId, MenuId = menuId, RoleId = SeedAdminRoleId, CreateUserId = adminId, CreateTime = time, UpdateTime = time });
            }

            // 类型：1邮件，2站点，3上传
            string[,] configs = {
                { "1", "OfficialMail", "noreply@elvevo.test" }, { "1", "TicketNo", "elvevo-mail" }, { "1", "POP3Config", "localhost" },
                { "2", "Area", "Elvevo Cloud" }, { "2", "TermsFileName", "terms.html" }, { "2", "UserRegIsOpen", "是" },
                { "2", "ApiServerUrl_Dashboard", "http://127.0.0.1:5300/Home/Index" }, { "2", "mzdmServerScheme", "http" }, { "2", "kvudsKey", "127.0.0.1" },
                { "2", "homeUploadUrl", "http://127.0.0.1:5300/Upload/UploadFile" },
                { "3", "FileSave_ServerPath", "wwwroot/uploads/console" }, { "3", "FileSave_Url", "/uploads/console" },
                { "3", "BookImages", "../Elvevo.Cloud.Console/wwwroot/uploads/book" }, { "3", "VideoPath", "http://127.0.0.1:5300/uploads/book" },
                { "3", "WareImages", "../Elvevo.Cloud.Console/wwwroot/uploads/ware" }, { "3", "FilePath", "http://127.0.0.1:5300/uploads/ware" }, { "3", "WareServeraddress", "../data/wares" },
                { "3", "clientId", "elvevo-manage" }, { "3", "clientSecret", "elvevo-manage-secret" },
                { "2", "RegisterCompanyId", SeedCompanyId.ToString() }, { "2", "RegisterRoleId", SeedLearnerRoleId.ToString() }, { "2", "RegisterOrganizaId", SeedOrganizaId.ToString() } };
            for (int i = 0; i < configs.GetLength(0); i++)
            {
                // The first column is parsed as the integer Type. The 22 rows take key suffixes 10
                // to 31 under the prefix ending in 3, which keeps them apart from the menu and
                // link keys.
                modelBuilder.Entity<MC_Config>().HasData(new MC_Config { ConfigId = Guid.Parse("0d3e2a10-5c1f-4a8e-9b5d-0000000003" + (i + 10)), Type = int.Parse(configs[i, 0]), ConfigKey = configs[i, 1], ConfigValue = configs[i, 2], Remark = "", CreateTime = time, UpdateTime = time });
            }
        }
    }
}
