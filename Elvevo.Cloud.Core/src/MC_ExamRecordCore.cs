/*
 * Reads exam papers for learners and markers, and hands marking to the repository. Every single or
 * paged read goes through Query, which joins each paper to its exam and learner. Fill then copies
 * exam and learner details into the paper's ExtenKey fields after loading. The per-learner totals
 * read the record table alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 考卷（State 1 待批改，2 已完成）。读出的考卷：ExtenKey1 = 考试名称，ExtenKey2 = 学员姓名，
    /// ExtenKey3 = "sj"（考试 IsSelet：允许学员查看答案）或 ""，ExtenKey4 = 考试学分。
    /// 学员汇总：ExtenKey1 = 考卷数，ExtenKey2 = 及格考卷数
    /// </summary>
    public class MC_ExamRecordCore : CoreBase, IMC_ExamRecordCore
    {
        /// <summary>
        /// Holds the joined entities, so filters can reach exam and user columns before paging and
        /// Fill can read them afterwards.
        /// </summary>
        private class Row
        {
            public MC_ExamRecord Record { get; set; }
            public MC_Exam Exam { get; set; }
            public MC_User User { get; set; }
        }

        /// <summary>
        /// These are inner joins, so a paper whose exam or user row is missing is never returned.
        /// Only the paper's own IsDelete is checked, so papers of a soft-deleted exam or user still
        /// appear.
        /// </summary>
        private static IQueryable<Row> Query(Elvevo_Cloud_BaseContext context)
        {
            return from r in context.MC_ExamRecord
                   join e in context.MC_Exam on r.ExamId equals e.ExamId
                   join u in context.MC_User on r.UserId equals u.UserId
                   where !r.IsDelete
                   orderby r.CreateTime descending
                   select new Row { Record = r, Exam = e, User = u };
        }

        /// <summary>
        /// Accepts null so it can wrap FirstOrDefaultAsync directly. It changes and returns the
        /// same record object.
        /// </summary>
        private static MC_ExamRecord Fill(Row row)
        {
            if (row == null) return null;
            row.Record.ExtenKey1 = row.Exam.Name;
            row.Record.ExtenKey2 = row.User.FullName;
            row.Record.ExtenKey3 = row.Exam.IsSelet ? "sj" : "";
            row.Record.ExtenKey4 = row.Exam.Credit.ToString();
            return row.Record;
        }

        /// <summary>
        /// These count papers, not distinct exams, so three attempts at one exam count as 3. The
        /// returned object has no CompanyId or UserId set.
        /// </summary>
        public async Task<MC_ExamRecord> GetExamRecordTotalByUserAsync(Guid companyId, Guid userId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var records = context.MC_ExamRecord.Where(r => r.CompanyId == companyId && r.UserId == userId && !r.IsDelete);
                return new MC_ExamRecord { ExtenKey1 = (await records.CountAsync()).ToString(), ExtenKey2 = (await records.CountAsync(r => r.IsPass)).ToString() };
            }
        }

        /// <summary>
        /// Matching on both ids means a learner gets null for someone else's paper instead of its
        /// contents.
        /// </summary>
        public async Task<MC_ExamRecord> GetDataByUserAsync(Guid examRecordId, Guid userId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                return Fill(await Query(context).FirstOrDefaultAsync(x => x.Record.ExamRecordId == examRecordId && x.Record.UserId == userId));
            }
        }

        /// <summary>
        /// Finds a paper by its id alone, with no user or company condition.
        /// </summary>
        public async Task<MC_ExamRecord> GetDataByMarkAsync(Guid examRecordId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                return Fill(await Query(context).FirstOrDefaultAsync(x => x.Record.ExamRecordId == examRecordId));
            }
        }

        /// <summary>
        /// There is no company filter: this is the learner's own papers across all exams, narrowed
        /// by exam name and exam Type.
        /// </summary>
        public async Task<(List<MC_ExamRecord>, int)> GetDataListByUserPageAsync(Guid userId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = Query(context).Where(x => x.Record.UserId == userId);
                var keyWord = ParamString(param, "KeyWord");
                if (keyWord != null) query = query.Where(x => x.Exam.Name.Contains(keyWord));
                int type = Comm.Utils.StrToInt(ParamString(param, "Type"), 0);
                if (type > 0) query = query.Where(x => x.Exam.Type == type);
                var (list, total) = await PageAsync(query, pageSize, pageIndex);
                return (list.Select(Fill).ToList(), total);
            }
        }

        public async Task<(List<MC_ExamRecord>, int)> GetDataListByPageAsync(Guid companyId, Guid examId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = Query(context).Where(x => x.Record.CompanyId == companyId && x.Record.ExamId == examId);
                // The key here is the plural "KeyWords", and it matches either the learner's name
                // or email. The State filter can pick out papers still waiting to be marked.
                var keyWord = ParamString(param, "KeyWords");
                if (keyWord != null) query = query.Where(x => x.User.FullName.Contains(keyWord) || x.User.Email.Contains(keyWord));
                var organizaIds = ParamIds(param, "OrganizationId");
                if (organizaIds != null) query = query.Where(x => organizaIds.Contains(x.User.OrganizaId));
                int state = Comm.Utils.StrToInt(ParamString(param, "State"), 0);
                if (state > 0) query = query.Where(x => x.Record.State == state);
                var (list, total) = await PageAsync(query, pageSize, pageIndex);
                return (list.Select(Fill).ToList(), total);
            }
        }

        /// <summary>
        /// Marking is done entirely by Repository.ExamSubmit, and the repository is disposed after
        /// the call.
        /// </summary>
        public async Task<int> SubmitMarkExamRecordByUserAsync(Guid companyId, List<MC_Question> list)
        {
            using (var repository = new Repository<MC_ExamRecord>())
            {
                return await repository.ExamSubmit(list);
            }
        }
    }
}
