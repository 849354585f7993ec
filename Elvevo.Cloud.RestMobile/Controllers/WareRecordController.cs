/*
 * Mobile API for a user's per-ware progress within a course record. It offers a paged read
 * filtered by an optional keyword and a save of watched duration. Both operations are scoped to
 * the caller's company and user taken from the token.
 */
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elvevo.Cloud.RestMobile.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class WareRecordController : RestApiController
    {

        private readonly IMC_WareRecordCore _WareRecordCore;

        public WareRecordController(IMC_WareRecordCore __WareRecordCore)
        {
            _WareRecordCore = __WareRecordCore;
        }

        [Route("GetDataByUser")]
        public async Task<Result> GetDataByUser(Guid courseRecordId,string keyWord, int pageIndex, int pageSize)
        {
            // An empty course record id gives 209, and an empty page gives 212. On success the
            // page list is returned, with Item2 sent as a string in the last argument.
            if (courseRecordId == Guid.Empty) return new Result(209, "", null);
            Dictionary<string, object> args = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord)) args.Add("keyWord", keyWord);
            var res = await _WareRecordCore.GetDataByUserPageAsync(courseRecordId, CurrentUser.CompanyId, CurrentUser.UserId, args, pageSize, pageIndex);
            if (res.Item1 == null|| res.Item1.Count<=0) return new Result(212, "", null);
            return new Result(200, null, res.Item1, res.Item2.ToString());
        }


        [Route("UpdateDuration")]
        [HttpPost]
        public async Task<Result> UpdateDuration(MC_WareRecord model)
        {
            // Course record, chapter and chapter-ware ids are required. The record id may be empty
            // and then gets a new GUID before the core call.
            if(model==null|| model.CourseRecordId == Guid.Empty||model.ChapterId==Guid.Empty||model.ChapterWareId==Guid.Empty) return new Result(209, "", null);
            if (model.WareRecordId == Guid.Empty)
            {
                model.WareRecordId = Guid.NewGuid();
            }
            // Company and user always come from the token, replacing whatever the body carried.
            model.CompanyId = CurrentUser.CompanyId;
            model.UserId = CurrentUser.UserId;
            var res = await _WareRecordCore.UpdateDurationAsync(model);
            // Zero or a negative count from UpdateDurationAsync gives 211.
            if (res <= 0) return new Result(211, "", null);
            return new Result(200, "", null);
        }
    }
}
