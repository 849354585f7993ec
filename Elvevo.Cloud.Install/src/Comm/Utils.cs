/*
 * Installer helpers that run commands through cmd.exe, edit the installer's own appSettings,
 * rewrite the web and mobile site config files, and widen a folder's permissions. The rewriters
 * share one pattern: read every line as UTF-8, replace any whole line that contains a marker with
 * a freshly built element, write all lines back, and return only whether the file existed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Configuration;
using System.Windows.Forms;
using System.Security;
using System.Security.AccessControl;
using System.Data.Common;

namespace Elvevo.Cloud.Install.Comm
{
    public class Utils
    {
        private static string CmdPath = "cmd.exe";

        #region 操作
        /// <summary>
        /// 执行命令
        /// </summary>
        public static void RunCmd(string cmd, out string output)
        {
            // Trailing ampersands are stripped and "&exit" is appended so cmd quits after the
            // command; while stdin stays open, cmd would otherwise wait for more input and
            // ReadToEnd would never return. For example, " dir & " becomes "dir &exit".
            cmd = cmd.Trim().TrimEnd('&') + "&exit";

            using (Process p = new Process())
            {
                p.StartInfo.FileName = CmdPath;
                p.StartInfo.UseShellExecute = false;        //是否使用操作系统shell启动

                p.StartInfo.RedirectStandardInput = true;   //接受来自调用程序的输入信息
                p.StartInfo.RedirectStandardOutput = true;  //由调用程序获取输出信息
                p.StartInfo.RedirectStandardError = true;   //重定向标准错误输出

                p.StartInfo.CreateNoWindow = true;          //不显示程序窗口
                p.Start();//启动程序

                //向cmd窗口写入命令
                p.StandardInput.WriteLine(cmd);
                p.StandardInput.AutoFlush = true;

                //获取cmd窗口的输出信息
                output = p.StandardOutput.ReadToEnd();

                // Output is read to its end before WaitForExit, so cmd cannot stall on a full
                // output pipe while this side waits for it to exit.
                p.WaitForExit();//等待程序执行完退出进程
                p.Close();
            }
        }

        /// <summary>
        /// 执行dotnet exe命令
        /// </summary>
        public static void RunDotnetExcute(string cmdStr)
        {
            // Shapes and runs the command exactly as RunCmd does, but returns nothing, so the
            // caller sees neither output nor exit status.
            cmdStr = cmdStr.Trim().TrimEnd('&') + "&exit";

            using (Process p = new Process())
            {
                p.StartInfo.FileName = CmdPath;
                p.StartInfo.UseShellExecute = false;        //是否使用操作系统shell启动
                p.StartInfo.RedirectStandardInput = true;   //接受来自调用程序的输入信息
                p.StartInfo.RedirectStandardOutput = true;  //由调用程序获取输出信息
                p.StartInfo.RedirectStandardError = true;   //重定向标准错误输出
                p.StartInfo.CreateNoWindow = true;          //不显示程序窗口
                p.Start();//启动程序

                //向cmd窗口写入命令
                p.StandardInput.WriteLine(cmdStr);
                p.StandardInput.AutoFlush = true;

                // The output is read to its end (and dropped) so that a full pipe cannot block cmd.
                p.StandardOutput.ReadToEnd();

                p.WaitForExit();//等待程序执行完退出进程
                p.Close();
            }
        }

        /// <summary>
        /// 判断目录是否存在
        /// </summary>
        public static bool IsDirectoryExists(string path)
        {
            // Directory.Exists returns false instead of throwing for null, empty or malformed
            // paths and for paths the process cannot see, so false does not prove the folder is
            // absent.
            return Directory.Exists(path);
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static void DelDirectory(string path)
        {
            // The true argument deletes every file and subfolder too. A missing path throws
            // DirectoryNotFoundException, and a locked or read-only file stops it partway, leaving
            // part of the tree behind.
            Directory.Delete(path, true);
        }

        /// <summary>
        /// 修改程序appConfig配置
        /// </summary>
        public static void UpdateAppConfig(string newKey, string newValue)
        {
            var file = Application.ExecutablePath;
            // OpenExeConfiguration with the executable path works on that executable's own .config
            // file, so the setting is stored next to the installer.
            var config = ConfigurationManager.OpenExeConfiguration(file);//根据程序文件名获取配置文件名。
            bool exist = false;
            foreach (string key in config.AppSettings.Settings.AllKeys)
            {
                if (key == newKey)
                {
                    exist = true;
                }
            }
            // Removing any old entry first means Add creates a fresh element that holds only
            // newValue.
            if (exist)
            {
                config.AppSettings.Settings.Remove(newKey);
            }
            config.AppSettings.Settings.Add(newKey, newValue);
            // Modified saves only the changed settings. RefreshSection then drops the cached
            // appSettings, so later ConfigurationManager.AppSettings reads in this process see the
            // new value.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// 获取AppConfig配置
        /// </summary>
        public static string GetAppConfig(string key)
        {
            var file = Application.ExecutablePath;
            var config = ConfigurationManager.OpenExeConfiguration(file);//根据程序文件名获取配置文件名。
            // For a missing key, the indexer returns null, and reading Value then throws
            // NullReferenceException instead of returning null.
            return config.AppSettings.Settings[key].Value;
        }

        /// <summary>
        /// 修改网站配置文件中的数据库连接字符串
        /// </summary>
        public static bool UpdateSqlConnStringByAppsettings(string filePath, string sqlserverIp, string userId, string password)
        {
            // True means only that the file was rewritten, even when no marker line was found. A
            // missing file returns false and changes nothing.
            if (File.Exists(filePath))
            {
                string[] arr = File.ReadAllLines(filePath, Encoding.UTF8);
                for (int i = 0; i < arr.Length; i++)
                {
                    string line = arr[i];
                    // Matching is a plain substring test, and the whole line is replaced, so
                    // indentation and any other attributes or elements on that line are lost.
                    if (line.IndexOf("<add name=\"EsbMysql\"") >= 0)
                    {
                        arr[i] = "<add name=\"EsbMysql\" connectionString=\"" +
                            SecurityElement.Escape("server=" + sqlserverIp + ";port=3306;sslmode=none;persistsecurityinfo=True;database=elvevo_io;" + ConnPair("uid", userId.Trim()) + ";" + ConnPair("password", password.Trim()) + ";pooling=true;charset=utf8;allowuservariables=True") + "\" providerName=\"MySql.Data.MySqlClient\" />";
                    }
                    else if (line.IndexOf("<add name=\"OrgMysql\"") >= 0)
                    {
                        arr[i] = "<add name=\"OrgMysql\" connectionString=\"" +
                            SecurityElement.Escape("server=" + sqlserverIp + ";port=3306;sslmode=none;persistsecurityinfo=True;database=elvevo_org;" + ConnPair("uid", userId.Trim()) + ";" + ConnPair("password", password.Trim()) + ";pooling=true;charset=utf8;allowuservariables=True") + "\" providerName=\"MySql.Data.MySqlClient\" />";
                    }
                    //内容SQl服务器
                    else if (line.IndexOf("key=\"FileDbConnString\"") >= 0)
                    {
                        // This entry uses the Data Source, Initial Catalog, UID and PWD form with
                        // Connect Timeout=8, built from the same ip and credentials.
                        arr[i] = "<add key=\"FileDbConnString\" value=\"" +
                             SecurityElement.Escape("Data Source=" + sqlserverIp + ";Initial Catalog=txyc_fileset; " + ConnPair("UID", userId.Trim()) + "; " + ConnPair("PWD", password.Trim()) + ";pooling=true;Connect Timeout=8") + "\" />";
                    }
                }
                // Encoding.UTF8 writes a byte order mark, and every line ends with the platform
                // line ending, whatever the file used before.
                File.WriteAllLines(filePath, arr, System.Text.Encoding.UTF8);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// One key=value pair of a connection string. The value is quoted as the format requires, so
        /// pw stays pw and a;b becomes "a;b". The caller escapes the whole string for the XML attribute.
        /// </summary>
        private static string ConnPair(string key, string value)
        {
            StringBuilder builder = new StringBuilder();
            // The builder starts empty, so AppendKeyValuePair adds no leading ';' and returns the
            // pair alone. The callers place the separators.
            DbConnectionStringBuilder.AppendKeyValuePair(builder, key, value);
            return builder.ToString();
        }

        /// <summary>
        /// 修改网站配置文件的连接地址
        /// </summary>
        public static bool UpdateSiteUrlByAppsettings(string filePath, string siteUrl)
        {
            if (File.Exists(filePath))
            {
                string[] arr = File.ReadAllLines(filePath, Encoding.UTF8);
                for (int i = 0; i < arr.Length; i++)
                {
                    string line = arr[i];
                    if (line.IndexOf("key=\"device_api_domain\"") >= 0)
                    {
                        arr[i] = "<add key=\"device_api_domain\" value=\"http://" + siteUrl + "\" />";
                    }
                    else if (line.IndexOf("key=\"file_auth_upload_url\"") >= 0)
                    {
                        arr[i] = "<add key=\"file_auth_upload_url\" value=\"http://" + siteUrl + "/proxyfile.ashx?action=authUpload\" />";
                    }
                    else
                    if (line.IndexOf("key=\"iofile_site_url\"") >= 0)
                    {
                        arr[i] = "<add key=\"iofile_site_url\" value=\"http://" + siteUrl + "/iofile.cmd\" />";
                    }
                }
                File.WriteAllLines(filePath, arr, System.Text.Encoding.UTF8);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 修改移动站点域名
        /// </summary>
        public static bool UpdateSiteMobileByConfig(string filePath, string siteUrl)
        {
            if (File.Exists(filePath))
            {
                string[] arr = File.ReadAllLines(filePath, Encoding.UTF8);
                for (int i = 0; i < arr.Length; i++)
                {
                    string line = arr[i];
                    if (line.IndexOf("key=\"wapip\"") >= 0)
                    {
                        arr[i] = "<add key=\"wapip\" value=\"" + siteUrl + ":70\"/>";
                    }
                }
                File.WriteAllLines(filePath, arr, System.Text.Encoding.UTF8);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 添加权限到文件夹
        /// </summary>
        public static void AddSecurityControll2Folder(string dirPath)
        {
            //dirPath是要更改权限的文件夹的路径
            DirectoryInfo dInfo = new DirectoryInfo(dirPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
            // ContainerInherit and ObjectInherit with PropagationFlags.None apply the rule to the
            // folder and let every file and subfolder below it inherit it.
            InheritanceFlags inheritanceFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            FileSystemAccessRule everyoneFileSystemAccessRule = new FileSystemAccessRule("EVERYONE", FileSystemRights.FullControl, inheritanceFlags, PropagationFlags.None, AccessControlType.Allow);
            bool isModified = false;
            // Add merges this rule into the rules read above, so existing entries are kept.
            // isModified is not checked, and nothing reaches the disk until SetAccessControl runs.
            dSecurity.ModifyAccessRule(AccessControlModification.Add, everyoneFileSystemAccessRule, out isModified);
            dInfo.SetAccessControl(dSecurity);
        }
        #endregion
    }
}
