/*
 * Starts the web host with the default builder settings, uses Startup for services and the request
 * pipeline, and listens on one fixed local address set by UseUrls.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;

namespace Elvevo.Cloud.RestWeb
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
                .UseUrls("http://127.0.0.1:5100");
    }
}
