/*
 * Builds the answer sheet for one exam record. Each answered question is returned with the
 * learner's answer, result, score, full mark, remark and record ids copied into its ExtenKey
 * fields. The learner call and the management call share ListAsync, which differs only in whether
 * rows are limited to one user.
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
    /// 考卷的答题，按试卷题序。每题：ExtenKey1 = 学员答案，ExtenKey2 = 结果（"1" 对，"2" 错，"0" 待批改），
    /// ExtenKey3 = 得分，ExtenKey4 = 该题分值，ExtenKey5 = 批语，ExtenKey6 = 答题记录Id，ExtenKey7 = 考卷Id，
    /// ExtenKey8 = 学员Id：批改时原样交回 Repository.ExamSubmit（改 ExtenKey2/3/5）
    /// </summary>
    public class MC_QuestionRecordCore : CoreBase, IMC_QuestionRecordCore
    {
        public Task<List<MC_Question>> GetDataListByAllAsync(Guid examRecordId, Guid examId, Guid userId) => ListAsync(examRecordId, examId, userId);

        public Task<List<MC_Question>> GetDataListByAll_ManageAsync(Guid examRecordId, Guid examId) => ListAsync(examRecordId, examId, null);

        /// <summary>
        /// A null userId turns off the user filter, giving the management view every answer row of
        /// the record. Rows are selected by examRecordId alone; examId is used only for the full
        /// mark lookup.
        /// </summary>
        private static async Task<List<MC_Question>> ListAsync(Guid examRecordId, Guid examId, Guid? userId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var list = await (from r in context.MC_QuestionRecord
                                  join q in context.MC_Question on r.QuestionId equals q.QuestionId
                                  where r.ExamRecordId == examRecordId && !r.IsDelete && (userId == null || r.UserId == userId)
                                  orderby r.CreateTime
                                  select new { r, q }).ToListAsync();
                // Rows come back ordered by the time each answer row was created.
                foreach (var x in list)
                {
                    x.q.ExtenKey1 = x.r.Answer;
                    x.q.ExtenKey2 = x.r.Result.ToString();
                    x.q.ExtenKey3 = x.r.Score.ToString();
                    // One awaited FullScoreAsync call per row, in turn on the same context. This
                    // must stay sequential because a DbContext cannot run overlapping operations.
                    x.q.ExtenKey4 = (await MC_ExamCore.FullScoreAsync(context, examId, x.q)).ToString();
                    x.q.ExtenKey5 = x.r.Remark;
                    x.q.ExtenKey6 = x.r.QuestionRecordId.ToString();
                    x.q.ExtenKey7 = examRecordId.ToString();
                    x.q.ExtenKey8 = x.r.UserId.ToString();
                }
                return list.Select(x => x.q).ToList();
            }
        }
    }
}
