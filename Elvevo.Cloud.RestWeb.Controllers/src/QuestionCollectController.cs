/*
 * Serves authorized api/QuestionCollect endpoints that save, delete and page through
 * QuestionCollect records, leaving storage to the injected IMC_QuestionCollectCore. A save needs a
 * QuestionId, and new records get CompanyId and UserId from CurrentUser. A delete takes a
 * comma-separated id string. The paged list is limited by the current user's CompanyId and UserId.
 * Each item is passed through Utils.ClearPP before it is returned with the total count. Result
 * codes follow the same scheme throughout: 209 for rejected input, 211 for no affected rows, 212
 * for no data, and 200 on success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// QuestionCollectController
    /// </summary>
    [Authorize]
    [ApiController] 
    [Route("api/[controller]")]
    public class QuestionCollectController : RestApiController
    {
        readonly IMC_QuestionCollectCore QuestionCollectCore;

        public QuestionCollectController(IMC_QuestionCollectCore __QuestionCollectCore)
        {
            QuestionCollectCore = __QuestionCollectCore;
        }

        /// <summary>
        /// QuestionCollect - POST
        /// </summary>
        [HttpPost]
        [Route("SynchrDataByModel")]
        public async Task<Result> SynchrDataByModel([FromBody]MC_QuestionCollect model)
        {
            Result result;
            // The QuestionId check runs before any id is assigned, so a request without one is
            // rejected even when it names an existing QuestionCollectId.
            if (model == null || model.QuestionId==Guid.Empty) { result = new Result(209); return result; }
            // Only new records, those with an empty QuestionCollectId, get an id and owner fields
            // stamped. Existing ones keep the client-sent CompanyId and UserId.
            if (model.QuestionCollectId == Guid.Empty)
            {
                model.QuestionCollectId = Guid.NewGuid();
                model.CompanyId = CurrentUser.CompanyId;
                model.UserId = CurrentUser.UserId;
            }
            var count = await QuestionCollectCore.SynchrDataAsync(new List<MC_QuestionCollect> { model });
            if (count <= 0) { result = new Result(211); return result; }
            result = new Result(200, "");
            return result;
        }

        /// <summary>
        /// QuestionCollect - DELETE
        /// </summary>
        [Route("DeleteDataById")]
        public async Task<Result> DeleteDataById(string strIds)
        {
            Result rst;
            if (string.IsNullOrEmpty(strIds)) { rst = new Result(209); return rst; }
            // For "a,b,c", ConvertToGuids receives three strings. An empty or null array stops the
            // request with 209.
            Guid[] ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0) { rst = new Result(209); return rst; }
            var count = await QuestionCollectCore.DeleteDataAsync(ids);
            if (count <= 0) { rst = new Result(211); return rst; }
            rst = new Result(200, "");
            return rst;
        } 
        /// <summary>
        /// QuestionCollect - paged list of the current user
        /// </summary>
        [Route("GetDataListByUserPage")]
        public async Task<Result> GetDataListByUserPage(string keyWord, int pageIndex, int pageSize)
        {
            Dictionary<string, object> pData = new Dictionary<string, object>(); 
            // The keyword is added only when it is non-empty. Without it, the core gets an empty
            // dictionary.
            if (!string.IsNullOrEmpty(keyWord))
                pData.Add("{FalmgGRm8}", keyWord);
            // The core takes pageSize before pageIndex, the reverse of this action's parameter
            // order. It returns the page together with the total matching count.
            var (batchList, totalCounts) = await QuestionCollectCore.GetDataListByUserPageAsync(CurrentUser.CompanyId, CurrentUser.UserId,pData, pageSize, pageIndex);
            // An empty page gives 212 just like a null one, so asking for a page past the end
            // returns 212, not 200 with an empty list.
            if (batchList == null || batchList.Count <= 0) { return new Result(212); }
            foreach (var item in batchList)
            {
                // For types ordered after SelectFor, except UsedEssays, Solution is overwritten
                // with ClearPP of Items. Context always goes through ClearPP.
                if (item.Type > (int)QuestionType.SelectFor && item.Type != (int)QuestionType.UsedEssays) { item.Solution = Utils.ClearPP(item.Items); }
                item.Context = Utils.ClearPP(item.Context);
            }
            // The total count is sent as a string in the Result's fourth argument, next to the
            // page.
            return new Result(200, null, batchList, totalCounts.ToString());
        }
    }
}
