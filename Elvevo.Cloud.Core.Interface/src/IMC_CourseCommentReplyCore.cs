/*
 * Declares the matching async contract for replies to course comments, offering the same delete,
 * paged query and list synchronization.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    public interface IMC_CourseCommentReplyCore
    {
        Task<int> DeleteDataAsync(Guid userId, Guid[] ids);

        /// <summary>
        /// Replies are paged by their parent comment id alone, with no company or course argument.
        /// </summary>
        Task<(List<MC_CourseCommentReply> data, int total)> GetDataListByUserPageAsync(Guid courseCommentId, Dictionary<string, object> param, int pageSize, int pageIndex);

        Task<int> SynchrDataAsync(List<MC_CourseCommentReply> list);
    }
}
