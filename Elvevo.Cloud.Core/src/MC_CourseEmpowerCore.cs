/*
 * Serves course grants for the admin side. Sync and soft delete go straight to the shared base
 * helpers. The paged list turns each grant's ObjectId into a display name by trying a user first
 * and then an organization, so one column can point at either kind of object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 课程授权：对象为学员或组织；列表的 ExtenKey1 为对象名称（学员姓名或组织名称），keyWord 按它筛选
    /// </summary>
    public class MC_CourseEmpowerCore : CoreBase, IMC_CourseEmpowerCore
    {
        public Task<int> SynchrDataAsync(List<MC_CourseEmpower> list) => SynchrAsync(list);

        public Task<int> DeleteDataAsync(Guid[] ids) => SoftDeleteAsync<MC_CourseEmpower>(ids);

        public async Task<(List<MC_CourseEmpower>, int)> GetDataListByPageAsync(Guid companyId, Guid courseId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // The name is worked out inside the query, so the keyWord filter and the paging
                // both run in the database. A grant whose ObjectId matches neither table gets a
                // null name and cannot match a keyWord.
                var query = context.MC_CourseEmpower.Where(e => e.CompanyId == companyId && e.CourseId == courseId && !e.IsDelete)
                    .Select(e => new
                    {
                        e,
                        name = context.MC_User.Where(u => u.UserId == e.ObjectId).Select(u => u.FullName).FirstOrDefault()
                            ?? context.MC_Organiza.Where(o => o.OrganizaId == e.ObjectId).Select(o => o.Name).FirstOrDefault()
                    });
                var keyWord = ParamString(param, "keyWord");
                if (keyWord != null)
                    query = query.Where(i => i.name.Contains(keyWord));
                var (list, total) = await PageAsync(query.OrderByDescending(i => i.e.CreateTime), pageSize, pageIndex);
                // Names are copied onto the loaded entities only after paging, and this context is
                // never saved.
                list.ForEach(i => i.e.ExtenKey1 = i.name);
                return (list.Select(i => i.e).ToList(), total);
            }
        }
    }
}
