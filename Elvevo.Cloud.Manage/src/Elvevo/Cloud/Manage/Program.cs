using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore;

namespace Elvevo.Cloud.Manage
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateWebHostBuilder(args).Build().Run();
        }

        public static IWebHostBuilder CreateWebHostBuilder(string[] args)
        {
            // The default builder also reads appsettings, environment variables and command-line
            // arguments into the injected configuration, but Startup builds its own.
            return WebHost.CreateDefaultBuilder(args)
                .UseStartup<Startup>()
                .UseUrls("http://127.0.0.1:5400");
        }
    }
}
