/*
 * Reads an exam's fixed questions in two shapes. One is an admin page of MC_Exam_Question rows
 * with the question's text and type attached. The other is the full ordered list of MC_Question
 * objects used when a paper is sent out. That second shape stamps each question with the exam id,
 * which SubmitExamByUserAsync later reads back from ExtenKey1, and with the question's score in
 * this exam.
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
    /// 试卷的固定试题（按 Sort）。分页列表的 ExtenKey1 = 试题内容，ExtenKey2 = 题型；
    /// GetDataListByAllAsync 的试题带 ExtenKey1 = 考试Id，ExtenKey4 = 该题分值
    /// </summary>
    public class MC_Exam_QuestionCore : CoreBase, IMC_Exam_QuestionCore
    {
        public Task<int> SynchrDataAsync(List<MC_Exam_Question> list) => SynchrAsync(list);

        public Task<int> DeleteDataAsync(Guid[] ids) => SoftDeleteAsync<MC_Exam_Question>(ids);

        public async Task<(List<MC_Exam_Question>, int)> GetDataListByPageAsync(Guid companyId, Guid examId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // This page filters out deleted link rows only, while GetDataListByAllAsync also
                // drops deleted questions. Results are in Sort order, oldest position first.
                var query = from eq in context.MC_Exam_Question
                            join q in context.MC_Question on eq.QuestionId equals q.QuestionId
                            where eq.CompanyId == companyId && eq.ExamId == examId && !eq.IsDelete
                            orderby eq.Sort
                            select new { eq, q.Context, q.Type };
                // 键名为 QuestionId，值为关键字：按试题内容筛选
                var keyWord = ParamString(param, MC_Exam_Question.BuilderMC_Exam_Question.QuestionId);
                if (keyWord != null) query = query.Where(x => x.Context.Contains(keyWord));
                var (list, total) = await PageAsync(query, pageSize, pageIndex);
                // Type is sent out as its numeric string; for example, a Type of 2 gives ExtenKey2
                // "2".
                list.ForEach(x => { x.eq.ExtenKey1 = x.Context; x.eq.ExtenKey2 = x.Type.ToString(); });
                return (list.Select(x => x.eq).ToList(), total);
            }
        }

        public async Task<List<MC_Question>> GetDataListByAllAsync(Guid companyId, Guid examId, Dictionary<string, object> param)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Both the link row and the question must be live. Sort fixes the question order,
                // and submission keeps that order by giving each answer a slightly later
                // CreateTime.
                var list = await (from eq in context.MC_Exam_Question
                                  join q in context.MC_Question on eq.QuestionId equals q.QuestionId
                                  where eq.CompanyId == companyId && eq.ExamId == examId && !eq.IsDelete && !q.IsDelete
                                  orderby eq.Sort
                                  select new { q, eq.Score }).ToListAsync();
                // The exam id is written as a Guid string, which SubmitExamByUserAsync parses back
                // with Guid.TryParse.
                list.ForEach(x => { x.q.ExtenKey1 = examId.ToString(); x.q.ExtenKey4 = x.Score.ToString(); });
                return list.Select(x => x.q).ToList();
            }
        }
    }
}
