/*
 * Serves the notification REST endpoints for the signed-in user's company: fetching one
 * notification, listing a page, creating or updating one, and deleting a batch. Each action takes
 * the company from CurrentUser and either passes it to the notify core or compares it with the
 * loaded record. The paged list also narrows results by role: it asks the organization core for
 * child organizations or filters by user. Outcomes are returned as a Result code, with the data in
 * model and the page total in flag.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Comm;
using System.Linq;
using Elvevo.Cloud.Provider;
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Authorize]
    public class NotifyController : RestApiController
    {
        #region 构造函数和依赖注入参数

        /// <summary>
        /// Notification data access, used by every action.
        /// </summary>
        private readonly IMC_NotifyCore _NotifyCore;
        /// <summary>
        /// Used only by the paged list, to collect a Master user's child organizations.
        /// </summary>
        private readonly IMC_OrganizaCore _OrganizaCore;
        public NotifyController(IMC_NotifyCore __NotifyCore,
                               IMC_OrganizaCore __OrganizaCore
                               )
        {
            _NotifyCore = __NotifyCore;
            _OrganizaCore = __OrganizaCore;
        }
        #endregion

        #region 查询方法

        #region 单条查询
        /// <summary>
        /// 单条查询
        /// </summary>
        /// <returns></returns>
        [Route("GetDataById")]
        public async Task<Result> GetDataById(Guid notifyId) 
        {
            #region 参数处理
            if (notifyId == Guid.Empty)
            {
                return new Result(ResultCode.ParameterException);
            }
            #endregion

            #region 逻辑处理
            var model = await _NotifyCore.GetDataAsync(notifyId);
            // A notification from another company gets the same Failure as a missing one, so
            // callers cannot tell the two cases apart.
            if (model == null || model.CompanyId != CurrentUser.CompanyId)
            {
                return new Result(ResultCode.Failure);
            }
            #endregion

            return new Result(ResultCode.Success, null, model: model);
        }
        #endregion

        #region 分页查询
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <returns></returns>
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, int pageSize, int pageIndex)
        {
            #region 参数构造
            var constraints = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord)) constraints.Add("@KEYWORD", keyWord);
            // Master users see the notifications of their child organizations, and Sales users see
            // only their own. Other roles are filtered by company and keyword alone.
            if (CurrentUser.RoleType == (int)RoleType.Master)
            {
                var childList = await _OrganizaCore.GetChildDataListByAllAsync(CurrentUser.CompanyId, CurrentUser.OrganizaId);
                if (childList != null && childList.Count > 0)
                {
                    string strChild = "";
                    // Builds a quoted, comma-separated list: organizations A and B give
                    // "'A','B',", and the trailing comma is then cut to give "'A','B'".
                    foreach (var org in childList) strChild += $"'{org.OrganizaId}',";
                    // The Count > 0 check above guarantees at least one trailing comma here, so
                    // the Substring length is never negative.
                    strChild = strChild.Substring(0, strChild.Length - 1);
                    constraints.Add("@ORGANIZA_ID", strChild);
                    strChild = null;
                }
                childList = null;
            }
            else
            {
                if (CurrentUser.RoleType == (int)RoleType.Sales) 
                {
                    constraints.Add("@USER_ID", CurrentUser.UserId);
                }
            }
            #endregion

            #region 逻辑处理
            var res = await _NotifyCore.GetDataListByPageAsync(CurrentUser.CompanyId, constraints, pageSize, pageIndex);
            // An empty page is reported as NotExistData rather than as Success with an empty list.
            if (res.Result == null || res.Result.Count <= 0)
            {
                return new Result(ResultCode.NotExistData);
            }
            // The total row count travels as a string in flag, so clients can work out the page
            // count.
            return new Result(ResultCode.Success, null, model: res.Result, flag: res.Total.ToString());
            #endregion
        }
        #endregion

        #endregion

        #region 推送方法
        /// <summary>
        /// 推送方法
        /// </summary>
        /// <returns></returns>
        [Route("SynchrDataByModel")]
        [HttpPost]
        [ManageVerify]
        public async Task<Result> SynchrDataByModel(MC_Notify model)
        {
            #region 参数合法性验证
            if (model == null || string.IsNullOrEmpty(model.Title) || string.IsNullOrEmpty(model.Context)) 
            {
                return new Result(ResultCode.ParameterException);
            }
            // An empty NotifyId marks a new notification, so the server assigns its id, creator
            // and organization. An existing id keeps whatever creator and organization the request
            // sent.
            if (model.NotifyId == Guid.Empty)
            {
                model.NotifyId = System.Guid.NewGuid();
                model.CreateUserId = CurrentUser.UserId;
                model.OrganizaId = CurrentUser.OrganizaId;
            }
            // The company is always overwritten with the caller's, whatever the request body
            // carried.
            model.CompanyId = CurrentUser.CompanyId;
            #endregion

            #region 逻辑处理
            // The single model is wrapped in a list for the batch sync call; a count of zero or
            // less is treated as failure.
            var res = await _NotifyCore.SynchrDataAsync(new List<MC_Notify>() { model });
            if (res <= 0)
            {
                return new Result(ResultCode.Failure);
            }
            return new Result(ResultCode.Success);
            #endregion
        }
        #endregion

        #region 删除方法
        /// <summary>
        /// 删除方法
        /// </summary>
        /// <returns></returns>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
            {
                return new Result(ResultCode.ParameterException);
            }
            // Ids arrive as one comma-separated string; a null or empty conversion result is
            // rejected below.
            var guids = Utils.ConvertToGuids(strIds.Split(','));
            if (guids == null || guids.Length == 0)
            {
                return new Result(ResultCode.ParameterException);
            }

            // Deletion is scoped to the caller's company.
            var res = await _NotifyCore.DeleteDataAsync(CurrentUser.CompanyId, guids);
            if (res <= 0)
            {
                return new Result(ResultCode.Failure);
            }
            return new Result(ResultCode.Success);
        }
        #endregion
    }
}
