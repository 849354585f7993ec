using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Paging returns the exam-question links. GetDataListByAllAsync instead returns the questions
    /// themselves, filtered by param, so the two results have different element types.
    /// </summary>
    public interface IMC_Exam_QuestionCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">试卷试题列表集合</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Exam_Question> list);

        /// <summary>
        /// 按分页获取试卷试题数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="examId">考试Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Exam_Question>, int)> GetDataListByPageAsync(Guid companyId, Guid examId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据试卷获取所有的试题对象
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="examId">试卷Id</param>
        /// <param name="param">查询参数集合</param>
        Task<System.Collections.Generic.List<MC_Question>> GetDataListByAllAsync(Guid companyId, Guid examId, System.Collections.Generic.Dictionary<string, object> param);

        /// <summary>
        /// 根据ID数组删除试卷试题数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid[] ids);
    }
}
