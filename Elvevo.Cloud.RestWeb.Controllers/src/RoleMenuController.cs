/*
 * Serves role-menu permission lookups for the signed-in user's company. One action lists the menu
 * rows assigned to a given role. The other lists the menus reachable through the current user's
 * own role. Both scope their query by CurrentUser.CompanyId and wrap results in Result with a
 * ResEnmu code.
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
    /// 角色权限
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class RoleMenuController : RestApiController
    {
        private readonly IMC_MenuCore _MenuCore;
        private readonly IMC_Role_MenuCore _Role_MenuCore;

        public RoleMenuController (IMC_MenuCore  __MenuCore, IMC_Role_MenuCore __Role_MenuCore) : base()
        {
            _MenuCore = __MenuCore;
            _Role_MenuCore = __Role_MenuCore;
        }
        #region  
        #region 用户权限
        /// <summary>
        /// 查询角色所有权限
        /// </summary>
        /// <param name="roleId"></param> 
        /// <returns></returns>
        [Route("GetDataListByAll")]
        [ManageVerify]
        public async Task<Result> GetDataListByAll(Guid roleId )
        {
            var dic = new Dictionary<string, object>();
           
            // An empty roleId returns Failed_NotExist rather than a parameter error, and no query
            // is run.
            if (roleId==Guid.Empty)
            {
                return new Result(ResEnmu.Failed_NotExist);
            }
            dic.Add("@RoleId", roleId );

            // Users whose role type is Sales see only the rows they created.
            if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                dic.Add("@CreateUserId", CurrentUser.UserId);
            }

            var datas = await _Role_MenuCore.GetDataListByAllAsync(CurrentUser.CompanyId, dic);
            if (datas == null || datas.Count <= 0)
            {
                return new Result(ResEnmu.Failed_NotExist);
            }
            return new Result(ResEnmu.Success, null, model: datas, flag: datas.Count.ToString());
        }

        /// <summary>
        /// 查询账号角色权限
        /// </summary>
        /// <returns></returns>
        [Route("GetMenuByRole")]
        [ManageVerify]
        public async Task<Result> GetMenuByRole( )
        {
             
            // The role comes from the current user, not from the request, so callers can read only
            // their own role's menus.
            var datas = await _MenuCore.GetDataListByRoleAsync(CurrentUser.CompanyId, CurrentUser.RoleId);
            // Only null counts as not found; an empty list still returns Success, and flag is
            // always an empty string here.
            if ( datas == null  )
            {
                return new Result(ResEnmu.Failed_NotExist);
            }
            return new Result(ResEnmu.Success, null, model: datas, flag: "");
           
        }
        #endregion
        #endregion
    }
}
