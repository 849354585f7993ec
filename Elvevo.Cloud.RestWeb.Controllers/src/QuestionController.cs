/*
 * Exposes question records over an authenticated REST API for batch and single-record sync,
 * deletion by comma-separated ids, and paged search. Each action checks its input and stamps or
 * filters it by the current user's company, organization or user id. It then hands the work to the
 * question core service and wraps the outcome in a Result with code 200 on success, or 209, 211 or
 * 212 otherwise. The organization core is used only by the paged search, to narrow the filter for
 * Master users.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    ///     问题 
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [Authorize]
    public class QuestionController : RestApiController
    {
        /// <summary>
        /// Both services are set once in the constructor and never reassigned. The question core
        /// does all persistence and querying.
        /// </summary>
        private readonly IMC_QuestionCore _questionCore;

        private readonly IMC_OrganizaCore _organizaCore;

        /// <summary>
        ///  问题
        /// </summary>
        /// <param name="__QuestionCore"></param>
        /// <param name="__OrganizaCore"></param>
        public QuestionController(IMC_QuestionCore __QuestionCore, IMC_OrganizaCore __OrganizaCore)
        {
            _questionCore = __QuestionCore;

            _organizaCore = __OrganizaCore;
        }

        #region 数据操作
        /// <summary>
        ///     批量同步数据【登录用户提交】
        /// </summary>
        /// <param name="list">以键值对的形式的传入的数据</param>
        /// <returns></returns>
        [Route("SynchrDataByBatch")]
        [HttpPost]
        [ManageVerify]
        public async Task<Result> SynchrDataByBatch(List<MC_Question> list)
        {
            Result resultValue;

            // A null or empty list yields 209 without calling the service.
            if (list == null || !(list.Count > 0))
            {
                resultValue = new Result(209);
            }
            else
            {
                // Every item gets a fresh id and the caller's company, user and organization, so
                // ids or owner fields sent by the client are always overwritten. The whole list
                // then goes to one service call.
                foreach (MC_Question item in list)
                {
                    item.QuestionId = Guid.NewGuid();
                    item.CompanyId = CurrentUser.CompanyId;
                    item.CreateUserId = CurrentUser.UserId;
                    item.OrganizaId = CurrentUser.OrganizaId;
                }

                int resultFlag = await _questionCore.SynchrDataAsync(list);

                // Any positive count from the service means success. Zero or a negative value
                // yields 211.
                if (resultFlag > 0)
                {
                    resultValue = new Result(StatusCodes.Status200OK);
                }
                else
                {
                    resultValue = new Result(211);
                }
            }
            return resultValue;
        }

        /// <summary>
        ///     同步数据【登录用户提交】
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Route("SynchrDataByModel")]
        [HttpPost]
        [ManageVerify]
        public async Task<Result> SynchrDataByModel(MC_Question model)
        {
            Result resultValue;

            // A missing model or an empty Context is rejected with 209.
            if (model == null || string.IsNullOrEmpty(model.Context))
            {
                resultValue = new Result(209);
            }
            else
            {
                // Only a model without an id is stamped as new. A model that already has an id
                // keeps the owner fields it was sent with. Either way it is wrapped in a one-item
                // list and passed to the same sync call as the batch action.
                if (model.QuestionId == Guid.Empty)
                {
                    model.QuestionId = Guid.NewGuid();
                    model.CompanyId = CurrentUser.CompanyId;
                    model.CreateUserId = CurrentUser.UserId;
                    model.OrganizaId = CurrentUser.OrganizaId;
                }

                int resultFlag = await _questionCore.SynchrDataAsync(new List<MC_Question>() { model });

                if (resultFlag > 0)
                {
                    resultValue = new Result(StatusCodes.Status200OK);
                }
                else
                {
                    resultValue = new Result(211);
                }
            }
            return resultValue;
        }

        /// <summary>
        ///     删除问题
        /// </summary>
        /// <param name="strIds"></param>
        /// <returns></returns>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            Result resultValue;
            if (string.IsNullOrEmpty(strIds))
            {
                resultValue = new Result(209);
            }
            else
            {
                // Ids arrive as one comma-separated string, such as "a,b". The service is called
                // only if the conversion yields a non-empty array; otherwise the result is 209.
                Guid[] arr = Utils.ConvertToGuids(strIds.Split(','));
                if (arr == null || arr.Length == 0)
                {
                    resultValue = new Result(209);
                }
                else
                {
                    int resultFlag = await _questionCore.DeleteDataAsync(arr);
                    if (resultFlag > 0)
                    {
                        resultValue = new Result(StatusCodes.Status200OK);
                    }
                    else
                    {
                        resultValue = new Result(211);
                    }
                }
            }
            return resultValue;
        }
        #endregion



        #region 数据获取
        /// <summary>
        ///     获取问题
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="categoryId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid categoryId, int pageIndex, int pageSize)
        {
            // Filters are gathered as column-name-to-value pairs. Keyword and category are added
            // only when given.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord)) dic.Add("Context", keyWord);
            if (categoryId != Guid.Empty) dic.Add("CategoryId", categoryId);
            // Role decides scope. Master users are limited to the organizations returned for their
            // company and organization, and Sales users to questions they created. Other roles get
            // no extra filter beyond the company id passed to the service.
            if (CurrentUser.RoleType == (int)RoleType.Master)
            {
                List<MC_Organiza> organizas = await _organizaCore.GetChildDataListByAllAsync(CurrentUser.CompanyId, CurrentUser.OrganizaId);
                if (organizas != null && organizas.Count > 0)
                {
                    string organizaIds = "";
                    foreach (MC_Organiza organiza in organizas)
                    {
                        // Builds a quoted, comma-separated list: two ids A and B give 'A','B',
                        // once the Substring cuts the trailing comma. The Count check above
                        // guarantees at least one entry, so the cut never runs on an empty string.
                        // If no organizations come back, no OrganizaId filter is added.
                        organizaIds += "'" + organiza.OrganizaId + "',";
                    }
                    organizaIds = organizaIds.Substring(0, organizaIds.Length - 1);
                    dic.Add("OrganizaId", organizaIds);
                    organizaIds = null;
                }
                organizas = null;
            }
            else if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                dic.Add("CreateUserId", CurrentUser.UserId);
            }
            // The service takes pageSize before pageIndex, the reverse of this action's parameter
            // order.
            var (list, total) = await _questionCore.GetDataListByPageAsync(CurrentUser.CompanyId, dic, pageSize, pageIndex);
            // A null or empty page yields 212. Otherwise the list goes into the result with the
            // total count as a string.
            if (list == null || !(list.Count > 0))
            {
                return new Result(212);
            }
            else
            {
                return new Result(StatusCodes.Status200OK, null, list, total.ToString());
            }
        }
        #endregion
    }
}
