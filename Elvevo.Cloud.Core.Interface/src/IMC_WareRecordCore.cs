/*
 * Declares courseware study records: an update of study duration from one record, and a paged
 * per-user list under a course record and a company.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// The paged read returns its page with an int beside it.
    /// </summary>
    public interface IMC_WareRecordCore
    {
        /// <summary>
        /// 修改课件学习时间
        /// </summary>
        Task<int> UpdateDurationAsync(MC_WareRecord model);

        /// <summary>
        /// 按分页获取课件学习明细数据列表
        /// </summary>
        Task<(System.Collections.Generic.List<MC_WareRecord>, int)> GetDataByUserPageAsync(Guid courseRecordId, Guid companyId, Guid userId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);
    }
}
