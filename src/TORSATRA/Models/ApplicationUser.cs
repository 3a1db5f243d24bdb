using Microsoft.AspNetCore.Identity;

namespace TORSATRA.Models
{
    /// <summary>
    /// A user of the site, kept by ASP.NET Core Identity.
    /// </summary>
    public class ApplicationUser : IdentityUser
    {
    }
}
