/*
 * Declares the exam-record operations: per-user totals within a company, single-record reads for
 * the owning user or for marking, paged lists by user or by exam within a company, and submission
 * of marked answers as a question list.
 */
using Elvevo.Cloud.Entity.Models;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Both single reads find one record by its record id; the user read also takes a userId, while
    /// the marking read takes the record id alone. Each paged list returns its page together with
    /// an int.
    /// </summary>
    public interface IMC_ExamRecordCore
    {
        /// <summary>
        /// 获取考试记录详情
        /// </summary>
        Task<MC_ExamRecord> GetExamRecordTotalByUserAsync(System.Guid companyId, System.Guid userId);

        /// <summary>
        /// 获取考试记录详情
        /// </summary>
        Task<MC_ExamRecord> GetDataByUserAsync(System.Guid examRecordId, System.Guid userId);

        /// <summary>
        /// 获取页面数据
        /// </summary>
        Task<(System.Collections.Generic.List<MC_ExamRecord>, int)> GetDataListByUserPageAsync(System.Guid userId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 提交考试记录
        /// </summary>
        Task<int> SubmitMarkExamRecordByUserAsync(System.Guid companyId, System.Collections.Generic.List<MC_Question> list);

        /// <summary>
        /// 获取考试记录详情
        /// </summary>
        Task<MC_ExamRecord> GetDataByMarkAsync(System.Guid examRecordId);

        /// <summary>
        /// 获取页面数据
        /// </summary>
        Task<(System.Collections.Generic.List<MC_ExamRecord>, int)> GetDataListByPageAsync(System.Guid companyId, System.Guid examId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);
    }
}
