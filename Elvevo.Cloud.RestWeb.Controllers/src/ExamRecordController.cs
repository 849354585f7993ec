/*
 * Serves authenticated HTTP endpoints over exam papers. Candidates fetch their own paper with its
 * questions and list their papers, while endpoints marked ManageVerify let managers list an exam's
 * papers, load a paper for marking and submit marked questions. Each fetch loads the paper record
 * first, then uses its ExamId to load questions, rewrites question fields, and returns the
 * questions as a JSON string inside Result. Codes: 209 for a missing id or empty submission, 212
 * when a lookup or listing yields nothing or examId is empty when listing, 211 when marking saves
 * nothing, 200 on success.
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

namespace Elvevo.Cloud.RestWeb.Controllers
{
    /// <summary>
    /// 考卷管理
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    [ApiController]
    public class ExamRecordController : RestApiController
    {
        /// <summary>
        /// Paper-record core, used by every endpoint here.
        /// </summary>
        private readonly IMC_ExamRecordCore _examRecordCore;

        /// <summary>
        /// Question core, used only by the two endpoints that return a paper with its questions.
        /// </summary>
        private readonly IMC_QuestionRecordCore _questionRecordCore;

        /// <summary>
        /// 考卷管理
        /// </summary>
        /// <param name="__ExamRecordCore"></param>
        /// <param name="__QuestionRecordCore"></param>
        public ExamRecordController(IMC_ExamRecordCore __ExamRecordCore, IMC_QuestionRecordCore __QuestionRecordCore)
        {
            _examRecordCore = __ExamRecordCore;
            _questionRecordCore = __QuestionRecordCore;
        }

        #region 获取自己考卷实体及题目

        /// <summary>
        /// 获取自己考卷实体及题目
        /// <param name="examRecordId">考卷实例ID</param>
        /// </summary>
        [Route("GetDataByUser")]
        public async Task<Result> GetDataByUser(Guid examRecordId)
        {
            // Assigned only after both guards pass, so later code can rely on a non-null record.
            MC_ExamRecord examRecord;
            {
                if (examRecordId == Guid.Empty)
                {
                    return new Result(209, "", null);
                }

                // The lookup takes the caller's user id along with the paper id; a null result
                // becomes 212.
                var mC_ExamRecord = await _examRecordCore.GetDataByUserAsync(examRecordId, CurrentUser.UserId);
                if (mC_ExamRecord == null)
                {
                    return new Result(212, "", null);
                }

                examRecord = mC_ExamRecord;
            }

            // Needs the record's ExamId, so it must run after the record has been loaded.
            var questions = await _questionRecordCore.GetDataListByAllAsync(examRecordId, examRecord.ExamId, CurrentUser.UserId);
            Result result;
            if (questions != null)
            {
                if (questions.Count > 0)
                {
                    // Only a paper whose ExtenKey3 reads "sj" (any case) keeps its solutions for
                    // the candidate. Every other paper has answers blanked below before
                    // serialization. A null ExtenKey3 counts as a non-"sj" paper.
                    var showSolutions = string.Equals(examRecord.ExtenKey3, "sj", StringComparison.OrdinalIgnoreCase);
                    foreach (var mC_Question in questions)
                    {
                        if (!showSolutions)
                        {
                            // Choice-type questions (Type up to SelectFor) keep Items, their
                            // options, and lose only Solution. Higher types lose Items too,
                            // because for fill-in questions Items holds the answer text.
                            if (mC_Question.Type <= (int)QuestionType.SelectFor)
                            {
                                mC_Question.Solution = "";
                            }
                            else if (mC_Question.Type > (int)QuestionType.SelectFor)
                            {
                                mC_Question.Items = "";
                                mC_Question.Solution = "";
                            }
                        }
                        else
                        {
                            if (mC_Question.Type > (int)QuestionType.SelectFor && mC_Question.Type != (int)QuestionType.UsedEssays)
                            {
                                // On "sj" papers, fill-in questions (type 4) get their Solution
                                // filled from the cleaned Items. So for them Items is the field
                                // that holds the answer text; essays keep their own Solution.
                                mC_Question.Solution = Utils.ClearPP(mC_Question.Items);
                            }
                        }

                        // Context is cleaned for every question, whatever the paper's ExtenKey3.
                        mC_Question.Context = Utils.ClearPP(mC_Question.Context);
                    }

                    // Serialized after the in-place edits, so blanked fields go out as empty
                    // strings. The record travels as data and the questions as the extra string.
                    var questionsJson = JsonConvert.SerializeObject(questions);
                    return new Result(200, null, examRecord, questionsJson);
                }
            }

            // A found paper with a null or empty question list still answers 212.
            result = new Result(212, "", null);
            return result;
        }

        #endregion

        #region 获取考卷实体列表[简洁版]

        /// <summary>
        /// 获取考卷实体列表[简洁版]
        /// <param name="keyWord">关键字</param>
        /// <param name="type">类型</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// </summary>
        [Route("GetDataListByUserPage")]
        public async Task<Result> GetDataListByUserPage(string keyWord, int type, int pageIndex, int pageSize)
        {
            // Filters are added only when set. For example, keyWord "math" with type 0 gives a
            // dictionary holding only KeyWord.
            var dictionary = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord)) dictionary.Add("KeyWord", keyWord);
            if (type > 0) dictionary.Add("Type", type);
            // Page size is passed before page index. Item1 is the page's list and Item2 a value
            // sent back as text.
            var valueTuple = await _examRecordCore.GetDataListByUserPageAsync(CurrentUser.UserId, dictionary, pageSize, pageIndex);
            if (valueTuple.Item1 == null || !(valueTuple.Item1.Count > 0))
            {
                return new Result(212, "", null);
            }

            return new Result(200, null, valueTuple.Item1, valueTuple.Item2.ToString());

        }

        #endregion

        #region 提交改卷并计算成绩

        /// <summary>
        /// 提交改卷并计算成绩
        /// <param name="list">提交的题目列表</param>
        /// </summary>
        [HttpPost]
        [ManageVerify]
        [Route("SubmitMarkExamRecordByUser")]
        public async Task<Result> SubmitMarkExamRecordByUser(List<MC_Question> list)
        {
            // A null or empty submission gets 209 before anything else is read.
            if (list == null || !(list.Count > 0))
            {
                return new Result(209, "", null);
            }

            // Only the first question is checked here. Its ExtenKey7 and ExtenKey8 must both parse
            // as non-empty Guids, and the other entries are passed on unchecked.
            var mC_Question = list.FirstOrDefault();
            if (!Guid.TryParse(mC_Question.ExtenKey7, out var key7) || key7 == Guid.Empty ||
                !Guid.TryParse(mC_Question.ExtenKey8, out var key8) || key8 == Guid.Empty)
            {
                return new Result(209, "", null);
            }

            // The core receives the caller's company id and the whole list, and returns a number;
            // zero or less becomes 211.
            var num = await _examRecordCore.SubmitMarkExamRecordByUserAsync(CurrentUser.CompanyId, list);
            if (!(num > 0))
            {
                return new Result(211, "", null);
            }

            return new Result(200, "", null);

        }

        #endregion

        #region 用户端获取考卷实体及题目Mark

        /// <summary>
        /// 用户端获取考卷实体及题目Mark
        /// <param name="examRecordId">考卷实例ID</param>
        /// </summary>
        [Route("GetDataByMark")]
        [ManageVerify]
        public async Task<Result> GetDataByMark(Guid examRecordId)
        {
            MC_ExamRecord examRecord;
            {
                if (examRecordId == Guid.Empty)
                {
                    return new Result(209, "", null);
                }

                // Unlike GetDataByUser, no user id is passed. Access here rests on the
                // ManageVerify attribute.
                var mC_ExamRecord = await _examRecordCore.GetDataByMarkAsync(examRecordId);
                if (mC_ExamRecord == null)
                {
                    return new Result(212, "", null);
                }

                examRecord = mC_ExamRecord;
            }

            // The manage variant loads questions by paper and exam only, without the caller's user
            // id.
            var questions = await _questionRecordCore.GetDataListByAll_ManageAsync(examRecordId, examRecord.ExamId);
            Result result;
            if (questions != null)
            {
                if (questions.Count > 0)
                {
                    foreach (var mC_Question in questions)
                    {
                        // Markers always see answers: fill-in questions get Solution from the
                        // cleaned Items whatever ExtenKey3 holds, and nothing is blanked.
                        if (mC_Question.Type > (int)QuestionType.SelectFor && mC_Question.Type != (int)QuestionType.UsedEssays)
                        {
                            mC_Question.Solution = Utils.ClearPP(mC_Question.Items);
                        }

                        mC_Question.Context = Utils.ClearPP(mC_Question.Context);
                    }

                    // Same response shape as GetDataByUser, with the record as data and the
                    // questions as a JSON string.
                    var questionsJson = JsonConvert.SerializeObject(questions);
                    return new Result(200, null, examRecord, questionsJson);
                }
            }

            result = new Result(212, "", null);
            return result;
        }

        #endregion

        #region 获取考卷实体列表[简洁版]

        /// <summary>
        /// 获取考卷实体列表[简洁版]
        /// <param name="keyWord">关键字</param>
        /// <param name="examId">考试卷ID</param>
        /// <param name="state">状态</param>
        /// <param name="organizaId">参与机构ID</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// </summary>
        [Route("GetDataListByPage")]
        [ManageVerify]
        public async Task<Result> GetDataListByPage(string keyWord, Guid examId, int state, Guid organizaId,
            int pageIndex, int pageSize)
        {
            // An empty examId answers 212 here rather than the 209 the fetch endpoints use.
            if (examId == Guid.Empty)
            {
                return new Result(212, "", null);
            }

            // This listing uses the key KeyWords, and adds OrganizationId and State only when
            // organizaId is non-empty and state is positive.
            var dictionary = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(keyWord)) dictionary.Add("KeyWords", keyWord);
            if (organizaId != Guid.Empty) dictionary.Add("OrganizationId", organizaId);
            if (state > 0) dictionary.Add("State", state);
            // Scoped by the caller's company id and the exam, with page size again ahead of page
            // index.
            var valueTuple = await _examRecordCore.GetDataListByPageAsync(CurrentUser.CompanyId, examId, dictionary, pageSize,
                pageIndex);
            if (valueTuple.Item1 == null || !(valueTuple.Item1.Count > 0))
            {
                return new Result(212, "", null);
            }

            // Item2 is sent as text beside the page's list.
            return new Result(200, null, valueTuple.Item1, valueTuple.Item2.ToString());

        }

        #endregion
    }
}
