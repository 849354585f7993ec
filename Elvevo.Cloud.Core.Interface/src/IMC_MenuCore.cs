/*
 * Declares menu lookups: home-page totals for one company, the full menu list with no filter, and
 * the menus for a company and a role id.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// The role parameter is named rooleId, as declared.
    /// </summary>
    public interface IMC_MenuCore
    {
        /// <summary>
        /// 获取首页统计数据
        /// </summary>
        Task<MC_Menu> GetTotalDataByHomeAsync(Guid companyId);

        /// <summary>
        /// 获取菜单列表
        /// </summary>
        Task<System.Collections.Generic.List<MC_Menu>> GetDataListByAllAsync();

        /// <summary>
        /// 根据企业获
        /// </summary>
        Task<System.Collections.Generic.List<MC_Menu>> GetDataListByRoleAsync(Guid companyId, Guid rooleId);
    }
}
