/*
 * Keeps a learner's notes. Sync and delete pass a user column and id to the base helpers. The list
 * returns only the caller's live notes in the company, newest first, and can be filtered by note
 * text.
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
    /// 笔记：学员自己的笔记，Note 按内容筛选
    /// </summary>
    public class MC_NoteCore : CoreBase, IMC_NoteCore
    {
        public Task<int> SynchrDataAsync(List<MC_Note> list) => SynchrAsync(list, "UserId");

        public Task<int> DeleteDataAsync(Guid userId, Guid[] ids) => SoftDeleteAsync<MC_Note>(ids, "UserId", userId);

        public async Task<(List<MC_Note>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = context.MC_Note.Where(n => n.CompanyId == companyId && n.UserId == userId && !n.IsDelete);
                // The parameter key is "Note", but it is matched against the Context column.
                var keyWord = ParamString(param, "Note");
                if (keyWord != null)
                    query = query.Where(n => n.Context.Contains(keyWord));
                return await PageAsync(query.OrderByDescending(n => n.CreateTime), pageSize, pageIndex);
            }
        }
    }
}
