/*
 * Lists, upserts and soft-deletes the ware entries of one chapter, scoped to a company. A private
 * Query supplies the shared filter and order, so the paged and full lists agree. The paged list
 * can also be narrowed by a name keyword.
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
    /// 章节课件关系，按 Sort 排序；"a.Name|a.Remark" 按名称筛选
    /// </summary>
    public class MC_Chapter_WareCore : CoreBase, IMC_Chapter_WareCore
    {
        public Task<int> SynchrDataAsync(List<MC_Chapter_Ware> list) => SynchrAsync(list, "CompanyId");

        public Task<int> DeleteDataAsync(Guid companyId, Guid[] ids) => SoftDeleteAsync<MC_Chapter_Ware>(ids, "CompanyId", companyId);

        private static IQueryable<MC_Chapter_Ware> Query(Elvevo_Cloud_BaseContext context, Guid companyId, Guid chapterId)
        {
            // Only non-deleted rows of the given company and chapter are returned, ordered by Sort
            // ascending with CreateTime breaking ties.
            return context.MC_Chapter_Ware.Where(w => w.CompanyId == companyId && w.ChapterId == chapterId && !w.IsDelete)
                .OrderBy(w => w.Sort).ThenBy(w => w.CreateTime);
        }

        public async Task<(List<MC_Chapter_Ware> dataList, int count)> GetDataListByPageAsync(Guid companyId, Guid chapterId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = Query(context, companyId, chapterId);
                // "a.Name|a.Remark" is passed as one literal key, and its value is matched against
                // Name only.
                var keyWord = ParamString(param, "a.Name|a.Remark");
                if (keyWord != null)
                    query = query.Where(w => w.Name.Contains(keyWord));
                return await PageAsync(query, pageSize, pageIndex);
            }
        }

        public async Task<List<MC_Chapter_Ware>> GetDataListByAllAsync(Guid companyId, Guid chapterId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
                return await Query(context, companyId, chapterId).ToListAsync();
        }
    }
}
