/*
 * Reads and maintains organization trees. The full list is ordered by Sort and then CreateTime,
 * and can be limited by the creator-id parameter. The child lookup loads the company's live
 * organizations once and walks down the FatherId links in memory.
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
    /// 组织架构。参数 "{insdelhrglkj_77063_sndnhjk90ksx}" 为创建人（业务员只看自己创建的）。
    /// 下级组织含起始组织本身及其各级下级（FatherId）。
    /// </summary>
    public class MC_OrganizaCore : CoreBase, IMC_OrganizaCore
    {
        public Task<int> SynchrDataAsync(List<MC_Organiza> list)
        {
            return SynchrAsync(list);
        }

        public async Task<List<MC_Organiza>> GetDataListByAllAsync(Guid companyId, Dictionary<string, object> param)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = context.MC_Organiza.Where(o => o.CompanyId == companyId && !o.IsDelete);
                // The key is matched as the literal string shown, and any number of creator ids
                // may be given.
                var createUserIds = ParamIds(param, "{insdelhrglkj_77063_sndnhjk90ksx}");
                if (createUserIds != null)
                    query = query.Where(o => createUserIds.Contains(o.CreateUserId));
                return await query.OrderBy(o => o.Sort).ThenBy(o => o.CreateTime).ToListAsync();
            }
        }

        public async Task<List<MC_Organiza>> GetChildDataListByAllAsync(Guid companyId, Guid currentOrganizaId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // All live organizations are loaded at once, so the walk below needs no further
                // queries.
                var all = await context.MC_Organiza.Where(o => o.CompanyId == companyId && !o.IsDelete).ToListAsync();
                var result = all.Where(o => o.OrganizaId == currentOrganizaId).ToList();
                // result grows while it is being walked, so children added in one pass are visited
                // later in the same loop. A chain A → B → C gives [A, B, C]. The Contains check
                // stops a FatherId cycle from repeating without end. An unknown or deleted
                // currentOrganizaId gives an empty list.
                for (int i = 0; i < result.Count; i++)
                    result.AddRange(all.Where(o => o.FatherId == result[i].OrganizaId && !result.Contains(o)));
                return result;
            }
        }

        public Task<int> DeleteDataAsync(Guid[] ids)
        {
            return SoftDeleteAsync<MC_Organiza>(ids);
        }
    }
}
