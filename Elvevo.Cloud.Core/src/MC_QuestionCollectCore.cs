/*
 * Lists the questions a user has collected within a company and hands sync and soft delete of
 * collection rows to the CoreBase helpers SynchrAsync and SoftDeleteAsync. The paged list joins
 * each live collection row to its live question, may narrow by text in the question body, pages
 * the result and then tags each returned question with the id of the collection row it came from.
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
    /// 试题收藏；列表返回收藏的试题，ExtenKey1 = 收藏Id（DeleteDataAsync 按收藏Id删除）
    /// </summary>
    public class MC_QuestionCollectCore : CoreBase, IMC_QuestionCollectCore
    {
        public Task<int> SynchrDataAsync(List<MC_QuestionCollect> list) => SynchrAsync(list);

        public Task<int> DeleteDataAsync(Guid[] ids) => SoftDeleteAsync<MC_QuestionCollect>(ids);

        public async Task<(List<MC_Question>, int)> GetDataListByUserPageAsync(Guid companyId, Guid userId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Both sides must be undeleted, so collecting a question that was later soft
                // deleted drops it from the list. Newest collection comes first.
                var query = from c in context.MC_QuestionCollect
                            join q in context.MC_Question on c.QuestionId equals q.QuestionId
                            where c.CompanyId == companyId && c.UserId == userId && !c.IsDelete && !q.IsDelete
                            orderby c.CreateTime descending
                            select new { c.QuestionCollectId, q };
                var keyWord = ParamString(param, "{FalmgGRm8}");
                if (keyWord != null) query = query.Where(x => x.q.Context.Contains(keyWord));
                var (list, total) = await PageAsync(query, pageSize, pageIndex);
                // The tag is set after paging, on the loaded objects only, and the context is
                // disposed without SaveChanges, so it never reaches the database.
                list.ForEach(x => x.q.ExtenKey1 = x.QuestionCollectId.ToString());
                return (list.Select(x => x.q).ToList(), total);
            }
        }
    }
}
