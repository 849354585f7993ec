using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// GetChildDataListByAllAsync starts from a given unit and returns the units below it.
    /// GetDataListByAllAsync returns the company's units filtered by param.
    /// </summary>
    public interface IMC_OrganizaCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">组织架构列表</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Organiza> list);

        /// <summary>
        /// 按
        /// </summary>
        /// <param name="companyId">企业Id</param>
        /// <param name="param">查询参数集合</param>
        Task<System.Collections.Generic.List<MC_Organiza>> GetDataListByAllAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param);

        /// <summary>
        /// 按分
        /// </summary>
        /// <param name="companyId">企业Id</param>
        /// <param name="currentOrganizaId">组织架构Id</param>
        Task<System.Collections.Generic.List<MC_Organiza>> GetChildDataListByAllAsync(Guid companyId, Guid currentOrganizaId);

        /// <summary>
        /// 根据ID数组删除组织架构数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);
    }
}
