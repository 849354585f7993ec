/*
 * Manages IIS sites, application pools, applications, virtual directories, binding ports and HTTPS
 * certificate hashes through Microsoft.Web.Administration. Each public method creates its own
 * ServerManager and finds items by scanning collections for the first match. It then changes the
 * configuration and calls CommitChanges, so nothing persists between calls. Results are int codes
 * instead of exceptions. The code is 0 when nothing stops the change, 400 to 404 when a site,
 * pool, application, root application or directory is not found, and 501 to 506 when a name, path
 * or port is already taken. Any exception gives 999, with its message written to the console.
 * SiteExist uses 503 for found and 400 for absent. CreateSite first creates a pool named like the
 * site and makes it the site's default pool.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using System.Net;
using System.Net.Sockets;
using Microsoft.Web.Administration;
namespace Elvevo.Cloud.Install.IISManage
{
    /// <summary>
    /// IIS7管理工具
    /// <remarks>
    /// <para>注意：</para>
    /// <para>所有参数皆在前台检验（非空、格式）</para>
    /// </remarks>
    /// </summary>
    public class UtilForIIS7 : UtilBase, IUtil
    {
        #region Public methods

        /// <summary>
        /// 创建站点
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="httpPort">http端口</param>
        /// <param name="httpsPort">https端口</param>
        /// <param name="sslHash">证书Hash值</param>
        /// <param name="physicalPath">站点实际路径</param>
        /// <returns>int类型错误代码</returns>
        public int CreateSite(string siteName, int httpPort, int httpsPort, string sslHash, string physicalPath)
        {
            // CreateAppPool(siteName) runs first and commits on its own. Its return code is not
            // read, so an existing pool with that name (504) does not stop site creation; the new
            // site then uses that existing pool. The pool stays even if the rest of this method
            // fails.
            int ret = 0;
            try
            {
                //创建应用程序池
                CreateAppPool(siteName);
                //创建站点
                ServerManager sm = new ServerManager();
                //检测站点名称、端口是否重复
                bool siteNameMatched = false; //站点名称
                List<int> arrHttpPorMatched = new List<int>(); //http端口
                List<int> arrHttpsPortMatched = new List<int>(); //https端口
                // Ports in use are gathered from every site, with HTTP and HTTPS kept in separate
                // lists, so a port is only checked against bindings of the same protocol. For
                // example, if another site has HTTP 8080, httpPort 8080 gives 501, while httpsPort
                // 8080 with httpPort 0 passes the checks.
                foreach (Site s in sm.Sites)
                {
                    foreach (Binding b in s.Bindings)
                    {
                        if (b.Protocol.EqualsEx(HttpBindingInfo.HTTP))
                            arrHttpPorMatched.Add(b.EndPoint.Port); //端口已经占用
                        else if (b.Protocol.EqualsEx(HttpBindingInfo.HTTPS))
                            arrHttpsPortMatched.Add(b.EndPoint.Port); //端口已经占用
                    }

                    // The name check runs after the binding loop for each site, so all ports are
                    // collected even when the name matches an early site.
                    if (s.Name.EqualsEx(siteName))
                        siteNameMatched = true; //名称被占用
                }

                // The name is checked before ports, so a taken name gives 503 even if a port also
                // collides, and an HTTP collision (501) is reported before an HTTPS one (502).
                if (!siteNameMatched) //站点名称没被占用
                {
                    // 端口被占用
                    if (httpPort > 0 && arrHttpPorMatched.Contains(httpPort))
                        ret = 501;
                    else if (httpsPort > 0 && arrHttpsPortMatched.Contains(httpsPort))
                        ret = 502;
                    else
                    { //端口没被占用

                        Site siteMaster = null;
                        // With httpPort above 0 the site is created with an HTTP binding. An HTTPS
                        // binding is added only when httpsPort is also above 0; its certificate
                        // hash comes from HexString2Bytes(sslHash), and the certificate store is
                        // named "My". Otherwise the site is created with only an HTTPS binding on
                        // httpsPort and the certificate hash, and no store name is given.
                        if (httpPort > 0)//默认端口为HTTP
                        {
                            //创建站点
                            siteMaster = sm.Sites.Add(siteName, physicalPath, httpPort);
                            if (httpsPort > 0)//额外设置SSL
                                //添加HTTPS绑定
                                siteMaster.Bindings.Add(string.Format(HttpBindingInfo.BINDING_FORMAT, httpsPort), HexString2Bytes(sslHash), "My");
                        }
                        else//HTTPS为默认端口
                            siteMaster = sm.Sites.Add(siteName, string.Format(HttpBindingInfo.BINDING_FORMAT, httpsPort), physicalPath, HexString2Bytes(sslHash));

                        // The site starts with the server and has logging off. Its application
                        // default pool is the one named like the site, so applications added later
                        // without a pool use it.
                        siteMaster.ServerAutoStart = true;
                        siteMaster.LogFile.Enabled = false;
                        siteMaster.ApplicationDefaults.ApplicationPoolName = siteName;
                        // The site and all its settings are written in this one commit; if
                        // anything above throws, none of the site changes are saved.
                        sm.CommitChanges();
                    }
                }
                else//站点名称被占用
                    ret = 503;
            }
            catch (System.Exception ex)
            {
                // Any exception, from ServerManager or from HexString2Bytes, collapses to 999, and
                // only its message is printed.
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 删除站点
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <returns>int类型错误代码</returns>
        public int RemoveSite(string siteName)
        {
            int ret = 0;
            try
            {
                ServerManager sm = new ServerManager();
                Site siteMaster = null;
                // Only the first site whose name matches is removed. Its pool of the same name is
                // left in place, so RemoveAppPool has to be called separately.
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        siteMaster = s;
                        break;
                    }
                }

                if (siteMaster != null)
                {
                    sm.Sites.Remove(siteMaster);
                    sm.CommitChanges();
                }
                else
                    ret = 400;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 创建应用程序池
        /// </summary>
        /// <param name="poolName">应用程序池名称</param>
        /// <returns>int类型错误代码</returns>
        public int CreateAppPool(string poolName)
        {
            int ret = 0;
            try
            {
                ServerManager sm = new ServerManager();
                //检测应用程序池
                bool poolNameMatched = false; //应用程序池名称
                // If a pool with that name exists, it is left untouched, including its settings,
                // and 504 is returned.
                foreach (ApplicationPool p in sm.ApplicationPools)
                {
                    if (p.Name.EqualsEx(poolName))
                    {
                        poolNameMatched = true;
                        break;
                    }
                }

                if (!poolNameMatched)//应用程序池名称没被占用
                {
                    ApplicationPool pool = sm.ApplicationPools.Add(poolName);
                    pool.ManagedRuntimeVersion = "";
                    // Integrated pipeline mode and a queue length of 10000 are applied only to a
                    // newly added pool, before its commit.
                    pool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                    pool.QueueLength =  10000;
                    sm.CommitChanges();
                }
                else//应用程序池名称被占用
                    ret = 504;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 删除应用程序池
        /// </summary>
        /// <param name="poolName">应用程序池名称</param>
        /// <returns>int类型错误代码</returns>
        public int RemoveAppPool(string poolName)
        {
            int ret = 0;
            try
            {
                ServerManager sm = new ServerManager();
                ApplicationPool poolMaster = null;
                foreach (ApplicationPool p in sm.ApplicationPools)
                {
                    if (p.Name.EqualsEx(poolName))
                    {
                        poolMaster = p;
                        break;
                    }
                }

                // An unknown pool name gives 401, and nothing is committed.
                if (poolMaster != null)
                {
                    sm.ApplicationPools.Remove(poolMaster);
                    sm.CommitChanges();
                }
                else
                    ret = 401;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 创建虚、物理路径
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="virtualPath">虚拟路径</param>
        /// <param name="physicalPath">物理路径</param>
        /// <param name="enableAllMimeTypes">是否开启静态MIME</param>
        /// <returns>int类型错误代码</returns>
        public int CreateDir(string siteName, string virtualPath, string physicalPath, bool enableAllMimeTypes)
        {
            int ret = 0;
            try
            {
                //检测
                ServerManager sm = new ServerManager();
                //查找站点
                Site siteMaster = null;
                // The lookup goes from site to root application to directory. A missing site gives
                // 400, a missing root application gives 403, and an existing directory path gives
                // 506.
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        siteMaster = s;
                        break;
                    }
                }
                if (siteMaster != null)
                {
                    //查找根应用程序
                    Application appMaster = null;
                    foreach (Application a in siteMaster.Applications)
                    {
                        // The directory can only be placed under the application whose path equals
                        // UiAppPath.ROOT_MASTER. Application paths are matched with case-sensitive
                        // String.Equals, while names and directory paths go through EqualsEx.
                        if (a.Path.Equals(UiAppPath.ROOT_MASTER))
                        {
                            appMaster = a;
                            break;
                        }
                    }
                    if (appMaster != null)
                    {
                        bool findDirExist = false;
                        foreach (VirtualDirectory d in appMaster.VirtualDirectories)
                        {
                            if (d.Path.EqualsEx(virtualPath))
                            {
                                findDirExist = true;
                                break;
                            }
                        }
                        if (!findDirExist)
                        {
                            // The directory is created only under the root application, with
                            // physicalPath stored as given. The commit follows at once, so an Add
                            // that throws saves nothing.
                            appMaster.VirtualDirectories.Add(virtualPath, physicalPath);
                            sm.CommitChanges();
                        }
                        else
                            ret = 506;
                    }
                    else
                        ret = 403;
                }
                else
                    ret = 400;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 删除虚、物理路径
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="virtualPath">虚拟路径</param>
        /// <returns>int类型错误代码</returns>
        public int RemoveDir(string siteName, string virtualPath)
        {
            int ret = 0;
            try
            {
                //检测
                ServerManager sm = new ServerManager();
                //查找站点
                Site siteMaster = null;
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        siteMaster = s;
                        break;
                    }
                }

                if (siteMaster != null)
                {
                    //查找根应用程序
                    Application appMaster = null;
                    foreach (Application a in siteMaster.Applications)
                    {
                        if (a.Path.Equals(UiAppPath.ROOT_MASTER))
                        {
                            appMaster = a;
                            break;
                        }
                    }
                    if (appMaster != null)
                    {
                        VirtualDirectory dir = null;
                        // The lookup uses the same chain as CreateDir. A directory path not found
                        // under the root application gives 404, and only the first match is
                        // removed.
                        foreach (VirtualDirectory d in appMaster.VirtualDirectories)
                        {
                            if (d.Path.EqualsEx(virtualPath))
                            {
                                dir = d;
                                break;
                            }
                        }

                        if (dir != null)
                        {
                            appMaster.VirtualDirectories.Remove(dir);
                            sm.CommitChanges();
                        }
                        else
                            ret = 404;
                    }
                    else
                        ret = 403;
                }
                else
                    ret = 400;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 创建应用程序
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="virtualPath">虚拟路径</param>
        /// <param name="physicalPath">物理路径</param>
        /// <param name="poolName">应用程序池名称</param>
        /// <param name="useSsl">是否启用SSL</param>
        /// <returns>int类型错误代码</returns>
        public int CreateApp(string siteName, string virtualPath, string physicalPath, string poolName, bool useSsl)
        {
            int ret = 0;
            try
            {
                //检测
                ServerManager sm = new ServerManager();
                //查找站点
                Site siteMaster = null;
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        siteMaster = s;
                        break;
                    }
                }

                if (siteMaster != null)
                {
                    bool findExistApp = false;
                    // Application paths are compared exactly with String.Equals; a path that
                    // already exists gives 505 and nothing is changed.
                    foreach (Application a in siteMaster.Applications)
                    {
                        if (a.Path.Equals(virtualPath))
                        {
                            findExistApp = true;
                            break;
                        }
                    }
                    if (!findExistApp)
                    {
                        //创建应用程序
                        Application appNew = siteMaster.Applications.Add(virtualPath, physicalPath);
                        // A null or empty poolName leaves the pool unset, so the application takes
                        // the site's default pool. For a site made by CreateSite, that is the pool
                        // named like the site.
                        if (!poolName.IsNullOrEmpty())
                            appNew.ApplicationPoolName = poolName;
                        //是否启用ssl通道
                        if (useSsl)
                        {
                            // The configuration comes from the same ServerManager, so the access
                            // section change is saved by the same CommitChanges as the new
                            // application.
                            Configuration config = sm.GetApplicationHostConfiguration();
                            // The location path "site" + appPath (appPath starts with "/", so
                            // "Default/app") scopes the access section to this
                            // application only, leaving the rest of the site unchanged. It has to
                            // be set before CommitChanges so that the application and its flags
                            // are saved together.
                            ConfigurationSection sslSection = config.GetSection(
                                "system.webServer/security/access",
                                string.Format("{0}{1}",
                                    siteMaster.Name,
                                    appNew.Path));
                            sslSection["sslFlags"] = 8;// sslNegotiateCert    
                        }
                        // A single commit saves both the new application and, when useSsl is set,
                        // its sslFlags.
                        sm.CommitChanges();
                    }
                    else
                        ret = 505;
                }
                else
                    ret = 400;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 删除应用程序
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="virtualPath">虚拟路径</param>
        /// <returns>int类型错误代码</returns>
        public int RemoveApp(string siteName, string virtualPath)
        {
            int ret = 0;
            try
            {
                //检测
                ServerManager sm = new ServerManager();
                //查找站点
                Site siteMaster = null;
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        siteMaster = s;
                        break;
                    }
                }

                if (siteMaster != null)
                {
                    Application appMaster = null;
                    // The application is matched by exact path. A missing one gives 402, and a
                    // missing site gives 400.
                    foreach (Application a in siteMaster.Applications)
                    {
                        if (a.Path.Equals(virtualPath))
                        {
                            appMaster = a;
                            break;
                        }
                    }

                    if (appMaster != null)
                    {
                        siteMaster.Applications.Remove(appMaster);
                        sm.CommitChanges();
                    }
                    else
                        ret = 402;
                }
                else
                    ret = 400;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 检测站点是否存在
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <returns>int类型代码，存在返回503，不存在返回400</returns>
        public int SiteExist(string siteName)
        {
            // The code starts at 400 and changes to 503 only if a site name matches, so an empty
            // server gives 400. 503 is the same code CreateSite returns for a taken name.
            int ret = 400;
            try
            {
                ServerManager sm = new ServerManager();
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        ret = 503;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 设置站点SSL-Hash
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="sslHash">签名值</param>
        /// <returns>int类型错误代码</returns>
        public int SetCertificate(string siteName, string sslHash)
        {
            int ret = 0;
            try
            {
                ServerManager sm = new ServerManager();
                //查找站点
                Site siteMaster = null;
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        siteMaster = s;
                        break;
                    }
                }
                //修改ssl签名hash
                if (siteMaster != null)
                {
                    // Only the first HTTPS binding gets the new hash, and the commit happens
                    // inside the loop before the break. A site with no HTTPS binding is not
                    // changed, yet the method still returns 0.
                    foreach (Binding b in siteMaster.Bindings)
                    {
                        if (b.Protocol.EqualsEx(HttpBindingInfo.HTTPS))
                        {
                            b.CertificateHash = HexString2Bytes(sslHash);
                            sm.CommitChanges();
                            break;
                        }
                    }
                }
                else
                    ret = 400;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 设置站点端口
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="httpPort">http端口</param>
        /// <param name="httpsPort">https端口</param>
        /// <returns>int类型错误代码</returns>
        public int SetPort(string siteName, int httpPort, int httpsPort)
        {
            int ret = 0;
            try
            {
                ServerManager sm = new ServerManager();
                Site siteMaster = null;
                //查找站点
                foreach (Site s in sm.Sites)
                {
                    if (s.Name.EqualsEx(siteName))
                    {
                        siteMaster = s;
                        break;
                    }
                }

                //修改绑定端口
                if (siteMaster != null)
                {
                    // Each HTTP binding is rewritten when httpPort is above 0, and each HTTPS
                    // binding when httpsPort is above 0. The whole BindingInformation string is
                    // replaced by the BINDING_FORMAT output. Unlike CreateSite, other sites are
                    // not checked for the same port. For example, httpPort 0 and httpsPort 8443
                    // changes only the HTTPS bindings.
                    foreach (Binding b in siteMaster.Bindings)
                    {
                        if (httpPort > 0 && b.Protocol.EqualsEx(HttpBindingInfo.HTTP))
                            b.BindingInformation = string.Format(HttpBindingInfo.BINDING_FORMAT, httpPort);

                        if (httpsPort > 0 && b.Protocol.EqualsEx(HttpBindingInfo.HTTPS))
                            b.BindingInformation = string.Format(HttpBindingInfo.BINDING_FORMAT, httpsPort);
                    }

                    // The commit runs even when no binding matched, and the result is still 0.
                    sm.CommitChanges();
                }
                else
                    ret = 400;
            }
            catch (System.Exception ex)
            {
                ret = 999;
                System.Console.WriteLine(ex.Message);
            }
            return ret;
        }

        #endregion
    }
}
