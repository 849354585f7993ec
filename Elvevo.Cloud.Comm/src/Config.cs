/*
 * Holds process-wide settings in two static dictionaries, one of strings and one of arbitrary
 * objects, which other classes read through the static getters, as Auths does for "Secret". Values
 * get there only through the setters, so a setter must run before the matching getter returns
 * anything. Constructing an instance separately loads appsettings.json from the current directory
 * into the static Configuration field, replacing whatever an earlier instance loaded.
 */
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.IO;
namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 配置信息-工具类
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 静态连接字符串
        /// </summary>
        private static Dictionary<string, string> configDict = new Dictionary<string, string>();
        /// <summary>
        /// 静态对象
        /// </summary>
        private static Dictionary<string, object> configObject = new Dictionary<string, object>();

        /// <summary>
        /// 配置文件
        /// </summary>
        private static IConfiguration Configuration = null;

        public Config()
        {
            #region 生成配置文件对象
            // appsettings.json is optional and reloaded when it changes, so a missing file gives
            // an empty configuration rather than an exception.
            Configuration = new ConfigurationBuilder()
            .AddInMemoryCollection()
            .SetBasePath(Directory.GetCurrentDirectory())
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
            .Build();
            #endregion
        }

        /// <summary>
        /// 获取配置文件的字符串
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetConfigString(string key)
        {
            // A missing key yields "" rather than null, so callers can test with
            // string.IsNullOrEmpty.
            string result = "";
            if (configDict != null && configDict.ContainsKey(key))
            {
                configDict.TryGetValue(key, out result);
            }

            return result;
        }

        /// <summary>
        /// 更新配置信息对象
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetConfigString(string key, string value)
        {
            // Removing first lets a repeated key replace its value, where Add alone would throw on
            // a duplicate key.
            if (configDict.ContainsKey(key))
            {
                configDict.Remove(key);
            }
            configDict.Add(key, value);
        }

        /// <summary>
        /// 获取配置信息对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T GetConfigObject<T>(string key)
        {
            object value = null;
            if (configObject != null && configObject.ContainsKey(key))
            {
                configObject.TryGetValue(key, out value);
            }

            // A missing key leaves value null, which casts to null for reference types but throws
            // when T is a value type; a stored object of another type throws InvalidCastException.
            return (T)value;
        }

        /// <summary>
        /// 更新配置信息对象
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetConfigObject(string key, object value)
        {
            if (configObject.ContainsKey(key))
            {
                configObject.Remove(key);
            }
            configObject.Add(key, value);
        }
    }
}
