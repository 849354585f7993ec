/*
 * Starts the web host with default ASP.NET Core settings and Startup, listening only on loopback
 * port 5300, and blocks until the host shuts down.
 */
using System;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;

namespace Elvevo.Cloud.Console
{
    public class Program
    {
        public static void Main(string[] args)
        {
          CreateWebHostBuilder(args).Build().Run();
        }

        public static IWebHostBuilder CreateWebHostBuilder(string[] args) =>
          Microsoft.AspNetCore.WebHost.CreateDefaultBuilder(args)
            .UseStartup<Startup>()
            .UseUrls("http://127.0.0.1:5300");
    }
}
