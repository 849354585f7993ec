/*
 * Exposes HTTP endpoints for exam empower records and hands all storage work to the injected
 * IMC_ExamEmpowerCore. Sync prepares the posted records and sends them in one batch. Delete turns
 * a comma-separated id string into Guids. Paging is limited to one exam within the current user's
 * company, with an optional name filter. Each action answers with a Result status code chosen by
 * its checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 考试授权管理
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [Authorize]
    public class ExamEmpowerController : RestApiController
    {
        private readonly IMC_ExamEmpowerCore examEmpowerCore;
        public ExamEmpowerController(IMC_ExamEmpowerCore __ExamEmpowerCore)
        {
            examEmpowerCore = __ExamEmpowerCore;
        }

        /// <summary>
        /// 数据项之间数据同步
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [Route("SynchrDataByList")]
        [HttpPost]
        [ManageVerify]
        public async Task<Result> SynchrDataByList(List<MC_ExamEmpower> list)
        {
            if (list == null || !(list.Count > 0)) return new Result(209); ;

            List<MC_ExamEmpower> addList = new List<MC_ExamEmpower>();
            foreach (var item in list)
            {
                // Items without an exam or object id are skipped silently, so addList may be empty
                // and is still passed to the core.
                if (item.ExamId == Guid.Empty || item.ObjectId == Guid.Empty) continue;

                // Only new items with an empty id get a fresh id, the caller's company, State 1
                // and IsDistribution true; existing items keep the values the client sent.
                if (item.ExamEmpowerId == Guid.Empty)
                {
                    item.ExamEmpowerId = Guid.NewGuid();
                    item.CompanyId = CurrentUser.CompanyId;
                    item.State = 1;
                    item.IsDistribution = true;
                }

                addList.Add(item);
            }
            
            int iCount = await examEmpowerCore.SynchrDataAsync(addList);

            if (iCount <= 0) return new Result(211);

            return new Result(200);
        }


        /// <summary>
        /// 根据数据id删除数据
        /// </summary> 
        /// <returns></returns>
        [Route("DeleteDataById")]
        [ManageVerify]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds)) return new Result(209);

            // For example, "a,b" splits into two strings before conversion; the next check returns
            // 209 when conversion gives null or nothing.
            Guid[] arrList = Utils.ConvertToGuids(strIds.Split(','));

            if (arrList == null || arrList.Length == 0) return new Result(209);

            int reCount = await examEmpowerCore.DeleteDataAsync(arrList);

            if (reCount <= 0) return new Result(211);

            return new Result(200);
        }

        /// <summary>
        /// 分页获取考试授权的信息
        /// </summary>   
        /// <returns></returns>
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid examId, int pageIndex, int pageSize)
        {
            if (examId == Guid.Empty) return new Result(212);

            Dictionary<string, object> searchParams = new Dictionary<string, object>();
            // The name filter is added under the camel-cased key only when a keyword is given.
            if (!string.IsNullOrEmpty(keyWord)) searchParams.Add("StudentName".TransformToCamelCase(), keyWord);

            // The core takes pageSize before pageIndex, the reverse of this action's parameter
            // order.
            var re = await examEmpowerCore.GetDataListByPageAsync(CurrentUser.CompanyId, examId, searchParams, pageSize, pageIndex);

            // An empty page returns 212 rather than 200 with an empty list.
            if (re.Item1 == null || !(re.Item1.Count > 0)) return new Result(212);

            return new Result(200, null, re.Item1, re.Item2.ToString(), false);
        }
    }
}
