/*
 * Wires up the service: settings, a memcached client, a CORS policy, JWT bearer checks and MVC,
 * all placed in an Autofac container that becomes the app's service provider. ConfigureServices
 * runs first and registers everything. Configure then orders the middleware, makes sure the
 * database exists and hands the memcached client and the token secret to the static Comm.Config
 * store. The same Users:Secret value checks incoming tokens and is published there.
 */
using System;
using Elvevo.Cloud.Data.Context;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Autofac;
using Autofac.Extensions.DependencyInjection;

namespace Elvevo.Cloud.RestWeb
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            // The injected configuration is not used; settings come only from appsettings.json in
            // the base directory, which may be absent and is reloaded when it changes.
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
        public IServiceProvider ConfigureServices(IServiceCollection services)
        {
            services.AddEnyimMemcached(options => Configuration.GetSection("enyimMemcached").Bind(options));
            services.AddCors(op => op.AddPolicy("AnyOrigin", set =>
                   set.SetIsOriginAllowed(origin => true)
                       .AllowAnyHeader()
                           .AllowAnyMethod()
                               .AllowCredentials()));

            // If Users:Secret is missing, the indexer yields null and GetBytes throws, so startup
            // stops here.
            var secretByte = System.Text.Encoding.ASCII.GetBytes(Configuration["Users:Secret"]);
            services.AddAuthentication("Bearer")
                    .AddJwtBearer(options =>
                    {
                        options.RequireHttpsMetadata = false;
                        // Tokens must name the fixed issuer and audience and carry an expiry, and
                        // with ClockSkew at zero they are refused the moment that expiry passes.
                        options.TokenValidationParameters = new TokenValidationParameters
                        {
                            ValidateIssuerSigningKey = true,
                            IssuerSigningKey = new SymmetricSecurityKey(secretByte),
                            ValidateIssuer = true,
                            ValidIssuer = "Elvevo",
                            ValidateAudience = true,
                            ValidAudience = "Elvevo",
                            ValidateLifetime = true,
                            ClockSkew = TimeSpan.Zero,
                            RequireExpirationTime = true
                        };
                    });

            // Endpoint routing is off so UseMvc can be used, and a null naming policy keeps
            // property names as declared rather than camel-cased.
            services.AddMvc(options => options.EnableEndpointRouting = false)
                .AddJsonOptions(options => options.JsonSerializerOptions.PropertyNamingPolicy = null);

            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();

            var builder = new ContainerBuilder();
            builder.RegisterModule<Injection.Evolution>();
            // Populate runs after the module, so with Autofac's last-registration-wins rule a
            // service in the collection takes precedence over one of the same type from the
            // module.
            builder.Populate(services);
            var container = builder.Build();
            return container.Resolve<IServiceProvider>();
        }

        /// <summary>
        /// 配置管道
        /// </summary>
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseCors("AnyOrigin");
            app.UseEnyimMemcached();
            // Authentication has to run before MVC so that [Authorize] sees the caller's identity.
            app.UseAuthentication();
            app.UseMvc();

            using (var context = new Elvevo_Cloud_BaseContext())
            {
                // EnsureCreated builds the database and schema only when they are absent; it
                // applies no migrations.
                context.Database.EnsureCreated();
            }

            var memcachedClient = app.ApplicationServices.GetService(typeof(Enyim.Caching.IMemcachedClient)) as Enyim.Caching.IMemcachedClient;
            // The client is stored in Comm.Config so static code outside dependency injection can
            // reach the cache.
            Comm.Config.SetConfigObject("memCache", memcachedClient);

            Comm.Config.SetConfigString("Secret", Configuration.GetSection("Users:Secret").Value);
        }
    }
}
