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
    /// 配置：按类型读取（isCached 时经 memcached，键 "MC_Config_" + 类型，缓存一小时）；同步写入
    /// </summary>
    public class MC_ConfigCore : CoreBase, IMC_ConfigCore
    {
        public Task<int> SynchrDataAsync(List<MC_Config> list)
        {
            return SynchrAsync(list);
        }

        public async Task<List<MC_Config>> GetDataListByTypeAsync(int type, bool isCached)
        {
            string key = "MC_Config_" + type;
            if (isCached)
            {
                var cached = await MemCached.GetAsync<List<MC_Config>>(key);
                if (cached != null)
                    return cached;
            }
            using (var context = new Elvevo_Cloud_BaseContext())
            {
                var list = await context.MC_Config.Where(p => p.Type == type).ToListAsync();
                if (isCached)
                    await MemCached.SetAsync(key, list, 3600);
                return list;
            }
        }
    }
}
