/*
 * Supplies menus and the home page counts. The counts come from five separate queries over one
 * company's live rows and are returned in an MC_Menu named "Total" rather than a dedicated type.
 * Menu lists are either global or narrowed by a role's menu links, and are always ordered by Sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 菜单。首页统计放在 ExtenKey 中：ExtenKey1 用户数，ExtenKey2 课程数，ExtenKey3 考试数，ExtenKey4 试题数，ExtenKey5 课件数。
    /// </summary>
    public class MC_MenuCore : CoreBase, IMC_MenuCore
    {
        public async Task<MC_Menu> GetTotalDataByHomeAsync(Guid companyId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Each CountAsync finishes before the next starts, since one context cannot run
                // queries at the same time. Values come back as strings; for example, 12 users
                // gives ExtenKey1 "12".
                return new MC_Menu
                {
                    Name = "Total",
                    ExtenKey1 = (await context.MC_User.CountAsync(i => i.CompanyId == companyId && !i.IsDelete)).ToString(),
                    ExtenKey2 = (await context.MC_Course.CountAsync(i => i.CompanyId == companyId && !i.IsDelete)).ToString(),
                    ExtenKey3 = (await context.MC_Exam.CountAsync(i => i.CompanyId == companyId && !i.IsDelete)).ToString(),
                    ExtenKey4 = (await context.MC_Question.CountAsync(i => i.CompanyId == companyId && !i.IsDelete)).ToString(),
                    ExtenKey5 = (await context.MC_Ware.CountAsync(i => i.CompanyId == companyId && !i.IsDelete)).ToString()
                };
            }
        }

        /// <summary>
        /// Not limited to a company: this returns every live menu.
        /// </summary>
        public async Task<List<MC_Menu>> GetDataListByAllAsync()
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                return await context.MC_Menu.Where(m => !m.IsDelete).OrderBy(m => m.Sort).ToListAsync();
            }
        }

        public async Task<List<MC_Menu>> GetDataListByRoleAsync(Guid companyId, Guid rooleId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // menuIds stays a query, so the role filter runs as a subquery in the same
                // database call. Deleted role links are ignored, and a role with no links gets an
                // empty list.
                var menuIds = context.MC_Role_Menu.Where(r => r.CompanyId == companyId && r.RoleId == rooleId && !r.IsDelete).Select(r => r.MenuId);
                return await context.MC_Menu.Where(m => menuIds.Contains(m.MenuId) && !m.IsDelete).OrderBy(m => m.Sort).ToListAsync();
            }
        }
    }
}
