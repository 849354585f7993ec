/*
 * Shared data-access helpers for the *Core services: an upsert, a soft delete, paging, and readers
 * for loosely typed filter parameters. Each helper that touches the database opens its own
 * Elvevo_Cloud_BaseContext and disposes it before returning. PageAsync is the exception: it runs
 * on the context that built the caller's query, so that context must stay open until the call
 * finishes. The optional owner column restricts writes to rows of one company or one user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Data.Context;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 核心层公用的数据操作；每次调用打开一个上下文
    /// </summary>
    public abstract class CoreBase
    {
        /// <summary>
        /// 同步：主键为新的行插入，其余更新（保留创建时间）；返回写入行数。
        /// 给出 owner 列时，已有的行只在该列与传入行相同时更新，不同的跳过
        /// </summary>
        protected static async Task<int> SynchrAsync<T>(IEnumerable<T> list, string owner = null) where T : class
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var key = context.Model.FindEntityType(typeof(T)).FindPrimaryKey().Properties[0].PropertyInfo;
                // owner is a property name resolved by reflection. A name the type lacks gives
                // null, which turns the owner check off.
                var ownerKey = owner == null ? null : typeof(T).GetProperty(owner);
                // One timestamp serves the whole batch, so rows written together share the same
                // CreateTime and UpdateTime.
                var now = DateTime.Now;
                foreach (var item in list)
                {
                    // The key value is read from the first primary-key property. FindAsync checks
                    // tracked entities before querying, so a repeated key later in the same list
                    // finds the entity added earlier and is applied as an update.
                    var exist = await context.Set<T>().FindAsync(key.GetValue(item));
                    // When the stored row belongs to another owner (for example, its CompanyId
                    // differs from the incoming row's), the item is skipped without an error and
                    // is not counted.
                    if (exist != null && ownerKey != null && !Equals(ownerKey.GetValue(exist), ownerKey.GetValue(item)))
                        continue;
                    // A new item is attached and tracked itself. For an existing row, the tracked
                    // database copy is edited instead.
                    var entry = context.Entry(exist ?? item);
                    if (exist == null)
                    {
                        entry.State = EntityState.Added;
                        // CreateTime is filled only when it was left at its default, so a
                        // caller-supplied creation time is kept. The cast expects a non-null
                        // DateTime value.
                        if (entry.Metadata.FindProperty("CreateTime") != null && (DateTime)entry.Property("CreateTime").CurrentValue == default(DateTime))
                            entry.Property("CreateTime").CurrentValue = now;
                    }
                    else
                    {
                        // SetValues copies every mapped property from the item, including
                        // CreateTime. Saving the stored value first and writing it back keeps the
                        // original creation time on updates.
                        var createTime = entry.Metadata.FindProperty("CreateTime") != null ? entry.Property("CreateTime").CurrentValue : null;
                        entry.CurrentValues.SetValues(item);
                        if (createTime != null)
                            entry.Property("CreateTime").CurrentValue = createTime;
                    }
                    // UpdateTime is stamped on both inserts and updates.
                    if (entry.Metadata.FindProperty("UpdateTime") != null)
                        entry.Property("UpdateTime").CurrentValue = now;
                }
                // Returns the row count EF reports as written; skipped items add nothing to it.
                return await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// 软删除：按主键把 IsDelete 置为 true；给出 owner 列时只删该列等于 ownerId 的行
        /// </summary>
        protected static async Task<int> SoftDeleteAsync<T>(Guid[] ids, string owner = null, Guid ownerId = default(Guid)) where T : class
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Works through property names and EF.Property so one method serves every entity
                // type. The entity needs a Guid key, a bool IsDelete and a DateTime UpdateTime.
                var key = context.Model.FindEntityType(typeof(T)).FindPrimaryKey().Properties[0].Name;
                var query = context.Set<T>().Where(e => ids.Contains(EF.Property<Guid>(e, key)));
                if (owner != null)
                    query = query.Where(e => EF.Property<Guid>(e, owner) == ownerId);
                // ExecuteUpdateAsync issues one UPDATE in the database without loading or tracking
                // rows, and returns the affected count. Ids that match nothing, or rows of another
                // owner, are not counted. Rows already deleted match again and get a new
                // UpdateTime.
                return await query
                    .ExecuteUpdateAsync(s => s.SetProperty(e => EF.Property<bool>(e, "IsDelete"), true)
                        .SetProperty(e => EF.Property<DateTime>(e, "UpdateTime"), DateTime.Now));
            }
        }

        /// <summary>
        /// 分页：pageIndex 从 1 开始，返回当页数据和总数
        /// </summary>
        protected static async Task<(List<T>, int)> PageAsync<T>(IQueryable<T> query, int pageSize, int pageIndex)
        {
            // The total is counted before paging, so it covers every matching row and not only the
            // page.
            int total = await query.CountAsync();
            if (pageSize <= 0)
                pageSize = 10;
            // A page index below 1 is treated as 1, and a size of 0 or less was already set to 10.
            // For example, pageSize 20 and pageIndex 3 skip 40 rows and take 20.
            var list = await query.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToListAsync();
            return (list, total);
        }

        /// <summary>
        /// 读取参数中的 Id 列表（单个 Guid，或 'a','b' 形式的带引号列表）
        /// </summary>
        protected static List<Guid> ParamIds(Dictionary<string, object> param, string key)
        {
            if (param == null || !param.TryGetValue(key, out object value) || value == null)
                return null;
            // Quotes are stripped and the text is split on commas, so "'a','b'" and "a,b" read
            // alike. Entries that are not Guids are dropped, which can leave an empty list. An
            // empty list is not null, so callers still apply the filter and match no rows.
            return Utils.ConvertToGuids(value.ToString().Replace("'", "").Split(',')).ToList();
        }

        /// <summary>
        /// 读取字符串参数（依次尝试各个键名），没有时为 null
        /// </summary>
        protected static string ParamString(Dictionary<string, object> param, params string[] keys)
        {
            foreach (var key in keys)
            {
                // Keys are tried in order and the first non-empty value wins; an empty string
                // counts as missing. Values of any type come back through ToString.
                if (param != null && param.TryGetValue(key, out object value) && value != null && value.ToString() != "")
                    return value.ToString();
            }
            return null;
        }
    }
}
