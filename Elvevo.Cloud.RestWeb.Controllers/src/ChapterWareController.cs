/*
 * Exposes HTTP endpoints that create or update, delete and page through the links between course
 * chapters and courseware, passing each request to the injected IMC_Chapter_WareCore. Every write
 * and query is scoped to the company of the current user, so a client-supplied CompanyId never
 * reaches the core. Each endpoint returns a Result whose numeric code reports the outcome: 200 on
 * success, and 209, 211 or 212 on the failure paths shown below.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 章节关联课件
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    public class ChapterWareController : RestApiController
    {
        /// <summary>
        /// The only data dependency, supplied by dependency injection; every action routes through
        /// it.
        /// </summary>
        readonly IMC_Chapter_WareCore _Chapter_WareCore;
        public ChapterWareController(IMC_Chapter_WareCore __Chapter_WareCore)
        {
            _Chapter_WareCore = __Chapter_WareCore;
        }

        /// <summary>
        /// 章节关联课件(一对一)
        /// </summary>
        /// <param name="model">对象</param>
        /// <returns></returns>
        [HttpPost]
        [Route("SynchrDataByModel")]
        [ManageVerify]
        public async Task<Result> SynchrDataByModel(MC_Chapter_Ware model)
        {
            // A null body or a missing Name, CourseId, ChapterId or WareId rejects the whole
            // request before any write.
            if (model == null || string.IsNullOrEmpty(model.Name) || model.CourseId == Guid.Empty || model.ChapterId == Guid.Empty || model.WareId == Guid.Empty)
            {
                return new Result(209);
            }
            // An empty ChapterWareId is treated as a new record and given a fresh Guid; an
            // existing id is kept and passed through.
            if (model.ChapterWareId == Guid.Empty)
            {
                model.ChapterWareId = Guid.NewGuid();
            }
            // Overwrites any CompanyId sent by the client so the record belongs to the caller's
            // company.
            model.CompanyId = this.CurrentUser.CompanyId;

            // Wraps the single model in a one-item list so single and batch saves share the same
            // SynchrDataAsync path.
            var num = await _Chapter_WareCore.SynchrDataAsync(new List<MC_Chapter_Ware>() { model });
            if (num <= 0)
            {
                return new Result(211);
            }

            // The flag carries the CourseId back to the caller alongside the success code.
            return new Result(code: 200, flag: model.CourseId.ToString());
        }

        /// <summary>
        /// 章节关联课件(批量)
        /// </summary>
        /// <param name="list">列表</param>
        /// <returns></returns>
        [HttpPost]
        [Route("SynchrDataByList")]
        [ManageVerify]
        public async Task<Result> SynchrDataByList(List<MC_Chapter_Ware> list)
        {
            if (list == null || list.Count <= 0)
            {
                return new Result(209);
            }
            List<MC_Chapter_Ware> sList = new List<MC_Chapter_Ware>();
            foreach (MC_Chapter_Ware model in list)
            {
                // Invalid items are skipped silently rather than failing the batch, so a partly
                // valid list still saves the valid entries.
                if (string.IsNullOrEmpty(model.Name) || model.CourseId == Guid.Empty || model.ChapterId == Guid.Empty || model.WareId == Guid.Empty)
                {
                    continue;
                }
                if (model.ChapterWareId == Guid.Empty)
                {
                    model.ChapterWareId = Guid.NewGuid();
                }
                model.CompanyId = this.CurrentUser.CompanyId;
                sList.Add(model);
            }
            // If every item was skipped, an empty list is passed on and the returned count alone
            // decides between 200 and 211.
            var num = await _Chapter_WareCore.SynchrDataAsync(sList);
            if (num <= 0)
            {
                return new Result(211);
            }

            return new Result(200);
        }

        /// <summary>
        /// 删除章节关联课件
        /// </summary>
        /// <param name="strIds"></param>
        /// <returns></returns>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
            {
                return new Result(209);
            }

            // Ids arrive as one comma-separated string, for example "id1,id2", and are split
            // before conversion.
            Guid[] ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0)
            {
                return new Result(209);
            }

            // Deletion is limited to the caller's company as well as to the given ids.
            var num = await _Chapter_WareCore.DeleteDataAsync(this.CurrentUser.CompanyId, ids);
            if (num <= 0)
            {
                return new Result(211);
            }

            return new Result(200);
        }

        /// <summary>
        /// 分页获取章节关联课件列表
        /// </summary>
        /// <param name="keyWord">关键字</param>
        /// <param name="chapterId">章节Id</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <returns></returns>
        [Route("GetDataListByPage")]
        public async Task<Result> GetDataListByPage(string keyWord, Guid chapterId, int pageIndex, int pageSize)
        {
            if (chapterId == Guid.Empty)
            {
                return new Result(212);
            }

            Dictionary<string, object> search = new Dictionary<string, object>();
            // With no keyword the dictionary stays empty; otherwise a single key naming both Name
            // and Remark carries it.
            if (!string.IsNullOrEmpty(keyWord)) search.Add("a.Name|a.Remark", keyWord);

            // Note the argument order: pageSize comes before pageIndex.
            var mv = await _Chapter_WareCore.GetDataListByPageAsync(this.CurrentUser.CompanyId, chapterId, search, pageSize, pageIndex);
            if (mv.dataList == null || mv.dataList.Count <= 0)
            {
                return new Result(212);
            }

            // The page rows go in model, and the total count is returned as a string in flag.
            return new Result(code: 200, model: mv.dataList, flag: mv.count.ToString());
        }

    }
}
