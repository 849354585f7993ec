/*
 * Manages the random draw strategies of an exam. Sync and delete pass the CompanyId column and,
 * for delete, the company value through to the CoreBase helpers. The paged list is limited to one
 * company and exam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 随机组卷策略：分类、题型、数量、每题分值
    /// </summary>
    public class MC_StrategyCore : CoreBase, IMC_StrategyCore
    {
        public Task<int> SynchrDataAsync(List<MC_Strategy> list) => SynchrAsync(list, "CompanyId");

        public Task<int> DeleteDataAsync(Guid companyId, Guid[] ids) => SoftDeleteAsync<MC_Strategy>(ids, "CompanyId", companyId);

        public async Task<(List<MC_Strategy>, int)> GetDataListByPageAsync(Guid companyId, Guid examId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Guid.TryParse returns false for a missing or malformed keyword, so in that case
                // the category filter below is simply skipped.
                var query = context.MC_Strategy.Where(s => s.CompanyId == companyId && s.ExamId == examId && !s.IsDelete);
                // 策略没有文字字段：关键字为分类Id时按分类筛选
                if (Guid.TryParse(ParamString(param, "KeyWord"), out Guid categoryId))
                    query = query.Where(s => s.CategoryId == categoryId);
                return await PageAsync(query.OrderByDescending(s => s.CreateTime), pageSize, pageIndex);
            }
        }
    }
}
