/*
 * Exposes a mobile REST API that lets the signed-in user submit exam answers, load an exam with
 * its questions, unlock an exam by password and page through their own exams. Each action
 * delegates to an injected core service, scoped by the current user's company and user id. The
 * outcome is mapped to a Result code: 200 for success, 209 for bad input, 211 when nothing was
 * processed, 212 when no data came back, and 201 or 202 for a missing exam or a wrong password.
 * The controller holds only the read-only services passed to its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Provider;
using Newtonsoft.Json;

/// <summary>
/// 文件名：ExamController.cs
/// 功能描述：考试
/// </summary>
namespace Elvevo.Cloud.RestMobile.Controllers
{
    /// <summary>
    /// Authorize lets only authenticated callers reach these actions, which read company, user,
    /// organization and role from CurrentUser.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class ExamController : RestApiController
    {
        readonly IMC_ExamCore _IMC_ExamCore;
        readonly IMC_OrganizaCore _IMC_OrganizaCore;
        readonly IMC_ExamEmpowerCore _IMC_ExamEmpowerCore;
        readonly IMC_Exam_QuestionCore _IMC_Exam_QuestionCore;
        readonly IMC_QuestionCore _IMC_QuestionCore;

        /// <summary>
        /// 构造
        /// </summary>
        public ExamController(IMC_ExamCore __ExamCore, IMC_OrganizaCore __OrganizaCore, IMC_ExamEmpowerCore __ExamEmpowerCore,
            IMC_Exam_QuestionCore __Exam_QuestionCore, IMC_QuestionCore __QuestionCore)
        {
            _IMC_ExamCore = __ExamCore;
            _IMC_OrganizaCore = __OrganizaCore;
            _IMC_ExamEmpowerCore = __ExamEmpowerCore;
            _IMC_Exam_QuestionCore = __Exam_QuestionCore;
            _IMC_QuestionCore = __QuestionCore;
        }

        /// <summary>
        /// 考生提交试卷
        /// </summary>
        /// <returns></returns>
        [Route("SubmitExamByUser")]
        [HttpPost]
        public async Task<Result> SubmitExamByUser(List<MC_Question> list)
        {
            if (list == null || list.Count <= 0)
                return new Result(209, "");
            var firstQuestion = list.FirstOrDefault();
            // Only the first question is checked, for a non-empty QuestionId and ExtenKey2; the
            // rest of the list is passed on as it is.
            if (firstQuestion.QuestionId == Guid.Empty || string.IsNullOrEmpty(firstQuestion.ExtenKey2))
                return new Result(209, "");
            var res = await _IMC_ExamCore.SubmitExamByUserAsync(CurrentUser.CompanyId, CurrentUser.UserId, list);
            // A count of zero or less means the service wrote nothing, which is reported as 211.
            if (res <= 0)
                return new Result(211, "");// 没有处理数据
            return new Result(200, "");
        }

        /// <summary>
        /// 考生获取详情
        /// </summary>
        /// <returns></returns>
        [Route("GetDataByUser")]
        public async Task<Result> GetDataByUser([FromQuery]Guid examId, [FromQuery]int prv)
        {
            if (examId == Guid.Empty)
                return new Result(209, "");
            bool isPreview = false; // 添加预览参数后，考生是无权限看考试
            // Preview is granted only when prv is positive and the role is not General, so a
            // General user always gets the normal view whatever prv says.
            if (prv > 0 && CurrentUser.RoleType != (int)RoleType.General)
                isPreview = true;
            var exam = await _IMC_ExamCore.GetDataByUserAsync(examId, CurrentUser.CompanyId, CurrentUser.UserId, CurrentUser.OrganizaId, isPreview);
            if (exam == null)
                return new Result(212, "");
            List<MC_Question> questions = new List<MC_Question>();
            // PaperType 1 takes the stored exam questions and 2 uses the questions built by
            // MakePaperDataBuExamAsync; 3 merges both, stored ones first. Any other value gathers
            // no questions.
            if (exam.PaperType == 1 || exam.PaperType == 3)
            {
                var tmpli = await _IMC_Exam_QuestionCore.GetDataListByAllAsync(CurrentUser.CompanyId, examId, null);
                if (tmpli != null && tmpli.Count > 0)
                    questions.AddRange(tmpli);
                tmpli = null;
            }
            if (exam.PaperType == 2 || exam.PaperType == 3)
            {
                var tmpli2 = await _IMC_QuestionCore.MakePaperDataBuExamAsync(CurrentUser.CompanyId, examId);
                if (tmpli2 != null && tmpli2.Count > 0)
                    questions.AddRange(tmpli2);
                tmpli2 = null;
            }
            // 再处理
            if (questions.Count <= 0)
                return new Result(200, null, exam);
            foreach (var f in questions)
            {
                // Every question loses its Solution before it is sent. Types up to SelectFor keep
                // their Items, while later types have Items emptied as well.
                if (f.Type <= (int)QuestionType.SelectFor)
                    f.Solution = "";
                else if (f.Type > (int)QuestionType.SelectFor)
                {
                    f.Items = "";
                    f.Solution = "";
                }
                f.Context = Utils.ClearPP(f.Context);
            }
            // The questions go out as a JSON string in a separate Result argument next to the exam
            // object.
            string questionsJson = JsonConvert.SerializeObject(questions);
            return new Result(200, null, exam, questionsJson);
        }

        /// <summary>
        /// 考生获取试卷密码验证权限
        /// </summary>
        /// <returns></returns>
        [Route("VerifiEmpowerByUser")]
        public async Task<Result> VerifiEmpowerByUser([FromQuery]Guid examId, [FromQuery]int password)
        {
            if (examId == Guid.Empty)
                return new Result(209, "");
            var exam = await _IMC_ExamCore.GetDataAsync(CurrentUser.CompanyId, examId);
            if (exam == null)
                return new Result(201, "");
            // Password is bound from the query as an int, so an omitted password arrives as 0.
            if (exam.Password != password)
                return new Result(202, "");
            // On a match, a record tying the current user (ObjectId) to the exam is passed to
            // SynchrDataAsync, and each call builds it with a fresh id.
            int iret = await _IMC_ExamEmpowerCore.SynchrDataAsync(new List<MC_ExamEmpower>()
            {
                new MC_ExamEmpower()
                {
                    ExamEmpowerId = Guid.NewGuid(),
                    CompanyId = CurrentUser.CompanyId,
                    ExamId = examId,
                    ObjectId = CurrentUser.UserId,
                    Type = 1,
                    State = 1,
                    IsDistribution = false,
                    IsDelete = false
                }
            });
            if (iret <= 0)
                return new Result(211, "");// 没有处理数据
            return new Result(200, "");
        }

        /// <summary>
        /// 根据 考生id
        /// </summary>
        /// <returns></returns>
        [Route("GetDataListByUserPage")]
        public async Task<Result> GetDataListByUserPage([FromQuery]string keyWord, [FromQuery]int type, [FromQuery]int state, [FromQuery]int pageIndex, [FromQuery]int pageSize)
        {
            // A filter is added only when it carries a value, so 0 for type or state means no
            // filter; for example, type=0 and state=2 puts only "state" in dict.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord))
                dict.Add("keyWord", keyWord);
            if (type > 0)
                dict.Add("type", type);
            if (state > 0)
                dict.Add("state", state);
            // pageSize is passed before pageIndex, the reverse of this action's parameter order.
            var (list, total) = await _IMC_ExamCore.GetDataListByUserPageAsync(CurrentUser.CompanyId, CurrentUser.UserId,
                CurrentUser.OrganizaId, dict,
                pageSize, pageIndex);
            // An empty page gives 212 rather than an empty list; otherwise the total count comes
            // back as a string.
            if (list == null || list.Count <= 0)
                return new Result(212, "");
            return new Result(200, null, list, total.ToString());
        }
    }
}
