using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Stores collect records, but the paged read returns the collected questions. Deletion takes
    /// ids; whether these are collect ids or question ids is not shown here.
    /// </summary>
    public interface IMC_QuestionCollectCore
    {
        /// <summary>
        /// 同步试题收藏
        /// </summary>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_QuestionCollect> list);

        /// <summary>
        /// 按分页获取试题收藏数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="userId">用户Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Question>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据ID数组删除试题数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);
    }
}
