/*
 * Stores and lists company notifications. Sync and delete pass the company column to the base
 * helpers. GetDataAsync fetches one live notification by id, and the paged list applies optional
 * keyword, organization and creator filters before sorting newest first.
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
    /// 通知：@KEYWORD 标题或内容，@ORGANIZA_ID 组织（主管），@USER_ID 创建人（业务员）
    /// </summary>
    public class MC_NotifyCore : CoreBase, IMC_NotifyCore
    {
        public Task<int> SynchrDataAsync(List<MC_Notify> list) => SynchrAsync(list, "CompanyId");

        public Task<int> DeleteDataAsync(Guid companyId, Guid[] ids) => SoftDeleteAsync<MC_Notify>(ids, "CompanyId", companyId);

        /// <summary>
        /// No company check here: any live notification with this id is returned, or null when
        /// there is none.
        /// </summary>
        public async Task<MC_Notify> GetDataAsync(Guid notifyId)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
                return await context.MC_Notify.FirstOrDefaultAsync(n => n.NotifyId == notifyId && !n.IsDelete);
        }

        public async Task<(List<MC_Notify> Result, int Total)> GetDataListByPageAsync(Guid companyId, Dictionary<string, object> param, int pageSize, int pageIndex)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var query = context.MC_Notify.Where(n => n.CompanyId == companyId && !n.IsDelete);
                // Keys are matched with their @ prefix exactly as written, and the keyword may
                // match either the title or the body.
                var keyWord = ParamString(param, "@KEYWORD");
                if (keyWord != null)
                    query = query.Where(n => n.Title.Contains(keyWord) || n.Context.Contains(keyWord));
                // Several organization or creator ids may be given, and a notification matches any
                // one of them. The two filters combine with AND.
                var organizaIds = ParamIds(param, "@ORGANIZA_ID");
                if (organizaIds != null)
                    query = query.Where(n => organizaIds.Contains(n.OrganizaId));
                var createUserIds = ParamIds(param, "@USER_ID");
                if (createUserIds != null)
                    query = query.Where(n => createUserIds.Contains(n.CreateUserId));
                return await PageAsync(query.OrderByDescending(n => n.CreateTime), pageSize, pageIndex);
            }
        }
    }
}
