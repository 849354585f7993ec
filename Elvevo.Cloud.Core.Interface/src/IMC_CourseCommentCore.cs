/*
 * Declares an async contract for course comments: deletion of ids on behalf of a user, paged
 * querying and synchronizing a whole list.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    public interface IMC_CourseCommentCore
    {
        Task<int> DeleteDataAsync(Guid userId, Guid[] ids);

        /// <summary>
        /// Yields one page of comments together with an integer total, returned as a single tuple.
        /// </summary>
        Task<(List<MC_CourseComment> data, int total)> GetDataListByUserPageAsync(Guid companyId, Guid courseId, Dictionary<string, object> param, int pageSize, int pageIndex);

        Task<int> SynchrDataAsync(List<MC_CourseComment> list);
    }
}
