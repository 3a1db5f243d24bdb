using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using TORSATRA.Data;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// Base of the admin pages: only a signed-in user in the admin role gets through; anyone else is
    /// sent to the sign-in page.
    /// </summary>
    public class AdminRoleNeedeController : Controller
    {
        public const string AdminRole = "Admin";

        public AdminRoleNeedeController(TORSATRADbContext context)
        {
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (!User.IsInRole(AdminRole))
            {
                context.Result = Challenge();
                return;
            }
            base.OnActionExecuting(context);
        }
    }
}
