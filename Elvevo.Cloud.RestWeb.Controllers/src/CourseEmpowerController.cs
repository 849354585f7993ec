/*
 * Serves course-empower records over an authorized REST route. It has three actions: delete by a
 * comma-separated id string, batch-sync a posted list, and page through the records of one course.
 * Each action checks its input, hands the work to the injected IMC_CourseEmpowerCore, and maps the
 * outcome to a Result whose first argument is a status code. That code is 200 on success, 209 or
 * 212 for rejected input, 211 when nothing was affected, and 212 when the page is empty. New
 * synced records and paged queries take CompanyId from CurrentUser.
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
    public class CourseEmpowerController : RestApiController
    {
        private readonly IMC_CourseEmpowerCore _courseEmpowerCore;

        // CourseEmpowerController
        public CourseEmpowerController(IMC_CourseEmpowerCore __CourseEmpowerCore)
        {
            _courseEmpowerCore = __CourseEmpowerCore;
        }

        #region 删:课程授权
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            //校验基本数据
            if (String.IsNullOrEmpty(strIds)) return new Result(209, "", null, "", false);

            // For input "a,b", two strings are converted; an id string that yields no Guids is
            // rejected with 209 as well.
            var ids = Utils.ConvertToGuids(strIds.Split(','));
            if (ids == null || ids.Length == 0) return new Result(209, "", null, "", false);

            //调用服务方法
            var effectedCount = await _courseEmpowerCore.DeleteDataAsync(ids);
            // Any positive affected count counts as success, so deleting two ids where only one
            // row exists still returns 200.
            return effectedCount > 0 ? new Result(200, "", null, "", false) : new Result(211, "", null, "", false);
        }
        #endregion

        #region 批量 修改进度信息 (课程授权对象) [POST]
        /// <summary>
        /// 批量修改进度信息
        /// </summary>
        /// <param name="list">进度信息</param>
        /// <returns></returns>
        [Route("SynchrDataByList")]
        [HttpPost]
        [ManageVerify]
        public async Task<Result> SynchrDataByList(List<MC_CourseEmpower> list)
        {
            // An empty or missing body is rejected before any filtering.
            if (list == null || list.Count <= 0) return new Result(209, "", null, "", false);

            List<MC_CourseEmpower> _List = new List<MC_CourseEmpower>();
            foreach (var _obj in list)
            {
                // Items missing either key are silently dropped rather than failing the batch. If
                // every item is dropped, an empty list is still passed to SynchrDataAsync.
                if (_obj.CourseId == Guid.Empty ||
                    _obj.ObjectId == Guid.Empty) continue;

                // An empty CourseEmpowerId marks a new record, which gets a fresh id, the caller's
                // company and IsDistribution set to true. Items with an id are passed on with
                // their own CompanyId and IsDistribution untouched.
                if (_obj.CourseEmpowerId == Guid.Empty)
                {
                    _obj.CourseEmpowerId = Guid.NewGuid();
                    _obj.CompanyId = CurrentUser.CompanyId;
                    _obj.IsDistribution = true;
                }
                _List.Add(_obj);
            }
            var count = await _courseEmpowerCore.SynchrDataAsync(_List);
            if (count <= 0) return new Result(211, "", null, "", false);

            return new Result(200, "", null, "", false);
        }
        #endregion

        #region 查: 分页查询课程授权关系(用于检索)
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid courseId, int pageIndex, int pageSize)
        {
            //校验参数
            if (courseId == Guid.Empty) return new Result(212, "", null, "", false);

            //调用服务方法
            var queryOptions = new Dictionary<string, Object>();
            if (!String.IsNullOrEmpty(keyWord)) queryOptions.Add("keyWord", keyWord);
            (var data, int totalCount) = await _courseEmpowerCore.GetDataListByPageAsync(CurrentUser.CompanyId, courseId, queryOptions, pageSize, pageIndex);
            // An empty page returns the same 212 as a missing courseId.
            if (data == null || data.Count <= 0) return new Result(212, "", null, "", false);

            return new Result(200, null, data, totalCount.ToString(), false);
        }
        #endregion
    }
}
