using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Chapters are always fetched within one course. The study variant also takes the learner's
    /// id, so its result can differ from learner to learner for the same course.
    /// </summary>
    public interface IMC_ChapterCore
    {
        /// <summary>
        /// 同步章节数据
        /// </summary>
        /// <param name="list">章节信息</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Chapter> list);

        /// <summary>
        /// 根据课程获取章节数据
        /// </summary>
        /// <param name="companyId">企业Id</param>
        /// <param name="courseId">课程Id</param>
        Task<System.Collections.Generic.List<MC_Chapter>> GetDataListByAllAsync(Guid companyId, Guid courseId);

        /// <summary>
        /// 根据课程和学员获取章节属性和课件
        /// </summary>
        /// <param name="companyId">企业Id</param>
        /// <param name="courseId">课程Id</param>
        /// <param name="userId">学员Id</param>
        Task<System.Collections.Generic.List<MC_Chapter>> GetDataListByAllToStudyAsync(Guid companyId, Guid courseId, Guid userId);

        /// <summary>
        /// 根据ID数组删除章节数据
        /// </summary>
        /// <param name="companyId">公司Id，只删除该公司的数据</param>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid companyId, Guid[] ids);
    }
}
