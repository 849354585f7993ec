using Elvevo.Cloud.Entity.Models;
using System;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Core.Interface
{
    /// <summary>
    /// Every method takes the same integer type code, from 0 for articles to 13 for audio, listed
    /// in each parameter comment. One category store serves all of these content kinds. A list
    /// fetched under one code and deleted under another may miss the same rows.
    /// </summary>
    public interface IMC_CategoryCore
    {
        /// <summary>
        /// 将数据同步到分页类型数据中心
        /// </summary>
        /// <param name="list">同步分类列表集合</param>
        /// <param name="type">类型：0-文章，1-课程，2-考试，3-作业，4-问卷,5-问答,6-投票,7-帮助,8--文件,9--链接,10--课件,11--图片，12-视频，13-音频</param>
        Task<int> SynchrDataAsync(System.Collections.Generic.List<MC_Category> list, int type);

        /// <summary>
        /// 按分页获取分类数据列表
        /// </summary>
        /// <param name="companyId">企业或平台Id</param>
        /// <param name="param">查询参数集合</param>
        /// <param name="type">类型：0-文章，1-课程，2-考试，3-作业，4-问卷,5-问答,6-投票,7-帮助,8--文件,9--链接,10--课件,11--图片，12-视频，13-音频</param>
        Task<System.Collections.Generic.List<MC_Category>> GetDataListByAllAsync(Guid companyId, System.Collections.Generic.Dictionary<string, object> param, int type);

        /// <summary>
        /// 根据ID数组删除分类数据
        /// </summary>
        /// <param name="ids">Id集合</param>
        /// <param name="type">类型：0-文章，1-课程，2-考试，3-作业，4-问卷,5-问答,6-投票,7-帮助,8--文件,9--链接,10--课件,11--图片，12-视频，13-音频</param>
        Task<int> DeleteDataAsync(Guid[] ids, int type);
    }
}
