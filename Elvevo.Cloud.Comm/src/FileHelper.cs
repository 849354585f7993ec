using System.IO;

namespace Elvevo.Cloud.Comm
{
    /// <summary>
    /// 读取文件帮助
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Copy本地文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="toPath"></param>
        /// <returns>true成功，false失败</returns>
        public static bool CopyFile(string filePath, string toPath)
        {
            try
            {
                // The third argument overwrites an existing target file; any failure (missing
                // source, bad path, no access) returns false.
                File.Copy(filePath, toPath, true);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 本地文件是否存在
        /// </summary>
        /// <param name="path">字符串 文本文件路径</param>
        /// <returns>true存在，false失败</returns>
        public static bool IsFileExists(string path)
        {
            // A null or empty path counts as "not found" without touching the file system.
            if (string.IsNullOrEmpty(path))
                return false;
            return File.Exists(path);
        }
        /// <summary>
        /// 目录是否存在
        /// </summary>
        /// <param name="path">字符串 目录路径</param>
        /// <returns>true存在，false失败</returns>
        public static bool IsDirectoryExists(string path)
        {
            return System.IO.Directory.Exists(path);
        }
    }
}
