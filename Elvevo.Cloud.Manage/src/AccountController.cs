using Microsoft.AspNetCore.Mvc;
using Elvevo.Cloud.Comm;
using Elvevo.Cloud.Provider;

namespace Elvevo.Cloud.Manage.Controllers
{
    public class AccountController : ManageController
    {
        public IActionResult Index()
        {
            // Signed-in users go to their password page and everyone else to the sign-in page, both
            // on the account site (the Console).
            if (HttpContext.User.Identity.IsAuthenticated)
            {
                return Redirect(Config.GetConfigString(@"AccountUrl") + @"/User/Pwd");
            }
            string login_url_full = Config.GetConfigString(@"AccountUrl");
            // A missing AccountUrl setting yields the relative path "/Account/Index".
            return Redirect(login_url_full + @"/Account/Index");
        }
    }
}
