/*
 * Pages through course progress records for one course, scoped to the CompanyId of CurrentUser,
 * through the injected IMC_CourseRecordCore. Optional keyword and organization filters travel to
 * the service as entries in a dictionary, and the page plus total count come back in a Result.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
#region Netcore
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
#endregion

using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Cached;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Core.Interface;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    public class CourseRecordController : RestApiController
    {
        private readonly IMC_CourseRecordCore _courseRecordCore;

        // CourseRecordController
        public CourseRecordController(IMC_CourseRecordCore __CourseRecordCore)
        {
            _courseRecordCore = __CourseRecordCore;
        }

        #region 查: 分页查询课程进度记录(用于检索及审核)
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid courseId, Guid organizaId, int pageIndex, int pageSize)
        {
            //校验参数
            if (courseId == Guid.Empty) return new Result(212, "", null, "", false);

            //调用服务方法
            var queryOptions = new Dictionary<string, Object>();
            // Only filters that were supplied are added, so the service sees no key for an absent
            // keyword or empty organization.
            if (!String.IsNullOrEmpty(keyWord)) queryOptions.Add("keyWord", keyWord);
            if (organizaId != Guid.Empty) queryOptions.Add("organizaId", organizaId);
            (var data, int totalCount) = await _courseRecordCore.GetDataListByPageAsync(CurrentUser.CompanyId, courseId, queryOptions, pageSize, pageIndex);
            // A missing courseId and an empty result page both yield 212.
            if (data == null || data.Count <= 0) return new Result(212, "", null, "", false);

            // The total count goes back as a string in the fourth Result argument, beside the page
            // data.
            return new Result(200, null, data, totalCount.ToString(), false);
        }
        #endregion
    }
}
