/*
 * Exposes authorized api/Organiza endpoints that save, delete and list Organiza records. Each one
 * checks the request, fills ownership fields from CurrentUser where needed, and passes the work to
 * the injected IMC_OrganizaCore. The core's answer is mapped to a Result code: 209 for rejected
 * input, 211 when the core reports no affected rows, 212 for a null list, and 200 on success.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using System.Collections.Generic;
namespace Elvevo.Cloud.RestWeb.Controllers
{

    /// <summary>
    /// OrganizaController
    /// </summary> 
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class OrganizaController : RestApiController
    {

        readonly IMC_OrganizaCore OrganizaCore;

        public OrganizaController(IMC_OrganizaCore __OrganizaCore)
        {
            OrganizaCore = __OrganizaCore;
        }

        /// <summary>
        /// Organiza - POST
        /// </summary> 
        [HttpPost]
        [Route("SynchrDataByModel")]
        [ManageVerifyAttribute]
        public async Task<Result> SynchrDataByModel([FromBody]MC_Organiza model)
        {
            Result result; if (model == null || string.IsNullOrEmpty(model.Name)) { result = new Result(209); return result; }
            // An empty OrganizaId marks a new record, which gets a fresh id plus the caller's
            // CompanyId and CreateUserId. A record that already has an id keeps whatever the
            // client sent in those fields.
            if (model.OrganizaId == Guid.Empty)
            {
                model.OrganizaId = Guid.NewGuid();
                model.CompanyId = CurrentUser.CompanyId;
                model.CreateUserId = CurrentUser.UserId;
            }
            // The single model is wrapped in a list because the core takes a batch. A count of
            // zero or less is treated as nothing written.
            var count = await OrganizaCore.SynchrDataAsync(new List<MC_Organiza> { model });
            if (count <= 0) { result = new Result(211); return result; }
            result = new Result(200, "");
            return result;
        }

        /// <summary>
        /// Organiza - DELETE
        /// </summary>
        [Route("DeleteDataById")]
        [ManageVerifyAttribute]
        public async Task<Result> DeleteDataById(string strIds)
        {
            Result rst;
            if (string.IsNullOrEmpty(strIds)) { rst = new Result(209); return rst; }
            // strIds is a comma-separated list, so "a,b" gives ConvertToGuids two entries. A null
            // or empty result is rejected before any delete runs.
            Guid[] ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0) { rst = new Result(209); return rst; }
            var count = await OrganizaCore.DeleteDataAsync(ids);
            if (count <= 0) { rst = new Result(211); return rst; }
            rst = new Result(200, "");
            return rst;
        }

  

        /// <summary>
        /// Organiza - list
        /// </summary>
        [ManageVerifyAttribute]
        [Route("GetDataList")]
        public async Task<Result> GetDataList()
        {
            var pData = new Dictionary<string, object>(); 
            // Only Sales users add a filter entry under this key carrying their UserId. Every
            // other role sends CompanyId with an empty dictionary.
            if (CurrentUser.RoleType == (int)RoleType.Sales)
            {
                pData.Add("{insdelhrglkj_77063_sndnhjk90ksx}", CurrentUser.UserId);  
            }
            var batchList = await OrganizaCore.GetDataListByAllAsync(CurrentUser.CompanyId, pData);
            if (batchList == null) { return new Result(212); }
            return new Result(200, null, batchList);
        } 

    }
}
