/*
 * Handles exams for both admins and learners. Admin lists share ManageQuery's filters, and one of
 * them adds per-exam counts of papers and passes. Learner lists and single fetches go through
 * GrantedQuery, which decides whether a learner may see an exam and which grant State applies.
 * SubmitExamByUserAsync checks the grant again, grades objective answers through FullScoreAsync,
 * and writes the paper and its question records. It also updates or creates the learner's own
 * grant and adds credit on a pass, all in one SaveChangesAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 考试。学员可考：有本人授权（Type 1）时以其 State 为准（1 可考、2 可补考），否则有其组织的授权（Type 2）即可。
    /// 学员列表的 ExtenKey1 = 学员的授权状态；统计列表的 ExtenKey1 = 考卷数，ExtenKey2 = 及格考卷数。
    /// 交卷：每题 ExtenKey1 = 考试Id（试卷发出时已带上），ExtenKey2 = 答案，没有答案的题不记录；
    /// 客观题（Type 不大于 SelectFor）即时与 Solution 比较判分，分值取固定试题或策略的 Score；
    /// 考卷 State 1 待批改，2 已完成（与 Repository.ExamSubmit 相同）
    /// </summary>
    public class MC_ExamCore : CoreBase, IMC_ExamCore
    {
        /// <summary>
        /// Pairs an exam with the learner's effective grant State, so that State can be filtered on
        /// and handed back without a second query.
        /// </summary>
        private class Granted
        {
            public MC_Exam Exam { get; set; }
            public int State { get; set; }
        }

        public Task<int> SynchrDataAsync(List<MC_Exam> list) => SynchrAsync(list);

        public Task<int> DeleteDataAsync(Guid[] ids) => SoftDeleteAsync<MC_Exam>(ids);

        /// <summary>
        /// A type of 0 or less means all types. Each parameter filter is applied only when its key
        /// yields a value, so an empty param returns every live exam of the company, newest first.
        /// </summary>
        private static IQueryable<MC_Exam> ManageQuery(Elvevo_Cloud_BaseContext context, Guid companyId, int type, Dictionary<string, object> param)
        {
            var query = context.MC_Exam.Where(e => e.CompanyId == companyId && !e.IsDelete);
            if (type > 0) query = query.Where(e => e.Type == type);
            var keyWord = ParamString(param, "KeyWord");
            if (keyWord != null) query = query.Where(e => e.Name.Contains(keyWord));
            // Id filters may hold several values and match any one of them. All the filters
            // combine with AND.
            var categoryIds = ParamIds(param, "CategoryId");
            if (categoryIds != null) query = query.Where(e => categoryIds.Contains(e.CategoryId));
            var organizaIds = ParamIds(param, "OrganizaIdList");
            if (organizaIds != null) query = query.Where(e => organizaIds.Contains(e.OrganizaId));
            var createUserIds = ParamIds(param, "CreateUserId");
            if (createUserIds != null) query = query.Where(e => createUserIds.Contains(e.CreateUserId));
            return query.OrderByDescending(e => e.CreateTime);
        }

        public async Task<(List<MC_Exam>, int)> GetDataListByPageAsync(Guid companyId, int type, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                return await PageAsync(ManageQuery(context, companyId, type, param), pageSize, pageIndex);
            }
        }

        /// <summary>
        /// Uses the same filters as the plain list. Each exam's counts are correlated subqueries,
        /// so the page is still a single query. Soft-deleted papers are left out of both counts.
        /// </summary>
        public async Task<(List<MC_Exam>, int)> GetDataTotalByPageAsync(Guid companyId, int type, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = ManageQuery(context, companyId, type, param).Select(e => new
                {
                    e,
                    Count = context.MC_ExamRecord.Count(r => r.ExamId == e.ExamId && !r.IsDelete),
                    Pass = context.MC_ExamRecord.Count(r => r.ExamId == e.ExamId && !r.IsDelete && r.IsPass)
                });
                var (list, total) = await PageAsync(query, pageSize, pageIndex);
                // The counts are set after paging on the loaded objects, and nothing is saved.
                list.ForEach(x => { x.e.ExtenKey1 = x.Count.ToString(); x.e.ExtenKey2 = x.Pass.ToString(); });
                return (list.Select(x => x.e).ToList(), total);
            }
        }

        /// <summary>
        /// 授予学员或其组织的考试，及学员的授权状态（只有组织授权时为 1）
        /// </summary>
        private static IQueryable<Granted> GrantedQuery(Elvevo_Cloud_BaseContext context, Guid companyId, Guid userId, Guid organizaId)
        {
            // Min over the learner's own grants picks the lowest State when there are several. For
            // example, States 2 and 3 give 2, so an open duplicate keeps the exam available. A
            // null own means there is no personal grant; the exam then appears only if the
            // learner's organization holds a live grant, and its State defaults to 1. A personal
            // grant always takes the place of the organization's, even when it is at State 3.
            return from e in context.MC_Exam
                   where e.CompanyId == companyId && !e.IsDelete
                   let own = context.MC_ExamEmpower.Where(g => g.ExamId == e.ExamId && !g.IsDelete && g.Type == 1 && g.ObjectId == userId).Min(g => (int?)g.State)
                   where own != null || context.MC_ExamEmpower.Any(g => g.ExamId == e.ExamId && !g.IsDelete && g.Type == 2 && g.ObjectId == organizaId)
                   select new Granted { Exam = e, State = own ?? 1 };
        }

        /// <summary>
        /// ParamString is given both spellings of each key. A Type or State value that StrToInt
        /// turns into 0 or less applies no filter. State 3 lists exams the learner has used up.
        /// </summary>
        public async Task<(List<MC_Exam>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, Guid organizaId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = GrantedQuery(context, companyId, userId, organizaId);
                var keyWord = ParamString(param, "KeyWord", "keyWord");
                if (keyWord != null) query = query.Where(x => x.Exam.Name.Contains(keyWord));
                int type = Comm.Utils.StrToInt(ParamString(param, "Type", "type"), 0);
                if (type > 0) query = query.Where(x => x.Exam.Type == type);
                int state = Comm.Utils.StrToInt(ParamString(param, "State", "state"), 0);
                if (state > 0) query = query.Where(x => x.State == state);
                var (list, total) = await PageAsync(query.OrderByDescending(x => x.Exam.CreateTime), pageSize, pageIndex);
                list.ForEach(x => x.Exam.ExtenKey1 = x.State.ToString());
                return (list.Select(x => x.Exam).ToList(), total);
            }
        }

        /// <summary>
        /// Preview skips the grant check and returns any live exam of the company. Otherwise the
        /// exam comes back only while the learner's State is 1 or 2; a used-up grant gives null,
        /// just as a missing one does.
        /// </summary>
        public async Task<MC_Exam> GetDataByUserAsync(Guid examId, Guid companyId, Guid userId, Guid organizaId, bool isPreview)
        {
            if (isPreview)
                return await GetDataAsync(companyId, examId);
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var granted = await GrantedQuery(context, companyId, userId, organizaId).FirstOrDefaultAsync(x => x.Exam.ExamId == examId);
                return granted != null && granted.State < 3 ? granted.Exam : null;
            }
        }

        public async Task<MC_Exam> GetDataAsync(Guid companyId, Guid examId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                return await context.MC_Exam.FirstOrDefaultAsync(e => e.ExamId == examId && e.CompanyId == companyId && !e.IsDelete);
            }
        }

        /// <summary>
        /// This overload matches by exam id alone, across all companies.
        /// </summary>
        public async Task<MC_Exam> GetDataAsync(Guid examId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                return await context.MC_Exam.FirstOrDefaultAsync(e => e.ExamId == examId && !e.IsDelete);
            }
        }

        /// <summary>
        /// 试题在该考试中的分值：固定试题的 Score，否则与其分类、题型相同的策略的 Score
        /// </summary>
        internal static async Task<int> FullScoreAsync(Elvevo_Cloud_BaseContext context, Guid examId, MC_Question q)
        {
            // A fixed question's own row is used even when its Score is 0, because only a missing
            // row gives null. Otherwise the first matching strategy's Score is used, or 0 when no
            // strategy matches either.
            var score = await context.MC_Exam_Question.Where(x => x.ExamId == examId && x.QuestionId == q.QuestionId && !x.IsDelete).Select(x => (int?)x.Score).FirstOrDefaultAsync();
            return score ?? await context.MC_Strategy.Where(s => s.ExamId == examId && s.CategoryId == q.CategoryId && s.Type == q.Type && !s.IsDelete).Select(s => s.Score).FirstOrDefaultAsync();
        }

        public async Task<int> SubmitExamByUserAsync(Guid companyId, Guid userId, List<MC_Question> list)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // The exam id is read from the first item's ExtenKey1, so list must hold at least
                // one item. If parsing fails, examId keeps its default value.
                Guid.TryParse(list[0].ExtenKey1, out Guid examId);
                var user = await context.MC_User.FirstOrDefaultAsync(u => u.UserId == userId);
                // The organization comes from the stored user rather than from a parameter. A
                // missing user, no grant, or a grant past State 2 all end in a return of 0 with
                // nothing written.
                var granted = user == null ? null : await GrantedQuery(context, companyId, userId, user.OrganizaId).FirstOrDefaultAsync(x => x.Exam.ExamId == examId);
                if (granted == null || granted.State > 2) return 0;
                var exam = granted.Exam;
                var now = DateTime.Now;
                var record = new MC_ExamRecord { ExamRecordId = Guid.NewGuid(), CompanyId = companyId, ExamId = examId, UserId = userId, CreateTime = now, UpdateTime = now };
                // Unanswered items are dropped before the lookup. They get no question record and
                // count toward neither AnswerCount nor the score.
                var answered = list.Where(a => !string.IsNullOrEmpty(a.ExtenKey2)).ToList();
                var ids = answered.Select(a => a.QuestionId).ToList();
                // Questions are loaded in one query into a dictionary keyed by id. Submitted ids
                // with no matching question are skipped in the loop.
                var questions = await context.MC_Question.Where(q => ids.Contains(q.QuestionId)).ToDictionaryAsync(q => q.QuestionId);
                int toMark = 0;
                for (int i = 0; i < answered.Count; i++)
                {
                    if (!questions.TryGetValue(answered[i].QuestionId, out var q)) continue;
                    // 创建时间逐题递增，记录保持试卷的题序
                    var questionRecord = new MC_QuestionRecord { QuestionRecordId = Guid.NewGuid(), ExamRecordId = record.ExamRecordId, QuestionId = q.QuestionId, UserId = userId, Answer = answered[i].ExtenKey2, Remark = "", CreateTime = now.AddMilliseconds(i), UpdateTime = now };
                    // Objective types (up to SelectFor) are graded right away. Both sides are
                    // trimmed and case is ignored, so " abc " equals "ABC", and a null Solution
                    // compares as an empty string.
                    if (q.Type <= (int)QuestionType.SelectFor)
                    {
                        bool right = string.Equals(questionRecord.Answer.Trim(), (q.Solution ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
                        questionRecord.Result = right ? 1 : 2;
                        // A correct answer earns the full score. For example, a strategy Score of
                        // 5 gives this record 5 and raises record.Score by 5, while a wrong answer
                        // adds 0 and one error.
                        questionRecord.Score = right ? await FullScoreAsync(context, examId, q) : 0;
                        record.PassCount += right ? 1 : 0;
                        record.ErrorCount += right ? 0 : 1;
                        record.Score += questionRecord.Score;
                    }
                    else
                        toMark++;
                    // AnswerCount also counts subjective answers, so it can be larger than
                    // PassCount plus ErrorCount.
                    record.AnswerCount++;
                    context.MC_QuestionRecord.Add(questionRecord);
                }
                // Any subjective answer leaves the paper at State 1, waiting to be marked, and
                // keeps IsPass false for now. Only a fully objective paper can pass at submission,
                // when its Score reaches FractionPass; for example, 60 against 60 passes.
                record.State = toMark > 0 ? 1 : 2;
                record.IsPass = toMark == 0 && record.Score >= exam.FractionPass;

                // 授权状态按 Repository.ExamSubmit 批改后的规则；只有组织授权时为学员建一条本人授权，供批改时更新
                var empower = await context.MC_ExamEmpower.FirstOrDefaultAsync(e => e.ExamId == examId && e.ObjectId == userId && e.Type == 1);
                if (empower == null)
                    context.MC_ExamEmpower.Add(empower = new MC_ExamEmpower { ExamEmpowerId = Guid.NewGuid(), CompanyId = companyId, ExamId = examId, ObjectId = userId, Type = 1, CreateTime = now });
                // The default is State 3, and the branches below reopen it. With IsMakeUp, any
                // paper not passed now (including one still waiting to be marked) gives 2, and a
                // pass stays at 3. Without IsMakeUp, a JoinCount of 0 or less gives 1. Otherwise
                // the exam reopens while earlier papers plus this one stay below JoinCount: with
                // JoinCount 3 and one earlier paper, 1 + 1 = 2 < 3, so State is 1; with two
                // earlier papers it stays 3. JoinCount 1 always ends at 3.
                empower.State = 3;
                empower.UpdateTime = now;
                if (exam.IsMakeUp)
                {
                    if (!record.IsPass) empower.State = 2;
                }
                else if (exam.JoinCount <= 0)
                    empower.State = 1;
                else if (exam.JoinCount > 1 && await context.MC_ExamRecord.CountAsync(r => r.ExamId == examId && r.UserId == userId) + 1 < exam.JoinCount)
                    empower.State = 1;
                // user is not null here, since a missing user already returned 0. The credit goes
                // on the tracked user and is saved with everything else.
                if (record.IsPass)
                    user.Credit += exam.Credit;
                context.MC_ExamRecord.Add(record);
                // One save writes the paper, the question records, the grant and the credit
                // together. The return value is the number of affected rows, not a score.
                return await context.SaveChangesAsync();
            }
        }
    }
}
