/*
 * Course data for the console and for learners. Console lists share a private Query with company,
 * keyword and Guid-list filters, and the statistics list adds per-course counts of learning
 * records. Learner lists and single-course reads go through Grants and attach the user's course
 * record through the Exten fields.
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
    /// 课程。学员课程为授权给学员（ObjectId=学员）或其组织的课程，附学员的课程记录：
    /// ExtenKey2 记录Id，ExtenKey3 开始学习时间（yyyy-MM-dd HH:mm:ss）；GetDataByUserAsync 另把记录Id放入 ExtenKey1（与新建记录时控制器所设一致）。
    /// 后台统计列表（GetDataTotalByPageAsync）：ExtenKey1 开始学习人数，ExtenKey2 完成人数（记录 State 2）。
    /// </summary>
    public class MC_CourseCore : CoreBase, IMC_CourseCore
    {
        /// <summary>
        /// No owner column, so an existing course with the same key is overwritten whatever its
        /// company.
        /// </summary>
        public Task<int> SynchrDataAsync(List<MC_Course> list) => SynchrAsync(list);

        public Task<int> DeleteDataAsync(Guid[] ids) => SoftDeleteAsync<MC_Course>(ids);

        public async Task<MC_Course> GetDataAsync(Guid companyId, Guid courseId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
                return await context.MC_Course.FirstOrDefaultAsync(c => c.CourseId == courseId && c.CompanyId == companyId && !c.IsDelete);
        }

        /// <summary>
        /// 后台筛选：keyWord 名称，categoryId 分类，organizaIds 组织（主管），userId 创建人（业务员）
        /// </summary>
        private static IQueryable<MC_Course> Query(Elvevo_Cloud_BaseContext context, Guid companyId, Dictionary<string, object> param)
        {
            var query = context.MC_Course.Where(c => c.CompanyId == companyId && !c.IsDelete);
            var keyWord = ParamString(param, "keyWord");
            if (keyWord != null)
                query = query.Where(c => c.Name.Contains(keyWord));
            // categoryId, organizaIds and userId each take one Guid or a quoted comma list. An
            // unparsable value gives an empty list, which filters out every course.
            var categoryIds = ParamIds(param, "categoryId");
            if (categoryIds != null)
                query = query.Where(c => categoryIds.Contains(c.CategoryId));
            var organizaIds = ParamIds(param, "organizaIds");
            if (organizaIds != null)
                query = query.Where(c => organizaIds.Contains(c.OrganizaId));
            var createUserIds = ParamIds(param, "userId");
            if (createUserIds != null)
                query = query.Where(c => createUserIds.Contains(c.CreateUserId));
            // Newest first, which also fixes the order PageAsync pages over.
            return query.OrderByDescending(c => c.CreateTime);
        }

        public async Task<(List<MC_Course>, int)> GetDataListByPageAsync(Guid companyId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
                return await PageAsync(Query(context, companyId, param), pageSize, pageIndex);
        }

        public async Task<(List<MC_Course>, int)> GetDataTotalByPageAsync(Guid companyId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Records are not narrowed by user, so each course counts all of its non-deleted
                // records.
                var records = context.MC_CourseRecord.Where(r => !r.IsDelete);
                // The counts are correlated subqueries inside the projection, so a page and its
                // counts come from one query. The total counts courses, not records.
                var (list, total) = await PageAsync(Query(context, companyId, param).Select(c => new
                {
                    c,
                    begun = records.Count(r => r.CourseId == c.CourseId),
                    done = records.Count(r => r.CourseId == c.CourseId && r.State == 2)
                }), pageSize, pageIndex);
                foreach (var item in list)
                {
                    // For example, a course with 5 records, 2 of them in State 2, gets ExtenKey1
                    // "5" and ExtenKey2 "2". These values are set on entities whose context is not
                    // saved.
                    item.c.ExtenKey1 = item.begun.ToString();
                    item.c.ExtenKey2 = item.done.ToString();
                }
                return (list.Select(i => i.c).ToList(), total);
            }
        }

        /// <summary>
        /// 授予学员本人或其组织的课程授权
        /// </summary>
        private static IQueryable<MC_CourseEmpower> Grants(Elvevo_Cloud_BaseContext context, Guid userId, Guid organizaId)
        {
            // Any non-deleted grant naming either id in ObjectId makes a course visible. The
            // caller uses Any rather than a join, so a course granted both ways is still listed
            // once.
            return context.MC_CourseEmpower.Where(e => !e.IsDelete && (e.ObjectId == userId || e.ObjectId == organizaId));
        }

        /// <summary>
        /// 学员课程：keyWord 名称；state/LearnState 记录状态；IsEnd 已过期（LimitType 2 截止日、3 开始学习后 EndNum 天）
        /// </summary>
        public async Task<(List<MC_Course>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, Guid organizaId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var grants = Grants(context, userId, organizaId);
                // A left join to the user's records: a course without a record still appears, with
                // r null. A course yields one row per matching record.
                var query = from c in context.MC_Course
                            where c.CompanyId == companyId && !c.IsDelete && grants.Any(e => e.CourseId == c.CourseId)
                            join r in context.MC_CourseRecord.Where(r => r.UserId == userId && !r.IsDelete) on c.CourseId equals r.CourseId into rs
                            from r in rs.DefaultIfEmpty()
                            select new { c, r };
                var keyWord = ParamString(param, "keyWord");
                if (keyWord != null)
                    query = query.Where(i => i.c.Name.Contains(keyWord));
                // "state" is tried before "LearnState". int.Parse throws on a non-numeric value.
                // Courses without a record have no state and match no state value.
                var state = ParamString(param, "state", "LearnState");
                if (state != null)
                {
                    int learnState = int.Parse(state);
                    query = query.Where(i => i.r.State == learnState);
                }
                // Any non-empty IsEnd value turns this filter on; the value itself is not read.
                if (ParamString(param, "IsEnd") != null)
                {
                    var tomorrow = DateTime.Today.AddDays(1);
                    // Comparing against the start of tomorrow counts all of today as expired. For
                    // LimitType 3, a record started on day D with EndNum 7 matches once today is
                    // D+7 or later.
                    query = query.Where(i => (i.c.LimitType == 2 && i.c.EndTime < tomorrow) || (i.c.LimitType == 3 && i.r.CreateTime.AddDays(i.c.EndNum) < tomorrow));
                }
                var (list, total) = await PageAsync(query.OrderByDescending(i => i.c.CreateTime), pageSize, pageIndex);
                foreach (var item in list.Where(i => i.r != null))
                {
                    // Courses without a record keep ExtenKey2 and ExtenKey3 as loaded.
                    item.c.ExtenKey2 = item.r.CourseRecordId.ToString();
                    item.c.ExtenKey3 = item.r.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return (list.Select(i => i.c).ToList(), total);
            }
        }

        public async Task<MC_Course> GetDataByUserAsync(Guid courseId, Guid companyId, Guid userId, Guid organizaId, bool isPreview)
        {
            // The course is read in its own context before the grant check opens a second one.
            var course = await GetDataAsync(companyId, courseId);
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Returns null for a missing or deleted course, or when the user has no grant.
                // isPreview skips only the grant check.
                if (course == null || (!isPreview && !await Grants(context, userId, organizaId).AnyAsync(e => e.CourseId == courseId)))
                    return null;
                // When several non-deleted records exist, the earliest by CreateTime is used.
                var record = await context.MC_CourseRecord.Where(r => r.CourseId == courseId && r.UserId == userId && !r.IsDelete).OrderBy(r => r.CreateTime).FirstOrDefaultAsync();
                if (record != null)
                {
                    course.ExtenKey1 = course.ExtenKey2 = record.CourseRecordId.ToString();
                    course.ExtenKey3 = record.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return course;
            }
        }
    }
}
