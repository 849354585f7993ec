/*
 * Wraps a memcached client with static get, set and flush calls. The client is not held here; each
 * access to Client fetches it again from Config under the "memCache" key. A missing client makes
 * reads return defaults and writes return false.
 */
using System;
using System.Threading.Tasks;
using Enyim.Caching;
using Elvevo.Cloud.Comm;

namespace Elvevo.Cloud.Cached
{
    /// <summary>
    /// memcached 缓存：客户端由 API 启动时放入 Config 的 "memCache" 对象
    /// </summary>
    public class MemCached
    {
        private static IMemcachedClient Client
        {
            // Re-read on every access, so one call may look it up twice and will use whatever
            // Config holds at that moment.
            get { return Config.GetConfigObject<IMemcachedClient>("memCache"); }
        }

        /// <summary>
        /// 读取缓存，未命中或无客户端时为默认值
        /// </summary>
        public static async Task<T> GetAsync<T>(string key)
        {
            if (Client == null)
                return default(T);
            // When the key is missing, the result is whatever the client's GetValueAsync returns.
            return await Client.GetValueAsync<T>(key);
        }

        /// <summary>
        /// 写入缓存
        /// </summary>
        public static async Task<bool> SetAsync(string key, object value, int cacheSeconds)
        {
            if (Client == null)
                return false;
            return await Client.SetAsync(key, value, cacheSeconds);
        }

        /// <summary>
        /// 清空全部缓存
        /// </summary>
        public static async Task<bool> FlushAllCache()
        {
            try
            {
                // There is no null check here. A missing client throws, the exception is caught
                // below, and the call returns false.
                await Client.FlushAllAsync();
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLogByError("清空缓存失败：", ex);
                return false;
            }
        }
    }
}
