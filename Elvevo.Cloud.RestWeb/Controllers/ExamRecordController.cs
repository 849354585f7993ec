/*
 * Serves the current user's exam records behind bearer authorization. GetDataByUser loads one
 * record scoped to the user and then its question records, strips answers or options according to
 * the record's mode, and returns the record plus the questions as a JSON string.
 * GetDataListByUserPage returns one page of the user's records, optionally filtered by type, with
 * the tuple's second value as text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Entity.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class ExamRecordController : RestApiController
    {
        readonly IMC_ExamRecordCore ExamRecordCore;
        readonly IMC_QuestionRecordCore QuestionRecordCore;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="__ExamRecordCore"></param>
        public ExamRecordController(IMC_ExamRecordCore __ExamRecordCore, IMC_QuestionRecordCore __QuestionRecordCore)
        {
            this.ExamRecordCore = __ExamRecordCore;
            this.QuestionRecordCore = __QuestionRecordCore;
        }

        [Route("GetDataByUser")]
        public async System.Threading.Tasks.Task<Result> GetDataByUser(Guid examRecordId)
        {
            // An empty id is rejected before any lookup. Passing CurrentUser.UserId confines both
            // queries to the caller.
            if (examRecordId == Guid.Empty) return new Result(ResultType.ErrorParam);

            var obj = await ExamRecordCore.GetDataByUserAsync(examRecordId, CurrentUser.UserId);
            if (obj == null) return new Result(ResultType.DataNull);

            var objList = await QuestionRecordCore.GetDataListByAllAsync(examRecordId, obj.ExamId, CurrentUser.UserId);
            if (objList == null || objList.Count <= 0) return new Result(ResultType.DataNull);

            //肉眼模式
            var nakedMode = obj.ExtenKey3.ToLower().Equals("true");
            // Naked mode is on only when ExtenKey3 equals "true" ignoring case. Each question is
            // edited in place before serialization.
            foreach (var q in objList)
            {
                // Outside naked mode every solution is blanked. Types above SelectFor also lose
                // their items, so only choice-style questions still show options.
                if (!nakedMode)
                {
                    //非肉眼模式
                    if (q.Type <= (int)QuestionType.SelectFor)
                    {
                        q.Solution = "";
                    }
                    else if (q.Type > (int)QuestionType.SelectFor)
                    {
                        q.Items = "";
                        q.Solution = "";
                    }
                }
                else
                {
                    //肉眼模式
                    if (q.Type > (int)QuestionType.SelectFor)
                    {
                        // In naked mode, types above SelectFor expose their items, cleaned by
                        // ClearPP, as the solution. Lower types keep their stored solution.
                        q.Solution = Comm.Utils.ClearPP(q.Items);
                    }
                }

                q.Context = Comm.Utils.ClearPP(q.Context);
            }

            // The questions travel as a pre-serialized JSON string in the last argument, while the
            // record itself is passed as an object.
            var dataString = JsonConvert.SerializeObject(objList);
            return new Result(ResultType.Success, null, obj, dataString);
        }

        [Route("GetDataListByUserPage")]
        public async System.Threading.Tasks.Task<Result> GetDataListByUserPage(int type, int pageIndex, int pageSize)
        {
            var whereExprs = new Dictionary<string, object>();
            // A type of zero or less means no filter. Otherwise records are matched on the "Type"
            // key.
            if (type > 0) whereExprs.Add("Type", type);

            // The core call takes pageSize before pageIndex, the reverse of this action's
            // parameter order.
            var objTuple = await ExamRecordCore.GetDataListByUserPageAsync(CurrentUser.UserId, whereExprs, pageSize, pageIndex);
            if (objTuple.Item1 == null || objTuple.Item1.Count <= 0) return new Result(ResultType.DataNull);

            return new Result(ResultType.Success, null, objTuple.Item1, objTuple.Item2.ToString());
        }
    }
}
