using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Notes are listed only per user within a company. Deletion takes the user and removes only that user's notes.
    /// </summary>
    public interface IMC_NoteCore
    {
        /// <summary>
        /// 同步备注数据
        /// </summary>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Note> list);

        /// <summary>
        /// 按分页获取备注数据列表
        /// </summary>
        Task<(System.Collections.Generic.List<MC_Note>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据ID数组删除备注数据
        /// </summary>
        Task<int> DeleteDataAsync(Guid userId, Guid[] ids);
    }
}
