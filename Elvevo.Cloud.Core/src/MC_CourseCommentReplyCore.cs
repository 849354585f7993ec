/*
 * Stores, soft-deletes and pages replies under one course comment. Edits and deletes apply only to
 * rows whose UserId matches, and listing goes by the parent comment, newest first.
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
    /// 评论回复：按评论列出，Context 按内容筛选
    /// </summary>
    public class MC_CourseCommentReplyCore : CoreBase, IMC_CourseCommentReplyCore
    {
        public Task<int> SynchrDataAsync(List<MC_CourseCommentReply> list) => SynchrAsync(list, "UserId");

        public Task<int> DeleteDataAsync(Guid userId, Guid[] ids) => SoftDeleteAsync<MC_CourseCommentReply>(ids, "UserId", userId);

        public async Task<(List<MC_CourseCommentReply> data, int total)> GetDataListByUserPageAsync(Guid courseCommentId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Replies are selected by their parent comment id and by not being deleted.
                var query = context.MC_CourseCommentReply.Where(c => c.CourseCommentId == courseCommentId && !c.IsDelete);
                var keyWord = ParamString(param, "Context");
                if (keyWord != null)
                    query = query.Where(c => c.Context.Contains(keyWord));
                // Newest first. An empty or missing Context parameter leaves the keyword filter
                // off.
                return await PageAsync(query.OrderByDescending(c => c.CreateTime), pageSize, pageIndex);
            }
        }
    }
}
