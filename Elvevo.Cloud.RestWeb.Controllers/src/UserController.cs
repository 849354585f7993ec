/*
 * Web API for user accounts. It covers the caller's own profile, password and login, registration
 * by a RoleType 0 token, and management actions behind ManageVerifyAttribute: paged lists, single
 * and batch saves, password reset and delete. Management actions take CompanyId from the token
 * rather than from the request. Both paged lists build the same filter dictionary: masters add
 * their child organisation ids, and sales users add their own id. Answers use ResultCode values,
 * and a core count of zero or below is reported as SynchrDataFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Newtonsoft.Json;
using	Elvevo.Cloud.Comm;
using Elvevo.Cloud.Provider;
using	System.Text.RegularExpressions;
namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 用户控制器(V1.0 2018-12-14)
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    [ApiController]
    public class UserController : RestApiController
    {
        /// <summary>
        /// Core service that every user read and write in this controller goes through.
        /// </summary>
        private readonly IMC_UserCore _userCore;

        /// <summary>
        /// Used only by the master-role branch of the paged lists, to fetch child organisations.
        /// </summary>
        private readonly IMC_OrganizaCore _organizaCore;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="__UserCore"></param>
        /// <param name="__OrganizaCore"></param>
        public UserController(IMC_UserCore __UserCore,IMC_OrganizaCore __OrganizaCore)
        {
            _userCore = __UserCore;
            _organizaCore = __OrganizaCore;
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="model">对象实体</param>
        /// <returns></returns>
        [HttpPost]
        [Route("UpdateInfo")]
        public async Task<Result> UpdateInfo(MC_User model)
        {
            // The body must carry a non-empty UserId and FullName.
            if (model == null || string.IsNullOrEmpty(model.FullName) || model.UserId == Guid.Empty )
            {
                return new Result((int)ResultCode.ParameterException, "");
            }

            // The id from the body is replaced with the caller's own, so only the caller's record
            // can be changed.
            model.UserId = CurrentUser.UserId;

            var result =await _userCore.UpdateInfoAsync(model);

            if (result <= 0)
            {
                return new Result((int)ResultCode.SynchrDataFailed, "");
            }

            return new Result((int)ResultCode.SussessExeAction, "");
        }

        /// <summary>
        /// 获取当前用户信息
        /// </summary>
        /// <returns></returns>
        [Route("GetUserInfo")]
        public async Task<Result> GetUserInfo()
        {
            // The user is looked up by the token's id, so no parameter is needed.
            var user = await _userCore.GetUserInfoAsync(CurrentUser.UserId);
            if(user == null)
            {
                return new Result((int)ResultCode.NotFoundData, "");
            }
            // Pwd is blanked before the user is sent back.
            user.Pwd = "";
            return new Result((int)ResultCode.SussessExeAction, null, user, "", false);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="oldPwd">旧密码</param>
        /// <param name="newPwd">新密码</param>
        /// <returns></returns>
        [Route("UpdatePwd")]
        public async Task<Result> UpdatePwd(string oldPwd, string newPwd)
        {
            // Both passwords must be non-empty, or ParameterException is returned before anything
            // else is checked.
            if (string.IsNullOrEmpty(oldPwd) || string.IsNullOrEmpty(newPwd))
            {
                return new Result((int)ResultCode.ParameterException, "");
            }
            // For this one fixed user id the call reports success without changing the password.
            if(CurrentUser.UserId == Guid.Parse("cb8ec608-833e-47f1-8d8b-2710fd7e1008"))
            {
                return new Result((int)ResultCode.SussessExeAction, "修改成功!");
            }
            var result = await _userCore.UpdatePwdAsync(CurrentUser.UserId, oldPwd, newPwd);
            // -1 from UpdatePwdAsync is reported as a wrong old password, a positive value as
            // success, and anything else as failure.
            if (result == -1)
            {
                return new Result((int)ResultCode.OldPasswordError, "原始密码不正确.");
            }
            else if (result > 0)
            {
                return new Result((int)ResultCode.SussessExeAction, "修改成功!");
            }
            else
            {
                return new Result((int)ResultCode.SynchrDataFailed, "修改失败!");
            }
        }

        /// <summary>
        /// 根据账号密码获取用户
        /// </summary>
        /// <param name="email">账号</param>
        /// <param name="pwd">密码</param>
        /// <returns></returns>
        [HttpPost]
        [Route("GetUserByLogin")]
        public async Task<Result> GetUserByLogin([FromForm] string email, [FromForm] string pwd)
        {
            // Email and password come from form fields.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(pwd))
            {
                return new Result((int)ResultCode.ParameterException, "");
            }

            // No token is issued here, and the found user is returned as loaded.
            var user = await _userCore.GetUserByMailAsync(email, pwd);
            if (user == null)
            {
                return new Result((int)ResultCode.NotFoundData, "");
            }
            // The login IP is the whole X-Forwarded-For header text. It is empty when the header
            // is absent, and several values are joined by commas.
            var ip = base.HttpContext.Request.Headers["X-Forwarded-For"].ToString();
            user.LoginIp = ip;
            user.LoginTime = DateTime.Now;

            // IP and time are stored before the response is built, so a failed update still goes
            // through the await before the user is returned.
            await _userCore.UpdateLoginIPAsync(new List<MC_User>() { user });
            return new Result((int)ResultCode.SussessExeAction, null, user, "", false);
        }

        /// <summary>
        /// 添加用户（注册），只接受站点的服务令牌（RoleType 0）
        /// </summary>
        /// <param name="email"></param>
        /// <param name="pwd"></param>
        /// <param name="fullName"></param>
        /// <param name="companyId"></param>
        /// <param name="roleId"></param>
        /// <param name="organizaId"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("RegisterByUser")]
        public async Task<Result> RegisterByUser([FromForm] string email, [FromForm] string pwd, string fullName, Guid companyId, Guid roleId, Guid organizaId)
        {
            // Only tokens with RoleType 0 may register. Other callers get 214 before the input is
            // even checked.
            if (CurrentUser.RoleType != 0)
            {
                return new Result(214, "");
            }
            // Email and password come from the form. Name and the three ids come from other
            // binding sources, and all must be present and non-empty.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(pwd) 
                || string.IsNullOrEmpty(fullName) || companyId == Guid.Empty 
                || roleId == Guid.Empty || organizaId == Guid.Empty)
            {
                return new Result((int)ResultCode.ParameterException, "");
            }

            // Email uniqueness is checked first. An existing address gives InvalidParameters with
            // a message, and nothing is written.
            var isExist = await _userCore.GetUserIsExistAsync(email);
            if (isExist)
            {
                return new Result((int)ResultCode.InvalidParameters, "该邮箱账号已存在!");
            }
            var model = new MC_User();
            // Without a signed-in creator, the new user's own id is also stored as CreateUserId.
            model.UserId = Guid.NewGuid();
            model.CompanyId = companyId;
            model.OrganizaId = organizaId;
            model.RoleId = roleId;
            model.CreateUserId = model.UserId;
            model.Email = email;
            // Pwd is passed to the core exactly as received.
            model.Pwd = pwd;
            model.FullName = fullName;
            model.Credit = 0;
            model.Pic = "";
            model.Phone = "";
            model.IsDelete = false;
            model.CreateTime = DateTime.Now;
            model.UpdateTime = DateTime.Now;

            // A positive count from SynchrDataAsync is reported as success.
            var result = await _userCore.SynchrDataAsync(new List<MC_User>() { model });
            if (result <= 0)
            {
                return new Result((int)ResultCode.SynchrDataFailed, "");
            }
            return new Result((int)ResultCode.SussessExeAction, "");
        }

        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <param name="keyWord">搜索关键字</param>
        /// <param name="organizaId">组织ID</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页行数</param>
        /// <returns></returns>
        [Route("GetDataTotalByPage")]
        [ManageVerifyAttribute]
        public async Task<Result> GetDataTotalByPage(string keyWord, Guid organizaId, int pageIndex, int pageSize)
        {
            // The keyword is passed under the key "where". An empty organizaId adds no
            // organisation filter.
            Dictionary<string, object> paraDic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                paraDic.Add("where", keyWord);
            if (organizaId != Guid.Empty)
                paraDic.Add("organizaId", organizaId);

            // Master role: child organisation ids are joined as quoted, comma-separated text. Ids
            // A and B give 'A','B', after Substring cuts the trailing comma. With no children, no
            // childIds key is added.
            if (CurrentUser.RoleType == (int)RoleType.Master)
            {
                var childList = await _organizaCore.GetChildDataListByAllAsync(CurrentUser.CompanyId, CurrentUser.OrganizaId);
                if (childList != null && childList.Count > 0)
                {
                    string childOId = "";
                    foreach (var item in childList)
                    {
                        childOId += "'" + item.OrganizaId + "',";
                    }
                    childOId = childOId.Substring(0, childOId.Length - 1);
                    paraDic.Add("childIds", childOId);
                    childOId = null;
                }
                childList = null;
            }
            else if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                // Sales users get their own id as salerId. Other role types add no scope key, so
                // only company, keyword and organisation apply.
                paraDic.Add("salerId", CurrentUser.UserId);
            }

            // Page size is passed before page index.
            var pageData = await _userCore.GetDataTotalByPageAsync(CurrentUser.CompanyId, paraDic, pageSize, pageIndex);

            if (pageData.Item1 == null || pageData.Item1.Count <= 0)
            {
                return new Result((int)ResultCode.NotFoundData, "");
            }
            // Item2 is sent back as a string in the fourth argument.
            return new Result((int)ResultCode.SussessExeAction, null, pageData.Item1, pageData.Item2.ToString(), false);
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("SynchrDataByModel")]
        [ManageVerifyAttribute]
        public async Task<Result> SynchrDataByModel(MC_User model)
        {
            // Email, FullName, Pwd, RoleId and OrganizaId are required.
            if (model == null || string.IsNullOrEmpty(model.Email) || string.IsNullOrEmpty(model.FullName) || string.IsNullOrEmpty(model.Pwd) || model.RoleId == Guid.Empty || model.OrganizaId == Guid.Empty)
            {
                return new Result((int)ResultCode.ParameterException, "");
            }

            // An empty UserId gets a new id and the caller as creator. A given id is kept, with no
            // creator set here.
            if (model.UserId == Guid.Empty)
            {
                model.UserId = Guid.NewGuid();
                model.CreateUserId = CurrentUser.UserId;
            }
            // CompanyId is always the caller's, whatever the body carried.
            model.CompanyId = CurrentUser.CompanyId;

            var result = await _userCore.SynchrDataAsync(new List<MC_User>() { model });

            // -1 from SynchrDataAsync is reported as InvalidParameters, and any other result of
            // zero or below as SynchrDataFailed.
            if (result <= 0 && result == -1)
            {
                return new Result((int)ResultCode.InvalidParameters, "");
            }
            if (result <= 0)
            {
                return new Result((int)ResultCode.SynchrDataFailed, "");
            }

            return new Result((int)ResultCode.SussessExeAction, "");
        }

        /// <summary>
        /// 批量同步数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("SynchrDataByBatch")]
        [ManageVerifyAttribute]
        public async Task<Result> SynchrDataByBatch(MC_User model)
        {
            // ExtenKey1 carries a JSON array of users. The outer OrganizaId and RoleId apply to
            // every item, so all imported users share one organisation and role.
            if (model == null || string.IsNullOrEmpty(model.ExtenKey1) || model.OrganizaId == Guid.Empty || model.RoleId == Guid.Empty)
            {
                return new Result((int)ResultCode.ParameterException, "");
            }
            // Malformed JSON makes DeserializeObject throw. A null or empty array gives
            // ParameterException.
            var data = JsonConvert.DeserializeObject<List<MC_User>>(model.ExtenKey1);
            if (data == null || data.Count <= 0)
            {
                return new Result((int)ResultCode.ParameterException, "");
            }
            Regex emailReg = new Regex(@"^([a-zA-Z0-9_-]+[\.]?)*[a-zA-Z0-9_-]@([a-zA-Z0-9_-]+[\.])+[a-zA-Z]{2,4}$");
            List<MC_User> models = new List<MC_User>();
            // An item missing email, name or password, or failing the pattern, is skipped without
            // notice.
            foreach (var item in data)
            {
                if (string.IsNullOrEmpty(item.Email) || string.IsNullOrEmpty(item.FullName) || string.IsNullOrEmpty(item.Pwd))
                {
                    continue;
                }

                if (!emailReg.IsMatch(item.Email)) continue;

                // Any UserId in the JSON is replaced with a new one, and company, creator and
                // defaults are set here.
                item.UserId = Guid.NewGuid();
                item.CompanyId = CurrentUser.CompanyId;
                item.CreateUserId = CurrentUser.UserId;
                item.OrganizaId = model.OrganizaId;
                item.RoleId = model.RoleId;
                item.Credit = 0;
                item.Pic = "";
                item.Phone = "";
                item.IsLogin = false;
                models.Add(item);
            }

            // If every item was skipped, an empty list is still passed on, and the result code
            // decides the answer.
            var result = await _userCore.SynchrDataAsync(models);

            // Same mapping as the single save: -1 gives InvalidParameters, and other results of
            // zero or below give SynchrDataFailed.
            if (result <= 0 && result == -1)
            {
                return new Result((int)ResultCode.InvalidParameters, "");
            }
            if (result <= 0)
            {
                return new Result((int)ResultCode.SynchrDataFailed, "");
            }

            return new Result((int)ResultCode.SussessExeAction, "");
        }

        /// <summary>
        /// 重置用户密码
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        [Route("ResetPwdByUser")]
        [ManageVerifyAttribute]
        public async Task<Result> ResetPwdByUser(Guid userId)
        {
            // An empty id gives ParameterException before the core is called.
            if (userId == Guid.Empty)
            {
                return new Result((int)ResultCode.ParameterException, "");
            }
            // ResetPwdAsync returns a string, which goes back as the fourth Result argument. A
            // null or empty string means failure.
            var rt = await _userCore.ResetPwdAsync(userId);
            if (string.IsNullOrEmpty(rt))
            {
                return new Result((int)ResultCode.SynchrDataFailed, "");
            }
            return new Result((int)ResultCode.SussessExeAction, null, null, rt, false);
        }

        /// <summary>
        /// 根据Ids删除数据
        /// </summary>
        /// <param name="strIds"></param>
        /// <returns></returns>
        [Route("DeleteDataById")]
        [ManageVerifyAttribute]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
            {
                return new Result((int)ResultCode.ParameterException, "");
            }
            // Ids are comma-separated text converted by Utils.ConvertToGuids. A null or empty
            // array stops the call.
            var deIds = Utils.ConvertToGuids(strIds.Split(','));
            if (deIds == null || deIds.Length == 0)
            {
                return new Result((int)ResultCode.ParameterException, "");
            }
            List<Guid> deleteIds = new List<Guid>();
            // Two fixed user ids are filtered out, so this action never deletes them.
            for (int i = 0; i < deIds.Length; i++)
            {
                if (deIds[i] == Guid.Parse("cb8ec608-833e-47f1-8d8b-2710fd7e1008"))
                    continue;
                if (deIds[i] == Guid.Parse("23c5e553-e840-48de-9ba7-16435cd5648c"))
                    continue;
                deleteIds.Add(deIds[i]);
            }

            // If only the fixed ids were sent, success is returned and nothing is deleted.
            if (deleteIds == null || deleteIds.Count <= 0)
            {
                return new Result((int)ResultCode.SussessExeAction, "");
            }

            // Deletion is limited to the caller's company.
            var result = await _userCore.DeleteDataAsync(CurrentUser.CompanyId, deleteIds.ToArray());
            if (result <= 0)
            {
                return new Result((int)ResultCode.SynchrDataFailed, "");
            }

            return new Result((int)ResultCode.SussessExeAction, "");
        }

        /// <summary>
        /// 获取分页数据（带不可用标识）V1.0 2019-01-07
        /// </summary>
        /// <param name="keyWord">搜索关键字</param>
        /// <param name="organizaId">组织ID</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页行数</param>
        /// <returns></returns>
        [Route("GetDataListByPage")]
        [ManageVerifyAttribute]
        public async Task<Result> GetDataListByPage(string keyWord, Guid organizaId, int pageIndex, int pageSize)
        {
            // Builds the same filter as GetDataTotalByPage: keyword as "where", plus the optional
            // organisation.
            Dictionary<string, object> paraDic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                paraDic.Add("where", keyWord);
            if (organizaId != Guid.Empty)
                paraDic.Add("organizaId", organizaId);

            // Same role scoping as above: masters add quoted child organisation ids, and sales
            // users add salerId.
            if (CurrentUser.RoleType == (int)RoleType.Master)
            {
                var childList = await _organizaCore.GetChildDataListByAllAsync(CurrentUser.CompanyId, CurrentUser.OrganizaId);
                if (childList != null && childList.Count > 0)
                {
                    string childOId = "";
                    foreach (var item in childList)
                    {
                        childOId += "'" + item.OrganizaId + "',";
                    }
                    childOId = childOId.Substring(0, childOId.Length - 1);
                    paraDic.Add("childIds", childOId);
                    childOId = null;
                }
                childList = null;
            }
            else if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                paraDic.Add("salerId", CurrentUser.UserId);
            }

            // Only the core query differs from GetDataTotalByPage.
            var pageData = await _userCore.GetDataListByPageAsync(CurrentUser.CompanyId, paraDic, pageSize, pageIndex);

            if (pageData.Item1 == null || pageData.Item1.Count <= 0)
            {
                return new Result((int)ResultCode.NotFoundData, "");
            }
            // Item2 is sent back as a string.
            return new Result((int)ResultCode.SussessExeAction, null, pageData.Item1, pageData.Item2.ToString(), false);
        }

    }
}
