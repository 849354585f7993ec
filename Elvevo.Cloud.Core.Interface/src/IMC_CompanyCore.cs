using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Only sync and a single lookup by company id are offered. Nothing here lists or deletes
    /// companies.
    /// </summary>
    public interface IMC_CompanyCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">同步企业信息列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Company> list);

        /// <summary>
        /// 获取企业详情
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        Task<MC_Company> GetDataAsync(Guid companyId);
    }
}
