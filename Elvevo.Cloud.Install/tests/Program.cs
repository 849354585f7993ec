/*
 * Exercises the installer helpers in Utils and SqlHelp against temporary files, a shell and
 * loopback sockets. Each check prints PASS or FAIL, and the exit code is 0 only when none failed.
 * Rewrite is the shared harness for the config-editing helpers: it writes sample lines to a temp
 * file, runs the helper and reads the result back. ConnValue parses a rewritten line to confirm
 * that its connection string round-trips.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using Elvevo.Cloud.Install.Comm;

// Checks the installer helpers that run off Windows (see README "Installer helpers").
static class Program
{
    /// <summary>
    /// Updated only by Check; Main turns failed into the exit code.
    /// </summary>
    static int passed, failed;

    static void Check(string name, bool ok)
    {
        Console.WriteLine((ok ? "PASS " : "FAIL ") + name);
        if (ok) passed++; else failed++;
    }

    /// <summary>
    /// Returns null when the helper reports failure, so each check treats a false return as
    /// failing; the temp file is deleted either way.
    /// </summary>
    static string[] Rewrite(Func<string, bool> update, params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        bool ok = update(path);
        string[] result = File.ReadAllLines(path);
        File.Delete(path);
        return ok ? result : null;
    }

    // The value that the rewritten config line holds for key in its connection string.
    static string ConnValue(string line, string attribute, string key)
    {
        // Any failure returns null, which never equals an expected value: malformed XML, a missing
        // attribute (parsed as an empty string) or a key absent from the connection string.
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(line);
            // Loading the line as XML decodes entities such as &amp;, and
            // DbConnectionStringBuilder removes connection-string quoting, so the value is
            // compared as it was written.
            return (string)new DbConnectionStringBuilder { ConnectionString = doc.DocumentElement.GetAttribute(attribute) }[key];
        }
        catch (Exception)
        {
            return null;
        }
    }

    static int Main()
    {
        // The expected lines show that spaces around the user and password are trimmed and that
        // rewritten lines lose their indentation, while the untouched line keeps its own.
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

        // A password holding both & and ; survives only if it is XML-escaped and
        // connection-string-quoted; ConnValue reads it back through both layers.
        string[] pwd = Rewrite(p => Utils.UpdateSqlConnStringByAppsettings(p, "10.0.0.5", "sa", "Tom&Jerry;2024"),
            "<add name=\"EsbMysql\" connectionString=\"old\" />",
            "<add key=\"FileDbConnString\" value=\"old\" />");
        Check("UpdateSqlConnStringByAppsettings writes a password with & and ; so that both config lines read it back", pwd != null
            && ConnValue(pwd[0], "connectionString", "password") == "Tom&Jerry;2024"
            && ConnValue(pwd[1], "value", "PWD") == "Tom&Jerry;2024");

        // A stand-in for cmd.exe: sh also runs "a&exit" as a and then exit.
        typeof(Utils).GetField("CmdPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "/bin/sh");
        // A background thread cannot keep the process alive if the command never returns; Join
        // waits at most 10 seconds.
        Thread run = new Thread(() => Utils.RunDotnetExcute("echo done")) { IsBackground = true };
        run.Start();
        Check("RunDotnetExcute returns once its command has run", run.Join(10000));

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

        // A random GUID name under the temp directory gives a path that does not exist.
        Check("a missing config file gives false", !Utils.UpdateSiteMobileByConfig(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "x"));

        // Port 0 makes the OS pick a free port, read back from LocalEndpoint.
        TcpListener open = new TcpListener(IPAddress.Loopback, 0);
        open.Start();
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        // Once this listener stops, nothing listens on its port, so a connect there is refused.
        closed.Stop();
        Check("ConnectionForServer is true for an open port", SqlHelp.ConnectionForServer("127.0.0.1", ((IPEndPoint)open.LocalEndpoint).Port));
        Check("ConnectionForServer is false for a closed port", !SqlHelp.ConnectionForServer("127.0.0.1", closedPort));
        open.Stop();

        // Backlog 0 holds one waiting connection; the next connect's first SYN is dropped and resent
        // after about 1 s, by when the first one has been accepted: an open port that answers slowly.
        TcpListener slow = new TcpListener(IPAddress.Loopback, 0);
        slow.Start(0);
        int slowPort = ((IPEndPoint)slow.LocalEndpoint).Port;
        TcpClient waiting = new TcpClient();
        waiting.Connect(IPAddress.Loopback, slowPort);
        // After 200 ms this accepts the queued connection, freeing the backlog slot for the
        // retried SYN.
        new Thread(() => { Thread.Sleep(200); slow.AcceptTcpClient().Close(); }) { IsBackground = true }.Start();
        Check("ConnectionForServer is true for an open port that answers after about 1 s", SqlHelp.ConnectionForServer("127.0.0.1", slowPort));
        waiting.Close();
        slow.Stop();

        Console.WriteLine(passed + " passed, " + failed + " failed");
        // A nonzero exit code signals that at least one check failed.
        return failed == 0 ? 0 : 1;
    }
}
