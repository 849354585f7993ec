// Stand-in for EnyimMemcachedCore that speaks memcached's text protocol: service and app registration.
using System;
using Enyim.Caching;
using Enyim.Caching.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class EnyimMemcachedServiceCollectionExtensions
    {
        public static IServiceCollection AddEnyimMemcached(this IServiceCollection services, Action<MemcachedClientOptions> setupAction)
        {
            var options = new MemcachedClientOptions();
            setupAction?.Invoke(options);
            // Only the first configured server is used, unlike EnyimMemcachedCore, which spreads
            // keys over all configured servers.
            var server = options.Servers != null && options.Servers.Count > 0 ? options.Servers[0] : null;
            var address = string.IsNullOrWhiteSpace(server?.Address) ? "127.0.0.1" : server.Address;
            var port = server == null || server.Port <= 0 ? 11211 : server.Port;
            services.AddSingleton<IMemcachedClient>(new MemcachedClient(address, port));
            return services;
        }
    }
}

namespace Microsoft.AspNetCore.Builder
{
    public static class EnyimMemcachedApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseEnyimMemcached(this IApplicationBuilder app)
        {
            // Resolving the client here makes a missing registration fail at start-up.
            app.ApplicationServices.GetRequiredService<IMemcachedClient>();
            return app;
        }
    }
}
