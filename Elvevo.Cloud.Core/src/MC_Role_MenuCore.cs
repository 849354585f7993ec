/*
 * Saves, lists and soft deletes the role-to-menu links of a company. The list starts from the
 * company's live links and narrows by role ids and creator ids only when those parameters are
 * present. Unlike the role list, it is not paged.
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
    /// 角色菜单。参数："@RoleId" 角色，"@CreateUserId" 创建人。
    /// </summary>
    public class MC_Role_MenuCore : CoreBase, IMC_Role_MenuCore
    {
        public Task<int> SynchrDataAsync(List<MC_Role_Menu> list)
        {
            return SynchrAsync(list);
        }

        public async Task<List<MC_Role_Menu>> GetDataListByAllAsync(Guid companyId, Dictionary<string, object> param)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = context.MC_Role_Menu.Where(r => r.CompanyId == companyId && !r.IsDelete);
                var roleIds = ParamIds(param, "@RoleId");
                if (roleIds != null)
                    query = query.Where(r => roleIds.Contains(r.RoleId));
                var createUserIds = ParamIds(param, "@CreateUserId");
                if (createUserIds != null)
                    query = query.Where(r => createUserIds.Contains(r.CreateUserId));
                // Newest links come first. When both filters are given, a link must match a listed
                // role and a listed creator.
                return await query.OrderByDescending(r => r.CreateTime).ToListAsync();
            }
        }

        public Task<int> DeleteDataAsync(Guid[] ids)
        {
            return SoftDeleteAsync<MC_Role_Menu>(ids);
        }
    }
}
