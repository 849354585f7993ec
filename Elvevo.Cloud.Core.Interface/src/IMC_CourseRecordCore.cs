using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// 课程学习记录
    /// </summary>
    public interface IMC_CourseRecordCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">课程学习记录列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_CourseRecord> list);

        /// <summary>
        /// 按分页获取课程学习记录数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="courseId">课程Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_CourseRecord>, int)> GetDataListByPageAsync(Guid companyId, Guid courseId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 获取课程学习记录统计数据
        /// </summary>
        /// <param name="companyId">企业Id</param>
        /// <param name="userId">学员Id</param>
        Task<MC_CourseRecord> GetCourseRecordTotalByUserAsync(Guid companyId, Guid userId);
    }
}
