/*
 * Saves, lists and soft deletes a company's roles. The list starts from the company's live roles
 * and adds a name substring filter, a creator filter and an exclusion of one role Type, each only
 * when its parameter is present.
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
    /// 角色（Type 即 RoleType）。参数："@Name" 名称关键字，"@CreateUserId" 创建人，"@IsHide" 不列出该 Type 的角色。
    /// </summary>
    public class MC_RoleCore : CoreBase, IMC_RoleCore
    {
        public Task<int> SynchrDataAsync(List<MC_Role> list)
        {
            return SynchrAsync(list);
        }

        public async Task<List<MC_Role>> GetDataListByAllAsync(Guid companyId, Dictionary<string, object> param)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = context.MC_Role.Where(r => r.CompanyId == companyId && !r.IsDelete);
                string name = ParamString(param, "@Name");
                if (name != null)
                    query = query.Where(r => r.Name.Contains(name));
                var createUserIds = ParamIds(param, "@CreateUserId");
                if (createUserIds != null)
                    query = query.Where(r => createUserIds.Contains(r.CreateUserId));
                string isHide = ParamString(param, "@IsHide");
                if (isHide != null)
                {
                    // int.Parse throws on a value that is not a number, so a malformed "@IsHide"
                    // fails the whole call instead of being ignored. For example, "4" leaves out
                    // every role with Type 4.
                    int hideType = int.Parse(isHide);
                    query = query.Where(r => r.Type != hideType);
                }
                // Roles are sorted by Type ascending and, within one Type, newest first.
                return await query.OrderBy(r => r.Type).ThenByDescending(r => r.CreateTime).ToListAsync();
            }
        }

        public Task<int> DeleteDataAsync(Guid[] ids)
        {
            return SoftDeleteAsync<MC_Role>(ids);
        }
    }
}
