/*
 * Exposes HTTP endpoints that store, delete and page through the records linking exams to
 * questions, passing every request to the injected exam-question core. The two sync actions check
 * that the exam and question IDs are set. For new records they assign a fresh key and stamp the
 * caller's company before handing the batch to the core. Every action answers with a Result whose
 * status code reports the outcome, and a core return value of zero or less is reported as failure.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Dynamic;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Provider;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Comm;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;

namespace Elvevo.Cloud.RestWeb.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class ExamQuestionController : RestApiController
    {
        /// <summary>
        /// Set once by dependency injection through the constructor and shared by every action;
        /// this controller keeps no other state.
        /// </summary>
        private readonly Core.Interface.IMC_Exam_QuestionCore _Exam_QuestionCore = null;
        public ExamQuestionController(Core.Interface.IMC_Exam_QuestionCore __Exam_QuestionCore) : base()
        {
            this._Exam_QuestionCore = __Exam_QuestionCore;
        }

        /// <summary>
        /// 同步实体对象
        /// </summary>
        [HttpPost]
        [Route("SynchrDataByModel")]
        [ManageVerifyAttribute]
        public async Task<Result> SynchrDataByModel(MC_Exam_Question model)
        {
            // Both the exam and the question ID must be set, because the link is meaningless
            // without either side.
            if (model == null || model.ExamId == Guid.Empty || model.QuestionId == Guid.Empty)
                return new Result((int)HttpStatusCode.ParamsError, "", null, "", false);
            // An empty ExamQuestionId marks a new record, and only then is the company taken from
            // the current user, so updates keep the CompanyId they were sent with.
            if (model.ExamQuestionId == Guid.Empty)
            {
                model.ExamQuestionId = Guid.NewGuid();
                model.CompanyId = CurrentUser.CompanyId;
            }
            if ((await this._Exam_QuestionCore.SynchrDataAsync(new List<MC_Exam_Question> { model })) <= 0)
                return new Result((int)HttpStatusCode.SynchrDataFailed, "", null, "", false);
            // On success the flag carries the exam ID as text rather than a model.
            return new Result((int)HttpStatusCode.Succeed, msg: null, model: null, flag: model.ExamId.ToString(), false);
        }
        /// <summary>
        /// 批量同步实体对象列表
        /// </summary>
        /// <param name="list"></param>
        [HttpPost]
        [Route("SynchrDataByList")]
        [ManageVerifyAttribute]
        public async Task<Result> SynchrDataByList([FromBody] List<MC_Exam_Question> list)
        {
            if (list == null || list.Count <= 0)
                return new Result((int)HttpStatusCode.ParamsError, "", null, "", false);
            List<MC_Exam_Question> _list = new List<MC_Exam_Question>();
            foreach (MC_Exam_Question item in list)
            {
                // Invalid entries are skipped silently instead of failing the batch; if every
                // entry is skipped, an empty list still goes to the core.
                if (item == null || item.ExamId == Guid.Empty || item.QuestionId == Guid.Empty)
                    continue;
                if (item.ExamQuestionId == Guid.Empty)
                {
                    item.ExamQuestionId = Guid.NewGuid();
                    item.CompanyId = CurrentUser.CompanyId;
                }
                _list.Add(item);
            }
            // The whole filtered batch goes to the core in one call, so success or failure is
            // reported for the batch as a whole.
            if ((await this._Exam_QuestionCore.SynchrDataAsync(_list)) <= 0)
                return new Result((int)HttpStatusCode.SynchrDataFailed, "", null, "", false);
            return new Result((int)HttpStatusCode.Succeed, msg: "", model: null, flag: "", false);
        }
        /// <summary> 
        /// 根据ID删除数据
        /// </summary>
        /// <param name="strIds"></param>
        [Route("DeleteDataById")]
        [ManageVerifyAttribute]
        public async Task<Result> DeleteDataById(string strIds)
        {
            if (string.IsNullOrEmpty(strIds))
                return new Result((int)HttpStatusCode.ParamsError, "", null, "", false);
            // IDs arrive as one comma-separated string, such as "a,b", and are split before
            // conversion.
            Guid[] gIDS = Utils.ConvertToGuids(strIds.Split(','));
            if (gIDS == null || gIDS.Length == 0)
                return new Result((int)HttpStatusCode.ParamsError, "", null, "", false);
            if ((await this._Exam_QuestionCore.DeleteDataAsync(gIDS)) <= 0)
                return new Result((int)HttpStatusCode.DeleteDataFailed, "", null, "", false);
            return new Result((int)HttpStatusCode.Succeed, msg: "", model: null, flag: "", false);
        }
        /// <summary>
        /// 分页获取数据列表。
        /// </summary>
        [Route("GetDataListByPage")]
        [ManageVerifyAttribute]
        public async Task<Result> GetDataListByPage(string keyWord, Guid examId,int pageIndex, int pageSize)
        {
            // A missing exam ID answers NoData rather than ParamsError.
            if (examId == Guid.Empty)
                return new Result((int)HttpStatusCode.NoData, "", null, "", false);
            Dictionary<string, dynamic> dit = new Dictionary<string, dynamic>();
            // The keyword is filed under the QuestionId field key. The core call below takes
            // pageSize before pageIndex, the reverse of this action's parameter order.
            if (!string.IsNullOrEmpty(keyWord)) dit.Add(MC_Exam_Question.BuilderMC_Exam_Question.QuestionId, keyWord);
            (List<MC_Exam_Question> mList, int count) = await this._Exam_QuestionCore.GetDataListByPageAsync(this.CurrentUser.CompanyId,examId,dit, pageSize, pageIndex);
            if (mList == null || mList.Count <= 0)
                return new Result((int)HttpStatusCode.NoData, "", null, "", false);
            // The total row count travels in the flag as a string, beside the current page of
            // records.
            return new Result((int)HttpStatusCode.Succeed, null, mList, count.ToString(), false);
        }
    }
}
