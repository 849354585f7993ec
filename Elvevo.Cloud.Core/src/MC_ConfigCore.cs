/*
 * Maintains MC_Config rows and one cached list per Type. A sync resolves missing ConfigIds,
 * upserts the batch through CoreBase, then re-reads and re-caches each Type it touched. Readers
 * either bypass the cache or fill it on a miss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Cached;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Data.Context;
using Elvevo.Cloud.Entity.Models;

namespace Elvevo.Cloud.Core
{
    /// <summary>
    /// 配置（Type：1邮件，2站点，3上传）。缓存读取经 memcached，键为 "MC_Config_类型"；写入后刷新该类型的缓存。
    /// 同步时没有 ConfigId 的行按 Type 与 ConfigKey 找到已有行。
    /// </summary>
    public class MC_ConfigCore : CoreBase, IMC_ConfigCore
    {
        /// <summary>
        /// Cache lifetime in seconds, one hour.
        /// </summary>
        private const int CacheSeconds = 3600;

        public async Task<int> SynchrDataAsync(List<MC_Config> list)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Items that already carry a ConfigId pass through unchanged. This lookup context
                // is closed before SynchrAsync opens its own.
                foreach (var item in list.Where(i => i.ConfigId == Guid.Empty))
                {
                    var exist = await context.MC_Config.FirstOrDefaultAsync(c => c.Type == item.Type && c.ConfigKey == item.ConfigKey);
                    // Reusing the found id makes SynchrAsync update that row; a fresh Guid makes
                    // it an insert.
                    item.ConfigId = exist == null ? Guid.NewGuid() : exist.ConfigId;
                }
            }
            // No owner column is given, so every row with a matching key is updated.
            int count = await SynchrAsync(list);
            // Each distinct Type in the batch is read back from the database after the save and
            // written to its cache key.
            foreach (var type in list.Select(i => i.Type).Distinct())
                await MemCached.SetAsync(CacheKey(type), await ReadAsync(type), CacheSeconds);
            return count;
        }

        public async Task<List<MC_Config>> GetDataListByTypeAsync(int type, bool isCached)
        {
            if (!isCached)
                return await ReadAsync(type);
            var list = await MemCached.GetAsync<List<MC_Config>>(CacheKey(type));
            // An empty cached list is treated as a miss, so a Type with no rows is read from the
            // database on every cached call.
            if (list == null || list.Count == 0)
            {
                list = await ReadAsync(type);
                await MemCached.SetAsync(CacheKey(type), list, CacheSeconds);
            }
            return list;
        }

        private static string CacheKey(int type)
        {
            return "MC_Config_" + type;
        }

        private static async Task<List<MC_Config>> ReadAsync(int type)
        {
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // Ordered by ConfigKey, so cached and uncached reads return the same order.
                return await context.MC_Config.Where(c => c.Type == type).OrderBy(c => c.ConfigKey).ToListAsync();
            }
        }
    }
}
