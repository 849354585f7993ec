/*
 * Exposes answer-strategy records over HTTP: single and batch upserts, keyword-filtered paging
 * within an exam, and deletion by a comma-separated list of ids. Every action passes the signed-in
 * user's CompanyId to IMC_StrategyCore, so each read, write and delete is limited to that company.
 * Validation happens in the controller, and the core's integer result decides success or failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 答案策略接口服务类
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    [ApiController]
    public class StrategyController : RestApiController
    {
        #region -- 构造函数 --
        /// <summary>
        /// Core service injected once per controller instance, and the only data path used by every
        /// action below.
        /// </summary>
        private readonly IMC_StrategyCore StrategyCore;
        /// <summary>
        /// 构造函数
        /// </summary>
        public StrategyController(IMC_StrategyCore __StrategyCore)
        {
            this.StrategyCore = __StrategyCore;
        }
        #endregion

        #region -- 新增或修改答案策略类 --

        /// <summary>
        /// 新增或修改答案策略类
        /// </summary>
        [HttpPost]
        [Route("SynchrDataByModel")]
        [ManageVerify]
        public async Task<Result> SynchrDataByModel([FromBody] MC_Strategy model)
        {
            // A strategy is accepted only if it names an exam and a category and has a positive
            // Type; otherwise nothing is written and SYS_CODE_INCOMPLETE is returned.
            if (model != null && model.ExamId != Guid.Empty && model.CategoryId != Guid.Empty && model.Type > 0)
            {
                // An empty StrategyId means a new record, so a fresh Guid is assigned before
                // saving; a non-empty id is passed through unchanged for the core to update.
                if (model.StrategyId == Guid.Empty)
                {
                    model.StrategyId = Guid.NewGuid();
                }
                // Any CompanyId sent by the client is overwritten, so a record is always saved
                // under the caller's own company.
                model.CompanyId = this.CurrentUser.CompanyId;
                var intResult = await this.StrategyCore.SynchrDataAsync(new List<MC_Strategy>() { model });
                // On success the exam id is sent back as the result's last string argument, not
                // the new StrategyId.
                if (intResult > 0)
                    return new Result(SetUserCode.SYS_CODE_SUCCESS, null, null, model.ExamId.ToString());
                else
                    return new Result(SetUserCode.SYS_CODE_FAILED);
            }
            else
                return new Result(SetUserCode.SYS_CODE_INCOMPLETE);
        }
        #endregion

        #region -- 批量新增或修改答案策略类 --

        /// <summary>
        /// 批量新增或修改答案策略类
        /// </summary>
        [HttpPost]
        [Route("SynchrDataByList")]
        [ManageVerify]
        public async Task<Result> SynchrDataByList([FromBody] List<MC_Strategy> list)
        {
            if (list != null && list.Count > 0)
            {
                var listData = new List<MC_Strategy>();
                foreach (MC_Strategy model in list)
                {

                    // The same checks as the single upsert apply per item, but failing items are
                    // dropped silently rather than failing the whole request.
                    if (model != null && model.ExamId != Guid.Empty && model.CategoryId != Guid.Empty && model.Type > 0)
                    {
                        if (model.StrategyId == Guid.Empty)
                        {
                            model.StrategyId = Guid.NewGuid();
                        }
                        model.CompanyId = this.CurrentUser.CompanyId;
                        listData.Add(model);
                    }
                }
                // All valid items are sent to the core in one call; success needs a positive
                // count, which does not mean every item was saved.
                var intResult = await this.StrategyCore.SynchrDataAsync(listData);
                if (intResult > 0)
                    return new Result(SetUserCode.SYS_CODE_SUCCESS);
                else
                    return new Result(SetUserCode.SYS_CODE_FAILED);
            }
            else
                return new Result(SetUserCode.SYS_CODE_INCOMPLETE);
        }

        #endregion

        #region -- 模糊查询列表分页数据 --

        /// <summary>
        /// 模糊查询列表分页数据
        /// </summary>
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid examId, int pageIndex, int pageSize)
        {
            #region 验证数据
            // An exam id is required, because listing is always scoped to one exam.
            if (examId == Guid.Empty)
                return new Result(SetUserCode.SYS_CODE_NULL);
            #endregion
            var dic = new Dictionary<string, object>();
            // The keyword filter is added only when one is given, so an empty keyword lists
            // everything in the exam.
            if (!string.IsNullOrEmpty(keyWord))
                dic.Add("KeyWord", keyWord);
            // Note the argument order: pageSize is passed before pageIndex.
            var tupleList = await this.StrategyCore.GetDataListByPageAsync(this.CurrentUser.CompanyId, examId, dic, pageSize, pageIndex);
            // An empty page gives SYS_CODE_NULL instead of success with an empty list, so clients
            // must treat that code as "no rows".
            if (tupleList.Item1 == null || tupleList.Item1.Count <= 0)
                return new Result(SetUserCode.SYS_CODE_NULL);
            // The second tuple item goes back as a string next to the row list.
            return new Result(SetUserCode.SYS_CODE_SUCCESS, null, tupleList.Item1, tupleList.Item2.ToString());

        }

        #endregion

        #region -- 根据Ids参数批量删除数据 --
        /// <summary>
        /// 根据Ids参数批量删除数据
        /// </summary>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return new Result(SetUserCode.SYS_CODE_INCOMPLETE);
            // For "a,b" the pieces are converted to Guids; a null or empty result rejects the
            // request before anything is deleted.
            var idArray = Utils.ConvertToGuids(strIds.Split(','));
            if (idArray == null || idArray.Length == 0)
                return new Result(SetUserCode.SYS_CODE_INCOMPLETE);
            // Deletion is limited to the caller's company; a zero count, for example from ids in
            // another company, returns SYS_CODE_FAILED.
            var result = await this.StrategyCore.DeleteDataAsync(this.CurrentUser.CompanyId, idArray);
            if (result > 0)
                return new Result(SetUserCode.SYS_CODE_SUCCESS);
            return new Result(SetUserCode.SYS_CODE_FAILED);
        }

        #endregion


    }
}
