/*
 * Exposes authenticated REST endpoints under api/Ware that read, save, bulk-create, delete and
 * page ware records. Each action checks its input, fills ownership fields from CurrentUser
 * (company, organization, creator), calls the injected IMC_WareCore, and turns the outcome into a
 * Result code. Paging also asks IMC_OrganizaCore for the caller's organization subtree, so Master
 * users see wares of every child organization while Sales users see only their own. Nothing is
 * shared between requests beyond the two injected services.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 素材控制器
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class WareController : RestApiController
    {
        /// <summary>
        /// Every action uses this data service. It is set once in the constructor and never
        /// reassigned.
        /// </summary>
        private readonly IMC_WareCore __WareCore;//素材DAL
        /// <summary>
        /// Only GetDataListByPage uses this, to expand a Master user's organization into its
        /// descendants.
        /// </summary>
        private readonly IMC_OrganizaCore __OrganizaCore;

        /// <summary>
        /// 构造器
        /// </summary>
        public WareController(IMC_WareCore __WareCore, IMC_OrganizaCore __OrganizaCore)
        {
            this.__WareCore = __WareCore;
            this.__OrganizaCore = __OrganizaCore;
        }

        #region Interface

        /// <summary>
        /// 根据Id获取数据
        /// </summary>
        /// <param name="wareId">素材标识</param>
        /// <returns></returns>
        [Route("GetDataById")]
        public async Task<Result> GetDataById(Guid wareId)
        {
            // An empty id returns EnterEmpty before any data access, and a missing record returns
            // OperateDataWrong, so callers can tell the two cases apart.
            if (wareId == Guid.Empty)
                return new Result((int)EnumCodeResult.EnterEmpty, "", null, "");

            MC_Ware model = await __WareCore.GetDataAsync(wareId);
            if (model == null)
                return new Result((int)EnumCodeResult.OperateDataWrong, "", null, "");

            return new Result((int)EnumCodeResult.Success, null, model, "");
        }

        /// <summary>
        /// 根据Model同步数据
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns></returns>
        [ManageVerify]
        [HttpPost]
        [Route("SynchrDataByModel")]
        public async Task<Result> SynchrDataByModel(MC_Ware model)
        {
            if (model == null || string.IsNullOrEmpty(model.Name))
                return new Result((int)EnumCodeResult.EnterEmpty, "", null, "");

            // An empty WareId marks a new record, which gets a fresh id and the caller's user and
            // organization; an existing record keeps those fields as posted.
            if (model.WareId == Guid.Empty)
            {
                model.WareId = Guid.NewGuid();
                model.CreateUserId = CurrentUser.UserId;
                model.OrganizaId = CurrentUser.OrganizaId;
            }
            // Company is overwritten for both new and existing records, so a CompanyId sent by the
            // client is never used.
            model.CompanyId = CurrentUser.CompanyId;

            // The single model is wrapped in a list so that insert and update go through the same
            // batch sync call; zero or fewer affected rows becomes SynchrDataWrong.
            int count = await __WareCore.SynchrDataAsync(new List<MC_Ware>() { model });
            if (count <= 0)
                return new Result((int)EnumCodeResult.SynchrDataWrong, "", null, "");

            return new Result((int)EnumCodeResult.Success, "", null, "");
        }

        /// <summary>
        /// 批量同步数据
        /// </summary>
        /// <param name="model">数据Model</param>
        /// <returns></returns>
        [ManageVerify]
        [HttpPost]
        [Route("SynchrDataByBatch")]
        public async Task<Result> SynchrDataByBatch(MC_Ware model)
        {
            // The batch arrives as a JSON array in ExtenKey1, and every item is filed under the
            // wrapper model's one CategoryId.
            if (model == null || string.IsNullOrEmpty(model.ExtenKey1) || model.CategoryId == Guid.Empty)
                return new Result((int)EnumCodeResult.EnterEmpty, "", null, "");

            List<BatchWareEntity> _list;
            // Malformed JSON is caught and reported as EnterEmpty, the same code as missing input.
            try { _list = JsonConvert.DeserializeObject<List<BatchWareEntity>>(model.ExtenKey1); }
            catch (JsonException) { return new Result((int)EnumCodeResult.EnterEmpty, "", null, ""); }
            if (_list == null || _list.Count <= 0)
                return new Result((int)EnumCodeResult.EnterEmpty, "", null, "");

            List<MC_Ware> datas = new List<MC_Ware>();

            // Each item becomes a new record with a fresh id, so this path never updates existing
            // wares.
            foreach (BatchWareEntity item in _list)
            {
                MC_Ware conver = new MC_Ware();
                conver.WareId = Guid.NewGuid();
                conver.CompanyId = CurrentUser.CompanyId;
                conver.CreateUserId = CurrentUser.UserId;
                conver.OrganizaId = CurrentUser.OrganizaId;
                conver.CategoryId = model.CategoryId;
                conver.Duration = item.Duration;
                conver.Name = item.Name;
                conver.Type = item.Type;
                // Types above DocType.Picture store the item's Context as Url; Picture and lower
                // types keep it as Context.
                if (item.Type > (int)DocType.Picture)
                    conver.Url = item.Context;
                else
                    conver.Context = item.Context;

                datas.Add(conver);
            }

            // All items are sent in one call, and a count of zero or less fails the whole request.
            int count = await __WareCore.SynchrDataAsync(datas);
            if (count <= 0)
                return new Result((int)EnumCodeResult.SynchrDataWrong, "", null, "");

            return new Result((int)EnumCodeResult.Success, "", null, "");
        }

        /// <summary>
        /// 根据Id删除数据
        /// </summary>
        /// <param name="strIds">Id列表</param>
        /// <returns></returns>
        [ManageVerify]
        [Route("DeleteDataById")]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return new Result((int)EnumCodeResult.EnterEmpty, "", null, "");

            // Ids arrive comma-separated, for example "a,b". If conversion yields nothing, the
            // request is rejected before any delete.
            Guid[] ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0)
                return new Result((int)EnumCodeResult.EnterEmpty, "", null, "");

            // Deletion is limited to the caller's company as well as the given ids.
            int count = await __WareCore.DeleteDataAsync(CurrentUser.CompanyId, ids);
            if (count <= 0)
                return new Result((int)EnumCodeResult.SynchrDataWrong, "", null, "");

            return new Result((int)EnumCodeResult.Success, "", null, "");
        }

        /// <summary>
        /// 分页查询数据列表
        /// </summary>
        /// <param name="keyWord">关键字</param>
        /// <param name="categoryId">分类标识</param>
        /// <param name="pageIndex">分页索引</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns></returns>
        [ManageVerify]
        [Route("GetDataListByPage")]
        public async Task<Result> GetDataListByPage(string keyWord,Guid categoryId,int pageIndex, int pageSize)
        {
            // Keyword and category filters are added only when given, so leaving them out widens
            // the search.
            Dictionary<string, Object> parms = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                parms.Add("Keyword", keyWord);

            if (categoryId != Guid.Empty)
                parms.Add("categoryId", categoryId);

            // Master users are filtered to their organization subtree and Sales users to their own
            // user id. Other roles get no filter beyond company.
            if (CurrentUser.RoleType == (int)RoleType.Master)
            {
                //  获Organiza下的所有子节点
                List<MC_Organiza> childs = await __OrganizaCore.GetChildDataListByAllAsync(CurrentUser.CompanyId, CurrentUser.OrganizaId);
                if (childs != null && childs.Count > 0)
                {
                    // Builds a quoted list: children X and Y give 'X','Y', and the trailing comma
                    // is then cut, leaving 'X','Y'.
                    string str = "";
                    foreach (MC_Organiza model in childs)
                        str += "\'" + model.OrganizaId + "\',";

                    str = str.Substring(0, str.Length - 1);

                    parms.Add("OList", str);
                }
                childs = null;
            }
            else if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                parms.Add("UserId", CurrentUser.UserId);
            }

            // Note that pageSize is passed before pageIndex. The tuple's first element holds the
            // page rows, and an empty page returns NotFoundData.
            var _res = await __WareCore.GetDataListByPageAsync(CurrentUser.CompanyId, parms, pageSize, pageIndex);
            if (_res.Item1 == null || _res.Item1.Count <= 0)
                return new Result((int)EnumCodeResult.NotFoundData, "", null, "");

            // The tuple's second element is passed as text in the last Result argument, next to
            // the rows.
            return new Result((int)EnumCodeResult.Success, null, _res.Item1, _res.Item2.ToString());
        }

        #endregion
    }
}
