using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Exam strategies are paged per exam inside one company. Deletion goes by strategy id within the company.
    /// </summary>
    public interface IMC_StrategyCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">考试策略列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Strategy> list);

        /// <summary>
        /// 按分页获取考试策略数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="examId">考试Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Strategy>, int)> GetDataListByPageAsync(Guid companyId, Guid examId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据ID数组删除考试策略数据
        /// </summary>
        /// <param name="companyId">公司Id，只删除该公司的数据</param>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid companyId, Guid[] ids);
    }
}
