/*
 * Lists and maintains exam grants. The paged list looks up each grant's object name by Type, a
 * learner's name for 1 and an organization's name otherwise. The lookup runs inside the query, so
 * filtering and paging happen in the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 考试授权：Type 1 授予学员（ObjectId = 用户Id），Type 2 授予组织（ObjectId = 组织Id）；
    /// State 1 可考，2 可补考，3 已考完。列表的 ExtenKey1 = 学员姓名或组织名称
    /// </summary>
    public class MC_ExamEmpowerCore : CoreBase, IMC_ExamEmpowerCore
    {
        public Task<int> SynchrDataAsync(List<MC_ExamEmpower> list) => SynchrAsync(list);

        public Task<int> DeleteDataAsync(Guid[] ids) => SoftDeleteAsync<MC_ExamEmpower>(ids);

        public async Task<(List<MC_ExamEmpower>, int)> GetDataListByPageAsync(Guid companyId, Guid examId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // The order is set here, so PageAsync receives a query that is already sorted
                // newest first.
                var query = from e in context.MC_ExamEmpower
                            where e.CompanyId == companyId && e.ExamId == examId && !e.IsDelete
                            orderby e.CreateTime descending
                            select new
                            {
                                e,
                                Name = e.Type == 1 ? context.MC_User.Where(u => u.UserId == e.ObjectId).Select(u => u.FullName).FirstOrDefault()
                                    : context.MC_Organiza.Where(o => o.OrganizaId == e.ObjectId).Select(o => o.Name).FirstOrDefault()
                            };
                // The key is whatever TransformToCamelCase makes of "StudentName", yet it filters
                // organization names as well as learner names. Grants whose object is missing have
                // a null Name and cannot match.
                var keyWord = ParamString(param, "StudentName".TransformToCamelCase());
                if (keyWord != null) query = query.Where(x => x.Name.Contains(keyWord));
                var (list, total) = await PageAsync(query, pageSize, pageIndex);
                // Names are put on the loaded entities after paging, and nothing is saved.
                list.ForEach(x => x.e.ExtenKey1 = x.Name);
                return (list.Select(x => x.e).ToList(), total);
            }
        }
    }
}
