/*
 * Declares role-to-menu link operations: bulk sync, an unpaged company-scoped list filtered by a
 * parameter dictionary, and deletion by link ids.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    public interface IMC_Role_MenuCore
    {
        /// <summary>
        /// 同步角色菜单信息
        /// </summary>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Role_Menu> list);

        /// <summary>
        /// Returns a plain list with no page arguments, so no count comes back with it.
        /// </summary>
        Task<System.Collections.Generic.List<MC_Role_Menu>> GetDataListByAllAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param);

        /// <summary>
        /// 根据ID数组删除角色菜单数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);
    }
}
