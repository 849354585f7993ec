/*
 * Serves configuration entries through authenticated HTTP actions under api/Config: reading the
 * entries of one type, flushing the memory cache, and synchronizing a posted batch of entries.
 * Each action checks its input, hands the work to the injected config core or the static MemCached
 * class, and turns the outcome into a Result code. Bad input maps to InPutInvalid, while empty or
 * failed outcomes map to ApiRuntimeError. The flush and sync actions also carry ManageVerify on
 * top of the class-wide Authorize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Cached;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 配置服务（all or single）（交互）
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [Authorize]
    public class ConfigController : RestApiController
    {
        #region 属性，构造函数
        /// <summary>
        /// 核心层配置对象
        /// </summary>
        private readonly IMC_ConfigCore config_Core;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="__ConfigCore">集群配置核心类</param>
        public ConfigController(IMC_ConfigCore __ConfigCore)
        {
            // The injected core is shared by the read and sync actions.
            config_Core = __ConfigCore;
        }
        #endregion

        /// <summary>
        /// 获取单一类型列表（批量或者单个）
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="isCached">是否缓存</param>
        /// <returns></returns>
        [Route("GetDataListByType")]
        public async Task<Result> GetDataListByType(int type, bool isCached)
        {
            // Zero and negative types are rejected before the core is called, so type=0 returns
            // InPutInvalid.
            if (type <= 0)
                return new Result(ResultType.InPutInvalid);

            // isCached is passed through unchanged, and the core decides how it is used.
            var list = await config_Core.GetDataListByTypeAsync(type, isCached);
            // A null or empty list is reported as ApiRuntimeError, not as Success with no data.
            if (list == null || list.Count <= 0)
                return new Result(ResultType.ApiRuntimeError);

            // The list goes in the third Result argument, and the second is left null.
            return new Result(ResultType.Success, null, list);
        }

        /// <summary>
        /// 清理计算缓存
        /// </summary>
        /// <returns></returns>
        [Route("FlushAllCache")]
        [ManageVerify]
        public async Task<Result> FlushAllCache()
        {
            // The flush uses the static MemCached class rather than config_Core.
            var flushed = await MemCached.FlushAllCache();
            if (flushed)
                return new Result(ResultType.Success);
            return new Result(ResultType.ApiRuntimeError);
        }

        /// <summary>
        /// 服务器配置异步更新
        /// </summary>
        /// <param name="list">配置列表</param>
        /// <returns></returns>
        [HttpPost]
        [Route("SynchrDataByList")]
        [ManageVerify]
        public async Task<Result> SynchrDataByList(List<MC_Config> list)
        {
            if (list == null || list.Count <= 0)
                return new Result(ResultType.InPutInvalid);

            int count = await config_Core.SynchrDataAsync(list);
            // Any positive count counts as success, so 1 synchronized out of 3 still returns
            // Success, while 0 returns ApiRuntimeError.
            if (count <= 0)
                return new Result(ResultType.ApiRuntimeError);
            
            return new Result(ResultType.Success);
        }
    }
}
