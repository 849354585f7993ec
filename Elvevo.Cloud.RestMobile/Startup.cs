/*
 * Configures the mobile REST host. It registers memcached, an any-origin CORS policy, JWT bearer
 * validation and MVC, then moves those registrations into an Autofac container that becomes the
 * service provider. At configure time it builds the request pipeline, makes sure the database
 * exists, and copies the memcached client and several Users settings into the static Comm.Config
 * store for code that reads them there.
 */
using System;
using Enyim.Caching.Configuration;
using Elvevo.Cloud.Core;
using Elvevo.Cloud.Core.Interface;
using Elvevo.Cloud.Provider;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Authorization;
using Autofac;
using Autofac.Extensions.DependencyInjection;

namespace Elvevo.Cloud.RestMobile
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            // The injected configuration is ignored. Settings come only from appsettings.json in
            // the application base directory, which is optional and reloaded on change.
            Configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", true, true).Build();
        }

        /// <summary>
        /// 配置
        /// </summary>
        public IConfiguration Configuration { get; }

        /// <summary>
        /// 注册服务
        /// </summary>
        /// <param name="services"></param>
        public IServiceProvider ConfigureServices(IServiceCollection services)
        {
            services.AddEnyimMemcached(options => Configuration.GetSection("enyimMemcached").Bind(options));
            services.AddCors(op => op.AddPolicy("AnyOrigin", set =>
                   set.SetIsOriginAllowed(origin => true)
                       .AllowAnyHeader()
                           .AllowAnyMethod()
                               .AllowCredentials()));

            var tpParams = Configuration.GetSection("Users");
            // The raw Users:Secret text becomes the HMAC signing key through its ASCII bytes. A
            // missing value makes GetBytes throw here. The same text is also stored as Comm.Config
            // "Secret" in Configure.
            var secretByte = System.Text.Encoding.ASCII.GetBytes(tpParams["Secret"]);
            var signingKey = new SymmetricSecurityKey(secretByte);
            // A token must carry the fixed issuer and audience and an expiry. A zero ClockSkew
            // rejects it the moment it expires, instead of allowing the default five-minute grace.
            var tokenValidationParameters = new TokenValidationParameters
            {
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = signingKey,
                ValidateIssuer = true,
                ValidIssuer = "Elvevo",
                ValidateAudience = true,
                ValidAudience = "Elvevo",
                ValidateLifetime = true,
                ClockSkew = TimeSpan.Zero,
                RequireExpirationTime = true
            };

            services.AddAuthentication("Bearer")
                    .AddJwtBearer(options =>
                    {
                        options.RequireHttpsMetadata = false;
                        options.TokenValidationParameters = tokenValidationParameters;
                    });

            // Endpoint routing is off so that UseMvc can build the routes. A null naming policy
            // keeps JSON property names exactly as declared instead of camel-casing them.
            services.AddMvc(options => options.EnableEndpointRouting = false).SetCompatibilityVersion(CompatibilityVersion.Version_2_2)
                .AddJsonOptions(options => options.JsonSerializerOptions.PropertyNamingPolicy = null);

            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();

            // The module is registered before Populate. If a service appears in both, the one from
            // services is added last and is the one Autofac resolves by default.
            var builder = new ContainerBuilder();
            builder.RegisterModule<Injection.Evolution>();
            builder.Populate(services);
            var container = builder.Build();
            return container.Resolve<IServiceProvider>();
        }

        /// <summary>
        /// 构造侦
        /// </summary>
        /// <param name="app"></param>
        /// <param name="env"></param>
        public void Configure(IApplicationBuilder app, IHostingEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // Authentication runs after CORS and before MVC, so [Authorize] controllers see the
            // bearer user.
            app.UseCors("AnyOrigin");
            app.UseEnyimMemcached();
            app.UseAuthentication();
            app.UseMvc();

            // EnsureCreated creates the schema only when the database is absent. It does not alter
            // an existing one.
            using (var context = new Data.Context.Elvevo_Cloud_BaseContext())
            {
                context.Database.EnsureCreated();
            }

            var memcachedClient = app.ApplicationServices.GetService(typeof(Enyim.Caching.IMemcachedClient)) as Enyim.Caching.IMemcachedClient;
            Comm.Config.SetConfigObject("memCache", memcachedClient);

            Comm.Config.SetConfigString("Secret", Configuration.GetSection("Users:Secret").Value);
            Comm.Config.SetConfigString("WeChatShareKey", Configuration.GetSection("Users:WeChatShareKey").Value);
            Comm.Config.SetConfigString("HashidsCode", Configuration.GetSection("Users:HashidsCode").Value);
            Comm.Config.SetConfigString("ProseUrl", Configuration.GetSection("Users:ProseUrl").Value);
        }
    }
}
