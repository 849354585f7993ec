/*
 * Two static helpers: one formats the local time shifted by a number of seconds, and one lowers
 * the first character of a string.
 */
using System;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 公共帮助类
    /// </summary>
    public class CommHelper
    {
        /// <summary>
        /// 当前时间加上秒数后的时间字符串（yyyy-MM-dd HH:mm:ss）
        /// </summary>
        public static string SecondToDate(int seconds)
        {
            return DateTime.Now.AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtens
    {
        /// <summary>
        /// 转换为首字母小写的驼峰命名，如 StudentName → studentName
        /// </summary>
        public static string TransformToCamelCase(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            // Only the first character changes, by invariant-culture rules, so "ABC" becomes
            // "aBC".
            return char.ToLowerInvariant(str[0]) + str.Substring(1);
        }
    }
}
