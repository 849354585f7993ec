/*
 * Stateless static helpers used across the layers. They strip editor paragraph tags, map
 * question-type and difficulty names to numeric codes, parse Guid lists, cut substrings, describe
 * elapsed time, produce an MD5 hex digest and parse integers with a fallback.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 通用工具类
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// 去掉编辑器包裹的段落标签
        /// </summary>
        public static string ClearPP(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            return str.Replace("<p>", "").Replace("</p>", "");
        }

        /// <summary>
        /// 题型名称转换为题型值（QuestionType），无法识别为0
        /// </summary>
        public static int ConvertQuestionType(string str)
        {
            // Null becomes empty and surrounding spaces are trimmed before matching, so " 单选题 "
            // still maps to 1. An unknown or empty name gives 0.
            switch ((str ?? "").Trim())
            {
                case "单选题": return 1;
                case "多选题": return 2;
                case "判断题": return 3;
                case "填空题": return 4;
                case "问答题": return 5;
                default: return 0;
            }
        }

        /// <summary>
        /// 难度名称转换为难度值：简单1，一般2，困难3
        /// </summary>
        public static int ConvertQuestionGradee(string str)
        {
            switch ((str ?? "").Trim())
            {
                case "一般": return 2;
                case "困难": return 3;
                // Any name other than the two listed falls through to 1, including null, empty and
                // the simple level.
                default: return 1;
            }
        }

        /// <summary>
        /// 字符串数组转换为Guid数组，跳过无法转换的项
        /// </summary>
        public static Guid[] ConvertToGuids(string[] strs)
        {
            // Null in gives null out. An array with no parsable entries gives an empty array
            // instead.
            if (strs == null)
                return null;
            List<Guid> list = new List<Guid>();
            foreach (var str in strs)
            {
                if (Guid.TryParse(str, out Guid id))
                    list.Add(id);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 截取字符串
        /// </summary>
        public static string CutString(string str, int startIndex, int length)
        {
            // An empty string, or a start at or past the end, yields "". A length running past the
            // end is clamped: ("abcdef", 4, 5) becomes length 2 and returns "ef".
            if (string.IsNullOrEmpty(str) || startIndex >= str.Length)
                return "";
            if (startIndex + length > str.Length)
                length = str.Length - startIndex;
            return str.Substring(startIndex, length);
        }

        /// <summary>
        /// 距今时长的文字描述
        /// </summary>
        public static string GetTimeSpan(DateTime time)
        {
            // Uses local time, so the time passed in is compared as local. Each unit is truncated:
            // 25 hours gives "1天" and 90 minutes gives "1小时".
            TimeSpan span = DateTime.Now - time;
            if (span.TotalDays >= 1)
                return (int)span.TotalDays + "天";
            if (span.TotalHours >= 1)
                return (int)span.TotalHours + "小时";
            // A future time makes the span negative, and Max clamps it so the text reads 0
            // minutes.
            return Math.Max(0, (int)span.TotalMinutes) + "分钟";
        }

        /// <summary>
        /// MD5加密（32位小写十六进制）
        /// </summary>
        public static string MD5(string str)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(str ?? ""));
            // Convert.ToHexString returns uppercase, so ToLower gives the 32-character lowercase
            // form. Null is hashed the same as an empty string.
            return Convert.ToHexString(hash).ToLower();
        }

        /// <summary>
        /// 字符串转换为整数，失败时返回默认值
        /// </summary>
        public static int StrToInt(string str, int defValue)
        {
            return int.TryParse(str, out int value) ? value : defValue;
        }
    }
}
