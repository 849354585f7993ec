using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using IISOle;
using System.IO;

namespace Elvevo.Cloud.Install.IISManage
{
    /// <summary>
    /// IIS6功能类
    /// </summary>
    public class UtilForIIS6 : UtilBase, IUtil
    {
        #region 站点操作

        /// <summary>
        /// 创建新站点
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <param name="httpPort">http端口</param>
        /// <param name="httpsPort">https端口</param>
        /// <param name="sslHash">SSL证书hash码</param>
        /// <param name="physicalPath">站点物理目录</param>
        /// <returns>操作结果</returns>
        public int CreateSite(string siteName, int httpPort, int httpsPort, string sslHash, string physicalPath)
        {
            // Stays 0 unless a duplicate name (503), a taken http port (501), a taken https port
            // (502) or an exception (999) is found.
            var result = 0;
            try
            {
                var root = new DirectoryEntry("IIS://localhost/W3SVC");
                // Runs before the scan and swallows its own errors, so a failure to enable the
                // extension never stops the site from being created.
                EnableAspNet4(root);
                var isExist = false;
                var allSiteIds = new List<int>();
                var allHttpPorts = new List<int>();
                var allHttpsPorts = new List<int>();
                // A single pass gathers every site id and port in use and checks for a name clash
                // at the same time; children of other schema classes are skipped.
                foreach (DirectoryEntry entry in root.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    // Site nodes are named by their numeric id, and that id is what the free-id
                    // search below must avoid.
                    var id = Convert.ToInt32(entry.Name);
                    allSiteIds.Add(id);
                    // A site with no binding, or whose binding value is not a single string, gives
                    // null here and so port 0, which never matches because only ports above 0 are
                    // checked.
                    var portStr = entry.Properties["ServerBindings"].Value as string;
                    var port = GetPort(portStr);
                    allHttpPorts.Add(port);
                    portStr = entry.Properties["SecureBindings"].Value as string;
                    port = GetPort(portStr);
                    allHttpsPorts.Add(port);
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    // The name check goes through every site, not just the first match, because
                    // the id and port lists must be complete.
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName)) isExist = true;
                }
                if (!isExist)
                {
                    // An http port of 0 or less means no http binding is wanted, so it is neither
                    // checked nor written.
                    if (httpPort > 0 && allHttpPorts.Contains(httpPort))
                    {
                        result = 501;
                    }
                    else if (httpsPort > 0 && allHttpsPorts.Contains(httpsPort))
                    {
                        result = 502;
                    }
                    else
                    {
                        // Picks the lowest unused id from 1; for example existing ids {1, 2, 4}
                        // give 3. If all ids up to 65535 are taken the loop ends at 65536 and that
                        // value is used.
                        int curId = 1;
                        for (; curId < 65536; curId++)
                        {
                            if (!allSiteIds.Contains(curId))
                            {
                                break;
                            }
                        }

                        var site = root.Children.Add(curId.ToString(), "IIsWebServer");
                        // Bindings use the form ":port:" with empty IP and host header, the same
                        // shape GetPort parses back.
                        if (httpPort > 0) site.Properties["ServerBindings"].Value = string.Format(":{0}:", httpPort);
                        site.Properties["ServerComment"].Value = siteName;
                        // AccessWrite and AccessRead are written through index 0 of the property
                        // collection, which sets the first value of that property.
                        site.Properties["AccessWrite"][0] = false;
                        site.Properties["AccessRead"][0] = true;
                        site.Properties["ServerAutoStart"].Value = "true";
                        if (httpsPort > 0)
                        {
                            // The https binding, SSL flags and certificate hash are only written
                            // when an https port above 0 is given; otherwise the site is http
                            // only.
                            site.Properties["SecureBindings"].Value = string.Format(":{0}:", httpsPort);
                            site.Properties["AccessSSLFlags"][0] = "128";
                            // The hex hash is split into two-character strings; for example
                            // "ab12cd" gives {"ab", "12", "cd"}. An odd length drops the last
                            // character, and a null hash throws here and ends with 999.
                            object[] property = new object[sslHash.Length / 2];
                            for (int i = 0; i < sslHash.Length / 2; i++)
                                property[i] = sslHash.Substring(i * 2, 2);
                            // Clearing first makes the new hash replace any earlier value instead
                            // of being appended to it.
                            site.Properties["SSLCertHash"].Clear();
                            site.Properties["SSLCertHash"].Add(property);
                        }

                        //网站的根虚拟目录须名为“ROOT”，IIS从该节点提供网站的内容
                        var siteRootDir = site.Children.Add("ROOT", "IIsWebVirtualDir");
                        siteRootDir.Properties["Path"].Value = physicalPath;
                        // The ROOT directory is committed before the site's own property changes
                        // are committed.
                        siteRootDir.CommitChanges();

                        site.CommitChanges();
                    }
                }
                else
                {
                    result = 503;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a non-numeric site node name or a binding GetPort cannot
                // parse, ends here with 999.
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 删除站点
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <returns>操作结果</returns>
        public int RemoveSite(string siteName)
        {
            var result = 0;
            try
            {
                // Site removal matches the first IIsWebServer whose ServerComment equals the name;
                // the site and its children are removed from W3SVC.
                var rootEntry = new DirectoryEntry("IIS://localhost/W3SVC");
                DirectoryEntry siteEntry = null;
                foreach (DirectoryEntry entry in rootEntry.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName))
                    {
                        siteEntry = entry;
                        break;
                    }
                }
                if (siteEntry != null)
                {
                    // The removal is committed on the parent W3SVC entry, since that is where the
                    // child list changes.
                    rootEntry.Children.Remove(siteEntry);
                    rootEntry.CommitChanges();
                }
                else
                {
                    // 400 means no site with that ServerComment was found.
                    result = 400;
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        #endregion


        #region 应用程序池操作

        /// <summary>
        /// 创建应用程序池
        /// </summary>
        /// <param name="poolName">应用程序池名称</param>
        /// <returns>操作结果</returns>
        public int CreateAppPool(string poolName)
        {
            var result = 0;
            try
            {
                // Pools live under W3SVC/AppPools and are found by node name, not by a comment
                // property.
                var appPoolTable = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                bool isExist = false;
                foreach (DirectoryEntry entry in appPoolTable.Children)
                {
                    // Both the name and the IIsApplicationPool class must match, so a node of
                    // another class with the same name does not block creation.
                    if (entry.Name.EqualsEx(poolName) && entry.SchemaClassName.EqualsEx("IIsApplicationPool"))
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    // The pool is created with default settings; only its name is set.
                    var entry = appPoolTable.Children.Add(poolName, "IIsApplicationPool");

                    entry.CommitChanges();
                }
                else
                {
                    // 504 means a pool with that name already exists.
                    result = 504;
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 删除应用程序池
        /// </summary>
        /// <param name="poolName">应用程序池名称</param>
        /// <returns>操作结果</returns>
        public int RemoveAppPool(string poolName)
        {
            var result = 0;
            try
            {
                // Removal uses the same name and class match as CreateAppPool, so it only deletes
                // real pool nodes.
                var appPoolTable = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                DirectoryEntry poolEntry = null;
                foreach (DirectoryEntry entry in appPoolTable.Children)
                {
                    if (entry.Name.EqualsEx(poolName) && entry.SchemaClassName.EqualsEx("IIsApplicationPool"))
                    {
                        poolEntry = entry;
                        break;
                    }
                }
                if (poolEntry != null)
                {
                    // Committing on the AppPools entry applies the removal of the child pool.
                    appPoolTable.Children.Remove(poolEntry);
                    appPoolTable.CommitChanges();
                }
                else
                {
                    // 401 means no pool with that name was found.
                    result = 401;
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        #endregion

        /// <summary>
        /// 创建虚拟目录
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <param name="virtualPath">虚拟目录路径</param>
        /// <param name="physicalPath">物理路径</param>
        /// <param name="enableAllMimeTypes">启用所有mime类型</param>
        /// <returns>操作结果</returns>
        public int CreateDir(string siteName, String virtualPath, String physicalPath, Boolean enableAllMimeTypes)
        {
            var result = 0;
            try
            {
                // The site is located by ServerComment first. Its numeric id is then used to open
                // the site's ROOT node, under which its directories are served.
                var rootEntry = new DirectoryEntry("IIS://localhost/W3SVC");
                DirectoryEntry siteEntry = null;
                foreach (DirectoryEntry entry in rootEntry.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName))
                    {
                        siteEntry = entry;
                        break;
                    }
                }
                if (siteEntry != null)
                {
                    // The site's ROOT node is opened by path from the numeric site id found above.
                    var siteRoot = new DirectoryEntry(String.Format("IIS://localhost/W3SVC/{0}/ROOT", siteEntry.Name));
                    var isExist = false;
                    foreach (DirectoryEntry entry in siteRoot.Children)
                    {
                        if (!entry.SchemaClassName.EqualsEx("IIsWebVirtualDir")) continue;
                        // The leading character of virtualPath is stripped, so "/docs" is looked
                        // up as "docs"; an empty virtualPath throws in Substring and ends with
                        // 999.
                        if (entry.Name.Equals(virtualPath.Substring(1)))
                        {
                            isExist = true;
                            break;
                        }
                    }
                    // Only IIsWebVirtualDir children are checked here, so an IIsWebDirectory of
                    // the same name does not count as a clash.
                    if (!isExist)
                    {
                        var customDir = siteRoot.Children.Add(virtualPath.Substring(1), "IIsWebVirtualDir");
                        customDir.Properties["Path"][0] = physicalPath;
                        customDir.Properties["AppFriendlyName"][0] = virtualPath.Substring(1);
                        customDir.Properties["AccessRead"][0] = true;
                        customDir.Properties["AccessScript"][0] = true;
                        // When enabled, the directory's MIME map is replaced by a single wildcard
                        // entry that serves every extension as text/plain.
                        if (enableAllMimeTypes)
                        {
                            var mimeMap = new IISOle.MimeMapClass
                            {
                                Extension = "*",
                                MimeType = "text/plain"
                            };
                            // Clearing first removes any MIME entries already on this node before
                            // the wildcard entry is added.
                            customDir.Properties["MIMEMap"].Clear();
                            customDir.Properties["MIMEMap"].Add(mimeMap);
                        }
                        customDir.CommitChanges();
                        // The new directory is committed first, then its parent ROOT node.
                        siteRoot.CommitChanges();
                    }
                    else
                    {
                        // 505 means a virtual directory with that name already exists under the
                        // site's ROOT.
                        result = 505;
                    }
                }
                else
                {
                    result = 400;
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 删除虚拟目录
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <param name="virtualPath">虚拟目录路径</param>
        /// <returns>操作结果</returns>
        public int RemoveDir(string siteName, string virtualPath)
        {
            // Directory removal shares RemoveApp's lookup, which removes either an
            // IIsWebVirtualDir or an IIsWebDirectory with the given name.
            return RemoveApp(siteName, virtualPath);
        }

        /// <summary>
        /// 创建一个新的应用程序
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <param name="virtualPath">虚拟目录路径</param>
        /// <param name="physicalPath">物理路径</param>
        /// <param name="poolName">应用程序池名称</param>
        /// <param name="useSsl">启用ssl</param>
        /// <returns>操作结果</returns>
        public int CreateApp(string siteName, string virtualPath, string physicalPath, string poolName, bool useSsl)
        {
            var result = 0;
            try
            {
                var rootEntry = new DirectoryEntry("IIS://localhost/W3SVC");
                // As in CreateSite, the ASP.NET 4 extension is enabled first, and any error from
                // that step is ignored.
                EnableAspNet4(rootEntry);
                DirectoryEntry siteEntry = null;
                foreach (DirectoryEntry entry in rootEntry.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName))
                    {
                        siteEntry = entry;
                        break;
                    }
                }
                if (siteEntry != null)
                {
                    var siteRoot = new DirectoryEntry(String.Format("IIS://localhost/W3SVC/{0}/ROOT", siteEntry.Name));
                    var isExist = false;
                    foreach (DirectoryEntry entry in siteRoot.Children)
                    {
                        // Unlike CreateDir, both plain web directories and virtual directories
                        // count as a clash here.
                        if (!entry.SchemaClassName.EqualsEx("IIsWebDirectory") && !entry.SchemaClassName.EqualsEx("IIsWebVirtualDir")) continue;
                        if (entry.Name.Equals(virtualPath.Substring(1)))
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)
                    {
                        //建立站点虚拟目录
                        var customDir = siteRoot.Children.Add(virtualPath.Substring(1), "IIsWebVirtualDir");
                        customDir.Properties["Path"][0] = physicalPath;
                        customDir.Properties["AppFriendlyName"][0] = virtualPath.Substring(1);
                        customDir.Properties["AccessRead"][0] = true;
                        customDir.Properties["AccessWrite"][0] = false;
                        customDir.Properties["AccessScript"][0] = true;
                        // An empty or null pool name leaves AppPoolId unset on this node; the name
                        // is written as given, without checking that such a pool exists.
                        if (!poolName.IsNullOrEmpty())
                            customDir.Properties["AppPoolId"].Value = poolName;
                        if (useSsl)
                            customDir.Properties["AccessSSLFlags"][0] = 8;
                        var ReferenceDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

                        // A wildcard script map ("extension,path,flags") hands every request to
                        // ASP.NET 4. The path is built from the Windows folder. For example,
                        // C:\Windows gives
                        // *,C:\Windows\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll,0.
                        string StrPath =string.Format(@"*,{0}\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll,0",ReferenceDirectory);
                        // Add appends the wildcard map to the ScriptMaps values already present on
                        // this node rather than replacing them.
                        customDir.Properties["ScriptMaps"].Add(StrPath);
                        // The AppCreate2 metabase method turns the new virtual directory into an
                        // application; it is invoked before the commits below.
                        customDir.Invoke("AppCreate2", new object[] { true });
                        customDir.CommitChanges();
                        // The application node is committed first, then the site's ROOT node.
                        siteRoot.CommitChanges();
                    }
                    else
                    {
                        // 505 means a directory or virtual directory with that name already exists
                        // under ROOT.
                        result = 505;
                    }
                }
                else
                {
                    result = 400;
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 删除应用程序
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <param name="virtualPath">虚拟目录路径</param>
        /// <returns>操作结果</returns>
        public int RemoveApp(string siteName, string virtualPath)
        {
            var result = 0;
            try
            {
                var rootEntry = new DirectoryEntry("IIS://localhost/W3SVC");
                DirectoryEntry siteEntry = null;
                foreach (DirectoryEntry entry in rootEntry.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName))
                    {
                        siteEntry = entry;
                        break;
                    }
                }
                if (siteEntry != null)
                {
                    // The application is looked up under the site's ROOT node, opened by the
                    // site's numeric id.
                    var siteRoot = new DirectoryEntry(String.Format("IIS://localhost/W3SVC/{0}/ROOT", siteEntry.Name));
                    DirectoryEntry appEntry = null;
                    foreach (DirectoryEntry entry in siteRoot.Children)
                    {
                        if (!entry.SchemaClassName.EqualsEx("IIsWebDirectory") && !entry.SchemaClassName.EqualsEx("IIsWebVirtualDir")) continue;
                        // This lookup compares with EqualsEx, after stripping the leading
                        // character of virtualPath as CreateApp does.
                        if (entry.Name.EqualsEx(virtualPath.Substring(1)))
                        {
                            appEntry = entry;
                            break;
                        }
                    }
                    if (appEntry != null)
                    {
                        // Removing the child and committing on ROOT deletes the application's
                        // metabase node; the physical folder is not touched.
                        siteRoot.Children.Remove(appEntry);
                        siteRoot.CommitChanges();
                    }
                    else
                    {
                        // 402 means the site exists but has no directory or application with that
                        // name; 400 below means the site itself was not found.
                        result = 402;
                    }
                }
                else
                {
                    result = 400;
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 检查网站是否存在
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <returns>是否存在</returns>
        public int SiteExist(string siteName)
        {
            // Starts at 400 (not found) and becomes 503 when a site with that ServerComment
            // exists; 999 on error.
            var result = 400;
            try
            {
                var root = new DirectoryEntry("IIS://localhost/W3SVC");
                foreach (DirectoryEntry entry in root.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName))
                    {
                        result = 503;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 设置证书
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <param name="sslHash">ssl证书hash码</param>
        /// <returns>操作结果</returns>
        public int SetCertificate(string siteName, string sslHash)
        {
            var result = 0;
            try
            {
                var rootEntry = new DirectoryEntry("IIS://localhost/W3SVC");
                DirectoryEntry siteEntry = null;
                foreach (DirectoryEntry entry in rootEntry.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName))
                    {
                        siteEntry = entry;
                        break;
                    }
                }
                if (siteEntry != null)
                {
                    // The hash is split into two-character strings the same way CreateSite does;
                    // for example "0a1b" gives {"0a", "1b"}.
                    object[] property = new object[sslHash.Length / 2];
                    for (int i = 0; i < sslHash.Length / 2; i++)
                        property[i] = sslHash.Substring(i * 2, 2);
                    // Clearing before adding replaces the site's previous certificate hash.
                    siteEntry.Properties["SSLCertHash"].Clear();
                    siteEntry.Properties["SSLCertHash"].Add(property);
                    siteEntry.CommitChanges();
                }
                else
                {
                    result = 400;
                }
            }
            catch(Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 设置端口
        /// </summary>
        /// <param name="siteName">站点标识名</param>
        /// <param name="httpPort">http端口</param>
        /// <param name="httpsPort">https端口</param>
        /// <returns>操作结果</returns>
        public int SetPort(string siteName, int httpPort, int httpsPort)
        {
            var result = 0;
            try
            {
                var rootEntry = new DirectoryEntry("IIS://localhost/W3SVC");
                DirectoryEntry siteEntry = null;
                foreach (DirectoryEntry entry in rootEntry.Children)
                {
                    if (!entry.SchemaClassName.EqualsEx("IIsWebServer")) continue;
                    var str = Convert.ToString(entry.Properties["ServerComment"].Value);
                    if (!str.IsNullOrEmpty() && str.EqualsEx(siteName))
                    {
                        siteEntry = entry;
                        break;
                    }
                }
                if (siteEntry != null)
                {
                    // Each port is only rewritten when above 0, so passing 0 keeps the current
                    // binding; ports are not checked against other sites as CreateSite does.
                    if (httpPort > 0) siteEntry.Properties["ServerBindings"].Value = string.Format(":{0}:", httpPort);
                    if (httpsPort > 0) siteEntry.Properties["SecureBindings"].Value = string.Format(":{0}:", httpsPort);
                    // A single commit applies both binding changes to the site node.
                    siteEntry.CommitChanges();
                }
                else
                {
                    result = 400;
                }
            }
            catch (Exception ex)
            {
                result = 999;
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 从IIS站点字符串中解析出port端口，格式为":port:ip"
        /// </summary>
        /// <param name="binding">站点信息字符串</param>
        /// <returns>端口</returns>
        protected int GetPort(string binding)
        {
            // Null or empty bindings give 0, which callers treat as no port.
            if (binding.IsNullOrEmpty()) return 0;
            var s = -1;
            var e = -1;
            // The port is read between the first and second colon; for example ":8080:" gives s =
            // 0 and e = 5, so Substring(1, 4) is "8080".
            s = binding.IndexOf(":");
            e = binding.IndexOf(":", s + 1);
            // If there is no second colon, e is -1 and Substring throws; the exception reaches the
            // caller's catch, which returns 999.
            var port = binding.Substring(s + 1, e - s - 1);
            return Convert.ToInt32(port);
        }

        /// <summary>
        /// 启用ASP.NET 4.0
        /// </summary>
        /// <param name="siteEntry">站点节点</param>
        protected void EnableAspNet4(DirectoryEntry siteEntry)
        {
            try
            {
                // Asks the W3SVC node to allow the "ASP.NET v4.0.30319" web service extension; any
                // error, for example when that extension is not registered, is swallowed so
                // callers continue.
                siteEntry.Invoke("EnableWebServiceExtension", new object[] { "ASP.NET v4.0.30319" });
            }
            catch { }
        }
    }
}
