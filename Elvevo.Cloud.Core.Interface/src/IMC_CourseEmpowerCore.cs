using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Course assignments are paged per course inside one company. Deletion goes by assignment id
    /// only.
    /// </summary>
    public interface IMC_CourseEmpowerCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">课程分配列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_CourseEmpower> list);

        /// <summary>
        /// 按分页获取课程分配数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="courseId">课程Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_CourseEmpower>, int)> GetDataListByPageAsync(Guid companyId, Guid courseId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据ID数组删除课程分配数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);
    }
}
