/*
 * Declares the role contract: bulk sync of a role list, an unpaged list filtered by company and a
 * parameter dictionary, and deletion by an array of ids.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Deletion takes no company id here.
    /// </summary>
    public interface IMC_RoleCore
    {
        /// <summary>
        /// 同步角色信息
        /// </summary>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Role> list);

        /// <summary>
        /// 根据列表
        /// </summary>
        Task<System.Collections.Generic.List<MC_Role>> GetDataListByAllAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param);

        /// <summary>
        /// 根据ID数组删除角色数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);
    }
}
