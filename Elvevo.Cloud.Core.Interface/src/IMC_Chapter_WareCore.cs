using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Links chapters to courseware. Paging and full listing are both scoped to one chapter inside
    /// one company. Deletion takes the company and the link ids, not the chapter or the courseware ids.
    /// </summary>
    public interface IMC_Chapter_WareCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">章节课件关系列表</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Chapter_Ware> list);

        /// <summary>
        /// 按分页获取章节课件关系数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="chapterId">章节ID</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页索引</param>
        Task<(System.Collections.Generic.List<MC_Chapter_Ware> dataList, int count)> GetDataListByPageAsync(Guid companyId, Guid chapterId, System.Collections.Generic.Dictionary<string, object> param, int pageSize, int pageIndex);

        /// <summary>
        /// 根据章节获取所有的课件对象
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="chapterId">章节Id</param>
        Task<System.Collections.Generic.List<MC_Chapter_Ware>> GetDataListByAllAsync(Guid companyId, Guid chapterId);

        /// <summary>
        /// 根据ID数组删除章节课件关系数据
        /// </summary>
        /// <param name="companyId">公司Id，只删除该公司的数据</param>
        /// <param name="ids">Id集合</param>
        Task<int> DeleteDataAsync(Guid companyId, Guid[] ids);
    }
}
