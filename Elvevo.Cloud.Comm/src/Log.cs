/*
 * Appends plain-text log entries to files under a Log folder beside the application, with one
 * subfolder per day named yyyyMMdd. WriteLogByError picks an Error-prefixed file name and passes
 * it to WriteLog, which builds the path, creates the folder when needed and writes one delimited
 * entry.
 */
using System;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 日志记录
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 写错误日志
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteLogByError(String msg, Exception ex = null)
        {
            // Month and day are not zero-padded, unlike the folder name, so month 3 day 5 adds
            // "35" after the year.
            String fileName = "Error" + DateTime.Now.Year.ToString().Trim() + DateTime.Now.Month.ToString().Trim() + DateTime.Now.Day.ToString().Trim();
            WriteLog(fileName, msg, ex);
        }
        /// <summary>
        /// 写错误日志
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteLog(String fileName, String msg, Exception ex = null)
        {
            // Empty messages are dropped before any folder or file is touched.
            if (string.IsNullOrEmpty(msg))
                return;

            String logPath = AppDomain.CurrentDomain.BaseDirectory + "Log/" + DateTime.Now.ToString("yyyyMMdd");
            if (!System.IO.Directory.Exists(logPath))
            {
                System.IO.Directory.CreateDirectory(logPath);
            }

            // Without a name, entries go to an Info-prefixed file built the same way as the Error
            // name.
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "Info" + DateTime.Now.Year.ToString().Trim() + DateTime.Now.Month.ToString().Trim() + DateTime.Now.Day.ToString().Trim();
            }
            //日志文件名+时间
            fileName += ".txt";
            String logfileName = logPath + "/" + fileName;
            // Failures while opening or writing the file are swallowed, so the write does not
            // raise into the caller; the folder creation above sits outside this guard.
            try
            {
                // Append mode adds to an existing file for the day or creates it. Each entry is a
                // dashed line with the timestamp, the message, exception details when given, and a
                // closing separator.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(logfileName, true))
                {
                    sw.WriteLine("---------------------------" + DateTime.Now.ToString());
                    sw.Write(msg);
                    if (ex != null)
                    {
                        String exstr = "Message:" + ex.Message + "Source:" + ex.Source + "Location:" + ex.TargetSite + "InnerException:" + ex.InnerException;
                        sw.WriteLine();
                        sw.Write("Exception:" + exstr);
                        sw.Write("全部信息：" + ex.ToString());
                    }
                    sw.WriteLine();
                    sw.WriteLine("-------------------------------------------------------------------------------------");
                    sw.WriteLine();
                    sw.Close();
                }
            }
            catch { }
        }
    }
}
