/*
 * Exposes HTTP endpoints for saving, deleting and listing chapters, each passing the current
 * user's company to IMC_ChapterCore along with the request data. Each action checks its input
 * first and returns a failure Result before reaching the core.
 */
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 章节信息
    /// </summary>
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    public class ChapterController : RestApiController
    {
        private readonly IMC_ChapterCore _IChapterCore;
        public ChapterController(IMC_ChapterCore __ChapterCore)
        {
            _IChapterCore = __ChapterCore;
        }
        /// <summary>
        /// 新增/修改章节信息
        /// </summary>
        [Route("SynchrDataByModel")]
        [HttpPost, ManageVerifyAttribute]
        public async Task<Result> SynchrDataByModel(MC_Chapter model)
        {
            if (model == null || string.IsNullOrEmpty(model.Name) || model.CourseId == Guid.Empty) return new Result(ResultCode.Frequently, "");

            if (model.ChapterId == Guid.Empty)
            {
                model.ChapterId = Guid.NewGuid();
            }
            // Any CompanyId sent by the client is replaced, so a chapter is always saved under the
            // caller's own company.
            model.CompanyId =CurrentUser.CompanyId;
            // The model is wrapped in a one-item list; a returned count of zero or less is treated
            // as failure.
            int count = await _IChapterCore.SynchrDataAsync(new List<MC_Chapter> { model });
            if (count <= 0) return new Result(ResultCode.OperateDataFailHave, "");

            return new Result(ResultCode.Success, "");
        }

        /// <summary>
        ///  删除章节信息;
        /// </summary>
        [Route("DeleteDataById")]
        [ManageVerifyAttribute]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds)) return new Result(ResultCode.Frequently, "");
            // The input is split on commas, so "id1,id2" yields two strings for ConvertToGuids.
            Guid[] ids = Utils.ConvertToGuids(strIds.Split(','));
            // The result is checked for null or empty before use.
            if (ids == null || ids.Length == 0) return new Result(ResultCode.Frequently, "");

            // The company id goes with the ids, so the delete is scoped to the caller's company.
            int count = await _IChapterCore.DeleteDataAsync(CurrentUser.CompanyId, ids);
            if (count <= 0) return new Result(ResultCode.OperateDataFailHave, "");
            return new Result(ResultCode.Success, "");
        }

        /// <summary>
        ///  根据课程ID 获取章节信息列表
        /// </summary>
        [Route("GetDataListByCourseId")]
        [ManageVerifyAttribute]
        public async Task<Result> GetDataListByCourseId(Guid courseId)
        {
            if (courseId == Guid.Empty) return new Result(ResultCode.QueryDataFail, "");

            var _ChapterList = await _IChapterCore.GetDataListByAllAsync(CurrentUser.CompanyId, courseId);
            // Only a null list is a failure; an empty list still returns Success.
            if (_ChapterList == null) return new Result(ResultCode.QueryDataFail, "");

            return new Result(ResultCode.Success, null, _ChapterList);
        }
    }
}
