using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Follows the same pattern as the course contract. The two paged listings share a signature
    /// and differ only by name, and both take an integer type code. GetDataByUserAsync takes examId
    /// first and companyId second, while GetDataAsync takes companyId first. A second GetDataAsync
    /// overload takes only the exam id and is meant for admins. Answers are submitted as a list of
    /// questions for one user in one company.
    /// </summary>
    public interface IMC_ExamCore
    {
        /// <summary>
        /// 同步分页类型数据
        /// </summary>
        /// <param name="list">考试列表</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Exam> list);

        /// <summary>
        /// 按考试
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Exam>, int)> GetDataListByPageAsync(Guid companyId, int type, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 按考试
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="type">类型：0-文章，1-课程，2-考试，3-作业，4-问卷,5-问答,6-投票</param>
        Task<(System.Collections.Generic.List<MC_Exam>, int)> GetDataTotalByPageAsync(Guid companyId, int type, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Exam>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, Guid organizaId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <param name="companyId">企业Id</param>
        /// <param name="userId">用户Id</param>
        /// <param name="organizaId">组织Id</param>
        /// <param name="isPreview">是否预览考试</param>
        Task<MC_Exam> GetDataByUserAsync(Guid examId, Guid companyId, Guid userId, Guid organizaId, bool isPreview);

        /// <summary>
        /// 删除考试
        /// </summary>
        Task<int> DeleteDataAsync(Guid[] ids);

        /// <summary>
        /// 获得考试详细信息
        /// </summary>
        Task<MC_Exam> GetDataAsync(Guid companyId, Guid examId);

        /// <summary>
        /// 获得考试详细信息（管理员）
        /// </summary>
        Task<MC_Exam> GetDataAsync(Guid examId);
        
        /// <summary>
        /// 提交用户试卷
        /// </summary>
        Task<int> SubmitExamByUserAsync(Guid companyId, Guid userId, System.Collections.Generic.List<MC_Question> list);
    }
}
