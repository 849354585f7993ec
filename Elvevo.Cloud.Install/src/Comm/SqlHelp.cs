/*
 * Checks whether a TCP port on a server is reachable, creates a SQL Server database and checks
 * that it exists, and runs a SQL script file through the osql command-line tool. Each method opens
 * and closes its own socket, connection or process. Each method reports failure through its return
 * value rather than an exception: false for the bool methods, or the fixed string "CP50" from
 * StartupSQLFile. So a false from DataBaseIsExsit can mean either that the database is absent or
 * that the server could not be reached. StartupSQLFile relies on QuoteArgument to build its
 * command line.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
namespace Elvevo.Cloud.Install.Comm
{
    /// <summary>
    /// SQLHelp 的摘要说明
    /// </summary>
    public class SqlHelp
    {
        /// <summary>
        /// 连接超时时间的长短(单位：毫秒)
        /// </summary>
        static int remoteTimeout = 2000;

        /// <summary>
        /// 检测服务器端口是否可以连接
        /// </summary>
        /// <param name="address">Ip地址</param>
        /// <param name="port">端口</param>
        /// <returns>如果Ip存在并且端口开启的话返回true，否则返回false</returns>
        public static bool ConnectionForServer(string address, int port)
        {
            bool isConnSuccess = false;
            try
            {
                // The socket is IPv4-only, so the address must be an IPv4 literal or a host name
                // that resolves to an IPv4 address; otherwise BeginConnect throws and the catch
                // returns false.
                using (Socket socketConnection = new Socket(addressFamily: AddressFamily.InterNetwork, socketType: SocketType.Stream, protocolType: ProtocolType.Tcp))
                {
                    IAsyncResult result = socketConnection.BeginConnect(address, port, null, null); //result为里面有socket的信息
                    // The connect attempt gets remoteTimeout (2 s) to complete. The socket is
                    // closed whether or not it did.
                    isConnSuccess = result.AsyncWaitHandle.WaitOne(remoteTimeout, true); //true值代表阻塞当前进程
                    // A signalled wait handle only means the attempt finished. EndConnect throws
                    // if the connection was refused, and the catch then turns that into false, so
                    // true means a real connection was made.
                    if (isConnSuccess) socketConnection.EndConnect(result);
                    socketConnection.Close();
                }
                return isConnSuccess;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 创建数据库文件
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="DataName"></param>
        /// <param name="strMdf"></param>
        /// <param name="strLdf"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CreateDataBase(string connectionString, string DataName, string strMdf, string strLdf, string path)
        {
            SqlConnection myConn = new SqlConnection(connectionString);
            string strCreate = null;

            try
            {
                // The name goes inside a bracketed identifier with "]" doubled, and each file path
                // goes inside a quoted string literal with "'" doubled. For example, name a]b
                // becomes [a]]b] and path O'Neil.mdf becomes 'O''Neil.mdf'. A null becomes an
                // empty string.
                strCreate = " CREATE DATABASE [" + (DataName ?? "").Replace("]", "]]") + "] ON PRIMARY(FILENAME='" + (strMdf ?? "").Replace("'", "''") + "')LOG ON(FILENAME='" + (strLdf ?? "").Replace("'", "''") + "') ";

                SqlCommand sqlcmd = new SqlCommand(strCreate, myConn);
                // Open is inside the try, so an unreachable server or failed login returns false;
                // the finally closes the connection on every path.
                myConn.Open();
                sqlcmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 数据库是否存在
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="DataName"></param>
        /// <returns></returns>
        public static bool DataBaseIsExsit(string connectionString, string DataName)
        {
            SqlConnection myConn = new SqlConnection(connectionString);
            string strSelect = null;
            try
            {
                myConn.Open();
                strSelect = " SELECT COUNT(*) from master..sysdatabases WHERE name=@name";
                SqlDataAdapter adapter = new SqlDataAdapter(strSelect, myConn);
                // A null name is sent as DBNull; name = NULL matches no row, so the count is 0 and
                // the result is false.
                adapter.SelectCommand.Parameters.AddWithValue("@name", (object)DataName ?? DBNull.Value);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                // COUNT(*) always returns one row, so Rows[0][0] exists once Fill succeeds.
                int count = int.Parse(dt.Rows[0][0].ToString());
                return (count > 0);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 批量执行SQL语句
        /// </summary>
        /// <param name="dbServer"></param>
        /// <param name="dbName"></param>
        /// <param name="dbUser"></param>
        /// <param name="dbPwd"></param>
        /// <param name="dbFile"></param>
        /// <returns></returns>
        public static string StartupSQLFile(string dbServer, string dbName, string dbUser, string dbPwd, string dbFile)
        {
            try
            {
                Process P = new Process();
                P.StartInfo.FileName = "osql.exe";
                // Each value is wrapped by QuoteArgument, so values containing spaces or quotes
                // stay a single argument for osql.
                P.StartInfo.Arguments = "-U " + QuoteArgument(dbUser) + " -P " + QuoteArgument(dbPwd) + " -d " + QuoteArgument(dbName) + " -S " + QuoteArgument(dbServer) + " -i " + QuoteArgument(dbFile);
                P.StartInfo.UseShellExecute = false;
                P.StartInfo.RedirectStandardOutput = true;
                //隐藏窗口
                P.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                P.Start();
                StreamReader reader = P.StandardOutput;
                // Standard output is read to the end before WaitForExit. Waiting first could block
                // both processes once the output pipe fills. The exit code is not read, so the
                // caller sees only the text osql printed.
                string result = reader.ReadToEnd();
                P.WaitForExit();
                P.Close();
                return result;
            }
            catch (Exception)
            {
                // Any failure to start or read the process returns this fixed marker instead of
                // output text.
                return "CP50";
            }
        }

        /// <summary>
        /// Escapes double quotes with a backslash and doubles any trailing backslashes, so the
        /// closing quote is not escaped. For example, C:\dir\ becomes "C:\dir\\" and a"b becomes
        /// "a\"b". A null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string text = (value ?? string.Empty).Replace("\"", "\\\"");
            int trailing = text.Length - text.TrimEnd('\\').Length;
            text += new string('\\', trailing);
            return "\"" + text + "\"";
        }
    }
}
