using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Elvevo.Cloud.Install.Comm;

// Checks the installer helpers that run off Windows (see README "Installer helpers").
static class Program
{
    static int passed, failed;

    static void Check(string name, bool ok)
    {
        Console.WriteLine((ok ? "PASS " : "FAIL ") + name);
        if (ok) passed++; else failed++;
    }

    static string[] Rewrite(Func<string, bool> update, params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        bool ok = update(path);
        string[] result = File.ReadAllLines(path);
        File.Delete(path);
        return ok ? result : null;
    }

    static int Main()
    {
        string[] sql = Rewrite(p => Utils.UpdateSqlConnStringByAppsettings(p, "10.0.0.5", " sa ", " pw "),
            "  <add name=\"EsbMysql\" connectionString=\"old\" />",
            "  <add name=\"OrgMysql\" connectionString=\"old\" />",
            "  <add key=\"FileDbConnString\" value=\"old\" />",
            "  <add key=\"other\" value=\"kept\" />");
        Check("UpdateSqlConnStringByAppsettings rewrites EsbMysql, OrgMysql and FileDbConnString, keeps other lines", sql != null
            && sql[0] == "<add name=\"EsbMysql\" connectionString=\"server=10.0.0.5;port=3306;sslmode=none;persistsecurityinfo=True;database=elvevo_io;uid=sa;password=pw;pooling=true;charset=utf8;allowuservariables=True\" providerName=\"MySql.Data.MySqlClient\" />"
            && sql[1] == "<add name=\"OrgMysql\" connectionString=\"server=10.0.0.5;port=3306;sslmode=none;persistsecurityinfo=True;database=elvevo_org;uid=sa;password=pw;pooling=true;charset=utf8;allowuservariables=True\" providerName=\"MySql.Data.MySqlClient\" />"
            && sql[2] == "<add key=\"FileDbConnString\" value=\"Data Source=10.0.0.5;Initial Catalog=txyc_fileset; UID=sa; PWD=pw;pooling=true;Connect Timeout=8\" />"
            && sql[3] == "  <add key=\"other\" value=\"kept\" />");

        string[] url = Rewrite(p => Utils.UpdateSiteUrlByAppsettings(p, "cloud.example:8080"),
            "<add key=\"device_api_domain\" value=\"old\" />",
            "<add key=\"file_auth_upload_url\" value=\"old\" />",
            "<add key=\"iofile_site_url\" value=\"old\" />");
        Check("UpdateSiteUrlByAppsettings rewrites the three site-url keys", url != null
            && url[0] == "<add key=\"device_api_domain\" value=\"http://cloud.example:8080\" />"
            && url[1] == "<add key=\"file_auth_upload_url\" value=\"http://cloud.example:8080/proxyfile.ashx?action=authUpload\" />"
            && url[2] == "<add key=\"iofile_site_url\" value=\"http://cloud.example:8080/iofile.cmd\" />");

        string[] wap = Rewrite(p => Utils.UpdateSiteMobileByConfig(p, "10.0.0.6"), "<add key=\"wapip\" value=\"old\"/>");
        Check("UpdateSiteMobileByConfig sets wapip to host:70", wap != null && wap[0] == "<add key=\"wapip\" value=\"10.0.0.6:70\"/>");

        Check("a missing config file gives false", !Utils.UpdateSiteMobileByConfig(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "x"));

        // The given 10 ms wait can miss an open port on a busy machine, and a closed port could then
        // pass on the timeout alone; 2 s lets every attempt finish, so the result comes from the connect.
        typeof(SqlHelp).GetField("remoteTimeout", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 2000);
        TcpListener open = new TcpListener(IPAddress.Loopback, 0);
        open.Start();
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        Check("ConnectionForServer is true for an open port", SqlHelp.ConnectionForServer("127.0.0.1", ((IPEndPoint)open.LocalEndpoint).Port));
        Check("ConnectionForServer is false for a closed port", !SqlHelp.ConnectionForServer("127.0.0.1", closedPort));
        open.Stop();

        Console.WriteLine(passed + " passed, " + failed + " failed");
        return failed == 0 ? 0 : 1;
    }
}
