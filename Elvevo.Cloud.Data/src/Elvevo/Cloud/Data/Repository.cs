/*
 * Implements the repository writes and exam grading against the Entity Framework context. Every
 * method opens its own short-lived context and disposes it before returning, so no tracking state
 * is shared between calls and Dispose has nothing to release. ExamSubmit grades the submitted
 * items into an exam record, updates the user's empowerment state and, on a pass, adds the exam's
 * credit to the user.
 */
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Data.Interface;
using Elvevo.Cloud.Entity.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Elvevo.Cloud.Data
{
    public partial class Repository<T> : IDisposable, IRepository<T> where T : class
    {
        public async Task<int> InsertAsync(params T[] entities)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                context.Set<T>().AddRange(entities);
                return await context.SaveChangesAsync();
            }
        }

        public async Task<int> DeleteAsync(T entity)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // A detached entity is attached here and marked deleted, so only its key is needed
                // to build the DELETE.
                context.Set<T>().Remove(entity);
                return await context.SaveChangesAsync();
            }
        }

        public async Task<int> DeleteAsync(Expression<Func<T, bool>> expression)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // ExecuteDeleteAsync sends one DELETE for all matching rows without loading them
                // and returns how many were removed.
                return await context.Set<T>().Where(expression).ExecuteDeleteAsync();
            }
        }

        public async Task<int> UpdateAsync(T entity)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Update marks every property modified, so all columns are written from the passed
                // object, not only the changed ones.
                context.Set<T>().Update(entity);
                return await context.SaveChangesAsync();
            }
        }

        public Task<int> InsertBulkAsync(params T[] entities)
        {
            return InsertAsync(entities);
        }

        public void Dispose()
        {
        }

        public async Task<int> ExamSubmit(List<MC_Question> list)
        {
            try
            {
                using (var context = new Elvevo_Cloud_BaseContext())
                {
                    var first = list.FirstOrDefault();
                    // The exam record id and user id are read from the first item's ExtenKey7 and
                    // ExtenKey8 and used for the whole list.
                    var examRecordId = Guid.Parse(first.ExtenKey7);
                    var userId = Guid.Parse(first.ExtenKey8);
                    var examRecord = await context.Set<MC_ExamRecord>().Where(i => i.ExamRecordId == examRecordId && i.UserId == userId)
                        .FirstOrDefaultAsync();
                    if (examRecord == null) return 0;

                    // Totals restart at zero and are rebuilt only from the submitted items that
                    // match a question record.
                    examRecord.Score = 0;
                    examRecord.PassCount = 0;
                    examRecord.ErrorCount = 0;

                    var exam = await context.Set<MC_Exam>().Where(i => i.ExamId == examRecord.ExamId)
                        .FirstOrDefaultAsync();
                    if (exam == null) return 0;

                    foreach (var item in list)
                    {
                        // Matching on the exam record as well as ExtenKey6 keeps an item from
                        // grading a question record that belongs to another attempt.
                        var questionRecord = await context.Set<MC_QuestionRecord>()
                            .Where(i => i.QuestionRecordId == Guid.Parse(item.ExtenKey6) && i.ExamRecordId == examRecord.ExamRecordId)
                            .FirstOrDefaultAsync();

                        //没有做
                        if (questionRecord == null) continue;

                        //通过
                        if (item.ExtenKey2.Equals("1"))
                        {
                            // ExtenKey2 equal to "1" sets Result 1 and counts a pass. Any other
                            // value sets Result 2 and counts an error.
                            questionRecord.Result = 1;
                            examRecord.PassCount += 1;
                        }
                        else
                        {
                            questionRecord.Result = 2;
                            examRecord.ErrorCount += 1;
                        }
                        questionRecord.Score = Utils.StrToInt(item.ExtenKey3, 0);
                        questionRecord.Remark = Utils.CutString(item.ExtenKey5, 0, 198);
                        // The record score is the sum of the graded scores. For example, items
                        // scoring 5, 10 and 0 give 15, which is then compared with
                        // exam.FractionPass.
                        examRecord.Score += questionRecord.Score;
                        questionRecord.UpdateTime = DateTime.Now;
                        context.Set<MC_QuestionRecord>().Attach(questionRecord);
                        context.Entry(questionRecord).State = EntityState.Modified;
                    }
                    //是否及格
                    if (examRecord.Score >= exam.FractionPass) examRecord.IsPass = true;
                    else examRecord.IsPass = false;

                    examRecord.State = 2;
                    examRecord.UpdateTime = DateTime.Now;
                    context.Set<MC_ExamRecord>().Attach(examRecord);
                    context.Entry(examRecord).State = EntityState.Modified;

                    var empower = await context.Set<MC_ExamEmpower>().Where(i => i.ExamId == examRecord.ExamId
                        && i.ObjectId == userId && i.Type == 1)
                        .FirstOrDefaultAsync();
                    if (empower == null) return 0;
                    // The state defaults to 3. A make-up exam moves a failed attempt to 2.
                    // JoinCount of zero or less gives 1. JoinCount above 1 gives 1 while the user
                    // has fewer records than JoinCount, for example 2 records against 3. JoinCount
                    // of exactly 1 leaves 3.
                    empower.State = 3;
                    empower.UpdateTime = DateTime.Now;

                    if (exam.IsMakeUp)
                    {
                        if (!examRecord.IsPass) empower.State = 2;
                    }
                    else if (exam.JoinCount <= 0)
                    {
                        empower.State = 1;
                    }
                    else if (exam.JoinCount > 1)
                    {
                        // The count includes the record being submitted, because it was already
                        // loaded from the table.
                        var countExam = await context.Set<MC_ExamRecord>()
                               .Where(i => i.ExamId == examRecord.ExamId && i.UserId == userId)
                               .CountAsync();
                        if (countExam < exam.JoinCount) empower.State = 1;
                    }

                    if (examRecord.IsPass)
                    {
                        //回执积分
                        if (exam.Credit > 0)
                        {
                            // Credit is added through a second context and saved right away,
                            // before the main save below.
                            using (var _dbContext = new Elvevo_Cloud_BaseContext())
                            {
                                var user = await _dbContext.Set<MC_User>().Where(i => i.UserId == userId)
                                        .FirstOrDefaultAsync();
                                if (user != null)
                                {
                                    user.Credit = user.Credit + exam.Credit;

                                    _dbContext.Set<MC_User>().Attach(user);
                                    _dbContext.Entry(user).State = EntityState.Modified;
                                    await _dbContext.SaveChangesAsync();
                                }
                                user = null;
                            }
                        }
                    }

                    context.Set<MC_ExamEmpower>().Attach(empower);
                    context.Entry(empower).State = EntityState.Modified;
                    // Saves the question records, the exam record and the empowerment in one call;
                    // the returned count covers all of them.
                    return await context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                var e = "============>> Exception Message：" + ex.Message + @"
                                Exception Source：" + ex.Source + @"
                                Exception TargetSite：" + ex.TargetSite + @"
                                Exception InnerException：" + ex.InnerException;
                Log.WriteLog("X-SQJPMIBFPA", e);
                // Any exception is logged with its message, source, target site and inner
                // exception, and reported as -22 instead of being thrown.
                return -22;
            }
        }
    }
}
