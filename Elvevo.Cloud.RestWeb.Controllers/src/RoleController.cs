/*
 * Exposes role management over HTTP for the signed-in user's company: saving a role together with
 * its menu assignments, deleting roles, and listing roles. Every action scopes its reads and
 * writes to CurrentUser.CompanyId. Edits and deletes go ahead only for role ids found in that
 * company's role list. Saving writes the role first and only then the role-menu rows carried as
 * JSON in ExtenKey1, so a failed menu write still leaves the role saved. Results are wrapped in
 * Result with a ResEnmu code, and list results put the row count in flag.
 */
using Autofac;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Cached;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models.Pay;
using Elvevo.Cloud.Provider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 角色
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class RoleController : RestApiController
    {
        private readonly IMC_RoleCore _RoleCore;
        private readonly IMC_Role_MenuCore _Role_MenuCore;

        public RoleController (IMC_RoleCore __RoleCore, IMC_Role_MenuCore __Role_MenuCore) : base()
        {
            _RoleCore = __RoleCore;
            _Role_MenuCore = __Role_MenuCore;
        }
        #region  
        /// <summary>
        /// 从传参数据实体对象编辑保存数据，无记录插入删除标识为空
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("SynchrDataByModel")]
        [ManageVerify]
        public async Task<Result> SynchrDataByModel([FromBody]Elvevo.Cloud.Entity.Models.MC_Role model)
        {
            // Name is the only field checked; a null body or an empty name is rejected before
            // anything is written.
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return new Result(ResEnmu.Param_Err);
            }
            // An empty RoleId marks a new role: it gets a fresh id, and its company and creator
            // are taken from the current user rather than from the request.
            if (model.RoleId == Guid.Empty)
            {
                model.RoleId = Guid.NewGuid();
                model.CompanyId = CurrentUser.CompanyId;
                model.CreateUserId = CurrentUser.UserId;
            }
            else
            {
                // For an existing id, the id is looked up in the full role list of the current
                // company (empty filter dictionary), so an id belonging to another company yields
                // Failed_NotExist.
                var roles = await _RoleCore.GetDataListByAllAsync(CurrentUser.CompanyId, new Dictionary<string, object>());
                if (roles == null || !roles.Any(r => r.RoleId == model.RoleId))
                {
                    return new Result(ResEnmu.Failed_NotExist);
                }
                // CompanyId is overwritten so the request body cannot move the role to another
                // company.
                model.CompanyId = CurrentUser.CompanyId;
            }
            var iret = await _RoleCore.SynchrDataAsync(new List<Entity.Models.MC_Role>() { model });
            // A count of zero or less is treated as a database failure, and the menu rows are then
            // left untouched.
            if (iret <= 0)
            {
                return new Result(ResEnmu.Failed_DBErr);
            }
            // ExtenKey1 carries the role's menu rows as a JSON array of MC_Role_Menu; when it is
            // absent or deserialises to an empty list, the role save alone is reported as success.
            if (string.IsNullOrEmpty(model.ExtenKey1))
            {
                return new Result(ResEnmu.Success);
            }
            var datas = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Entity.Models.MC_Role_Menu>>(model.ExtenKey1);
            if (datas == null || datas.Count <= 0)
            {
                return new Result(ResEnmu.Success);
            }
            // The role's current menu rows, fetched by @RoleId within the company, decide which
            // supplied RoleMenuIds may be updated.
            var existingMenus = await _Role_MenuCore.GetDataListByAllAsync(CurrentUser.CompanyId, new Dictionary<string, object>() { { "@RoleId", model.RoleId } });
            var existingIds = existingMenus == null ? new HashSet<Guid>() : new HashSet<Guid>(existingMenus.Select(m => m.RoleMenuId));
            var list = new List<Entity.Models.MC_Role_Menu>();
            foreach (var item in datas)
            {
                // Rows without a MenuId are dropped.
                if (item.MenuId == Guid.Empty)
                {
                    continue;
                }
                item.RoleId = model.RoleId;
                // An empty RoleMenuId marks a new row, which gets an id and creator; a non-empty
                // id not already on this role is skipped, so a request cannot rewrite rows outside
                // this role.
                if (item.RoleMenuId == Guid.Empty)
                {
                    item.RoleMenuId = Guid.NewGuid();
                    item.CreateUserId = CurrentUser.UserId;
                }
                else if (!existingIds.Contains(item.RoleMenuId))
                {
                    continue;
                }
                // Every kept row is bound to this role and to the current company, whatever the
                // JSON said.
                item.CompanyId = CurrentUser.CompanyId;
                list.Add(item);
            }
            iret = await _Role_MenuCore.SynchrDataAsync(list);
            if (iret <= 0)
            {
                return new Result(ResEnmu.Failed_DBErr);
            }
            return new Result(ResEnmu.Success);
        }

       

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="strIds"></param>
        /// <returns></returns>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById([FromForm]string strIds)
        {
            if (string.IsNullOrEmpty (strIds) )
            {
                return new Result(ResEnmu.Param_Err);
            }
            // strIds is a comma-separated list of role ids; if Utils.ConvertToGuids yields null or
            // no ids, this is a parameter error.
            var ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0)
            {
                return new Result(ResEnmu.Param_Err);
            }
            var roles = await _RoleCore.GetDataListByAllAsync(CurrentUser.CompanyId, new Dictionary<string, object>());
            // Ids not in the company's role list are removed; if that list is null, every id is
            // removed.
            ids = ids.Where(id => roles != null && roles.Any(r => r.RoleId == id)).ToArray();
            var iret = await _RoleCore.DeleteDataAsync(ids);
            if (iret <= 0)
            {
                return new Result(ResEnmu.Failed_DBErr);
            }
            return new Result(ResEnmu.Success);
        }

       

        /// <summary>
        /// 查询角色列表
        /// </summary>
        /// <param name="keyWord"></param>
        /// <returns></returns>
        [Route("GetDataListByAll")]
        [ManageVerify]
        public async Task<Result> GetDataListByAll(string  keyWord )
        {
            var dic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord)) dic.Add("@Name", keyWord);

            // Users whose role type is Sales see only the roles they created.
            if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                dic.Add("@CreateUserId", CurrentUser.UserId);
            }

            var datas = await _RoleCore.GetDataListByAllAsync(CurrentUser.CompanyId, dic);
            if (datas == null || datas.Count <= 0)
            {
                return new Result(ResEnmu.Failed_NotExist);
            }
            // flag carries the row count as a string, e.g. "3" for three roles.
            return new Result(ResEnmu.Success, null, model: datas, flag: datas.Count.ToString());
        }

        /// <summary>
        /// 查询角色
        /// </summary>
        /// <returns></returns>
        [Route("GetDataListByTypeAll")]
        [ManageVerify]
        public async Task<Result> GetDataListByTypeAll()
        {
            var dic = new Dictionary<string, object>();
            // The @IsHide filter is given the numeric value of RoleType.General.
            dic.Add("@IsHide", (int)RoleType.General );
            var datas = await _RoleCore.GetDataListByAllAsync(CurrentUser.CompanyId, dic);
            if (datas == null || datas.Count <= 0)
            {
                return new Result(ResEnmu.Failed_NotExist);
            }
            return new Result(ResEnmu.Success, null, model: datas, flag: datas.Count.ToString());
        }
        #endregion
    }



}
