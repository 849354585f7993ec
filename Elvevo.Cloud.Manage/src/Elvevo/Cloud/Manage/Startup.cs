/*
 * Reads appsettings.json, registers cookie sign-in, shared data-protection keys, antiforgery and
 * MVC, then builds the request pipeline. Configure also copies a fixed list of settings into the
 * static Comm.Config store, which controllers read through Config.GetConfigString, so those values
 * exist only after Configure has run.
 */
using System;
using Newtonsoft.Json;
using Elvevo.Cloud.Configure;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.WebEncoders;

namespace Elvevo.Cloud.Manage
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            // The file is read from the app's base directory and is optional, so a missing file
            // gives null values rather than a startup failure. Reloaded edits do not reach
            // Comm.Config, because Configure copies values once.
            _configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile(@"appsettings.json", optional: true, reloadOnChange: true).Build();
        }

        private readonly IConfiguration _configuration = null;
        public IConfiguration Configuration
        {
            get { return _configuration; }
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // Cookies is the only scheme, so it also handles challenges: an [Authorize] action
            // without a valid cookie redirects to the LoginPath set in ConfigureCookie.
            services.AddAuthentication(options =>
            {
                options.DefaultScheme = @"Cookies";
                options.DefaultSignInScheme = @"Cookies";
                options.DefaultChallengeScheme = @"Cookies";
            }).AddCookie(ConfigureCookie);
            // Protection keys are kept through XmlRepository. Another app with the same
            // application name and repository can read this app's protected payloads, such as the
            // auth cookie.
            services.AddDataProtection().SetApplicationName(@"Elvevo.Cloud").AddKeyManagementOptions(options =>
            {
                options.XmlRepository = new XmlRepository();
            });
            services.AddHttpClient();
            // Script calls send the antiforgery token in this header, which AuthController checks
            // through ValidateAntiForgeryToken.
            services.AddAntiforgery(opt =>
            {
                opt.HeaderName = @"RequestVerificationToken";
            });
            services.Configure<WebEncoderOptions>(options =>
            {
                // Allowing all Unicode ranges keeps Razor from turning non-Latin text into numeric
                // character references, while characters such as < are still encoded.
                options.TextEncoderSettings = new TextEncoderSettings(UnicodeRanges.All, UnicodeRanges.All);
            });
            services.AddMvc().SetCompatibilityVersion(Microsoft.AspNetCore.Mvc.CompatibilityVersion.Version_3_0);
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler(@"/Home/Error");
                app.UseHsts();
            }

            // Routing must come before authentication and authorization so that [Authorize]
            // metadata is known, and both must come before UseEndpoints.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseStaticFiles();
            app.UseCookiePolicy();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(@"default", @"{controller=Home}/{action=Index}/{id?}");
            });
            // A key missing from the file gives a null Value here.
            Elvevo.Cloud.Comm.Config.SetConfigString(@"JavaUrl",Configuration.GetSection("JavaUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"CmsUrl",Configuration.GetSection("CmsUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"AccountUrl",Configuration.GetSection("AccountUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"ManageUrl",Configuration.GetSection("ManageUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"FrontUrl",Configuration.GetSection("FrontUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"LearnUrl",Configuration.GetSection("LearnUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"ToolUrl",Configuration.GetSection("ToolUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"OrgServiceUrl",Configuration.GetSection("OrgServiceUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"WebUrl",Configuration.GetSection("WebUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"LogoCode",Configuration.GetSection("LogoCode").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"AppUrl",Configuration.GetSection("AppUrl").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"wareserver",Configuration.GetSection("wareserver").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"API",Configuration.GetSection("API").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"X-TOKEN",Configuration.GetSection("X-TOKEN").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"dd",Configuration.GetSection("dd").Value);
            // Dots are not separators, so this reads a top-level key literally named
            // config.comminfo.path.
            Elvevo.Cloud.Comm.Config.SetConfigString(@"config.comminfo.path",Configuration.GetSection("config.comminfo.path").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"config.course.coursetypepath",Configuration.GetSection("config.course.coursetypepath").Value);
            // Colons walk nested sections: this reads Field inside Site inside Site.
            Elvevo.Cloud.Comm.Config.SetConfigString(@"Site:Site:Field",Configuration.GetSection("Site:Site:Field").Value);
            Elvevo.Cloud.Comm.Config.SetConfigString(@"Site:Mailer:MailDisplay",Configuration.GetSection("Site:Mailer:MailDisplay").Value);
            // The Users:Secret setting is stored under the shorter name Secret.
            Elvevo.Cloud.Comm.Config.SetConfigString(@"Secret",Configuration.GetSection("Users:Secret").Value);
        }

        private void ConfigureCookie(CookieAuthenticationOptions options)
        {
            options.Cookie.Name = @".Elvevo.Auth";
            options.Cookie.Path = @"/";
            // Domain must be set: a missing value makes Value null, and ToString then throws while
            // the cookie options are built.
            options.Cookie.Domain = Configuration.GetSection("Domain").Value.ToString();
            // Unauthenticated requests go to AccountController.Index, which forwards them to the
            // account site.
            options.LoginPath = new PathString(@"/Account/Index");
            options.LogoutPath = new PathString(@"/Logout");
            // Lax sends the cookie on top-level navigations from other sites but not on cross-site
            // posts or frames.
            options.Cookie.SameSite = SameSiteMode.Lax;
        }
    }
}
