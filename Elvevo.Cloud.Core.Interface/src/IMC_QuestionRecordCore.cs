/*
 * Declares reads of exam results as question lists. One read is scoped to an exam record, an exam
 * and a user; the management variant takes no user id.
 */
using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    public interface IMC_QuestionRecordCore
    {
        /// <summary>
        /// 获取考试查看结果
        /// </summary>
        Task<System.Collections.Generic.List<MC_Question>> GetDataListByAllAsync(Guid examRecordId, Guid examId, Guid userId);

        /// <summary>
        /// 获取考试查看结果（管理平台）
        /// </summary>
        Task<System.Collections.Generic.List<MC_Question>> GetDataListByAll_ManageAsync(Guid examRecordId, Guid examId);
    }
}
