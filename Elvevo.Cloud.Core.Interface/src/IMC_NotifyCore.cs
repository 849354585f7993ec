using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Single notices are fetched by id alone, without a company, unlike the paged listing, which
    /// is company scoped.
    /// </summary>
    public interface IMC_NotifyCore
    {
        /// <summary>
        /// 将数据同步到通知管理类型数据中心
        /// </summary>
        /// <param name="list">同步通知管理信息列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Notify> list);

        /// <summary>
        /// 按分页获取通知管理信息数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Notify> Result, int Total)> GetDataListByPageAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 获取通知管理详情
        /// </summary>
        /// <param name="notifyId">通知Id</param>
        Task<MC_Notify> GetDataAsync(Guid notifyId);

        /// <summary>
        /// 根据ID数组删除通知管理数据
        /// </summary>
        /// <param name="companyId">公司Id，只删除该公司的数据</param>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid companyId, Guid[] ids);
    }
}
