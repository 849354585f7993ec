/*
 * Starts the web host: builds a default host wired to Startup, listening only on loopback port
 * 5200, then blocks while it runs.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;

namespace Elvevo.Cloud.RestMobile
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateWebHostBuilder(args)
                .Build().Run();
        }

        public static IWebHostBuilder CreateWebHostBuilder(string[] args) =>
            WebHost.CreateDefaultBuilder(args)
                .UseStartup<Startup>()
                .UseUrls("http://127.0.0.1:5200");
    }
}
