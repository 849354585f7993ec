using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Courseware is paged per company, but single items are fetched by id alone.
    /// </summary>
    public interface IMC_WareCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">课件列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Ware> list);

        /// <summary>
        /// 按分页获取课件数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Ware>, int)> GetDataListByPageAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据ID数组删除课件数据
        /// </summary>
        /// <param name="companyId">公司Id，只删除该公司的数据</param>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid companyId, Guid[] ids);

        /// <summary>
        /// 获取课件详情
        /// </summary>
        /// <param name="wareId">课件Id</param>
        Task<MC_Ware> GetDataAsync(Guid wareId);
    }
}
