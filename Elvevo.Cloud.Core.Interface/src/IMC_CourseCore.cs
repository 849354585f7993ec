using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Offers separate listings for learners and for the admin back end. GetDataListByPageAsync and
    /// GetDataTotalByPageAsync share the same signature, so the method name alone picks which
    /// listing runs. The user methods also take an organisation id, so results can depend on the
    /// learner's unit as well as the learner. GetDataByUserAsync puts courseId first and companyId
    /// second, while GetDataAsync takes them the other way round. Both are Guids, so swapped
    /// arguments still compile.
    /// </summary>
    public interface IMC_CourseCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">课程列表</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Course> list);

        /// <summary>
        /// 按分页获取课程数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Course>, int)> GetDataListByPageAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 获取管理后台课程数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Course>, int)> GetDataTotalByPageAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 按分页获取个人课程数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="userId">学员Id</param>
        /// <param name="organizaId">组织架构Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Course>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, Guid organizaId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 获取客户端课程实体
        /// </summary>
        /// <param name="courseId">课程Id</param>
        /// <param name="companyId">企业Id</param>
        /// <param name="userId">学员Id</param>
        /// <param name="organizaId">组织架构Id</param>
        /// <param name="isPreview">是否预览</param>
        Task<MC_Course> GetDataByUserAsync(Guid courseId, Guid companyId, Guid userId, Guid organizaId, bool isPreview);

        /// <summary>
        /// 根据ID数组删除课程数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);

        /// <summary>
        /// 获取课程详情
        /// </summary>
        /// <param name="companyId">企业Id</param>
        /// <param name="courseId">课程Id</param>
        Task<MC_Course> GetDataAsync(Guid companyId, Guid courseId);
    }
}
