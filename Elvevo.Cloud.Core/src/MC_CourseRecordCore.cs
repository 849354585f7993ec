/*
 * Reads course learning records. It returns an admin page of one course's records joined to their
 * learners, and per-learner counts of courses started and finished. Each method opens its own
 * context. Computed values are carried in the ExtenKey string fields of the returned entities
 * rather than in a separate result type.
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
    /// 课程学习记录（State 1 学习中，2 已完成）。后台列表：ExtenKey1 学员姓名，ExtenKey2 学员邮箱；keyWord 按姓名或邮箱，organizaId 按学员组织。
    /// 学员统计：ExtenKey1 已开始学习的课程数，ExtenKey2 已完成的课程数。
    /// </summary>
    public class MC_CourseRecordCore : CoreBase, IMC_CourseRecordCore
    {
        public Task<int> SynchrDataAsync(List<MC_CourseRecord> list) => SynchrAsync(list);

        public async Task<(List<MC_CourseRecord>, int)> GetDataListByPageAsync(Guid companyId, Guid courseId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // This is an inner join, so a record whose UserId has no MC_User row is left out
                // of both the page and the total.
                var query = from r in context.MC_CourseRecord
                            where r.CompanyId == companyId && r.CourseId == courseId && !r.IsDelete
                            join u in context.MC_User on r.UserId equals u.UserId
                            select new { r, u };
                var keyWord = ParamString(param, "keyWord");
                if (keyWord != null)
                    query = query.Where(i => i.u.FullName.Contains(keyWord) || i.u.Email.Contains(keyWord));
                // organizaId may carry several ids, and a learner in any one of them matches.
                var organizaIds = ParamIds(param, "organizaId");
                if (organizaIds != null)
                    query = query.Where(i => organizaIds.Contains(i.u.OrganizaId));
                var (list, total) = await PageAsync(query.OrderByDescending(i => i.r.CreateTime), pageSize, pageIndex);
                list.ForEach(i => { i.r.ExtenKey1 = i.u.FullName; i.r.ExtenKey2 = i.u.Email; });
                return (list.Select(i => i.r).ToList(), total);
            }
        }

        public async Task<MC_CourseRecord> GetCourseRecordTotalByUserAsync(Guid companyId, Guid userId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // records stays a query, so each count below is its own database round trip over
                // the same filter.
                var records = context.MC_CourseRecord.Where(r => r.CompanyId == companyId && r.UserId == userId && !r.IsDelete);
                // Counts are taken over distinct CourseId, so several records for one course count
                // once. For example, two records for course A (one of them at State 2) and one
                // record for course B give ExtenKey1 "2" and ExtenKey2 "1".
                return new MC_CourseRecord
                {
                    CompanyId = companyId,
                    UserId = userId,
                    ExtenKey1 = (await records.Select(r => r.CourseId).Distinct().CountAsync()).ToString(),
                    ExtenKey2 = (await records.Where(r => r.State == 2).Select(r => r.CourseId).Distinct().CountAsync()).ToString()
                };
            }
        }
    }
}
