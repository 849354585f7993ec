using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.Manage.Controllers
{
    public class AccountController : ManageController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IActionResult Index()
        {
            // Signed-in users go to their password settings; everyone else goes to the login page
            // on the account site.
            if (HttpContext.User.Identity.IsAuthenticated)
            {
                return Redirect(@"/Setting/AccountPw");
            }
            string login_url_full = Config.GetConfigString(@"AccountUrl");
            // A missing AccountUrl setting yields the relative path "/Login".
            return Redirect(login_url_full + @"/Login");
        }
    }
}
