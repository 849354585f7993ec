/*
 * Serves REST endpoints for a user's courseware viewing records under one course record: a paged
 * listing and an update of viewing duration. Both actions take company and user from CurrentUser,
 * never from the request, and hand the work to the injected IMC_WareRecordCore. Results use code
 * 209 for missing ids, 212 for an empty page, 211 for a failed update and 200 for success; the
 * paged list also carries the total count as a string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 课程章节课件观看记录控制器
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    [ApiController]
    public class WareRecordController : RestApiController
    {
        private readonly IMC_WareRecordCore _waRecordCore;
        public WareRecordController(IMC_WareRecordCore __WareRecordCore) : base()
        {
            _waRecordCore = __WareRecordCore;
        }

        #region 获取
        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="courseRecordId">课程记录id</param>
        /// <param name="keyWord">查询关键字</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">页行</param>
        /// <returns></returns>
        [Route("GetDataByUser")]
        public async Task<Result> GetDataByUser(Guid courseRecordId, string keyWord, int pageIndex, int pageSize)
        {
            // An empty course record id is refused with 209 before any query runs.
            if (courseRecordId == Guid.Empty) return new Result(209, "", null);
            //查询条件
            var conditions = new Dictionary<string, object>();
            // The key is added only for a non-empty keyword, so without one the core receives an
            // empty condition dictionary.
            if (!string.IsNullOrEmpty(keyWord)) conditions.Add("key", keyWord);
            //查询数据
            var pageData = await _waRecordCore.GetDataByUserPageAsync(courseRecordId, CurrentUser.CompanyId, CurrentUser.UserId, conditions, pageSize, pageIndex);
            //判断结果
            if (pageData.Item1 == null || pageData.Item1.Count <= 0)
                return new Result(212, "", null);
            //返回数据
            return new Result(200, null, pageData.Item1, pageData.Item2.ToString());
        }
        #endregion

        #region 更新
        /// <summary>
        /// 更新观看时长
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("UpdateDuration")]
        [HttpPost]
        public async Task<Result> UpdateDuration(MC_WareRecord model)
        {
            // The course record, chapter and chapter ware ids are required, but WareRecordId is
            // not, because an empty one is filled in below.
            if (model == null || model.CourseRecordId == Guid.Empty || model.ChapterId == Guid.Empty || model.ChapterWareId == Guid.Empty)
                return new Result(209);
            //新增数据
            if (model.WareRecordId == Guid.Empty)
            {
                // A record posted without an id gets a fresh one, so the core always receives a
                // non-empty WareRecordId.
                model.WareRecordId = Guid.NewGuid();
            }
            // Whatever company and user the client posted is replaced by the signed-in user's, so
            // records are always written under the caller's own account.
            model.CompanyId = CurrentUser.CompanyId;
            model.UserId = CurrentUser.UserId;
            //更新结果
            var update = await _waRecordCore.UpdateDurationAsync(model);
            // A zero or negative count from the core is reported as 211.
            if (update <= 0) return new Result(211);
            //返回成功
            return new Result(200);
        }
        #endregion
    }
}
