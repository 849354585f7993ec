/*
 * Records study time for course wares and lists a user's ware records inside one course record.
 * UpdateDurationAsync checks ownership, then creates or extends the ware record, adds the same
 * time to the course record and may mark it complete, all committed by one SaveChangesAsync. The
 * listing pairs each record with its chapter ware name before paging, so the name can be filtered.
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
    /// 课件学习记录：每个课程记录的每个章节课件一行，只更新 model.UserId 自己的课程记录和课件记录。上报的 Duration 为本次学习时长，累加到课件记录和课程记录，
    /// 课程记录记下最后学习的章节课件；累计时长达到课程时长（大于0）时课程记录 State 置 2（已完成）。
    /// 明细列表的 ExtenKey1 为章节课件名称，keyWord/key 按它筛选。
    /// </summary>
    public class MC_WareRecordCore : CoreBase, IMC_WareRecordCore
    {
        public async Task<int> UpdateDurationAsync(MC_WareRecord model)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // The course record must belong to model.UserId and be live. Otherwise 0 is
                // returned and nothing changes.
                var courseRecord = await context.MC_CourseRecord.FirstOrDefaultAsync(r => r.CourseRecordId == model.CourseRecordId && r.UserId == model.UserId && !r.IsDelete);
                if (courseRecord == null)
                    return 0;
                var now = DateTime.Now;
                // An existing record is found either by its own id or by the course record and
                // chapter ware pair. Matching by the pair prevents a second row for the same ware
                // when the client sends no id.
                var record = await context.MC_WareRecord.FirstOrDefaultAsync(r => r.WareRecordId == model.WareRecordId
                    || (r.CourseRecordId == model.CourseRecordId && r.ChapterWareId == model.ChapterWareId && !r.IsDelete));
                // A matched record owned by someone else also gives 0 and writes nothing.
                if (record != null && record.UserId != model.UserId)
                    return 0;
                if (record == null)
                {
                    model.CourseId = courseRecord.CourseId;
                    model.CreateTime = model.UpdateTime = now;
                    // The incoming model itself is inserted, so its Duration becomes the starting
                    // total. CourseId is copied from the course record instead of being trusted
                    // from input.
                    context.MC_WareRecord.Add(model);
                }
                else
                {
                    record.Duration += model.Duration;
                    record.UpdateTime = now;
                }
                // The course record always receives the reported time, whether the ware row was
                // new or existing.
                courseRecord.Duration += model.Duration;
                courseRecord.LastChapterWareId = model.ChapterWareId;
                courseRecord.UpdateTime = now;
                // A missing course reads as 0. Together with the check for greater than 0, this
                // means a course without a positive duration never completes. Example: course 600,
                // recorded 550, reported 60 gives 610, so State becomes 2. State is never set back
                // here.
                var courseDuration = await context.MC_Course.Where(c => c.CourseId == courseRecord.CourseId).Select(c => c.Duration).FirstOrDefaultAsync();
                if (courseDuration > 0 && courseRecord.Duration >= courseDuration)
                    courseRecord.State = 2;
                // Returns the number of rows written. It is 0 only when no tracked change exists.
                return await context.SaveChangesAsync();
            }
        }

        public async Task<(List<MC_WareRecord>, int)> GetDataByUserPageAsync(Guid courseRecordId, Guid companyId, Guid userId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // The name comes from a correlated subquery and is null when no chapter ware row
                // matches. The keyword filter therefore runs in the database before paging, not on
                // the loaded page.
                var query = context.MC_WareRecord.Where(r => r.CourseRecordId == courseRecordId && r.CompanyId == companyId && r.UserId == userId && !r.IsDelete)
                    .Select(r => new { r, name = context.MC_Chapter_Ware.Where(w => w.ChapterWareId == r.ChapterWareId).Select(w => w.Name).FirstOrDefault() });
                var keyWord = ParamString(param, "keyWord", "key");
                if (keyWord != null)
                    query = query.Where(i => i.name.Contains(keyWord));
                var (list, total) = await PageAsync(query.OrderByDescending(i => i.r.CreateTime), pageSize, pageIndex);
                // The name is copied into ExtenKey1 after paging, on the returned objects only.
                list.ForEach(i => i.r.ExtenKey1 = i.name);
                return (list.Select(i => i.r).ToList(), total);
            }
        }
    }
}
