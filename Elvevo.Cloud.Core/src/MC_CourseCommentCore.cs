/*
 * Stores, soft-deletes and pages comments on a course. Writes are scoped by UserId, so edits and
 * deletes reach only the calling user's comments. The listing covers every user's comments for one
 * company and course, newest first.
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
    /// 课程评论：按课程列出，Context 按内容筛选
    /// </summary>
    public class MC_CourseCommentCore : CoreBase, IMC_CourseCommentCore
    {
        /// <summary>
        /// An existing comment whose UserId differs from the incoming one is skipped. A delete
        /// matches only rows carrying the given userId.
        /// </summary>
        public Task<int> SynchrDataAsync(List<MC_CourseComment> list) => SynchrAsync(list, "UserId");

        public Task<int> DeleteDataAsync(Guid userId, Guid[] ids) => SoftDeleteAsync<MC_CourseComment>(ids, "UserId", userId);

        public async Task<(List<MC_CourseComment> data, int total)> GetDataListByUserPageAsync(Guid companyId, Guid courseId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = context.MC_CourseComment.Where(c => c.CompanyId == companyId && c.CourseId == courseId && !c.IsDelete);
                var keyWord = ParamString(param, "Context");
                if (keyWord != null)
                    query = query.Where(c => c.Context.Contains(keyWord));
                // Sorted by CreateTime descending before paging, and the Context parameter is
                // matched as a substring.
                return await PageAsync(query.OrderByDescending(c => c.CreateTime), pageSize, pageIndex);
            }
        }
    }
}
