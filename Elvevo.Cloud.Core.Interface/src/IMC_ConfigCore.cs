/*
 * Declares the contract for configuration records: a bulk sync of a list that returns an int, and
 * a read of records by an integer type.
 */
using Elvevo.Cloud.Entity.Models;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// The type read also takes a boolean isCached argument, passed alongside the type.
    /// </summary>
    public interface IMC_ConfigCore
    {
        /// <summary>
        /// 同步配置信息
        /// </summary>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Config> list);

        /// <summary>
        /// 根据类型获取配置信息
        /// </summary>
        Task<System.Collections.Generic.List<MC_Config>> GetDataListByTypeAsync(int type, bool isCached);
    }
}
