using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// MakePaperDataBuExamAsync builds an exam paper by random selection. Two calls for the same
    /// exam may therefore return different questions. Single questions are fetched by id alone,
    /// with no company.
    /// </summary>
    public interface IMC_QuestionCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">试题列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Question> list);

        /// <summary>
        /// 按分页获取试题数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Question>, int)> GetDataListByPageAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 按随机生成试卷试题
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="examId">试卷Id</param>
        Task<System.Collections.Generic.List<MC_Question>> MakePaperDataBuExamAsync(Guid companyId, Guid examId);

        /// <summary>
        /// 根据ID数组删除试题数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);

        /// <summary>
        /// 获取试题详情
        /// </summary>
        /// <param name="questionId">试题Id</param>
        Task<MC_Question> GetDataAsync(Guid questionId);
    }
}
