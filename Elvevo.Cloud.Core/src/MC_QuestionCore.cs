/*
 * Reads and pages the company's question bank, syncs and soft deletes questions, and draws random
 * questions for an exam. The paged list narrows the base query with optional filters on text,
 * category, organization and creator. The draw reads the exam's live strategies in one context and
 * runs one random query per strategy, collecting the tagged results into a single list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 试题库；随机组卷的试题带 ExtenKey1 = 考试Id，ExtenKey4 = 该题分值（策略的 Score）
    /// </summary>
    public class MC_QuestionCore : CoreBase, IMC_QuestionCore
    {
        public Task<int> SynchrDataAsync(List<MC_Question> list) => SynchrAsync(list);

        public Task<int> DeleteDataAsync(Guid[] ids) => SoftDeleteAsync<MC_Question>(ids);

        public async Task<(List<MC_Question>, int)> GetDataListByPageAsync(Guid companyId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Each optional filter below is added only when its parameter is present, and all
                // filters combine with AND. For example, a category list plus a creator list
                // returns only questions that match both.
                var query = context.MC_Question.Where(q => q.CompanyId == companyId && !q.IsDelete);
                var keyWord = ParamString(param, "Context");
                if (keyWord != null) query = query.Where(q => q.Context.Contains(keyWord));
                var categoryIds = ParamIds(param, "CategoryId");
                if (categoryIds != null) query = query.Where(q => categoryIds.Contains(q.CategoryId));
                var organizaIds = ParamIds(param, "OrganizaId");
                if (organizaIds != null) query = query.Where(q => organizaIds.Contains(q.OrganizaId));
                var createUserIds = ParamIds(param, "CreateUserId");
                if (createUserIds != null) query = query.Where(q => createUserIds.Contains(q.CreateUserId));
                return await PageAsync(query.OrderByDescending(q => q.CreateTime), pageSize, pageIndex);
            }
        }

        /// <summary>
        /// 按考试的每条策略（分类、题型、数量）随机抽题，不含试卷的固定试题
        /// </summary>
        public async Task<List<MC_Question>> MakePaperDataBuExamAsync(Guid companyId, Guid examId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var list = new List<MC_Question>();
                // Strategies are read without an OrderBy, so the order of the groups in the
                // returned list follows whatever order the database returns.
                var strategies = await context.MC_Strategy.Where(s => s.CompanyId == companyId && s.ExamId == examId && !s.IsDelete).ToListAsync();
                foreach (var s in strategies)
                {
                    // For each strategy: live questions of the same company, category and type
                    // that are not already fixed on this exam, in database random order, with at
                    // most Count taken. If fewer match, fewer come back and no error is raised. A
                    // Count of zero draws nothing.
                    var drawn = await context.MC_Question.Where(q => q.CompanyId == companyId && !q.IsDelete && q.CategoryId == s.CategoryId && q.Type == s.Type
                            && !context.MC_Exam_Question.Any(x => x.ExamId == examId && !x.IsDelete && x.QuestionId == q.QuestionId))
                        .OrderBy(q => EF.Functions.Random()).Take(s.Count).ToListAsync();
                    // Each drawn question is tagged with the exam id and the strategy's score.
                    // These tags live only on the returned objects, since nothing is saved.
                    drawn.ForEach(q => { q.ExtenKey1 = examId.ToString(); q.ExtenKey4 = s.Score.ToString(); });
                    list.AddRange(drawn);
                }
                return list;
            }
        }

        public async Task<MC_Question> GetDataAsync(Guid questionId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Returns null when the id is unknown or the question is soft deleted.
                return await context.MC_Question.FirstOrDefaultAsync(q => q.QuestionId == questionId && !q.IsDelete);
            }
        }
    }
}
