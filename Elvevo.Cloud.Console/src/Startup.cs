/*
 * Configures the site's services and request pipeline. The constructor loads settings from a JSON
 * file beside the binaries. ConfigureServices sets up cookie sign-in, shared data protection,
 * antiforgery, HTTP clients and MVC. The runtime then calls Configure to order the middleware.
 * Configure ends by copying selected settings into the global Comm.Config store, so code that
 * reads that store depends on Configure having run.
 */
using Elvevo.Cloud.Configure;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;

namespace Elvevo.Cloud.Console
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            // Settings come from appsettings.Development.json in the application's base directory.
            // Because the file is optional, a missing file yields an empty configuration, and
            // every later lookup returns null.
            Configuration = new Microsoft.Extensions.Configuration.ConfigurationBuilder()
             .SetBasePath(AppContext.BaseDirectory)
             .AddJsonFile("appsettings.Development.json", optional: true, reloadOnChange: true)
             .Build();
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddAuthentication(
                options =>
                {
                    // Sign-in, challenge and default all use the cookie handler, so an
                    // unauthenticated request to a protected action is redirected to LoginPath.
                    options.DefaultScheme = "Cookies";
                    options.DefaultSignInScheme = "Cookies";
                    options.DefaultChallengeScheme = "Cookies";
                }
                ).AddCookie(p =>
                {
                    p.Cookie.Name = ".Elvevo.Auth";
                    p.Cookie.Path = "/";
                    // CookieDomain must be set. When the key is missing, Value is null and
                    // ToString throws as soon as the cookie options are built.
                    p.Cookie.Domain = Configuration.GetSection("CookieDomain").Value.ToString();
                    p.LoginPath = new PathString("/Account/Index");
                    p.LogoutPath = new PathString("/Logout");
                    p.Cookie.SameSite = Microsoft.AspNetCore.Http.SameSiteMode.Lax;
                }
          );

            // The shared application name, together with the key store, determines which apps can
            // unprotect each other's payloads, including the auth cookie.
            services.AddDataProtection()
                .SetApplicationName("Elvevo.Cloud")
                .AddKeyManagementOptions(options => options.XmlRepository = new XmlRepository());
                 
            services.AddHttpClient();

            // Script-issued requests send the antiforgery token in this header rather than in a
            // form field.
            services.AddAntiforgery(opt => opt.HeaderName = "X-XSRF-TOKEN");
            // Allowing all Unicode ranges keeps non-Latin text in rendered views from being
            // escaped into numeric character references.
            services.Configure<Microsoft.Extensions.WebEncoders.WebEncoderOptions>(options => options.TextEncoderSettings = new System.Text.Encodings.Web.TextEncoderSettings(System.Text.Unicode.UnicodeRanges.All, System.Text.Unicode.UnicodeRanges.All));
            // Endpoint routing is disabled so that UseMvc and its route table in Configure can be
            // used.
            services.AddMvc(options => options.EnableEndpointRouting = false).SetCompatibilityVersion(Microsoft.AspNetCore.Mvc.CompatibilityVersion.Version_2_2);
            services.AddSingleton<Microsoft.AspNetCore.Http.IHttpContextAccessor, Microsoft.AspNetCore.Http.HttpContextAccessor>();

        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(Microsoft.AspNetCore.Builder.IApplicationBuilder app, Microsoft.AspNetCore.Hosting.IHostingEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Outside development, unhandled exceptions re-execute the request at /Error
                // instead of exposing details.
                app.UseExceptionHandler("/Error");
            }
            // Authentication runs before MVC so that controllers see the signed-in user from the
            // cookie.
            app.UseAuthentication();
            app.UseStaticFiles();
            app.UseCookiePolicy();
            app.UseMvc(routes =>
            {
                // A bare "/" request goes to Home/Index, which sends anonymous visitors to sign in.
                routes.MapRoute(
                   name: "default", 
                   template: "{controller=Home}/{action=Index}/{id?}");
            });

            

            // Missing keys are passed through as null values.
            Elvevo.Cloud.Comm.Config.SetConfigString("UrlLogo", Configuration.GetSection("UrlLogo").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("DBconn", Configuration.GetSection("DBconn").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("PaymentApi", Configuration.GetSection("PaymentApi").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("WebssoApi", Configuration.GetSection("WebssoApi").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("ClientId", Configuration.GetSection("ClientId").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("ProductUrl", Configuration.GetSection("ProductUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("WebApi", Configuration.GetSection("WebApi").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("ApiAddress", Configuration.GetSection("ApiAddress").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("WebHost", Configuration.GetSection("WebHost").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("Notify:Index:FormId", Configuration.GetSection("Notify:Index:FormId").Value);
            // The key names come from shared constants, so the name used to read and the name used
            // to store stay identical.
            Elvevo.Cloud.Comm.Config.SetConfigString(Elvevo.Cloud.Comm.GlobalVars.ApiHardCode, Configuration.GetSection(Elvevo.Cloud.Comm.GlobalVars.ApiHardCode).Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(Elvevo.Cloud.Comm.ConfigDefine.LS_BaseAddree, Configuration.GetSection(Elvevo.Cloud.Comm.ConfigDefine.LS_BaseAddree).Value);
            Elvevo.Cloud.Comm.Config.SetConfigString("ApiServerUrl", Configuration.GetSection("ApiServerUrl").Value);
            // The nested Users:Secret setting is stored under the flat name Secret.
            Elvevo.Cloud.Comm.Config.SetConfigString("Secret", Configuration.GetSection("Users:Secret").Value);
             
        }
    }
}
