/*
 * Exercises the install helpers once against throwaway data. It calls SqlHelp.ConnectionForServer
 * on a loopback port while a listener holds it and again after the listener stops, then rewrites
 * three sample config files in a temp folder, prints them, and deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Elvevo.Cloud.Install.Comm;

class Example
{
    static void Main()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int open = ((IPEndPoint)listener.LocalEndpoint).Port;
        Console.WriteLine("open port:   " + SqlHelp.ConnectionForServer("127.0.0.1", open));
        listener.Stop();
        Console.WriteLine("closed port: " + SqlHelp.ConnectionForServer("127.0.0.1", open));

        string dir = Path.Combine(Path.GetTempPath(), "elvevo-example");
        Directory.CreateDirectory(dir);
        string web = Path.Combine(dir, "Web.config"), wap = Path.Combine(dir, "Wap.config");
        File.WriteAllLines(web, new[] {
            "<add name=\"EsbMysql\" connectionString=\"\" />",
            "<add key=\"FileDbConnString\" value=\"\" />",
            "<add key=\"device_api_domain\" value=\"\" />" });
        File.WriteAllText(wap, "<add key=\"wapip\" value=\"\"/>");
        // Each rewriter prints True because its file exists. Web.config has no OrgMysql line, so
        // only EsbMysql, FileDbConnString and device_api_domain change.
        Console.WriteLine(Utils.UpdateSqlConnStringByAppsettings(web, "10.0.0.5", "sa", "pw")
            + " " + Utils.UpdateSiteUrlByAppsettings(web, "cloud.example")
            + " " + Utils.UpdateSiteMobileByConfig(wap, "10.0.0.6"));
        Console.Write(File.ReadAllText(web) + File.ReadAllText(wap));

        Console.WriteLine("exists: " + Utils.IsDirectoryExists(dir));
        Utils.DelDirectory(dir);
        Console.WriteLine("exists after DelDirectory: " + Utils.IsDirectoryExists(dir));
    }
}
