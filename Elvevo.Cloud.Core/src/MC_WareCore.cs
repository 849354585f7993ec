/*
 * Manages courseware: sync and company-scoped soft delete through CoreBase, a single lookup and a
 * filtered page list. The page list starts from the company's live wares and applies optional
 * filters on name, category, organization and creator, each only when its parameter key is
 * present.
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
    /// 课件：Keyword 名称，categoryId 分类，OList 组织（主管），UserId 创建人（业务员）
    /// </summary>
    public class MC_WareCore : CoreBase, IMC_WareCore
    {
        public Task<int> SynchrDataAsync(List<MC_Ware> list) => SynchrAsync(list, "CompanyId");

        public Task<int> DeleteDataAsync(Guid companyId, Guid[] ids) => SoftDeleteAsync<MC_Ware>(ids, "CompanyId", companyId);

        public async Task<MC_Ware> GetDataAsync(Guid wareId)
        {
            // Returns null when the ware is unknown or soft deleted.
            using (var context = new Elvevo_Cloud_BaseContext())
                return await context.MC_Ware.FirstOrDefaultAsync(w => w.WareId == wareId && !w.IsDelete);
        }

        public async Task<(List<MC_Ware>, int)> GetDataListByPageAsync(Guid companyId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Each filter adds an AND condition. For example, "categoryId" with two ids and
                // "UserId" with one id returns wares in either category that were created by that
                // one user.
                var query = context.MC_Ware.Where(w => w.CompanyId == companyId && !w.IsDelete);
                var keyWord = ParamString(param, "Keyword");
                if (keyWord != null)
                    query = query.Where(w => w.Name.Contains(keyWord));
                var categoryIds = ParamIds(param, "categoryId");
                if (categoryIds != null)
                    query = query.Where(w => categoryIds.Contains(w.CategoryId));
                var organizaIds = ParamIds(param, "OList");
                if (organizaIds != null)
                    query = query.Where(w => organizaIds.Contains(w.OrganizaId));
                var createUserIds = ParamIds(param, "UserId");
                if (createUserIds != null)
                    query = query.Where(w => createUserIds.Contains(w.CreateUserId));
                // Newest wares come first. Counting and slicing are left to PageAsync.
                return await PageAsync(query.OrderByDescending(w => w.CreateTime), pageSize, pageIndex);
            }
        }
    }
}
