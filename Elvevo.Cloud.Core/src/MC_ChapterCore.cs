/*
 * Reads and writes course chapters for one company, and inserts, updates and soft deletes only
 * rows whose CompanyId matches. The study list first loads the ordered chapters. It then loads, in
 * a second context, the course's ware links with the user's summed study time, and attaches each
 * chapter's wares as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 章节，按 Sort 排序。学习用列表：章节的 ExtenKey1 为其课件（MC_Chapter_Ware 列表）的 JSON，
    /// 每个课件的 ExtenKey1 为该学员在其上的学习时长。
    /// </summary>
    public class MC_ChapterCore : CoreBase, IMC_ChapterCore
    {
        /// <summary>
        /// An existing chapter owned by another company is skipped rather than overwritten.
        /// </summary>
        public Task<int> SynchrDataAsync(List<MC_Chapter> list) => SynchrAsync(list, "CompanyId");

        public Task<int> DeleteDataAsync(Guid companyId, Guid[] ids) => SoftDeleteAsync<MC_Chapter>(ids, "CompanyId", companyId);

        public async Task<List<MC_Chapter>> GetDataListByAllAsync(Guid companyId, Guid courseId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
                return await context.MC_Chapter.Where(c => c.CompanyId == companyId && c.CourseId == courseId && !c.IsDelete)
                    .OrderBy(c => c.Sort).ThenBy(c => c.CreateTime).ToListAsync();
        }

        public async Task<List<MC_Chapter>> GetDataListByAllToStudyAsync(Guid companyId, Guid courseId, Guid userId)
        {
            var chapters = await GetDataListByAllAsync(companyId, courseId);
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // The time per ware is a correlated sum over the user's non-deleted MC_WareRecord
                // rows, computed within the same database query.
                var wares = await context.MC_Chapter_Ware.Where(w => w.CompanyId == companyId && w.CourseId == courseId && !w.IsDelete)
                    .OrderBy(w => w.Sort).ThenBy(w => w.CreateTime)
                    .Select(w => new { w, time = context.MC_WareRecord.Where(r => r.ChapterWareId == w.ChapterWareId && r.UserId == userId && !r.IsDelete).Sum(r => r.Duration) })
                    .ToListAsync();
                // The context is never saved, so setting ExtenKey1 changes only the returned
                // objects, not the database.
                wares.ForEach(i => i.w.ExtenKey1 = i.time.ToString());
                // Wares are grouped by ChapterId in memory, and a chapter with no wares gets "[]".
                // Wares of a deleted or missing chapter appear under no chapter.
                chapters.ForEach(c => c.ExtenKey1 = JsonConvert.SerializeObject(wares.Where(i => i.w.ChapterId == c.ChapterId).Select(i => i.w)));
                return chapters;
            }
        }
    }
}
