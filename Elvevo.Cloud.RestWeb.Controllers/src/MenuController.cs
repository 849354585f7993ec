/*
 * Exposes two menu-core lookups: home-page totals for the signed-in user's company and the full
 * navigation list. Each result is wrapped in a 200 response, or the action answers 212 when
 * nothing usable comes back.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 导航
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    public class MenuController : RestApiController
    {
        private readonly IMC_MenuCore MenuCore;
        public MenuController(IMC_MenuCore __MenuCore)
        {
            this.MenuCore = __MenuCore;
        }

        /// <summary>
        /// 获取登录成功后加载的数据
        /// </summary>
        [ManageVerify]
        [Route("GetTotalDataByHome")]
        public async Task<Result> GetTotalDataByHome()
        {
           
                // Totals are scoped to the company of the current user taken from the base
                // controller.
                var Total = await MenuCore.GetTotalDataByHomeAsync(CurrentUser.CompanyId);
                if (Total == null)
                    return new Result(212);
                return new Result(200, null, Total);
          
        }
        /// <summary>
        /// 获取所有导航
        /// </summary>
        [ManageVerify]
        [Route("GetDataListByAll")]
        public async Task<Result> GetDataListByAll()
        {
         
                var Menus = await MenuCore.GetDataListByAllAsync();
                // A null list and an empty list are both answered with 212, whereas the totals
                // above are only checked for null.
                if (Menus == null || Menus.Count <= 0)
                    return new Result(212);
                return new Result(200, null, Menus);
            
        }

    }
}
